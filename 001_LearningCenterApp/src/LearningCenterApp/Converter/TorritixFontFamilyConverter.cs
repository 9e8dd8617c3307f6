using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace LearningCenterApp.Converter
{
    /// <summary>
    /// The brand font has no Japanese or Chinese glyphs: for those UI languages text is measured
    /// and shown in the system message font, as the articles' stylesheet does (HtmlArticle).
    /// </summary>
    public static class TorritixFontFamilyConverter
    {
        public static FontFamily ConvertToOSDefaultFont(FontFamily fontFamily)
        {
            string language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            return language == "ja" || language == "zh" ? SystemFonts.MessageFontFamily : fontFamily;
        }
    }
}
