/*
 * Turns strings into lowercase hexadecimal SHA-1 digests of their UTF-8 bytes, either one value at
 * a time or over a sequence where each item goes through the single-value overload.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace NationalInstruments.UDC.Core.Helpers.Internal
{
    internal static class Obfuscator
    {
        /// <summary>
        /// Hash a value for anonymity.
        /// </summary>
        /// <param name="value">Value to be hashed.</param>
        /// <returns>Hashed value</returns>
        internal static string Obfuscate(string value)
        {
            // Null and empty input both map to an empty string rather than to the digest of zero
            // bytes.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            using (var sha1 = SHA1.Create())
            {
                var hashedBytes = sha1.ComputeHash(Encoding.UTF8.GetBytes(value));
                var hashedValue = new StringBuilder();
                for (var i = 0; i < hashedBytes.Length; i++)
                {
                    // Each byte becomes exactly two lowercase hex digits, so the 20-byte SHA-1
                    // digest yields a 40-character string.
                    hashedValue.Append(hashedBytes[i].ToString("x2", CultureInfo.InvariantCulture));
                }
                return hashedValue.ToString();
            }
        }

        internal static IEnumerable<string> Obfuscate(IEnumerable<string> values)
        {
            var result = new List<string>();
            foreach (var value in values)
            {
                result.Add(Obfuscate(value));
            }

            return result;
        }
    }
}
