/*
 * Low-level settings store behind IConfig. It reads and writes common or per-type string settings
 * and web pipeline config settings, and exposes the machine id, directories, CEIP flag and test
 * mode.
 */
namespace NationalInstruments.UDC.Core.Configuration.Internal
{ 
    internal interface IConfigAccessor
    {
        /// <summary>
        /// Reads here take no default value, unlike the matching IConfig reads.
        /// </summary>
        string ReadCommonSetting(string key);
        string ReadSetting(string configType, string key);
        void WriteCommonSetting(string key, string value);
        void WriteSetting(string configType, string key, string value);
        string GetMachineId();
        string GetAppDirectory();
        bool IsCeipEnabled();
        void EnableCeip(bool enable);
        string GetLoggingDirectory();
        void PurgeWebPipelineSettings();
        void WriteWebPipelineConfigSetting(string configType, string key, string value);
        void WriteWebPipelineConfigCommonSetting(string key, string value);
        /// <summary>
        /// Returns a raw int, while IConfig exposes the TestMode enum.
        /// </summary>
        int GetTestMode();
    }
}
