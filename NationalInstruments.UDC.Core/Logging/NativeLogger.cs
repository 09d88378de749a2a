using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using NationalInstruments.UDC.Core.Configuration;

namespace NationalInstruments.UDC.Core.Logging
{
    /// <summary>
    /// Writes one application's sessions into its logging directory, one file a session with one
    /// key=value line a record. The session is held in memory and written whole at Dispose, so
    /// the zipper never takes a half-written session.
    /// </summary>
    public sealed class NativeLogger : ILogger
    {
        internal const string LogExtension = ".log";

        private readonly IConfig config;
        private readonly StringBuilder session = new StringBuilder();
        private readonly Dictionary<string, int> counts = new Dictionary<string, int>();
        private string logType;
        private bool started;

        public NativeLogger(UdcApplicationType applicationType)
        {
            config = new Config(applicationType);
        }

        public void Start(string logType)
        {
            this.logType = logType;
            session.Clear();
            counts.Clear();
            started = true;
        }

        public void LogSessionHeader(string clientId, string installLocation)
        {
            Log("CLIENT_ID", clientId);
            Log("INSTALL_LOCATION", installLocation);
            Log("MACHINE_ID", config.GetMachineId());
            Log("START_TIME", DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
        }

        public void Log(string key, string value)
        {
            session.Append(key).Append('=').Append(value).Append('\n');
        }

        public void AddCount(string key, int increment)
        {
            counts.TryGetValue(key, out var count);
            counts[key] = count + increment;
        }

        public void SetCount(string key, int value)
        {
            counts[key] = value;
        }

        public void LogSessionFooter()
        {
            foreach (var count in counts)
            {
                Log(count.Key, count.Value.ToString(CultureInfo.InvariantCulture));
            }

            Log("END_TIME", DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Values are written as they are given, so there is nothing to decode.
        /// </summary>
        public string DecodeValue(string encryptedText)
        {
            return encryptedText;
        }

        public void Dispose()
        {
            if (!started)
            {
                return;
            }

            started = false;
            var directory = config.GetLoggingDirectory();
            Directory.CreateDirectory(directory);
            var name = string.IsNullOrEmpty(logType) ? "session" : logType;
            File.WriteAllText(Path.Combine(directory, $"{name}_{DateTime.UtcNow:yyyyMMddHHmmssfff}_{Guid.NewGuid():N}{LogExtension}"), session.ToString());
        }
    }
}
