namespace LearningCenterApp.ViewModels
{
    #region

    using System.Windows.Input;
    using Torritix.Client.LearningCenter.UI.Common;

    #endregion

    /// <summary>
    ///     FixedCategoryViewModel
    /// </summary>
    public class FixedCategoryViewModel : ViewModelBase
    {
        /// <summary>
        ///     Gets or sets CategoryText
        /// </summary>
        public string CategoryText { get; set; }

        /// <summary>
        ///     Gets or sets Subtext
        /// </summary>
        public string Subtext { get; set; }

        /// <summary>
        ///     Gets or sets IconUri
        /// </summary>
        public System.Uri IconUri { get; set; }

        /// <summary>
        ///     Gets or sets CategoryCmd
        /// </summary>
        public ICommand CategoryCmd { get; set; }

        public string FixedCategoryToolTipText
        {
            get
            {
                return this.CategoryText + " " + this.Subtext;
            }
        }
    }
}
