using System.Runtime.CompilerServices;

namespace NationalInstruments.UDC.Core.Helpers
{
    /// <summary>
    /// Utility class to help with hash codes.
    /// </summary>
    public static class HashCodeHelper
    {
        /// <summary>
        /// Combines two hash codes, ie. from multiple members.
        /// </summary>
        /// <param name="hashCode1">The first hash code.</param>
        /// <param name="hashCode2">The second hash code.</param>
        /// <returns>The combination of two hash codes.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int CombineHashCodes(int? hashCode1, int? hashCode2)
        {
            // Null members hash as 0, so a null and a member whose hash is 0 combine identically.
            return CombineHashCodes(ToInt32(hashCode1), ToInt32(hashCode2));
        }

        /// <summary>
        /// Combines two hash codes, ie. from multiple members.
        /// </summary>
        /// <param name="hashCode1">The first hash code.</param>
        /// <param name="hashCode2">The second hash code.</param>
        /// <returns>The combination of two hash codes.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int CombineHashCodes(int hashCode1, int hashCode2)
        {
            // Shift binds tighter than +, and + tighter than ^, so this is ((h1 * 33) ^ h2) with
            // unchecked wraparound; order matters, swapping arguments gives a different result.
            return (hashCode1 << 5) + hashCode1 ^ hashCode2;
        }

        /// <summary>
        /// Converts a null value to 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static int ToInt32(int? hashCode)
        {
            // Example: null becomes 0, and Combine(0, 7) returns 7.
            return hashCode ?? 0;
        }
    }
}
