/*
 * Reads values from the Windows registry for IRegistryInfo, opening keys under a caller-supplied
 * hive and disposing each opened key once it has been read. A missing key or value comes back as
 * an empty string instead of null.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace NationalInstruments.UDC.Core.Helpers
{
    internal sealed class RegistryInfo : IRegistryInfo
    {
        public string GetRegistryValue(RegistryKey registryHive, string registryPath, string registryValue)
        {
            using (RegistryKey subkey = registryHive.OpenSubKey(registryPath))
            {
                return GetRegistryValue(subkey, registryValue);
            }
        }

        public IEnumerable<string> GetRegistryValuesUnderSubPath(RegistryKey registryHive, string registrySubPath, string registryValue)
        {
            var values = new List<string>();
            using (var subpathKey = registryHive.OpenSubKey(registrySubPath))
            {
                // A missing sub path yields an empty list.
                if (subpathKey != null)
                {
                    var subKeyNames = subpathKey.GetSubKeyNames();
                    foreach (var subKeyName in subKeyNames)
                    {
                        using (var subkey = subpathKey.OpenSubKey(subKeyName))
                        {
                            // Adds one entry per child key, in GetSubKeyNames order. A child that
                            // lacks the value, or opens as null, adds an empty string, so the
                            // count matches the number of child keys.
                            values.Add(GetRegistryValue(subkey, registryValue));
                        }
                    }
                }
            }
            
            return values;
        }

        public bool DoesRegistryPathExist(RegistryKey registryHive, string registryPath)
        {
            using (var subkey = registryHive.OpenSubKey(registryPath))
            {
                return subkey != null;
            }
        }

        private string GetRegistryValue(RegistryKey subkey, string registryValue)
        {
            if (subkey != null)
            {
                // A value that exists is converted with ToString, so non-string registry types
                // such as DWORD come back as text.
                return subkey.GetValue(registryValue)?.ToString() ?? string.Empty;
            }

            return string.Empty;
        }
    }
}
