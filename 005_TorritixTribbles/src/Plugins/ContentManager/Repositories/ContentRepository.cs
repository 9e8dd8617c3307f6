/*
 * Maps an OS name and language to one of the category config file entries listed in a content repo
 * XML. The list is loaded lazily on the first GetConfigFile call. When the base path equals
 * PluginContext.ContentRepoRoot it comes from an embedded configuration string; otherwise it comes
 * from a signature-verified ContentRepo.xml under the base path. Both sources are schema
 * validated, and any validation event marks the load invalid. Lookup tries the exact language,
 * then a two-letter prefix match, then the repository's default language. Unless integrity checks
 * are ignored, a manifest integrity check runs on the chosen file before it is returned.
 */
using Torritix.Tribbles.Common.Logging;
using Torritix.Tribbles.ContentManager.Plugins;
using Torritix.Tribbles.Plugins.ContentManager.Configuration;
using Torritix.Tribbles.Plugins.ContentManager.Contracts;
using MDLC.Tools.XmlSigning.Verify;
using Torritix.Tribbles.ContentUpdate.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using Torritix.Client.Framework;

namespace Torritix.Tribbles.Plugins.ContentManager.Repositories
{
    internal class ContentRepository : IContentRepository
    {
        private const string CategoryConfigurationsNodeName = "CategoryConfigurations";
        private const string DefaultLangAttributeName = "DefaultLang";
        private const string OSAttributeName = "OS";
        private const string LangAttributeName = "Lang";
        private const string ConfigFileAttributeName = "ConfigFile";
        private const string ContentRepoXmlNamespace = "http://www.torritix.com/lc";

        private readonly string repoBasePath;

        /// <summary>
        /// When true, GetConfigFile skips the manifest integrity check.
        /// </summary>
        private readonly bool IsIntegrityCheckIgnored;

        /// <summary>
        /// Cleared by the validation handler and reset at the start of each load; GetConfigFile
        /// returns null when it is false after loading.
        /// </summary>
        private bool isValidConfiguration = true;

        internal ContentRepository(string basePath, bool isIntegrityCheckIgnored = false)
        {
            this.repoBasePath = basePath;
            IsIntegrityCheckIgnored = isIntegrityCheckIgnored;
        }

        /// <summary>
        /// The base path then equals ContentRepoRoot, so LoadContentRepoCfg reads the embedded
        /// configuration instead of a file.
        /// </summary>
        internal ContentRepository()
            : this(PluginContext.ContentRepoRoot)
        { 
        }

        string IContentRepository.RootPath
        {
            get { return this.repoBasePath; }
        }

        internal bool IsValidConfiguration
        {
            get
            {
                return this.isValidConfiguration;
            }
        }

        private static ILog Logger
        {
            get
            {
                return PluginContext.Logger;
            }
        }

        private IEnumerable<CategoryConfigFile> CategoryCfgFiles { get; set; }

        private string DefaultLang { get; set; }

        CategoryConfigFile IContentRepository.GetConfigFile(string os, string language)
        {
            // An empty list also triggers a load, so a repository that yielded no entries is
            // reloaded on every call.
            if (this.CategoryCfgFiles == null || this.CategoryCfgFiles.Count() == 0)
            {
                this.LoadContentRepoCfg();
                if (!this.isValidConfiguration || this.CategoryCfgFiles == null)
                {   //  if the content repo xml was missing or had any issue, return null explicitly.
                    // A missing file leaves the list null and a validation failure clears the
                    // flag; either way no lookup is attempted.
                    return null;
                }
            }

            CategoryConfigFile target = this.FindConfigFile(os, language);

            // Falls back only when a default exists and differs from the request. For example, a
            // request for "fr-CA" with no French entry and DefaultLang "en-US" retries with
            // "en-US".
            if (null == target && !string.IsNullOrEmpty(DefaultLang) && language != this.DefaultLang)
            {
                target = this.FindConfigFile(os, this.DefaultLang);
            }

            if (!IsIntegrityCheckIgnored && null != target)
            {
                // Entry paths are relative to the repository base path.
                var categoryCfgFilePath = Path.Combine(repoBasePath, target.Path);
                var manifest = new ManifestHelper().LoadContentManifestByCategoryFile(categoryCfgFilePath);

                ManifestHelper.IntegrityCheck(manifest, string.Empty);
            }

            return target;
        }

        private CategoryConfigFile FindConfigFile(string os, string language)
        {
            // The OS test is a case-insensitive substring check of the caller's OS against the
            // entry's OS, so "Windows 10 Pro" matches an entry "Windows 10". The first matching
            // entry in file order wins.
            CategoryConfigFile target = this.CategoryCfgFiles.FirstOrDefault(cfg => os.ToUpper().Contains(cfg.OS.ToUpper()) && cfg.Language.ToUpper().Equals(language.ToUpper()));
            if (null == target)
            {
                foreach (CategoryConfigFile cfg in this.CategoryCfgFiles)
                {
                    // Second pass compares only the first two characters of the languages, so
                    // "en-GB" matches "en-US". Both strings need at least two characters,
                    // otherwise Substring throws.
                    if (os.ToUpper().Contains(cfg.OS.ToUpper()) && cfg.Language.ToUpper().Substring(0, 2).Equals(language.ToUpper().Substring(0, 2)))
                    {
                        target = cfg;
                        break;
                    }
                }
            }

            return target;
        }

        #region Load Configuration & Cross Check schema
        
        private void LoadContentRepoCfg()
        {
            this.isValidConfiguration = true;
            // Plain string comparison against the root computed on each read; any other base path
            // is treated as a directory holding ContentRepo.xml.
            if (this.repoBasePath == PluginContext.ContentRepoRoot)
            {
                //load from embedded xml
                Tryblock.Run(() =>
                {
                    using (StringReader stringReader = new StringReader(Config.ContentRepo_Configuration))
                    {
                        this.LoadCategoryFromXmlReader(XmlReader.Create(stringReader, this.GetXmlValidationSetting()));
                    }
                },
                Logger,
                ex => { Logger.Error("Unable to load content repo from config!"); });
            }
            else
            {
                // normal case
                // load from config file
                string cfgPath = Path.Combine(this.repoBasePath, "ContentRepo.xml");
                // When the file is missing, nothing is loaded and GetConfigFile returns null.
                if (File.Exists(cfgPath))
                {
                    bool verifyResult = false;
                    try
                    {
                        verifyResult = Verifier.VerifyFile(cfgPath);
                    }
                    catch (Exception vex)
                    {
                        Logger.Error("Error during the signature verification on Content Config File: {0}", vex.Message);
                    }

                    if (!verifyResult)
                    {
                        // Thrown outside Tryblock.Run, so a bad signature propagates out of
                        // GetConfigFile.
                        throw new InvalidSignatureException(cfgPath);
                    }

                    Tryblock.Run(() =>
                    {
                        using (XmlReader reader = XmlReader.Create(cfgPath, this.GetXmlValidationSetting()))
                        {
                            this.LoadCategoryFromXmlReader(reader);
                        }
                    },
                    Logger,
                    ex => { Logger.Error("Unable to load content repo file!"); });
                }
            }
        }

        private void LoadCategoryFromXmlReader(XmlReader xmlReader)
        {
            XmlDocument doc = new XmlDocument();
            // Validation events fire during Load, so the flag is final when it is checked below.
            doc.Load(xmlReader);

            if (this.isValidConfiguration)
            {
                this.LoadCategoryConfigFiles(doc.DocumentElement);
            }
        }

        private void LoadCategoryConfigFiles(XmlNode rootNode)
        {
            List<CategoryConfigFile> cfgFiles = new List<CategoryConfigFile>();

            XmlNode cateCfgsNode = null;
            try
            {
                // The elements live in the repository XML namespace, so XPath needs a prefix bound
                // to it; an unprefixed name would not match.
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(rootNode.OwnerDocument.NameTable);
                nsmgr.AddNamespace("ns", ContentRepository.ContentRepoXmlNamespace);
                cateCfgsNode = rootNode.SelectSingleNode("./ns:" + ContentRepository.CategoryConfigurationsNodeName, nsmgr);

            }
            catch (XPathException)
            {
                Logger.Error("Could not find the category config list node in the content repo file.");
            }

            // If the node is absent, the list becomes empty without an error, and the next
            // GetConfigFile call loads again.
            if (cateCfgsNode != null)
            {
                // DefaultLang is required on this node; a missing attribute throws, and the
                // surrounding Tryblock.Run handles it.
                this.DefaultLang =
                    cateCfgsNode.Attributes[ContentRepository.DefaultLangAttributeName].Value;

                for (int i = 0; i < cateCfgsNode.ChildNodes.Count; i++)
                {
                    // Skips comments and whitespace so only element children become entries.
                    if (cateCfgsNode.ChildNodes[i].NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    cfgFiles.Add(this.ReadSingleCategoryCfgFile(cateCfgsNode.ChildNodes[i]));
                }
            }

            this.CategoryCfgFiles = cfgFiles;
        }

        /// <summary>
        /// Lang, OS and ConfigFile are all required; ConfigFile is a path relative to the
        /// repository base.
        /// </summary>
        private CategoryConfigFile ReadSingleCategoryCfgFile(XmlNode cfgNode)
        {
            return new CategoryConfigFile()
            {
                Language = cfgNode.Attributes[LangAttributeName].Value,
                OS = cfgNode.Attributes[OSAttributeName].Value,
                Path = cfgNode.Attributes[ConfigFileAttributeName].Value
            };
        }

        private void OnConfigurationValidation(object sender, ValidationEventArgs e)
        {
            // Both warnings and errors mark the configuration invalid.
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
            // Uses the content repo schema from the embedded configuration; each call builds new
            // settings bound to this instance's handler.
            StringReader xsdReader = new StringReader(Config.ContentRepo_ConfigurationXSD);

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            settings.Schemas.Add(XmlSchema.Read(xsdReader, null));
            ValidationEventHandler eventHandler = new ValidationEventHandler(this.OnConfigurationValidation);
            settings.ValidationEventHandler += eventHandler;

            return settings;
        }

        #endregion

    }
}
