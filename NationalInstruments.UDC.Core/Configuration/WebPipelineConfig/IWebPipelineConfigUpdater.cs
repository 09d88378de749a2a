/*
 * Updates a config from a web pipeline configuration URL.
 */
using System;

namespace NationalInstruments.UDC.Core.Configuration.WebPipelineConfig
{ 
    public interface IWebPipelineConfigUpdater
    {
        void Update(IConfig config, Uri webPipelineConfigUrl);
    }
}
