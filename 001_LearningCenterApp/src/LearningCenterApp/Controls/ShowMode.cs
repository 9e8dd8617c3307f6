namespace LearningCenterApp.Controls
{
    /// <summary>
    /// The show mode.
    /// </summary>
    public enum ShowMode
    {
        /// <summary>
        /// The user_ manual.
        /// </summary>
        User_Manual,

        /// <summary>
        /// The start_ guide.
        /// </summary>
        Start_Guide
    }
}
