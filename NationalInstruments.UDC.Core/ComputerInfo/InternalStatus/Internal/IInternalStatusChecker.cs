/*
 * Checks internal status, which is returned as a string, and defines the three status strings
 * Internal, External and Unknown.
 */
namespace NationalInstruments.UDC.Core.ComputerInfo.InternalStatus.Internal
{
    internal interface IInternalStatusChecker
    {
        /// <summary>
        /// Takes the server to ping and the current status value.
        /// </summary>
        string GetInternalStatus(string serverToPing, string currentStatus);
    }

    internal static class InternalStatusConstants
    {
        internal const string Internal = "Internal";
        internal const string External = "External";
        internal const string Unknown = "Unknown";
    }
}
