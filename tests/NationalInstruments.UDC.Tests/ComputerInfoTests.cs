/*
 * Exercises the computer-info loggers against prepared inputs. Each test builds a TestSettings
 * folder and writes tab-separated rows into the data files named by its environment variables. It
 * then runs LogComputerInfo on a RecordingLogger and checks the key/value records that were
 * captured. The registry test instead writes real keys under the current user and local machine,
 * and deletes them in a finally block. The last test wraps a CallLogger in the prepare-action and
 * kill-switch decorators, and reads the order of the recorded calls to see which layer runs first.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using NationalInstruments.UDC.Core.ComputerInfo;
using NationalInstruments.UDC.Core.ComputerInfo.DirectX;
using NationalInstruments.UDC.Core.ComputerInfo.InternalStatus;
using NationalInstruments.UDC.Core.ComputerInfo.Monitor;
using NationalInstruments.UDC.Core.ComputerInfo.Registry;
using NationalInstruments.UDC.Core.ComputerInfo.SysCfg;
using NationalInstruments.UDC.Core.ComputerInfo.Wmi;
using NationalInstruments.UDC.Core.Configuration;
using Xunit;

namespace NationalInstruments.UDC.Tests
{
    public class ComputerInfoTests
    {
        [Fact]
        public void WmiLoggerLogsTheRowsOfTheWmiData()
        {
            using (var settings = new TestSettings())
            {
                // Each row is a WMI class name followed by tab-separated Name=Value properties.
                // The two network adapters and the two physical disks give the cases that span
                // several rows of the same class.
                settings.UseData("WMI_DATA",
                    "Win32_Bios\tVersion=1.2\tSMBiosBiosVersion=F4\tName=Bios\tSerialNumber=S1\tManufacturer=Maker",
                    "Win32_NetworkAdapter\tMACAddress=00:11\tNetEnabled=True",
                    "Win32_NetworkAdapter\tMACAddress=00:22\tNetEnabled=False",
                    "Win32_OperatingSystem\tCaption=Windows\tVersion=10.0\tOSLanguage=1033\tLocale=0409",
                    "Win32_ComputerSystem\tTotalPhysicalMemory=1024\tNumberOfProcessors=1\tNumberOfLogicalProcessors=8",
                    "MSFT_PhysicalDisk\tMediaType=4",
                    "MSFT_PhysicalDisk\tMediaType=3");
                var logger = new RecordingLogger();

                new WmiComputerInfoLogger(logger).LogComputerInfo();

                // Only the text up to Hash= is pinned and the hash itself is not compared. Note
                // that the Name property comes out as BiosName.
                Assert.StartsWith("Version=1.2;SMBiosBiosVersion=F4;BiosName=Bios;Hash=", logger.Value("BIOS"));
                // Only the length of the MAC hash is fixed, so the assertion holds whichever
                // adapters feed it.
                Assert.Equal(40, logger.Value("MAC_ADDRESS_HASH").Length);
                Assert.Equal("OS_Name=Windows;OS_VER=10.0;OS_LANGUAGE=1033;OS_LOCALE=0409;", logger.Value("OS_INFO"));
                Assert.Equal("{\"PhysicalProcessors\":\"1\",\"LogicalProcessors\":\"8\"}", logger.Value("PROCESSOR_INFO"));
                // MixedDrives is expected because the two disk rows carry different MediaType
                // values.
                Assert.Equal("MixedDrives", logger.Value("DISK_TYPES"));
                // No row describes a root disk, yet exactly one record with an empty value is
                // expected. Value throws if the key is missing or was logged twice.
                Assert.Equal("", logger.Value("ROOT_DISK_HASH"));
                // Values yields an empty sequence when no failure was recorded.
                Assert.Empty(logger.Values("EXCEPTION"));
            }
        }

        [Fact]
        public void WmiLoggerWithoutWmiLogsEachFailureAndTriesTheLinuxOsInfo()
        {
            // The TestSettings constructor clears WMI_DATA, so the logger runs with no data at
            // all.
            using (new TestSettings())
            {
                var logger = new RecordingLogger();

                new WmiComputerInfoLogger(logger).LogComputerInfo();

                // Every failed step is expected as its own EXCEPTION record, eleven in all. One of
                // them must come from the Linux OS-info attempt.
                Assert.Equal(11, logger.Values("EXCEPTION").Count());
                Assert.Contains(logger.Values("EXCEPTION"), value => value.StartsWith("WmiComputerInfoLogger: LogOSInfoLinux"));
            }
        }

        [Fact]
        public void AccessibilityDirectXAndMonitorLoggersReadTheMachine()
        {
            // Real registry keys are created and closed before the loggers run. The finally block
            // deletes the whole PerMonitorSettings tree and the DirectX key even when an assertion
            // fails.
            const string DirectXPath = @"SOFTWARE\Microsoft\DirectX";
            using (var perMonitor = Registry.CurrentUser.CreateSubKey(@"Control Panel\Desktop\PerMonitorSettings\Monitor1"))
            using (var directX = Registry.LocalMachine.CreateSubKey(DirectXPath))
            {
                perMonitor.SetValue("DpiValue", 2);
                directX.SetValue("Version", "4.09.00.0904");
            }

            try
            {
                var logger = new RecordingLogger();
                new AccessibilityInfoLogger(logger).LogComputerInfo();
                new DirectXComputerInfoLogger(logger).LogComputerInfo();
                new MonitorComputerInfoLogger(logger).LogComputerInfo();

                // The DpiValue written as the number 2 is expected as a string inside the
                // PerMonitorScaling array.
                Assert.Contains("\"PerMonitorScaling\":[\"2\"]", logger.Value("ACCESSIBILITY_INFO"));
                Assert.Equal("{\"Version\":\"4.09.00.0904\"}", logger.Value("DIRECTX_INFO"));
                // Only the shape is fixed: one monitor, and a resolution whose numbers depend on
                // the machine's display.
                Assert.Matches(@"^Count=1;Resolutions=\d+x\d+;$", logger.Value("MONITOR_INFO"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Control Panel\Desktop\PerMonitorSettings");
                Registry.LocalMachine.DeleteSubKeyTree(DirectXPath);
            }
        }

        [Fact]
        public void PathPresenceLoggerCountsFilesAndFoldersAsPresent()
        {
            using (var settings = new TestSettings())
            {
                var logger = new RecordingLogger();

                // Three paths are passed: the settings file, the test folder itself, and a name
                // under the folder that is never created.
                new PathPresenceComputerInfoLogger(logger, settings.SettingsPath, settings.Folder, Path.Combine(settings.Folder, "missing")).LogComputerInfo();

                // The assertion relies on one record per path, in the order the paths were passed:
                // file, folder, missing.
                Assert.Equal(new[] { true, true, false }, logger.Values("UDC_PATH_EXISTS").Select(value => value.EndsWith("\"PathExists\":true}")));
            }
        }

        [Fact]
        public void SysCfgLoggerLogsEveryFieldWithDefaultsAndSkipsTheNetworkExpert()
        {
            using (var settings = new TestSettings())
            {
                // From four hardware rows only two entries are expected, and the network row never
                // appears. Where a property is absent, the expected entries show defaults: empty
                // text, "0" for ids and "False" for IsSimulated. ConnectsToBusType is expected
                // under the name BusType.
                settings.UseData("SYSCFG_DATA",
                    "hardware\tdaq\tproduct\tProductName=USB-DAQ\tProductId=1234\tSerialNumber=1A\tVendorName=Example\tVendorId=5678\tConnectsToBusType=USB\tIsSimulated=True",
                    "hardware\tserial\tresource\tProductName=COM1",
                    "hardware\tserial\tresource\tProductId=0",
                    "hardware\tnetwork\tproduct\tProductName=Remote",
                    "software\tTitle=Driver\tId=drv\tVersion=1.0");
                var logger = new RecordingLogger();

                new SysCfgComputerInfoLogger(logger).LogComputerInfo();

                Assert.Equal("[{\"ProductName\":\"USB-DAQ\",\"ProductId\":\"1234\",\"SerialNumber\":\"1A\",\"VendorName\":\"Example\",\"VendorId\":\"5678\",\"BusType\":\"USB\",\"IsSimulated\":\"True\"},"
                           + "{\"ProductName\":\"COM1\",\"ProductId\":\"0\",\"SerialNumber\":\"\",\"VendorName\":\"\",\"VendorId\":\"0\",\"BusType\":\"\",\"IsSimulated\":\"False\"}]",
                             logger.Value("SYSCFG_HARDWARE"));
                Assert.Equal("[{\"Title\":\"Driver\",\"Id\":\"drv\",\"Version\":\"1.0\"}]", logger.Value("SYSCFG_SOFTWARE"));
            }
        }

        [Fact]
        public void SysCfgLoggerKeepsTheHardwareWhenTheSoftwareFails()
        {
            using (var settings = new TestSettings())
            {
                // The software row has no Version. The test expects this to be logged as a single
                // EXCEPTION from LogSoftwareInfo, while SYSCFG_HARDWARE is still written.
                settings.UseData("SYSCFG_DATA", "hardware\tdaq\tproduct\tProductName=USB-DAQ", "software\tTitle=Driver\tId=drv");
                var logger = new RecordingLogger();

                new SysCfgComputerInfoLogger(logger).LogComputerInfo();

                Assert.Contains("USB-DAQ", logger.Value("SYSCFG_HARDWARE"));
                Assert.StartsWith("SysCfgComputerInfoLogger: LogSoftwareInfo", logger.Value("EXCEPTION"));
            }
        }

        [Fact]
        public void InternalStatusIsInternalWhenTheServerAnswersAndKeptWhenNoneIsSet()
        {
            // The ping target is loopback, so the updater gets an answer.
            using (new TestSettings("[common]\nInternalStatusServerToPing=127.0.0.1\n"))
            {
                var config = new Config(UdcApplicationType.Ceip);
                var logger = new RecordingLogger();
                var statusLogger = new InternalStatusComputerInfoLogger(logger, config);

                // The first log runs before any status is stored and gives Unknown. The updater
                // then pings and stores Internal. Finally, with no ping server set, the updater
                // leaves the hand-written External in place.
                statusLogger.LogComputerInfo();
                new InternalStatusUpdater(config, logger).UpdateInternalStatus();
                statusLogger.LogComputerInfo();
                config.WriteCommonSetting("InternalStatus", "External");
                config.InternalStatusServerToPing = null;
                new InternalStatusUpdater(config, logger).UpdateInternalStatus();
                statusLogger.LogComputerInfo();

                Assert.Equal(new[] { "Unknown", "Internal", "External" }, logger.Values("INTERNAL_STATUS"));
            }
        }

        [Fact]
        public void SetKillSwitchSilencesTheLoggerAndItsPrepareStep()
        {
            var calls = "";
            var killSwitch = true;
            // The prepare decorator wraps the CallLogger, and the kill-switch decorator wraps
            // that. A set switch therefore blocks both the prepare action and the log.
            IComputerInfoLogger logger = new ComputerInfoLoggerPrepareActionDecorator(new CallLogger(() => calls += "log;"), () => calls += "prepare;");
            // The switch is read through a lambda on each call, so changing the local killSwitch
            // takes effect without rebuilding the chain.
            logger = new ComputerInfoLoggerKillSwitchDecorator(logger, () => killSwitch);

            logger.LogComputerInfo();
            Assert.Equal("", calls);
            killSwitch = false;
            logger.LogComputerInfo();
            // The prepare action runs before the inner logger.
            Assert.Equal("prepare;log;", calls);
        }

        /// <summary>
        /// Turns each LogComputerInfo call into the given action, so the test can see when the
        /// innermost logger runs.
        /// </summary>
        private sealed class CallLogger : IComputerInfoLogger
        {
            private readonly Action call;

            public CallLogger(Action call) => this.call = call;

            public void LogComputerInfo() => call();
        }
    }
}
