// Namespaces that the sources import but from which they use nothing.
namespace LearningCenterApp.BLL { }
namespace LearningCenterApp.Commons { }
namespace LearningCenterApp.InAppRegistration { }
namespace LearningCenterApp.Interfaces { }
namespace LearningCenterApp.InternalData { }
namespace LearningCenterApp.Secondary_classes { }
namespace LearningCenterApp.UIHelper { }
namespace LearningCenterApp.Utils.CsExWB { }
namespace LearningCenterApp.Utils.NetIntercepter { }
namespace LearningCenterApp.Utils.Plugins { }
namespace Torritix.Client.Contracts { }
namespace Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Helpers { }
namespace Torritix.Tribbles.Plugins.Warranty.Utility { }
