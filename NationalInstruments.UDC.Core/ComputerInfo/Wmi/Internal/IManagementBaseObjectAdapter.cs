/*
 * Reads one named property from a wrapped object and returns the value as an untyped object.
 */
namespace NationalInstruments.UDC.Core.ComputerInfo.Wmi.Internal
{
    internal interface IManagementBaseObjectAdapter
    {
        object GetPropertyValue(string propertyName);
    }
}
