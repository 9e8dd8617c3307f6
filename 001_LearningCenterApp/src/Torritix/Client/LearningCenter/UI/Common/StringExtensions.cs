using System.Globalization;

namespace Torritix.Client.LearningCenter.UI.Common
{
    public static class StringExtensions
    {
        /// <summary>
        /// string.Format with this string as the format, in the current culture.
        /// </summary>
        public static string Format(this string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }
}
