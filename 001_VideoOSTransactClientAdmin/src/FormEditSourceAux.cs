using System;

using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Webservice;

namespace VideoOs.Transact.ClientAdmin
{
    /// <summary>
    /// An object to be displayed in an EventCheckedListBox
    /// Helps separate visual listbox content from the underlying Transact object.
    /// </summary>
    public class EventCheckedListBoxItem
    {
        private WSTransactEvent _event;

        /// <summary>
        /// Must be set before the item is shown or added to a sorted list, because ToString
        /// dereferences it with no null check.
        /// </summary>
        internal WSTransactEvent Event
        {
            set { _event = value; }
            get { return _event; }
        }

        /// <summary>
        /// Visible name to be displayed in the event list box.
        /// </summary>
        /// <returns>Visible Name</returns>
        public override string ToString()
        {
            return _event.Name;
        }
    }
}

namespace VideoOS.Transact.ClientAdmin
{
    /// <summary>
    /// The return values for body control Config method.
    /// </summary>
    enum ConfigResult { Error = -1, Cancel = 0, OK = 1 };

    /// <summary>
    /// A way to abstract UI dependencies per provider for source creation
    /// </summary>
    public interface IConfigUIFactory
    {
        /// <summary>
        /// Lets a factory report which provider it belongs to.
        /// </summary>
        Guid ProviderId { get;} // Reverse dependency
        /// <summary>
        /// Each provider (may) have a distinct property control. Make sure source inherits correct control.
        /// </summary>
        SourcePropertiesUI CreateSourcePropertiesUI();
        /// <summary>
        /// Each provider (may) have a distinct configuration control. Make sure source inherits correct control.
        /// </summary>
        ConfiguationEditorUI CreateConfiguationEditorUI();
    }
}
