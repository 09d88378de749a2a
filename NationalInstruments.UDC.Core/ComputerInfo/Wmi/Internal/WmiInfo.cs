/*
 * Runs WMI SELECT queries and returns one named property per result row as strings. The searcher
 * is created from the factory, enumerated once, and disposed before the values are returned, so
 * callers hold only plain strings and no WMI objects.
 */
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.UDC.Core.ComputerInfo.Wmi.Internal
{
    internal sealed class WmiInfo : IWmiInfo
    {
        private readonly IManagementObjectSearcherAdapterFactory managementObjectSearcherAdapterFactory;

        public WmiInfo() : 
            this(new ManagementObjectSearcherAdapterFactory())
        {
        }

        internal WmiInfo(
            IManagementObjectSearcherAdapterFactory managementObjectSearcherAdapterFactory)
        {
            this.managementObjectSearcherAdapterFactory = managementObjectSearcherAdapterFactory;
        }

        public string GetWmiInfo(string table, string field)
        {
            // The full query still runs and every row is read; only the first value is kept, which
            // is null when there are no rows or the first row's property is null.
            return GetWmiInfoMultiple(table, field).FirstOrDefault();
        }

        public IEnumerable<string> GetWmiInfoMultiple(
            string table,
            string field,
            string filter = null,
            string scope = null)
        {
            IManagementObjectSearcherAdapter managementObjectSearcherAdapter;
            // Null and empty scope are treated alike and both use the default-namespace overload.
            if (string.IsNullOrEmpty(scope))
            {
                managementObjectSearcherAdapter = managementObjectSearcherAdapterFactory.Create(table, filter);
            }
            else
            {
                managementObjectSearcherAdapter = managementObjectSearcherAdapterFactory.Create(table, filter, scope);
            }

            var fieldValues = new List<string>();
            // Enumerates once into a list, so the query runs once and callers can enumerate the
            // result several times; the searcher is released once the list is full.
            using (managementObjectSearcherAdapter)
            {
                foreach (var managementBaseObject in managementObjectSearcherAdapter.Get())
                {
                    // The ?. makes a null property a null entry instead of throwing, so the list
                    // has exactly one entry per row; e.g. two rows, one without the property, give
                    // a list of a value and a null.
                    fieldValues.Add(managementBaseObject.GetPropertyValue(field)?.ToString());
                }
            }
            return fieldValues;
        }
    }
}
