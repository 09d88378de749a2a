using System.Collections.Generic;

namespace NationalInstruments.UDC.Core.ComputerInfo.Wmi.Internal
{
    /// <summary>
    /// Wrapper over a WMI searcher; Get yields one adapter per matching row.
    /// </summary>
    internal interface IManagementObjectSearcherAdapter
    {
        IEnumerable<IManagementBaseObjectAdapter> Get();
    }
}
