/*
 * Lists transaction events in a five-column list and lets staff add, edit and delete them through
 * a DataModel that must be assigned before Init or any button is used. Init reloads every row from
 * the data model. The add, edit and delete handlers call the data model first and patch the
 * matching row only when it reports success. Each row's Tag holds its WSTransactEvent, and
 * _existingNames mirrors the shown names so the event dialog gets the current set. Selecting a row
 * asks which groups use that event and keeps Delete disabled while any do.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Util;
using VideoOS.Transact.Webservice;

namespace VideoOS.Transact.ClientAdmin
{	
	///<summary>
	/// Control user interface for events.
	///</summary>
	public class EventsControl : System.Windows.Forms.UserControl
	{
		private System.Resources.ResourceManager _resourceManager;
		private System.ComponentModel.Container components = null;

		private ListView _listView;
        private ColumnHeader _nameColumnHeader;
        private ColumnHeader _searchStringColumnHeader;
        private ColumnHeader _eventStringColumnHeader;
        private Button _addButton;
		private Button _editButton;
		private Button _deleteButton;
		private ColumnHeader _searchTypeColumnHeader;
        /// <summary>
        /// Names of all listed events, kept in step with the rows on every load, add, rename and
        /// delete, and handed to EventForm on add and edit.
        /// </summary>
        private List<string> _existingNames;
        private DataModel _dataModel;
        private ColumnHeader _caseColumnHeader;
		
		public EventsControl()
		{
			_resourceManager = new System.Resources.ResourceManager("VideoOS.Transact.ClientAdmin.resources.resources", System.Reflection.Assembly.GetExecutingAssembly());

			InitializeComponent();

			_existingNames = new List<string>();
            this.Tag = new ControlTag(7858);
		}

		/// <summary>
		/// Rebuilds the list from scratch. The buttons are disabled and both the rows and
		/// _existingNames are cleared first, because the selection is lost and stale names would
		/// otherwise remain. A null result leaves the list empty, and any exception, including one
		/// from an unset DataModel, is shown in a message box.
		/// </summary>
		internal void Init()
		{
			try
			{
				_editButton.Enabled = false;
				_deleteButton.Enabled = false;
				_listView.Items.Clear();
                _existingNames.Clear();
				
				WSTransactEvent[] events = DataModel.GetEvents();
				if (events != null)
				{
                    ListViewItem item;
                    foreach (WSTransactEvent e in events)
					{
                        // Sub-item order must match the column order set in InitializeComponent
                        // (name, search string, case, search type, event string), because the edit
                        // handler rewrites sub-items 0 to 4 in that same order.
                        item = new ListViewItem(new string[] { e.Name, 
                            e.SearchString, 
                            e.CaseSensitive.ToString(),
                            e.SearchType,
                            e.EventString 
                        });

						// The event object on the row supplies its Id to the delete and selection
						// handlers.
						item.Tag = e;

						_listView.Items.Add(item);

						_existingNames.Add(e.Name);
					}
				}
			}
			catch(Exception e)
			{
				MessageBox.Show(this, e.Message);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EventsControl));
            this._listView = new System.Windows.Forms.ListView();
            this._nameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._searchStringColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._searchTypeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._eventStringColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._addButton = new System.Windows.Forms.Button();
            this._editButton = new System.Windows.Forms.Button();
            this._deleteButton = new System.Windows.Forms.Button();
            this._caseColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // _listView
            // 
            resources.ApplyResources(this._listView, "_listView");
            this._listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._nameColumnHeader,
            this._searchStringColumnHeader,
            this._caseColumnHeader,
            this._searchTypeColumnHeader,
            this._eventStringColumnHeader});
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
            // _searchStringColumnHeader
            // 
            resources.ApplyResources(this._searchStringColumnHeader, "_searchStringColumnHeader");
            // 
            // _searchTypeColumnHeader
            // 
            resources.ApplyResources(this._searchTypeColumnHeader, "_searchTypeColumnHeader");
            // 
            // _eventStringColumnHeader
            // 
            resources.ApplyResources(this._eventStringColumnHeader, "_eventStringColumnHeader");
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
            // _caseColumnHeader
            // 
            resources.ApplyResources(this._caseColumnHeader, "_caseColumnHeader");
            // 
            // EventsControl
            // 
            this.Controls.Add(this._deleteButton);
            this.Controls.Add(this._editButton);
            this.Controls.Add(this._addButton);
            this.Controls.Add(this._listView);
            this.Name = "EventsControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

		}

        internal DataModel DataModel
        {
            get { return _dataModel; }
            set { _dataModel = value; }
        }

		private void _deleteButton_Click(object sender, System.EventArgs e)
		{
            // Delete is enabled only when an event is selected and no group references it, so the
            // first selected item is the one to remove.
            WSTransactEvent eo = (WSTransactEvent)_listView.SelectedItems[0].Tag;

			try
			{
				// The row and its name are dropped only after the data model confirms. A false
				// result or an exception leaves the list unchanged and shows Event.DeleteFail,
				// with the exception text appended when one was thrown.
				if(DataModel.DeleteEvent(eo.Id))
				{
					_existingNames.Remove(_listView.SelectedItems[0].SubItems[0].Text);
					_listView.Items.Remove(_listView.SelectedItems[0]);
					_editButton.Enabled = false;
					_deleteButton.Enabled = false;
				}
				else
				{
					string error = _resourceManager.GetString("Event.DeleteFail");
					string error1 = _resourceManager.GetString("Event.ErrorTitle");
					MessageBox.Show(error,error1);
				}
			}
			catch(Exception ex)
			{
				string error = _resourceManager.GetString("Event.DeleteFail")+" "+ex.Message;
				string error1 = _resourceManager.GetString("Event.ErrorTitle");
				MessageBox.Show(error,error1);
			}

		}

		private void _addButton_Click(object sender, System.EventArgs e)
		{

			using (VideoOs.Transact.ClientAdmin.EventForm eventForm = new VideoOs.Transact.ClientAdmin.EventForm(_existingNames))
			{
				DialogResult res = eventForm.ShowDialog(this);
				if (res == DialogResult.OK)
				{
					try
					{
						// A Guid.Empty result counts as failure. Otherwise the new id is stored on the
						// event, so later edits, deletes and group lookups on this row use it.
						Guid id = DataModel.CreateEvent(eventForm.TransactEvent);
						if (id != Guid.Empty)
						{
							eventForm.TransactEvent.Id = id;

							ListViewItem item = new ListViewItem(new string[] { eventForm.TransactEvent.Name, 
	                            eventForm.TransactEvent.SearchString, 
	                            eventForm.TransactEvent.CaseSensitive.ToString(),
	                            eventForm.TransactEvent.SearchType,
	                            eventForm.TransactEvent.EventString 
	                        });

							item.Tag = eventForm.TransactEvent;

							_listView.Items.Add(item);
							_existingNames.Add(eventForm.TransactEvent.Name);
						}
						else
						{
							string error = _resourceManager.GetString("Event.CreateFail");
							string error1 = _resourceManager.GetString("Event.ErrorTitle");
							MessageBox.Show(error,error1);
						}
					}
					catch(Exception ex)
					{
						string error = _resourceManager.GetString("Event.CreateFail")+" "+ex.Message;
						string error1 = _resourceManager.GetString("Event.ErrorTitle");
						MessageBox.Show(error,error1);

					}
				}
			}
		}

		private void _editButton_Click(object sender, System.EventArgs e)
		{
			using (VideoOs.Transact.ClientAdmin.EventForm eventForm = new VideoOs.Transact.ClientAdmin.EventForm((WSTransactEvent)_listView.SelectedItems[0].Tag, _existingNames))
			{
				DialogResult res = eventForm.ShowDialog(this);
				if (res == DialogResult.OK)
				{
					try
					{
						if(DataModel.UpdateEvent(eventForm.TransactEvent))
						{
							// On a rename the old name is swapped for the new one. For example,
							// renaming Refund to Void leaves Void in _existingNames and frees Refund
							// for reuse.
							if(_listView.SelectedItems[0].SubItems[0].Text != eventForm.TransactEvent.Name)
							{
								_existingNames.Remove(_listView.SelectedItems[0].SubItems[0].Text);
								_existingNames.Add(eventForm.TransactEvent.Name);
							}
							// The row takes the dialog's event object and all five cells are
							// rewritten, since any field may have changed.
							_listView.SelectedItems[0].Tag = eventForm.TransactEvent;
							_listView.SelectedItems[0].SubItems[0].Text = eventForm.TransactEvent.Name;
	                        _listView.SelectedItems[0].SubItems[1].Text = eventForm.TransactEvent.SearchString;
	                        _listView.SelectedItems[0].SubItems[2].Text = eventForm.TransactEvent.CaseSensitive.ToString();
							_listView.SelectedItems[0].SubItems[3].Text = eventForm.TransactEvent.SearchType;
							_listView.SelectedItems[0].SubItems[4].Text = eventForm.TransactEvent.EventString;
						}
						else
						{
							string error = _resourceManager.GetString("Event.UpdateFail");
							string error1 = _resourceManager.GetString("Event.ErrorTitle");
							MessageBox.Show(error,error1);
						}
					}
					catch(Exception ex)
					{
						string error = _resourceManager.GetString("Event.UpdateFail")+" "+ex.Message;
						string error1 = _resourceManager.GetString("Event.ErrorTitle");
						MessageBox.Show(error,error1);
					}
				}
			}
		}

		private void _listView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(_listView.SelectedItems.Count > 0)
			{
				_editButton.Enabled = true;
				_deleteButton.Enabled = true;
				// A group query runs each time the selection changes. An event used by one or more
				// groups keeps Edit enabled but Delete disabled.
				Guid selectedId = ((WSTransactEvent)_listView.SelectedItems[0].Tag).Id;

				WSTransactEventGroup[] groups = DataModel.GetGroupsForEvent(selectedId);
				if(groups != null && groups.Length > 0)
				{
					_deleteButton.Enabled = false;
					return;
				}
			}else
			{
				_editButton.Enabled = false;
				_deleteButton.Enabled = false;
			}
		}

		private void _listView_DoubleClick(object sender, System.EventArgs e)
		{
			// Double-click takes the same dialog-and-update path as the Edit button.
			_editButton_Click(null, new EventArgs());
		}

		private void onHelp(object sender, HelpEventArgs hlpevent)
		{
			TransactHelp.HelpRequested(this);
			// Marking the request handled stops it from being passed on to parent controls.
			hlpevent.Handled = true;
		}
	}
}
