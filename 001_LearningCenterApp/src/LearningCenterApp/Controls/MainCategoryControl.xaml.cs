/*
 * Code-behind for an empty WPF user control; the constructor only loads its markup through
 * InitializeComponent.
 */
namespace LearningCenterApp.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MainCategoryControl.xaml
    /// </summary>
    public partial class MainCategoryControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainCategoryControl"/> class.
        /// </summary>
        public MainCategoryControl()
        {
            InitializeComponent();
        }
    }
}
