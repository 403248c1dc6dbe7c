/*
 * Keeps the web-service connections of the servers in the plug-in configuration
 * (Installation/pluginconfiguration.xml in the install folder): one connection element per server
 * id, with the attributes that the service installer writes.
 */
using System;
using System.IO;
using System.Xml;

namespace VideoOS.Transact.Util
{
    /// <summary>
    /// Reads and writes the connection data in the plug-in configuration file.
    /// </summary>
    public static class PluginConfigurationXML
    {
        private const string ConnectionsPath = "/*/pluginconfigurations/pluginconfiguration[@id=\"B3FE37A5-F2DC-4509-A49A-E14089341066\"]/transactplugin/connections";

        /// <summary>
        /// The path of the plug-in configuration file.
        /// </summary>
        public static string ConfigurationFile
        {
            get { return Path.Combine(Path.Combine(TransactGlobals.AdminPathFull, "Installation"), "pluginconfiguration.xml"); }
        }

        /// <summary>
        /// Sets the connection data of the server with the given id, adding its connection when
        /// missing (and the file and its elements when missing). Returns false when the file could
        /// not be written.
        /// </summary>
        public static bool UpdateSOAPData(Guid id, string serviceName, string host, string port, string protocol, string outsideHost, string outsidePort)
        {
            try
            {
                XmlDocument document = Load(true);
                XmlElement connection = document.SelectSingleNode(ConnectionsPath + "/connection[@id=\"" + id + "\"]") as XmlElement;
                if (connection == null)
                {
                    connection = document.CreateElement("connection");
                    document.SelectSingleNode(ConnectionsPath).AppendChild(connection);
                }
                connection.SetAttribute("id", id.ToString());
                connection.SetAttribute("name", serviceName);
                connection.SetAttribute("host", host);
                connection.SetAttribute("port", port);
                connection.SetAttribute("protocol", protocol);
                connection.SetAttribute("outsidehost", outsideHost);
                connection.SetAttribute("outsideport", outsidePort);
                Save(document);
                return true;
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to update the plug-in configuration", e);
                return false;
            }
        }

        /// <summary>
        /// Removes the connection of the server with the given id. Returns false when there was
        /// none or the file could not be written.
        /// </summary>
        public static bool RemoveSOAPData(Guid id)
        {
            try
            {
                XmlDocument document = Load(false);
                XmlNode connection = document == null ? null : document.SelectSingleNode(ConnectionsPath + "/connection[@id=\"" + id + "\"]");
                if (connection == null)
                    return false;
                connection.ParentNode.RemoveChild(connection);
                Save(document);
                return true;
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to update the plug-in configuration", e);
                return false;
            }
        }

        // Loads the file; with create, a missing file or missing elements on the way to the
        // connections are made.
        private static XmlDocument Load(bool create)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            if (File.Exists(ConfigurationFile))
                document.Load(ConfigurationFile);
            else if (!create)
                return null;
            if (create && document.SelectSingleNode(ConnectionsPath) == null)
            {
                XmlNode node = document.DocumentElement ?? document.AppendChild(document.CreateElement("configuration"));
                node = Child(node, "pluginconfigurations", null);
                node = Child(node, "pluginconfiguration", "B3FE37A5-F2DC-4509-A49A-E14089341066");
                node = Child(node, "transactplugin", null);
                Child(node, "connections", null);
            }
            return document;
        }

        private static XmlNode Child(XmlNode parent, string name, string id)
        {
            XmlNode child = parent.SelectSingleNode(id == null ? name : name + "[@id=\"" + id + "\"]");
            if (child == null)
            {
                XmlElement element = parent.OwnerDocument.CreateElement(name);
                if (id != null)
                    element.SetAttribute("id", id);
                child = parent.AppendChild(element);
            }
            return child;
        }

        private static void Save(XmlDocument document)
        {
            string file = ConfigurationFile;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // A read-only file (as installed) is made writable first.
            if (File.Exists(file) && (File.GetAttributes(file) & FileAttributes.ReadOnly) != 0)
                File.SetAttributes(file, File.GetAttributes(file) & ~FileAttributes.ReadOnly);
            document.Save(file);
        }
    }
}
