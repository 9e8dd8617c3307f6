/*
 * Checks the cache controller's round trip through a file in a fresh temporary folder: saved
 * values come back after the in-memory copy is changed, the service tag is not readable in the
 * file, and a missing or garbled file leaves a zero count and no device model.
 */
using System;
using System.IO;
using LearningCenterApp.Controller;
using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Models;
using Xunit;

namespace App.Tests
{
    public class CacheDataControllerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own GUID-named folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));
        readonly string file;

        public CacheDataControllerTests()
        {
            Directory.CreateDirectory(dir);
            file = Path.Combine(dir, "CacheData.dat");
        }

        /// <summary>
        /// Removes the folder and any cache file a test wrote there.
        /// </summary>
        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void CacheSurvivesARestartEncrypted()
        {
            CacheDataController controller = CacheDataController.GetInstance();
            controller.LoadCacheData(file);
            controller.CacheData.WarrantyPanelAutoOpenedTimes = 2;
            controller.CacheData.DeviceInfoModel = new DeviceInfoModel { ServiceTag = "SVCTAG7" };
            controller.SaveCacheData();

            // Zeroing first means the assertion of 2 can only pass if the load read it from the
            // file.
            controller.CacheData.WarrantyPanelAutoOpenedTimes = 0;
            controller.LoadCacheData(file);

            Assert.Equal(2, controller.CacheData.WarrantyPanelAutoOpenedTimes);
            Assert.Equal("SVCTAG7", controller.CacheData.DeviceInfoModel.ServiceTag);
            Assert.DoesNotContain("SVCTAG7", File.ReadAllText(file));
        }

        [Fact]
        public void MissingOrUnreadableCacheStartsEmpty()
        {
            CacheDataController controller = CacheDataController.GetInstance();
            controller.LoadCacheData(file);
            Assert.Null(controller.CacheData.DeviceInfoModel);

            // Text that is not a cache, so the next load must cope with an unreadable file.
            File.WriteAllText(file, "not a cache");
            controller.LoadCacheData(file);
            Assert.Equal(0, controller.CacheData.WarrantyPanelAutoOpenedTimes);
            Assert.Null(controller.CacheData.DeviceInfoModel);
        }
    }
}
