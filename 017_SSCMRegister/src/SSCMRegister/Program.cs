/*
 * Runs as a command-line registration tool that adds or removes download components, systems and
 * pages through a download-manager interface retrieved at startup. Main tries the 1.1 interface
 * first and falls back to 1.0, then walks the arguments as a sequence of actions, each consuming a
 * fixed number of following arguments. The shared sscmInterface field decides which paths work:
 * 1.1-only features (pages, descriptions, system ids) are skipped on 1.0, and a null interface
 * sends component installs to the plugin-helper path. Most interface operations follow a
 * start-then-ActionDone pattern, where the command id from the start call is committed with "ok",
 * "silent" or "cancel". Failures are written to the console and reported through
 * Environment.ExitCode = 1.
 */
using System;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using SSCM.Interface;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;
using SSCMStringLibrary;
using SSCMPluginInstallHelper;
using DownloadManager;

namespace SSCMRegister
{
    /// <summary>
    /// Holds the process-wide state that every action reads: the argument-file path and the
    /// interface chosen once in Main.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Relative path, so it resolves against the current working directory; the "-i" argument
        /// replaces it before InstallComponent reads it.
        /// </summary>
        static string argsfile = "args.xml";
        /// <summary>
        /// Stays null if neither interface version can be retrieved, because the retrieval
        /// exceptions are swallowed in Main.
        /// </summary>
        static SSCM.Interface.ISSCM_1_0 sscmInterface = null;

        /// <summary>
        /// Created first thing in Main, so it is available to the outer catch and to
        /// InstallComponentSSCMSystem for the "InternalError" format string.
        /// </summary>
        private static ResourceManager rm;

        /// <summary>
        /// Arguments are processed left to right, so several actions can be chained in one call,
        /// for example "-i a.xml installcomponent uninstallsystem S1".
        /// </summary>
        [STAThread]
        internal static void Main(string[] args)
        {
            Assembly ThisAssembly = Assembly.GetExecutingAssembly();
            string ApplicationName = ThisAssembly.GetName().Name;
            // The resource base name is the assembly name plus ".Resource"; a different assembly
            // name would make every rm.GetString lookup fail.
            rm = new ResourceManager(ApplicationName + ".Resource", ThisAssembly);

            try
            {
                // Both retrieval calls receive the same localized application name; the 1.1
                // interface is preferred because it carries the extra page and system-id
                // operations.
                sscmInterface = SSCM.Interface.Factory.Retrieve11Interface(rm.GetString("ApplicationName"));
                if (sscmInterface == null)
                {
                    sscmInterface = SSCM.Interface.Factory.Retrieve10Interface(rm.GetString("ApplicationName"));
                }
            }
            catch { }

            try
            {
                // i always points at the next unread argument; each case advances it by exactly
                // the number of arguments it consumed.
                int i = 0;
                // Counts recognised actions only; "-i" and unknown words do not count, and unknown
                // words are skipped with no error.
                int actions = 0;
                while (i < args.Length)
                {
                    string action = args[i++];
                    switch (action)
                    {
                        case "-i":
                            // ShowHelp ends the process with exit code 1, so a missing value never
                            // reaches the args[i++] read below it.
                            if (i >= args.Length)
                            {
                                ShowHelp();
                            }
                            argsfile = args[i++];
                            break;
                        case "startsuppress":
                            actions++;
                            if (i >= args.Length)
                            {
                                ShowHelp();
                                break;
                            }
                            // The command id is saved to the named file so a later, separate run
                            // of "stopsuppress" can close the same suppression.
                            ISSCMResult1_0 res = sscmInterface.StartSuppress();
                            if (res.Success)
                            {
                                using (FileStream fs = new FileStream(args[i++], FileMode.Create))
                                    using (StreamWriter sw = new StreamWriter(fs))
                                    {
                                        // Only the id is written, on the first line, because the
                                        // stop case reads back just one line.
                                        sw.WriteLine(res.CommandId);
                                    }
                            }
                            else
                            {
                                Console.WriteLine(res.ErrorDescription);
                                Environment.ExitCode = 1;
                            }
                            break;
                        case "stopsuppresssilent":
                        case "stopsuppress":
                            actions++;
                            if (i >= args.Length)
                            {
                                ShowHelp();
                            }
                            string runfilename = args[i++];
                            using (FileStream fs = new FileStream(runfilename, FileMode.Open))
                                using (StreamReader sr = new StreamReader(fs))
                                {
                                    // The first line of the run file is the command id written by
                                    // "startsuppress"; the silent variant passes "silent" instead
                                    // of "ok".
                                    res = sscmInterface.ActionDone(sr.ReadLine(), action == "stopsuppresssilent"?"silent":"ok");
                                    if (!res.Success)
                                    {
                                        Console.WriteLine(res.ErrorDescription);
                                        Environment.ExitCode = 1;
                                    }
                                }
                            // Deleted after ActionDone even when it reported failure, so the same
                            // id cannot be closed twice from this file.
                            File.Delete(runfilename);
                            break;
                        case "installcomponent":
                            actions++;
                            InstallComponent();
                            break;
                        case "removecomponent":
                            actions++;
                            // Needs four values after the keyword; with args.Length 5 and i 1, i +
                            // 3 is 4, which is below 5 and passes.
                            if (i + 3 >= args.Length)
                            {
                                ShowHelp();
                            }
                            RemoveComponent(args[i], args[i + 1], args[i + 2], args[i + 3]);
                            i += 4;
                            break;
                        case "uninstallcomponent":
                            actions++;
                            if (i + 1 >= args.Length)
                            {
                                ShowHelp();
                            }
                            UnInstallComponent(args[i], args[i + 1]);
                            i += 2;
                            break;
                        case "installsystem":
                            actions++;
                            if (i + 1 >= args.Length)
                            {
                                ShowHelp();
                            }
                            // Counts the remaining arguments plus one: "installsystem path id
                            // name" leaves 3, giving case 4 and a call with an id; "installsystem
                            // path name" leaves 2, giving case 3 and an empty id. Any other count
                            // installs nothing.
                            switch(args.Length - i + 1)
                            {
                                case 4:
                                    InstallSystem(args[i], args[i + 1], args[i + 2]);
                                    break;
                                case 3:
                                    string FallBackName = string.Empty;
                                    InstallSystem(args[i], FallBackName, args[i + 1]);
                                    break;
                            }
                            // Pushes i past the end, so installsystem always consumes the rest of
                            // the command line and must be the last action.
                            i += args.Length;
                            break;
                        case "uninstallsystem":
                            actions++;
                            if (i >= args.Length)
                            {
                                ShowHelp();
                            }
                            UnInstallSystem(args[i++]);
                            break;
                        case "installpage":
                            actions++;
                            // Five values are required: system name, system id, page name, file
                            // name and download-page path.
                            if (i + 4 >= args.Length)
                            {
                                ShowHelp();
                            }
                            InstallPage(args[i], args[i + 1], args[i + 2], args[i + 3], args[i + 4]);
                            i += 5;
                            break;
                        case "uninstallpage":
                            actions++;
                            if (i + 1 >= args.Length)
                            {
                                ShowHelp();
                            }
                            UnInstallPage(args[i], args[i + 1]);
                            i += 2;
                            break;
                    }
                }
                // With no action words, including a call that only gives "-i file", the default
                // behaviour is a component install driven by the argument file.
                if (actions == 0)
                {
                    InstallComponent();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format(rm.GetString("InternalError"), e.Message));
                Environment.ExitCode = 1;
            }
        }

        /// <summary>
        /// The group name is converted to its localized text for the given language before the
        /// interface is asked to remove the element, then the removal is committed with "ok".
        /// </summary>
        private static void RemoveComponent(string installerPath, string groupName, string version, string language)
        {
            string localizedGroupName = SSCMStringLibrary.SSCMStringLibrary.GetGroupStringSingle(groupName, language, new CultureInfo(language));
            ISSCMResult1_0 res = sscmInterface.StartRemoveElement(installerPath, localizedGroupName, version, language);
            if (res.Success)
            {
                sscmInterface.ActionDone(res.CommandId, "ok");
            }
            else
            {
                Console.WriteLine(res.ErrorDescription);
                Environment.ExitCode = 1;
            }
        }

        /// <summary>
        /// Does nothing when no interface was retrieved, so the call then succeeds silently with
        /// the exit code unchanged.
        /// </summary>
        private static void UnInstallSystem(string Name)
        {
            if (sscmInterface != null)
            {
                ISSCMResult1_0 res = sscmInterface.StartRemoveSystem(Name);
                if (res.Success)
                {
                    sscmInterface.ActionDone(res.CommandId, "ok");
                }
                else
                {
                    Console.WriteLine(res.ErrorDescription);
                    Environment.ExitCode = 1;
                }
            }
        }
        /// <summary>
        /// Runs only on the 1.1 interface; with 1.0 the request is ignored without an error or exit
        /// code.
        /// </summary>
        private static void UnInstallPage(string SystemName, string Name)
        {
            if (sscmInterface is SSCM.Interface.ISSCM_1_1)
            {
                ISSCMResult1_0 res = ((ISSCM_1_1)sscmInterface).StartRemovePage(SystemName, Name);
                if (res.Success)
                {
                    sscmInterface.ActionDone(res.CommandId, "ok");
                }
                else
                {
                    Console.WriteLine(res.ErrorDescription);
                    Environment.ExitCode = 1;
                }
            }
        }

        /// <summary>
        /// Builds a culture-to-header map from the culture subfolders beside the executable and
        /// registers the page through the 1.1 interface; on 1.0 nothing happens.
        /// </summary>
        private static void InstallPage(string SystemName, string SystemId, string Name, string FileName, string DownloadpagePath)
        {
            if (sscmInterface is SSCM.Interface.ISSCM_1_1)
            {
                string sourcePath = Application.StartupPath;
                DirectoryInfo d = new DirectoryInfo(sourcePath);
                Dictionary<string, string> localised = new Dictionary<string, string>();
                // en-US is added first so the map always has an English header, even when no en-US
                // folder was deployed.
                string entry = "en-US"; //always want to include an entry, even if not included in build.
                localised.Add(entry, SSCMStringLibrary.SSCMStringLibrary.GetPageHeaderString(SystemId, Name, entry, new System.Globalization.CultureInfo(entry)));
                foreach (DirectoryInfo directory in d.GetDirectories("*", SearchOption.TopDirectoryOnly))
                {
                    // Skipped here because en-US was already added, and Dictionary.Add would throw
                    // on the duplicate key.
                    if (directory.Name != entry)
                    {
                        string cultureString = directory.Name;
                        // This is a substring test against the space-separated
                        // OEMStrings.Languages text, so a folder is used when its name appears
                        // anywhere in that text.
                        if (OEMStrings.Languages.Contains(cultureString))
                        {
                            localised.Add(cultureString, SSCMStringLibrary.SSCMStringLibrary.GetPageHeaderString(SystemId, Name, cultureString, new System.Globalization.CultureInfo(cultureString)));
                        }
                    }
                }

                ISSCMResult1_0 res = ((ISSCM_1_1)sscmInterface).StartAddPage(SystemName, Name, FileName, DownloadpagePath, localised);
                if (res.Success)
                {
                    sscmInterface.ActionDone(res.CommandId, "ok");
                }
                else
                {
                    Console.WriteLine(res.ErrorDescription);
                    Environment.ExitCode = 1;
                }
            }
        }

        /// <summary>
        /// The Id is passed only to the 1.1 interface; on 1.0 it is dropped.
        /// </summary>
        private static void InstallSystem(string DownloadpagePath, string Id, string Name)
        {
            ISSCMResult1_0 res;
            if (sscmInterface is SSCM.Interface.ISSCM_1_1)
            {
                res = ((ISSCM_1_1)sscmInterface).StartAddSystem(Id, DownloadpagePath, Name);
            }
            else
            {
                res = sscmInterface.StartAddSystem(DownloadpagePath, Name);
            }
            if (res.Success)
            {
                sscmInterface.ActionDone(res.CommandId, "ok");
            }
            else
            {
                Console.WriteLine(res.ErrorDescription);
                Environment.ExitCode = 1;
            }

            // Runs after the add whether or not it succeeded, registering a default page; a page
            // name of "Main" would give the file pattern "main-{0}.htm". On 1.0 InstallPage does
            // nothing.
            InstallPage(Name, Id, Resource.DefaultPageName, Resource.DefaultPageName.ToLower() + "-{0}.htm", DownloadpagePath);
        }


        /// <summary>
        /// The plugin file name is the name plus ".xml", matching the argProduct + ".xml" name used
        /// when the plugin path installs a component.
        /// </summary>
        static void UnInstallComponent(string id, string name)
        {
            SSCMPluginInstallHelper.SSCMPluginInstallHelper.UnInstallPlugin(id, name, name + ".xml");
        }

        /// <summary>
        /// Reads the argument XML, then installs through the interface if one exists, otherwise
        /// through the plugin helper, which requires a plugin configuration.
        /// </summary>
        static void InstallComponent()
        {
            // Default download-page name, kept when args/downloadpage is absent because the inner
            // try swallows that lookup failure.
            string argPages = Resource.DefaultPageName;

            // Building the list of arguments
            string argGroup = "";
            string argProduct = "";
            string argLanguage = "";
            string argVersion = "";
            string argReferencedfile = "";
            string argSourcefiles = "";
            string argPluginconfiguration = "";
            // Defaults to true when args/showwithalllanguages is missing.
            bool argShowWithAllLanguages = true;
            try
            {
                XmlDocument argxml = new XmlDocument();
                // A null resolver stops XmlDocument from fetching external resources such as DTDs
                // referenced by the file.
                argxml.XmlResolver = null;
                argxml.Load(argsfile);

                try
                {
                    argPages = argxml.SelectSingleNode("args/downloadpage").InnerText;
                }
                catch { }

                // These nodes are required: a missing one makes SelectSingleNode return null, and
                // the InnerText read then throws into the catch below.
                argGroup = argxml.SelectSingleNode("args/group").InnerText;
                argProduct = argxml.SelectSingleNode("args/product").InnerText;
                argLanguage = argxml.SelectSingleNode("args/language").InnerText;
                argVersion = argxml.SelectSingleNode("args/version").InnerText;
                argReferencedfile = argxml.SelectSingleNode("args/referencedfile").InnerText;
                argSourcefiles = argxml.SelectSingleNode("args/sourcefiles").InnerText;
                XmlNode node = argxml.SelectSingleNode("args/pluginconfiguration");
                if (node != null)
                    argPluginconfiguration = node.InnerText;
                node = argxml.SelectSingleNode("args/showwithalllanguages");
                if (node != null)
                    argShowWithAllLanguages = bool.Parse(node.InnerText);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error handling argument xml: " + e.Message);
                Environment.ExitCode = 1;
                return;
            }

            if (sscmInterface != null)
            {
                InstallComponentSSCMSystem(
                    argPages, argGroup, argProduct, argLanguage, argVersion,
                    argReferencedfile, argSourcefiles, argPluginconfiguration, argShowWithAllLanguages);
            }
            else
            {
                // Without an interface the only route is the plugin helper, and it cannot work
                // without a configuration, so this is an error.
                if (argPluginconfiguration == "")
                {
                    Console.WriteLine("Download Manager interface not found.");
                    Environment.ExitCode = 1;
                    return;
                }
                InstallComponentSSCMLessSystem(
                    argGroup, argProduct, argLanguage, argVersion,
                    argReferencedfile, argSourcefiles,  argPluginconfiguration);
            }
        }

        /// <summary>
        /// Environment.Exit ends the process at once, so callers rely on it never returning.
        /// </summary>
        private static void ShowHelp()
        {
            Console.WriteLine("Incorrect Parameters");
            Environment.Exit(1);
        }

        /// <summary>
        /// Collects titles and descriptions for every deployed culture, adds the element through
        /// the newest available interface, copies the source files into the returned path, and only
        /// then commits with "ok".
        /// </summary>
        static void InstallComponentSSCMSystem(
            string argPages, string argGroup, string argProduct, string argLanguage, string argVersion,
            string argReferencedfile, string argSourcefiles, string argPluginconfiguration, bool argShowWithAllLanguages)
        {
            string ID = argGroup + argProduct + argLanguage + argVersion;

            //Loop through all the localization folders.
            //To ensure consistency, all the localizations must
            //contain all the localization strings.
            //This must be done regardless of the current language of the installer
            Dictionary<string, string> localisedGroupTitles = new Dictionary<string, string>();
            Dictionary<string, string> localisedProductTitles = new Dictionary<string, string>();
            Dictionary<string, string> localisedDescriptions = new Dictionary<string, string>();
            CultureInfo currentCulture = new CultureInfo(argLanguage);
            CultureInfo enUS = new CultureInfo("en-US");
            //English Group and Product is presumed to exist as library built - use for the key!
            string EnGroup = SSCMStringLibrary.SSCMStringLibrary.GetGroupStringSingle(argGroup, argLanguage, enUS);
            string EnProduct = SSCMStringLibrary.SSCMStringLibrary.GetProductString(argGroup, argProduct, argLanguage, enUS);
            string sourcePath = Application.StartupPath;
            DirectoryInfo d = new DirectoryInfo(sourcePath);
            // Each top-level subfolder beside the executable is treated as a possible culture
            // name.
            foreach (DirectoryInfo directory in d.GetDirectories("*", SearchOption.TopDirectoryOnly))
            {
                string cultureString = directory.Name;
                try
                {
                    CultureInfo culture = new CultureInfo(cultureString);
                    localisedGroupTitles.Add(culture.Name, SSCMStringLibrary.SSCMStringLibrary.GetGroupStringSingle(argGroup, argLanguage, culture));
                    localisedProductTitles.Add(culture.Name, SSCMStringLibrary.SSCMStringLibrary.GetProductString(argGroup, argProduct, argLanguage, culture));
                    localisedDescriptions.Add(culture.Name, SSCMStringLibrary.SSCMStringLibrary.GetGroupDescriptionString(argGroup, argLanguage, culture));
                }
                catch (ArgumentException) { }
            }
            // Indexer assignment adds or replaces, so these lines set the English entries without
            // throwing on keys the folder loop already added.
            if (argLanguage != "en-US")
            {
                localisedGroupTitles["en-US"] = SSCMStringLibrary.SSCMStringLibrary.GetGroupStringSingle(argGroup, "en-US", enUS);
                localisedProductTitles["en-US"] = SSCMStringLibrary.SSCMStringLibrary.GetProductString(argGroup, argProduct, "en-US", enUS);
            }
            // The English description is always set, even when argLanguage is en-US, unlike the
            // title entries above it.
            localisedDescriptions["en-US"] = SSCMStringLibrary.SSCMStringLibrary.GetGroupDescriptionString(argGroup, "en-US", enUS);

            //as the current language should exist (should have been checked in the SSCM Register program)
            //this will be the name used as the default for this group/product combination
            string currentProductName = SSCMStringLibrary.SSCMStringLibrary.GetProductString(argGroup, argProduct, argLanguage, currentCulture);
            string currentGroupName = SSCMStringLibrary.SSCMStringLibrary.GetGroupStringSingle(argGroup, argLanguage, currentCulture);
            // Written last so the installer's own language overrides whatever the folder loop
            // produced for that culture.
            localisedGroupTitles[argLanguage] = currentGroupName;
            localisedProductTitles[argLanguage] = currentProductName;


            ISSCMResult1_0 res;
            //Use appropriate interface version...
            if (sscmInterface is SSCM.Interface.ISSCM_1_1)
            {
                // Only the 1.1 call takes the page name and the description map; the 1.0 call
                // below has no place for them.
                res = ((ISSCM_1_1)sscmInterface).StartAddElement(
                    argReferencedfile,
                    "", //No image
                    EnProduct,
                    argPages,
                    EnGroup,
                    argVersion,
                    argLanguage,
                    localisedGroupTitles,
                    null,
                    localisedProductTitles,
                    localisedDescriptions,
                    argShowWithAllLanguages);
            }
            else
            {
                res = sscmInterface.StartAddElement(
                    argReferencedfile,
                    "", //No image
                    EnProduct,
                    EnGroup,
                    argVersion,
                    argLanguage,
                    localisedGroupTitles,
                    null,
                    localisedProductTitles,
                    argShowWithAllLanguages);
            }

            if (res.Success)
            {
                try
                {
                    // Creates the target first; the source may be a single file, copied by its own
                    // name, or a directory copied recursively.
                    Directory.CreateDirectory(res.Path);
                    if (File.Exists(argSourcefiles))
                    {
                        CopyFile(argSourcefiles, Path.Combine(res.Path, Path.GetFileName(argSourcefiles)));
                    }
                    else
                    {
                        CopyDirectory(argSourcefiles, res.Path);
                    }
                }
                catch (Exception e)
                {
                    // Any copy failure cancels the pending command, so the element is not
                    // committed with a partial file set.
                    sscmInterface.ActionDone(res.CommandId, "cancel");
                    Console.WriteLine(string.Format(rm.GetString("InternalError"), e.Message));
                    Environment.ExitCode = 1;
                    return;
                }
                // The commit happens only after all files are in place; a failed commit is still
                // reported.
                ISSCMResult1_0 res2 = sscmInterface.ActionDone(res.CommandId, "ok");
                if (!res2.Success)
                {
                    Console.WriteLine(res2.ErrorDescription);
                    Environment.ExitCode = 1;
                    return;
                }
            }
            else
            {
                // An unsuccessful result with an empty description is not reported and leaves the
                // exit code unchanged.
                if (res.ErrorDescription != "")
                {
                    Console.WriteLine(res.ErrorDescription);
                    Environment.ExitCode = 1;
                }
            }
        }

        /// <summary>
        /// Recurses through the tree, recreating each subdirectory under dst by name and copying
        /// files with CopyFile, so existing files are overwritten.
        /// </summary>
        public static void CopyDirectory(string src, string dst)
        {
            if (!System.IO.Directory.Exists(dst))
            {
                System.IO.Directory.CreateDirectory(dst);
            }
            string[] fileEntries = System.IO.Directory.GetFileSystemEntries(src);
            foreach (string file in fileEntries)
            {
                if (System.IO.Directory.Exists(file))
                {
                    CopyDirectory(file, System.IO.Path.Combine(dst, System.IO.Path.GetFileName(file)));
                }
                else
                {
                    CopyFile(file, System.IO.Path.Combine(dst, System.IO.Path.GetFileName(file)));
                }
            }
        }

        public static void CopyFile(string src, string dst)
        {
            // Resetting attributes to Normal clears read-only, which would otherwise make the
            // overwriting File.Copy throw.
            if (File.Exists(dst))
            {
                File.SetAttributes(dst, FileAttributes.Normal);
            }
            File.Copy(src, dst, true);
        }

        /// <summary>
        /// Builds a one-entry plugin XML and hands it to the plugin helper; used only when no
        /// interface was retrieved.
        /// </summary>
        static void InstallComponentSSCMLessSystem(
            string argGroup, string argProduct, string argLanguage, string argVersion,
            string argReferencedfile, string argSourcefiles, string argPluginconfiguration)
        {
            if (argPluginconfiguration != "")
            {
                //Building new Plugin XML to install
                string id = argGroup + argProduct + argLanguage + argVersion;
                XmlDocument plugin = new XmlDocument();

                XmlNode plugins = plugin.CreateElement("plugins");
                plugin.AppendChild(plugins);
                XmlNode entry = plugin.CreateElement("plugin");
                plugins.AppendChild(entry);
                XmlAttribute attr = plugin.CreateAttribute("id");
                attr.Value = id;
                entry.Attributes.Append(attr);
                XmlNode title = plugin.CreateElement("name");
                // The name shows group and version separated by a space, for example "G 1.0"; the
                // tooltip below is left empty.
                title.InnerText = argGroup + " " + argVersion;
                entry.AppendChild(title);
                XmlNode subtitle = plugin.CreateElement("subtitle");
                subtitle.InnerText = argProduct;
                entry.AppendChild(subtitle);
                XmlNode tooltip = plugin.CreateElement("tooltip");
                entry.AppendChild(tooltip);
                XmlNode file = plugin.CreateElement("path");
                file.InnerText = argReferencedfile;
                entry.AppendChild(file);

                //Install it
                SSCMPluginInstallHelper.SSCMPluginInstallHelper.InstallPlugin(
                    plugins, id, argReferencedfile, argPluginconfiguration, argProduct, argProduct + ".xml");
            }
        }
    }
}
