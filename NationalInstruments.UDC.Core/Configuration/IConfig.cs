using System;
using NationalInstruments.UDC.Core.Helpers;
using NationalInstruments.UDC.Core.Licensing;

namespace NationalInstruments.UDC.Core.Configuration
{ 
    /// <summary>
    /// Settings, kill switches and paths shared by all collection programs.
    /// </summary>
    public interface IConfig
    {
        string UploadServer { get; set; }
        string SfServer { get; set; }
        string InternalStatusServerToPing { get; set; }
        /// <summary>
        /// Each kill switch is read-only here, so it cannot be set through this interface.
        /// </summary>
        bool GeneralKillSwitch { get; }
        bool WebPipelineKillSwitch { get; }
        bool SystemInfoKillSwitch { get; }
        bool SFKillSwitch { get; }
        bool InternalStatusKillSwitch { get; }
        bool SysCfgKillSwitch { get; }
        bool VlaKillSwitch { get; }
        bool WmiKillSwitch { get; }
        bool DirectXKillSwitch { get; }
        bool MonitorInfoKillSwitch { get; }
        bool PathPresenceKillSwitch { get; }
        bool UserInfoKillSwitch { get; }
        bool AccessibilityInfoKillSwitch { get; }
        /// <summary>
        /// The keySuffix lets one log type keep several separate schedules, with an empty suffix as
        /// the default key.
        /// </summary>
        DateTime GetNextUploadTime(string logType, string keySuffix = "");
        Uri GetWebPipelineConfigUrl();
        /// <summary>
        /// The success flag and the optional defaultIncrement decide how far the next upload time
        /// moves ahead.
        /// </summary>
        void SetNextUploadTime(string logType, bool success, long? defaultIncrement = null, string keySuffix = "");
        /// <summary>
        /// The defaultValue is returned when the key has no stored value, and it is null when none
        /// is given.
        /// </summary>
        string ReadCommonSetting(string key, string defaultValue = null);
        string ReadSetting(string configType, string key, string defaultValue = null);
        void WriteCommonSetting(string key, string value);
        void WriteSetting(string configType, string key, string value);
        string GetMachineId();
        string GetAppDirectory();
        bool IsCeipEnabled();
        void EnableCeip(bool enable);

        /// <summary>
        /// Upper bound in bytes for an archive, matching the maxFileSize passed to the uploader.
        /// </summary>
        long GetMaxZipSize();
        long GetMaxFeedbackSize();
        string GetLoggingDirectory();
        TestMode GetTestMode();
        /// <summary>
        /// Web pipeline settings have their own purge and write calls, so they can be replaced as a
        /// set.
        /// </summary>
        void PurgeWebPipelineSettings();
        void WriteWebPipelineConfigSetting(string configType, string key, string value);
        void WriteWebPipelineConfigCommonSetting(string key, string value);
    }

    /// <summary>
    /// Which collection program is running, as given by each coordinator strategy.
    /// </summary>
    public enum UdcApplicationType
    {
        Ceip,
        Slcp,
        Ipf
    }

    /// <summary>
    /// The order matters: the accessor returns this mode as an int.
    /// </summary>
    public enum TestMode
    {
        // We'll default to zero
        NotUnderTest,
        // if 1, we're in 'manual' mode, must provide command line args
        Manual,
        // If 2, Send all data in upload folder right away when we fire up, but still respet kill switches.
        ForceSend,
        // If 3, log the system info and upload on every run, whether or not an upload is due.
        Upload,
        // If 4, log the system info and upload on every run, whether or not an upload is due.
        Both
    }
}
