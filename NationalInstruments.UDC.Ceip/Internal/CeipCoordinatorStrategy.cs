/*
 * Implements the CEIP strategy that an ExecutionCoordinator runs. Each Run refreshes configuration
 * from VLA state and zips the logging directory. When the stored schedule or the test mode says an
 * upload is due, it first writes a system-information session and afterwards uploads and deletes
 * the archives in the logging directory and in its legacy subfolder. The constructor supplies a
 * default for every collaborator not passed in, built from the shared config and system logger,
 * then wraps each computer-info logger in decorators driven by config kill switches. Upload
 * failures are logged and fed to the next-upload schedule, while only a VLA update failure changes
 * the returned exit code.
 */
using System;
using System.IO;
using NationalInstruments.UDC.Core;
using NationalInstruments.UDC.Core.ComputerInfo;
using NationalInstruments.UDC.Core.ComputerInfo.DirectX;
using NationalInstruments.UDC.Core.ComputerInfo.InternalStatus;
using NationalInstruments.UDC.Core.ComputerInfo.Monitor;
using NationalInstruments.UDC.Core.ComputerInfo.Registry;
using NationalInstruments.UDC.Core.ComputerInfo.SysCfg;
using NationalInstruments.UDC.Core.ComputerInfo.Wmi;
using NationalInstruments.UDC.Core.Configuration;
using NationalInstruments.UDC.Core.Configuration.VLA;
using NationalInstruments.UDC.Core.Helpers;
using NationalInstruments.UDC.Core.Logging;
using NationalInstruments.UDC.Core.Uploading;
using NationalInstruments.UDC.Core.Zipping;

namespace NationalInstruments.UDC.Ceip.Internal
{
  internal class CeipCoordinatorStrategy : ICoordinatorStrategy
  {
    private const UdcApplicationType ApplicationType = UdcApplicationType.Ceip;
    /// <summary>
    /// Client identifier passed to the uploader with each upload call.
    /// </summary>
    private const string ClientId = "ceip-2";

    /// <summary>
    /// Candidate SLCP folders handed to the path-presence logger; as a field initializer it is
    /// already set when the constructor body runs, which lets the constructor pass it on.
    /// </summary>
    private readonly string[] slcpPaths = { @"C:\Program Files\National Instruments\Shared\SLCP", @"C:\Program Files (x86)\National Instruments\Shared\SLCP", @"D:\Program Files\National Instruments\Shared\SLCP", @"D:\Program Files (x86)\National Instruments\Shared\SLCP" };

    private readonly ILogger systemLogger;
    private readonly IDirectoryUploader directoryUploader;
    private readonly IDirectoryZipper directoryZipper;
    private readonly IVLAConfigUpdater vlaConfigUpdater;
    private readonly IFileHelper fileHelper;
    private readonly IComputerInfoLogger wmiComputerInfoLogger;
    private readonly IComputerInfoLogger syscfgComputerInfoLogger;
    private readonly IComputerInfoLogger internalStatusComputerInfoLogger;
    private readonly IComputerInfoLogger directXComputerInfoLogger;
    private readonly IComputerInfoLogger monitorComputerInfoLogger;
    private readonly IComputerInfoLogger pathPresenceComputerInfoLogger;
    private readonly IComputerInfoLogger accessibilityComputerInfoLogger;

    /// <summary>
    /// Production constructor: builds the native logger and config for the CEIP application type
    /// and leaves every optional collaborator to the defaults chosen in the main constructor.
    /// </summary>
    public CeipCoordinatorStrategy() : this(new NativeLogger(ApplicationType), new Config(ApplicationType), new VLAConfigUpdater(), new FileHelper())
    {
    }

    /// <summary>
    /// Main constructor, open to tests. Some parameters share names with fields, so the body
    /// rebinds the parameters first and copies them into the fields only at the end.
    /// </summary>
    internal CeipCoordinatorStrategy(
      ILogger systemLogger,
      IConfig config,
      IVLAConfigUpdater vlaConfigUpdater,
      IFileHelper fileHelper,
      IDirectoryZipper directoryZipper = null,
      IDirectoryUploader directoryUploader = null,
      IInternalStatusUpdater internalStatusUpdater = null,
      IComputerInfoLogger wmi = null,
      IComputerInfoLogger syscfg = null,
      IComputerInfoLogger internalStatus = null,
      IComputerInfoLogger directX = null,
      IComputerInfoLogger monitor = null,
      IComputerInfoLogger pathPresence = null,
      IComputerInfoLogger accessibility = null)
    {
      // A null argument selects the default; a supplied instance is kept as it is.
      directoryZipper = directoryZipper ?? new DirectoryZipper(config);
      directoryUploader = directoryUploader ?? new DirectoryUploader(config);

      internalStatusUpdater = internalStatusUpdater ?? new InternalStatusUpdater(config, systemLogger);

      wmi = wmi ?? new WmiComputerInfoLogger(systemLogger);
      syscfg = syscfg ?? new SysCfgComputerInfoLogger(systemLogger);
      internalStatus = internalStatus ?? new InternalStatusComputerInfoLogger(systemLogger, config);
      directX = directX ?? new DirectXComputerInfoLogger(systemLogger);
      monitor = monitor ?? new MonitorComputerInfoLogger(systemLogger);
      pathPresence = pathPresence ?? new PathPresenceComputerInfoLogger(systemLogger, this.slcpPaths);
      accessibility = accessibility ?? new AccessibilityInfoLogger(systemLogger);

      // Each kill-switch lambda reads its config property when invoked, not when the decorator is
      // built, so it yields the value at call time.
      wmi = new ComputerInfoLoggerKillSwitchDecorator(wmi, () => config.WmiKillSwitch);
      syscfg = new ComputerInfoLoggerKillSwitchDecorator(syscfg, () => config.SysCfgKillSwitch);
      // The prepare-action decorator goes on first, so the kill-switch decorator applied next is
      // the outermost wrapper around the internal-status logger and its UpdateInternalStatus
      // action.
      internalStatus = new ComputerInfoLoggerPrepareActionDecorator(internalStatus, internalStatusUpdater.UpdateInternalStatus);
      internalStatus = new ComputerInfoLoggerKillSwitchDecorator(internalStatus, () => config.InternalStatusKillSwitch);
      directX = new ComputerInfoLoggerKillSwitchDecorator(directX, () => config.DirectXKillSwitch);
      monitor = new ComputerInfoLoggerKillSwitchDecorator(monitor, () => config.MonitorInfoKillSwitch);
      pathPresence = new ComputerInfoLoggerKillSwitchDecorator(pathPresence, () => config.PathPresenceKillSwitch);
      accessibility = new ComputerInfoLoggerKillSwitchDecorator(accessibility, () => config.AccessibilityInfoKillSwitch);

      this.systemLogger = systemLogger;
      Config = config;
      this.vlaConfigUpdater = vlaConfigUpdater;
      this.fileHelper = fileHelper;
      this.directoryZipper = directoryZipper;
      this.directoryUploader = directoryUploader;
      this.wmiComputerInfoLogger = wmi;
      this.syscfgComputerInfoLogger = syscfg;
      this.internalStatusComputerInfoLogger = internalStatus;
      this.directXComputerInfoLogger = directX;
      this.monitorComputerInfoLogger = monitor;
      this.pathPresenceComputerInfoLogger = pathPresence;
      this.accessibilityComputerInfoLogger = accessibility;
    }

    /// <summary>
    /// Exposed both statically and through the explicit ICoordinatorStrategy member below.
    /// </summary>
    public static string GlobalMutexName => "6B074A40-DF4D-456F-B766-873BE85D2414";

    /// <summary>
    /// Name of the subfolder under the logging directory that UploadLegacyLogs zips and uploads on
    /// its own.
    /// </summary>
    public static string LegacyLoggingDirectory => "CompletedFiles";

    public static string SystemLoggerName => "SYSTEM_INFO";

    UdcApplicationType ICoordinatorStrategy.ApplicationType => ApplicationType;

    string ICoordinatorStrategy.GlobalMutexName => GlobalMutexName;

    public string Name => "CeipCoordinator";

    public bool ShouldLogSession => true;

    public IConfig Config { get; }

    public ExitCode Run(ILogger udcLogger)
    {
      // The VLA result becomes the return value but does not stop the run; zipping and any upload
      // still follow a VLA failure.
      var exitCode = UpdateVlaConfig(udcLogger);

      var baseDirectory = Config.GetLoggingDirectory();
      var testMode = Config.GetTestMode();

      // Schedule check: uploads are due once the current local time is past the stored next upload
      // time.
      // The Upload and Both test modes log and upload even when the schedule is not yet due.
      bool shouldUploadFiles = DateTime.Now > Config.GetNextUploadTime("Ceip", "") || testMode == TestMode.Upload || testMode == TestMode.Both;

      // System info is logged when an upload is due, so fresh details go into this run's archives.
      if (shouldUploadFiles)
      {
        LogPerUploadLogs();
      }

      // Zipping happens on every run, whether or not an upload is due.
      this.directoryZipper.Zip(baseDirectory);

      if (shouldUploadFiles)
      {
        // The main directory is uploaded before the legacy subfolder, and a failure in either is
        // caught and logged without stopping the other.
        UploadLogs(udcLogger, baseDirectory);

        UploadLegacyLogs(udcLogger, baseDirectory);
      }

      return exitCode;
    }

    /// <summary>
    /// Returns ExecutionFailure only when reading the switch or the VLA update throws; a set
    /// VlaKillSwitch skips the update and still yields Success.
    /// </summary>
    private ExitCode UpdateVlaConfig(ILogger udcLogger)
    {
      try
      {
        if (!Config.VlaKillSwitch)
        {
          this.vlaConfigUpdater.UpdateStatusBasedOnVLA(Config, true);
        }
      }
      catch (Exception ex)
      {
        udcLogger.LogException($"{Name}: IVLAConfigUpdater.UpdateStatusBasedOnVLA", ex);
        return ExitCode.ExecutionFailure;
      }

      return ExitCode.Success;
    }

    /// <summary>
    /// True when the master system-info switch is set or all seven per-source switches are set;
    /// with only WmiKillSwitch set it returns false and the session is still written, leaving WMI
    /// to its own decorator.
    /// </summary>
    private bool SystemInfoLogKillSwitchEnabled()
    {
      return Config.SystemInfoKillSwitch ||
             (Config.SysCfgKillSwitch &&
             Config.DirectXKillSwitch &&
             Config.WmiKillSwitch &&
             Config.InternalStatusKillSwitch &&
             Config.MonitorInfoKillSwitch &&
             Config.PathPresenceKillSwitch &&
             Config.AccessibilityInfoKillSwitch);
    }

    /// <summary>
    /// Writes one session in a fixed order: Start, header, the seven source loggers, footer, then
    /// Dispose. When the switch check is true, nothing is written, not even the header.
    /// </summary>
    private void LogPerUploadLogs()
    {
      if (!SystemInfoLogKillSwitchEnabled())
      {
        systemLogger.Start(string.Empty);
        systemLogger.LogSessionHeader(SystemLoggerName, string.Empty);

        syscfgComputerInfoLogger.LogComputerInfo();
        directXComputerInfoLogger.LogComputerInfo();
        wmiComputerInfoLogger.LogComputerInfo();
        internalStatusComputerInfoLogger.LogComputerInfo();
        monitorComputerInfoLogger.LogComputerInfo();
        pathPresenceComputerInfoLogger.LogComputerInfo();
        accessibilityComputerInfoLogger.LogComputerInfo();

        systemLogger.LogSessionFooter();
        systemLogger.Dispose();
      }
    }

    /// <summary>
    /// Catching every upload failure lets the finally block report the outcome to SetNextUploadTime
    /// on both the success and the failure path.
    /// </summary>
    private void UploadLogs(ILogger udcLogger, string loggingDirectory)
    {
      bool success = false;

      try
      {
        UploadDirectory(udcLogger, loggingDirectory);
        success = true;
      }
      catch (Exception ex)
      {
        success = false;
        udcLogger.LogException($"{Name}: IDirectoryUploader.UploadAndDeleteArchivesInDirectory", ex);
      }
      finally
      {
        Config.SetNextUploadTime("Ceip", success);
      }
    }

    /// <summary>
    /// Does nothing when the legacy folder is absent; for base directory D it looks at
    /// Path.Combine(D, "CompletedFiles"). Errors are only logged and affect neither the exit code
    /// nor the upload schedule.
    /// </summary>
    private void UploadLegacyLogs(ILogger udcLogger, string baseDirectory)
    {
      try
      {
        var directory = Path.Combine(baseDirectory, LegacyLoggingDirectory);
        if (this.fileHelper.DirectoryExists(directory))
        {
          this.directoryZipper.Zip(directory);
          UploadDirectory(udcLogger, directory);
        }
      }
      catch (Exception ex)
      {
        udcLogger.LogException($"{Name}: UploadLegacyLogs", ex);
      }
    }

    /// <summary>
    /// Shared by both upload paths; exceptions from the uploader reach the caller, which decides
    /// how to log them.
    /// </summary>
    private void UploadDirectory(ILogger udcLogger, string directory)
    {
      // Accounting for the zipping overhead on files which are only slightly larger than MaxZipSize.
      var maxZipSize = Config.GetMaxZipSize() + 102400;

      // For a configured maximum of 500000 bytes the limit passed is 602400; the uploader returns
      // how many archives it skipped.
      var numFilesSkipped = this.directoryUploader.UploadAndDeleteArchivesInDirectory(directory, Config.UploadServer, ClientId, maxZipSize);
      if (numFilesSkipped != 0)
      {
        // A nonzero count only produces a warning and is not treated as an upload failure.
        udcLogger.LogWarning($"{numFilesSkipped} files exceeded {maxZipSize} bytes and were not uploaded.");
      }
    }
  }
}
