/*
 * Builds the feedback page address from the current UI culture and the data it is given.
 * FeedbackUri is recomputed on each read. The UI culture name is split into language and country,
 * and the language picks a feedback language id from LocalizationUtil. The service tag, OS
 * language and region are escaped into the query string.
 */
namespace LearningCenterApp.ViewModels
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Windows.Input;
    using Torritix.Client.LearningCenter.UI.Common;
    using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.ViewModels;
    using global::LearningCenterApp.Models;
    using global::LearningCenterApp.Utils;

    /// <summary>
    /// The in-app feedback page. The page gets the machine's service tag, the UI language (and its
    /// feedback language id) and the OS language and region.
    /// </summary>
    public class FeedbackViewModel : ViewModelBase
    {
        /// <summary>
        /// {0} country and {1} language form the path; {2} is the language id, {3} service tag, {4}
        /// OS language, {5} region.
        /// </summary>
        private const string FeedbackUrl = "http://www.vendor.example/support/feedback/{0}/{1}?lid={2}&st={3}&oslang={4}&region={5}";
        private readonly DeviceInfoPaneViewModel deviceInfo;
        private readonly MainWindowModel model;

        public FeedbackViewModel(DeviceInfoPaneViewModel deviceInfo, MainWindowModel model)
        {
            this.deviceInfo = deviceInfo;
            this.model = model;
        }

        public ICommand NavigateCmd { get; set; }

        public bool TriggerNavigate { get; set; }

        public Action<HomePageContentEnum> UpdateHomePageContentAction { get; set; }

        public Uri FeedbackUri
        {
            get
            {
                string language, country;
                LocalizationUtil.ParseUICultureName(Thread.CurrentThread.CurrentUICulture.Name, out language, out country, true);
                // InvariantCulture keeps the formatting independent of the user's locale.
                return new Uri(string.Format(
                    CultureInfo.InvariantCulture,
                    FeedbackUrl,
                    country,
                    language,
                    LocalizationUtil.FeedbackLanguageIdDict[language],
                    Uri.EscapeDataString(this.deviceInfo.ServiceTag ?? string.Empty),
                    Uri.EscapeDataString(this.model.OSLanguage ?? string.Empty),
                    Uri.EscapeDataString(this.model.Region ?? string.Empty)));
            }
        }
    }
}
