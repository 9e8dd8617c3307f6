/*
 * Runs ContentManagerService operations against one agent shared through the ContentAgent class
 * fixture, on the installed content and the example machine. One test opens its own pipe channel
 * to the capability API. Tests that change shared files restore or delete them in finally blocks,
 * so later tests see the shipped state. MachineTests starts an agent of its own with another
 * model.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ALBEDEX.Plugin.Interface;
using Microsoft.Win32;
using Torritix.Client.Framework.Security.Client;
using Torritix.Tribbles.Plugins.ContentManager.Capabilities;
using Torritix.Tribbles.Plugins.ContentManager.Contracts;
using Xunit;

namespace ContentManager.Tests
{
    /// <summary>Each operation through the 011 proxies, on the example machine (Windows 10, a "Lumen 7490") and the shipped content.</summary>
    public class OperationTests : IClassFixture<ContentAgent>
    {
        /// <summary>
        /// Titles of the shipped category list, expected whatever client language a test sets.
        /// </summary>
        private static readonly string[] Titles = { "Get started", "Network", "Accessories" };
        private readonly ContentAgent fixture;
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own service
        /// object.
        /// </summary>
        private readonly ContentManagerService service = new ContentManagerService();

        public OperationTests(ContentAgent fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ClientLanguage_ChoosesTheContent_ElseTheDefaultLanguage()
        {
            // The language is kept as it was given, yet the same categories come back, as the test
            // name says the default language is used when no content exists for it.
            service.ClientLanguage = "fr";
            Assert.Equal("fr", service.ClientLanguage);
            Assert.Equal(Titles, service.GetCategories().Select(c => c.Title));
        }

        [Fact]
        public void GetCategories_ForTheOsLanguageAndLineOfBusiness()
        {
            var categories = service.GetCategories().ToList();
            Assert.Equal(Titles, categories.Select(c => c.Title));
            // Each icon path must point to a file that exists, not only be filled in.
            Assert.All(categories, c => Assert.True(File.Exists(c.IconPath)));
            Assert.Equal(new[] { "Set up your Lumen" }, categories[0].Articles.Select(a => a.Title));
            Article wifi = categories[1].Articles.Single();
            // The wifi article is local, and its path is resolved under the installed en-US
            // folder.
            Assert.Equal(new object[] { ContentLocationType.Local, Path.Combine(ContentAgent.EnUs, "articles", "wifi.html") }, new object[] { wifi.LocationType, wifi.ContentPath });
        }

        [Fact]
        public void GetEngCategories()
        {
            // Even with a Japanese client language, the English list is returned.
            service.ClientLanguage = "ja";
            Assert.Equal(Titles, service.GetEngCategories().Select(c => c.Title));
        }

        [Fact]
        public void GetKnownCategory()
        {
            ActionArticle candidate = service.GetKnownCategory("Find Accessories").CandidateArticles.Single();
            // The candidate's icon comes back as a full path under the en-US icons folder.
            Assert.Equal(new[] { "Shop for accessories", Path.Combine(ContentAgent.EnUs, "icons", "findaccessories.png") }, new[] { candidate.RefArticle, candidate.ActionIco });
            Assert.Equal(new[] { "Set up your Lumen", "Connect to a wireless network" },
                service.GetKnownCategory("Featured Articles").CandidateArticles.Select(a => a.RefArticle));
            // An unknown name returns null rather than throwing.
            Assert.Null(service.GetKnownCategory("Unknown Articles"));
        }

        [Fact]
        public void GetArticle_AndItsCategory()
        {
            Article article = service.GetArticle("Shop for accessories");
            // This article is remote, so its content path is a URL. GetCategory then finds the
            // category that holds it.
            Assert.Equal(new object[] { ContentLocationType.Remote, "https://www.torritix.example/accessories" }, new object[] { article.LocationType, article.ContentPath });
            Assert.Equal("Accessories", service.GetCategory(article).Title);
            // The Aurora article belongs to another line of business, so it is not found on this
            // Lumen machine.
            Assert.Null(service.GetArticle("Set up your Aurora"));
        }

        [Fact]
        public void ArticleSearch_ByTitleAndKeywords()
        {
            // "WIFI" is not in the title, so this match does not come from the title, which the
            // test name puts down to keywords.
            Assert.Equal(new[] { "Connect to a wireless network" }, service.ArticleSearch("WIFI").Select(a => a.Title));
            // Lower-case "set up" still finds "Set up your Lumen".
            Assert.Equal(new[] { "Set up your Lumen" }, service.ArticleSearch("set up").Select(a => a.Title));
        }

        [Fact]
        public async Task GetQuickStartGuidePath_TheLocalGuide_ElseNetError()
        {
            // The guide's name carries the machine's model and language, here Lumen_7490 and
            // en-us.
            string guide = Path.Combine(ContentAgent.AppData, "StartGuide", "Lumen_7490_en-us.pdf");
            File.Delete(guide);
            // Without the local file, the call returns the text "net error" instead of a path.
            Assert.Equal("net error", await service.GetQuickStartGuidePath());
            Directory.CreateDirectory(Path.GetDirectoryName(guide));
            // Any content will do; only a file at that path is needed.
            File.WriteAllText(guide, "%PDF-1.4");
            try
            {
                Assert.Equal(guide, await service.GetQuickStartGuidePath());
            }
            finally
            {
                File.Delete(guide);
            }
        }

        [Fact]
        public void CheckBrowserEmulation_SetsTheRegistryValues()
        {
            service.CheckBrowserEmulation("Torritix Help & Support.exe");
            Thread.Sleep(5000); // Mono writes a changed key to its files some seconds later
            const string features = @"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\";
            using (RegistryKey emulation = Registry.LocalMachine.OpenSubKey(features + "FEATURE_BROWSER_EMULATION"))
            using (RegistryKey input = Registry.LocalMachine.OpenSubKey(features + "FEATURE_NINPUT_LEGACYMODE"))
            {
                // The values are compared as boxed integers, each stored under the executable's
                // name.
                Assert.Equal(new object[] { 11000, 0 }, new[] { emulation.GetValue("Torritix Help & Support.exe"), input.GetValue("Torritix Help & Support.exe") });
            }
        }

        [Fact]
        public void GetAllContents_AndLikeThisContent()
        {
            // Opens a channel straight to the agent's capability endpoint over a named pipe for
            // the two calls below.
            IContentManagerCapabilityApi channel = new ClientAgentFactory<IContentManagerCapabilityApi>(
                "net.pipe://localhost/Torritix Help & Support/ContentManager/IContentManagerCapabilityApi").CreateChannel();
            // Only Title is set on the category passed in, and the Network category yields exactly
            // one content source.
            ContentSource content = channel.GetAllContents(new Category { Title = "Network" }).Single();
            Assert.Equal(Path.Combine(ContentAgent.EnUs, "articles", "wifi.html"), content.ContentPath);
            channel.LikeThisContent(content, true);
            // The like is checked through the agent's log line that names the content path.
            fixture.Agent.WaitForLog("The user likes " + content.ContentPath);
        }

        [Fact]
        public void CategoryFileWhoseSignatureFails_IsRefused()
        {
            string file = Path.Combine(ContentAgent.EnUs, "Categories.xml");
            // The signed bytes are kept so the finally block can put the file back exactly.
            byte[] signed = File.ReadAllBytes(file);
            // Renaming a category leaves the XML well formed, so the refusal comes from the
            // signature check alone.
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"Network\"", "\"Networking\""));
            try
            {
                // A refused file gives an empty list, not an exception.
                Assert.Empty(service.GetCategories());
                fixture.Agent.WaitForLog("The category file is refused");
            }
            finally
            {
                File.WriteAllBytes(file, signed);
            }
        }

        [Fact]
        public void GetBeautyShotOfCurrentMachine_TheStoredPicture_ElseNone()
        {
            var beautyShot = new BeautyShotService();
            string picture = Path.Combine(ContentAgent.AppData, "BeautyShot", "beautyshot.png");
            File.Delete(picture);
            // With no stored picture the result is an empty string, not null.
            Assert.Equal("", beautyShot.GetBeautyShotOfCurrentMachine());
            // Any PNG will do; the network icon is copied in as the stored picture.
            File.Copy(Path.Combine(ContentAgent.EnUs, "icons", "network.png"), picture);
            try
            {
                Assert.Equal(picture, beautyShot.GetBeautyShotOfCurrentMachine());
            }
            finally
            {
                File.Delete(picture);
            }
        }
    }

    /// <summary>
    /// Starts an agent of its own with a model that names no line of business, instead of using the
    /// shared fixture.
    /// </summary>
    public class MachineTests
    {
        [Fact]
        public void AModelThatNamesNoLineOfBusiness_StillGetsTheService()
        {
            using (var agent = ContentAgent.Start("Torritix System"))
            {
                // Such a machine still gets the three categories.
                Assert.Equal(3, new ContentManagerService().GetCategories().Count());
            }
        }
    }
}
