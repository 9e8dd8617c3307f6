/*
 * Wraps one content Category for binding: the tile shows its Title, exposes the category as both
 * DataModel and CategoryModel, and offers LoadCategoryCmd.
 */
namespace LearningCenterApp.ViewModels
{
    using System.Windows.Input;
    using Torritix.Client.LearningCenter.UI.Common;
    using Torritix.Tribbles.Plugins.ContentManager.Contracts;

    /// <summary>
    /// A category tile of the home page.
    /// </summary>
    public class CategoryViewModel : ViewModelBase
    {
        public CategoryViewModel(Category category)
        {
            this.DataModel = category;
        }

        public Category DataModel { get; private set; }

        public Category CategoryModel
        {
            get { return this.DataModel; }
        }

        public string CategoryText
        {
            get { return this.DataModel.Title; }
        }

        /// <summary>
        /// Set by whoever creates the tile; it stays null until then.
        /// </summary>
        public ICommand LoadCategoryCmd { get; set; }
    }
}
