/*
 * Logs a session under a log type: a header with client id and install location, key-value
 * entries, counters, and a footer.
 */
namespace NationalInstruments.UDC.Core.Logging
{ 
    public interface ILogger
    {
        void Start(string logType);
        void LogSessionHeader(string clientId, string installLocation);
        void Log(string key, string value);
        /// <summary>
        /// AddCount adds an increment to a counter, while SetCount overwrites it.
        /// </summary>
        void AddCount(string key, int increment);
        void SetCount(string key, int value);
        void LogSessionFooter();
        string DecodeValue(string encryptedText);
        void Dispose();
    }
}
