/*
 * Stand-in for the download manager's (a host program) string library SSCMStringLibrary: the
 * display texts of groups, products and pages. The stand-in holds no translations: a text is its
 * key in every culture.
 */
using System;
using System.Globalization;

namespace SSCMStringLibrary
{
    /// <summary>
    /// Display texts of groups, products and pages for a component's language, in a culture.
    /// </summary>
    public static class SSCMStringLibrary
    {
        /// <summary>
        /// The title of a group.
        /// </summary>
        public static string GetGroupStringSingle(string group, string language, CultureInfo culture)
        {
            return Text(group, language, culture);
        }

        /// <summary>
        /// The title of a product of a group.
        /// </summary>
        public static string GetProductString(string group, string product, string language, CultureInfo culture)
        {
            return Text(product, language, culture);
        }

        /// <summary>
        /// The description of a group.
        /// </summary>
        public static string GetGroupDescriptionString(string group, string language, CultureInfo culture)
        {
            return Text(group, language, culture);
        }

        /// <summary>
        /// The header of a page of a system.
        /// </summary>
        public static string GetPageHeaderString(string systemId, string name, string language, CultureInfo culture)
        {
            return Text(name, language, culture);
        }

        private static string Text(string key, string language, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("No string key given");
            return key;
        }
    }
}
