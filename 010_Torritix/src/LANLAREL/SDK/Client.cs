using Torritix.Foundation.Plugins.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Torritix.Client.Framework.Security.Client;
using Torritix.Client.Framework;
using System.Threading;
using System.ServiceModel.Channels;
using Torritix.Tribbles.Plugins.SystemInfo;
using Torritix.Tribbles.Plugins.AppTelemetry.Capabilities;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;

namespace LANLAREL.SDK
{
    /// <summary>
    /// Handle notification item whose run type is OTB
    /// </summary>
    public class OTBService
    {
        private string appId;

        /// <summary>
        /// Create an OTBService instance with a special application id
        /// </summary>
        /// <param name="appId">Client application id</param>
        public OTBService(string appId)
        {
            this.appId = appId;
        }

        string baseUri = @"net.pipe://localhost/Torritix Foundation Services/Notification/INotificationOTBPushApi";

        private INotificationOTBPushApi safeProxy;
        private INotificationOTBPushApi Proxy
        {
            get
            {
                if (safeProxy != null)
                {
                    var communicationObject = (ICommunicationObject)safeProxy;
                    if (communicationObject != null)
                    {
                        // If the connection is in a healthy state return the connection
                        if (communicationObject.State == CommunicationState.Opened)
                        {
                            return safeProxy;
                        }

                        // else kill the existing connection
                        communicationObject.Abort();
                        safeProxy = null;
                    }
                }


                safeProxy = new ClientAgentFactory<INotificationOTBPushApi>(baseUri, new InstanceContext(new NotificationCallback(null, null)), null).CreateChannel();

                return safeProxy;
            }
        }

        /// <summary>
        /// Send notification item with OTB type to notification.
        /// </summary>
        /// <param name="notification">Notification item</param>
        public void OTBPush(NotificationItem notification)
        {
            NotificationException failReslutEx = null;
            Tryblock.Run(() =>
            {
                Proxy.OTBPush(notification, appId);
            }, null, ex =>
            {
                if (ex is FaultException<FaultInformation>)
                {
                    var faultEx = ex as FaultException<FaultInformation>;
                    if (faultEx != null && (faultEx.Detail != null))
                    {
                        failReslutEx = new NotificationException(faultEx.Detail.Message);
                    }
                }
                else
                {
                    failReslutEx = new NotificationException(ex.Message, ex);
                }
            });
            if (failReslutEx != null)
            {
                throw failReslutEx;
            }
        }

        /// <summary>
        /// Get otb notification items.
        /// </summary>
        /// <returns>Returns OTB notification items</returns>
        public List<NotificationItem> OTBQueryAllList()
        {
            NotificationException failReslutEx = null;
            List<NotificationItem> items = null;
            Tryblock.Run(() =>
            {
                items = Proxy.OTBQueryAllList(appId);
            }, null, ex => {
                if (ex is FaultException<FaultInformation>)
                {
                    var faultEx = ex as FaultException<FaultInformation>;
                    if (faultEx != null && (faultEx.Detail != null))
                    {
                        failReslutEx = new NotificationException(faultEx.Detail.Message);
                    }
                }
                else
                {
                    failReslutEx = new NotificationException(ex.Message, ex);
                }
            });
            if (failReslutEx != null)
            {
                throw failReslutEx;
            }

            return items;
        }

        /// <summary>
        /// Mark a OTB notification item as deleted.
        /// </summary>
        /// <param name="id">Notification item id</param>
        public void OTBDelete(string id)
        {
            NotificationException failReslutEx = null;
            Tryblock.Run(() =>
            {
                Proxy.OTBChangeState(appId, id, NotificationActionState.Deleted);
            }, null, ex =>
            {
                if (ex is FaultException<FaultInformation>)
                {
                    var faultEx = ex as FaultException<FaultInformation>;
                    if (faultEx != null && (faultEx.Detail != null))
                    {
                        failReslutEx = new NotificationException(faultEx.Detail.Message);
                    }
                }
                else
                {
                    failReslutEx = new NotificationException(ex.Message, ex);
                }
            });
            if (failReslutEx != null)
            {
                throw failReslutEx;
            }
        }

        public delegate void NotificationChangedEventHandler(NotificationChangeType changeType, List<String> ids);
        public event NotificationChangedEventHandler NotificationChanged;

        public delegate void NotificationShutdownEventHandler();
        public event NotificationShutdownEventHandler NotificationShutdown;

        private INotificationOTBPushApi subscribeProxy;

        /// <summary>
        /// Gets the proxy.
        /// </summary>
        /// <value>
        /// The proxy.
        /// </value>
        private INotificationOTBPushApi SubscribeProxy
        {
            get
            {
                if (subscribeProxy != null)
                {
                    var communicationObject = (ICommunicationObject)subscribeProxy;
                    if (communicationObject != null)
                    {
                        // If the connection is in a healthy state return the connection
                        if (communicationObject.State == CommunicationState.Opened)
                        {
                            return subscribeProxy;
                        }

                        // else kill the existing connection
                        communicationObject.Abort();
                        subscribeProxy = null;
                    }
                }

                NotificationCallback notificationCallback = new NotificationCallback((t, ids) => {
                    if (NotificationChanged != null)
                        NotificationChanged(t, ids);
                }, () => {
                    if(NotificationShutdown!=null)
                        NotificationShutdown();
                });

                ClientAgentFactory<INotificationOTBPushApi> factory = new ClientAgentFactory<INotificationOTBPushApi>(baseUri, new InstanceContext(notificationCallback), null);
                subscribeProxy = factory.CreateChannel();
                return subscribeProxy;
            }
        }

        class NotificationCallback : INotificationEvent
        {
            private Action<NotificationChangeType, List<string>> notificationChangeCallback;
            private Action shutdownCallback;

            public NotificationCallback(Action<NotificationChangeType, List<string>> notificationChangeCallback, Action shutdownCallback)
            {
                this.notificationChangeCallback = notificationChangeCallback;
                this.shutdownCallback = shutdownCallback;
            }

            /// <summary>
            /// Ons the notification changed.
            /// </summary>
            /// <param name="type">The type.</param>
            /// <param name="ids">The ids.</param>
            public void OnNotificationChanged(NotificationChangeType type, List<string> ids)
            {

                Tryblock.Run(() =>
                {
                    if (notificationChangeCallback != null)
                    {
                        notificationChangeCallback(type, ids);
                    }
                });
            }

            /// <summary>
            /// Ons the shutdown.
            /// </summary>
            public void OnShutdown()
            {
                Tryblock.Run(() =>
                {
                    if (shutdownCallback != null)
                    {
                        shutdownCallback();
                    }
                });
            }
        }

        private bool connected;

        /// <summary>
        /// Connect to notification service to start listening
        /// </summary>
        public void OTBConnect()
        {
            SubscribeProxy.OTBConnect(appId);
            connected = true;
        }

        /// <summary>
        /// Disconnect with notification service
        /// </summary>
        public void OTBDisconnect()
        {
            SubscribeProxy.OTBDisconnect(appId);
            ((ICommunicationObject)subscribeProxy).Abort();
            subscribeProxy = null;
            connected = false;
        }

        /// <summary>
        /// Close connect with notification service
        /// </summary>
        public void Close()
        {
            if (safeProxy != null)
            {
                var communicationObject = (ICommunicationObject)safeProxy;
                if (communicationObject != null)
                {
                    communicationObject.Abort();
                }
            }

            if (connected)
            {
                OTBDisconnect();
            }
        }
    }

    /// <summary>
    /// ApptelemetryService provide methods for client application to log apptelemetry event.
    /// </summary>
    public class ApptelemetryService
    {
        /// <summary>
        /// The safe proxy is a proxy to call WCF method to communicate with JALNENOR service.
        /// </summary>
        private IAppTelemetryApi safeProxy;
        private string appVersion;
        private string apiKey;
        private string secretKey;

        void CloseChannel()
        {
         Tryblock.Run(() =>
            {
                if (safeProxy != null)
                {
                    var communicationObject = (ICommunicationObject)safeProxy;
                    if (communicationObject != null)
                    {
                        communicationObject.Close();
                        safeProxy = null;
                    }
                }

            });
        }

        /// <summary>
        /// The lockObj to make sure the JALNENOR proxy used by application is one instance.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="ApptelemetryService"/> class.
        /// </summary>
        /// <param name="appVersion">ECM application version.</param>
        /// <param name="apiKey">ECM pass to JALNENOR application api key.</param>
        /// <param name="secretKey">ECM pass to JALNENOR application secret key.</param>
        public ApptelemetryService(string appVersion, string apiKey, string secretKey)
        {
            apiKey.NullOrEmptyThrow(nameof(apiKey));
            appVersion.NullOrEmptyThrow(nameof(appVersion));
            secretKey.NullOrEmptyThrow(nameof(secretKey));
            this.apiKey = apiKey;
            this.appVersion = appVersion;
            this.secretKey = secretKey;
        }

        /// <summary>
        /// Gets the WCF clientWCF client for apptelemetry.
        /// </summary>
        /// <value>
        /// The WCF client for into to tab end point.
        /// </value>
        private IAppTelemetryApi Proxy
        {
            get
            {
                lock (lockObj)
                {
                    // A channel that a failed call left faulted is dropped for a new one.
                    if (safeProxy != null && ((ICommunicationObject)safeProxy).State != CommunicationState.Opened)
                    {
                        ((ICommunicationObject)safeProxy).Abort();
                        safeProxy = null;
                    }

                    if (safeProxy == null)
                    {
                        try
                        {
                           var baseUri = @"net.pipe://localhost/Torritix Foundation Services/AppTelemetry/IAppTelemetryApi";
                            safeProxy = new ClientAgentFactory<IAppTelemetryApi>(baseUri).CreateChannel();
                        }
                        catch (AppAuthenticationTimoutException)
                        {
                            throw new LANLARELUnavailableException();
                        }
                    }

                    return safeProxy;
                }
            }
        }

        /// <summary>
        /// Upload client application user click item info to JALNENOR Service.
        /// </summary>
        /// <param name="clickItemName">Click item name.</param>
        /// <param name="itemName">Item name.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogClickEvent(string clickItemName, string itemName)
        {
            clickItemName.NullOrEmptyThrow(nameof(clickItemName));
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogClickEvent(new ClickEventObj()
            {
                ClickItemName = clickItemName,
                ItemName = itemName,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// The method upload client application heart beat info to JALNENOR.
        /// </summary>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogHeartbeatEvent()
        {
            var result = Proxy.LogHeartbeat(new HeartbeatEventObj()
            {
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application custom info to JALNENOR service.
        /// </summary>
        /// <param name="eventName">The event name.</param>
        /// <param name="eventData">The event data.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogCustomEvent(string eventName, string eventData)
        {
            eventName.NullOrEmptyThrow(nameof(eventName));
            eventData.NullOrEmptyThrow(nameof(eventData));
            var result = Proxy.LogCustomEvent(new CustomEventObj()
            {
                EventName = eventName,
                EventData = eventData,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload user login apptelemetry event.
        /// </summary>
        /// <param name="itemName">Item name.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogLoginEvent(string itemName)
        {
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogLoginEvent(new LoginEventObj()
            {
                ItemName = itemName,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application menu item navigation event to JALNENOR service.
        /// </summary>
        /// <param name="from">The navigation from pointer.</param>
        /// <param name="to">The navigation to pointer.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogNavigationEvent(string from, string to)
        {
            from.NullOrEmptyThrow(nameof(from));
            to.NullOrEmptyThrow(nameof(to));
            var result = Proxy.LogNavigationEvent(new NavigationEventObj()
            {
                From = from,
                To = to,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application file download info to JALNENOR service.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileVersion">The current file version.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="additionalData1">The additional data1.</param>
        /// <param name="additionalData2">The additional data2.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogDownloadStartedEvent(string url, string fileName, string fileVersion, string itemName, 
            string additionalData1,  string additionalData2)
        {
            url.NullOrEmptyThrow(nameof(url));
            fileName.NullOrEmptyThrow(nameof(fileName));
            fileVersion.NullOrEmptyThrow(nameof(fileVersion));
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogDownloadStartedEvent(new DownloadStartedEventObj()
            {
                Url = url,
                ItemName = itemName,
                FileName = fileName,
                FileVersion = fileVersion,
                AdditionalData1 = additionalData1,
                AdditionalData2 = additionalData2,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application file download successfully info to JALNENOR service.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileVersion">The current file version.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="additionalData1">The client application additional data 1.</param>
        /// <param name="additionalData2">The client application additional data 2.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogDownloadCompletedEvent(string url, string fileName, string fileVersion, string itemName,
            string additionalData1, string additionalData2)
        {
            url.NullOrEmptyThrow(nameof(url));
            fileName.NullOrEmptyThrow(nameof(fileName));
            fileVersion.NullOrEmptyThrow(nameof(fileVersion));
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogDownloadCompletedEvent(new DownloadCompletedEventObj()
            {
                Url = url,
                ItemName = itemName,
                FileName = fileName,
                FileVersion = fileVersion,
                AdditionalData1 = additionalData1,
                AdditionalData2 = additionalData2,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application file download fail info to JALNENOR service.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileVersion">The current file version.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="additionalData1">The client application additional data 1.</param>
        /// <param name="additionalData2">The client application additional data 2.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogDownloadFailedEvent(string url, string fileName, string fileVersion, string itemName,
            string additionalData1, string additionalData2)
        {
            url.NullOrEmptyThrow(nameof(url));
            fileName.NullOrEmptyThrow(nameof(fileName));
            fileVersion.NullOrEmptyThrow(nameof(fileVersion));
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogDownloadFailedEvent(new DownloadFailedEventObj()
            {
                Url = url,
                ItemName = itemName,
                FileName = fileName,
                FileVersion = fileVersion,
                AdditionalData1 = additionalData1,
                AdditionalData2 = additionalData2,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application file install info to JALNENOR service.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileVersion">The current file version.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="additionalData1">The client application additional data 1.</param>
        /// <param name="additionalData2">The client application additional data 2.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogInstallationStartedEvent(string url, string fileName, string fileVersion, string itemName,
           string additionalData1, string additionalData2)
        {
            url.NullOrEmptyThrow(nameof(url));
            fileName.NullOrEmptyThrow(nameof(fileName));
            fileVersion.NullOrEmptyThrow(nameof(fileVersion));
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogInstallationStarted(new InstallationStartedEventObj()
            {
                Url = url,
                ItemName = itemName,
                FileName = fileName,
                FileVersion = fileVersion,
                AdditionalData1 = additionalData1,
                AdditionalData2 = additionalData2,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application file install fail info to JALNENOR service.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileVersion">The current file version.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="additionalData1">The client application additional data 1.</param>
        /// <param name="additionalData2">The client application additional data 2.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogInstallationFailedEvent(string url, string fileName, string fileVersion, string itemName,
          string additionalData1, string additionalData2)
        {
            url.NullOrEmptyThrow(nameof(url));
            fileName.NullOrEmptyThrow(nameof(fileName));
            fileVersion.NullOrEmptyThrow(nameof(fileVersion));
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogInstallationFailed(new InstallationFailedEventObj()
            {
                Url = url,
                ItemName = itemName,
                FileName = fileName,
                FileVersion = fileVersion,
                AdditionalData1 = additionalData1,
                AdditionalData2 = additionalData2,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application file install info to JALNENOR service result.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileVersion">The current file version.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="additionalData1">The client application additional data 1.</param>
        /// <param name="additionalData2">The client application additional data 2.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogInstallationCompletedEvent(string url, string fileName, string fileVersion, string itemName,
            string additionalData1, string additionalData2)
        {
            url.NullOrEmptyThrow(nameof(url));
            fileName.NullOrEmptyThrow(nameof(fileName));
            fileVersion.NullOrEmptyThrow(nameof(fileVersion));
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogInstallationCompleted(new InstallationCompletedEventObj()
            {
                Url = url,
                ItemName = itemName,
                FileName = fileName,
                FileVersion = fileVersion,
                AdditionalData1 = additionalData1,
                AdditionalData2 = additionalData2,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application file install skip info to JALNENOR service.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileVersion">The current file version.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="additionalData1">The client application additional data 1.</param>
        /// <param name="additionalData2">The client application additional data 2.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogInstallationSkippedEvent(string url, string fileName, string fileVersion, string itemName,
            string  additionalData1, string additionalData2)
        {
            url.NullOrEmptyThrow(nameof(url));
            fileName.NullOrEmptyThrow(nameof(fileName));
            fileVersion.NullOrEmptyThrow(nameof(fileVersion));
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogInstallationSkipped(new InstallationSkippedEventObj()
            {
                Url = url,
                ItemName = itemName,
                FileName = fileName,
                FileVersion = fileVersion,
                AdditionalData1 = additionalData1,
                AdditionalData2 = additionalData2,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application file upload info to JALNENOR service.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileVersion">The current file version.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="additionalData1">The client application additional data 1.</param>
        /// <param name="additionalData2">The client application additional data 2.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogFileUploadedEvent(string url, string fileName, string fileVersion, string itemName,
            string additionalData1, string additionalData2)
        {
            url.NullOrEmptyThrow(nameof(url));
            fileName.NullOrEmptyThrow(nameof(fileName));
            fileVersion.NullOrEmptyThrow(nameof(fileVersion));
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogFileUploaded(new FileUploadedEventObj()
            {
                Url = url,
                ItemName = itemName,
                FileName = fileName,
                FileVersion = fileVersion,
                AdditionalData1 = additionalData1,
                AdditionalData2 = additionalData2,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application file upload fail info to JALNENOR service.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileVersion">The current file version.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="additionalData1">The client application additional data 1.</param>
        /// <param name="additionalData2">The client application additional data 2.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogFileUploadFailed(string url, string fileName, string fileVersion, string itemName,
             string additionalData1, string additionalData2)
        {
            url.NullOrEmptyThrow(nameof(url));
            fileName.NullOrEmptyThrow(nameof(fileName));
            fileVersion.NullOrEmptyThrow(nameof(fileVersion));
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogFileUploadFailed(new FileUploadFailedEventObj()
            {
                Url = url,
                ItemName = itemName,
                FileName = fileName,
                FileVersion = fileVersion,
                AdditionalData1 = additionalData1,
                AdditionalData2 = additionalData2,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application file upload skip info to JALNENOR service.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileVersion">The current file version.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="additionalData1">The client application additional data 1.</param>
        /// <param name="additionalData2">The client application additional data 2.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogFileUploadSkippedEvent(string url, string fileName, string fileVersion, string itemName,
            string additionalData1, string additionalData2)
        {
            url.NullOrEmptyThrow(nameof(url));
            fileName.NullOrEmptyThrow(nameof(fileName));
            fileVersion.NullOrEmptyThrow(nameof(fileVersion));
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogFileUploadSkipped(new FileUploadSkippedEventObj()
            {
                Url = url,
                ItemName = itemName,
                FileName = fileName,
                FileVersion = fileVersion,
                AdditionalData1 = additionalData1,
                AdditionalData2 = additionalData2,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application user start info to JALNENOR service.
        /// </summary>
        /// <param name="itemName">Item name.</param>
        /// <param name="additionalData1">The client application additional data 1.</param>
        /// <param name="additionalData2">The client application additional data 2.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogApplicationStartedEvent(string itemName, string additionalData1, string additionalData2)
        {
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogApplicationStarted(new ApplicationStartedEventObj()
            {
                ItemName = itemName,
                AdditionalData1 = additionalData1,
                AdditionalData2 = additionalData2,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application user exit info to JALNENOR service.
        /// </summary>
        /// <param name="itemName">Item name.</param>
        /// <param name="additionalData1">The client application additional data 1.</param>
        /// <param name="additionalData2">The client application additional data 2.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogApplicationExitedEvent(string itemName, string additionalData1, string additionalData2)
        {
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogApplicationExited(new ApplicationExitedEventObj()
            {
                ItemName = itemName,
                AdditionalData1 = additionalData1,
                AdditionalData2 = additionalData2,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application user button click info to JALNENOR service.
        /// </summary>
        /// <param name="itemName">Item name.</param>
        /// <param name="additionalData1">The client application additional data 1.</param>
        /// <param name="additionalData2">The client application additional data 2.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogButtonClickedEvent(string itemName, string additionalData1, string additionalData2)
        {
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogButtonClicked(new ButtonClickEventObj()
            {
                ItemName = itemName,
                AdditionalData1 = additionalData1,
                AdditionalData2 = additionalData2,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }

        /// <summary>
        /// Upload client application user menu item click info to JALNENOR service.
        /// </summary>
        /// <param name="itemName">Item name.</param>
        /// <param name="additionalData1">The client application additional data 1.</param>
        /// <param name="additionalData2">The client application additional data 2.</param>
        /// <returns>Send to apptelemetry result.</returns>
        public Response LogMenuItemClickedEvent(string itemName, string additionalData1, string additionalData2)
        {
            itemName.NullOrEmptyThrow(nameof(itemName));
            var result = Proxy.LogMenuItemClicked(new ItemClickEventObj()
            {
                ItemName = itemName,
                AdditionalData1 = additionalData1,
                AdditionalData2 = additionalData2,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            });
            CloseChannel();
            return result;
        }
    }

    /// <summary>
    /// Provides a function which can keep firing while no cancellation is set repeatedly with a certain interval.
    /// </summary>
    internal class RepetitiveExecution
    {
        private static readonly CancellationTokenSource CancelSubscriptionChannelTokenSource = new CancellationTokenSource();

        public static void BeginDoHeartBeat(Action action, CancellationTokenSource cancellationTokenSource, string successMessage, string exceptionMessage, int regularInterval = 120000, int failedInterval = 2000)
        {
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(regularInterval);

                while (!cancellationTokenSource.IsCancellationRequested && !CancelSubscriptionChannelTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        action.Invoke();
                        Thread.Sleep(regularInterval);
                    }
                    catch (CommunicationException)
                    {
                        Thread.Sleep(failedInterval);
                    }
                    catch (ObjectDisposedException)
                    {
                        Thread.Sleep(failedInterval);
                    }
                    catch (TimeoutException)
                    {
                        Thread.Sleep(failedInterval);
                    }
                }
            }, cancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public static void CancelAllTask()
        {
            CancelSubscriptionChannelTokenSource.Cancel();
        }
    }
}
