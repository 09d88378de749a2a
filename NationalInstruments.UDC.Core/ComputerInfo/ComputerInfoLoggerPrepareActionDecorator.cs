/*
 * Wraps another computer-info logger so that a given action runs immediately before each of its
 * writes, on every call and not just the first.
 */
using System;

namespace NationalInstruments.UDC.Core.ComputerInfo
{
    /// <summary>
    /// Runs the prepare step just before the wrapped logger writes.
    /// </summary>
    public sealed class ComputerInfoLoggerPrepareActionDecorator : IComputerInfoLogger
    {
        private readonly IComputerInfoLogger wrappedLogger;
        private readonly Action prepare;

        public ComputerInfoLoggerPrepareActionDecorator(IComputerInfoLogger wrappedLogger, Action prepare)
        {
            this.wrappedLogger = wrappedLogger;
            this.prepare = prepare;
        }

        public void LogComputerInfo()
        {
            // If prepare throws, the wrapped logger is never called and the exception reaches the
            // caller.
            prepare();
            wrappedLogger.LogComputerInfo();
        }
    }
}
