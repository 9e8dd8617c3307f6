/*
 * Round-trips registry values through ConfigurationMgr in two ways: an instance bound to a key,
 * and its static full-path helpers. It also checks that a value that is absent reads as null.
 */
using System;
using Torritix.Tribbles.Common;
using Torritix.Tribbles.Common.Logging;
using Xunit;

namespace Common.Tests
{
    // HKLM lives in the store MONO_REGISTRY_PATH names; every test uses a key of its own.
    public class ConfigurationMgrTests
    {
        private readonly string keyPath = "SOFTWARE\\Torritix\\CommonTests\\" + Guid.NewGuid().ToString("N");

        [Fact]
        public void ReadsBackWhatItWrote()
        {
            ConfigurationMgr cfgMgr = new ConfigurationMgr(keyPath, keyPath, new EmptyLogger());
            cfgMgr.SetValue("LastHeartbeat", "2024-01-02 03:04:05");
            Assert.True(cfgMgr.IsKeyExisted("LastHeartbeat"));
            Assert.Equal("2024-01-02 03:04:05", cfgMgr.GetValue("LastHeartbeat"));

            // The static setter takes the key path and the value name apart. The getter takes a
            // single path whose last segment is the value name.
            Assert.True(ConfigurationMgr.SetValueByFullPath(keyPath, "LastCheckTime", "42"));
            Assert.Equal("42", ConfigurationMgr.GetValueByFullPath(keyPath + "\\LastCheckTime"));
        }

        [Fact]
        public void MissingValueReadsAsNull()
        {
            ConfigurationMgr cfgMgr = new ConfigurationMgr(keyPath, keyPath, new EmptyLogger());
            Assert.False(cfgMgr.IsKeyExisted("LastHeartbeat"));
            Assert.Null(cfgMgr.GetValue("LastHeartbeat"));
            Assert.Null(ConfigurationMgr.GetValueByFullPath(keyPath + "\\LastCheckTime"));

            // Writing another value makes sure the key exists. The later null then shows that a
            // missing value reads as null even under an existing key.
            cfgMgr.SetValue("Other", "1");
            Assert.Null(cfgMgr.GetValue("LastHeartbeat"));
        }
    }
}
