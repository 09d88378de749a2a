/*
 * Runs the Ceip coordinator end to end and through its parts. The first test starts the executable
 * under mono against an upload server process, then calls CeipConsoleRunner.Main in-process and
 * reads the uploaded and the waiting zip archives. Other tests build CeipCoordinatorStrategy with
 * their own licence updater or uploader, hold the global mutex from another thread, or plug in a
 * strategy that throws. They check exit codes, session log text, archives and the next upload time
 * stored in the settings file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using NationalInstruments.UDC.Ceip;
using NationalInstruments.UDC.Ceip.Internal;
using NationalInstruments.UDC.Core;
using NationalInstruments.UDC.Core.Configuration;
using NationalInstruments.UDC.Core.Configuration.VLA;
using NationalInstruments.UDC.Core.Helpers;
using NationalInstruments.UDC.Core.Licensing;
using NationalInstruments.UDC.Core.Logging;
using NationalInstruments.UDC.Core.Uploading;
using Xunit;

namespace NationalInstruments.UDC.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void ProgramRunUploadsTheSystemInfoAndTheNextRunReadsTheMovedSchedule()
        {
            using (var settings = new TestSettings())
            {
                // Minimal rows give the BIOS and SYSCFG_HARDWARE records known content.
                settings.UseData("WMI_DATA", "Win32_Bios\tVersion=1.2");
                settings.UseData("SYSCFG_DATA", "hardware\tdaq\tproduct\tProductName=USB-DAQ");
                var uploads = Path.Combine(settings.Folder, "uploads");
                using (var server = new UploadServerProcess(uploads))
                {
                    // The settings are written only after the server starts, because its URL,
                    // including the chosen port, must go into them. The ping target is expected to
                    // give INTERNAL_STATUS=Internal. The accessibility kill switch is expected to
                    // keep ACCESSIBILITY_INFO out of the upload.
                    File.WriteAllText(settings.SettingsPath, $"[common]\nUploadServer={server.Url}\nInternalStatusServerToPing=127.0.0.1\nAccessibilityInfoKillSwitch=true\n");

                    // The argument 32 is the bitness the test later expects to find as
                    // PROCESS_BITNESS=32 in the archive left waiting.
                    using (var firstRun = Process.Start(new ProcessStartInfo("mono", "NationalInstruments.UDC.Ceip.exe 32") { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory }))
                    {
                        firstRun.WaitForExit();
                        Assert.Equal(0, firstRun.ExitCode);
                    }

                    // After the upload, the stored Ceip schedule is more than six days ahead. The
                    // in-process run reads the same settings file and must still return 0.
                    Assert.True(new Config(UdcApplicationType.Ceip).GetNextUploadTime("Ceip") > DateTime.Now.AddDays(6));
                    Assert.Equal(0, CeipConsoleRunner.Main(new string[0]));
                }

                // Exactly one archive is expected among the server's uploads, and Single fails on
                // none or several.
                var uploaded = Directory.GetFiles(uploads, "*.zip", SearchOption.AllDirectories).Single();
                var systemInfo = ReadSingleEntry(uploaded);
                foreach (var record in new[] { "CLIENT_ID=SYSTEM_INFO", "SYSCFG_HARDWARE=[{\"ProductName\":\"USB-DAQ\"", "DIRECTX_INFO=", "BIOS=Version=1.2;", "INTERNAL_STATUS=Internal", "MONITOR_INFO=Count=1", "UDC_PATH_EXISTS=", "END_TIME=" })
                {
                    // Putting a newline before both sides anchors each record at the start of a
                    // line, so a key cannot match inside another record's value.
                    Assert.Contains("\n" + record, "\n" + systemInfo);
                }

                Assert.DoesNotContain("ACCESSIBILITY_INFO", systemInfo);
                // After the runs, exactly one archive is expected to remain in the logging
                // directory.
                var waiting = Directory.GetFiles(settings.LoggingDirectory, "*.zip").Single();
                Assert.Contains("PROCESS_BITNESS=32\n", ReadSingleEntry(waiting));
            }
        }

        [Fact]
        public void GeneralKillSwitchRunsNothing()
        {
            using (var settings = new TestSettings("[common]\nGeneralKillSwitch=true\n"))
            {
                Assert.Equal(0, CeipConsoleRunner.Main(new string[0]));
                Assert.False(Directory.Exists(Path.Combine(settings.Folder, "Ceip")));
                Assert.Equal("[common]\nGeneralKillSwitch=true\n", File.ReadAllText(settings.SettingsPath));
            }
        }

        [Fact]
        public void RunTimesOutWhileAnotherThreadHoldsTheMutex()
        {
            using (new TestSettings())
            using (var held = new ManualResetEvent(false))
            using (var release = new ManualResetEvent(false))
            {
                var holder = new Thread(() =>
                {
                    // The thread owns the named mutex from creation until release is set. The held
                    // event makes the test wait until ownership is taken.
                    using (var mutex = new Mutex(true, CeipCoordinatorStrategy.GlobalMutexName))
                    {
                        held.Set();
                        release.WaitOne();
                        mutex.ReleaseMutex();
                    }
                });
                holder.Start();
                held.WaitOne();

                // The coordinator runs on the test thread and must time out while the other thread
                // owns the mutex. The holder is released only afterwards, and Join waits until the
                // mutex has been let go.
                Assert.Equal(ExitCode.MutexTimeout, new ExecutionCoordinator(new CeipCoordinatorStrategy(), "64").Run());
                release.Set();
                holder.Join();
            }
        }

        [Fact]
        public void FailedLicenceRefreshAndFailedUploadAreLoggedWhileTheRunGoesOn()
        {
            // The URL points at a port nothing listens on, so the upload is expected to fail with
            // a WebException.
            using (var settings = new TestSettings($"[common]\nUploadServer=http://127.0.0.1:{UploadServerProcess.FreePort()}/upload/\n"))
            {
                var config = new Config(UdcApplicationType.Ceip);
                // Only the licence updater is replaced; the logger, config and file helper are the
                // real ones.
                var strategy = new CeipCoordinatorStrategy(new NativeLogger(UdcApplicationType.Ceip), config, new ThrowingVlaConfigUpdater(), new FileHelper());

                // Both failures are expected in the session log while the run carries on, and the
                // run ends with ExecutionFailure.
                Assert.Equal(ExitCode.ExecutionFailure, new ExecutionCoordinator(strategy, "64").Run());

                var session = File.ReadAllText(Directory.GetFiles(settings.LoggingDirectory, "CeipCoordinator_*.log").Single());
                Assert.Contains("EXCEPTION=CeipCoordinator: IVLAConfigUpdater.UpdateStatusBasedOnVLA: System.InvalidOperationException", session);
                Assert.Contains("EXCEPTION=CeipCoordinator: IDirectoryUploader.UploadAndDeleteArchivesInDirectory: System.Net.WebException", session);
                // The archive stays in the logging directory after the failed upload.
                Assert.Single(Directory.GetFiles(settings.LoggingDirectory, "*.zip"));
                // After the failure, the next upload time is expected between 23 and 25 hours from
                // now.
                Assert.InRange(config.GetNextUploadTime("Ceip"), DateTime.Now.AddHours(23), DateTime.Now.AddHours(25));
            }
        }

        [Fact]
        public void TestModesLogAndUploadWhenNoUploadIsDue()
        {
            // The stored next upload time is a day ahead, so no upload is due. TestMode=3 is
            // expected to log and upload anyway.
            using (var settings = new TestSettings($"[Ceip]\nNextUploadTime={DateTime.Now.AddDays(1):o}\nTestMode=3\n"))
            {
                var config = new Config(UdcApplicationType.Ceip);
                var uploader = new CountingUploader();
                // CountingUploader replaces the real upload, counting its calls and reporting 0.
                var strategy = new CeipCoordinatorStrategy(new NativeLogger(UdcApplicationType.Ceip), config, new VLAConfigUpdater(), new FileHelper(), directoryUploader: uploader);

                Assert.Equal(ExitCode.Success, strategy.Run(new RecordingLogger()));
                Assert.Single(Directory.GetFiles(settings.LoggingDirectory, "*.zip"));
                Assert.Equal(1, uploader.Calls);
                // After this run, the schedule is expected six to eight days ahead.
                Assert.InRange(config.GetNextUploadTime("Ceip"), DateTime.Now.AddDays(6), DateTime.Now.AddDays(8));

                // TestMode 4, which SettingsTests reads as TestMode.Both, must also upload even
                // though the schedule is not due.
                config.WriteSetting("Ceip", "TestMode", "4");
                Assert.Equal(ExitCode.Success, strategy.Run(new RecordingLogger()));
                Assert.Equal(2, uploader.Calls);
            }
        }

        [Fact]
        public void StrategyFailureEndsTheSessionWithExecutionFailure()
        {
            using (var settings = new TestSettings())
            {
                var strategy = new FailingStrategy();

                // The coordinator catches the strategy's exception and still writes a complete
                // session log.
                Assert.Equal(ExitCode.ExecutionFailure, new ExecutionCoordinator(strategy, "64").Run());

                // The only file expected in the logging directory is the session log.
                var session = File.ReadAllText(Directory.GetFiles(settings.LoggingDirectory).Single());
                Assert.StartsWith("CLIENT_ID=Failing\n", session);
                // The exception is logged between PROCESS_BITNESS and END_TIME. It carries the
                // coordinator prefix, the strategy name, the exception type and the message.
                Assert.Contains("PROCESS_BITNESS=64\nEXCEPTION=ExecutionCoordinator: Failing: System.InvalidOperationException: broken\nEND_TIME=", session);
                // An argument that is not a bitness gives the bitness of the running process.
                Assert.Equal(Environment.Is64BitProcess ? "64" : "32", ConsoleRunnerHelper.GetProcessBitness(new[] { "other" }));
            }
        }

        /// <summary>
        /// Opens the archive, requires exactly one entry and returns its text.
        /// </summary>
        private static string ReadSingleEntry(string archivePath)
        {
            using (var archive = ZipFile.OpenRead(archivePath))
            using (var reader = new StreamReader(archive.Entries.Single().Open()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Makes every licence refresh fail, so the run has to log the failure and go on.
        /// </summary>
        private sealed class ThrowingVlaConfigUpdater : IVLAConfigUpdater
        {
            public VLAStatus UpdateStatusBasedOnVLA(IConfig config, bool forceUpdate) => throw new InvalidOperationException("no licensing");
        }

        /// <summary>
        /// Records how often an upload was asked for, without touching the directory.
        /// </summary>
        private sealed class CountingUploader : IDirectoryUploader
        {
            public int Calls { get; private set; }

            public int UploadAndDeleteArchivesInDirectory(string directory, string destination, string udcId, long maxFileSize)
            {
                Calls++;
                return 0;
            }
        }

        /// <summary>
        /// A strategy whose Run always throws, with its own mutex name and the Ceip settings.
        /// </summary>
        private sealed class FailingStrategy : ICoordinatorStrategy
        {
            public UdcApplicationType ApplicationType => UdcApplicationType.Ceip;
            public string GlobalMutexName => "udc-test-failing";
            public string Name => "Failing";
            public bool ShouldLogSession => true;
            public IConfig Config { get; } = new Config(UdcApplicationType.Ceip);
            public ExitCode Run(ILogger udcLogger) => throw new InvalidOperationException("broken");
        }
    }
}
