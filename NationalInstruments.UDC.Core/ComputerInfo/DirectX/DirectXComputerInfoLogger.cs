/*
 * Reads the DirectX details through an IDirectXInfo and logs them as one JSON record under
 * DIRECTX_INFO. The public constructor supplies the registry-backed reader, and the internal one
 * accepts any other reader.
 */
using System;
using NationalInstruments.UDC.Core.ComputerInfo.DirectX.Internal;
using NationalInstruments.UDC.Core.Logging;

namespace NationalInstruments.UDC.Core.ComputerInfo.DirectX
{
    /// <summary>
    /// Logs the DirectX details.
    /// </summary>
    public sealed class DirectXComputerInfoLogger : IComputerInfoLogger
    {
        internal const string DirectXInfoKey = "DIRECTX_INFO";

        private readonly ILogger logger;
        private readonly IDirectXInfo directXInfo;

        public DirectXComputerInfoLogger(ILogger logger) : this(logger, new DirectXInfo())
        {
        }

        internal DirectXComputerInfoLogger(ILogger logger, IDirectXInfo directXInfo)
        {
            this.logger = logger;
            this.directXInfo = directXInfo;
        }

        public void LogComputerInfo()
        {
            // A failure while reading the details or serializing them becomes an exception record
            // and is not thrown to the caller.
            try
            {
                logger.LogJson(DirectXInfoKey, directXInfo.GetDirectXDetails());
            }
            catch (Exception e)
            {
                logger.LogException($"{nameof(DirectXComputerInfoLogger)}: LogComputerInfo", e);
            }
        }
    }
}
