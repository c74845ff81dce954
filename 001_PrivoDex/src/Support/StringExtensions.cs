using System;

namespace PrivoDex.Support {
    internal static class StringExtensions {
        /// <summary>
        /// Determines how many sequential characters, starting at -startIndex-,
        ///  are not contained in the CharSet (which is also a string).
        /// The -maxLength- parameter optionally restricts the span length.
        /// </summary>
        /// <param name="s">Source string</param>
        /// <param name="charSet">All of the characters that, if present, end the span.</param>
        /// <param name="startIndex">Start point of the span.</param>
        /// <param name="maxLength">The longest span possible.</param>
        /// <returns>The length of the span, at most -maxLength-.</returns>
        public static int ContraSpanLength(this string s, string charSet, int startIndex, int maxLength = int.MaxValue) {
            // Clamped so the scan never passes the end of s; a startIndex at or past the end gives
            // 0. Example: in "ab\ncd" with charSet "\r\n", starting from 0, the result is 2.
            maxLength = Math.Min(maxLength, s.Length - startIndex);
            var endIndex = startIndex + maxLength;
            var index = startIndex;
            for (; index < endIndex && charSet.IndexOf(s[index]) == -1; index++) { }
            return index - startIndex;
        }
    }
}
