/*
 * Builds searcher adapters from a table and a filter, with an optional scope overload.
 */
namespace NationalInstruments.UDC.Core.ComputerInfo.Wmi.Internal
{
    internal interface IManagementObjectSearcherAdapterFactory
    {
        IManagementObjectSearcherAdapter Create(string table, string filter);
        IManagementObjectSearcherAdapter Create(string table, string filter, string scope);
    }
}
