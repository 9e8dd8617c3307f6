/*
 * Fetches warranty entitlements for a service tag from a remote web service and turns them into
 * WarrantyInfo objects. The host and API key are decrypted once in the constructor. GetWarranties
 * and GetExpriedDate both call GetResponseFromWebService to build the request URL and download the
 * JSON, then read the AssetWarrantyResponse array from it. GetWarranties collects the entitlements
 * of every asset and localizes their descriptions for PluginContext.Language. GetExpriedDate looks
 * only at the first asset and picks one end date. Failures are logged through PluginContext.Logger
 * and are not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Torritix.Tribbles.Common;
using Torritix.Tribbles.Plugins.Warranty.Configuration;
using Torritix.Tribbles.Plugins.Warranty.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Torritix.Tribbles.Plugins.Warranty.Repositories
{
    /// <summary>
    /// WarrantyInformationRepository.
    /// </summary>
    internal class WarrantyInformationRepository : IWarrantyInfoRepository
    {
        /// <summary>
        /// This cached localizer is reused across calls and rebuilt only when
        /// PluginContext.Language changes.
        /// </summary>
        private WarrantyServiceDesLocalizer serviceDesLocalizer;

        /// <summary>
        /// Initializes a new instance of the <see cref="WarrantyInformationRepository"/> class.
        /// </summary>
        public WarrantyInformationRepository()
        {
            Properties.Settings settings = new Properties.Settings();
            try
            {
                // If decrypting either value throws, both are blanked. GetResponseFromWebService
                // then logs the problem and returns an empty string without sending any request.
                WarrantyWebServiceHost = Torritix.Tribbles.Common.EncryptionUtils.Decrypt(settings.WarrantyWebServiceHost, Config.EncryptionKey, Config.EncryptionIV);
                WarrantyWebServiceKey = Torritix.Tribbles.Common.EncryptionUtils.Decrypt(settings.WarrantyWebServiceKey, Config.EncryptionKey, Config.EncryptionIV);
            }
            catch
            {
                WarrantyWebServiceHost = WarrantyWebServiceKey = string.Empty;
                PluginContext.Logger.Error("Failed to decrypt the configured warranty web service url or app key!");
            }
        }

        /// <summary>
        /// Gets or sets WarrantyWebServiceHost.
        /// </summary>
        private string WarrantyWebServiceHost { get; set; }

        /// <summary>
        /// Gets or sets WarrantyWebServiceKey.
        /// </summary>
        private string WarrantyWebServiceKey { get; set; }

        /// <summary>
        /// Gets the warranty information of current machine.
        /// </summary>
        /// <param name="serviceTag">serviceTag.</param>
        /// <returns>WarrantyInfo</returns>
        public async Task<IEnumerable<WarrantyInfo>> GetWarranties(string serviceTag)
        {
            string responseText = null;
            List<WarrantyInfo> warranties = new List<WarrantyInfo>();
            try
            {
                string warrantyResult = await GetResponseFromWebService(serviceTag);

                // An empty string means the host or key is missing, so parsing is skipped and an
                // empty list is returned. A failed download yields null instead, which goes on to
                // parsing and into the catch.
                if (warrantyResult != string.Empty)
                {
                    // The property is read dynamically. If it is absent or not an array, no items
                    // are added and the count check below returns null.
                    var response = ((dynamic)JToken.Parse(warrantyResult)).AssetWarrantyResponse;

                    if (response is JArray)
                    {
                        foreach (var item in response)
                        {
                            responseText = Convert.ToString(item.AssetEntitlementData);

                            if (!string.IsNullOrEmpty(responseText))
                            {
                                // Json null values don't deserialize properly, so they are replaced with empty strings
                                responseText = Regex.Replace(responseText, @":\s*null\b", ":\"\"");

                                // For example, "EndDate": null becomes "EndDate":"". The \b means
                                // null must end at a word boundary, so text such as nullx is left
                                // as it is.
                                JToken entitlementData = JToken.Parse(responseText);
                                // AssetEntitlementData may be a list of entitlements or a single
                                // one. Any other token type is skipped.
                                if (entitlementData is JArray)
                                {
                                    List<WarrantyInfo> warrantyList = JsonConvert.DeserializeObject<List<WarrantyInfo>>(responseText);
                                    warranties.AddRange(warrantyList);
                                }
                                else if (entitlementData is JObject)
                                {
                                    WarrantyInfo warranty = JsonConvert.DeserializeObject<WarrantyInfo>(responseText);
                                    warranties.Add(warranty);
                                }
                            }
                        }
                    }

                    // Null here means a response arrived but held no entitlements. A missing
                    // configuration or an exception gives back a list instead.
                    if (warranties.Count == 0)
                    {
                        PluginContext.Logger.Info("The warranty string from URL didn't contain the warranty infomation!");
                        return null;
                    }
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged. Warranties added before the failure are
                // kept, localized and returned.
                PluginContext.Logger.Fatal("Error happened when getting warranty information from remote web service. Here is the response text: {0}, exception is {1}", responseText, e.Message);
            }

            this.LocalizeServiceDescriptions(warranties);

            return warranties;
        }

        /// <summary>
        /// Retrieves the expiration date for the device
        /// </summary>
        /// <param name="serviceTag">The service tag for the device</param>
        /// <returns>The expiration date</returns>
        public async Task<DateTime> GetExpriedDate(string serviceTag)
        {
            string responseText = null;
            try
            {
                WarrantyInfo[] warrantiesWithExpiredDate = null;

                // An empty or null result makes JToken.Parse throw, and the catch then leads to
                // the 1900 fallback.
                string warrantyResult = await GetResponseFromWebService(serviceTag);
                // The v4 answer that GetWarranties reads: an array of assets, each with its entitlements.
                var response = ((dynamic)JToken.Parse(warrantyResult)).AssetWarrantyResponse[0];

                responseText = Convert.ToString(response.AssetEntitlementData);

                warrantiesWithExpiredDate = JsonConvert.DeserializeObject<WarrantyInfo[]>(responseText);

                if (warrantiesWithExpiredDate != null && warrantiesWithExpiredDate.Length > 0)
                {
                    // Prefers the entry whose ServiceLevelCode equals "LT", ignoring case, and
                    // otherwise takes the first entry.
                    var basicWarranty = Enumerable.FirstOrDefault(warrantiesWithExpiredDate, p => "LT".Equals(p.ServiceLevelCode, StringComparison.OrdinalIgnoreCase));
                    return (basicWarranty ?? warrantiesWithExpiredDate[0]).EndDate;
                }
            }
            catch
            {
                PluginContext.Logger.Fatal("Error happened when getting warranty information from remote web service. Here is the response text: {0}", responseText);
            }

            // This sentinel date stands for "unknown". It is returned when there are no
            // entitlements or when any step above throws.
            return new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// Retrieves the warranty response text from the web service
        /// </summary>
        /// <param name="serviceTag">The service tag for the device</param>
        /// <returns>The response text</returns>
        private async Task<string> GetResponseFromWebService(string serviceTag)
        {
            string hostOfWarrantyWebService = WarrantyWebServiceHost;
            if (string.IsNullOrEmpty(hostOfWarrantyWebService))
            {
                PluginContext.Logger.Fatal("The host of Warranty Web service is missing. Please add <add key=\"WarrantyWebServiceHost\" value=\"https://api.vendor.example\"/> under section appSettings in application's config.");
                return string.Empty;
            }

            if (string.IsNullOrEmpty(WarrantyWebServiceKey))
            {
                PluginContext.Logger.Fatal("The host of Warranty Web service APIkey is missing. Please add <add key=\"WarrantyWebServiceKey\" value=\"guid\"/> under section appSettings in application's config.");
                return string.Empty;
            }

            string warrantyWebServiceURL = string.Format("{0}/support/assetinfo/v4/getassetwarranty/{1}?apikey={2}", hostOfWarrantyWebService, serviceTag, WarrantyWebServiceKey);

            string responseText = null;

            using (var webClient = new WebClient())
            {
                try
                {
                    // On an exception the failure is only logged, and null is returned to the
                    // caller.
                    responseText = await webClient.DownloadStringTaskAsync(warrantyWebServiceURL);
                    PluginContext.Logger.Debug("Warranties string from Web:" + responseText);
                }
                catch (Exception e)
                {
                    PluginContext.Logger.Fatal("get warranty from service error : " + e.Message);
                }
            }

            return responseText;
        }

        private void LocalizeServiceDescriptions(IEnumerable<WarrantyInfo> warranties)
        {
            // With no language set, the service's own descriptions are left untouched.
            if (PluginContext.Language == null)
            {
                return;
            }

            if (serviceDesLocalizer == null || serviceDesLocalizer.Lan != PluginContext.Language)
            {
                serviceDesLocalizer = new WarrantyServiceDesLocalizer(PluginContext.Language);
            }

            foreach (WarrantyInfo warranty in warranties)
            {
                // Only codes the localizer knows get a translated description. Other codes keep
                // the text from the service.
                warranty.ServiceLevelDescription = serviceDesLocalizer.ContainsServiceLevelCode(warranty.ServiceLevelCode) ? serviceDesLocalizer.ObtainTranslatedServiceDescription(warranty.ServiceLevelCode) : warranty.ServiceLevelDescription;
            }
        }
    }
}
