/*
 * Opens the help file at the topic of the window or control that asked for help.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using VideoOS.Transact.Version;

namespace VideoOS.Transact.Util
{
    /// <summary>
    /// Shows the product's help.
    /// </summary>
    public static class TransactHelp
    {
        /// <summary>
        /// Opens the help file (VersionConstants.HelpFileName, next to the programs) at the topic
        /// named by the ControlTag of the control or of the nearest control around it; at the
        /// start page when none has one. Nothing happens when the file is missing.
        /// </summary>
        public static void HelpRequested(Control control)
        {
            string helpFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), VersionConstants.HelpFileName);
            if (!File.Exists(helpFile))
                return;
            ControlTag tag = null;
            for (Control current = control; current != null && tag == null; current = current.Parent)
                tag = current.Tag as ControlTag;
            try
            {
                if (tag == null)
                    Help.ShowHelp(control, helpFile);
                else
                    Help.ShowHelp(control, helpFile, HelpNavigator.TopicId, tag.HelpId.ToString());
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to show help", e);
            }
        }
    }
}
