namespace LearningCenterApp.ViewModels
{
    #region

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Torritix.Client.LearningCenter.UI.Common;

    #endregion

    /// <summary>
    ///     LeftNavItemContentViewModel
    /// </summary>
    public class LeftNavItemContentViewModel : ViewModelBase
    {
        /// <summary>
        ///     navItemInstruction
        /// </summary>
        private string navItemInstruction;

        /// <summary>
        ///     Gets or sets NavItemLogoIcon
        /// </summary>
        public System.Uri NavItemLogoIcon { get; set; }

        /// <summary>
        ///     Gets or sets NavItemInstruction
        /// </summary>
        public string NavItemInstruction
        {
            get
            {
                return this.navItemInstruction;
            }

            set
            {
                this.navItemInstruction = value;
                this.OnPropertyChanged("NavItemInstruction");
                this.OnPropertyChanged("NavItemToolTip");
            }
        }

        public ToolTip NavItemToolTip 
        {
            get
            {
                return new ToolTip() { Content = this.NavItemInstruction };
            }
        } 
        /// <summary>
        ///     Gets or sets NavItemButtonContent
        /// </summary>
        public string NavItemButtonContent { get; set; }

        /// <summary>
        ///     Gets or sets NavItemButtonCmd
        /// </summary>
        public ICommand NavItemButtonCmd { get; set; }

        /// <summary>
        ///     Gets or sets NavItemSubText
        /// </summary>
        public string NavItemSubText { get; set; }

        /// <summary>
        ///     Gets or sets NavItemSubTextVisibility
        /// </summary>
        public Visibility NavItemSubTextVisibility { get; set; }

        /// <summary>
        ///     Gets or sets NavItemLinkCmd
        /// </summary>
        public ICommand NavItemLinkCmd { get; set; }

        /// <summary>
        ///     Gets or sets NavItemLinkText
        /// </summary>
        public string NavItemLinkText { get; set; }

        /// <summary>
        ///     Gets or sets NavItemLinkVisibility
        /// </summary>
        public Visibility NavItemLinkVisibility { get; set; }

        /// <summary>
        ///     Gets or sets PanelClosingCmd
        /// </summary>
        public ICommand PanelClosingCmd { get; set; }

        /// <summary>
        /// Indicates whether navigate status
        /// </summary>
        private bool navItemButtonIsEnabled = true;

        /// <summary>
        ///     Gets or sets a value indicating whether navigate status
        /// </summary>
        public bool NavItemButtonIsEnabled 
        {
            get 
            {
                return this.navItemButtonIsEnabled;
            }

            set 
            {
                this.navItemButtonIsEnabled = value;
                this.OnPropertyChanged("NavItemButtonIsEnabled");
            }
        }

        public string ButtonToolTipContent { get; set; }
    }
}
