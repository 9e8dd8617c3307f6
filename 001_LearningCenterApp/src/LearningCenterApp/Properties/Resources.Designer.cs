using System.Globalization;
using System.Resources;

namespace LearningCenterApp.Properties
{
    /// <summary>
    /// The app's strings, from Resources.resx (and its translations, when present).
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get { return resourceManager ?? (resourceManager = new ResourceManager("LearningCenterApp.Properties.Resources", typeof(Resources).Assembly)); }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string AppLanchTimesEvent { get { return ResourceManager.GetString("AppLanchTimesEvent", Culture); } }
        internal static string AppNotInstalledLocate { get { return ResourceManager.GetString("AppNotInstalledLocate", Culture); } }
        internal static string AppNotInstalledNoThanks { get { return ResourceManager.GetString("AppNotInstalledNoThanks", Culture); } }
        internal static string Btn_DownLoadButtonContent { get { return ResourceManager.GetString("Btn_DownLoadButtonContent", Culture); } }
        internal static string Btn_Enable { get { return ResourceManager.GetString("Btn_Enable", Culture); } }
        internal static string Btn_GetOnline { get { return ResourceManager.GetString("Btn_GetOnline", Culture); } }
        internal static string Btn_Install { get { return ResourceManager.GetString("Btn_Install", Culture); } }
        internal static string Btn_LaunchButtonContent { get { return ResourceManager.GetString("Btn_LaunchButtonContent", Culture); } }
        internal static string Btn_Locate { get { return ResourceManager.GetString("Btn_Locate", Culture); } }
        internal static string Btn_ManualsButtonContent { get { return ResourceManager.GetString("Btn_ManualsButtonContent", Culture); } }
        internal static string Btn_NoThanks { get { return ResourceManager.GetString("Btn_NoThanks", Culture); } }
        internal static string Btn_NotNow { get { return ResourceManager.GetString("Btn_NotNow", Culture); } }
        internal static string CarouselUserName { get { return ResourceManager.GetString("CarouselUserName", Culture); } }
        internal static string CloseAppEvent { get { return ResourceManager.GetString("CloseAppEvent", Culture); } }
        internal static string Err_FailedGetValueFromService { get { return ResourceManager.GetString("Err_FailedGetValueFromService", Culture); } }
        internal static string Err_FileNotExists { get { return ResourceManager.GetString("Err_FileNotExists", Culture); } }
        internal static string ExpressServiceCodeEvent { get { return ResourceManager.GetString("ExpressServiceCodeEvent", Culture); } }
        internal static string GetOnlineEvent { get { return ResourceManager.GetString("GetOnlineEvent", Culture); } }
        internal static string Info_NotAvailable { get { return ResourceManager.GetString("Info_NotAvailable", Culture); } }
        internal static string Lbl_ActiveWarranty { get { return ResourceManager.GetString("Lbl_ActiveWarranty", Culture); } }
        internal static string Lbl_Avialable { get { return ResourceManager.GetString("Lbl_Avialable", Culture); } }
        internal static string Lbl_Days { get { return ResourceManager.GetString("Lbl_Days", Culture); } }
        internal static string Lbl_ExpiredWarranty { get { return ResourceManager.GetString("Lbl_ExpiredWarranty", Culture); } }
        internal static string Lbl_ExpressSeviceCodePromptContent { get { return ResourceManager.GetString("Lbl_ExpressSeviceCodePromptContent", Culture); } }
        internal static string Lbl_ExpressSeviceCodePromptTitle { get { return ResourceManager.GetString("Lbl_ExpressSeviceCodePromptTitle", Culture); } }
        internal static string Lbl_MainWindowTitle { get { return ResourceManager.GetString("Lbl_MainWindowTitle", Culture); } }
        internal static string Lbl_Manual { get { return ResourceManager.GetString("Lbl_Manual", Culture); } }
        internal static string Lbl_RegisterPromptContent { get { return ResourceManager.GetString("Lbl_RegisterPromptContent", Culture); } }
        internal static string Lbl_RegisterPromptTitle { get { return ResourceManager.GetString("Lbl_RegisterPromptTitle", Culture); } }
        internal static string Lbl_ServiceTagPromptContent { get { return ResourceManager.GetString("Lbl_ServiceTagPromptContent", Culture); } }
        internal static string Lbl_ServiceTagPromptTitle { get { return ResourceManager.GetString("Lbl_ServiceTagPromptTitle", Culture); } }
        internal static string Lbl_SupportAssist { get { return ResourceManager.GetString("Lbl_SupportAssist", Culture); } }
        internal static string Lbl_TorritixUpdateNoEnalbeContent { get { return ResourceManager.GetString("Lbl_TorritixUpdateNoEnalbeContent", Culture); } }
        internal static string Lbl_TorritixUpdateNoInstallContent { get { return ResourceManager.GetString("Lbl_TorritixUpdateNoInstallContent", Culture); } }
        internal static string Lbl_UserHasRegisteredOn { get { return ResourceManager.GetString("Lbl_UserHasRegisteredOn", Culture); } }
        internal static string Lbl_Warranty { get { return ResourceManager.GetString("Lbl_Warranty", Culture); } }
        internal static string Lbl_WarrantyAleadyExpires { get { return ResourceManager.GetString("Lbl_WarrantyAleadyExpires", Culture); } }
        internal static string Lbl_WarrantyLessThan30Days { get { return ResourceManager.GetString("Lbl_WarrantyLessThan30Days", Culture); } }
        internal static string Lbl_WarrantyNotAvailable { get { return ResourceManager.GetString("Lbl_WarrantyNotAvailable", Culture); } }
        internal static string Lbl_WarrantyStatus { get { return ResourceManager.GetString("Lbl_WarrantyStatus", Culture); } }
        internal static string Lbl_WarrantyStatusValidthrough { get { return ResourceManager.GetString("Lbl_WarrantyStatusValidthrough", Culture); } }
        internal static string Lob_XPS { get { return ResourceManager.GetString("Lob_XPS", Culture); } }
        internal static string MyTorritixNotInstallInfo { get { return ResourceManager.GetString("MyTorritixNotInstallInfo", Culture); } }
        internal static string MyTorritixNotInstallTipsTitle { get { return ResourceManager.GetString("MyTorritixNotInstallTipsTitle", Culture); } }
        internal static string NotNowEvent { get { return ResourceManager.GetString("NotNowEvent", Culture); } }
        internal static string OfflineMessage { get { return ResourceManager.GetString("OfflineMessage", Culture); } }
        internal static string OfflineTipsTitle { get { return ResourceManager.GetString("OfflineTipsTitle", Culture); } }
        internal static string Promo_DisplaySettingChange { get { return ResourceManager.GetString("Promo_DisplaySettingChange", Culture); } }
        internal static string Promo_DoYouWantQuit { get { return ResourceManager.GetString("Promo_DoYouWantQuit", Culture); } }
        internal static string Promo_SAinstalled { get { return ResourceManager.GetString("Promo_SAinstalled", Culture); } }
        internal static string Promo_SANotinstalled { get { return ResourceManager.GetString("Promo_SANotinstalled", Culture); } }
        internal static string Promo_SupportAssistApp { get { return ResourceManager.GetString("Promo_SupportAssistApp", Culture); } }
        internal static string RegisterEvent { get { return ResourceManager.GetString("RegisterEvent", Culture); } }
        internal static string RegisterLearnMoreEvent { get { return ResourceManager.GetString("RegisterLearnMoreEvent", Culture); } }
        internal static string SearchNoItemEvent { get { return ResourceManager.GetString("SearchNoItemEvent", Culture); } }
        internal static string ServiceTagEvent { get { return ResourceManager.GetString("ServiceTagEvent", Culture); } }
        internal static string SupportAssistDownloadEvent { get { return ResourceManager.GetString("SupportAssistDownloadEvent", Culture); } }
        internal static string Tbox_ManualsInstruction { get { return ResourceManager.GetString("Tbox_ManualsInstruction", Culture); } }
        internal static string Tbox_ManualsText { get { return ResourceManager.GetString("Tbox_ManualsText", Culture); } }
        internal static string Tbox_SAInstruction { get { return ResourceManager.GetString("Tbox_SAInstruction", Culture); } }
        internal static string Tbox_SASubText { get { return ResourceManager.GetString("Tbox_SASubText", Culture); } }
        internal static string Tbox_WarrantyNotRegiInstruction { get { return ResourceManager.GetString("Tbox_WarrantyNotRegiInstruction", Culture); } }
        internal static string Tbox_WarrantyRegiInstruction { get { return ResourceManager.GetString("Tbox_WarrantyRegiInstruction", Culture); } }
        internal static string ViewAllManualsEvent { get { return ResourceManager.GetString("ViewAllManualsEvent", Culture); } }
    }
}
