/*
 * Stand-in for the download manager (a host program) behind SSCM.Interface: keeps its elements,
 * systems and pages, and every command with its outcome, in register.xml in its folder, and keeps
 * the files of each element in a folder of its own under Components.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SSCM.Interface
{
    /// <summary>
    /// The download manager's register. A Start command writes a pending action holding the entry
    /// that it adds or removes; ActionDone with "ok" applies the entry, any other result drops it.
    /// Entries with the same key replace each other.
    /// </summary>
    internal class DownloadManager : ISSCM_1_1
    {
        private readonly string _folder;

        internal DownloadManager(string folder)
        {
            _folder = folder;
        }

        private string RegisterFile
        {
            get { return Path.Combine(_folder, "register.xml"); }
        }

        public ISSCMResult1_0 StartSuppress()
        {
            return Begin(Load(), "suppress", null);
        }

        public ISSCMResult1_0 StartAddElement(string referencedFile, string image, string product, string group, string version, string language,
            Dictionary<string, string> localisedGroupTitles, Dictionary<string, string> localisedImages, Dictionary<string, string> localisedProductTitles,
            bool showWithAllLanguages)
        {
            return StartAddElement(referencedFile, image, product, "", group, version, language,
                localisedGroupTitles, localisedImages, localisedProductTitles, null, showWithAllLanguages);
        }

        public ISSCMResult1_0 StartAddElement(string referencedFile, string image, string product, string pages, string group, string version, string language,
            Dictionary<string, string> localisedGroupTitles, Dictionary<string, string> localisedImages, Dictionary<string, string> localisedProductTitles,
            Dictionary<string, string> localisedDescriptions, bool showWithAllLanguages)
        {
            XmlDocument register = Load();
            XmlElement element = Entry(register, "element", referencedFile + "|" + group + "|" + version + "|" + language,
                "file", referencedFile, "image", image, "product", product, "pages", pages, "group", group, "version", version,
                "language", language, "showwithalllanguages", showWithAllLanguages.ToString(),
                "path", Path.Combine(Path.Combine(_folder, "Components"), Guid.NewGuid().ToString()));
            AddTexts(element, "group", localisedGroupTitles);
            AddTexts(element, "image", localisedImages);
            AddTexts(element, "product", localisedProductTitles);
            AddTexts(element, "description", localisedDescriptions);
            return Begin(register, "add", element);
        }

        public ISSCMResult1_0 StartRemoveElement(string referencedFile, string group, string version, string language)
        {
            XmlDocument register = Load();
            foreach (XmlElement element in Entries(register, "element"))
            {
                if (element.GetAttribute("file") == referencedFile && element.GetAttribute("version") == version
                    && element.GetAttribute("language") == language
                    && (element.GetAttribute("group") == group || HasText(element, "group", group)))
                {
                    return Begin(register, "remove", (XmlElement)element.Clone());
                }
            }
            return new Result(false, "", "Not registered: element " + referencedFile + " " + group + " " + version + " " + language, "");
        }

        public ISSCMResult1_0 StartAddSystem(string downloadpagePath, string name)
        {
            return StartAddSystem("", downloadpagePath, name);
        }

        public ISSCMResult1_0 StartAddSystem(string id, string downloadpagePath, string name)
        {
            XmlDocument register = Load();
            return Begin(register, "add", Entry(register, "system", name, "id", id, "name", name, "path", downloadpagePath));
        }

        public ISSCMResult1_0 StartRemoveSystem(string name)
        {
            return StartRemove(Load(), "system", name);
        }

        public ISSCMResult1_0 StartAddPage(string systemName, string name, string fileName, string downloadpagePath, Dictionary<string, string> localisedHeaders)
        {
            XmlDocument register = Load();
            if (Find(register, "system", systemName) == null)
                return new Result(false, "", "Not registered: system " + systemName, "");
            XmlElement page = Entry(register, "page", systemName + "|" + name,
                "system", systemName, "name", name, "file", fileName, "path", downloadpagePath);
            AddTexts(page, "header", localisedHeaders);
            return Begin(register, "add", page);
        }

        public ISSCMResult1_0 StartRemovePage(string systemName, string name)
        {
            return StartRemove(Load(), "page", systemName + "|" + name);
        }

        public ISSCMResult1_0 ActionDone(string commandId, string result)
        {
            XmlDocument register = Load();
            XmlElement action = null;
            foreach (XmlElement pending in Entries(register, "action"))
            {
                if (pending.GetAttribute("id") == commandId && pending.GetAttribute("state") == "pending")
                    action = pending;
            }
            if (action == null)
                return new Result(false, "", "No pending command: " + commandId, "");

            action.SetAttribute("state", result);
            action.SetAttribute("done", DateTime.Now.ToString("s"));
            XmlElement entry = action.FirstChild as XmlElement;
            bool remove = action.GetAttribute("op") == "remove";
            if (entry != null && result == "ok")
            {
                // The entry replaces or removes the one with its key; files that are no longer
                // registered go, and a removed system takes its pages along.
                foreach (XmlElement old in Entries(register, entry.Name))
                {
                    if (old.GetAttribute("key") != entry.GetAttribute("key"))
                        continue;
                    if (remove || old.GetAttribute("path") != entry.GetAttribute("path"))
                        DeleteFiles(old);
                    register.DocumentElement.RemoveChild(old);
                }
                foreach (XmlElement page in Entries(register, "page"))
                {
                    if (remove && entry.Name == "system" && page.GetAttribute("system") == entry.GetAttribute("name"))
                        register.DocumentElement.RemoveChild(page);
                }
                if (!remove)
                    register.DocumentElement.AppendChild(entry.Clone());
            }
            else if (entry != null && !remove)
            {
                // A dropped element's placed files go.
                DeleteFiles(entry);
            }
            Save(register);
            return new Result(true, commandId, "", "");
        }

        private ISSCMResult1_0 StartRemove(XmlDocument register, string name, string key)
        {
            XmlElement entry = Find(register, name, key);
            if (entry == null)
                return new Result(false, "", "Not registered: " + name + " " + key, "");
            return Begin(register, "remove", (XmlElement)entry.Clone());
        }

        private ISSCMResult1_0 Begin(XmlDocument register, string op, XmlElement entry)
        {
            string commandId = Guid.NewGuid().ToString();
            XmlElement action = register.CreateElement("action");
            action.SetAttribute("id", commandId);
            action.SetAttribute("op", op);
            action.SetAttribute("state", "pending");
            action.SetAttribute("started", DateTime.Now.ToString("s"));
            if (entry != null)
                action.AppendChild(entry);
            register.DocumentElement.AppendChild(action);
            Save(register);
            string path = entry != null && entry.Name == "element" ? entry.GetAttribute("path") : "";
            return new Result(true, commandId, "", path);
        }

        private static XmlElement Entry(XmlDocument register, string name, string key, params string[] attributes)
        {
            XmlElement entry = register.CreateElement(name);
            entry.SetAttribute("key", key);
            for (int i = 0; i < attributes.Length; i += 2)
                entry.SetAttribute(attributes[i], attributes[i + 1] ?? "");
            return entry;
        }

        private static void AddTexts(XmlElement entry, string kind, Dictionary<string, string> texts)
        {
            if (texts == null)
                return;
            foreach (KeyValuePair<string, string> text in texts)
            {
                XmlElement node = entry.OwnerDocument.CreateElement("text");
                node.SetAttribute("kind", kind);
                node.SetAttribute("culture", text.Key);
                node.InnerText = text.Value ?? "";
                entry.AppendChild(node);
            }
        }

        private static XmlElement Find(XmlDocument register, string name, string key)
        {
            foreach (XmlElement entry in Entries(register, name))
            {
                if (entry.GetAttribute("key") == key)
                    return entry;
            }
            return null;
        }

        // The top entries of one kind, as a list so that callers may remove them while going through.
        private static List<XmlElement> Entries(XmlDocument register, string name)
        {
            List<XmlElement> entries = new List<XmlElement>();
            foreach (XmlNode node in register.DocumentElement.ChildNodes)
            {
                if (node.Name == name)
                    entries.Add((XmlElement)node);
            }
            return entries;
        }

        private static void DeleteFiles(XmlElement element)
        {
            string path = element.GetAttribute("path");
            if (element.Name == "element" && Directory.Exists(path))
                Directory.Delete(path, true);
        }

        private static bool HasText(XmlElement entry, string kind, string value)
        {
            foreach (XmlElement text in entry.GetElementsByTagName("text"))
            {
                if (text.GetAttribute("kind") == kind && text.InnerText == value)
                    return true;
            }
            return false;
        }

        private XmlDocument Load()
        {
            XmlDocument register = new XmlDocument();
            register.XmlResolver = null;
            if (File.Exists(RegisterFile))
                register.Load(RegisterFile);
            else
                register.AppendChild(register.CreateElement("register"));
            return register;
        }

        private void Save(XmlDocument register)
        {
            register.Save(RegisterFile);
        }

        private class Result : ISSCMResult1_0
        {
            private readonly bool _success;
            private readonly string _commandId;
            private readonly string _errorDescription;
            private readonly string _path;

            internal Result(bool success, string commandId, string errorDescription, string path)
            {
                _success = success;
                _commandId = commandId;
                _errorDescription = errorDescription;
                _path = path;
            }

            public bool Success { get { return _success; } }
            public string CommandId { get { return _commandId; } }
            public string ErrorDescription { get { return _errorDescription; } }
            public string Path { get { return _path; } }
        }
    }
}
