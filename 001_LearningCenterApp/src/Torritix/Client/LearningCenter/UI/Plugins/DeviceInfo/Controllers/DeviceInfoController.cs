/*
 * Builds one shared DeviceInfoModel for the device info plugin, using cached data first and live
 * system and warranty queries otherwise. RetrieveDeviceInfo calls RetrieveDeviceInfoFromCache; if
 * the cache has no model, it calls RetrieveDeviceInfoFromService. That method builds a fresh model
 * from AlbedexSystemInfoUtility, then ObtainWarranties adds registration and warranty data to it.
 * Both paths replace the model held by the single GetInstance controller, which the
 * DeviceInfoModel property exposes. A fresh model is written back to CacheDataController only when
 * the warranty lookup returns a result, so later calls take the cache path.
 */
using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Helpers;
using System.Threading.Tasks;
using LearningCenterApp.Controller;
using LearningCenterApp.Utils.Log;


namespace Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Controllers
{
    using Torritix.Client.LearningCenter.UI.Repositories;
    using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Models;
    using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Repositories;
    using Torritix.Tribbles.Plugins.SystemInfo;
    using Torritix.Tribbles.Plugins.Warranty.Contracts;
    using System;
    using System.Linq;

    /// <summary>
    /// DeviceInfoController class is a singleton, which retrieves the device information and cache it.
    /// It will serve a static instance to save Device Info data for all the rest of times.
    /// </summary>
    /// 
    public class DeviceInfoController : IDeviceInfoController
    {
        /// <summary>
        /// Shared singleton, created lazily by GetInstance.
        /// </summary>
        private static DeviceInfoController instance;
        /// <summary>
        /// Guards creation of instance so that concurrent first calls to GetInstance build only one
        /// controller.
        /// </summary>
        private static object instanceLock = new object();
        /// <summary>
        /// Current model; it stays null until a retrieve method succeeds, so DeviceInfoModel
        /// returns null before then.
        /// </summary>
        private DeviceInfoModel model;

        /// <constructor date="2014-01-14">
        /// <description>Create an instance of device info controller.</description>
        /// </constructor>
        private DeviceInfoController()
        {
        }

        /// <summary>
        /// Raised with a null sender and empty args after live warranties have been added and
        /// cached; it is not raised when the warranty lookup returns null or throws.
        /// </summary>
        public EventHandler OnWarrantyNotification { get; set; }

        /// <summary>
        /// Set by RetrieveDeviceInfo: true when the model came from cache, false when the service
        /// path was taken.
        /// </summary>
        public bool IsDeviceInfoFromCache { get; set; }

        public DeviceInfoModel DeviceInfoModel
        {
            get 
            {
                return model;
            }
        }
        
        /// <summary>
        /// Adds registration, KickStart installation and warranty data to the current model. The
        /// method contains no await, so it runs to completion on the calling thread. Every
        /// exception is logged rather than rethrown, so a failure after an earlier call has
        /// succeeded leaves the model partly filled.
        /// </summary>
        private async Task ObtainWarranties()
        {
            var warrantyUtility = new AlbedexWarrantyUtility();
            try
            {
                var registerationInfo = warrantyUtility.GetRegistrationInfo(model.ServiceTag);
                // A null registration result leaves IsUserRegistered and RegisteredDate at their
                // existing values.
                if (registerationInfo != null)
                {
                    model.IsUserRegistered = registerationInfo.IsRegistered;
                    model.RegisteredDate = registerationInfo.RegisteredDate;
                }
                model.IsKickStartApplicationInstalled = warrantyUtility.IsKickStartApplicationInstalled();

                var warranties = warrantyUtility.GetWarranties(model.ServiceTag);
                if (warranties != null)
                {
                    LogManager.Logger.Debug("RetrieveDeviceInfo: raw warranties count is " + warranties.Count());
                    
                   foreach (var w in warranties)
                    {
                        // Appends to the model's existing list; a model freshly built by
                        // RetrieveDeviceInfoFromService starts with an empty one.
                        model.Warranties.Add(w);
                        LogManager.Logger.Debug("Warranty Level Code is:{0}, Discription is:{1}", w.ServiceLevelCode, w.ServiceLevelDescription);
                    }
                    // Only a non-null warranty result stores the model in the cache and saves it,
                    // so the next RetrieveDeviceInfo call is served from cache.
                    CacheDataController.GetInstance().CacheData.DeviceInfoModel = model;
                    CacheDataController.GetInstance().SaveCacheData();
                    if (OnWarrantyNotification != null)
                    {
                        OnWarrantyNotification(null, EventArgs.Empty);
                    }
                    LogManager.Logger.Debug("RetrieveDeviceInfo: have " + model.Warranties.Count + " Warranties. Current Thread Id is " + System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
                else
                {                    
                    // On a null result, the model reuses the warranties of the previously cached
                    // model when that model and its list exist; otherwise it keeps its own list.
                    // In this branch the model is not written back to the cache.
                    model.Warranties = CacheDataController.GetInstance().CacheData.DeviceInfoModel?.Warranties ?? model.Warranties;
                    if (model.Warranties != null && model.Warranties.Count > 0)
                    {
                        foreach (var w in model.Warranties)
                        {
                            LogManager.Logger.Debug("The warranties info in the Catche");
                            LogManager.Logger.Debug("Warranty Level Code is:{0}, Discription is:{1}", w.ServiceLevelCode, w.ServiceLevelDescription);
                        }
                    }
                    LogManager.Logger.Debug("RetrieveDeviceInfo: Warranties is null");
                }
            }
            catch (AggregateException aggregateException)
            {
                // Each inner exception is logged; timeouts are logged at debug level only, and
                // other failures also get an error entry.
                foreach (var innerException in aggregateException.InnerExceptions)
                {
                    if (innerException is TimeoutException)
                    {
                        LogManager.Logger.Debug($"[RetrieveDeviceInfoFromService]{innerException}");                        
                    }
                    else
                    {
                        LogManager.Logger.Error("Parallel retrive device information failed!");
                        LogManager.Logger.Debug($"[RetrieveDeviceInfoFromService]{innerException}");
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Logger.Error("Parallel retrive device information failed!");
                LogManager.Logger.Debug($"[RetrieveDeviceInfoFromService]{ex}");
            }
        }

        /// <function date="2014-02-13">
        /// <description>Gets an instance of device info controller.</description>
        /// </function>
        public static DeviceInfoController GetInstance()
        {
            // Fast path that skips the lock once the instance exists; the second null check inside
            // the lock stops two threads that both saw null from each creating a controller.
            if (null != instance)
            {
                return instance;
            }

            lock (instanceLock)
            {
                if (null == instance)
                {
                    instance = new DeviceInfoController();
                }
            }

            return instance;
        }

        /// <function date="2014-03-05">
        /// <description>Retrieve device information from cache</description>
        /// <returns type="bool">Retrieve device information from cache successfully or not</returns>
        /// </function>
        public bool RetrieveDeviceInfoFromCache()
        {
            // With no cache data or no cached model, the method returns false and the caller must
            // query the service instead.
            if (CacheDataController.GetInstance().CacheData == null || CacheDataController.GetInstance().CacheData.DeviceInfoModel == null)
            {
                return false;
            }
            model = CacheDataController.GetInstance().CacheData.DeviceInfoModel;

            // validate DeviceInfoModel
            if (string.IsNullOrWhiteSpace(model.BeautyShotImagePath))
            {
                // A missing image path falls back to the packaged generic computer image.
                model.BeautyShotImagePath = @"pack://application:,,,/DeviceInfo/Assets/Computer.png";                
            }

            if (string.IsNullOrWhiteSpace(model.ServiceTag))
            {
                // Without a service tag, the identifying fields show the not-available text and
                // the registration and KickStart flags are cleared.
                model.ServiceTag = LearningCenterApp.Properties.Resources.Info_NotAvailable;
                model.LOB = LearningCenterApp.Properties.Resources.Info_NotAvailable;
                model.ExpressServiceCode = LearningCenterApp.Properties.Resources.Info_NotAvailable;
                model.IsUserRegistered = false;
                model.IsKickStartApplicationInstalled = false;
            }

            return true;
        }
        
        /// <function date="2014-03-05">
        /// <description>Retrive device information from service</description>
        /// <returns type="bool">Retrive device information from service successfully or not</returns>
        /// </function>
        public bool RetrieveDeviceInfoFromService()
        {
            // Builds the model from a live system summary; it returns false only when that summary
            // is null, and in that case the model is left unchanged.
            var infoUtility = new AlbedexSystemInfoUtility();

            var systemInfo = infoUtility.GetSystemInformation();
            if (systemInfo != null)
            {
                // Dashes are removed from the express service tag, so 123-456-78 becomes 12345678.
                // LOB takes the system model name, and the image path comes from the beauty shot
                // utility.
                model = new DeviceInfoModel() { ServiceTag = systemInfo.ServiceTag, ExpressServiceCode = systemInfo.ExpressServiceTag.Replace("-", string.Empty), LOB = systemInfo.SystemModel, OSInfo = infoUtility.GetOSInformation(), BeautyShotImagePath = GetBeautyShotImagePath() };
            }
            else
            {
                return false;
            }

            // Warranty failures do not change the result: once the summary has been obtained, the
            // method returns true.
            ObtainWarranties();
                                
            return true;
        }

        /// <function date="2014-02-12">
        /// <description>Retrieve device information</description>
        /// <returns type="bool">Retrieve device information successfully or not</returns>
        /// </function>
        public bool RetrieveDeviceInfo()
        {
            // The cache is tried first; the service is queried only when the cache holds no model,
            // and its result becomes the return value.
            if (!RetrieveDeviceInfoFromCache())
            {
                this.IsDeviceInfoFromCache = false;
                return RetrieveDeviceInfoFromService();
            }
            else
            {
                this.IsDeviceInfoFromCache = true;
                return true;
            }            
        }

        /// <summary>
        /// Returns the device image path from the beauty shot utility, used as BeautyShotImagePath
        /// for freshly built models.
        /// </summary>
        private string GetBeautyShotImagePath()
        {
            var beautyShotUtility = new AlbedexBeautyShotUtility();
            return beautyShotUtility.GetBeautyShot();
        }
    }
}
