/*
 * Stand-in for the maker's agent framework (Torritix.Client.Framework.Security.Encryption):
 * EncryptionHelper, which keeps the desktop app's cache objects in encrypted files. An object is
 * written with XmlSerializer and encrypted with AES-256-CBC; the key is the SHA-256 of the caller's
 * key prefix and a fresh IV leads each file. Failures are logged to the caller's logger and thrown.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Torritix.Tribbles.Common.Logging;

namespace Torritix.Client.Framework.Security.Encryption
{
    public static class EncryptionHelper
    {
        public static void SaveObjectToEncryptDataFile(object obj, string filePath, string keyPrefix, ILog logger)
        {
            try
            {
                using (Aes aes = CreateAes(keyPrefix))
                using (FileStream file = File.Create(filePath))
                {
                    aes.GenerateIV();
                    file.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(file, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        new XmlSerializer(obj.GetType()).Serialize(crypto, obj);
                    }
                }
            }
            catch (Exception ex)
            {
                logger?.Error("Could not save {0}: {1}", filePath, ex.Message);
                throw;
            }
        }

        public static T LoadObjectFromEncryptDataFile<T>(string filePath, string keyPrefix, ILog logger)
        {
            try
            {
                using (Aes aes = CreateAes(keyPrefix))
                using (FileStream file = File.OpenRead(filePath))
                {
                    byte[] iv = new byte[aes.BlockSize / 8];
                    if (file.Read(iv, 0, iv.Length) != iv.Length)
                    {
                        throw new InvalidDataException("The file is too short.");
                    }
                    aes.IV = iv;
                    using (var crypto = new CryptoStream(file, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        return (T)new XmlSerializer(typeof(T)).Deserialize(crypto);
                    }
                }
            }
            catch (Exception ex)
            {
                logger?.Error("Could not load {0}: {1}", filePath, ex.Message);
                throw;
            }
        }

        private static Aes CreateAes(string keyPrefix)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(keyPrefix ?? string.Empty));
            }
            return aes;
        }
    }
}
