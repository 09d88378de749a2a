/*
 * Process exit codes: zero for success, negative values for mutex timeout or execution failure.
 */
namespace NationalInstruments.UDC.Core
{ 
    public enum ExitCode
    {
        Success = 0,
        MutexTimeout = -1,
        ExecutionFailure = -2,
    }
}
