/*
 * Describes one application run: its type, its name, its global mutex name, its config, and
 * whether to log a session. Run takes a logger and returns an ExitCode.
 */
using NationalInstruments.UDC.Core.Configuration;
using NationalInstruments.UDC.Core.Logging;

namespace NationalInstruments.UDC.Core
{ 
    public interface ICoordinatorStrategy
    {
        UdcApplicationType ApplicationType { get; }
        string GlobalMutexName { get; }
        string Name { get; }
        bool ShouldLogSession { get; }
        IConfig Config { get; }
        ExitCode Run(ILogger udcLogger);
    }
}
