/*
 * Placement values that TooltipWindow.Position uses to choose which layout is visible.
 */
namespace LearningCenterApp.Utils
{
    public enum TooltipOrientation
    {
        Top,
        Right
    }
}
