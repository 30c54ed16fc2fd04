/*
 * Keeps small application markers and counters in isolated storage through the shared Cache
 * helpers. It stores one marker file per recorded build number, a flag file for completed first
 * loading, and two engine counters kept as strings. For markers, only whether the file exists is
 * checked, never its content. Counters take the binary path of CryptoSaveObject, since a string is
 * not PersistenceFields.
 */
using System;
using System.Linq;

namespace BackendLibrary.CacheFolder
{
    public class ApplicationInfoCache : Cache
    {
        /// <summary>
        /// Build marker names join this prefix with the number, so build 42 is stored as
        /// "build_42", and one prefix sweep removes every marker.
        /// </summary>
        private const string BuildCachePrefix = "build_";

        public const string EngineInitializationCountFileName = "EngineInitializationsCount";

        public const string EngineSuccessfullyStartsCountFileName = "EngineSuccessfullyStartsCount";

        public const string InitialLoadingCompletedName = "FirstLoadingCompleted";

        public static void SaveBuild(int build)
        {
            CryptoSaveObject(BuildCachePrefix + build, "", System.IO.FileMode.Create);
        }

        public static void DeleteAllBuilds()
        {
            DeleteAllFilesWithPrefix(BuildCachePrefix);
        }

        public static bool PrintAllPreviousBuilds()
        {
            bool prevBuildFinded = false;
            // Scans the root of the store for names with the build prefix; the result is true when
            // at least one such file exists, whatever its number.
            var files = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication().GetFileNames().Where(filename => filename.StartsWith(BuildCachePrefix));
            foreach (var file in files)
            {
                if (!HasBuild(LpBackend.Instance.PlatformConfiguration.BuildVersion))
                {
                    BackendLibrary.LogFolder.LpLogger.LOG_I("Prev build found: " + file);

                }
                prevBuildFinded = true;
            }

            return prevBuildFinded;
        }

        public static bool HasBuild(int build)
        {
            return FileExists(BuildCachePrefix + build);
        }

        public static void IncrementEngineInitializationCount()
        {
            IncrementEngineCounter(EngineInitializationCountFileName);
        }

        public static void IncrementEngineSuccessfullyStartsCount()
        {
            IncrementEngineCounter(EngineSuccessfullyStartsCountFileName);
        }

        public static int GetEngineInitializationCount()
        {
            return Convert.ToInt32(GetEngineCounter(EngineInitializationCountFileName));
        }

        public static int GetEngineSuccessfullyStartsCount()
        {
            return Convert.ToInt32(GetEngineCounter(EngineSuccessfullyStartsCountFileName));
        }

        /// <summary>
        /// A missing file starts the counter at 1; otherwise the stored string is parsed and
        /// incremented, so "3" becomes "4". An unreadable file comes back as null, which
        /// Convert.ToInt32 turns into 0, so the counter restarts at 1.
        /// </summary>
        private static void IncrementEngineCounter(string fileName)
        {
            var engineCount = 1;
            if (FileExists(fileName))
            {
                engineCount = Convert.ToInt32(CryptoLoadObject(fileName, typeof(String)));
                engineCount++;
            }
            CryptoSaveObject(fileName, engineCount.ToString(), System.IO.FileMode.Create);
        }

        /// <summary>
        /// Gives null for a missing or unreadable file, and the public getters turn that into 0
        /// through Convert.ToInt32.
        /// </summary>
        private static String GetEngineCounter(string fileName)
        {
            var countObj = CryptoLoadObject(fileName, typeof(String));
            if (countObj == null) return null;
            return countObj as String; 
        }

        public static void SetInitialLoadingCompleted()
        {
            CryptoSaveObject(InitialLoadingCompletedName, "", System.IO.FileMode.Create);
        }

        public static void DeleteInitialLoadingCompleted()
        {
            DeleteFile(InitialLoadingCompletedName);
        }

        public static bool IsInitialLoadingCompleted()
        {
            return FileExists(InitialLoadingCompletedName);
        }

    }
}
