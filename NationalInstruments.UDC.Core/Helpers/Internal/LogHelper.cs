using System.Collections.Generic;

namespace NationalInstruments.UDC.Core.Helpers.Internal
{
    internal static class LogHelper
    {
        /// <summary>
        /// This method is for releases prior to 21.5 to ensure that the formatting of the log messages is the same.
        /// </summary>
        /// <param name="items">List to be formatted/converted from list to string.</param>
        /// <returns>Formatted string for the specified items.</returns>
        internal static string LegacyFormatList(IEnumerable<string> items)
        {
            // Example: ["a","b"] gives "(a,b)"; an empty sequence gives "()". No spaces after
            // commas.
            return $"({string.Join(",", items)})";
        }
        
        /// <summary>
        /// This method is for releases prior to 21.5 to ensure that the formatting of the log messages is the same.
        /// </summary>
        /// <param name="dictionary">Dictionary to be formatted/converted from list to string.</param>
        /// <returns>Formatted string for the specified items.</returns>
        internal static string LegacyFormatDictionary(IDictionary<string, string> dictionary)
        {
            // An empty dictionary yields an empty string.
            var legacyFormattedString = string.Empty;
            foreach (var kvp in dictionary)
            {
                // Every pair ends with ';', including the last: {a:1,b:2} gives "a=1;b=2;". Entry
                // order follows the dictionary's enumeration order.
                legacyFormattedString += $"{kvp.Key}={kvp.Value};";
            }

            return legacyFormattedString;
        }
    }
}
