namespace LearningCenterApp.Controls
{
    /// <summary>
    /// Interface to define an panel which consume PanelHostAnimationService
    /// </summary>
    public interface IPanelAnimationService
    {
        /// <summary>
        /// Method to run Slide Out animation
        /// </summary>
        void BeginSlideOut();

        /// <summary>
        /// Method to run Slide In animation
        /// </summary>
        void BeginSlideIn();
    }
}
