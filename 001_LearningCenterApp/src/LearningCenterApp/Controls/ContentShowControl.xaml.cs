/*
 * Shows either the user manual or the start guide in one embedded browser. Any mode other than
 * these two leaves the browser's current page unchanged.
 */
using LearningCenterApp.ViewModels;
using System.Windows.Controls;

namespace LearningCenterApp.Controls
{
    public partial class ContentShowControl : System.Windows.Controls.UserControl
    {
        public ContentShowControl()
        {
            InitializeComponent();
        }

       public void SetShowMode(ShowMode mode)
       {
           switch (mode)
           {
               case ShowMode.User_Manual:
                   webbrowser.Navigate(new UserManualViewModel().GetUri());
                   break;
               case ShowMode.Start_Guide:
                   webbrowser.Navigate(new StartGuideViewModel().GetUri());
                   break;
           }
      }
    }
}
