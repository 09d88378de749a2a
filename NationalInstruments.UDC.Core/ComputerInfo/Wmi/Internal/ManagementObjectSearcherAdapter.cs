using System;
using System.Collections.Generic;
using System.Management;

namespace NationalInstruments.UDC.Core.ComputerInfo.Wmi.Internal
{
    /// <summary>
    /// Wraps ManagementObjectSearcher so that queries can be substituted; the adapter owns the
    /// searcher and disposes it.
    /// </summary>
    internal sealed class ManagementObjectSearcherAdapter : IManagementObjectSearcherAdapter, IDisposable
    {
        private ManagementObjectSearcher wrappedManagementObjectSearcher;

        public ManagementObjectSearcherAdapter(ObjectQuery query)
        {
            wrappedManagementObjectSearcher = new ManagementObjectSearcher(query);
        }

        public ManagementObjectSearcherAdapter(ManagementScope scope, ObjectQuery query)
        {
            wrappedManagementObjectSearcher = new ManagementObjectSearcher(scope, query);
        }

        public IEnumerable<IManagementBaseObjectAdapter> Get()
        {
            // Runs lazily: the WMI query executes only when the result is enumerated, and again on
            // each enumeration; each result collection is released when its enumeration ends.
            using (var managementObjectCollection = wrappedManagementObjectSearcher.Get())
            {
                foreach(ManagementBaseObject managementBaseObject in managementObjectCollection)
                {
                    yield return new ManagementBaseObjectAdapter(managementBaseObject);
                }
            }
        }

        public void Dispose()
        {
            wrappedManagementObjectSearcher.Dispose();
        }
    }
}
