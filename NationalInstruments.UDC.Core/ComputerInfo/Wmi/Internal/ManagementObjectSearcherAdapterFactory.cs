/*
 * Builds searcher adapters from a WMI class name and a WHERE condition via SelectQuery; the
 * overload with a scope targets that namespace path through ManagementScope, the other uses the
 * default namespace. Callers dispose the returned adapter.
 */
using System.Management;

namespace NationalInstruments.UDC.Core.ComputerInfo.Wmi.Internal
{
    internal class ManagementObjectSearcherAdapterFactory : IManagementObjectSearcherAdapterFactory
    {
        public IManagementObjectSearcherAdapter Create(string table, string filter)
        {
            return new ManagementObjectSearcherAdapter(new SelectQuery(table, filter));
        }

        public IManagementObjectSearcherAdapter Create(string table, string filter, string scope)
        {
            return new ManagementObjectSearcherAdapter(
                new ManagementScope(scope), 
                new SelectQuery(table, filter));
        }
    }
}
