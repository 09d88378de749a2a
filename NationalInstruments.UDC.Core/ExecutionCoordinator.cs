/*
 * Runs a strategy once, or not at all when the general kill switch is on. Otherwise it holds the
 * strategy's named system mutex for the whole session, so two processes using the same name never
 * run at the same time. Inside the session, a native logger wrapped in a kill-switch decorator
 * records the start, a header, the process bitness and whatever the strategy logs. Any exception
 * becomes ExecutionFailure, and the footer and disposal always run.
 */
using System;
using System.Threading;
using NationalInstruments.UDC.Core.Logging;

namespace NationalInstruments.UDC.Core
{
    /// <summary>
    /// Runs one strategy inside a session of its own, under the strategy's named mutex.
    /// </summary>
    public sealed class ExecutionCoordinator
    {
        internal const string ProcessBitnessKey = "PROCESS_BITNESS";
        private static readonly TimeSpan MutexTimeout = TimeSpan.FromSeconds(5);

        private readonly ICoordinatorStrategy strategy;
        private readonly string processBitness;

        public ExecutionCoordinator(ICoordinatorStrategy strategy, string processBitness)
        {
            this.strategy = strategy;
            this.processBitness = processBitness;
        }

        public ExitCode Run()
        {
            // A run skipped by the kill switch reports Success, not a separate code.
            if (strategy.Config.GeneralKillSwitch)
            {
                return ExitCode.Success;
            }

            using (var mutex = new Mutex(false, strategy.GlobalMutexName))
            {
                // Waits at most five seconds for another holder. On timeout nothing is logged, and
                // ReleaseMutex is not reached because the mutex was never acquired.
                if (!mutex.WaitOne(MutexTimeout))
                {
                    return ExitCode.MutexTimeout;
                }

                try
                {
                    return RunSession();
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// The session's header and footer are written only when the strategy logs sessions.
        /// </summary>
        private ExitCode RunSession()
        {
            // The decorator is given the negation of ShouldLogSession as its condition for
            // silencing calls.
            ILogger logger = new LoggerKillSwitchDecorator(new NativeLogger(strategy.ApplicationType), () => !strategy.ShouldLogSession);
            try
            {
                logger.Start(strategy.Name);
                logger.LogSessionHeader(strategy.Name, strategy.Config.GetAppDirectory());
                logger.Log(ProcessBitnessKey, processBitness);
                return strategy.Run(logger);
            }
            catch (Exception e)
            {
                // The logged context holds the strategy name so failures from different strategies
                // can be told apart.
                logger.LogException($"{nameof(ExecutionCoordinator)}: {strategy.Name}", e);
                return ExitCode.ExecutionFailure;
            }
            finally
            {
                // This runs after both success and failure, and after the exception record, so the
                // footer comes last.
                logger.LogSessionFooter();
                logger.Dispose();
            }
        }
    }
}
