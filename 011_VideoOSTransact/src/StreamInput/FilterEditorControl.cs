using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Providers.StreamInput;
using VideoOS.Transact.Webservice;

namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// Shows the escape filters (PreFilters) of a stream input configuration in a list above a
    /// hex view (HexEditor) of sampled input in which the filters are marked. Input is sampled
    /// from a running source through SelectSourceForm; one filter is added or edited in
    /// EditFilterForm. Filter bytes and input bytes are turned into text with FilterEncoding.
    /// </summary>
    public class FilterEditorControl : UserControl
    {
        /// <summary>
        /// The input of the last sample taken in this session; a new editor shows it again
        /// through ReadLastCapture.
        /// </summary>
        private static byte[] _lastCapture;

        private Panel _topPanel;
        private ListView _filterListView;
        private ColumnHeader _filterColumnHeader;
        private ColumnHeader _substitutionColumnHeader;
        private ColumnHeader _newLineColumnHeader;
        private FlowLayoutPanel _buttonPanel;
        private Button _addButton;
        private Button _editButton;
        private Button _deleteButton;
        private Button _sampleButton;
        private CheckBox _showFiltersCheckBox;
        private Splitter _splitter;
        private Panel _hexPanel;
        private HexEditor _hexEditor;

        private byte[] _data = new byte[0];
        private Encoding _filterEncoding = Encoding.Default;
        private PreFilterList _preFilters = new PreFilterList();
        private ArrayList _filters = new ArrayList();
        private int _splitterPct = 50;
        private DataModel _dataModel;
        private WSTransactProvider _provider;
        private Guid _currentSourceId = Guid.Empty;

        public FilterEditorControl()
        {
            InitializeComponent();
            UpdateButtons();
        }

        #region Properties

        /// <summary>
        /// Gets/Sets the input bytes shown in the hex view.
        /// </summary>
        public byte[] Data
        {
            get { return _data; }
            set
            {
                _data = value ?? new byte[0];
                ShowData();
            }
        }

        /// <summary>
        /// Gets/Sets the DataModel that input is sampled through.
        /// </summary>
        public DataModel dataModel
        {
            get { return _dataModel; }
            set
            {
                _dataModel = value;
                UpdateButtons();
            }
        }

        /// <summary>
        /// Gets/Sets the encoding that turns input and filter bytes into text.
        /// </summary>
        public Encoding FilterEncoding
        {
            get { return _filterEncoding; }
            set
            {
                _filterEncoding = value ?? Encoding.Default;
                ShowFilters();
                ShowData();
            }
        }

        /// <summary>
        /// Gets/Sets the escape filters edited. The list is changed in place.
        /// </summary>
        public PreFilterList PreFilters
        {
            get { return _preFilters; }
            set
            {
                _preFilters = value ?? new PreFilterList();
                ShowFilters();
            }
        }

        /// <summary>
        /// Gets the filters as the hex view matches them (HexEditFilter), built from PreFilters.
        /// </summary>
        public ArrayList Filters
        {
            get { return _filters; }
        }

        /// <summary>
        /// Gets/Sets the share of the height, in percent, given to the filter list above the
        /// hex view.
        /// </summary>
        public int SplitterPct
        {
            get { return _splitterPct; }
            set
            {
                _splitterPct = Math.Max(0, Math.Min(100, value));
                ApplySplitterPct();
            }
        }

        /// <summary>
        /// Gets/Sets the provider whose sources input is sampled from.
        /// </summary>
        public WSTransactProvider Provider
        {
            get { return _provider; }
            set
            {
                _provider = value;
                UpdateButtons();
            }
        }

        /// <summary>
        /// Gets/Sets the id of the source that is selected first when input is sampled.
        /// </summary>
        public Guid CurrentSourceId
        {
            get { return _currentSourceId; }
            set { _currentSourceId = value; }
        }

        public string StartMask
        {
            get { return _hexEditor.StartMask; }
            set { _hexEditor.StartMask = value; }
        }

        public string EndMask
        {
            get { return _hexEditor.EndMask; }
            set { _hexEditor.EndMask = value; }
        }

        /// <summary>
        /// Gets/Sets the name of the search method of the masks.
        /// </summary>
        public string MaskPattern
        {
            get { return _hexEditor.MaskPattern; }
            set { _hexEditor.MaskPattern = value; }
        }

        /// <summary>
        /// Gets/Sets the patterns that mark where a transaction starts in the hex view.
        /// </summary>
        public Regex[] StartPatterns
        {
            get { return _hexEditor.StartPatterns; }
            set { _hexEditor.StartPatterns = value; }
        }

        /// <summary>
        /// Gets/Sets the patterns that mark where a transaction ends in the hex view.
        /// </summary>
        public Regex[] EndPatterns
        {
            get { return _hexEditor.EndPatterns; }
            set { _hexEditor.EndPatterns = value; }
        }

        #endregion

        /// <summary>
        /// Shows the input of the last sample taken in this session, if any.
        /// </summary>
        public void ReadLastCapture()
        {
            if (_lastCapture != null)
            {
                Data = _lastCapture;
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this._topPanel = new System.Windows.Forms.Panel();
            this._filterListView = new System.Windows.Forms.ListView();
            this._filterColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._substitutionColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._newLineColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._buttonPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._addButton = new System.Windows.Forms.Button();
            this._editButton = new System.Windows.Forms.Button();
            this._deleteButton = new System.Windows.Forms.Button();
            this._sampleButton = new System.Windows.Forms.Button();
            this._showFiltersCheckBox = new System.Windows.Forms.CheckBox();
            this._splitter = new System.Windows.Forms.Splitter();
            this._hexPanel = new System.Windows.Forms.Panel();
            this._hexEditor = new VideoOS.Transact.StreamInput.HexEditor();
            this._topPanel.SuspendLayout();
            this._buttonPanel.SuspendLayout();
            this._hexPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _filterListView
            // 
            this._filterColumnHeader.Text = "Filter";
            this._filterColumnHeader.Width = 150;
            this._substitutionColumnHeader.Text = "Substitution";
            this._substitutionColumnHeader.Width = 120;
            this._newLineColumnHeader.Text = "New line";
            this._newLineColumnHeader.Width = 60;
            this._filterListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._filterColumnHeader,
            this._substitutionColumnHeader,
            this._newLineColumnHeader});
            this._filterListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._filterListView.FullRowSelect = true;
            this._filterListView.HideSelection = false;
            this._filterListView.MultiSelect = false;
            this._filterListView.Name = "_filterListView";
            this._filterListView.View = System.Windows.Forms.View.Details;
            this._filterListView.SelectedIndexChanged += new System.EventHandler(this._filterListView_SelectedIndexChanged);
            this._filterListView.DoubleClick += new System.EventHandler(this._editButton_Click);
            // 
            // _buttonPanel
            // 
            this._buttonPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this._buttonPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this._buttonPanel.Name = "_buttonPanel";
            this._buttonPanel.Width = 112;
            this._buttonPanel.WrapContents = false;
            this._buttonPanel.Controls.Add(this._addButton);
            this._buttonPanel.Controls.Add(this._editButton);
            this._buttonPanel.Controls.Add(this._deleteButton);
            this._buttonPanel.Controls.Add(this._sampleButton);
            this._buttonPanel.Controls.Add(this._showFiltersCheckBox);
            // 
            // buttons
            // 
            this._addButton.Name = "_addButton";
            this._addButton.Size = new System.Drawing.Size(100, 23);
            this._addButton.Text = "&Add...";
            this._addButton.Click += new System.EventHandler(this._addButton_Click);
            this._editButton.Name = "_editButton";
            this._editButton.Size = new System.Drawing.Size(100, 23);
            this._editButton.Text = "&Edit...";
            this._editButton.Click += new System.EventHandler(this._editButton_Click);
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.Size = new System.Drawing.Size(100, 23);
            this._deleteButton.Text = "&Delete";
            this._deleteButton.Click += new System.EventHandler(this._deleteButton_Click);
            this._sampleButton.Name = "_sampleButton";
            this._sampleButton.Size = new System.Drawing.Size(100, 23);
            this._sampleButton.Text = "&Sample input...";
            this._sampleButton.Click += new System.EventHandler(this._sampleButton_Click);
            this._showFiltersCheckBox.Checked = true;
            this._showFiltersCheckBox.Name = "_showFiltersCheckBox";
            this._showFiltersCheckBox.Size = new System.Drawing.Size(100, 23);
            this._showFiltersCheckBox.Text = "Show &filters";
            this._showFiltersCheckBox.CheckedChanged += new System.EventHandler(this._showFiltersCheckBox_CheckedChanged);
            // 
            // _topPanel
            // 
            this._topPanel.Controls.Add(this._filterListView);
            this._topPanel.Controls.Add(this._buttonPanel);
            this._topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this._topPanel.Name = "_topPanel";
            this._topPanel.Height = 100;
            // 
            // _splitter
            // 
            this._splitter.Dock = System.Windows.Forms.DockStyle.Top;
            this._splitter.MinExtra = 40;
            this._splitter.MinSize = 40;
            this._splitter.Name = "_splitter";
            this._splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this._splitter_SplitterMoved);
            // 
            // _hexPanel: HexEditor takes its filters and encoding from a FilterEditorControl
            // only while it sits in a Panel directly inside it.
            // 
            this._hexPanel.Controls.Add(this._hexEditor);
            this._hexPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._hexPanel.Name = "_hexPanel";
            this._hexEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this._hexEditor.Name = "_hexEditor";
            this._hexEditor.SelectedFilterChange += new System.EventHandler(this._hexEditor_SelectedFilterChange);
            // 
            // FilterEditorControl
            // 
            this.Controls.Add(this._hexPanel);
            this.Controls.Add(this._splitter);
            this.Controls.Add(this._topPanel);
            this.Name = "FilterEditorControl";
            this.Size = new System.Drawing.Size(400, 300);
            this._topPanel.ResumeLayout(false);
            this._buttonPanel.ResumeLayout(false);
            this._hexPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ApplySplitterPct();
        }

        private void ApplySplitterPct()
        {
            _topPanel.Height = Math.Max(_splitter.MinSize, Height * _splitterPct / 100);
        }

        /// <summary>
        /// Rebuilds the list and the hex view's filters from PreFilters.
        /// </summary>
        private void ShowFilters()
        {
            _filterListView.Items.Clear();
            _filters.Clear();
            foreach (PreFilter preFilter in _preFilters)
            {
                HexEditor.HexEditFilter filter = ToHexEditFilter(preFilter);
                _filters.Add(filter);
                ListViewItem item = new ListViewItem(new string[] {
                    filter.ToFilterString(_filterEncoding),
                    filter.IsSubstitution ? filter.ToSubstitutionString(_filterEncoding) : "",
                    filter.IsNewLine ? "Yes" : "" });
                item.Tag = preFilter;
                _filterListView.Items.Add(item);
            }
            _hexEditor.UpdateFilters();
            UpdateButtons();
        }

        private void ShowData()
        {
            _hexEditor.DataString = _filterEncoding.GetString(_data);
        }

        private HexEditor.HexEditFilter ToHexEditFilter(PreFilter preFilter)
        {
            string substitution = preFilter.HasSubstitution ? _filterEncoding.GetString(preFilter.Substitution) : null;
            return new HexEditor.HexEditFilter(_filterEncoding.GetString(preFilter.Filter), substitution, preFilter.IsNewLine);
        }

        private PreFilter SelectedPreFilter
        {
            get
            {
                if (_filterListView.SelectedItems.Count == 0)
                {
                    return null;
                }
                return _filterListView.SelectedItems[0].Tag as PreFilter;
            }
        }

        private void UpdateButtons()
        {
            bool selected = SelectedPreFilter != null;
            _editButton.Enabled = selected;
            _deleteButton.Enabled = selected;
            _sampleButton.Enabled = _provider != null && _dataModel != null;
        }

        /// <summary>
        /// Opens EditFilterForm for one filter. On OK the edited filter replaces the old one and
        /// any other filter with the same bytes.
        /// </summary>
        /// <param name="old">The filter edited, or null to add one</param>
        /// <param name="filterString">The filter text shown first</param>
        private void EditFilter(PreFilter old, string filterString)
        {
            using (EditFilterForm form = new EditFilterForm())
            {
                form.Encoding = _filterEncoding;
                form.FilterString = filterString;
                if (old != null)
                {
                    form.SubstitutionString = old.HasSubstitution ? _filterEncoding.GetString(old.Substitution) : "";
                    form.IsNewLine = old.IsNewLine;
                }
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                byte[] filter = _filterEncoding.GetBytes(form.FilterString);
                if (filter.Length == 0)
                {
                    return;
                }
                byte[] substitution = _filterEncoding.GetBytes(form.SubstitutionString ?? "");
                PreFilter edited = new PreFilter(filter, substitution.Length > 0 ? substitution : null, form.IsNewLine);

                if (old != null)
                {
                    _preFilters.Remove(old);
                }
                for (int i = _preFilters.Count - 1; i >= 0; i--)
                {
                    if (_preFilters[i].FilterAsString == edited.FilterAsString)
                    {
                        _preFilters.RemoveAt(i);
                    }
                }
                _preFilters.Add(edited);
                ShowFilters();
            }
        }

        private void _addButton_Click(object sender, EventArgs e)
        {
            EditFilter(null, _hexEditor.SelectedString);
        }

        private void _editButton_Click(object sender, EventArgs e)
        {
            PreFilter preFilter = SelectedPreFilter;
            if (preFilter != null)
            {
                EditFilter(preFilter, _filterEncoding.GetString(preFilter.Filter));
            }
        }

        private void _deleteButton_Click(object sender, EventArgs e)
        {
            PreFilter preFilter = SelectedPreFilter;
            if (preFilter != null)
            {
                _preFilters.Remove(preFilter);
                ShowFilters();
            }
        }

        /// <summary>
        /// Samples input from a source of the provider; on OK the bytes are shown and kept as
        /// the last capture.
        /// </summary>
        private void _sampleButton_Click(object sender, EventArgs e)
        {
            SelectSourceForm form = new SelectSourceForm(_provider);
            form.dataModel = _dataModel;
            form.CurrentSourceId = _currentSourceId;
            byte[] input = _data;
            if (form.SampleInput(ref input))
            {
                _lastCapture = input;
                Data = input;
            }
        }

        private void _showFiltersCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            _hexEditor.DrawFilteredData = _showFiltersCheckBox.Checked;
        }

        private void _filterListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// A filter clicked in the hex view is selected in the list.
        /// </summary>
        private void _hexEditor_SelectedFilterChange(object sender, EventArgs e)
        {
            HexEditor.HexEditFilter filter = _hexEditor.SelectedFilter;
            foreach (ListViewItem item in _filterListView.Items)
            {
                item.Selected = filter != null && _filterEncoding.GetString(((PreFilter)item.Tag).Filter) == filter.FilterString;
            }
        }

        private void _splitter_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (Height > 0)
            {
                _splitterPct = _topPanel.Height * 100 / Height;
            }
        }
    }
}
