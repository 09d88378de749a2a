/*
 * Gets DirectX details for the computer as one DirectXDetails result.
 */
namespace NationalInstruments.UDC.Core.ComputerInfo.DirectX.Internal
{ 
    internal interface IDirectXInfo
    {
        DirectXDetails GetDirectXDetails();
    }
}
