/*
 * Contract for reading a category file into its category lists.
 */
using Torritix.Tribbles.Plugins.ContentManager.Contracts;

namespace Torritix.Tribbles.Plugins.ContentManager.Repositories
{
    internal interface ICategoryConfigurationLoader
    {
        CategoryConfig LoadCategoryList();
    }
}
