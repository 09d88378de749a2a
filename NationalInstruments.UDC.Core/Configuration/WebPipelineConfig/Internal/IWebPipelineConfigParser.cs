/*
 * Parses a config blob string into a sequence of web pipeline config settings.
 */
using System.Collections.Generic;

namespace NationalInstruments.UDC.Core.Configuration.WebPipelineConfig.Internal
{
    internal interface IWebPipelineConfigParser
    {
        IEnumerable<WebPipelineConfigSetting> Parse(string configBlob);
    }
}
