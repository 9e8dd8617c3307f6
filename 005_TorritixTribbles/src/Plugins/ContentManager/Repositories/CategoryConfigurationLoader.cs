/*
 * Turns a signed, schema-validated category XML file into a CategoryConfig. The config holds a
 * list of categories, each with its articles, plus "known" action categories. LoadCategoryList
 * first verifies the file's signature and then reads it through a validating reader whose event
 * handler clears isValidConfiguration. It then walks the root's children to build Category and
 * ActionCategory objects. Articles are kept only if their Lob matches "All" or PluginContext.LOB.
 * Local paths are resolved against the config file's folder and dropped if the file is missing,
 * while other paths go through the optional ParameterParser. Finally, action articles that
 * reference no loaded article title are removed.
 */
using Torritix.Tribbles.Common.Logging;
using Torritix.Tribbles.ContentManager.Plugins;
using Torritix.Tribbles.Plugins.ContentManager.Configuration;
using Torritix.Tribbles.Plugins.ContentManager.Contracts;
using MDLC.Tools.XmlSigning.Verify;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace Torritix.Tribbles.Plugins.ContentManager.Repositories
{
    internal class CategoryConfigurationLoader : ICategoryConfigurationLoader
    {
        #region Constant Strings

        private const string CategoryNodeName = "Category";
        private const string ActionCategoryNodeName = "ActionCategory";
        private const string CandidateArticleNodeName = "CandidateArticle";

        private const string LocationTypePropertyName = "LocationType";
        private const string ArticleNodeName = "Article";
        private const string TitlePropertyName = "Title";
        private const string ActionTextPropertyName = "ActionText";
        private const string RefArticleTitlePropertyName = "RefArticleTitle";
        private const string ActionIcoPathPropertyName = "ActionIco";
        private const string PathPropertyName = "Path";
        private const string IndexPropertyName = "Index";
        private const string IsShownInHomePropertyName = "IsShownInHome";
        private const string KeywordsPropertyName = "Keywords";
        private const string LobPropertyName = "Lob";
        private const string LobDefaultValue = "All";

        #endregion

        /// <summary>
        /// path for category config file.
        /// </summary>
        private readonly string cfgFilePath;
        /// <summary>
        /// Optional; when unset, non-local article paths are kept unchanged.
        /// </summary>
        private IParameterParser parameterParser;
        /// <summary>
        /// Cleared by the validation handler on any schema error or warning during a load, and
        /// reset to true at the start of each load.
        /// </summary>
        private bool isValidConfiguration = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryConfigurationLoader"/> class.
        /// </summary>
        /// <param name="cfgPath">The path to the configuration file.</param>
        internal CategoryConfigurationLoader(string cfgPath)
        {
            this.cfgFilePath = cfgPath;
        }

        /// <summary>
        /// Gets a value indicating whether the current configuration is valid.
        /// </summary>
        internal bool IsValidConfiguration
        {
            get
            {
                return this.isValidConfiguration;
            }
        }

        /// <summary>
        /// Only the setter is visible to other classes; the getter is used internally by
        /// ParseParameters.
        /// </summary>
        internal IParameterParser ParameterParser 
        { 
            private get { return this.parameterParser; }
            set { this.parameterParser = value; } 
        }


        private static ILog Logger
        {
            get
            {
                return PluginContext.Logger;
            }
        }

        /// <summary>
        /// Loads the category list.
        /// </summary>
        /// <returns>Returns the category list loaded from the category list file.</returns>
        public CategoryConfig LoadCategoryList()
        {
            string cfgPath = this.cfgFilePath;
            // Reset so a failure from an earlier load does not affect this one.
            this.isValidConfiguration = true;

            CategoryConfig config = new CategoryConfig();
            List<Category> categoryList = new List<Category>();
            List<ActionCategory> knowCategories = new List<ActionCategory>();

            // A missing file is not an error; the result then has empty category and
            // known-category lists.
            if (File.Exists(cfgPath))
            {
                bool verySuccess = false;
                try
                { 
                    // An exception from the verifier is logged and treated the same as a failed
                    // verification.
                    verySuccess = Verifier.VerifyFile(cfgPath);
                }
                catch(Exception vex)
                {
                    Logger.Error("Error on the signature verification on Category Config File: {0}", vex.Message);
                }

                if (!verySuccess)
                {
                    // Thrown outside the parsing try block, so it reaches the caller instead of
                    // being swallowed.
                    throw new InvalidSignatureException(cfgPath);                
                }

                try
                {
                    // Validation events fire while doc.Load reads through this reader, so the flag
                    // checked below is final once Load returns.
                    using (XmlReader reader = XmlReader.Create(cfgPath, this.GetXmlValidationSetting()))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(reader);

                        // When any validation event occurred, nothing is taken from the document
                        // and both lists stay empty.
                        if (this.isValidConfiguration)
                        {
                            XmlNode root = doc.DocumentElement;

                            for (int i = 0; i < root.ChildNodes.Count; i++)
                            {
                                // Element names are matched exactly and case-sensitively; any
                                // other child node is ignored.
                                if (root.ChildNodes[i].Name.Equals(ActionCategoryNodeName))
                                {
                                    knowCategories.Add(this.LoadActionCategory(root.ChildNodes[i]));
                                }
                                else if (root.ChildNodes[i].Name.Equals(CategoryNodeName))
                                {
                                    categoryList.Add(this.LoadCategory(root.ChildNodes[i]));
                                }
                            }

                            // The order comes from Category's own comparison.
                            categoryList.Sort();
                        }
                    }
                }
                catch
                {
                    // Any parse failure, such as a missing attribute or bad number, is only logged
                    // at debug level. Categories added before the failure remain in the result,
                    // unsorted.
                    Logger.Debug("Load category list error!");
                }
            }

            config.CategoryList = categoryList;

            // Filtering runs against the LOB-filtered articles, so an action article pointing to
            // an article that was dropped is dropped too.
            config.KnownCategories = this.FilterArticleInKnownCategories(categoryList, knowCategories);

            return config;
        }

        /// <summary>
        /// Gathers every loaded article title, then keeps each candidate whose RefArticle equals
        /// one of those titles exactly (case-sensitive). An action category left with no candidates
        /// is omitted. For example, with articles "A" and "B" and an action category whose
        /// candidates reference "B" and "C", the result holds that category with only the "B"
        /// candidate.
        /// </summary>
        private List<ActionCategory> FilterArticleInKnownCategories(List<Category> categories, List<ActionCategory> knowCategories)
        {
            List<ActionCategory> returnKnowCategory = new List<ActionCategory>();
            try
            {
                List<string> articles = new List<string>();
                foreach (Category category in categories)
                {
                    foreach (Article article in category.Articles)
                    {
                        articles.Add(article.Title);
                    }
                }

                foreach (ActionCategory knowCategory in knowCategories)
                {
                    // Builds a new ActionCategory, so the lists passed in are not modified.
                    ActionCategory actions = new ActionCategory()
                    {
                        Title = string.Empty,
                        CandidateArticles = new List<ActionArticle>()
                    };

                    foreach (ActionArticle actionArticle in knowCategory.CandidateArticles)
                    {
                        if (articles.Contains(actionArticle.RefArticle))
                        {
                            actions.CandidateArticles.Add(actionArticle);
                        }
                    }

                    if (actions.CandidateArticles.Count > 0)
                    {
                        // The title is copied only when at least one candidate survived.
                        actions.Title = knowCategory.Title;
                        returnKnowCategory.Add(actions);
                    }
                }

                return returnKnowCategory;
            }
            catch(Exception ex)
            {
                Logger.Error("FilterArticleInKnownCategories:" + ex.Message);
                // On an exception, the action categories collected so far are returned rather than
                // none.
                return returnKnowCategory;
            }
        }
        
        #region Load Configuration & Cross Check schema

        private void OnConfigurationValidation(object sender, ValidationEventArgs e)
        {
            // Warnings clear the flag as well as errors, so any validation event rejects the whole
            // file.
            this.isValidConfiguration = false;
            this.LogValidationError(e);
        }

        private void LogValidationError(ValidationEventArgs e)
        {
            try
            {
                switch (e.Severity)
                {
                    case XmlSeverityType.Error:
                        Logger.Error("Error: {0}", e.Message);
                        break;

                    case XmlSeverityType.Warning:
                        Logger.Warning("Warning {0}", e.Message);
                        break;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Gets the XML validation setting
        /// </summary>
        /// <returns>Returns XML validation setting.</returns>
        private XmlReaderSettings GetXmlValidationSetting()
        {
            // The schema comes from an embedded configuration string and is read again on each
            // call; passing a null handler to XmlSchema.Read makes schema errors throw.
            StringReader xsdReader = new StringReader(Config.Categories_ConfigurationXSD);

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            settings.Schemas.Add(XmlSchema.Read(xsdReader, null));
            ValidationEventHandler eventHandler = new ValidationEventHandler(this.OnConfigurationValidation);
            // Binds the handler to this instance, so validation results land in this loader's
            // isValidConfiguration.
            settings.ValidationEventHandler += eventHandler;

            return settings;
        }

        #endregion

        #region Load from file

        /// <summary>
        /// Title, Path, Index and IsShownInHome are required; a missing attribute or an unparsable
        /// number or boolean throws into LoadCategoryList's catch. Description is filled from the
        /// Title attribute. IconPath becomes null when the resolved icon file does not exist.
        /// </summary>
        private Category LoadCategory(XmlNode categoryNode)
        {
            Category category = new Category()
            {
                Title = categoryNode.Attributes[CategoryConfigurationLoader.TitlePropertyName].Value,
                Description = categoryNode.Attributes[CategoryConfigurationLoader.TitlePropertyName].Value,
                IconPath = this.GetValidatedPath(Path.Combine(Path.GetDirectoryName(this.cfgFilePath), categoryNode.Attributes[CategoryConfigurationLoader.PathPropertyName].Value)),
                Index = int.Parse(categoryNode.Attributes[CategoryConfigurationLoader.IndexPropertyName].Value),
                IsShownInHome = bool.Parse(categoryNode.Attributes[CategoryConfigurationLoader.IsShownInHomePropertyName].Value)
            };

            List<Article> articles = new List<Article>();

            for (int i = 0; i < categoryNode.ChildNodes.Count; i++)
            {
                // Skips comments and whitespace so only element children are read as articles.
                if (categoryNode.ChildNodes[i].NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                Article article = this.LoadArticle(categoryNode.ChildNodes[i]);

                // A null article means its local content file was missing, and it is skipped.
                if (null != article)
                {
                    if (this.CheckLobForArticle(article))
                    {
                        articles.Add(article);
                    }
                }
            }

            articles.Sort();
            category.Articles = articles;
            return category;
        }

        /// <summary>
        /// ArticleForLob is a comma-separated list compared case-insensitively with "All" and the
        /// current LOB. For example, "Alpha,Beta" with LOB "beta" returns true. Entries are not
        /// trimmed, so " Beta" would not match.
        /// </summary>
        private bool CheckLobForArticle(Article article)
        {
            try
            {
                string[] lobs = article.ArticleForLob.Split(','); 
                foreach (string lob in lobs)
                {
                    if (lob.ToLower().Equals(CategoryConfigurationLoader.LobDefaultValue.ToLower())
                        || lob.ToLower().Equals(PluginContext.LOB.ToLower()))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception)
            {
                // Any exception, such as a null LOB or null ArticleForLob, keeps the article.
                return true;
            } 
        }

        /// <summary>
        /// Index, Title, ActionText and RefArticleTitle are required. ActionIco is optional; when
        /// present it is resolved against the config file's folder and becomes null if that file
        /// does not exist.
        /// </summary>
        private ActionArticle LoadActionArticle(XmlNode node)
        {
            return new ActionArticle()
            {
                Index = int.Parse(node.Attributes[CategoryConfigurationLoader.IndexPropertyName].Value),
                Title = node.Attributes[CategoryConfigurationLoader.TitlePropertyName].Value,
                ActionText = node.Attributes[CategoryConfigurationLoader.ActionTextPropertyName].Value,
                RefArticle = node.Attributes[CategoryConfigurationLoader.RefArticleTitlePropertyName].Value,
                ActionIco = node.Attributes[CategoryConfigurationLoader.ActionIcoPathPropertyName] != null ? this.GetValidatedPath(Path.Combine(Path.GetDirectoryName(this.cfgFilePath), node.Attributes[CategoryConfigurationLoader.ActionIcoPathPropertyName].Value)) : null
            };
        }

        private ActionCategory LoadActionCategory(XmlNode node)
        {
            ActionCategory category = new ActionCategory()
            {
                Title = node.Attributes[CategoryConfigurationLoader.TitlePropertyName].Value
            };

            List<ActionArticle> candidateArticles = new List<ActionArticle>();
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                if (node.ChildNodes[i].NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                // Every element child is read as an action article; no LOB or file check applies
                // here.
                candidateArticles.Add(this.LoadActionArticle(node.ChildNodes[i]));
            }

            category.CandidateArticles = candidateArticles;

            return category;
        }

        /// <summary>
        /// Returns null only when the resolved content path is null, for example a Local article
        /// whose file does not exist.
        /// </summary>
        private Article LoadArticle(XmlNode articleNode)
        {
          
            string contentPath = articleNode.Attributes[CategoryConfigurationLoader.PathPropertyName].Value;
            // Enum.Parse is case-sensitive and throws on an unknown location type, which aborts
            // the rest of the load.
            ContentLocationType locationType = (ContentLocationType)Enum.Parse(
                typeof(ContentLocationType),
                articleNode.Attributes[CategoryConfigurationLoader.LocationTypePropertyName].Value);
            if (ContentLocationType.Local == locationType)
            {
                // combine with current xml dir. 
                contentPath = Path.Combine(Path.GetDirectoryName(this.cfgFilePath), contentPath);
                contentPath = this.GetValidatedPath(contentPath);
            }
            else
            {
                // Non-local paths are not checked on disk; they pass through the parameter parser,
                // if one is set.
                contentPath = this.ParseParameters(contentPath);
            }

            if (null != contentPath)
            {
                return new Article()
                {
                    Title = articleNode.Attributes[CategoryConfigurationLoader.TitlePropertyName].Value,
                    Priority = int.Parse(articleNode.Attributes[CategoryConfigurationLoader.IndexPropertyName].Value),
                    ContentPath = contentPath,
                    LocationType = locationType,
                    Keywords = articleNode.Attributes[CategoryConfigurationLoader.KeywordsPropertyName] != null ? articleNode.Attributes[CategoryConfigurationLoader.KeywordsPropertyName].Value :  string.Empty,
                    ArticleForLob = articleNode.Attributes[LobPropertyName] != null ? articleNode.Attributes[LobPropertyName].Value : CategoryConfigurationLoader.LobDefaultValue                    
                };
            }
            else
            {
                // Logs the raw Path attribute, not the resolved path.
                this.LogInvalidArticle(articleNode.Attributes[CategoryConfigurationLoader.PathPropertyName].Value);
                return null;
            }
        }

        private string GetValidatedPath(string path)
        {
            string validatedPath = null;
           
            // Returns the path unchanged when the file exists and null otherwise, so callers use
            // null to mean missing.
            if (File.Exists(path))
            {
                validatedPath = path;
            }

            return validatedPath;
        }

        private void LogInvalidArticle(string contentPath)
        {
            Logger.Debug("Article:{0} does not exist.", contentPath);
        }

        private string ParseParameters(string url)
        {
            if (null != this.ParameterParser)
            {
                // The parser's result replaces the URL, including a null result, which makes
                // LoadArticle drop the article.
                url = this.ParameterParser.Parse(url);
            }

            return url;
        }
        
        #endregion
    }
}
