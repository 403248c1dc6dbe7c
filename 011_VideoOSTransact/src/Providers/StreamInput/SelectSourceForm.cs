using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using VideoOS.Transact;
using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Util;
using VideoOS.Transact.Webservice;
using VideoOS.Transact.Version;

#pragma warning disable 1591

namespace VideoOS.Transact.Providers.StreamInput
{
    /// <summary>
    /// This class lets the operator select a raw data
    /// source object for a Stream Input provider.
    /// The class displays a list of raw data sources
    /// attached to the selected provider object.
    /// The raw data sources are displayed in a list.
    /// The selected raw data source object's properties are
    /// displayed in a separate list.
    /// The Data Acquisiton View does not allow editing of property values.
    /// The raw data source object's properties are read from the server,
    /// and are not available for editing.
    /// (The proper way to change a raw data source's properties
    /// would be to use the Property View.)
    /// </summary>
    public class SelectSourceForm : Form
    {
        private ListView _sourcesListView; // displays a list of WSTransactSource objects
                                           // that are children of _provider

        private Guid _currentSourceId = Guid.Empty;

        private ColumnHeader _sourceNameColumnHeader; // column header for source name

        private ColumnHeader _stateColumnHeader; // column header for source state

        private Label label1;

        private Label label2;

        private ListView _propertiesListView; // shows properties of selected raw data source object

        private ColumnHeader _propertyNameColumn; // property name column

        private ColumnHeader _propertyValueColumn; // property value column
        private Button _okButton;
        private Button _cancelButton;
        private Button _startStopButton;

        private Label _dataLengthLabel;

        private Timer _captureTimer;

        private System.ComponentModel.IContainer components;  // required designer variable

        private ResourceManager _resourceManager;

        private DataModel _dataModel;
        public DataModel dataModel
        {
            get
            {
                return _dataModel;
            }
            set
            {
                _dataModel = value;
            }
        }
        private WSTransactProvider _provider;
        /// <summary>
        /// Holds the bytes returned by the last successful StopCapture. It is set to null when
        /// stopping fails, and it is not cleared when a new capture starts. SampleInput hands it to
        /// the caller only when the dialog closes with OK.
        /// </summary>
        private byte[] _inputBytes;
        /// <summary>
        /// Gets the selected raw data source object.
        /// </summary>
        /// <value>Selected WSTransactSource object.</value>
        WSTransactSource SelectedSource
        {
            get
            {
                WSTransactSource result = null;

                ListView.SelectedListViewItemCollection items = _sourcesListView.SelectedItems;

                if (items.Count > 0)
                {
                    // MultiSelect is off, so at most one item can be selected. A selected item
                    // whose Tag is not a WSTransactSource gives null.
                    result = items[0].Tag as WSTransactSource;
                }
                return result;
            }
        }

        /// <summary>
        /// Gets the bytes that the attribute should use.
        /// </summary>
        /// <value>Bytes that the attribute should use</value>
        internal byte[] InputBytes
        {
            get
            {
                return _inputBytes;
            }
        }

        /// <summary>
        /// Gets/Sets the id for the current source
        /// </summary>
        /// <value>The id for the current source</value>
        internal Guid CurrentSourceId
        {
            get
            {
                return _currentSourceId;
            }

            set
            {
                _currentSourceId = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the Data Acquisition View class.
        /// This constructor should be used to create the view.
        /// </summary>
        /// <param name="provider">The raw data source provider
        /// whose sources are shown.</param>
        public SelectSourceForm(WSTransactProvider provider)
        {
            _resourceManager = new ResourceManager(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".resources.resources", System.Reflection.Assembly.GetExecutingAssembly());
            InitializeComponent();
            _provider = provider;
            CreateToolTip();
            // Required to make TransactHelp find the right UI file/html for this type
            Tag = new ControlTag(7849);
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectSourceForm));
            this._sourcesListView = new System.Windows.Forms.ListView();
            this._sourceNameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._stateColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._propertiesListView = new System.Windows.Forms.ListView();
            this._propertyNameColumn = new System.Windows.Forms.ColumnHeader();
            this._propertyValueColumn = new System.Windows.Forms.ColumnHeader();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._startStopButton = new System.Windows.Forms.Button();
            this._dataLengthLabel = new System.Windows.Forms.Label();
            this._captureTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // _sourcesListView
            // 
            this._sourcesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._sourceNameColumnHeader,
            this._stateColumnHeader});
            this._sourcesListView.FullRowSelect = true;
            this._sourcesListView.HideSelection = false;
            resources.ApplyResources(this._sourcesListView, "_sourcesListView");
            this._sourcesListView.MultiSelect = false;
            this._sourcesListView.Name = "_sourcesListView";
            this._sourcesListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this._sourcesListView.UseCompatibleStateImageBehavior = false;
            this._sourcesListView.View = System.Windows.Forms.View.Details;
            this._sourcesListView.SelectedIndexChanged += new System.EventHandler(this._sourcesListView_SelectedIndexChanged);
            // 
            // _sourceNameColumnHeader
            // 
            resources.ApplyResources(this._sourceNameColumnHeader, "_sourceNameColumnHeader");
            // 
            // _stateColumnHeader
            // 
            resources.ApplyResources(this._stateColumnHeader, "_stateColumnHeader");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _propertiesListView
            // 
            this._propertiesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._propertyNameColumn,
            this._propertyValueColumn});
            resources.ApplyResources(this._propertiesListView, "_propertiesListView");
            this._propertiesListView.Name = "_propertiesListView";
            this._propertiesListView.UseCompatibleStateImageBehavior = false;
            this._propertiesListView.View = System.Windows.Forms.View.Details;
            // 
            // _propertyNameColumn
            // 
            resources.ApplyResources(this._propertyNameColumn, "_propertyNameColumn");
            // 
            // _propertyValueColumn
            // 
            resources.ApplyResources(this._propertyValueColumn, "_propertyValueColumn");
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            // 
            // _startStopButton
            // 
            resources.ApplyResources(this._startStopButton, "_startStopButton");
            this._startStopButton.Name = "_startStopButton";
            this._startStopButton.Click += new System.EventHandler(this._startStopButton_Click);
            // 
            // _dataLengthLabel
            // 
            resources.ApplyResources(this._dataLengthLabel, "_dataLengthLabel");
            this._dataLengthLabel.Name = "_dataLengthLabel";
            // 
            // _captureTimer
            // 
            this._captureTimer.Interval = 500;
            this._captureTimer.Tick += new System.EventHandler(this._captureTimer_Tick);
            // 
            // SelectSourceForm
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._dataLengthLabel);
            this.Controls.Add(this._startStopButton);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._propertiesListView);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._sourcesListView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SelectSourceForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Closed += new System.EventHandler(this.SelectSourceForm_Closed);
            this.Load += new System.EventHandler(this.SelectSourceForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.onHelp);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private string StateName(WSTransactSourceState state)
        {
            // The "Error" value is always overwritten, because the default branch returns
            // "Undefined" for any state that is not listed.
            string name = "Error";

            switch (state)
            {
                case VideoOS.Transact.Webservice.WSTransactSourceState.Disabled:
                    {
                        name = "Disabled";
                        break;
                    }
                case VideoOS.Transact.Webservice.WSTransactSourceState.Suspended:
                    {
                        name = "Suspended";
                        break;
                    }
                case VideoOS.Transact.Webservice.WSTransactSourceState.Running:
                    {
                        name = "Running";
                        break;
                    }
                default:
                    {
                        name = "Undefined";
                        break;
                    }
            }
            return name;
        }

        /// <summary>
        /// Display all raw sources for _provider in _sourcesListView.
        /// Add a tag to each list item. The tag is the WSTransactSource
        /// object itself.
        /// </summary>
        private void ShowSources()
        {
            _sourcesListView.Items.Clear();

            try
            {
                WSTransactSource[] sources = _dataModel.GetSourcesForProvider(_provider.Id);

                if (sources != null)
                {
                    foreach (WSTransactSource source in sources)
                    {
                        string name = source.Name;
                        string state = StateName(_dataModel.GetSourceState(source.Id));
                        ListViewItem item;

                        item = new ListViewItem(new string[] { name, state });
                        item.Tag = source;
                        _sourcesListView.Items.Add(item);
                    }
                    {
                        // Highlight the current source if possible
                        if (_sourcesListView.Items.Count > 0)
                        {
                            // Re-selects the source whose Id matches CurrentSourceId. Because the
                            // list sorts ascending, items are looked up by Id and not by the
                            // position they were added in. Selecting an item raises
                            // SelectedIndexChanged, which fills the properties list and sets the
                            // button state.
                            int index = GetCurrentSourceIndex();

                            if (index >= 0)
                            {
                                _sourcesListView.Items[index].Selected = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Return the index of the current source in the _sourcesListView.
        /// If id is Empty return -1. If id is not found return -1.
        /// </summary>
        /// <returns>Index of item for current source. If not found returns -1</returns>
        private int GetCurrentSourceIndex()
        {
            int result = -1;

            try
            {
                int count = _sourcesListView.Items.Count;

                for (int index = 0; index < count; index++)
                {
                    ListViewItem item = _sourcesListView.Items[index];
                    VideoOS.Transact.Webservice.WSTransactSource source = item.Tag as VideoOS.Transact.Webservice.WSTransactSource;

                    // A CurrentSourceId of Guid.Empty matches no source unless a source really has
                    // that Id, so the result is -1 and nothing is selected.
                    if (source != null && source.Id == CurrentSourceId)
                    {
                        result = index;
                        break;
                    }
                }
            }
            catch
            {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Display all properties for SelectedSource in _propertiesListView.
        /// </summary>
        private void ShowProperties()
        {
            _propertiesListView.Items.Clear();

            WSTransactSource source = SelectedSource;

            if (source == null)
            {
                return;
            }
            // These values are shown read-only. Editing the list here does not change the source
            // on the server.
            NameValueCollection collection = _dataModel.GetNameValueCollectionForSource(_provider.Id, source.Id);

            if (collection != null)
            {
                string[] names = collection.AllKeys;

                foreach (string name in names)
                {
                    string value = collection.Get(name);
                    ListViewItem item = new ListViewItem(new string[] { name, value });
                    _propertiesListView.Items.Add(item);
                }
            }
        }

        private bool StartSample()
        {
            bool result = true;

            try
            {
                // Runs before the capture starts, so OK reflects the bytes from any earlier
                // sample. It is called again below, once the result is known.
                EnableDisableOKButton();
                DisplayInput((byte[])null);

                WSTransactSource source = SelectedSource;

                if (source == null)
                {
                    return false;
                }
                // The server capture runs until StopCapture is called for the same provider. The
                // form must therefore call StopSample before it goes away, which
                // SelectSourceForm_Closed does when _isRunning is set.
                result = _dataModel.StartCapture(_provider.Id, source.Id);
            }
            catch (Exception ex)
            {
                string text = _resourceManager.GetString("SelectSourceForm.FailedToStartCapture");
                text += Environment.NewLine + ex.Message;
                MessageBox.Show(this, text);
                result = false;
            }
            // _isRunning is only set once the outcome is known. If the start throws or returns
            // false, the button stays in the Start state and the timer is not started, so
            // GetCaptureCount is never polled for a capture that does not exist.
            _isRunning = result;
            EnableDisableOKButton();

            if (result)
            {
                StartTimer();
            }
            return result;
        }

        /// <summary>
        /// Stop collecting bytes.
        /// </summary>
        private void StopSample()
        {
            try
            {
                // Stopping the capture is also the only way the sampled bytes are obtained. A
                // failure here discards them and leaves OK disabled.
                _inputBytes = _dataModel.StopCapture(_provider.Id);
                DisplayInput(_inputBytes);
            }
            catch (Exception ex)
            {
                _inputBytes = null;
                string text = _resourceManager.GetString("SelectSourceForm.FailedToStopCapture");
                text += Environment.NewLine + ex.Message;
                MessageBox.Show(this, text);
            }
            // These run whether or not StopCapture threw, so the form never stays in the running
            // state or keeps polling after a failed stop.
            _isRunning = false;
            StopTimer();
            EnableDisableOKButton();
        }

        /// <summary>
        /// Intialize the text of the button that says
        /// [Start/Stop].
        /// </summary>
        private void SetStartButtonState()
        {
            if (_isRunning)
            {
                _startStopButton.Enabled = true;
                _startStopButton.Text = "&Stop";
            }
            else
            {
                _startStopButton.Text = "&Start";
                // Start is only offered when a source is selected. Stop stays enabled regardless
                // of the selection, so a running capture can always be ended.
                _startStopButton.Enabled = (SelectedSource != null);
            }
            SetStartStopToolTip();
        }

        /// <summary>
        /// Toggles the [Start/Stop] button.
        /// Starts/stops the capture of bytes from the
        /// selected raw data source.
        /// </summary>
        private void StartStop()
        {
            if (_isRunning)
            {
                StopSample();
            }
            else
            {
                StartSample();
            }
            SetStartButtonState();
        }

        /// <summary>
        /// Display the number of bytes collected.
        /// </summary>
        /// <param name="input">Collected bytes</param>
        private void DisplayInput(byte[] input)
        {
            _dataLengthLabel.Text = "";

            if (input != null)
            {
                string text = string.Format("{0} Bytes", input.Length);
                _dataLengthLabel.Text = text;
            }
        }

        /// <summary>
        /// Display the number of bytes collected.
        /// </summary>
        /// <param name="count">Number of bytes collected</param>
        private void DisplayInput(int count)
        {
            _dataLengthLabel.Text = "";

            string text = string.Format("{0} Bytes", count);
            _dataLengthLabel.Text = text;
        }

        /// <summary>
        /// Enable/disable the OK button. The OK button
        /// should be enabled only if Start/Stop has been
        /// pressed, some bytes were collected and are
        /// awaiting use, and sampling has stopped.
        /// </summary>
        private void EnableDisableOKButton()
        {
            bool state = false;

            // OK is enabled only after a stop that returned at least one byte. An empty array
            // counts the same as null.
            if (!_isRunning && InputBytes != null && InputBytes.Length > 0)
            {
                state = true;
            }
            _okButton.Enabled = state;
        }

        private bool _isRunning;

        private ToolTip _toolTip;


        private void CreateToolTip()
        {
            try
            {
                if (_toolTip == null)
                {
                    _toolTip = new System.Windows.Forms.ToolTip(components);
                }
            }
            catch
            {
                _toolTip = null;
            }
        }

        private void SetStartStopToolTip()
        {
            if (_toolTip != null)
            {
                try
                {
                    string id = _isRunning ? "SelectSourceForm.StopCapture" : "SelectSourceForm.StartCapture";
                    string text = _resourceManager.GetString(id);
                    _toolTip.SetToolTip(_startStopButton, text);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Start capture timer. This timer queries the
        /// capture count from the server at regular
        /// intervals.
        /// </summary>
        private void StartTimer()
        {
            try
            {
                _captureTimer.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// This method is the tick event handler for
        /// the timer.
        /// If sampling is on get the capture count
        /// and display it.
        /// </summary>
        private void OnTimer()
        {
            try
            {
                // Ticks that are still queued after StopTimer, or that arrive before _isRunning is
                // set, are ignored. Errors from polling are swallowed so that a failed count query
                // does not raise a dialog every 500 ms.
                if (_isRunning)
                {
                    int count = _dataModel.GetCaptureCount(_provider.Id);
                    DisplayInput(count);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stop the capture timer.
        /// </summary>
        private void StopTimer()
        {
            _captureTimer.Stop();
        }

        /// <summary>
        /// This is the public method to show
        /// the view.
        /// </summary>
        /// <param name="outputArray">A byte array
        /// for the new template.
        /// The byte array is passed to the attribute object
        /// to be used by the new output template.
        /// The byte array contains all bytes collected
        /// during sampling.</param>
        /// <returns>True if the operator selected OK.</returns>
        internal bool SampleInput(ref byte[] outputArray)
        {
            bool result = false;

            DialogResult dlgResult = ShowDialog();

            if (dlgResult == System.Windows.Forms.DialogResult.OK)
            {
                result = true;
                // The caller's array is only replaced on OK. On Cancel the ref argument is left as
                // it was.
                outputArray = InputBytes;
            }
            return result;
        }

        private void _sourcesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowProperties();
            SetStartButtonState();
        }

        private void SelectSourceForm_Load(object sender, EventArgs e)
        {
            Icon = VersionConstants.TransactIcon;

            ShowSources();
            DisplayInput((byte[])null);
            SetStartStopToolTip();
        }

        private void _startStopButton_Click(object sender, EventArgs e)
        {
            StartStop();
        }

        /// <summary>
        /// Closing the form by any route, whether OK, Cancel or the window frame, ends a running
        /// capture. This also means that bytes captured up to that point are stored in _inputBytes.
        /// </summary>
        private void SelectSourceForm_Closed(object sender, EventArgs e)
        {
            if (_isRunning)
            {
                StopSample();
            }
        }

        private void _captureTimer_Tick(object sender, EventArgs e)
        {
            OnTimer();
        }

        private void onHelp(object sender, HelpEventArgs hlpevent)
        {
            TransactHelp.HelpRequested(this);
            hlpevent.Handled = true;
        }
    }
}
