/*
 * Holds the bindable state of the warranty panel: a collection of warranties and three properties
 * that raise a change notice on every set, even when the value is the same. WarrantyItemsInfo
 * entries raise no notices, so changes to an entry already in the collection do not reach the
 * view. Adding or removing entries does, through the ObservableCollection.
 */
namespace LearningCenterApp.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// The warranty panel: registration controls and the machine's warranties.
    /// </summary>
    public class WarrantyPanelViewModel : LeftNavItemContentViewModel
    {
        private Visibility registerControlsVisibility;
        private string warrantyTitle;
        private bool isBlinkEnabled;

        public WarrantyPanelViewModel()
        {
            this.WarrantyItems = new ObservableCollection<WarrantyItemsInfo>();
        }

        /// <summary>
        /// The private setter keeps one collection instance, so bindings stay attached; callers
        /// change its contents instead of replacing it.
        /// </summary>
        public ObservableCollection<WarrantyItemsInfo> WarrantyItems { get; private set; }

        public ICommand RegisterInfoCmd { get; set; }

        public Visibility RegisterControlsVisibility
        {
            get { return this.registerControlsVisibility; }
            set
            {
                this.registerControlsVisibility = value;
                this.OnPropertyChanged("RegisterControlsVisibility");
            }
        }

        public string WarrantyTitle
        {
            get { return this.warrantyTitle; }
            set
            {
                this.warrantyTitle = value;
                this.OnPropertyChanged("WarrantyTitle");
            }
        }

        public bool IsBlinkEnabled
        {
            get { return this.isBlinkEnabled; }
            set
            {
                this.isBlinkEnabled = value;
                this.OnPropertyChanged("IsBlinkEnabled");
            }
        }
    }

    /// <summary>
    /// One warranty of the machine.
    /// </summary>
    public class WarrantyItemsInfo
    {
        public string WarrantyDescription { get; set; }

        /// <summary>
        /// A DateTime with no time zone handling here; whatever Kind the caller gives is kept.
        /// </summary>
        public DateTime EndDate { get; set; }
    }
}
