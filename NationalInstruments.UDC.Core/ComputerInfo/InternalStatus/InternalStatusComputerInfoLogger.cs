/*
 * Logs under INTERNAL_STATUS the value that InternalStatusUpdater last wrote to the common
 * setting, without pinging anything itself. The value is only as current as the last update, and
 * it reads as Unknown until one has been stored.
 */
using System;
using NationalInstruments.UDC.Core.ComputerInfo.InternalStatus.Internal;
using NationalInstruments.UDC.Core.Configuration;
using NationalInstruments.UDC.Core.Logging;

namespace NationalInstruments.UDC.Core.ComputerInfo.InternalStatus
{
    /// <summary>
    /// Logs the internal status that InternalStatusUpdater stored.
    /// </summary>
    public sealed class InternalStatusComputerInfoLogger : IComputerInfoLogger
    {
        internal const string InternalStatusKey = "INTERNAL_STATUS";

        private readonly ILogger logger;
        private readonly IConfig config;

        public InternalStatusComputerInfoLogger(ILogger logger, IConfig config)
        {
            this.logger = logger;
            this.config = config;
        }

        public void LogComputerInfo()
        {
            try
            {
                // Uses InternalStatusUpdater's key constant, so reader and writer always agree on
                // which setting holds the status.
                logger.Log(InternalStatusKey, config.ReadCommonSetting(InternalStatusUpdater.InternalStatusSettingKey, InternalStatusConstants.Unknown));
            }
            catch (Exception e)
            {
                // A failing config read is logged as an exception record instead of propagating.
                logger.LogException($"{nameof(InternalStatusComputerInfoLogger)}: LogComputerInfo", e);
            }
        }
    }
}
