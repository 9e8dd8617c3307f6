using System.IO;
using System.Threading.Tasks;
using Torritix.Tribbles.ContentManager.Common;
using Torritix.Tribbles.ContentManager.Plugins;
using Torritix.Tribbles.Plugins.ContentManager.Contracts;
using Torritix.Tribbles.Plugins.SystemInfo;

namespace Torritix.Tribbles.Plugins.ContentManager.Repositories
{
    /// <summary>
    /// The machine's quick start guides, kept in the StartGuide folder beside the content repository as
    /// &lt;line of business&gt;_&lt;key part&gt;_&lt;guide language code&gt;.pdf (e.g. Lumen_7490_en-us.pdf).
    /// </summary>
    internal class TorritixFileRepository : ITorritixFileRepository
    {
        public Task<ContentSource> GetStartGuide(string lineOfBusiness, FormFactor formFactor, string keyPartOfFileName, string serviceTag)
        {
            string lan, locale;
            LocalizationUtil.ParseUICultureName(PluginContext.Language, out lan, out locale);
            string path = Path.Combine(Path.GetDirectoryName(PluginContext.ContentRepoRoot), "StartGuide",
                string.Format("{0}_{1}_{2}.pdf", lineOfBusiness, keyPartOfFileName, LocalizationUtil.QSGLanCodeDict[lan]));
            PluginContext.Logger.Debug("Quick start guide: {0}", path);
            return Task.FromResult(File.Exists(path) ? new ContentSource { ContentPath = path } : null);
        }
    }
}
