/*
 * Provides static storage helpers over the application's isolated storage that every cache
 * subclass builds on. Objects are written in one of two formats. PersistenceFields instances
 * become XML through DataContractSerializer, and everything else becomes BinaryFormatter bytes
 * XORed with a fixed constant. On load the format is chosen from the requested type, so a file
 * must be read with the same kind of type that wrote it. Subclasses only choose file names and
 * call these helpers; raw byte, string, move and bulk-delete helpers are also exposed for them.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.CacheFolder
{
    public abstract class Cache
    {
        /// <summary>
        /// One store instance is opened when the class is first used and is shared by every helper
        /// and subclass; HardClear opens its own instance instead.
        /// </summary>
        private static readonly IsolatedStorageFile _isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();

        public static IsolatedStorageFile IsolatedStorage
        {
            get { return _isolatedStorage; }
        }

        /// <summary>
        /// The format follows the runtime type of the object. fileMode only reaches the XML path;
        /// the binary path ignores it and always creates the file anew.
        /// </summary>
        public static void CryptoSaveObject(string fileName, Object objectToSave, FileMode fileMode = FileMode.Create)
        {
            if (objectToSave is PersistenceFields)
            {
                SaveXml(fileName, objectToSave, fileMode);
            }
            else
            {
                SaveBinary(fileName, objectToSave, fileMode);
            }
        }

        /// <summary>
        /// The format follows the requested type, and only an exact match with PersistenceFields
        /// takes the XML path. A missing file and any exception while reading or deserializing both
        /// give null, so callers cannot tell a missing file from a corrupt one.
        /// </summary>
        public static Object CryptoLoadObject(string fileName, Type objectType)
        {
            if (!FileExists(fileName))
            {
                return null;
            }

            try
            {
                return objectType == typeof(PersistenceFields) ? LoadXml(fileName, objectType) : LoadBinary(fileName, objectType);
            }
            catch (Exception)
            {
                return null;
            }

        }

        public static void SaveXml(string fileName, Object objectToSave, FileMode fileMode)
        {
            String data = SerializeObject(objectToSave);
            // SerializeObject returns an empty string on failure, so a failed serialization leaves
            // any earlier file untouched instead of overwriting it.
            if (!String.IsNullOrWhiteSpace(data))
            {
                SaveStringToFile(fileName, data, fileMode);
            }
        }

        public static Object LoadXml(string fileName, Type objectType)
        {
            String data = LoadStringFromFile(fileName);
            if (!String.IsNullOrWhiteSpace(data))
            {
                return DeserializeObject(objectType, data);
            }
            return null;
        }

        public static void SaveBinary(string fileName, Object objectToSave, FileMode fileMode)
        {
            BinaryFormatter binFormatter = new BinaryFormatter();
            MemoryStream mStream = new MemoryStream();
            binFormatter.Serialize(mStream, objectToSave);
            var bytes = mStream.ToArray();
            // Each byte is XORed with the same constant that LoadBinary uses; applying the XOR
            // twice restores the original byte, so the two methods must keep the same value.
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)(bytes[i] ^ 187);
            }
            SaveBytes(fileName, bytes);
        }

        public static Object LoadBinary(string fileName, Type objectType)
        {
            IFormatter formatter = new BinaryFormatter();
            // objectType is not used, because BinaryFormatter takes the type from the stream. A
            // failed open or bytes not written by SaveBinary throw here, and CryptoLoadObject
            // turns that into null.
            byte[] bytes = LoadBytes(fileName);
            for (var i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)(bytes[i] ^ 187);
            }
            var stream = new MemoryStream(bytes);
            return formatter.Deserialize(stream);
        }

        /// <summary>
        /// CreateFile replaces any existing file. An IOException goes to
        /// FailEventsHandler.OnFullIsolatedStorage instead of being rethrown, so the caller sees
        /// the save as finished; other exceptions propagate.
        /// </summary>
        public static void SaveBytes(string fileName, byte[] bytes)
        {
            try
            {
                using (var writeStream = _isolatedStorage.CreateFile(fileName))
                {
                    using (var writer = new BinaryWriter(writeStream)) writer.Write(bytes);
                }
            }
            catch (IOException)
            {
                FailEventsHandler.OnFullIsolatedStorage();
            }
        }

        public static byte[] LoadBytes(string fileName)
        {
            // A missing file throws here. The loop repeats Read because one call may return fewer
            // bytes than asked. It stops when all Length bytes have arrived or Read returns 0,
            // which leaves the rest of the array zeroed. Disposing the reader also closes the
            // stream.
            var readStream = _isolatedStorage.OpenFile(fileName, FileMode.Open, FileAccess.Read);
            var result = new byte[readStream.Length];
            using (var reader = new BinaryReader(readStream))
            {
                int count = (int)readStream.Length, offset = 0;
                while (count > 0)
                {
                    int read = readStream.Read(result, offset, count);
                    if (read == 0) break;
                    offset += read;
                    count -= read;
                }
            }

            return result;
        }

        public static void SaveStringToFile(string fileName, string data, FileMode fileMode)
        {
            // When free space is below data.Length, nothing is written and only a warning is
            // logged; the caller gets no signal.
            if (_isolatedStorage.AvailableFreeSpace < data.Length)
            {
                LpLogger.LOG_W("No avaliable space on disk! File: " + fileName + " cannot be saved");
                return;
            }

            // Get an nIsolatedStorageFileStream object
            using (var writeStream = new StreamWriter(_isolatedStorage.OpenFile(fileName, fileMode, FileAccess.Write)))
            {
                writeStream.Write(data);
            }
        }

        public static string LoadStringFromFile(string fileName)
        {
            if (!FileExists(fileName))
            {
                return null;
            }

            // Get an nIsolatedStorageFileStream object
            using (var readStream = new StreamReader(_isolatedStorage.OpenFile(fileName, FileMode.Open, FileAccess.Read)))
            {
                return readStream.ReadToEnd();
            }
        }

        /// <summary>
        /// Uses a serializer built for the runtime type and writes indented XML without a
        /// declaration. Any exception is logged and becomes an empty string, which SaveXml treats
        /// as nothing to save.
        /// </summary>
        private static string SerializeObject(Object objectToSerialize)
        {
            try
            {
                var dataContractSerializer = new DataContractSerializer(objectToSerialize.GetType());

                using (StringWriter textWriter = new StringWriter())
                {
                    var settings = new XmlWriterSettings
                    {
                        OmitXmlDeclaration = true,
                        Indent = true,
                        NamespaceHandling = NamespaceHandling.OmitDuplicates
                    };

                    using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings))
                    {
                        dataContractSerializer.WriteObject(xmlWriter, objectToSerialize);
                    }

                    return textWriter.ToString();
                }
            }
            catch (Exception e)
            {
                LpLogger.LOG_E("WP cannot serialize object: " + objectToSerialize.GetType(), e);
            }

            return "";
        }

        /// <summary>
        /// Exceptions are not caught here. LoadXml passes them on, and CryptoLoadObject turns them
        /// into null.
        /// </summary>
        internal static Object DeserializeObject(Type type, string xmlString)
        {
            using (StringReader textReader = new StringReader(xmlString))
            {
                using (XmlReader xmlReader = XmlReader.Create(textReader))
                {
                    DataContractSerializer dataContractSerializer = new DataContractSerializer(type);
                    Object ret = dataContractSerializer.ReadObject(xmlReader);
                    return ret;
                }
            }
        }

        public static bool FileExists(string fileName)
        {
            return _isolatedStorage.FileExists(fileName);
        }

        public static void DeleteFile(string fileName)
        {
            if (_isolatedStorage.FileExists(fileName))
            {
                _isolatedStorage.DeleteFile(fileName);
            }
        }

        /// <summary>
        /// A move is a copy followed by a delete. Failures are only logged; if the copy succeeds
        /// and the delete fails, the file remains under both names. This CopyFile overload does not
        /// overwrite, so an existing destination makes the move fail.
        /// </summary>
        public static void MoveFile(string source, string destination)
        {
            try
            {
                _isolatedStorage.CopyFile(source, destination);
                _isolatedStorage.DeleteFile(source);
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Cant move model file", e);
            }
        }

        /// <summary>
        /// Matches with StartsWith, so a prefix also removes every file whose name begins with a
        /// longer prefix built on it.
        /// </summary>
        public static void DeleteAllFilesWithPrefix(string fileNamePrefix)
        {
            var filesWithPrefix = _isolatedStorage.GetFileNames().Where(filename => filename.StartsWith(fileNamePrefix));
            foreach (var fileName in filesWithPrefix)
                _isolatedStorage.DeleteFile(fileName);
        }

        /// <summary>
        /// The matcher is called once for each file name in the root of the store, and every name
        /// it accepts is deleted.
        /// </summary>
        public static void DeleteAllFilesWithFilter(Func<String, bool> matcher)
        {
            var filesToDelete = _isolatedStorage.GetFileNames().Where(matcher);
            foreach (var fileName in filesToDelete)
                _isolatedStorage.DeleteFile(fileName);
        }

        /// <summary>
        /// Deletes every file in the root through a separate store instance and disposes only that
        /// one, leaving the shared instance usable.
        /// </summary>
        public static void HardClear()
        {
            var isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();

            foreach (var fileName in isolatedStorage.GetFileNames())
            {
                isolatedStorage.DeleteFile(fileName);
            }
            isolatedStorage.Dispose();
        }
    }
}
