/*
 * Builds DirectXDetails from the Version value under SOFTWARE\Microsoft\DirectX in the
 * local-machine registry hive, read through an IRegistryInfo that the internal constructor lets
 * the caller replace.
 */
using NationalInstruments.UDC.Core.Helpers;

namespace NationalInstruments.UDC.Core.ComputerInfo.DirectX.Internal
{
    /// <summary>
    /// Reads the DirectX version from the machine's registry.
    /// </summary>
    internal sealed class DirectXInfo : IDirectXInfo
    {
        internal const string DirectXPath = @"SOFTWARE\Microsoft\DirectX";
        internal const string VersionValue = "Version";

        private readonly IRegistryInfo registryInfo;

        public DirectXInfo() : this(new RegistryInfo())
        {
        }

        internal DirectXInfo(IRegistryInfo registryInfo)
        {
            this.registryInfo = registryInfo;
        }

        public DirectXDetails GetDirectXDetails()
        {
            // Whatever GetRegistryValue returns, including its result for a missing key or value,
            // is stored unchanged as the version.
            return new DirectXDetails { Version = registryInfo.GetRegistryValue(Microsoft.Win32.Registry.LocalMachine, DirectXPath, VersionValue) };
        }
    }
}
