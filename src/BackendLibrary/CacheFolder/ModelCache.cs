/*
 * Persists the engine's Model in isolated storage with a two-file scheme. A save writes
 * model_new.txt together with the model hash, then moves it over model.txt; a load prefers the new
 * file and commits it when it is valid. SaveModel and LoadModel hold Model.Lock, so they do not
 * interleave on these files. The class also keeps the encrypted client id in its own XML file.
 * DeleteModel clears the model files and the first-loading flag together.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Utils;
using BackendLibrary.LogFolder;
using System;

namespace BackendLibrary.CacheFolder
{
    /// <summary>
    /// Содержит api для взаимодействия с кэшем модели
    /// </summary>
    public class ModelCache : Cache
    {
        private const string ModelFileName = "model.txt";
        private const string ModelNewFileName = "model_new.txt";

        private const string ModelHashFileName = "header_address";
        public const string ClientIdFileName = "model_data";
        public const string DeviceIdKeychainKey = "analytics_app_token";

        /// <summary>
        /// Сохранить модель
        /// </summary>
        public static void SaveModel()
        {
            lock (Model.Lock)
            {
                // An incorrect model is not written, and the earlier files stay as they are.
                if ( !Model.IsModelCorrect(Engine.Instance.Model)) return;

                // The new file and the hash are written before the commit, so a stop between the
                // steps leaves model_new.txt for LoadModel to find and commit.
                CryptoSaveObject(ModelNewFileName, Engine.Instance.Model, System.IO.FileMode.Create);
                CryptoSaveObject(ModelHashFileName, Engine.ModelHash, System.IO.FileMode.Create);

                CommitNewModelFile();
            }
        }

        /// <summary>
        /// Загружает сохраненную модель
        /// </summary>
        /// <returns>True - если сучпех</returns>
        /// <exception cref="LpCantLoadFileException"></exception>
        public static bool LoadModel()
        {
            lock (Model.Lock)
            {
                // Новый файл модели
                var modelFilename = ModelNewFileName;
                // Passing typeof(Model) sends the read down the binary path of CryptoLoadObject,
                // and any failure there comes back as null instead of an exception.
                object oldModelObject = CryptoLoadObject(modelFilename, typeof(Model));

                // Загружаем модель из старого файла
                if (!(oldModelObject is Model))
                {
                    modelFilename = ModelFileName;
                    oldModelObject = CryptoLoadObject(modelFilename, typeof(Model));

                    // Если ошибка загрузки модели, а гарантий корректности записи файла - нет
                    // Трактуем файл модели, как поврежденный
                    if (!(oldModelObject is Model))
                    {
                        // Neither file is readable, so the first-loading flag and build markers
                        // are removed, the engine is stopped and started again, and false is
                        // returned.
                        LpLogger.LOG_E("Incorrect object from file: " + modelFilename + ". " + "File: " + modelFilename + " exists: " + FileExists(modelFilename));
                        ApplicationInfoCache.DeleteInitialLoadingCompleted();
                        ApplicationInfoCache.DeleteAllBuilds();
                        Engine.Instance.Stop();
                        Engine.Instance.Start();
                        return false;
                    }
                }
                // Если загрузили модель из нового файла, значит можно коммитить новый файл модели
                else if (Model.IsModelCorrect(oldModelObject as Model))
                {
                    CommitNewModelFile();
                }

                // A model from either file that loads but fails IsModelCorrect ends in
                // LpCantLoadFileException, naming the file read last.
                if (oldModelObject is Model && Model.IsModelCorrect(oldModelObject as Model))
                {
                    Engine.Instance.Model = oldModelObject as Model;
                    return true;
                }

                throw new LpCantLoadFileException("Can't load model from file: " + modelFilename + ". " + "LoadModelFromFile() returned false.");
            }
        }


        /// <summary>
        /// Загружает сохраненную модель и возвращает объект
        /// </summary>
        /// <returns></returns>
        public static Model LoadModelAsObject()
        {
            // Reads the same two files in the same order as LoadModel, but takes no lock, commits
            // nothing and leaves engine state unchanged; every failure, an incorrect model
            // included, gives null.
            try
            {
                var modelObject = CryptoLoadObject(ModelNewFileName, typeof(Model));
                // Если битая модель, то Json null
                if (!(modelObject is Model))
                {
                    modelObject = CryptoLoadObject(ModelFileName, typeof(Model));
                    // Если битая модель, то Json null
                    if (!(modelObject is Model))
                    {
                        return null;
                    }
                }
                if (Model.IsModelCorrect(modelObject as Model))
                {
                    return modelObject as Model;
                }
            }
            catch (Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// Also removes the first-loading flag, so IsInitialLoadingCompleted returns false
        /// afterwards; the client id file is kept.
        /// </summary>
        public static void DeleteModel()
        {
            DeleteFile(ModelFileName);
            DeleteFile(ModelNewFileName);
            DeleteFile(ModelHashFileName);
            DeleteFile(ApplicationInfoCache.InitialLoadingCompletedName);
        }

        private static void CommitNewModelFile()
        {
            // The old model is deleted first because the copy inside MoveFile does not overwrite.
            // If the move then fails, only a warning is logged and model_new.txt remains for the
            // next load.
            if (FileExists(ModelFileName)) DeleteFile(ModelFileName);

            MoveFile(ModelNewFileName, ModelFileName);
        }

        /// <summary>
        /// Сохранить clientId устройства
        /// </summary>
        public static void SaveClientId()
        {
            // A null or empty client id is not saved, which leaves any earlier file in place.
            if (!String.IsNullOrEmpty(Engine.Instance.Model.ClientId))
            {
                var encryptedClientId = Crypto.LpEncryptString(Engine.Instance.Model.ClientId);
                // Calls SaveXml directly, so the encrypted string is stored as XML even though
                // CryptoSaveObject would choose the binary format for a string.
                SaveXml(ClientIdFileName, encryptedClientId, System.IO.FileMode.Create);
            }
        }

        public static string GetLastClientId()
        {
            try
            {
                // The first read takes the binary path, which fails for the XML that SaveClientId
                // writes and gives null. For such files the LoadXml fallback is the read that
                // returns the string. Decryption errors are logged and give null.
                var data = CryptoLoadObject(ClientIdFileName, typeof(string));
                if (data == null)
                    data = LoadXml(ClientIdFileName, typeof(string));
                if (data != null)
                {
                    var clientId = Crypto.LpDecryptString(data as string);
                    return clientId;
                }
            }
            catch (Exception e)
            {
                LpLogger.LOG_E("Cannot get last-client-id-ok-da because of some trash in cache", e);
            }
            return null;
        }

        public static void DeleteClientId()
        {
            DeleteFile(ClientIdFileName);
        }

        public static bool LastClientIdExist()
        {
            if (Cache.FileExists(ClientIdFileName))
            {
                return true;
            }

            return false;
        }


        public static void SaveDeviceIdKeychain()
        {
        }

        public static bool KeyChainDeviceIdExists()
        {
            return false;
        }

        public static string GetDeviceIdKeyChain()
        {
            return "";
        }

        public static void DeleteDeviceIdKeychain()
        {
        }
    }
}
