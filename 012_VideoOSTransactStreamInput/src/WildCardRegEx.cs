using System;
using System.Text.RegularExpressions;

namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// Utitility class for converting search patterns to regular expressions
    /// </summary>
    public class WildCardRegEx
    {
        /// <summary>
        /// Create a regular expression from a wildcard search pattern
        /// </summary>
        /// <param name="pattern">Escaped regex pattern</param>
        /// <returns></returns>
        public static string WildcardToRegex(string pattern)
        {
            // Escaping first makes every character literal. Only the escaped wildcard forms are
            // then turned back into regex.
            string result = Regex.Escape(pattern);
            // "*" matches any run of characters, "?" matches one character, and "#" matches one
            // digit. For example "A?#*" becomes "A.\d.*".
            result = result.Replace("\\*", ".*");
            result = result.Replace("\\?", ".");
            result = result.Replace("\\#", "\\d");

            return result;
        }

        /// <summary>
        /// Substitue * by ?
        /// </summary>
        /// <param name="pattern">Mask pattern</param>
        /// <returns></returns>
        public static string Transact10StyleToWildCard(string pattern)
        {
            // Each "*" becomes a single-character wildcard here, unlike the any-length "*" in
            // WildcardToRegex.
            string result = pattern.Replace("*", "?");
            return result;
        }
        /// <summary>
        /// Convert Transact 1.0 style regular expression to Regex
        /// </summary>
        /// <param name="pattern">Transact 1.0 style regular expression</param>
        /// <returns>String containing Regex</returns>
        public static string Transact10StyleToRegEx(string pattern)
        {
            string result = Transact10StyleToWildCard(pattern);
            return WildcardToRegex(result);
        }
        private WildCardRegEx()
        { }
    }
}
