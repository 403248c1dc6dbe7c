/*
 * Stand-in for the interfaces of the download manager's (a host program) library SSCM.Interface:
 * the commands that a registration tool starts and ends, and the result of each.
 */
using System.Collections.Generic;

namespace SSCM.Interface
{
    /// <summary>
    /// Result of a download manager command.
    /// </summary>
    public interface ISSCMResult1_0
    {
        /// <summary>
        /// Whether the command was accepted.
        /// </summary>
        bool Success { get; }

        /// <summary>
        /// Id of the started command; ActionDone ends it.
        /// </summary>
        string CommandId { get; }

        /// <summary>
        /// Why the command failed; empty on success.
        /// </summary>
        string ErrorDescription { get; }

        /// <summary>
        /// Folder where the files of an added element go; empty for other commands.
        /// </summary>
        string Path { get; }
    }

    /// <summary>
    /// Version 1.0 of the download manager's interface. Each Start command is pending until
    /// ActionDone ends it: "ok" carries it out, any other result drops it.
    /// </summary>
    public interface ISSCM_1_0
    {
        /// <summary>
        /// Starts a suppression of the download manager's updates.
        /// </summary>
        ISSCMResult1_0 StartSuppress();

        /// <summary>
        /// Ends a started command with its result ("ok", "cancel", "silent").
        /// </summary>
        ISSCMResult1_0 ActionDone(string commandId, string result);

        /// <summary>
        /// Starts adding an element (a downloadable component); its files go to the result's Path.
        /// </summary>
        ISSCMResult1_0 StartAddElement(string referencedFile, string image, string product, string group, string version, string language,
            Dictionary<string, string> localisedGroupTitles, Dictionary<string, string> localisedImages, Dictionary<string, string> localisedProductTitles,
            bool showWithAllLanguages);

        /// <summary>
        /// Starts removing an element with its files.
        /// </summary>
        ISSCMResult1_0 StartRemoveElement(string referencedFile, string group, string version, string language);

        /// <summary>
        /// Starts adding a system whose download pages go to downloadpagePath.
        /// </summary>
        ISSCMResult1_0 StartAddSystem(string downloadpagePath, string name);

        /// <summary>
        /// Starts removing a system with its pages.
        /// </summary>
        ISSCMResult1_0 StartRemoveSystem(string name);
    }

    /// <summary>
    /// Version 1.1 of the download manager's interface: elements on named pages, systems with ids,
    /// and pages of systems.
    /// </summary>
    public interface ISSCM_1_1 : ISSCM_1_0
    {
        /// <summary>
        /// Starts adding an element shown on the given pages.
        /// </summary>
        ISSCMResult1_0 StartAddElement(string referencedFile, string image, string product, string pages, string group, string version, string language,
            Dictionary<string, string> localisedGroupTitles, Dictionary<string, string> localisedImages, Dictionary<string, string> localisedProductTitles,
            Dictionary<string, string> localisedDescriptions, bool showWithAllLanguages);

        /// <summary>
        /// Starts adding a system with its id.
        /// </summary>
        ISSCMResult1_0 StartAddSystem(string id, string downloadpagePath, string name);

        /// <summary>
        /// Starts adding a page to a registered system.
        /// </summary>
        ISSCMResult1_0 StartAddPage(string systemName, string name, string fileName, string downloadpagePath, Dictionary<string, string> localisedHeaders);

        /// <summary>
        /// Starts removing a page of a system.
        /// </summary>
        ISSCMResult1_0 StartRemovePage(string systemName, string name);
    }
}
