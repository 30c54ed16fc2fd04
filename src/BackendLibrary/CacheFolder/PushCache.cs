/*
 * Keeps push messages in encrypted cache files, one per message, through the Cache base class. The
 * file name depends on the message kind: detailed messages are keyed by PushId under the detailed
 * prefix, and others by Hash under the plain prefix. Save and DeleteMessage apply the same rule,
 * so a saved message can be deleted again. The detailed prefix begins with the plain prefix, so
 * LoadAll and DeleteAll also match detailed files.
 */
using System;
using System.Collections.Generic;
using TorriDor.ModelFolder.Internal;

namespace BackendLibrary.CacheFolder
{
    public class PushCache : Cache
    {
        public const string PushCacheFileNamePrefix = "push_cache_file_";
        public const string DetailedPushCacheFileNamePrefix = "push_cache_file_detailed_";


        public static void Save(LpPushMessage message)
        {
            if (message.IsDetailed())
            {
                // Detailed messages are keyed by PushId, so saving another message with the same
                // PushId overwrites this file.
                CryptoSaveObject(DetailedPushCacheFileNamePrefix + message.PushId, message);
            }
            else
            {
                CryptoSaveObject(PushCacheFileNamePrefix + message.Hash, message);   
            }
            
        }

        public static LpPushMessage Load(string hash)
        {
            try
            {
                // Only plain files are looked up here. Any load failure comes back as null, the
                // same result as a missing entry.
                return CryptoLoadObject(PushCacheFileNamePrefix + hash, typeof(LpPushMessage)) as LpPushMessage;
            }
            catch
            {
                return null;
            }
        }

        public static List<LpPushMessage> LoadAll()
        {
            try
            {
                List<LpPushMessage> result = new List<LpPushMessage>();

                string[] fileNames = IsolatedStorage.GetFileNames();                

                foreach(string fileName in fileNames)
                {
                    try
                    {
                        // Also true for names that start with the detailed prefix.
                        if (fileName.StartsWith(PushCacheFileNamePrefix))
                        {                            
                            // The "as" cast gives a null entry if the stored object is not an
                            // LpPushMessage.
                            result.Add(CryptoLoadObject(fileName, typeof(LpPushMessage)) as LpPushMessage);                        
                        }
                    }
                    catch
                    {
                        // A file that fails to load is removed, so it is skipped on later calls
                        // and the other files are still returned.
                        DeleteFile(fileName);
                    }
                }


                return result;
            }
            catch
            {
                // Null, not an empty list, when the file names cannot be listed.
                return null;
            }
        }


        public static void DeleteAll()
        {
            DeleteAllFilesWithPrefix(PushCacheFileNamePrefix);
        }


        public static void DeleteMessage(LpPushMessage message)
        {
            if (message.IsDetailed())
            {
                DeleteFile(DetailedPushCacheFileNamePrefix + message.PushId);
            }
            else
            {
                DeleteFile(PushCacheFileNamePrefix + message.Hash);   
            }
            
        }
    }
}
