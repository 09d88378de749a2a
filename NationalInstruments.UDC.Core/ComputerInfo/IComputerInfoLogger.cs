/*
 * A single call that logs the computer's information.
 */
namespace NationalInstruments.UDC.Core.ComputerInfo
{
    public interface IComputerInfoLogger
    {
        void LogComputerInfo();
    }
}
