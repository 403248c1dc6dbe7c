/*
 * Stand-in for SLCValidator and LicenseCheckResult of the maker's shared library
 * VideoOS.CommonUtility, the checker of software licence codes. The real code scheme is the
 * maker's and cannot be had, so this checker accepts no licence code.
 */
using System;

namespace VideoOS.CommonUtility
{
    /// <summary>
    /// The outcome of a licence code check.
    /// </summary>
    public enum LicenseCheckResult
    {
        /// <summary>The code is valid for the product.</summary>
        Valid = 0,
        /// <summary>The check itself failed.</summary>
        Internal = 1,
        /// <summary>The code belongs to another product.</summary>
        NotSameProduct = 2,
        /// <summary>The code is not a valid licence code.</summary>
        InvalidSLC = 3
    }

    /// <summary>
    /// Checks software licence codes (SLC).
    /// </summary>
    public static class SLCValidator
    {
        /// <summary>
        /// Checks a licence code for a product. No code is accepted: the result is Internal when
        /// no product code is given, else InvalidSLC; message then tells why.
        /// </summary>
        public static LicenseCheckResult CheckSLC(string slc, string productCode, ref string message)
        {
            if (string.IsNullOrEmpty(productCode))
            {
                message = "No product code given.";
                return LicenseCheckResult.Internal;
            }
            return LicenseCheckResult.InvalidSLC;
        }
    }
}
