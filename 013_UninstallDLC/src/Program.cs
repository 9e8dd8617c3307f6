/*
 * Maps a command-line switch to an Installer cleanup call; /uninstall and /delregkey use the
 * version given as the second argument, or both 1.0 and 2.0 when it is absent.
 */
using System.Linq;

namespace UninstallDLC {
    public class Program {
        public static void Main(string[] args)
        {
            // No arguments, or an unknown first switch, exits without doing anything.
            if (args == null || args.Length == 0)
                return;

            // Equals makes switch matching exact and case-sensitive.
            if (args[0].Equals("/uninstall"))
            {
                if (args.Count() > 1)
                    Installation.Installer.UninstallDLC(args[1]);
                else
                {
                    Installation.Installer.UninstallDLC("1.0");
                    Installation.Installer.UninstallDLC("2.0");
                }
            }
            else if (args[0].Equals("/delregkey"))
            {
                if (args.Count() > 1)
                    Installation.Installer.DeleteRegistryDirectly(args[1]);
                else
                {
                    Installation.Installer.DeleteRegistryDirectly("1.0");
                    Installation.Installer.DeleteRegistryDirectly("2.0");
                }
            }
            else if (args[0].Equals("/delfile"))
            {
                if (args.Count() > 1)
                {
                    // A second argument other than data or fonts does nothing; omitting it deletes
                    // the legacy data files.
                    if (args[1].Equals("data"))
                        Installation.Installer.DeleteDLCLegacyFiles();
                    else if (args[1].Equals("fonts"))
                        Installation.Installer.RemoveMuseoFonts();
                }
                else
                    Installation.Installer.DeleteDLCLegacyFiles();
            }
        }
    }
}
