/*
 * Returns Linux operating system information as string key-value pairs.
 */
using System.Collections.Generic;

namespace NationalInstruments.UDC.Core.ComputerInfo.Wmi.Internal
{
    internal interface ILinuxInfo
    {
        IDictionary<string, string> GetLinuxOSInfo();
    }
}
