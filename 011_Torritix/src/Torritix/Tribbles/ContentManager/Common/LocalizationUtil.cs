using System;
using System.Collections.Generic;
using System.Linq;

namespace Torritix.Tribbles.ContentManager.Common
{
    /// <summary>
    /// ALBEDEX localization Util
    /// </summary>
    public static class LocalizationUtil
    {
        //QuickStartGuide has multiple languages and code area 
        private static readonly string[] SupportLanArray = { "en", "fr", "es", "de", "zh", "ja", "pt" };
        private static readonly string[] LanguageCodeArray = { "en-us", "fr-fr", "es-mx", "de-de", "zh-cn", "ja-jp", "pt-br" };
        private static readonly Dictionary<string, string> LanguageCodeDictionary
            = new Dictionary<string, string>();

        static LocalizationUtil()
        {
            for (int i = 0; i < SupportLanArray.Length; i++)
            {
                LanguageCodeDictionary.Add(SupportLanArray[i], LanguageCodeArray[i]);
            }
        }

        /// <summary>
        /// Dictionary for Language-Code 
        /// ex. en-us / fr-fr / es-mx / de-de / zh-cn / ja-jp /pt-br
        /// </summary>
        public static IDictionary<string, string> QSGLanCodeDict { get { return LanguageCodeDictionary; } }

        /// <summary>
        /// Gets the default national language as en (since en is always there)
        /// </summary>
        public static string DefaultLanguage { get { return SupportLanArray[0]; } }

        /// <summary>
        /// Gets the default locale as us (which is the default locale of en culture)
        /// </summary>
        public static string DefaultLocale { get { return "us"; } }

        /// <summary>
        /// Parse the UI culture name to national language name and locale name
        /// </summary>
        /// <param name="name">the name of the culture</param>
        /// <param name="lan">national language name</param>
        /// <param name="locale">locale name(mostly use as country name)</param>
        /// <param name="isSupportiveCheck">exist for old logical</param>
        public static void ParseUICultureName(string name, out string lan, out string locale, bool isSupportiveCheck = true)
        {
            var nameParts = name.Split('-');
            lan = nameParts.Length == 0 ? DefaultLanguage : nameParts[0];
            locale = nameParts.Length > 1 ? nameParts[1] : DefaultLocale;
            if (isSupportiveCheck && !SupportLanArray.Contains(lan))
            {
                lan = DefaultLanguage;
                locale = DefaultLocale;
            }
        }
    }
}
