/*
 * Checks password strength: the password must have at least six characters and use at least three
 * of four character classes: lower case, upper case, numeric, and anything not a letter or digit.
 */
using System;

namespace VideoOs.Transact.Installer
{
    /// <summary>
    /// Simple implementation of checking password complexity.
    /// </summary>
    public static class PasswordComplexity
    {
        /// <summary>
        /// Method implementing the check.
        /// </summary>
        /// <param name="password"></param>
        /// <returns>True if passwort conform to complexity rules.</returns>
        public static bool IsComplex(string password)
        {
            // A null password throws here, because Length is read before anything else.
            if (password.Length < 6)
                return false;
            bool lower = false;
            bool upper = false;
            bool number = false;
            bool extra = false;

            char[] characters = password.ToCharArray();
            foreach (char c in characters)
            {
                if (Char.IsLower(c))
                    lower = true;
                if (Char.IsUpper(c))
                    upper = true;
                // IsNumber also accepts numeric characters such as fractions. Because
                // IsLetterOrDigit does not treat those as digits, one such character sets both
                // number and extra.
                if (Char.IsNumber(c))
                    number = true;
                if (!Char.IsLetterOrDigit(c))
                    extra = true;
            }
            int count = 0;
            if (lower)
                count++;
            if (upper)
                count++;
            if (number)
                count++;
            if (extra)
                count++;
            // For example, "abc123" gives lower and number, a count of 2, so it fails. "Abc123"
            // adds upper, a count of 3, so it passes.
            if (count > 2)
                return true;
            return false;
        }
    }
}
