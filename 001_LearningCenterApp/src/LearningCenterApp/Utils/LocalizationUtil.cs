/*
 * Builds three lookup tables keyed by two-letter language code and splits UI culture names into
 * language and locale. For each of the seven supported languages, the tables give a feedback
 * language number, an online search URL template and a culture code. All three are filled once, in
 * the static constructor, from parallel arrays. An unsupported language falls back to en with
 * locale us.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LearningCenterApp.Utils
{
    /// <summary>
    /// Support Local Language Dictionary for controls which must set different configure for individual language
    /// </summary>
    internal static class LocalizationUtil
    {
        /// <summary>
        /// Order matters: the static constructor pairs the entry at index i of this array with the
        /// entry at the same index of each of the three arrays below. All four arrays must keep the
        /// same length and order, and index 0 is the default language.
        /// </summary>
        static readonly string[] SupportLanArray = { "en", "fr", "es", "de", "zh", "ja", "pt" };
        static readonly int[] LanIdArray = { 1, 2, 3, 5, 6, 8, 27 };
        static readonly Dictionary<string, int> LanguageIdDictionary;
        /// <summary>
        /// The first template uses only {2}; the others place {0}, {1} and {2} in the query string.
        /// </summary>
        static readonly string[] SearchUrlArray = {"http://pilot.search.vendor.example/{2}",
                "http://search.euro.vendor.example/results.aspx?s=gen&c={1}&l={0}&cs=&cat=all&k={2}",
                "http://search.euro.vendor.example/results.aspx?s=gen&c={1}&l={0}&cs=&cat=all&k={2}",
                "http://search.euro.vendor.example/results.aspx?s=gen&c={1}&l={0}&cs=&cat=all&k={2}",
                "http://search.ap.vendor.example/results.aspx?s=gen&c={1}&l={0}&cs=&cat=all&k={2}",
                "http://searchapj.vendor.example/results.aspx?s=gen&c={1}&l={0}&cs=&cat=all&k={2}",
                "http://search.la.vendor.example/results.aspx?s=gen&c={1}&l={0}&cs=&cat=all&k={2}"};
        static readonly Dictionary<string, string> SearchUrlDictionary;
        static readonly string[] LanguageCodeArray = { "en-us", "fr-fr", "es-mx", "de-de", "zh-cn", "ja-jp", "pt-br" };
        static readonly Dictionary<string, string> LanguageCodeDictionary;
        static readonly CultureInfo EnCulture = new CultureInfo("en-US");

        static LocalizationUtil()
        {
            LanguageIdDictionary = new Dictionary<string, int>();
            SearchUrlDictionary = new Dictionary<string, string>();
            LanguageCodeDictionary = new Dictionary<string, string>();

            // If one of the paired arrays is shorter, indexing it throws here, and a repeated code
            // makes Add throw. Either way the type initializer fails, and every later use of the
            // class throws.
            for (int i = 0; i < SupportLanArray.Length; i++)
            {
                LanguageIdDictionary.Add(SupportLanArray[i], LanIdArray[i]);
                SearchUrlDictionary.Add(SupportLanArray[i], SearchUrlArray[i]);
                LanguageCodeDictionary.Add(SupportLanArray[i], LanguageCodeArray[i]);
            }
        }

        internal static IReadOnlyDictionary<string, int> FeedbackLanguageIdDict
        {
            get { return LanguageIdDictionary; }
        }

        internal static IReadOnlyDictionary<string, string> OnlineSearchUrlDict
        {
            get { return SearchUrlDictionary; }
        }

        internal static IReadOnlyDictionary<string, string> QSGLanCodeDict
        {
            get { return LanguageCodeDictionary; }
        }

        internal static string DefaultLanguage
        {
            get
            {
                return SupportLanArray[0];
            }
        }

        internal static string DefaultLocale
        {
            get { return "us"; }
        }

        /// <summary>
        /// NOTES: Only for language with locale within region between A - Z
        /// </summary>
        internal static void ParseUICultureName(string name, out string lan, out string locale, bool isSupportiveCheck = true)
        {
            // Examples: "fr-FR" gives fr and FR, "ja" gives ja and us, and "xx-YY" gives en and us
            // when the check is on. Split returns at least one token, so an empty name gives an
            // empty lan, which the check then replaces with en. The Contains check is
            // case-sensitive.
            string[] tokens = name.Split('-');
            lan = tokens.Length > 0 ? tokens[0] : DefaultLanguage;
            locale = tokens.Length > 1 ? tokens[1] : DefaultLocale;

            if (isSupportiveCheck && !SupportLanArray.Contains(lan))
            {
                lan = DefaultLanguage;
                locale = DefaultLocale;
            }
        }

        /// <summary>
        /// Always the en-US number format, whatever the UI culture, so numbers print and parse with
        /// a dot as the decimal separator.
        /// </summary>
        internal static IFormatProvider GetNumberFormatProvider()
        {
            return EnCulture.NumberFormat;
        }
    }
}
