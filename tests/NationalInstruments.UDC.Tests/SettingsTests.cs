/*
 * Checks how Config reads and writes the settings file named by UDC_SETTINGS. Values written by
 * one Config are seen by a new one, and missing keys give defaults. Kill switches are read anew on
 * every access, and upload schedules move per section and suffix. Web-pipeline values take
 * precedence until purged, and writes to an unreachable file throw.
 */
using System;
using System.IO;
using NationalInstruments.UDC.Core.Configuration;
using Xunit;

namespace NationalInstruments.UDC.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ValueWrittenThroughConfigIsStoredForTheNextRunAndUnsetKeysGiveTheDefault()
        {
            using (var settings = new TestSettings())
            {
                // The object initializer alone writes UploadServer to the file. The instance is
                // discarded, and a new Config reads the value back.
                new Config(UdcApplicationType.Ceip) { UploadServer = "http://127.0.0.1:1/upload/" };
                new Config(UdcApplicationType.Ceip).WriteSetting("Slcp", "Key", "slcp value");

                var config = new Config(UdcApplicationType.Ceip);
                Assert.Equal("http://127.0.0.1:1/upload/", config.UploadServer);
                Assert.Contains("UploadServer=http://127.0.0.1:1/upload/", File.ReadAllText(settings.SettingsPath));
                Assert.Equal("slcp value", config.ReadSetting("Slcp", "Key"));
                // SfServer was never set, so it reads as null.
                Assert.Null(config.SfServer);
                Assert.Equal("fallback", config.ReadCommonSetting("Missing", "fallback"));
                // A key written only in the Slcp section is not seen in Ceip, so the default comes
                // back.
                Assert.Equal("fallback", config.ReadSetting("Ceip", "Key", "fallback"));
            }
        }

        [Fact]
        public void KillSwitchIsSetOnlyByTrueAndIsReadOnEveryAccess()
        {
            // yes is not accepted as true, so the switch reads false.
            using (new TestSettings("[common]\nWmiKillSwitch=yes\n"))
            {
                var config = new Config(UdcApplicationType.Ceip);
                // DirectXKillSwitch has no entry and reads false.
                Assert.False(config.WmiKillSwitch);
                Assert.False(config.DirectXKillSwitch);
                // The same instance sees the write at once, so the switch value is not cached.
                config.WriteCommonSetting("WmiKillSwitch", "True");
                Assert.True(config.WmiKillSwitch);
            }
        }

        [Fact]
        public void ScheduleMovesOnAfterSuccessAndAfterFailure()
        {
            using (new TestSettings("[Ceip]\nUploadInterval=100\n"))
            {
                var config = new Config(UdcApplicationType.Ceip);
                // With no stored time, the schedule reads as DateTime.MinValue.
                Assert.Equal(DateTime.MinValue, config.GetNextUploadTime("Ceip"));

                // Success adds the 100-second UploadInterval, and failure adds
                // Config.DefaultRetryInterval. An explicit 50 with a suffix is stored under the
                // suffixed time and leaves the plain Slcp time at MinValue.
                config.SetNextUploadTime("Ceip", true);
                AssertAbout(DateTime.Now.AddSeconds(100), config.GetNextUploadTime("Ceip"));
                config.SetNextUploadTime("Ceip", false);
                AssertAbout(DateTime.Now.AddSeconds(Config.DefaultRetryInterval), config.GetNextUploadTime("Ceip"));
                config.SetNextUploadTime("Slcp", true, 50, "Suffix");
                AssertAbout(DateTime.Now.AddSeconds(50), config.GetNextUploadTime("Slcp", "Suffix"));
                Assert.Equal(DateTime.MinValue, config.GetNextUploadTime("Slcp"));
            }
        }

        [Fact]
        public void ApplicationSectionGivesTestModeAndFoldersAndLongValuesAreRead()
        {
            // Slcp gets TestMode 4 and its own logging directory. The 1000-character value checks
            // that long entries are read in full.
            using (var settings = new TestSettings($"[Slcp]\nTestMode=4\nLoggingDirectory=/var/slcp\n[common]\nLong={new string('x', 1000)}\n"))
            {
                var ceip = new Config(UdcApplicationType.Ceip);
                var slcp = new Config(UdcApplicationType.Slcp);
                // Ceip has no TestMode entry, so it is NotUnderTest. Its folders are expected in a
                // Ceip folder beside the settings file, with Logs under it.
                Assert.Equal(TestMode.NotUnderTest, ceip.GetTestMode());
                Assert.Equal(TestMode.Both, slcp.GetTestMode());
                Assert.Equal(settings.LoggingDirectory, ceip.GetLoggingDirectory());
                Assert.Equal("/var/slcp", slcp.GetLoggingDirectory());
                Assert.Equal(Path.Combine(settings.Folder, "Ceip"), ceip.GetAppDirectory());
                Assert.Equal(new string('x', 1000), ceip.ReadCommonSetting("Long"));
            }
        }

        [Fact]
        public void WebPipelineSettingsAreReadFirstUntilPurged()
        {
            using (new TestSettings("[common]\nKey=common\n[Ceip]\nKey=ceip\n"))
            {
                var ceip = new Config(UdcApplicationType.Ceip);
                // Pipeline values are written through the Ceip Config, while a Slcp Config still
                // reads the file's common value.
                ceip.WriteWebPipelineConfigCommonSetting("Key", "pipeline common");
                ceip.WriteWebPipelineConfigSetting("Ceip", "Key", "pipeline ceip");

                Assert.Equal("pipeline common", ceip.ReadCommonSetting("Key"));
                Assert.Equal("pipeline ceip", ceip.ReadSetting("Ceip", "Key"));
                Assert.Equal("common", new Config(UdcApplicationType.Slcp).ReadCommonSetting("Key"));
                // Purging removes the pipeline values, and the file's own values are read again.
                ceip.PurgeWebPipelineSettings();
                Assert.Equal("common", ceip.ReadCommonSetting("Key"));
                Assert.Equal("ceip", ceip.ReadSetting("Ceip", "Key"));
            }
        }

        [Fact]
        public void StoreThatCannotBeWrittenThrowsNamingTheCall()
        {
            using (var settings = new TestSettings())
            {
                // The path lies in folders that do not exist. Reading gives null, but a write
                // throws an InvalidOperationException whose message names the call and
                // ConfigAccessFailure.
                Environment.SetEnvironmentVariable("UDC_SETTINGS", Path.Combine(settings.Folder, "missing", "deeper", "settings.ini"));
                var config = new Config(UdcApplicationType.Ceip);
                Assert.Null(config.UploadServer);
                var error = Assert.Throws<InvalidOperationException>(() => config.WriteCommonSetting("Key", "value"));
                Assert.Contains("WriteCommonSetting failed with ConfigAccessFailure", error.Message);
            }
        }

        private static void AssertAbout(DateTime expected, DateTime actual)
        {
            // Allows five seconds either side for the time between computing the expected value
            // and making the call.
            Assert.InRange(actual, expected.AddSeconds(-5), expected.AddSeconds(5));
        }
    }
}
