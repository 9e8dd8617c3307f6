/*
 * WCF service contract, gated by an authentication attribute, through which clients set a
 * language, browse categories, articles and content sources, rate content, search articles, fetch
 * a quick-start guide path and check browser emulation for a process.
 */
using System.Collections.Generic;
using System.Security;
using System.ServiceModel;
using System.Threading.Tasks;
using Torritix.Client.Framework.Security;
using Torritix.Tribbles.Plugins.ContentManager.Contracts;
using Category = Torritix.Tribbles.Plugins.ContentManager.Contracts.Category;

namespace Torritix.Tribbles.Plugins.ContentManager.Capabilities
{
    [ServiceContract]
    [AuthenticationRequired]
    public interface IContentManagerCapabilityApi
    {
        /// <summary>
        /// Both accessors are marked as separate operations, so a client can read or change the
        /// language over the service.
        /// </summary>
        string ClientLanguage { [OperationContract] get; [OperationContract] set; }

        [OperationContract]
        IEnumerable<Category> GetCategories();

        [OperationContract]
        IEnumerable<Category> GetEngCategories();

        /// <summary>
        /// Published under the name GetCategoryByArticle, so clients see that operation name rather
        /// than GetCategory.
        /// </summary>
        [OperationContract(Name = "GetCategoryByArticle")]
        Category GetCategory(Article article);

        [OperationContract]
        ActionCategory GetKnownCategory(string title);

        [OperationContract]
        Article GetArticle(string title);

        [OperationContract]
        IEnumerable<ContentSource> GetAllContents(Category category);

        [OperationContract]
        void LikeThisContent(ContentSource content, bool likeOrNot);

        [OperationContract]
        Task<string> GetQuickStartGuidePath();

        [OperationContract]
        IEnumerable<Article> ArticleSearch(string keyword);

        [OperationContract]
        void CheckBrowserEmulation(string processName);
    }
}
