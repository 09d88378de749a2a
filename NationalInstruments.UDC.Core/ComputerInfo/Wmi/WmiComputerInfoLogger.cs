/*
 * Collects hardware and OS facts through WMI queries and logs each under its own key.
 * LogComputerInfo runs ten steps in a fixed order; each step wraps its queries in its own
 * try/catch, so a failing query logs an exception for that step only and the next step still runs.
 * BIOS and disk serial numbers and MAC addresses are transformed before logging; other values are
 * logged as WMI returns them. When the Windows OS query fails, OS details are read from a Linux
 * os-release file instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.UDC.Core.ComputerInfo.Wmi.Internal;
using NationalInstruments.UDC.Core.Helpers.Internal;
using NationalInstruments.UDC.Core.Logging;

namespace NationalInstruments.UDC.Core.ComputerInfo.Wmi
{
    /// <summary>
    /// Gathers and logs computer info related to WMI Commands.
    /// </summary>
    public sealed class WmiComputerInfoLogger : IComputerInfoLogger
    {
        #region constants

        /// <summary>
        /// The MAC address hash key
        /// </summary>
        internal const string MacAddressHashKey = "MAC_ADDRESS_HASH";

        /// <summary>
        /// The motherboard information key
        /// </summary>
        internal const string MotherboardInfoKey = "MB_INFO";

        /// <summary>
        /// The root disk hash key
        /// </summary>
        internal const string RootDiskHashKey = "ROOT_DISK_HASH";

        /// <summary>
        /// The bios information key
        /// </summary>
        internal const string BiosInfoKey = "BIOS";

        /// <summary>
        /// The Windows product id key
        /// </summary>
        internal const string WindowsProductIdKey = "WINDOWS_PRODUCT_ID";

        /// <summary>
        /// The RAM size key
        /// </summary>
        internal const string RAMSizeKey = "RAM_SIZE";

        /// <summary>
        /// The processor information key
        /// </summary>
        internal const string ProcessorInfoKey = "PROCESSOR_INFO";

        /// <summary>
        /// Field names of the JSON object logged under ProcessorInfoKey.
        /// </summary>
        internal const string PhysicalProcessorsFieldName = "PhysicalProcessors";
        internal const string LogicalProcessorsFieldName = "LogicalProcessors";

        //Diskinfo keys
        /// <summary>
        /// The disk types key
        /// </summary>
        internal const string DiskTypesKey = "DISK_TYPES";
        /// <summary>
        /// Exactly one of these three values is logged under DiskTypesKey, chosen in
        /// LogPhysicalDriveInfo.
        /// </summary>
        internal const string OnlyHardDiskDrives = "OnlyHardDiskDrives";
        internal const string OnlySolidStateDrives = "OnlySolidStateDrives";
        internal const string MixedDrives = "MixedDrives";

        #endregion

        #region Fields

        private readonly ILogger logger;
        private readonly IWmiInfo wmiInfo;
        /// <summary>
        /// Used only by LogOSInfoLinux, after the Windows OS query has failed.
        /// </summary>
        private readonly ILinuxInfo linuxInfo;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WmiComputerInfoLogger"/> class.
        /// </summary>
        public WmiComputerInfoLogger(ILogger logger)
            : this(logger, new WmiInfo(), new LinuxInfo())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WmiComputerInfoLogger"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="wmiInfo">Wrapper around WMI calls.</param>
        /// <param name="linuxInfo">Reader of Linux OS information.</param>
        internal WmiComputerInfoLogger(ILogger logger, IWmiInfo wmiInfo, ILinuxInfo linuxInfo)
        {
            this.logger = logger;
            this.wmiInfo = wmiInfo;
            this.linuxInfo = linuxInfo;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets information through Windows Management using WMI queries
        /// </summary>
        public void LogComputerInfo()
        {
            // The steps share no state, so reordering them changes only the order of log entries;
            // a failing step doesn't stop those after it.
            LogBiosInfo();
            LogRootDiskInfo();
            LogMotherboardInfo();
            LogMacAddressesInfo();
            LogWindowsProductId();
            LogOSArchitecture();
            LogOSInfo();
            LogRAMInfo();
            LogProcessorInfo();
            LogPhysicalDriveInfo();
        }

        #endregion

        #region Private Methods

        private void LogBiosInfo()
        {
            try
            {
                // Five separate queries on Win32_Bios, each keeping only the first row's value,
                // null if absent; one throwing query skips the whole BIOS entry.
                var version = wmiInfo.GetWmiInfo("Win32_Bios", "Version");
                var biosSmBiosVersion = wmiInfo.GetWmiInfo("Win32_Bios", "SMBiosBiosVersion");

                var biosName = wmiInfo.GetWmiInfo("Win32_Bios", "Name");
                // Only the transformed serial number reaches the log, never the raw value.
                var biosSerialNumberHash = Obfuscator.Obfuscate(wmiInfo.GetWmiInfo("Win32_Bios", "SerialNumber"));
                var manufacturer = wmiInfo.GetWmiInfo("Win32_Bios", "Manufacturer");

                // The five pairs, null values included, are formatted into one string by
                // LogHelper.LegacyFormatDictionary before logging.
                logger.Log(BiosInfoKey, LogHelper.LegacyFormatDictionary(
                    new Dictionary<string, string>
                    {
                        {"Version", version},
                        {"SMBiosBiosVersion", biosSmBiosVersion},
                        {"BiosName",  biosName},
                        {"Hash", biosSerialNumberHash},
                        {"Manufacturer", manufacturer }
                    }));
            }
            catch (Exception e)
            {
                logger.LogException($"{nameof(WmiComputerInfoLogger)}: LogBiosInfo", e);
            }
        }

        private void LogRootDiskInfo()
        {
            try
            {
                // Win32_DiskDrive can list several drives; only the serial of the first row WMI
                // returns is used.
                var rootDiskSerialNumberHash = Obfuscator.Obfuscate(wmiInfo.GetWmiInfo("Win32_DiskDrive", "SerialNumber"));
                logger.Log(RootDiskHashKey, rootDiskSerialNumberHash);
            }
            catch (Exception e)
            {
                logger.LogException($"{nameof(WmiComputerInfoLogger)}: LogRootDiskInfo", e);
            }
        }

        private void LogMotherboardInfo()
        {
            try
            {
                var motherboardManufacturer = wmiInfo.GetWmiInfo("Win32_BaseBoard", "Manufacturer");
                var motherboardModel = wmiInfo.GetWmiInfo("Win32_BaseBoard", "Product");
                logger.Log(MotherboardInfoKey, LogHelper.LegacyFormatDictionary(
                    new Dictionary<string, string>
                    {
                        {"Manufacturer", motherboardManufacturer},
                        {"Product", motherboardModel}
                    }
                ));

            }
            catch (Exception e)
            {
                logger.LogException($"{nameof(WmiComputerInfoLogger)}: LogMotherboardInfo", e);
            }
        }

        private void LogMacAddressesInfo()
        {
            try
            {
                // The NetEnabled=True filter limits rows to enabled adapters; every matching row's
                // MAC is kept, including nulls from adapters that report none.
                var macAddresses = wmiInfo.GetWmiInfoMultiple(
                    "Win32_NetworkAdapter",
                    "MACAddress",
                    "NetEnabled=True");

                // The whole list is transformed, then joined with commas, so two enabled adapters
                // yield two comma-separated values.
                macAddresses = Obfuscator.Obfuscate(macAddresses);
                logger.Log(MacAddressHashKey, string.Join(",", macAddresses));
            }
            catch (Exception e)
            {
                logger.LogException($"{nameof(WmiComputerInfoLogger)}: LogMacAddressesInfo", e);
            }
        }

        private void LogWindowsProductId()
        {
            try
            {
                // The OS SerialNumber property serves as the product ID and is logged without
                // transformation.
                var windowsProductId = wmiInfo.GetWmiInfo("Win32_OperatingSystem", "SerialNumber");
                logger.Log(WindowsProductIdKey, windowsProductId);
            }
            catch (Exception e)
            {
                logger.LogException($"{nameof(WmiComputerInfoLogger)}: LogWindowsProductId", e);
            }
        }

        private void LogOSArchitecture()
        {
            try
            {
                var osArchitecture = wmiInfo.GetWmiInfo("Win32_OperatingSystem", "OSArchitecture");
                logger.Log("OS_ARCHITECTURE", osArchitecture);
            }
            catch (Exception e)
            {
                logger.LogException($"{nameof(WmiComputerInfoLogger)}: LogOSArchitecture", e);
            }
        }

        private void LogOSInfo()
        {
            try
            {
                // Four queries; if any throws, nothing is logged from them and the catch below
                // switches to the Linux source.
                var osName = wmiInfo.GetWmiInfo("Win32_OperatingSystem", "Caption");
                var osVersion = wmiInfo.GetWmiInfo("Win32_OperatingSystem", "Version");
                var osLanguage = wmiInfo.GetWmiInfo("Win32_OperatingSystem", "OSLanguage");
                var osLocale = wmiInfo.GetWmiInfo("Win32_OperatingSystem", "Locale");

                logger.Log("OS_INFO",
                  LogHelper.LegacyFormatDictionary(new Dictionary<string, string>
                  {
                      {"OS_Name", osName},
                      {"OS_VER", osVersion},
                      {"OS_LANGUAGE", osLanguage},
                      {"OS_LOCALE", osLocale}
                  }));
            }
            catch (Exception e)
            {
                logger.LogException($"{nameof(WmiComputerInfoLogger)}: LogOSInfo", e);
                // Runs after the exception is logged, so a failed Windows query produces an
                // exception entry followed by an OS_INFO entry built from Linux data; no other
                // step has such a fallback.
                LogOSInfoLinux();
            }
        }

        private void LogOSInfoLinux()
        {
            try
            {
                // The indexers throw KeyNotFoundException when NAME or VERSION is missing from the
                // file, which the catch logs; e.g. a line NAME="Ubuntu" yields OS_Distro Ubuntu,
                // while name, language and locale are fixed values.
                var osInfo = linuxInfo.GetLinuxOSInfo();
                logger.Log("OS_INFO",
                    LogHelper.LegacyFormatDictionary(new Dictionary<string, string>
                    {
                        {"OS_Name", "Linux"},
                        {"OS_Distro", osInfo["NAME"]},
                        {"OS_VER", osInfo["VERSION"]},
                        {"OS_LANGUAGE", "None"},
                        {"OS_LOCALE", "None"},
                    }));
            }
            catch (Exception e)
            {
                logger.LogException($"{nameof(WmiComputerInfoLogger)}: LogOSInfoLinux", e);
            }
        }

        private void LogRAMInfo()
        {
            try
            {
                // The memory total is logged as WMI's string form, with no unit conversion.
                var ram = wmiInfo.GetWmiInfo("Win32_ComputerSystem", "TotalPhysicalMemory");
                logger.Log(RAMSizeKey, ram);
            }
            catch (Exception e)
            {
                logger.LogException($"{nameof(WmiComputerInfoLogger)}: LogRAMInfo", e);
            }
        }

        private void LogProcessorInfo()
        {
            try
            {
                var physicalProcessors = wmiInfo.GetWmiInfo("Win32_ComputerSystem", "NumberOfProcessors");
                var logicalProcessors = wmiInfo.GetWmiInfo("Win32_ComputerSystem", "NumberOfLogicalProcessors");

                var dictionary = new Dictionary<string, string>
                {
                    { PhysicalProcessorsFieldName, physicalProcessors },
                    { LogicalProcessorsFieldName, logicalProcessors }
                };
                // Logged as JSON, unlike most steps here, which use the legacy string format.
                logger.LogJson(ProcessorInfoKey, dictionary);
            }
            catch (Exception e)
            {
                logger.LogException($"{nameof(WmiComputerInfoLogger)}: LogProcessorInfo", e);
            }
        }

        private void LogPhysicalDriveInfo()
        {
            try
            {
                // The scope argument selects the factory's namespace overload; MediaType values
                // arrive as strings via ToString, e.g. "3".
                var mediaTypes = wmiInfo.GetWmiInfoMultiple(
                        "MSFT_PhysicalDisk",
                        "MediaType",
                        scope: @"\\.\root\microsoft\windows\storage");

                // An empty result logs a warning and returns, so no DiskTypes entry is written at
                // all.
                if (mediaTypes.Count() == 0)
                {
                    logger.LogWarning("No physical drives reported.");
                    return;
                }

                // Starts at MixedDrives and is overridden only when every value matches: {"3","3"}
                // gives OnlyHardDiskDrives, {"4"} gives OnlySolidStateDrives, while {"3","4"} or
                // any null or other value stays MixedDrives. Since the empty case returned above,
                // both All checks can't be true together.
                var diskTypes = MixedDrives;
                if (mediaTypes.All(diskType => diskType == "3"))
                    diskTypes = OnlyHardDiskDrives;
                if (mediaTypes.All(diskType => diskType == "4"))
                    diskTypes = OnlySolidStateDrives;

                logger.Log(DiskTypesKey, diskTypes);
            }
            catch (Exception e)
            {
                logger.LogException($"{nameof(WmiComputerInfoLogger)}: LogPhysicalDriveInfo", e);
            }
        }

        #endregion
    }
}
