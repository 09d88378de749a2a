using System;

namespace NationalInstruments.UDC.Core.ComputerInfo
{
    /// <summary>
    /// Forwards to the wrapped logger only while killSwitch returns false, read on each call.
    /// </summary>
    public sealed class ComputerInfoLoggerKillSwitchDecorator : IComputerInfoLogger
    {
        private readonly IComputerInfoLogger wrappedLogger;
        private readonly Func<bool> killSwitch;

        public ComputerInfoLoggerKillSwitchDecorator(IComputerInfoLogger wrappedLogger, Func<bool> killSwitch)
        {
            this.wrappedLogger = wrappedLogger;
            this.killSwitch = killSwitch;
        }

        public void LogComputerInfo()
        {
            if (!killSwitch())
            {
                wrappedLogger.LogComputerInfo();
            }
        }
    }
}
