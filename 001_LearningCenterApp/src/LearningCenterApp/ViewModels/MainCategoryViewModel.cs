/*
 * Loads the content categories on a background task and exposes them as bindable state, along with
 * action title and text properties that notify bindings. Each command property builds a
 * RelayCommand that raises the matching click handler with a null sender and empty arguments.
 * Whoever owns the view decides what each tile does by assigning those handlers.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Torritix.Client.LearningCenter.UI.Common;
using Torritix.Tribbles.Plugins.ContentManager.Contracts;
using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Repositories;
using LearningCenterApp.Utils.Log;


namespace LearningCenterApp.ViewModels
{
    public class MainCategoryViewModel : ViewModelBase
    {
        /// <summary>
        /// Filled by the constructor's background task. The Categories setter swaps the instance
        /// without raising a change notification.
        /// </summary>
        private ObservableCollection<Category> categories = new ObservableCollection<Category>();
        public MainCategoryViewModel()
        {
            // The constructor returns before loading finishes, so Categories starts empty and
            // grows as the content manager utility returns categories.
            Task.Factory.StartNew(() =>
            {
                // Tryblock.Run is given the logger, and its last argument receives the exception
                // and logs its message.
                Torritix.Client.Framework.Tryblock.Run(() =>
                    {
                        AlbedexContentManagerUtility contentUtil = new AlbedexContentManagerUtility();
                        foreach (Category category in contentUtil.GetCategories())
                        {
                            this.Categories.Add(category);
                        }
                        // The debug line reads the first category and that category's first
                        // article, so it needs at least one of each. With an empty result, the
                        // indexing throws after any categories have been added.
                        LogManager.Logger.Debug(string.Format(
                            "[DEBUG] GetCategories: category count is {0}, Category0 Image Path is \"{1}\", First article path is \"{2}\"", 
                            this.Categories.Count, this.Categories[0].IconPath, this.Categories[0].Articles[0].ContentPath));
                    }, LogManager.Logger,
                    e => LogManager.Logger.Error("[ERROR]Load All Categories Error, Exception is " + e.Message));
            });
        }

        /// <summary>
        /// Assigned by the view's owner. The commands read these properties when they execute, so a
        /// handler assigned after a command was fetched is still used.
        /// </summary>
        public EventHandler OnGettingAroundWindowsClick { get; set; }
        public EventHandler OnFindOrInstallAppClick { get; set; }
        public EventHandler OnChangePowerPlanClick { get; set; }
        public EventHandler OnConnectToInternetClick { get; set; }
        public EventHandler OnCreatePinCodeClick { get; set; }
        public EventHandler OnDidYouKnowClick { get; set; }


        public ObservableCollection<Category> Categories
        {
            get { return this.categories; }
            set { this.categories = value; }
        }

        private string actionTitle;

        public string ActionTitle
        {
            get { return actionTitle; }
            set
            {
                // Raises PropertyChanged only when the value differs, so setting the same title
                // again causes no rebind.
                if (actionTitle != value)
                {
                    this.actionTitle = value;
                    this.OnPropertyChanged("ActionTitle");
                }
            }
        }


        private string actionText;

        public string ActionText
        {
            get { return actionText; }
            set
            {
                if (actionText != value)
                {
                    this.actionText = value;
                    this.OnPropertyChanged("ActionText");
                }
            }
        }


        public ICommand GettingAroundWindowsCommand
        {
            get
            {
                // A new command is built on every get. The null check lets the command run without
                // effect when no handler is assigned.
                return new RelayCommand((p) =>
                {
                    if (OnGettingAroundWindowsClick != null)
                    {
                        OnGettingAroundWindowsClick(null, EventArgs.Empty);
                    }
                }
                );
            }
        }

        public ICommand ConnectToInternetCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    if (OnConnectToInternetClick != null)
                    {
                        OnConnectToInternetClick(null, EventArgs.Empty);
                    }
                }
                );
            }
        }

        public ICommand CreatePinCodeCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    if (OnCreatePinCodeClick != null)
                    {
                        OnCreatePinCodeClick(null, EventArgs.Empty);
                    }
                }
                );
            }
        }

        public ICommand FindOrInstallAppCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    if (OnFindOrInstallAppClick != null)
                    {
                        OnFindOrInstallAppClick(null, EventArgs.Empty);
                    }
                }
                );
            }
        }


        public ICommand ChangePowerPlanCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    if (OnChangePowerPlanClick != null)
                    {
                        OnChangePowerPlanClick(null, EventArgs.Empty);
                    }
                }
                );
            }
        }
    }
}
