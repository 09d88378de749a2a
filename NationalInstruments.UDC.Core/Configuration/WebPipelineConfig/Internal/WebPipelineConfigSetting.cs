namespace NationalInstruments.UDC.Core.Configuration.WebPipelineConfig.Internal
{
    /// <summary>
    /// One parsed web pipeline setting, as IConfig.WriteWebPipelineConfigSetting takes it.
    /// </summary>
    internal sealed class WebPipelineConfigSetting
    {
        internal WebPipelineConfigSetting(string configType, string key, string value)
        {
            ConfigType = configType;
            Key = key;
            Value = value;
        }

        internal string ConfigType { get; }
        internal string Key { get; }
        internal string Value { get; }
    }
}
