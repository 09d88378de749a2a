using System.Collections.Generic;
using System.Drawing;

namespace NationalInstruments.UDC.Core.ComputerInfo.Monitor.Internal
{
    /// <summary>
    /// Wrapper over the display queries so they can be replaced in tests.
    /// </summary>
    internal interface IMonitorInfo
    {
        int GetMonitorCount();
        IEnumerable<string> GetMonitorResolutions();
        Rectangle GetPrimaryMonitorResolution();
    }
}
