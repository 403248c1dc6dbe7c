/*
 * Stand-in for the download manager's (a host program) library SSCMPluginInstallHelper: installs
 * a client plug-in straight into the plug-in folder where no download manager is installed. Each
 * plug-in gets a folder of its own (named after it) in the folder that the environment variable
 * SSCM_PLUGIN_FOLDER names, else Plugins under the user's application data; its plug-in XML file
 * there is its registration.
 */
using System;
using System.IO;
using System.Xml;

namespace SSCMPluginInstallHelper
{
    /// <summary>
    /// Installs and removes client plug-ins in the plug-in folder.
    /// </summary>
    public static class SSCMPluginInstallHelper
    {
        /// <summary>
        /// Installs a plug-in: writes its plug-in XML (fileName) and copies its configuration file and
        /// referenced file into the plug-in's folder.
        /// </summary>
        public static void InstallPlugin(XmlNode plugins, string id, string referencedFile, string pluginConfiguration, string name, string fileName)
        {
            string folder = Folder(name);
            Directory.CreateDirectory(folder);
            File.Copy(pluginConfiguration, Path.Combine(folder, Path.GetFileName(pluginConfiguration)), true);
            if (File.Exists(referencedFile))
                File.Copy(referencedFile, Path.Combine(folder, Path.GetFileName(referencedFile)), true);
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(folder, fileName), new XmlWriterSettings { Indent = true }))
            {
                plugins.WriteTo(writer);
            }
        }

        /// <summary>
        /// Removes the plug-in with the given id, installed under the given name, with its folder.
        /// </summary>
        public static void UnInstallPlugin(string id, string name, string fileName)
        {
            string file = Path.Combine(Folder(name), fileName);
            XmlDocument plugins = new XmlDocument();
            plugins.XmlResolver = null;
            if (File.Exists(file))
                plugins.Load(file);
            bool found = false;
            foreach (XmlElement plugin in plugins.GetElementsByTagName("plugin"))
                found |= plugin.GetAttribute("id") == id;
            if (!found)
                throw new InvalidOperationException("Plug-in not installed: " + id);
            Directory.Delete(Folder(name), true);
        }

        private static string Folder(string name)
        {
            string folder = Environment.GetEnvironmentVariable("SSCM_PLUGIN_FOLDER");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Plugins");
            return Path.Combine(folder, name);
        }
    }
}
