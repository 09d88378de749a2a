/*
 * Asks an ISysCfgInfo for the hardware and software lists, turns each item into a dictionary from
 * property name to string, and logs each list as a JSON array under its own key. The dictionary
 * keys come from nameof, so renaming a property of HardwareInfo or SoftwareInfo changes the keys
 * that appear in the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.UDC.Core.ComputerInfo.SysCfg.Internal;
using NationalInstruments.UDC.Core.Logging;

namespace NationalInstruments.UDC.Core.ComputerInfo.SysCfg
{
    /// <summary>
    /// Logs the hardware and software inventory, each list under its own key.
    /// </summary>
    public sealed class SysCfgComputerInfoLogger : IComputerInfoLogger
    {
        internal const string HardwareInfoKey = "SYSCFG_HARDWARE";
        internal const string SoftwareInfoKey = "SYSCFG_SOFTWARE";

        private readonly ILogger logger;
        private readonly ISysCfgInfo sysCfgInfo;

        public SysCfgComputerInfoLogger(ILogger logger) : this(logger, new SysCfgInfo())
        {
        }

        internal SysCfgComputerInfoLogger(ILogger logger, ISysCfgInfo sysCfgInfo)
        {
            this.logger = logger;
            this.sysCfgInfo = sysCfgInfo;
        }

        /// <summary>
        /// Hardware and software are logged apart, so a failure in one leaves the other.
        /// </summary>
        public void LogComputerInfo()
        {
            try
            {
                // Select is lazy, so the dictionaries are built while LogJson serializes them. An
                // exception from GetHardwareInfo, from enumerating its result or from a property
                // getter therefore lands in this catch.
                logger.LogJson(HardwareInfoKey, sysCfgInfo.GetHardwareInfo().Select(hardware => new Dictionary<string, string>
                {
                    { nameof(HardwareInfo.ProductName), hardware.ProductName },
                    { nameof(HardwareInfo.ProductId), hardware.ProductId },
                    { nameof(HardwareInfo.SerialNumber), hardware.SerialNumber },
                    { nameof(HardwareInfo.VendorName), hardware.VendorName },
                    { nameof(HardwareInfo.VendorId), hardware.VendorId },
                    { nameof(HardwareInfo.BusType), hardware.BusType },
                    { nameof(HardwareInfo.IsSimulated), hardware.IsSimulated }
                }));
            }
            catch (Exception e)
            {
                // The context names the half that failed, since both halves share this one method.
                logger.LogException($"{nameof(SysCfgComputerInfoLogger)}: LogHardwareInfo", e);
            }

            try
            {
                // This uses the same lazy mapping as the hardware list. A failure here does not
                // undo the hardware record already written.
                logger.LogJson(SoftwareInfoKey, sysCfgInfo.GetSoftwareInfo().Select(software => new Dictionary<string, string>
                {
                    { nameof(SoftwareInfo.Title), software.Title },
                    { nameof(SoftwareInfo.Id), software.Id },
                    { nameof(SoftwareInfo.Version), software.Version }
                }));
            }
            catch (Exception e)
            {
                // Like the hardware catch, this logs the failure and returns normally.
                logger.LogException($"{nameof(SysCfgComputerInfoLogger)}: LogSoftwareInfo", e);
            }
        }
    }
}
