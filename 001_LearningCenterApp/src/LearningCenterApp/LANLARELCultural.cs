namespace LearningCenterApp
{
    /// <summary>
    /// An entry of the main window's language box: the name it shows.
    /// </summary>
    public class LANLARELCultural
    {
        public string CultureDisplay { get; set; }
    }
}
