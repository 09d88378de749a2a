/*
 * Names the registry locations that AccessibilityInfoLogger reads. Each Path constant is a subkey
 * relative to the current user hive, and each Value constant is the value name read under that
 * subkey.
 */
using Microsoft.Win32;

namespace NationalInstruments.UDC.Core.ComputerInfo.Registry.Internal
{
    internal static class RegistryConstants
    {
        internal const string HighContrastPath = @"Control Panel\Accessibility\HighContrast";
        internal const string HighContrastValue = "Flags";
        internal const string AppsUseLightThemePath = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";
        internal const string AppsUseLightThemeValue = "AppsUseLightTheme";
        internal const string PerMonitorSettingsPath = @"Control Panel\Desktop\PerMonitorSettings";
        internal const string DpiValue = "DpiValue";
        internal const string DpiSettingsPath = @"Control Panel\Desktop";
        internal const string LogPixelsValue = "LogPixels";
        internal const string DesktopDPIOverride = "DesktopDPIOverride";
        internal const string Win8DpiScalingValue = "Win8DpiScaling";
        /// <summary>
        /// Declared static readonly rather than const because a RegistryKey object cannot be a
        /// compile-time constant. It holds the shared Registry.CurrentUser instance and is never
        /// disposed here.
        /// </summary>
        internal static readonly RegistryKey HKEYCurrentUser = Microsoft.Win32.Registry.CurrentUser;
    }
}
