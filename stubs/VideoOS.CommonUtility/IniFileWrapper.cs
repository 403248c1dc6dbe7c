/*
 * Stand-in for IniFileWrapper of the maker's shared library VideoOS.CommonUtility: reads and
 * writes values of an INI file ([section] lines and key=value lines), as the callers use it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VideoOS.CommonUtility
{
    /// <summary>
    /// Reads and writes values of one INI file. Section and key names match without regard to
    /// case; every write saves the file at once.
    /// </summary>
    public class IniFileWrapper
    {
        private readonly string _path;

        /// <summary>
        /// Creates a wrapper for the INI file at the given path (the file need not exist yet).
        /// </summary>
        public IniFileWrapper(string path)
        {
            if (path == null || path.Trim().Length == 0)
                throw new ArgumentException("No INI file path given", "path");
            _path = path;
        }

        /// <summary>
        /// The path of the INI file.
        /// </summary>
        public string Path
        {
            get { return _path; }
        }

        /// <summary>
        /// Returns the value of a key without the quotes around it, or defval when the file,
        /// section or key is missing.
        /// </summary>
        public string ReadValue(string section, string key, string defval)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, section, key);
            if (index < 0)
                return defval;
            string line = lines[index];
            string value = line.Substring(line.IndexOf('=') + 1).Trim();
            if (value.Length > 1 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
                value = value.Substring(1, value.Length - 2);
            return value;
        }

        /// <summary>
        /// Returns the value of a key as a number, or defval when it is missing or not a number.
        /// </summary>
        public int ReadIntValue(string section, string key, int defval)
        {
            int value;
            string text = ReadValue(section, key, null);
            if (text != null && int.TryParse(text, out value))
                return value;
            return defval;
        }

        /// <summary>
        /// Sets the value of a key, adding the key and its section when missing.
        /// </summary>
        public void WriteValue(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            string entry = key + "=" + value;
            int index = FindKey(lines, section, key);
            if (index >= 0)
            {
                lines[index] = entry;
            }
            else
            {
                int start = FindSection(lines, section);
                if (start < 0)
                {
                    if (lines.Count > 0 && lines[lines.Count - 1].Trim().Length > 0)
                        lines.Add("");
                    lines.Add("[" + section + "]");
                    lines.Add(entry);
                }
                else
                {
                    // After the section's last key (blank lines before the next section stay below).
                    int last = start;
                    for (int i = start + 1; i < lines.Count && !IsSection(lines[i]); i++)
                    {
                        if (lines[i].Trim().Length > 0)
                            last = i;
                    }
                    lines.Insert(last + 1, entry);
                }
            }
            string folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(_path));
            Directory.CreateDirectory(folder);
            File.WriteAllLines(_path, lines.ToArray(), Encoding.Default);
        }

        /// <summary>
        /// Sets the value of a key to a number.
        /// </summary>
        public void WriteValue(string section, string key, int value)
        {
            WriteValue(section, key, value.ToString());
        }

        private List<string> ReadLines()
        {
            if (!File.Exists(_path))
                return new List<string>();
            return new List<string>(File.ReadAllLines(_path, Encoding.Default));
        }

        private static bool IsSection(string line)
        {
            string text = line.Trim();
            return text.StartsWith("[") && text.EndsWith("]");
        }

        private static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (IsSection(text) && string.Compare(text.Substring(1, text.Length - 2).Trim(), section, true) == 0)
                    return i;
            }
            return -1;
        }

        private static int FindKey(List<string> lines, string section, string key)
        {
            int start = FindSection(lines, section);
            if (start < 0)
                return -1;
            for (int i = start + 1; i < lines.Count && !IsSection(lines[i]); i++)
            {
                string text = lines[i].Trim();
                int equals = text.IndexOf('=');
                if (text.StartsWith(";") || equals <= 0)
                    continue;
                if (string.Compare(text.Substring(0, equals).Trim(), key, true) == 0)
                    return i;
            }
            return -1;
        }
    }
}
