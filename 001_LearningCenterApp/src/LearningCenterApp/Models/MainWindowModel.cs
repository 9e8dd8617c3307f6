using Torritix.Tribbles.Plugins.SystemInfo;

namespace LearningCenterApp.Models
{
    /// <summary>
    /// What the main window knows of the machine.
    /// </summary>
    public class MainWindowModel
    {
        public OSInfo OSInformation { get; set; }

        public BiosInfo BiosInformation { get; set; }

        public string OSLanguage { get; set; }

        public string Region { get; set; }

        public string Lob { get; set; }
    }
}
