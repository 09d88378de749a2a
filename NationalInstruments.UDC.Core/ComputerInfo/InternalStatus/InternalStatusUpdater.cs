/*
 * Refreshes the stored internal status by reading the value last saved, asking the checker for a
 * new one against the configured ping server and writing the result back under the InternalStatus
 * common setting. The checker hands back the stored value when no server is set or the ping
 * throws, so a failed check rewrites the old status rather than clearing it.
 */
using System;
using NationalInstruments.UDC.Core.ComputerInfo.InternalStatus.Internal;
using NationalInstruments.UDC.Core.Configuration;
using NationalInstruments.UDC.Core.Logging;

namespace NationalInstruments.UDC.Core.ComputerInfo.InternalStatus
{
    /// <summary>
    /// Checks the internal status and stores it as a common setting.
    /// </summary>
    public sealed class InternalStatusUpdater : IInternalStatusUpdater
    {
        internal const string InternalStatusSettingKey = "InternalStatus";

        private readonly IConfig config;
        private readonly ILogger logger;
        private readonly IInternalStatusChecker checker;

        public InternalStatusUpdater(IConfig config, ILogger logger) : this(config, logger, new InternalStatusChecker())
        {
        }

        internal InternalStatusUpdater(IConfig config, ILogger logger, IInternalStatusChecker checker)
        {
            this.config = config;
            this.logger = logger;
            this.checker = checker;
        }

        public void UpdateInternalStatus()
        {
            try
            {
                // Unknown is the fallback when nothing was stored yet, so a first check that
                // cannot ping stores Unknown.
                var storedStatus = config.ReadCommonSetting(InternalStatusSettingKey, InternalStatusConstants.Unknown);
                config.WriteCommonSetting(InternalStatusSettingKey, checker.GetInternalStatus(config.InternalStatusServerToPing, storedStatus));
            }
            catch (Exception e)
            {
                // A failure in reading config, checking or writing is logged and not thrown, and
                // in that case the stored status stays as it was.
                logger.LogException($"{nameof(InternalStatusUpdater)}: UpdateInternalStatus", e);
            }
        }
    }
}
