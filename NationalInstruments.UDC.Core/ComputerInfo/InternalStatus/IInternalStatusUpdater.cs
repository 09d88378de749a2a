/*
 * A single call that updates the computer's internal status.
 */
namespace NationalInstruments.UDC.Core.ComputerInfo.InternalStatus
{ 
    public interface IInternalStatusUpdater
    {
        void UpdateInternalStatus();
    }
}
