/*
 * Help topic ids of windows that pick their topic by name.
 */
namespace VideoOS.Transact.Util
{
    /// <summary>
    /// Help topic ids.
    /// </summary>
    public enum HelpIDs
    {
        /// <summary>The window that creates a source.</summary>
        CreateSource = 7828,
        /// <summary>The window that edits a source.</summary>
        EditSource = 7829
    }
}
