/*
 * Keeps one shared instance that holds the app's cache and the articles' feedback answers in
 * memory, and moves each between memory and its file under the user data folder. LoadCacheData
 * remembers the file it read, so SaveCacheData writes back to that same path; before any load, a
 * save goes to CacheData.dat under UserDataPath. The feedback file path is prepared again on each
 * load and each save, because FeedbackDataFile is computed on every read. A load never leaves a
 * property null: when deserializing yields null, a fresh empty object takes its place.
 */
using System.IO;
using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Models;

namespace LearningCenterApp.Controller
{
    /// <summary>
    /// What the app keeps between runs, in the encrypted CacheData.dat.
    /// </summary>
    public class CacheData
    {
        public DeviceInfoModel DeviceInfoModel { get; set; }

        public int WarrantyPanelAutoOpenedTimes { get; set; }

        public string ApplicationVersion { get; set; }

        public bool AppTelemetryLaunchOrNot { get; set; }
    }

    /// <summary>
    /// Loads and saves the app's cache (CacheData.dat) and the articles' feedback answers
    /// (FeedbackData.dat) under the user data folder, encrypted by EncryptDataFileHelper.
    /// </summary>
    public class CacheDataController
    {
        private const string CacheDataFileName = "CacheData.dat";
        private const string FeedbackDataFileName = "FeedbackData.dat";

        // Created before any file is touched: preparing CacheData.dat calls back into the instance.
        private static readonly CacheDataController instance = new CacheDataController();

        /// <summary>
        /// Path last passed to LoadCacheData; it stays null until then, which makes SaveCacheData
        /// fall back to the default path.
        /// </summary>
        private string cacheDataFile;

        private CacheDataController()
        {
            CacheData = new CacheData();
            // Empty defaults, so callers can read both properties before any load has run.
            FeedbackResultList = new SerializableDictionary<string, bool>();
        }

        public CacheData CacheData { get; private set; }

        public SerializableDictionary<string, bool> FeedbackResultList { get; set; }

        public static CacheDataController GetInstance()
        {
            return instance;
        }

        public void LoadCacheData()
        {
            LoadCacheData(Utils.Utils.PrepareFilenameWithGrantAccess(CacheDataFileName));
        }

        public void LoadCacheData(string file)
        {
            CacheData data;
            Utils.Utils.DoDataDeserializeWork(file, out data);
            cacheDataFile = file;
            // A null result, for example when nothing could be read, becomes an empty CacheData,
            // so later reads of its properties find defaults rather than null.
            CacheData = data ?? new CacheData();
        }

        public void SaveCacheData()
        {
            Utils.Utils.DoDataSerializeWork<CacheData>(cacheDataFile ?? Path.Combine(Utils.Utils.UserDataPath, CacheDataFileName), CacheData);
        }

        public void LoadFeedbackCacheData()
        {
            SerializableDictionary<string, bool> list;
            Utils.Utils.DoDataDeserializeWork(FeedbackDataFile, out list);
            FeedbackResultList = list ?? new SerializableDictionary<string, bool>();
        }

        public void SaveFeedbackCacheData()
        {
            Utils.Utils.DoDataSerializeWork<SerializableDictionary<string, bool>>(FeedbackDataFile, FeedbackResultList);
        }

        private string FeedbackDataFile
        {
            get { return Utils.Utils.PrepareFilenameWithGrantAccess(FeedbackDataFileName); }
        }
    }
}
