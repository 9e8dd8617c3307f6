namespace Torritix.Tribbles.Plugins.ContentManager.Repositories
{
    /// <summary>An entry of the repository index: the category file (Path, relative to the repository) of an OS and language.</summary>
    internal class CategoryConfigFile
    {
        public string Language { get; set; }

        public string OS { get; set; }

        public string Path { get; set; }
    }
}
