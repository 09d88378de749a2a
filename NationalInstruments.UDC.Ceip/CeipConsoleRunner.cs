/*
 * Entry point that reads the process bitness from the command-line arguments, runs an
 * ExecutionCoordinator with the CEIP strategy and returns its result as the process exit code.
 */
using NationalInstruments.UDC.Ceip.Internal;
using NationalInstruments.UDC.Core;
using NationalInstruments.UDC.Core.Helpers;

namespace NationalInstruments.UDC.Ceip
{
  public static class CeipConsoleRunner
  {
    public static int Main(string[] args)
    {
      var processBitness = ConsoleRunnerHelper.GetProcessBitness(args);
      var coordinator = new ExecutionCoordinator(new CeipCoordinatorStrategy(), processBitness);
      return (int)coordinator.Run();
    }
  }
}
