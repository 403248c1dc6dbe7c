using System;
using System.Collections.Generic;
using System.Windows.Forms;

using VideoOS.Transact.Version;
using VideoOS.Transact.Webservice;

namespace VideoOS.Transact.Providers.StreamInput.ConfigUI
{
    /// <summary>
    /// Lets the operator pick the events whose search patterns make up a start or stop mask
    /// when the search method is Events. Every event is listed by name, sorted, with the events
    /// of the current mask checked. After OK the caller reads the checked events from
    /// SelectedEvents.
    /// </summary>
    public class EventSelectionForm : Form
    {
        private CheckedListBox _eventsCheckedListBox;
        private Button _okButton;
        private Button _cancelButton;

        /// <summary>
        /// Initializes a new instance of the EventSelectionForm class.
        /// </summary>
        /// <param name="events">The events to choose from</param>
        /// <param name="selectedIds">Ids of the events checked from the start</param>
        public EventSelectionForm(IEnumerable<WSTransactEvent> events, Guid[] selectedIds)
        {
            InitializeComponent();

            List<WSTransactEvent> sorted = new List<WSTransactEvent>(events);
            sorted.Sort(delegate(WSTransactEvent a, WSTransactEvent b) { return string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase); });
            List<Guid> selected = new List<Guid>(selectedIds ?? new Guid[0]);
            foreach (WSTransactEvent transactEvent in sorted)
            {
                _eventsCheckedListBox.Items.Add(new EventItem(transactEvent), selected.Contains(transactEvent.Id));
            }
        }

        /// <summary>
        /// Gets the checked events, in the order they are listed. Empty when none is checked.
        /// </summary>
        public WSTransactEvent[] SelectedEvents
        {
            get
            {
                List<WSTransactEvent> result = new List<WSTransactEvent>();
                foreach (EventItem item in _eventsCheckedListBox.CheckedItems)
                {
                    result.Add(item.Event);
                }
                return result.ToArray();
            }
        }

        private void InitializeComponent()
        {
            this._eventsCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _eventsCheckedListBox
            // 
            this._eventsCheckedListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._eventsCheckedListBox.CheckOnClick = true;
            this._eventsCheckedListBox.IntegralHeight = false;
            this._eventsCheckedListBox.Location = new System.Drawing.Point(12, 12);
            this._eventsCheckedListBox.Name = "_eventsCheckedListBox";
            this._eventsCheckedListBox.Size = new System.Drawing.Size(296, 250);
            this._eventsCheckedListBox.TabIndex = 0;
            // 
            // _okButton
            // 
            this._okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Location = new System.Drawing.Point(152, 274);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(75, 23);
            this._okButton.TabIndex = 1;
            this._okButton.Text = "OK";
            // 
            // _cancelButton
            // 
            this._cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(233, 274);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(75, 23);
            this._cancelButton.TabIndex = 2;
            this._cancelButton.Text = "Cancel";
            // 
            // EventSelectionForm
            // 
            this.AcceptButton = this._okButton;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(320, 309);
            this.Controls.Add(this._eventsCheckedListBox);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(240, 200);
            this.Name = "EventSelectionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select Events";
            this.Load += new System.EventHandler(this.EventSelectionForm_Load);
            this.ResumeLayout(false);
        }

        private void EventSelectionForm_Load(object sender, EventArgs e)
        {
            Icon = VersionConstants.TransactIcon;
        }

        /// <summary>
        /// One list entry: shows the event's name and carries the event.
        /// </summary>
        private class EventItem
        {
            internal readonly WSTransactEvent Event;

            internal EventItem(WSTransactEvent transactEvent)
            {
                Event = transactEvent;
            }

            public override string ToString()
            {
                return Event.Name;
            }
        }
    }
}
