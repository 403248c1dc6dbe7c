/*
 * Lists the event groups returned by the data model in a sorted four-column view, and keeps a
 * matching list of their names for the add and edit dialogs. DataModel must be set before Init
 * runs, and Init rebuilds both the view and the name list from scratch. Add, edit and delete each
 * call the data model first and change the view only when that call reports success, so the view
 * mirrors the stored groups. Each row's Tag holds its group object, which edit and delete read
 * back. Selection changes decide whether delete is offered by asking which sources use the group.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Resources;
using System.Windows.Forms;

namespace VideoOS.Transact.ClientAdmin
{
    /// <summary>
    /// Summary description for EventConfigurationsControl.
    /// </summary>
    public class EventConfigurationsControl : System.Windows.Forms.UserControl
    {
        ResourceManager _resourceManager = new ResourceManager("VideoOS.Transact.ClientAdmin.resources.resources", Assembly.GetExecutingAssembly());


        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.ListView _listView;
        private System.Windows.Forms.ColumnHeader _nameColumnHeader;
        private System.Windows.Forms.ColumnHeader _eventsColumnHeader;
        private System.Windows.Forms.Button _addButton;
        private System.Windows.Forms.Button _editButton;
        private System.Windows.Forms.Button _deleteButton;
        private System.Windows.Forms.ColumnHeader _hostColumnHeader;
        private System.Windows.Forms.ColumnHeader _portColumnHeader;
        /// <summary>
        /// Names of every group shown, kept in step with the view on load, add, rename and delete.
        /// It is handed to EventGroupForm so the dialog has the names already in use.
        /// </summary>
        private List<string> _existingNames;
        /// <summary>
        /// Must be set through DataModel before Init or any button is used, because every handler
        /// calls through it.
        /// </summary>
        private VideoOS.Transact.AdminClientsUtil.DataModel _dataModel;

        public EventConfigurationsControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            _existingNames = new List<string>();
            Tag = new VideoOS.Transact.Util.ControlTag(7862);
        }

        /// <summary>
        /// Rebuilds the view from the data model. It disables edit and delete because the cleared
        /// list has no selection, empties the view and the name list, then adds one row per group.
        /// A null group array leaves the view empty. Any exception shows its message and leaves
        /// whatever rows were added before the failure.
        /// </summary>
        internal void Init()
        {
            try
            {
                _editButton.Enabled = false;
                _deleteButton.Enabled = false;

                _listView.Items.Clear();
                _existingNames.Clear();

                Webservice.WSTransactEventGroup[] groups = DataModel.GetEventGroups();
                if (groups == null)
                    return;
                foreach (Webservice.WSTransactEventGroup group in groups)
                {
                    string eventList = "";
                    // The events column shows the combination match definition text when it is
                    // non-empty; otherwise it lists the group's events by name.
                    if (group.EventGroupCombinationMatchDefinition != "")
                    {
                        eventList = group.EventGroupCombinationMatchDefinition;
                    }
                    else
                    {
                        Webservice.WSTransactEvent[] events = DataModel.GetEventsForGroup(group.Id);
                        if (events != null)
                        {
                            foreach (Webservice.WSTransactEvent evt in events)
                            {
                                // Each name gets a trailing ", " that the Substring below trims:
                                // for events A and B the text grows to "A, B, " and becomes "A,
                                // B". With no events it stays empty and is not trimmed.
                                eventList = eventList + evt.Name + ", ";
                            }
                            if (eventList.Length > 0)
                                eventList = eventList.Substring(0, eventList.Length - 2);
                        }
                    }
                    System.Windows.Forms.ListViewItem listViewItem =
                        new System.Windows.Forms.ListViewItem(new string[] { group.Name, group.Host, Convert.ToString(group.Port), eventList });
                    // The Tag keeps the group object so edit, delete and the selection handler can
                    // read its Id and Name without another lookup.
                    listViewItem.Tag = group;
                    _listView.Items.Add(listViewItem);

                    _existingNames.Add(group.Name);
                }
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(this, exc.Message);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EventConfigurationsControl));
            this._listView = new System.Windows.Forms.ListView();
            this._nameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._hostColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._portColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._eventsColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._addButton = new System.Windows.Forms.Button();
            this._editButton = new System.Windows.Forms.Button();
            this._deleteButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _listView
            // 
            resources.ApplyResources(this._listView, "_listView");
            this._listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._nameColumnHeader,
            this._hostColumnHeader,
            this._portColumnHeader,
            this._eventsColumnHeader});
            this._listView.FullRowSelect = true;
            this._listView.HideSelection = false;
            this._listView.MultiSelect = false;
            this._listView.Name = "_listView";
            this._listView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this._listView.UseCompatibleStateImageBehavior = false;
            this._listView.View = System.Windows.Forms.View.Details;
            this._listView.DoubleClick += new System.EventHandler(this._listView_DoubleClick);
            this._listView.SelectedIndexChanged += new System.EventHandler(this._listView_SelectedIndexChanged);
            // 
            // _nameColumnHeader
            // 
            resources.ApplyResources(this._nameColumnHeader, "_nameColumnHeader");
            // 
            // _hostColumnHeader
            // 
            resources.ApplyResources(this._hostColumnHeader, "_hostColumnHeader");
            // 
            // _portColumnHeader
            // 
            resources.ApplyResources(this._portColumnHeader, "_portColumnHeader");
            // 
            // _eventsColumnHeader
            // 
            resources.ApplyResources(this._eventsColumnHeader, "_eventsColumnHeader");
            // 
            // _addButton
            // 
            resources.ApplyResources(this._addButton, "_addButton");
            this._addButton.Name = "_addButton";
            this._addButton.UseVisualStyleBackColor = true;
            this._addButton.Click += new System.EventHandler(this._addButton_Click);
            // 
            // _editButton
            // 
            resources.ApplyResources(this._editButton, "_editButton");
            this._editButton.Name = "_editButton";
            this._editButton.UseVisualStyleBackColor = true;
            this._editButton.Click += new System.EventHandler(this._editButton_Click);
            // 
            // _deleteButton
            // 
            resources.ApplyResources(this._deleteButton, "_deleteButton");
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.UseVisualStyleBackColor = true;
            this._deleteButton.Click += new System.EventHandler(this._deleteButton_Click);
            // 
            // EventConfigurationsControl
            // 
            this.Controls.Add(this._deleteButton);
            this.Controls.Add(this._editButton);
            this.Controls.Add(this._addButton);
            this.Controls.Add(this._listView);
            this.Name = "EventConfigurationsControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
        #endregion

        internal VideoOS.Transact.AdminClientsUtil.DataModel DataModel
        {
            set { _dataModel = value; }
            get { return _dataModel; }
        }

        /// <summary>
        /// Deletes the selected group in the data model and, only if that returns true, removes its
        /// row and name. A false result shows the localized delete failure text; an exception shows
        /// the same text with the exception message appended. The delete button is only enabled
        /// when a row is selected and no source uses the group.
        /// </summary>
        void _deleteButton_Click(object sender, System.EventArgs e)
        {
            Webservice.WSTransactEventGroup group = (Webservice.WSTransactEventGroup)_listView.SelectedItems[0].Tag;

            try
            {
                if (DataModel.DeleteEventGroup(group.Id))
                {
                    _listView.Items.Remove(_listView.SelectedItems[0]);
                    _existingNames.Remove(group.Name);
                    // The removed row was the selection, so nothing is left for edit or delete to
                    // act on.
                    _editButton.Enabled = false;
                    _deleteButton.Enabled = false;
                }
                else
                {
                    string message = _resourceManager.GetString("EventGroup.DeleteFail");
                    string title = _resourceManager.GetString("EventGroup.ErrorTitle");

                    MessageBox.Show(message, title);
                }
            }
            catch (Exception ex)
            {
                string message = _resourceManager.GetString("EventGroup.DeleteFail") + " " + ex.Message;
                string title = _resourceManager.GetString("EventGroup.ErrorTitle");

                MessageBox.Show(message, title);
            }
        }

        /// <summary>
        /// Fetches all events for the dialog, and a null result returns without opening it. On OK
        /// the group is created in the data model, and a non-empty Id marks success: the dialog's
        /// group takes that Id, and a row and a name are added in the same form Init produces.
        /// Guid.Empty or an exception shows the create failure text.
        /// </summary>
        void _addButton_Click(object sender, System.EventArgs e)
        {
            Webservice.WSTransactEvent[] allEvents;
            try
            {
                allEvents = DataModel.GetEvents();
                if (allEvents == null)
                    return;


                using (VideoOs.Transact.ClientAdmin.EventGroupForm dialog = new VideoOs.Transact.ClientAdmin.EventGroupForm(_existingNames, allEvents))
                {
                    dialog.DataModel = _dataModel;
                    System.Windows.Forms.DialogResult dlgResult = dialog.ShowDialog(this);
                    if (dlgResult == System.Windows.Forms.DialogResult.OK)
                    {
                        Guid newId = DataModel.CreateEventGroup(dialog.TransactEventGroup, dialog.TransactEvents.ToArray());
                        if (newId != Guid.Empty)
                        {
                            Webservice.WSTransactEventGroup group = dialog.TransactEventGroup;
                            // Storing the new Id on the group lets a later edit or delete of this row
                            // address the stored record.
                            group.Id = newId;

                            string eventList = "";
                            if (dialog.TransactEventGroup.EventGroupCombinationMatchDefinition != "")
                            {
                                eventList = dialog.TransactEventGroup.EventGroupCombinationMatchDefinition;
                            }
                            else
                            {
                                foreach (Webservice.WSTransactEvent evt in dialog.TransactEvents)
                                {
                                    eventList = eventList + evt.Name + ", ";
                                }
                                if (eventList.Length > 0)
                                    eventList = eventList.Substring(0, eventList.Length - 2);
                            }
                            System.Windows.Forms.ListViewItem listViewItem =
                                new System.Windows.Forms.ListViewItem(new string[] { group.Name, group.Host, Convert.ToString(group.Port), eventList });
                            listViewItem.Tag = group;
                            _listView.Items.Add(listViewItem);
                            _existingNames.Add(group.Name);
                        }
                        else
                        {
                            string message = _resourceManager.GetString("EventGroup.CreateFail");
                            string title = _resourceManager.GetString("EventGroup.ErrorTitle");

                            MessageBox.Show(message, title);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string message = _resourceManager.GetString("EventGroup.CreateFail") + " " + ex.Message;
                string title = _resourceManager.GetString("EventGroup.ErrorTitle");

                MessageBox.Show(message, title);
            }
        }

        /// <summary>
        /// Opens the dialog on the selected group with its current events and all events, and on OK
        /// writes the result back through UpdateEventGroup. When that succeeds, the row's Tag and
        /// all four cells are replaced from the dialog, so no reload is needed.
        /// </summary>
        void _editButton_Click(object sender, System.EventArgs e)
        {
            Webservice.WSTransactEvent[] allEvents;
            try
            {
                allEvents = DataModel.GetEvents();
                if (allEvents == null)
                    return;

                Webservice.WSTransactEventGroup group = (Webservice.WSTransactEventGroup)_listView.SelectedItems[0].Tag;
                Webservice.WSTransactEvent[] events = DataModel.GetEventsForGroup(group.Id);
                // Captured before the dialog runs so a rename can be detected afterwards and the
                // name list updated.
                string groupName = group.Name;

                using (VideoOs.Transact.ClientAdmin.EventGroupForm dialog = new VideoOs.Transact.ClientAdmin.EventGroupForm(group, events, _existingNames, allEvents))
                {
                    dialog.DataModel = _dataModel;
                    System.Windows.Forms.DialogResult dlgResult = dialog.ShowDialog(this);
                    if (dlgResult == System.Windows.Forms.DialogResult.OK)
                    {
                        bool updated = DataModel.UpdateEventGroup(dialog.TransactEventGroup, dialog.TransactEvents.ToArray());
                        if (updated)
                        {
                            System.Windows.Forms.ListViewItem listViewItem = _listView.SelectedItems[0];
                            listViewItem.Tag = dialog.TransactEventGroup;
                            listViewItem.SubItems[0] = new System.Windows.Forms.ListViewItem.ListViewSubItem(listViewItem, dialog.TransactEventGroup.Name);
                            listViewItem.SubItems[1] = new System.Windows.Forms.ListViewItem.ListViewSubItem(listViewItem, dialog.TransactEventGroup.Host);
                            listViewItem.SubItems[2] = new System.Windows.Forms.ListViewItem.ListViewSubItem(listViewItem, Convert.ToString(dialog.TransactEventGroup.Port));

                            string eventList = "";
                            if (dialog.TransactEventGroup.EventGroupCombinationMatchDefinition != "")
                            {
                                eventList = dialog.TransactEventGroup.EventGroupCombinationMatchDefinition;
                            }
                            else
                            {
                                foreach (Webservice.WSTransactEvent evt in dialog.TransactEvents)
                                {
                                    eventList = eventList + evt.Name + ", ";
                                }
                                if (eventList.Length > 0)
                                    eventList = eventList.Substring(0, eventList.Length - 2);
                            }
                            listViewItem.SubItems[3] = new System.Windows.Forms.ListViewItem.ListViewSubItem(listViewItem, eventList);

                            // On a rename the old name is swapped for the new one: renaming "A" to "B"
                            // removes "A" from the list and adds "B". An unchanged name leaves the
                            // list alone.
                            if (groupName != dialog.TransactEventGroup.Name)
                            {
                                _existingNames.Remove(groupName);
                                _existingNames.Add(dialog.TransactEventGroup.Name);
                            }
                        }
                        else
                        {
                            string message = _resourceManager.GetString("EventGroup.UpdateFail");
                            string title = _resourceManager.GetString("EventGroup.ErrorTitle");

                            MessageBox.Show(message, title);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string message = _resourceManager.GetString("EventGroup.UpdateFail") + " " + ex.Message;
                string title = _resourceManager.GetString("EventGroup.ErrorTitle");

                MessageBox.Show(message, title);
            }
        }

        /// <summary>
        /// With a row selected, edit and delete are enabled, then delete is switched off again if
        /// any source is assigned to the group. A null source array counts as no sources. With no
        /// selection both buttons are disabled.
        /// </summary>
        void _listView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_listView.SelectedItems.Count > 0)
            {
                _editButton.Enabled = true;
                _deleteButton.Enabled = true;

                Guid groupId = ((Webservice.WSTransactEventGroup)_listView.SelectedItems[0].Tag).Id;
                Webservice.WSTransactSource[] sources = DataModel.GetSourcesForGroup(groupId);
                if (sources != null)
                {
                    if (sources.Length > 0)
                    {
                        _deleteButton.Enabled = false;
                        return;
                    }
                }
            }
            else
            {
                _editButton.Enabled = false;
                _deleteButton.Enabled = false;
            }
        }

        void _listView_DoubleClick(object sender, System.EventArgs e)
        {
            // Double-clicking a row runs the same path as the edit button.
            _editButton_Click(null, new EventArgs());
        }

        #region TransactHelpHandler

        #region Help requested
        /// <summary>
        /// Links the context sensitive help to the control.
        /// </summary>
        private void onHelp(
            object sender,
            System.Windows.Forms.HelpEventArgs hlpevent)
        {
            // Passes this control to TransactHelp and marks the event handled so the default help
            // processing does not also run.
            VideoOS.Transact.Util.TransactHelp.HelpRequested(this);
            hlpevent.Handled = true;
        }
        #endregion //Help requested
        #endregion //TransactHelpHandler

    }
}
