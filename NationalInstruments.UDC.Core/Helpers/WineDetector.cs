using Microsoft.Win32;

namespace NationalInstruments.UDC.Core.Helpers
{
    internal sealed class WineDetector
    {
        // WineRegistryPath should be "Software\Wine" according to Wine Docs: https://gitlab.winehq.org/wine/wine/-/blob/master/documentation/environment-variables.md
        // Under that location will be a "Version" string value that contains the version of wine being ran, for example: 7.17.
        // If wine is successfully installed on linux the registry path will exist, but the value can be empty.
        internal const string WineRegistryPath = @"Software\Wine";
        /// <summary>
        /// Injected so the check can be tested without a real registry.
        /// </summary>
        private readonly IRegistryInfo registryInfo;

        public WineDetector(IRegistryInfo registryInfo)
        {
            this.registryInfo = registryInfo;
        }

        /// <summary>
        /// Existence of the key alone decides the result, since the version value may be empty
        /// under a working install.
        /// </summary>
        public bool CheckUnderWine()
        {
            return registryInfo.DoesRegistryPathExist(Registry.LocalMachine, WineRegistryPath);
        }
    }
}
