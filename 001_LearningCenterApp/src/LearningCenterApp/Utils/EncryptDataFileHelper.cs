/*
 * Saves objects to encrypted files and loads them back through the framework's EncryptionHelper.
 * Both methods pass the same key prefix and the app's logger, so a file written by
 * SaveObjectToEncryptDataFile is read back by LoadObjectFromEncryptDataFile.
 */
using LearningCenterApp.Utils.Log;

namespace LearningCenterApp.Utils
{
    internal static class EncryptDataFileHelper
    {

        private static readonly string appName = "Torritix Help & Support";
        private static readonly string uuid = "{00000000-0000-0000-0000-000000000000}";
        private static string AESKeyPrefix
        {
            get { return appName + uuid; }
        }

        public static void SaveObjectToEncryptDataFile(object obj, string filePath)
        {
            Torritix.Client.Framework.Security.Encryption.EncryptionHelper.SaveObjectToEncryptDataFile(obj, filePath,
                AESKeyPrefix, LogManager.Logger);
        }

        public static T LoadObjectFromEncryptDataFile<T>(string filePath)
        {
            return Torritix.Client.Framework.Security.Encryption.EncryptionHelper.LoadObjectFromEncryptDataFile<T>(
                filePath,
                AESKeyPrefix, LogManager.Logger);
        }
    }
}
