/*
 * The tag that a window or control carries to name its help topic.
 */
namespace VideoOS.Transact.Util
{
    /// <summary>
    /// Set as a control's Tag; names the help topic of the control and of the controls inside it.
    /// </summary>
    public class ControlTag
    {
        private readonly int _helpId;

        /// <summary>
        /// Creates a tag naming the given help topic id.
        /// </summary>
        public ControlTag(int helpId)
        {
            _helpId = helpId;
        }

        /// <summary>
        /// The id of the help topic.
        /// </summary>
        public int HelpId
        {
            get { return _helpId; }
        }
    }
}
