/*
 * Category identifiers numbered 0 to 4, with CategoryNull set to -1, outside that range.
 */
namespace Torritix.LearningCenter
{
    public enum CategoryType
    {
        CategoryNull = -1,
        Category1 = 0,
        Category2 = 1,
        Category3 = 2,
        Category4 = 3,
        Category5 = 4,
    }
}
