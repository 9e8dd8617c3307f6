/*
 * Checks that ParseUICultureName keeps a supported UI culture as its language and locale parts,
 * and turns an unsupported one into US English.
 */
using LearningCenterApp.Utils;
using Xunit;

namespace App.Tests
{
    public class LocalizationUtilTests
    {
        [Fact]
        public void UnsupportedUiLanguageFallsBackToUsEnglish()
        {
            string language, locale;
            LocalizationUtil.ParseUICultureName("de-AT", out language, out locale, true);
            Assert.Equal(new[] { "de", "AT" }, new[] { language, locale });
            // The parsed language must also be a key of FeedbackLanguageIdDict, so lookups from
            // the result do not throw.
            Assert.Equal(5, LocalizationUtil.FeedbackLanguageIdDict[language]);

            LocalizationUtil.ParseUICultureName("ko-KR", out language, out locale, true);
            // "ko-KR" is not supported, so both out values are replaced: "en" with a lower-case
            // "us".
            Assert.Equal(new[] { "en", "us" }, new[] { language, locale });
        }
    }
}
