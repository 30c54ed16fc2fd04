// Stand-in for Android (Mono.Android's Java.IO bindings): files and readers over .NET's own.
using System;

namespace Java.IO
{
    public partial class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }

    public partial class File : Java.Lang.Object
    {
        private readonly string _path;

        public File(string path) { _path = path; }
        public File(File parent, string child) { _path = System.IO.Path.Combine(parent == null ? "" : parent._path, child); }
        public File(string parent, string child) { _path = System.IO.Path.Combine(parent ?? "", child); }

        /// <summary>
        /// Unlike java.io.File.getAbsolutePath, which keeps "." and ".." segments, Path.GetFullPath
        /// here also collapses them.
        /// </summary>
        public string AbsolutePath { get { return System.IO.Path.GetFullPath(_path); } }
        public string Path { get { return _path; } }

        public bool Exists() { return System.IO.File.Exists(_path) || System.IO.Directory.Exists(_path); }

        public override string ToString() { return _path; }
    }

    public partial class Reader : Java.Lang.Object
    {
        internal System.IO.TextReader TextReader;
    }

    public partial class InputStreamReader : Reader
    {
        public InputStreamReader(System.IO.Stream stream) { TextReader = new System.IO.StreamReader(stream); }
    }

    public partial class BufferedReader : Reader
    {
        public BufferedReader(Reader reader) { TextReader = reader.TextReader; }

        public string ReadLine() { return TextReader.ReadLine(); }
    }
}
