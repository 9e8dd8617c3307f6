namespace Torritix.Tribbles.ContentUpdate.Manifest
{
    public enum SupportedOS
    {
        Win8,
        Win10
    }

    /// <summary>The content languages, by their two-letter names.</summary>
    public enum SupportedLanguage
    {
        en,
        fr,
        es,
        de,
        zh,
        ja,
        pt
    }
}
