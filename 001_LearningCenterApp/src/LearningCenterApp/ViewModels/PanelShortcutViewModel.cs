/*
 * Describes one left navigation shortcut: its icons, text, command, the content panel it opens and
 * whether it is selected. Both constructors give the content panel a closing command that clears
 * IsSelected, so closing the panel deselects its shortcut.
 */
using System;
using System.Windows.Input;
using Torritix.Client.LearningCenter.UI.Common;

namespace LearningCenterApp.ViewModels
{
    public class PanelShortcutViewModel : ViewModelBase
    {
        public PanelShortcutViewModel()
        {
            NavItemContents = new LeftNavItemContentViewModel()
            {
                PanelClosingCmd = new RelayCommand(p =>
                {
                    IsSelected = false;
                })
            };
        }

        public PanelShortcutViewModel(LeftNavItemContentViewModel navContentVm)
        {
            // Overwrites any closing command already set on the passed view model.
            navContentVm.PanelClosingCmd = new RelayCommand(p =>
            {
                IsSelected = false;
            });

            NavItemContents = navContentVm;
        }

        public Uri ShortcutIcon { get; set; }

        public Uri ShortcutHightIcon { get; set; }

        public Uri ShortcutHoverIcon { get; set; }
        public string ShortcutText { get; set; }

        public ICommand ShortcutCmd { get; set; }

        public LeftNavItemContentViewModel NavItemContents { get; set; }

        private Boolean isSelected;

        public Boolean IsSelected
        {
            get { return this.isSelected; }
            set
            {   
                // Notifies only on an actual change, so bindings are not refreshed for repeated
                // assignments.
                if(this.isSelected != value)
                {
                    this.isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }
    }
}
