using System.Collections.Generic;
using Microsoft.Win32;

namespace NationalInstruments.UDC.Core.Helpers
{
    /// <summary>
    /// Wrapper over registry reads so they can be replaced in tests.
    /// </summary>
    internal interface IRegistryInfo
    {
        string GetRegistryValue(RegistryKey registryHive, string registryPath, string registryValue);
        IEnumerable<string> GetRegistryValuesUnderSubPath(RegistryKey registryHive, string registrySubPath, string registryValue);
        bool DoesRegistryPathExist(RegistryKey registryHive, string registryPath);
    }
}
