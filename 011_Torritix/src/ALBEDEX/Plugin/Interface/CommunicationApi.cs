using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.Tribbles.Plugins.ContentManager.Contracts;
using Torritix.Tribbles.Plugins.ContentUpdate;
using Torritix.Tribbles.Plugins.ContentUpdate.Capabilities;
using Torritix.Tribbles.Plugins.ContentManager.Capabilities;
using System.Threading.Tasks;
using Torritix.Tribbles.Plugins.SystemInfo;
using Torritix.Tribbles.Plugins.Warranty.Capabilities;
using Torritix.Tribbles.Plugins.BeautyShot.Capabilities;
using Torritix.Tribbles.ContentManager.Common;
using Torritix.Tribbles.Plugins.AppTelemetry.Capabilities;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;
using Torritix.Tribbles.Plugins.Warranty.Contracts;

namespace ALBEDEX.Plugin.Interface
{
    /// <summary>
    /// App Telemetry Service
    /// </summary>
    public class AlbedexApptelemetryService : PluginServiceBase
    {
        const string baseUri = "net.pipe://localhost/{0}/AppTelemetry/IAppTelemetryApi";
        static object lockObj = new object();
        IAppTelemetryApi safeProxy;
        string appVersion;
        string apiKey;
        string secretKey;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="appVersion">appVersion</param>
        /// <param name="apiKey">apiKey</param>
        /// <param name="secretKey">secretKey</param>
        /// <param name="name">pluginName</param>
        public AlbedexApptelemetryService(string appVersion, string apiKey, string secretKey, string name = Constants.Constant.DefaultAppName)
            : base(name)
        {
            NullOrEmptyThrow(apiKey, "apiKey");
            NullOrEmptyThrow(appVersion, "appVersion");
            NullOrEmptyThrow(secretKey, "secretKey");

            this.apiKey = apiKey;
            this.appVersion = appVersion;
            this.secretKey = secretKey;
        }

        IAppTelemetryApi Proxy
        {
            get
            {
                lock (lockObj)
                {
                    if (safeProxy != null) return safeProxy;
                    var finalUri = string.Format(baseUri, AppName);
                    try
                    {
                        safeProxy = new Torritix.Client.Framework.Security.Client.ClientAgentFactory<IAppTelemetryApi>(finalUri).CreateChannel();
                    }
                    catch (Torritix.Client.Framework.Security.Client.AppAuthenticationTimoutException e)
                    {
                        throw new AlbedexUnavailableException();
                    }
                }
                return safeProxy;
            }
        }

        /// <summary>
        /// LogClickEvent
        /// </summary>
        /// <param name="clickItemName">clickItemName</param>
        /// <param name="itemName">itemName</param>
        /// <returns>Response</returns>
        public Response LogClickEvent(string clickItemName, string itemName)
        {
            NullOrEmptyThrow(clickItemName, "clickItemName");
            return Proxy.LogClickEvent(new ClickEventObj
                                                           {
                                                               ClickItemName = clickItemName,
                                                               ItemName = itemName,
                                                               AppVersion = appVersion,
                                                               ApiKey = apiKey,
                                                               SecretKey = secretKey,
                                                               EventDateTime = DateTime.UtcNow
                                                           });
        }

        /// <summary>
        /// LogAppStartEvent
        /// </summary>
        /// <returns>Response</returns>
        public Response LogAppStartEvent()
        {
            return Proxy.LogApplicationStarted(new ApplicationStartedEventObj { AppVersion = appVersion, ApiKey = apiKey, SecretKey = secretKey, EventDateTime = DateTime.UtcNow });
        }

        /// <summary>
        /// LogAppEndEvent
        /// </summary>
        /// <param name="clickItemName">clickItemName</param>
        /// <param name="itemName">itemName</param>
        /// <returns>Response</returns>
        public Response LogAppEndEvent(string clickItemName, string itemName)
        {
            NullOrEmptyThrow(clickItemName, "clickItemName");
            return Proxy.LogApplicationExited(new ApplicationExitedEventObj
                                                  {
                                                      ClickItemName = clickItemName,
                                                      ItemName = itemName,
                                                      AppVersion = appVersion,
                                                      ApiKey = apiKey,
                                                      SecretKey = secretKey,
                                                      EventDateTime = DateTime.UtcNow
                                                  });
        }

        /// <summary>
        /// LogHeartbeatEvent
        /// </summary>
        /// <returns>Response</returns>
        public Response LogHeartbeatEvent()
        {
            return Proxy.LogHeartbeat(new HeartbeatEventObj { AppVersion = appVersion, ApiKey = apiKey, SecretKey = secretKey, EventDateTime = DateTime.UtcNow });
        }

        /// <summary>
        /// LogCustomEvent
        /// </summary>
        /// <param name="eventName">eventName</param>
        /// <param name="eventData">eventData</param>
        /// <returns>Response</returns>
        public Response LogCustomEvent(string eventName, string eventData)
        {
            NullOrEmptyThrow(eventName, "eventName");
            return Proxy.LogCustomEvent(new CustomEventObj { EventName = eventName, EventData = eventData, AppVersion = appVersion, ApiKey = apiKey, SecretKey = secretKey, EventDateTime = DateTime.UtcNow });
        }

        /// <summary>
        /// LogLoginEvent
        /// </summary>
        /// <param name="itemName">itemName</param>
        /// <returns>Response</returns>
        public Response LogLoginEvent(string itemName)
        {
            NullOrEmptyThrow(itemName, "itemName");
            return Proxy.LogLoginEvent(new LoginEventObj { ItemName = itemName, AppVersion = appVersion, ApiKey = apiKey, SecretKey = secretKey, EventDateTime = DateTime.UtcNow });
        }

        /// <summary>
        /// LogNavigationEvent
        /// </summary>
        /// <param name="from">from</param>
        /// <param name="to">to</param>
        /// <returns>Response</returns>
        public Response LogNavigationEvent(string from, string to)
        {
            NullOrEmptyThrow(from, "from");
            NullOrEmptyThrow(to, "to");
            return Proxy.LogNavigationEvent(new NavigationEventObj { From = from, To = to, AppVersion = appVersion, ApiKey = apiKey, SecretKey = secretKey, EventDateTime = DateTime.UtcNow });
        }

        internal static void NullOrEmptyThrow(string str, string parameterName)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentException(string.Format("The parameter {0} is null", parameterName), parameterName);
            }
        }
    }

    /// <summary>
    /// BeautyShot Service
    /// </summary>
    public class BeautyShotService : PluginServiceBase
    {
        const string baseUri = "net.pipe://localhost/{0}/BeautyShot/IBeautyShotCapabilityApi";
        static object lockObj = new object();
        IBeautyShotCapabilityApi safeProxy;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        public BeautyShotService(string name = Constants.Constant.DefaultAppName)
            : base(name) { }

        IBeautyShotCapabilityApi Proxy
        {
            get
            {
                lock (lockObj)
                {
                    if (safeProxy != null) return safeProxy;
                    var finalUri = string.Format(baseUri, AppName);
                    try
                    {
                        safeProxy =
                            new Torritix.Client.Framework.Security.Client.ClientAgentFactory<IBeautyShotCapabilityApi>(finalUri)
                            .CreateChannel();
                    }
                    catch (Torritix.Client.Framework.Security.Client.AppAuthenticationTimoutException e)
                    {
                        throw new AlbedexUnavailableException();
                    }
                }
                return safeProxy;
            }
        }

        /// <summary>
        /// Gets the beauty shot of current pc / machine
        /// </summary>
        /// <returns>path of the beauty shot</returns>
        public string GetBeautyShotOfCurrentMachine()
        {
            return Proxy.GetBeautyShotOfCurrentMachine().Result;
        }
    }

    /// <summary>
    /// Content Manager Service
    /// </summary>
    public class ContentManagerService : PluginServiceBase
    {
        const string baseUri = "net.pipe://localhost/{0}/ContentManager/IContentManagerCapabilityApi";
        static object lockObj = new object();
        IContentManagerCapabilityApi safeProxy;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        public ContentManagerService(string name = Constants.Constant.DefaultAppName)
            : base(name) { }

        IContentManagerCapabilityApi Proxy
        {
            get
            {
                lock (lockObj)
                {
                    if (safeProxy != null) return safeProxy;
                    var finalUri = string.Format(baseUri, AppName);
                    try
                    {
                        safeProxy =
                            new Torritix.Client.Framework.Security.Client.ClientAgentFactory<IContentManagerCapabilityApi>(finalUri)
                            .CreateChannel();
                        string lan, locale;
                        LocalizationUtil.ParseUICultureName(System.Threading.Thread.CurrentThread.CurrentUICulture.Name, out lan,out locale);
                        safeProxy.ClientLanguage = lan;
                    }
                    catch (Torritix.Client.Framework.Security.Client.AppAuthenticationTimoutException e)
                    {
                        throw new AlbedexUnavailableException();
                    }
                }
                return safeProxy;
            }
        }

        /// <summary>
        /// Gets or sets the open content language 
        /// </summary>
        public string ClientLanguage
        {
            get
            {
                return Proxy.ClientLanguage;
            }
            set
            {
                Proxy.ClientLanguage = value;
            }
        }

        /// <summary>
        /// Gets all the categories
        /// </summary>
        /// <returns>all the categories</returns>
        public IEnumerable<Category> GetCategories()
        {
            return Proxy.GetCategories();
        }

        /// <summary>
        /// Gets the categories whose descriptions are composed of English.
        /// </summary>
        /// <returns>categories with its descriptions composed of English</returns>
        public IEnumerable<Category> GetEngCategories()
        {
            return Proxy.GetEngCategories();
        }

        /// <summary>
        /// Gets the quick start guide pdf file full path
        /// </summary>
        /// <returns>full path of quick start guide pdf file</returns>
        public async Task<string> GetQuickStartGuidePath()
        {
            return await Proxy.GetQuickStartGuidePath();
        }

        /// <summary>
        /// Search artcile on all the ArticleSearchScopes
        /// </summary>
        /// <param name="keyword">the keyword to search</param>
        /// <returns>a collection of the ararticlesticles that contains the keyword</returns>
        public IEnumerable<Article> ArticleSearch(string keyword)
        {
            return Proxy.ArticleSearch(keyword);
        }

        /// <summary>
        /// Gets the category an article belongs to
        /// </summary>
        /// <param name="article">the article of which we want to know</param>
        /// <returns>a category that article belongs to</returns>
        public Category GetCategory(Article article)
        {
            return Proxy.GetCategory(article);
        }

        /// <summary>
        /// Gets the acticle with matched title
        /// </summary>
        /// <param name="title">title of article which should be searched</param>
        /// <returns>Article</returns>
        public Article GetArticle(string title)
        {
            return Proxy.GetArticle(title);
        }

        /// <summary>
        /// Gets the KnownCategory with the matched title
        /// </summary>
        /// <param name="title">title of knownCategory which should be searched</param>
        /// <returns>ActionCategory</returns>
        public ActionCategory GetKnownCategory(string title)
        {
            return Proxy.GetKnownCategory(title);
        }

        /// <summary>
        /// Checks the browser emulation for the input process name
        /// </summary>
        public void CheckBrowserEmulation(string processName)
        {
            Proxy.CheckBrowserEmulation(processName);
        }
    }
    public class ContentUpdateService : PluginServiceBase
    {
        const string baseUri = "net.pipe://localhost/{0}/ContentUpdate/IContentUpdateCapabilitiesApi";
        static object lockObj = new object();
        IContentUpdateCapabilitiesApi safeProxy;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        public ContentUpdateService(string name = Constants.Constant.DefaultAppName)
            : base(name) { }

        IContentUpdateCapabilitiesApi Proxy
        {
            get
            {
                lock (lockObj)
                {
                    if (safeProxy != null) return safeProxy;
                    var finalUri = string.Format(baseUri, AppName);
                    try
                    {
                        safeProxy =
                            new Torritix.Client.Framework.Security.Client.ClientAgentFactory<IContentUpdateCapabilitiesApi>(finalUri)
                            .CreateChannel();
                    }
                    catch (Torritix.Client.Framework.Security.Client.AppAuthenticationTimoutException e)
                    {
                        throw new AlbedexUnavailableException();
                    }
                }
                return safeProxy;
            }
        }

        /// <summary>
        /// UpdateStatus: the updating status of current service
        /// </summary>
        public UpdatingStatusEnum UpdateStatus
        {
            get { return Proxy.UpdateStatus; }
        }

        /// <summary>
        /// Update logistic portal,should be invoke when user has online backup service
        /// </summary>
        public void Login()
        {
            Proxy.Login();
        }

        /// <summary>
        /// Logout logistic portal,should be invoke when no online backup user is logging in
        /// </summary>
        public void Logout(bool updatingApplication)
        {
            Proxy.Logout(updatingApplication);
        }
    }
    public class AlbedexException:Exception
    {
        public AlbedexException()
        {
        }
    }

    public class AlbedexUnavailableException : AlbedexException
    {
        public AlbedexUnavailableException()
        {
        }
    }
    public class PluginServiceBase
    {
        string appName;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"> WINRT application user app name/ When starting the ALBEDEX</param>
        public PluginServiceBase(string name)
        {
            appName = name;
        }

        public string AppName { get { return appName; } }
    }

    /// <summary>
    /// ALBEDEXSystemInfoClient system info Service
    /// </summary>
    public class AlbedexSystemInfoService : PluginServiceBase
    {
        const string baseUri = "net.pipe://localhost/{0}/SystemInfo/ISystemInfoCapabilitiesApi";
        static object lockObj = new object();
        ISystemInfoCapabilitiesApi safeProxy;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        public AlbedexSystemInfoService(string name = Constants.Constant.DefaultAppName)
            : base(name) { }

        ISystemInfoCapabilitiesApi Proxy
        {
            get
            {
                lock (lockObj)
                {
                    if (safeProxy != null) return safeProxy;
                    var finalUri = string.Format(baseUri, AppName);
                    try
                    {
                        safeProxy =
                            new Torritix.Client.Framework.Security.Client.ClientAgentFactory<ISystemInfoCapabilitiesApi>(finalUri)
                            .CreateChannel();
                    }
                    catch (Torritix.Client.Framework.Security.Client.AppAuthenticationTimoutException e)
                    {
                        throw new AlbedexUnavailableException();
                    }
                }
                return safeProxy;
            }
        }

        /// <summary>
        /// Gets a SummaryInfo object
        /// </summary>
        /// <returns>SummaryInfo object</returns>
        public SummaryInfo GetSummary()
        {
            return Proxy.GetSummary();
        }

        public string GetLob()
        {
            LobInfo info = Proxy.GetBiosLob();
            if (info == null)
            {
                return string.Empty;
            }
            if (info.Lob == null)
            {
                return string.Empty;
            }
            else
            {
                return info.Lob;
            }
        }


        /// <summary>
        /// Gets OSInfo object
        /// </summary>
        /// <seealso cref="OSInfo"/>
        /// <returns>OSInfo object</returns>
        public OSInfo GetOSInfo()
        {
            return Proxy.GetOSInfo();
        }

        /// <summary>
        /// Gets CpuInfo object
        /// </summary>
        /// <seealso cref="CpuInfo"/>
        /// <returns>CpuInfo object</returns>
        public CpuInfo GetCpuInfo()
        {
            return Proxy.GetCpuInfo();
        }

        /// <summary>
        /// Gets BiosInfo object
        /// </summary>
        /// <seealso cref="BiosInfo"/>
        /// <returns>BiosInfo object</returns>
        public BiosInfo GetBiosInfo()
        {
            return Proxy.GetBiosInfo();
        }

        /// <summary>
        /// Gets StorageInfo object
        /// Note: A device can have multiple volume
        /// </summary>
        /// <seealso cref="DiskInfo"/> 
        /// <returns>List of StorageInfo object</returns>
        public List<DiskInfo> GetStorageInfo()
        {
            return Proxy.GetStorageInfo();
        }

        ///<summary>
        /// Gets NetworkInfo object
        /// Note: "NetworkInfo" is a network controller
        /// </summary>
        /// <returns>NetworkInfo object</returns>
        public List<NicInfo> GetNetworkInfo()
        {
            return Proxy.GetNetworkInfo();
        }

        /// <summary>
        /// Gets GraphicsInfo object
        /// Note: A device has multiple "GraphicsInfo" objects when it has multiple graphics card
        /// </summary>
        /// <returns>GraphicsInfo object</returns>
        public List<GraphicsInfo> GetGraphicsInfo()
        {
            return Proxy.GetGraphicsInfo();
        }

        /// <summary>
        /// Gets RamInfo object
        /// </summary>
        /// <seealso cref="PhysicalRamInfo"/>
        /// <returns>PhysicalRamInfo object</returns>
        public PhysicalRamInfo GetRamInfo()
        {
            return Proxy.GetRamInfo();
        }

        /// <summary>
        /// Gets service tag
        /// </summary>
        /// <returns>service tag</returns>
        public string ServiceTag()
        {
            return Proxy.GetSummary().ServiceTag;
        }
    }
    /// <summary>
    /// Warranty Service
    /// </summary>
    public class WarrantyService : PluginServiceBase
    {
        const string baseUri = "net.pipe://localhost/{0}/Warranty/IWarrantyCapabilityApi";
        static object lockObj = new object();
        IWarrantyCapabilityApi safeProxy;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        public WarrantyService(string name = Constants.Constant.DefaultAppName)
            : base(name) { }

        IWarrantyCapabilityApi Proxy
        {
            get
            {
                lock (lockObj)
                {
                    if (safeProxy != null) return safeProxy;
                    var finalUri = string.Format(baseUri, AppName);
                    try
                    {
                        safeProxy =
                            new Torritix.Client.Framework.Security.Client.ClientAgentFactory<IWarrantyCapabilityApi>(finalUri)
                            .CreateChannel();
                    }
                    catch (Torritix.Client.Framework.Security.Client.AppAuthenticationTimoutException e)
                    {
                        throw new AlbedexUnavailableException();
                    }
                }
                return safeProxy;
            }
        }

        /// <summary>
        /// Gets or sets the open content language 
        /// </summary>
        public string ClientLanguage
        {
            get
            {
                return Proxy.ClientLanguage;
            }
            set
            {
                Proxy.ClientLanguage = value;
            }
        }

        /// <summary>
        /// Is specified user registered
        /// </summary>
        /// <param name="serviceTag">service tag</param>
        /// <param name="userName">user name</param>
        /// <returns>true-registered;false-not registered</returns>
        public Task<bool> IsUserRegistered(string serviceTag, string userName)
        {
            return Proxy.IsUserRegistered(serviceTag, userName);
        }

        /// <summary>
        /// Gets registration information
        /// </summary>
        /// <param name="serviceTag">service tag</param>
        /// <param name="userName">user name</param>
        /// <returns>registration info</returns>
        public Task<RegistrationInfo> GetRegistrationInfo(string serviceTag, string userName)
        {
            return Proxy.GetRegistrationInfo(serviceTag, userName);
        }

        /// <summary>
        /// Is kickstart application installed
        /// </summary>
        /// <returns></returns>
        public bool IsKickStartApplicationInstalled()
        {
            return Proxy.IsKickStartApplicationInstalled();
        }

        /// <summary>
        /// Gets the specified computer's warranties
        /// </summary>
        /// <param name="serviceTag">service tag</param>
        /// <returns>warranties</returns>
        public Task<IEnumerable<WarrantyInfo>> GetWarranties(string serviceTag)
        {
            return Proxy.GetWarranties(serviceTag);
        }
    }
}
