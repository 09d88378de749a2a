using System;
using System.Management;
using NationalInstruments.UDC.Core.ComputerInfo.Monitor.Internal;
using NationalInstruments.UDC.Core.Logging;

namespace NationalInstruments.UDC.Core.ComputerInfo.Monitor
{
    /// <summary>
    /// Gathers and logs monitor info
    /// </summary>
    public sealed class MonitorComputerInfoLogger : IComputerInfoLogger
    {
        #region Constants

        /// <summary>
        /// monitor info key
        /// </summary>
        internal const string MonitorInfoKey = "MONITOR_INFO";

        #endregion

        private ILogger logger;
        private IMonitorInfo monitorInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorComputerInfoLogger"/> class.
        /// </summary>
        public MonitorComputerInfoLogger(ILogger logger) : this(logger, new MonitorInfo())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorComputerInfoLogger"/> class.
        /// </summary>
        /// <param name="logger">the logger</param>
        /// <param name="monitorInfo">Wrapper around monitor info calls</param>
        internal MonitorComputerInfoLogger(ILogger logger,IMonitorInfo monitorInfo)
        {
            this.logger = logger;
            this.monitorInfo = monitorInfo;
        }

        /// <summary>
        /// Logs monitor info
        /// </summary>
        public void LogComputerInfo()
        {
            try
            {
                // Output looks like "Count=2;Resolutions=1920x1080,1280x1024;". The count and the
                // resolutions are read separately, so they can disagree if displays change between
                // the two reads.
                logger.Log(MonitorInfoKey, $"Count={monitorInfo.GetMonitorCount()};Resolutions={String.Join(",", monitorInfo.GetMonitorResolutions())};");
            }
            catch (Exception e)
            {
                logger.LogException($"{nameof(MonitorComputerInfoLogger)}: LogComputerInfo", e);
            }
        }

    }
}
