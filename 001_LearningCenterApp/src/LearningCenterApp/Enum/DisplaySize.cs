/*
 * Display size levels with explicit values from 0 to 3, where Default is 0.
 */
namespace LearningCenterApp.Enum
{
    public enum DisplaySize
    {
        Default = 0,
        Small = 1,
        Medium = 2,
        Large = 3
    }
}
