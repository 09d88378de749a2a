/*
 * Reads accessibility and display-scaling settings from the current user's registry hive and logs
 * them as one JSON entry. AccessibilityInfoLogger pulls five single values and one list of
 * per-monitor values through an IRegistryInfo, packs them into an AccessibilityInfo, and passes
 * that struct to the logger under a fixed key. Any exception thrown while reading or logging is
 * caught and logged, so it never reaches the caller. The struct has value equality over all six
 * fields, with the per-monitor list compared element by element in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.UDC.Core.ComputerInfo.Registry.Internal;
using NationalInstruments.UDC.Core.Helpers;
using NationalInstruments.UDC.Core.Logging;

namespace NationalInstruments.UDC.Core.ComputerInfo.Registry
{
    /// <summary>
    /// Provides registry information for a computer.
    /// </summary>
    public struct AccessibilityInfo : IEquatable<AccessibilityInfo>
    {
        /// <summary>
        /// Gets or sets high contrast.
        /// </summary>
        public string HighContrast { get; set; }

        /// <summary>
        /// Gets or sets apps use light theme.
        /// </summary>
        public string AppsUseLightTheme { get; set; }

        /// <summary>
        /// Gets or sets log pixels.
        /// </summary>
        public string LogPixels { get; set; }

        /// <summary>
        /// Gets or sets desktop DPI override.
        /// </summary>
        public string DesktopDPIOverride { get; set; }

        /// <summary>
        /// Gets or sets win8 Dpi scaling.
        /// </summary>
        public string Win8DpiScaling { get; set; }

        /// <summary>
        /// Gets or sets all per monitor scalings.
        /// </summary>
        public IEnumerable<string> PerMonitorScaling { get; set; }

        /// <summary>
        /// Both operators go through the typed Equals, so they keep the same rules, including its
        /// need for non-null lists.
        /// </summary>
        public static bool operator ==( AccessibilityInfo lhs, AccessibilityInfo rhs )
        {
            return lhs.Equals( rhs );
        }

        public static bool operator !=( AccessibilityInfo lhs, AccessibilityInfo rhs )
        {
            return !lhs.Equals( rhs );
        }

        public override bool Equals( object obj )
        {
            // A null obj or an object of another type gives false before any cast is tried.
            return obj is AccessibilityInfo && Equals( (AccessibilityInfo)obj );
        }

        public bool Equals( AccessibilityInfo other )
        {
            // The string fields use ordinal string equality, so two nulls count as equal.
            // PerMonitorScaling must be non-null on both sides, because SequenceEqual throws
            // ArgumentNullException otherwise; a default-constructed struct cannot be compared.
            return HighContrast == other.HighContrast &&
                   AppsUseLightTheme == other.AppsUseLightTheme &&
                   LogPixels == other.LogPixels &&
                   DesktopDPIOverride == other.DesktopDPIOverride &&
                   Win8DpiScaling == other.Win8DpiScaling &&
                   PerMonitorScaling.SequenceEqual( other.PerMonitorScaling );
        }

        public override int GetHashCode()
        {
            // PerMonitorScaling is hashed element by element in order, as Equals compares it. Any
            // null field throws here.
            return HashCodeHelper.CombineHashCodes( HashCodeHelper.CombineHashCodes( HashCodeHelper.CombineHashCodes( HashCodeHelper.CombineHashCodes( HashCodeHelper.CombineHashCodes( AppsUseLightTheme.GetHashCode(), HighContrast.GetHashCode() ), LogPixels.GetHashCode() ), DesktopDPIOverride.GetHashCode() ), Win8DpiScaling.GetHashCode() ), PerMonitorScaling.Aggregate( 0, ( hash, scaling ) => HashCodeHelper.CombineHashCodes( hash, scaling?.GetHashCode() ) ) );
        }
    }

    /// <summary>
    /// Provides the functionality to log information about a system's accessibility.
    /// </summary>
    public sealed class AccessibilityInfoLogger : IComputerInfoLogger
    {
        /// <summary>
        /// Key under which the JSON entry is written, so the entry can be found among the other
        /// computer-info entries.
        /// </summary>
        internal const string AccessibilityInfoKey = "ACCESSIBILITY_INFO";
        private readonly ILogger logger;
        private readonly IRegistryInfo registryInfo;

        /// <summary>
        /// Initializes a new instance of the AccessibilityInfoLogger class.
        /// </summary>
        /// <param name="logger">Logging implementation.</param>
        public AccessibilityInfoLogger( ILogger logger ) : this( logger, new RegistryInfo() )
        {
        }

        /// <summary>
        /// No null checks are made. A null registryInfo shows up only later, as an exception inside
        /// LogComputerInfo's try block, which is then logged.
        /// </summary>
        internal AccessibilityInfoLogger( ILogger logger, IRegistryInfo registryInfo )
        {
            this.logger = logger;
            this.registryInfo = registryInfo;
        }

        /// <inheritdoc/>
        public void LogComputerInfo()
        {
            // Catching every exception keeps a registry or serialization failure from stopping the
            // caller's other logging; the failure is logged with this class's prefix instead.
            try
            {
                var accessibilityInfo = GetAccessibilityInfo();
                logger.LogJson( AccessibilityInfoKey, accessibilityInfo );
            }
            catch( Exception ex )
            {
                logger.LogException( "AccessibilityInfoLogger:", ex );
            }
        }
        
        /// <summary>
        /// All six reads use the current user hive. LogPixels, Win8DpiScaling and
        /// DesktopDPIOverride come from the same Desktop key, while the other values use their own
        /// paths.
        /// </summary>
        private AccessibilityInfo GetAccessibilityInfo()
        {
            var appsUseLightTheme = registryInfo.GetRegistryValue( RegistryConstants.HKEYCurrentUser, RegistryConstants.AppsUseLightThemePath, RegistryConstants.AppsUseLightThemeValue );
            var highContrast = registryInfo.GetRegistryValue( RegistryConstants.HKEYCurrentUser, RegistryConstants.HighContrastPath, RegistryConstants.HighContrastValue );
            var logPixels = registryInfo.GetRegistryValue( RegistryConstants.HKEYCurrentUser, RegistryConstants.DpiSettingsPath, RegistryConstants.LogPixelsValue );
            var win8Dpi = registryInfo.GetRegistryValue( RegistryConstants.HKEYCurrentUser, RegistryConstants.DpiSettingsPath, RegistryConstants.Win8DpiScalingValue );
            var desktopDpi = registryInfo.GetRegistryValue( RegistryConstants.HKEYCurrentUser, RegistryConstants.DpiSettingsPath, RegistryConstants.DesktopDPIOverride );
            // Returns DpiValue entries found beneath PerMonitorSettings, one string per entry the
            // helper finds, kept in the order it returns them.
            var perMonitorDpiSettings = registryInfo.GetRegistryValuesUnderSubPath( RegistryConstants.HKEYCurrentUser, RegistryConstants.PerMonitorSettingsPath, RegistryConstants.DpiValue );

            return new AccessibilityInfo
            {
                AppsUseLightTheme = appsUseLightTheme,
                HighContrast = highContrast,
                LogPixels = logPixels,
                DesktopDPIOverride = desktopDpi,
                Win8DpiScaling = win8Dpi,
                PerMonitorScaling = perMonitorDpiSettings
            };
        }
    }
}
