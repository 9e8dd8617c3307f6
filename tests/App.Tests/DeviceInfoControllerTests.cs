using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Controllers;
using Xunit;

namespace App.Tests
{
    public class DeviceInfoControllerTests
    {
        // No agent runs during these tests, so the SystemInfo plugin answers nothing.
        [Fact]
        public void NoSystemInformationIsReportedAsAFailure()
        {
            Assert.False(DeviceInfoController.GetInstance().RetrieveDeviceInfoFromService());
            Assert.Null(DeviceInfoController.GetInstance().DeviceInfoModel);
        }
    }
}
