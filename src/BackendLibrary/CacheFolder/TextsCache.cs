/*
 * Stores server texts in encrypted files named by version, for example version 5 becomes
 * "texts_5". After a new version is saved, DeleteOldTexts removes every other stored version.
 */
using System;
using BackendLibrary.TextsFolder;
using Newtonsoft.Json;

namespace BackendLibrary.CacheFolder {
    public class TextsCache : Cache {
        private const string TextsPrefix = "texts_";

        private static string GetTextsFileName(long version) {
            return TextsPrefix + version;
        }

        public static void SaveTexts(ServerTexts texts) {
            CryptoSaveObject(GetTextsFileName(texts.Version), texts);
        }

        public static ServerTexts LoadTexts(long version) {
            // Null when no file exists for this version. The cast below throws if the stored
            // object is another type.
            var serverTexts = CryptoLoadObject(GetTextsFileName(version), typeof (ServerTexts));

            if (serverTexts == null) {
                return null;
            }

            return (ServerTexts) serverTexts;
        }

        public static void DeleteOldTexts(long currentVersion) {
            // Removes every texts file except the one for currentVersion.
            DeleteAllFilesWithFilter(s => s.StartsWith(TextsPrefix) && s != GetTextsFileName(currentVersion));
        }
    }
}
