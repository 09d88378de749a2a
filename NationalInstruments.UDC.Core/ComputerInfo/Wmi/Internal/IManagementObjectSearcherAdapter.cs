using System;
using System.Collections.Generic;

namespace NationalInstruments.UDC.Core.ComputerInfo.Wmi.Internal
{
    /// <summary>
    /// Wrapper over a WMI searcher; Get yields one adapter per matching row. Disposing it releases
    /// the searcher.
    /// </summary>
    internal interface IManagementObjectSearcherAdapter : IDisposable
    {
        IEnumerable<IManagementBaseObjectAdapter> Get();
    }
}
