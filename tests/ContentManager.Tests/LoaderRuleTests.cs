/*
 * Tests ContentRepository's index lookup and the filtering done by CategoryConfigurationLoader.
 * They run on a private temp copy of the built content repository, which Dispose deletes. Each
 * test can rewrite and re-sign files in its copy without touching the installed content or the
 * other tests.
 */
using System;
using System.IO;
using System.Linq;
using Tests.Shared;
using Torritix.Tribbles.ContentManager.Plugins;
using Torritix.Tribbles.Plugins.ContentManager.Contracts;
using Torritix.Tribbles.Plugins.ContentManager.Repositories;
using Xunit;

namespace ContentManager.Tests
{
    /// <summary>The rules of the repository index and the category file loader, on a copy of the shipped content set.</summary>
    public sealed class LoaderRuleTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ContentManager.Tests." + Guid.NewGuid().ToString("N"));

        public LoaderRuleTests()
        {
            ContentAgent.CopyTree(Path.Combine(AgentProcess.RepoRoot, "out", "ContentRepo"), root);
        }

        [Fact]
        public void TheIndexChoosesByOs_ThenLanguage_ItsFirstTwoLetters_ThenTheDefault()
        {
            string index = Path.Combine(root, "ContentRepo.xml");
            // The index has one default language and three entries, two for Windows 10 and one for
            // Windows 8. It is re-signed right after it is written.
            File.WriteAllText(index, "<ContentRepo xmlns='http://www.torritix.com/lc'><CategoryConfigurations DefaultLang='en-US'>"
                + "<CategoryConfiguration OS='Windows 10' Lang='en-US' ConfigFile='a' /><CategoryConfiguration OS='Windows 10' Lang='fr-FR' ConfigFile='b' />"
                + "<CategoryConfiguration OS='Windows 8' Lang='en-US' ConfigFile='c' /></CategoryConfigurations></ContentRepo>");
            XmlSigner.Program.SignFile(index);
            IContentRepository repository = new ContentRepository(root, true);
            // For Windows 10, "fr-FR" matches b exactly, "fr" matches b by its first two letters,
            // and "de" matches nothing, so it falls back to DefaultLang en-US, which is a.
            // "Windows 8.1 Pro" with "fr" gets c, the only Windows 8 entry.
            Assert.Equal(new[] { "b", "b", "a", "c" }, new[] { "fr-FR", "fr", "de" }.Select(lang => repository.GetConfigFile("Microsoft Windows 10 Pro", lang).Path)
                .Concat(new[] { repository.GetConfigFile("Microsoft Windows 8.1 Pro", "fr").Path }));
            // No entry is for Windows 7, and the default language does not help with that, so the
            // result is null.
            Assert.Null(repository.GetConfigFile("Microsoft Windows 7 Professional", "en-US"));
        }

        [Fact]
        public void TheLoaderKeepsTheArticlesOfTheLineOfBusiness_WhoseFilesExist()
        {
            string enUs = Path.Combine(root, "Win10", "en-US");
            // With wifi.html removed, the only article of the second category has no file, so that
            // category's article list comes back empty.
            File.Delete(Path.Combine(enUs, "articles", "wifi.html"));
            // PluginContext.LOB is static, so each test sets it before loading. AURORA keeps the
            // Aurora setup article.
            PluginContext.LOB = "AURORA";
            CategoryConfig config = new CategoryConfigurationLoader(Path.Combine(enUs, "Categories.xml")).LoadCategoryList();
            Assert.Equal(new[] { "Set up your Aurora" }, config.CategoryList[0].Articles.Select(a => a.Title));
            Assert.Empty(config.CategoryList[1].Articles);
            Assert.Equal("Find Accessories", config.KnownCategories.Single().Title);
        }

        [Fact]
        public void CommentsInTheFiles_AndAMissingIndex_LoadNothingWrong()
        {
            string categories = Path.Combine(root, "Win10", "en-US", "Categories.xml");
            // A comment placed before each Article and CandidateArticle must be skipped, not read
            // as an entry. The file is then re-signed.
            File.WriteAllText(categories, File.ReadAllText(categories).Replace("<Article ", "<!-- an article --><Article ").Replace("<CandidateArticle ", "<!-- a candidate --><CandidateArticle "));
            XmlSigner.Program.SignFile(categories);
            PluginContext.LOB = "LUMEN";
            CategoryConfig config = new CategoryConfigurationLoader(categories).LoadCategoryList();
            Assert.Equal(new[] { "Get started", "Network", "Accessories" }, config.CategoryList.Select(c => c.Title));
            Assert.Equal(new[] { "Find Accessories", "Featured Articles" }, config.KnownCategories.Select(c => c.Title));

            // The Win10 folder holds no ContentRepo.xml, so a lookup there returns null.
            IContentRepository repository = new ContentRepository(Path.Combine(root, "Win10"), true);
            Assert.Null(repository.GetConfigFile("Microsoft Windows 10 Pro", "en-US"));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }
    }
}
