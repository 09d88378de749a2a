/*
 * Gives typed access to one application type's settings, which are all stored as strings through
 * an IConfigAccessor: common settings, per-log-type settings, kill switches, upload scheduling and
 * size limits. Missing or unparsable numbers and flags fall back to defaults here, so no setting
 * has to exist. Next-upload times are written in round-trip form so that GetNextUploadTime can
 * parse exactly what SetNextUploadTime stored.
 */
using System;
using System.Globalization;
using NationalInstruments.UDC.Core.Configuration.Internal;

namespace NationalInstruments.UDC.Core.Configuration
{
    /// <summary>
    /// Settings of one application type, read and written through the native settings store.
    /// </summary>
    public sealed class Config : IConfig
    {
        /// <summary>
        /// Per-log-type key to which keySuffix is appended, so one log type can keep several
        /// independent next-upload times under different suffixes.
        /// </summary>
        internal const string NextUploadTimeKey = "NextUploadTime";
        internal const string UploadIntervalKey = "UploadInterval";
        internal const string RetryIntervalKey = "RetryInterval";
        internal const string MaxZipSizeKey = "MaxZipSize";
        internal const string MaxFeedbackSizeKey = "MaxFeedbackSize";
        internal const string WebPipelineConfigUrlKey = "WebPipelineConfigUrl";

        /// <summary>
        /// Sizes are in bytes, intervals in seconds.
        /// </summary>
        internal const long DefaultMaxZipSize = 10 * 1024 * 1024;
        /// <summary>
        /// 25 * 1024 * 1024 = 26,214,400 bytes.
        /// </summary>
        internal const long DefaultMaxFeedbackSize = 25 * 1024 * 1024;
        /// <summary>
        /// 7 * 24 * 60 * 60 = 604,800 seconds, or one week.
        /// </summary>
        internal const long DefaultUploadInterval = 7 * 24 * 60 * 60;
        /// <summary>
        /// 86,400 seconds, or one day.
        /// </summary>
        internal const long DefaultRetryInterval = 24 * 60 * 60;

        private readonly IConfigAccessor accessor;

        public Config(UdcApplicationType applicationType) : this(new ConfigAccessor(applicationType))
        {
        }

        internal Config(IConfigAccessor accessor)
        {
            this.accessor = accessor;
        }

        /// <summary>
        /// These server settings read as null when never written, because no default is passed.
        /// </summary>
        public string UploadServer
        {
            get => ReadCommonSetting(nameof(UploadServer));
            set => WriteCommonSetting(nameof(UploadServer), value);
        }

        public string SfServer
        {
            get => ReadCommonSetting(nameof(SfServer));
            set => WriteCommonSetting(nameof(SfServer), value);
        }

        public string InternalStatusServerToPing
        {
            get => ReadCommonSetting(nameof(InternalStatusServerToPing));
            set => WriteCommonSetting(nameof(InternalStatusServerToPing), value);
        }

        /// <summary>
        /// Each switch's property name doubles as its common-setting key through nameof, so
        /// renaming a property changes which setting it reads.
        /// </summary>
        public bool GeneralKillSwitch => KillSwitch(nameof(GeneralKillSwitch));
        public bool WebPipelineKillSwitch => KillSwitch(nameof(WebPipelineKillSwitch));
        public bool SystemInfoKillSwitch => KillSwitch(nameof(SystemInfoKillSwitch));
        public bool SFKillSwitch => KillSwitch(nameof(SFKillSwitch));
        public bool InternalStatusKillSwitch => KillSwitch(nameof(InternalStatusKillSwitch));
        public bool SysCfgKillSwitch => KillSwitch(nameof(SysCfgKillSwitch));
        public bool VlaKillSwitch => KillSwitch(nameof(VlaKillSwitch));
        public bool WmiKillSwitch => KillSwitch(nameof(WmiKillSwitch));
        public bool DirectXKillSwitch => KillSwitch(nameof(DirectXKillSwitch));
        public bool MonitorInfoKillSwitch => KillSwitch(nameof(MonitorInfoKillSwitch));
        public bool PathPresenceKillSwitch => KillSwitch(nameof(PathPresenceKillSwitch));
        public bool UserInfoKillSwitch => KillSwitch(nameof(UserInfoKillSwitch));
        public bool AccessibilityInfoKillSwitch => KillSwitch(nameof(AccessibilityInfoKillSwitch));

        /// <summary>
        /// A log type whose time was never stored is due now.
        /// </summary>
        public DateTime GetNextUploadTime(string logType, string keySuffix = "")
        {
            // RoundtripKind keeps the Kind recorded in the stored "o" string, so a local time
            // written by SetNextUploadTime comes back as local. A missing or malformed value gives
            // MinValue, which is earlier than any current time.
            return DateTime.TryParse(ReadSetting(logType, NextUploadTimeKey + keySuffix), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var nextUploadTime)
                ? nextUploadTime
                : DateTime.MinValue;
        }

        public Uri GetWebPipelineConfigUrl()
        {
            var url = ReadCommonSetting(WebPipelineConfigUrlKey);
            // An unset URL gives null, and a malformed or relative one makes the Uri constructor
            // throw UriFormatException.
            return url == null ? null : new Uri(url);
        }

        /// <summary>
        /// After a success the log type's upload interval applies, else defaultIncrement, else the
        /// built-in interval; after a failure the shorter retry interval does.
        /// </summary>
        public void SetNextUploadTime(string logType, bool success, long? defaultIncrement = null, string keySuffix = "")
        {
            // Fallbacks chain within each branch. For example, a success with no stored
            // UploadInterval and defaultIncrement 3600 gives 3600 seconds, and with neither it
            // gives 604,800. On failure defaultIncrement is ignored.
            var seconds = success
                ? ReadLong(ReadSetting(logType, UploadIntervalKey)) ?? defaultIncrement ?? DefaultUploadInterval
                : ReadLong(ReadSetting(logType, RetryIntervalKey)) ?? DefaultRetryInterval;
            // A local time in round-trip format carries its offset. A stored interval large enough
            // to pass DateTime.MaxValue makes AddSeconds throw ArgumentOutOfRangeException.
            WriteSetting(logType, NextUploadTimeKey + keySuffix, DateTime.Now.AddSeconds(seconds).ToString("o", CultureInfo.InvariantCulture));
        }

        public string ReadCommonSetting(string key, string defaultValue = null)
        {
            // Only null counts as missing, so a stored empty string is returned as it is rather
            // than replaced by defaultValue.
            return accessor.ReadCommonSetting(key) ?? defaultValue;
        }

        public string ReadSetting(string configType, string key, string defaultValue = null)
        {
            return accessor.ReadSetting(configType, key) ?? defaultValue;
        }

        public void WriteCommonSetting(string key, string value) => accessor.WriteCommonSetting(key, value);

        public void WriteSetting(string configType, string key, string value) => accessor.WriteSetting(configType, key, value);

        public string GetMachineId() => accessor.GetMachineId();

        public string GetAppDirectory() => accessor.GetAppDirectory();

        public bool IsCeipEnabled() => accessor.IsCeipEnabled();

        public void EnableCeip(bool enable) => accessor.EnableCeip(enable);

        /// <summary>
        /// A stored size that is not a plain integer falls back to the default rather than failing.
        /// </summary>
        public long GetMaxZipSize() => ReadLong(ReadCommonSetting(MaxZipSizeKey)) ?? DefaultMaxZipSize;

        public long GetMaxFeedbackSize() => ReadLong(ReadCommonSetting(MaxFeedbackSizeKey)) ?? DefaultMaxFeedbackSize;

        public string GetLoggingDirectory() => accessor.GetLoggingDirectory();

        public TestMode GetTestMode() => (TestMode)accessor.GetTestMode();

        public void PurgeWebPipelineSettings() => accessor.PurgeWebPipelineSettings();

        public void WriteWebPipelineConfigSetting(string configType, string key, string value) => accessor.WriteWebPipelineConfigSetting(configType, key, value);

        public void WriteWebPipelineConfigCommonSetting(string key, string value) => accessor.WriteWebPipelineConfigCommonSetting(key, value);

        /// <summary>
        /// Read on every access, so a switch set while the program runs takes effect at once.
        /// </summary>
        private bool KillSwitch(string key)
        {
            // bool.TryParse ignores case and surrounding whitespace, so "true" and " True " both
            // switch on. A missing value or any other text means off.
            return bool.TryParse(ReadCommonSetting(key), out var isSet) && isSet;
        }

        private static long? ReadLong(string value)
        {
            // Accepts only an optionally signed integer with surrounding whitespace under
            // invariant culture. Text such as "1,000", "1e6", a decimal or an out-of-range number
            // gives null, so callers use their default.
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number : (long?)null;
        }
    }
}
