/*
 * Wraps another logger so that the session header and footer are written only while the supplied
 * delegate returns false.
 */
using System;

namespace NationalInstruments.UDC.Core.Logging
{
    public class LoggerKillSwitchDecorator : LoggerDecorator
    {
        /// <summary>
        /// This is called again on each header or footer call, not once at construction, so its
        /// answer can change while the program runs.
        /// </summary>
        private readonly Func<bool> killSwitch;

        public LoggerKillSwitchDecorator(ILogger wrappedLogger, Func<bool> killSwitch)
        {
            this.WrappedLogger = wrappedLogger;
            this.killSwitch = killSwitch;
        }

        public override void LogSessionFooter()
        {
            if (!killSwitch())
            {
                base.LogSessionFooter();
            }
        }

        public override void LogSessionHeader(string clientId, string installLocation)
        {
            if (!killSwitch())
            {
                base.LogSessionHeader(clientId, installLocation);
            }
        }
    }
}
