/*
 * Saves and loads Engine.Instance.PersistenceFields under one file name. A PersistenceFields
 * instance is written as XML, and loads request that exact type, so both sides use the XML path of
 * Cache.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.CacheFolder
{
    public class PersistenceCache : Cache
    {
        private const string PersistenceFieldsFileName = "persistenceFields";

        public static void SavePersistenceFields()
        {
            CryptoSaveObject(PersistenceFieldsFileName, Engine.Instance.PersistenceFields, System.IO.FileMode.Create);
        }

        public static void DeletePersistenceFields()
        {
            DeleteFile(PersistenceFieldsFileName);
        }

        public static bool PersistenceFieldsExist()
        {
            return FileExists(PersistenceFieldsFileName);
        }

        public static void LoadPersistenceFields()
        {
            // A missing or unreadable file leaves the engine's current PersistenceFields
            // unchanged.
            var persistence = CryptoLoadObject(PersistenceFieldsFileName, typeof(PersistenceFields));
            if (persistence != null)
            {
                Engine.Instance.PersistenceFields = (PersistenceFields) persistence;
            }
        }

        public static PersistenceFields LoadPersistenceFieldsAsObject()
        {
            return CryptoLoadObject(PersistenceFieldsFileName, typeof(PersistenceFields)) as PersistenceFields;
        }
    }
}
