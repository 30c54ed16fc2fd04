// Stand-in for Android (Mono.Android's Java.Security bindings): message digests over .NET's hashes.
using System;
using System.Collections.Generic;

namespace Java.Security
{
    public partial class MessageDigest : Java.Lang.Object
    {
        private readonly string _algorithm;
        private readonly List<byte> _input = new List<byte>();
        private MessageDigest(string algorithm) { _algorithm = algorithm; }

        public static MessageDigest GetInstance(string algorithm)
        {
            switch (algorithm.ToUpperInvariant())
            {
                // Android's providers also offer SHA-224, SHA-384 and SHA-512; those names throw
                // NoSuchAlgorithmException here.
                case "SHA": case "SHA-1": case "SHA1": case "MD5": case "SHA-256":
                    return new MessageDigest(algorithm.ToUpperInvariant());
                default:
                    throw new NoSuchAlgorithmException(algorithm + " MessageDigest not available");
            }
        }

        public void Update(byte[] input) { _input.AddRange(input); }

        public byte[] Digest()
        {
            byte[] data = _input.ToArray();
            _input.Clear();
            if (_algorithm == "MD5") return System.Security.Cryptography.MD5.HashData(data);
            if (_algorithm == "SHA-256") return System.Security.Cryptography.SHA256.HashData(data);
            return System.Security.Cryptography.SHA1.HashData(data);
        }
    }

    public partial class NoSuchAlgorithmException : Java.Lang.Exception
    {
        public NoSuchAlgorithmException(string message) : base(message) { }
    }
}

namespace Java.Security.Cert
{
    // Placeholder: the app imports this namespace but uses no type from it.
    public abstract partial class Certificate : Java.Lang.Object { }
}
