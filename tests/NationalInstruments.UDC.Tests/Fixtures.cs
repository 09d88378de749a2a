/*
 * Shared test fixtures. TestSettings gives each test its own temporary folder and points
 * UDC_SETTINGS and the data variables at files inside it. RecordingLogger keeps every Log call as
 * a key/value pair for the assertions and ignores the session calls. UploadServerProcess starts
 * UploadServer.exe under mono on a free loopback port, waits until it reports that it is
 * listening, and kills it at Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using NationalInstruments.UDC.Core.Logging;
using Xunit;

// The stand-ins read their files from environment variables, which every test sets for itself.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NationalInstruments.UDC.Tests
{
    /// <summary>
    /// A folder of the test's own holding the settings file (UDC_SETTINGS) and the stand-ins' data
    /// files; removed again at Dispose.
    /// </summary>
    internal sealed class TestSettings : IDisposable
    {
        /// <summary>
        /// Every variable the fixture may set. Dispose clears all of them so nothing carries over
        /// into the next test.
        /// </summary>
        private static readonly string[] Variables = { "UDC_SETTINGS", "WMI_DATA", "SYSCFG_DATA" };

        internal TestSettings(string settings = "")
        {
            // A fresh GUID-named folder for each instance keeps tests from seeing each other's
            // files.
            Folder = Path.Combine(Path.GetTempPath(), "udc-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            SettingsPath = Path.Combine(Folder, "settings.ini");
            File.WriteAllText(SettingsPath, settings);
            // Clearing the data variables first means a test sees them only after its own UseData
            // call.
            Environment.SetEnvironmentVariable("WMI_DATA", null);
            Environment.SetEnvironmentVariable("SYSCFG_DATA", null);
            Environment.SetEnvironmentVariable("UDC_SETTINGS", SettingsPath);
        }

        internal string Folder { get; }
        internal string SettingsPath { get; }
        /// <summary>
        /// The directory where the tests expect Ceip logs to land when the settings file sits in
        /// Folder. The path is only computed here, not created.
        /// </summary>
        internal string LoggingDirectory => Path.Combine(Folder, "Ceip", "Logs");

        /// <summary>
        /// Writes the lines to a file named after the variable and points the variable at that
        /// file. Calling it again for the same variable overwrites the file.
        /// </summary>
        internal void UseData(string variable, params string[] lines)
        {
            var path = Path.Combine(Folder, variable);
            File.WriteAllLines(path, lines);
            Environment.SetEnvironmentVariable(variable, path);
        }

        public void Dispose()
        {
            foreach (var variable in Variables)
            {
                Environment.SetEnvironmentVariable(variable, null);
            }

            // The recursive delete also removes any logs, archives and uploads that a test wrote
            // under Folder.
            Directory.Delete(Folder, true);
        }
    }

    internal sealed class RecordingLogger : ILogger
    {
        internal List<KeyValuePair<string, string>> Records { get; } = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Single throws unless exactly one record has the key, so Value also asserts that the key
        /// was logged once.
        /// </summary>
        internal string Value(string key) => Records.Single(record => record.Key == key).Value;

        /// <summary>
        /// Returns the values in logging order, and none when the key was never logged.
        /// </summary>
        internal IEnumerable<string> Values(string key) => Records.Where(record => record.Key == key).Select(record => record.Value);

        public void Log(string key, string value) => Records.Add(new KeyValuePair<string, string>(key, value));

        /// <summary>
        /// The session and counter members do nothing, and DecodeValue returns its input unchanged.
        /// </summary>
        public void Start(string logType) { }
        public void LogSessionHeader(string clientId, string installLocation) { }
        public void AddCount(string key, int increment) { }
        public void SetCount(string key, int value) { }
        public void LogSessionFooter() { }
        public string DecodeValue(string encryptedText) => encryptedText;
        public void Dispose() { }
    }

    /// <summary>
    /// The upload server stand-in, run as its own process on a free loopback port.
    /// </summary>
    internal sealed class UploadServerProcess : IDisposable
    {
        private readonly Process process;

        internal UploadServerProcess(string folder)
        {
            Url = $"http://127.0.0.1:{FreePort()}/upload/";
            // Standard output is redirected so the constructor can read the server's first line.
            process = Process.Start(new ProcessStartInfo("mono", $"UploadServer.exe {Url} {folder}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            // Blocks until the server prints its first line and requires it to start with
            // Listening, so no test sends before the server is ready.
            Assert.StartsWith("Listening", process.StandardOutput.ReadLine());
        }

        internal string Url { get; }

        /// <summary>
        /// A loopback port that nothing listens on.
        /// </summary>
        internal static int FreePort()
        {
            // Port 0 lets the operating system pick an unused port. The listener is stopped at
            // once, so the returned number has no listener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Kills only a server that is still running. WaitForExit makes sure it has ended
            // before the test goes on to delete its folder.
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit();
            }
        }
    }
}
