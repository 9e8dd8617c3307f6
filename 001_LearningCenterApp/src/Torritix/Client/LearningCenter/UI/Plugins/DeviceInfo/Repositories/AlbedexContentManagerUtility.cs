using ALBEDEX.Plugin.Interface;
using Torritix.Tribbles.Plugins.ContentManager.Contracts;
using LearningCenterApp.Utils.Log;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Repositories
{
    internal class AlbedexContentManagerUtility
    {
        const string ContentManagerPlubinKey = "Torritix Help & Support";
        ContentManagerService service;

        ContentManagerService Proxy
        {
            get
            {
                //We need to initialize the content manager plugin when we call its any api
                if (service == null)
                {  
                    service = new ContentManagerService(ContentManagerPlubinKey);
                }
                return service;
            }
        }

        /// <summary>
        /// Get QuickStartGuide file path.
        /// </summary>
        public async Task<String> GetQuickStartGuidePath()
        {
            return await Proxy.GetQuickStartGuidePath();
        }

        /// <summary>
        /// This method provides a list of support articles based on the given keyword and filter
        /// </summary>
        /// <param name="keyword">Search keyword</param>
        /// <returns>List of support articles</returns>
        public IEnumerable<Article> ArticleSearch(string keyword)
        {
            return Proxy.ArticleSearch(keyword);
        }

        /// <summary>
        /// This method returns the category detail of the given article
        /// </summary>
        /// <param name="article">Article whose category needs to be returned</param>
        /// <returns>Category detail</returns>
        public Category GetCategory(Article article)
        {
            return Proxy.GetCategory(article);
        }

        /// <summary>
        /// This method provides the list of all the categories available
        /// </summary>
        /// <returns>Category lists</returns>
        public IEnumerable<Category> GetCategories()
        {
            return Proxy.GetCategories();
        }

        /// <summary>
        /// This method provides the list of all the categories available in English
        /// </summary>
        /// <returns>Category lists</returns>
        public IEnumerable<Category> GetEngCategories()
        {
            return Proxy.GetEngCategories();
        }

        /// <summary>
        /// This method returns a known category
        /// </summary>
        /// <param name="title">Category title</param>
        /// <returns>category with</returns>
        public ActionCategory GetKnownCategory(string title)
        {
            return Proxy.GetKnownCategory(title);
        }

        /// <summary>
        /// This method provides the detail of the required article
        /// </summary>
        /// <param name="title">Article title</param>
        /// <returns>Complete aticle details</returns>
        public Article GetArticle(string title)
        {
            return Proxy.GetArticle(title);
        }

        public void CheckBrowserEmulation(string processName)
        {
            Proxy.CheckBrowserEmulation(processName);
        }

        /// <summary>
        /// Ping the ContentManager plugin. If we can get catrgory, means have a healthy connection.
        /// </summary>
        /// <returns></returns>
        public bool Ping()
        {
            bool isOK = true;
            try
            {
                Proxy.GetCategories();
            }
            catch (EndpointNotFoundException e)
            {
                isOK = false;
                LogManager.Logger.Error(String.Format("Ping the ContentManager plugin failed. {0}", e.Message));
            }
            catch (AlbedexUnavailableException e)
            {
                isOK = false;
                LogManager.Logger.Error(String.Format("Ping the ContentManager plugin failed. {0}", e.Message));
            }
            return isOK;
        }
    }
}
