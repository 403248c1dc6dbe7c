/*
 * Reads and writes values below HKEY_LOCAL_MACHINE (under Mono the registry lives in files; see
 * MONO_REGISTRY_PATH). Reads never throw: a missing key or value gives the default.
 */
using System;
using Microsoft.Win32;

namespace VideoOS.Transact.Util
{
    /// <summary>
    /// Access to values below HKEY_LOCAL_MACHINE; keys are given as paths such as
    /// "SOFTWARE\Transact".
    /// </summary>
    public static class RegistryTools
    {
        /// <summary>
        /// Returns a value as text, or defaultValue when the key or value is missing or cannot be
        /// read.
        /// </summary>
        public static string ReadRegistryValue(string key, string name, string defaultValue)
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key))
                {
                    object value = regKey == null ? null : regKey.GetValue(name);
                    return value == null ? defaultValue : value.ToString();
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Writes a value as text, creating the key when missing.
        /// </summary>
        public static void WriteRegistryValue(string key, string name, string value)
        {
            using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(key))
            {
                regKey.SetValue(name, value == null ? string.Empty : value);
                regKey.Flush();
            }
        }

        /// <summary>
        /// Removes a value; returns false when the key or value was missing or could not be
        /// removed.
        /// </summary>
        public static bool RemoveRegistryValue(string key, string name)
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key, true))
                {
                    if (regKey == null || regKey.GetValue(name) == null)
                        return false;
                    regKey.DeleteValue(name);
                    regKey.Flush();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the names of the subkeys of a key, or an empty array when it is missing.
        /// </summary>
        public static string[] GetRegistrySubKeys(string key)
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key))
                    return regKey == null ? new string[0] : regKey.GetSubKeyNames();
            }
            catch
            {
                return new string[0];
            }
        }
    }
}
