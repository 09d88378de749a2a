/*
 * Decides the internal status by pinging a configured server. A successful reply within three
 * seconds gives Internal and any other reply gives External, while a missing server or a ping that
 * throws keeps the status the caller passed in.
 */
using System;
using System.Net.NetworkInformation;

namespace NationalInstruments.UDC.Core.ComputerInfo.InternalStatus.Internal
{
    /// <summary>
    /// Tells the inside of the network from the outside by whether the server answers a ping.
    /// </summary>
    internal sealed class InternalStatusChecker : IInternalStatusChecker
    {
        private const int PingTimeoutMs = 3000;

        public string GetInternalStatus(string serverToPing, string currentStatus)
        {
            if (string.IsNullOrEmpty(serverToPing))
            {
                return currentStatus;
            }

            try
            {
                using (var ping = new Ping())
                {
                    // A timeout comes back as a non-success status rather than an exception, so it
                    // yields External.
                    return ping.Send(serverToPing, PingTimeoutMs).Status == IPStatus.Success
                        ? InternalStatusConstants.Internal
                        : InternalStatusConstants.External;
                }
            }
            catch (Exception)
            {
                return currentStatus;
            }
        }
    }
}
