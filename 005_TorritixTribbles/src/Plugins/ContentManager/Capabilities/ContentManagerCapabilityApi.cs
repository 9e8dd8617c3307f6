/*
 * Answers the client's content queries from the category file chosen by the machine's OS and a
 * language. Every lookup method goes through LoadCategoryConfig and parses the file anew.
 * Categories and articles are matched by Title alone, and the first match wins when titles repeat.
 * The quick start guide comes from the file repository, and browser emulation is handed to a new
 * repository on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MDLC.Tools.XmlSigning.Verify;
using Torritix.Tribbles.ContentManager.Plugins;
using Torritix.Tribbles.Plugins.ContentManager.Contracts;
using Torritix.Tribbles.Plugins.ContentManager.Repositories;

namespace Torritix.Tribbles.Plugins.ContentManager.Capabilities
{
    /// <summary>
    /// Capability of the ContentManager plugin: the categories and articles of the content repository for the
    /// machine's OS and the client's language (read again on each call, so that installed updates show at once),
    /// the quick start guide and the browser emulation of the client.
    /// </summary>
    public class ContentManagerCapabilityApi : IContentManagerCapabilityApi
    {
        /// <summary>
        /// GetQuickStartGuidePath returns this instead of a path when the file repository finds no
        /// guide, so callers compare against it rather than test for null.
        /// </summary>
        private const string NetError = "net error";
        private readonly IContentRepository repository = new ContentRepository();
        private readonly ITorritixFileRepository fileRepository = new TorritixFileRepository();

        public string ClientLanguage
        {
            get { return PluginContext.Language; }
            // This writes the shared PluginContext.Language, so every later lookup through any
            // instance uses the new language.
            set { PluginContext.Language = value; }
        }

        public IEnumerable<Category> GetCategories()
        {
            return this.LoadCategoryConfig(PluginContext.Language).CategoryList;
        }

        public IEnumerable<Category> GetEngCategories()
        {
            // Always English, whatever the client's language.
            return this.LoadCategoryConfig("en").CategoryList;
        }

        public Category GetCategory(Article article)
        {
            // Null when no category holds an article with that title.
            return this.GetCategories().FirstOrDefault(category => category.Articles.Any(a => a.Title == article.Title));
        }

        public ActionCategory GetKnownCategory(string title)
        {
            // Known categories are a separate list in the same file. Returns null when no title
            // matches.
            return this.LoadCategoryConfig(PluginContext.Language).KnownCategories.FirstOrDefault(category => category.Title == title);
        }

        public Article GetArticle(string title)
        {
            return this.GetCategories().SelectMany(category => category.Articles).FirstOrDefault(article => article.Title == title);
        }

        public IEnumerable<ContentSource> GetAllContents(Category category)
        {
            Category found = this.GetCategories().FirstOrDefault(c => c.Title == category.Title);
            // Returns null, not an empty list, when no category has that title.
            return found == null ? null : found.Articles.Select(article => new ContentSource { ContentPath = article.ContentPath }).ToList();
        }

        public void LikeThisContent(ContentSource content, bool likeOrNot)
        {
            // The vote is only logged; nothing is stored.
            PluginContext.Logger.Info("The user {0} {1}.", likeOrNot ? "likes" : "does not like", content.ContentPath);
        }

        public async Task<string> GetQuickStartGuidePath()
        {
            ContentSource guide = await this.fileRepository.GetStartGuide(PluginContext.LOB, PluginContext.MachineFormFactor, PluginContext.ModelNumber, PluginContext.ServiceTag);
            return guide == null ? NetError : guide.ContentPath;
        }

        /// <summary>The articles whose title or keywords hold the keyword, ignoring case.</summary>
        public IEnumerable<Article> ArticleSearch(string keyword)
        {
            // Title and keywords are joined with a space before the search. For example, title
            // "Wi-Fi setup" with keywords "wireless" gives "Wi-Fi setup wireless", so the search
            // text "setup wireless" matches too.
            return this.GetCategories().SelectMany(category => category.Articles)
                .Where(article => (article.Title + " " + article.Keywords).IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        public void CheckBrowserEmulation(string processName)
        {
            // A new repository is made on every call, so nothing carries over between checks.
            new BrowserEmulationRepository().CheckBrowserEmulation(processName);
        }

        /// <summary>The category file of the language; none when the index has none or its signature fails.</summary>
        private CategoryConfig LoadCategoryConfig(string language)
        {
            try
            {
                // Null when the index lists no file for this OS and language.
                CategoryConfigFile file = this.repository.GetConfigFile(PluginContext.OS, language);
                if (file != null)
                {
                    // file.Path is relative to the repository root.
                    return new CategoryConfigurationLoader(Path.Combine(this.repository.RootPath, file.Path)).LoadCategoryList();
                }
            }
            catch (InvalidSignatureException ex)
            {
                // Only signature failures are caught here. Other exceptions reach the caller.
                PluginContext.Logger.Error("The category file is refused: {0}", ex.Message);
            }

            // Empty lists rather than null, so callers can enumerate both lists when the file is
            // absent or refused.
            return new CategoryConfig { CategoryList = new List<Category>(), KnownCategories = new List<ActionCategory>() };
        }
    }
}
