/*
 * Parses a Linux os-release file, read through IFileHelper from a fixed Z: drive path, into
 * key/value pairs. Each line is split at its first "=" into a trimmed key and a value with spaces
 * and surrounding double quotes removed; lines lacking either part are skipped.
 */
using System.Collections.Generic;
using NationalInstruments.UDC.Core.Helpers;

namespace NationalInstruments.UDC.Core.ComputerInfo.Wmi.Internal
{
    internal sealed class LinuxInfo : ILinuxInfo
    {
        private const string OsInfoPath = @"Z:\etc\os-release";
        private readonly IFileHelper fileHelper;
        private const int MaxTokens = 2;
        private readonly string[] splitCharacter = new[] { "=" };

        public LinuxInfo() :
            this(new FileHelper())
        {
        }

        internal LinuxInfo(IFileHelper fileHelper)
        {
            this.fileHelper = fileHelper;
        }
        
        public IDictionary<string,string> GetLinuxOSInfo()
        {
            var osInfo = new Dictionary<string, string>();
                
            foreach (var currentLine in fileHelper.ReadFile(OsInfoPath))
            {
                // The two-token limit keeps any later "=" inside the value; RemoveEmptyEntries
                // turns lines like "KEY=" or "=x" into one token, so they fail the length check
                // below.
                var data = currentLine.Split(splitCharacter, MaxTokens, System.StringSplitOptions.RemoveEmptyEntries);
                if (data.Length == MaxTokens)
                {
                    var key = data[0].Trim();
                    var value = data[1].Trim().Trim('"');
                    // Add throws on a repeated key, so one duplicate line aborts the whole parse
                    // and no dictionary is returned.
                    osInfo.Add(key, value);
                }
            }

            return osInfo;
        }
    }
}
