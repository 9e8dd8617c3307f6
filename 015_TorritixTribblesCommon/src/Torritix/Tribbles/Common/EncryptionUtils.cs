using System;

namespace Torritix.Tribbles.Common
{
    /// <summary>
    /// The product decrypts its hidden settings here. Those values stay hidden in this build:
    /// there is no decoder, and every call is refused.
    /// </summary>
    public static class EncryptionUtils
    {
        public static string Decrypt(string cipher, string key, string iv)
        {
            throw new NotSupportedException("Encrypted settings are not decoded in this build; their values stay hidden.");
        }
    }
}
