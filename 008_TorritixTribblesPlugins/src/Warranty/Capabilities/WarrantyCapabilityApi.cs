namespace Torritix.Tribbles.Plugins.Warranty.Capabilities
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    using Torritix.Tribbles.Common.Logging;
    using Torritix.Tribbles.Plugins.Warranty.Configuration;
    using Torritix.Tribbles.Plugins.Warranty.Contracts;
    using Torritix.Tribbles.Plugins.Warranty.Repositories;

    /// <summary>
    /// capability implementation for warranty Plugin
    /// </summary>
    public class WarrantyCapabilityApi : IWarrantyCapabilityApi
    {
        /// <summary>
        /// warranty info repository
        /// </summary>
        private IWarrantyInfoRepository repository;

        /// <summary>
        /// Logger property
        /// </summary>
        private static ILog Logger
        {
            get
            {
                return Plugin.Instance == null ? null : Plugin.Instance.Log;
            }
        }

        /// <summary>
        /// registration info provider for plugin
        /// </summary>
        private RegistrationInfoRepoProvider registrationInfoProvider = new RegistrationInfoRepoProvider();

        /// <summary>
        /// Initializes a new instance of the <see cref="WarrantyCapabilityApi"/> class.
        /// </summary>
        public WarrantyCapabilityApi()
        {
            this.repository = new WarrantyInformationRepository();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WarrantyCapabilityApi"/> class.
        /// </summary>
        /// <param name="repository">
        /// The repository.
        /// </param>
        public WarrantyCapabilityApi(IWarrantyInfoRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Gets or sets ClientLanguage.
        /// </summary>
        public string ClientLanguage
        {
            get
            {
                return PluginContext.Language;
            }

            set
            {
                PluginContext.Language = value;
            }
        }

        /// <summary>
        /// Check Registration exe writes registration info to local folder.
        /// <example><C:\Users\userName\AppData\Local\Aviata\PowerRegister\Torritix\DEL1.aus></example>
        /// </summary>
        /// <param name="serviceTag">
        /// The service Tag.
        /// </param>
        /// <param name="userName">
        /// The user Name.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        public async Task<bool> IsUserRegistered(string serviceTag, string userName)
        {
            string public_users_folder = Environment.GetFolderPath(Environment.SpecialFolder.Windows).Replace("WINDOWS", "Users" + Path.DirectorySeparatorChar + userName).Replace("Windows", "Users" + Path.DirectorySeparatorChar + userName);
            string registerInfoFilePath = Path.Combine(public_users_folder, "AppData" + Path.DirectorySeparatorChar + "Local" + Path.DirectorySeparatorChar + "Aviata" + Path.DirectorySeparatorChar + "PowerRegister" + Path.DirectorySeparatorChar + "Torritix" + Path.DirectorySeparatorChar + "DEL1.aus");
            if (File.Exists(registerInfoFilePath))
            {
                using (var fileStream = new StreamReader(File.OpenRead(registerInfoFilePath)))
                {
                    var fileContent = await fileStream.ReadToEndAsync();
                    if (!string.IsNullOrWhiteSpace(fileContent))
                    {
                        return fileContent.Contains("<resource key=\"regstatus\">complete</resource>");
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Method check product reg legacy app is installed.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool IsKickStartApplicationInstalled()
        {
            var productRegAppPath = @"Torritix Product Registration\prodreg.exe";

            var registrationApp_X86_Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), productRegAppPath);

            if (File.Exists(registrationApp_X86_Path))
            {
                return true;
            }

            var registrationApp_Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), productRegAppPath);

            return File.Exists(registrationApp_Path);
        }

        /// <summary>
        /// get warranties via service
        /// </summary>
        /// <param name="serviceTag">
        /// tag of machine
        /// </param>
        /// <returns>
        /// the latest warranty per service level code
        /// </returns>
        public async Task<IEnumerable<WarrantyInfo>> GetWarranties(string serviceTag)
        {
            var warrantyBlocks = await this.repository.GetWarranties(serviceTag);

            if (warrantyBlocks == null || warrantyBlocks.Count() == 0)
            {
                return null;
            }

            IEnumerable<WarrantyInfo> validBlocks = warrantyBlocks.Where(p => !string.IsNullOrWhiteSpace(p.ServiceLevelCode) && !"D".Equals(p.ServiceLevelCode, StringComparison.OrdinalIgnoreCase));
            var warrantyServices = new Dictionary<string, WarrantyInfo>();
            foreach (WarrantyInfo item in validBlocks)
            {
                string key = item.ServiceLevelCode;

                if (warrantyServices.ContainsKey(key))
                {
                    if (warrantyServices[key].EndDate < item.EndDate)
                    {
                        warrantyServices[key] = item;
                    }
                }
                else
                {
                    warrantyServices.Add(key, item);
                }
            }

            if (Logger != null)
            {
                Logger.Info("The number of warranties from service:" + warrantyServices.Count());
            }

            return warrantyServices.Select(p => p.Value);
        }

        /// <summary>
        /// get registration info
        /// </summary> 
        /// <param name="serviceTag">
        /// tag of machine
        /// </param>
        /// <param name="userName">
        /// user name
        /// </param>
        /// <returns>
        /// Details and customer info.
        /// </returns>
        public Task<RegistrationInfo> GetRegistrationInfo(string serviceTag, string userName)
        {
            return this.registrationInfoProvider.GetRegistrationInfo(serviceTag, userName);
        }
    }
}
