using System.IO;

namespace Torritix.Tribbles.Plugins.ContentManager.Configuration
{
    /// <summary>
    /// Where the content repository lives under ProgramData, the default repository index (the OS and language of each
    /// category file) and the schemas of the index and of the category files; the last three are the files beside this one.
    /// </summary>
    internal static class Config
    {
        internal static string ContentRepoRelativePath
        {
            get { return Path.Combine("Torritix", "Torritix Help & Support", "ContentRepo"); }
        }

        internal static string ContentRepo_Configuration
        {
            get { return Read("ContentRepo.Configuration.xml"); }
        }

        internal static string ContentRepo_ConfigurationXSD
        {
            get { return Read("ContentRepo.Configuration.xsd"); }
        }

        internal static string Categories_ConfigurationXSD
        {
            get { return Read("Categories.Configuration.xsd"); }
        }

        private static string Read(string name)
        {
            using (var reader = new StreamReader(typeof(Config).Assembly.GetManifestResourceStream(typeof(Config).Namespace + "." + name)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
