using System;

namespace VideoOS.Transact.StreamInput
{
    partial class ConfigurationEditor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.Resources.ResourceManager _resourceManager;
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationEditor));
            this.label2 = new System.Windows.Forms.Label();
            this.txtStopMask = new System.Windows.Forms.TextBox();
            this.txtStartMask = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this._encodingComboBox = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this._searchMethodComboBox = new System.Windows.Forms.ComboBox();
            this._filterEditorControl = new VideoOS.Transact.StreamInput.FilterEditorControl();
            this._startMaskEventButton = new System.Windows.Forms.Button();
            this._stopMaskEventButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // txtStopMask
            // 
            resources.ApplyResources(this.txtStopMask, "txtStopMask");
            this.txtStopMask.Name = "txtStopMask";
            this.txtStopMask.TextChanged += new System.EventHandler(this.txtStopMask_TextChanged);
            // 
            // txtStartMask
            // 
            resources.ApplyResources(this.txtStartMask, "txtStartMask");
            this.txtStartMask.Name = "txtStartMask";
            this.txtStartMask.TextChanged += new System.EventHandler(this.txtStartMask_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _encodingComboBox
            // 
            resources.ApplyResources(this._encodingComboBox, "_encodingComboBox");
            this._encodingComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._encodingComboBox.Name = "_encodingComboBox";
            this._encodingComboBox.Sorted = true;
            this._encodingComboBox.SelectedValueChanged += new System.EventHandler(this._encodingComboBox_SelectedValueChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // _searchMethodComboBox
            // 
            resources.ApplyResources(this._searchMethodComboBox, "_searchMethodComboBox");
            this._searchMethodComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._searchMethodComboBox.Name = "_searchMethodComboBox";
            this._searchMethodComboBox.SelectedIndexChanged += new System.EventHandler(this._searchMethodComboBox_SelectedIndexChanged);
            // 
            // _filterEditorControl
            // 
            resources.ApplyResources(this._filterEditorControl, "_filterEditorControl");
            this._filterEditorControl.Data = new byte[0];
            this._filterEditorControl.dataModel = null;
            this._filterEditorControl.FilterEncoding = ((System.Text.Encoding)(resources.GetObject("_filterEditorControl.FilterEncoding")));
            this._filterEditorControl.Name = "_filterEditorControl";
            this._filterEditorControl.SplitterPct = 50;
            // 
            // _startMaskEventButton
            // 
            resources.ApplyResources(this._startMaskEventButton, "_startMaskEventButton");
            this._startMaskEventButton.Name = "_startMaskEventButton";
            this._startMaskEventButton.UseVisualStyleBackColor = true;
            this._startMaskEventButton.Click += new System.EventHandler(this._startMaskEventButton_Click);
            // 
            // _stopMaskEventButton
            // 
            resources.ApplyResources(this._stopMaskEventButton, "_stopMaskEventButton");
            this._stopMaskEventButton.Name = "_stopMaskEventButton";
            this._stopMaskEventButton.UseVisualStyleBackColor = true;
            this._stopMaskEventButton.Click += new System.EventHandler(this._stopMaskEventButton_Click);
            // 
            // ConfigurationEditor
            // 
            this.Controls.Add(this._stopMaskEventButton);
            this.Controls.Add(this._startMaskEventButton);
            this.Controls.Add(this._filterEditorControl);
            this.Controls.Add(this._searchMethodComboBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this._encodingComboBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtStartMask);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtStopMask);
            this.Controls.Add(this.label2);
            this.Name = "ConfigurationEditor";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.ConfigurationEditor_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtStopMask;
        private System.Windows.Forms.TextBox txtStartMask;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox _encodingComboBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox _searchMethodComboBox;
        private FilterEditorControl _filterEditorControl;
        private System.Windows.Forms.Button _startMaskEventButton;
        private System.Windows.Forms.Button _stopMaskEventButton;
        private System.Collections.Generic.Dictionary<Guid, VideoOS.Transact.Webservice.WSTransactEvent> _allEvents;
        private VideoOS.Transact.Webservice.WSTransactEvent[] _startMaskEvents;
        private VideoOS.Transact.Webservice.WSTransactEvent[] _stopMaskEvents;
        private string _stopMaskEventTxt = "";
        private string _startMaskEventTxt = "";
        private PreFilterList _preFilterList;

        internal void UpdateFilter(string startMask, string stopMask, int encoding, MaskPatternMethod searchMethod)
        {
            EncodingPage = encoding;
            SearchMethod = searchMethod;
            StartMask = startMask;
            StopMask = stopMask;
        }

        internal string StartMask
        {
            get 
            {
                if (SearchMethod == MaskPatternMethod.Events)
                    return _startMaskEventTxt;
                else
                    return txtStartMask.Text; 
            }
            set 
            {
                if (SearchMethod == MaskPatternMethod.Events)
                {
                    _startMaskEventTxt = value;
                    UpdateEventMasks(ref _startMaskEventTxt, ref _startMaskEvents);
                    txtStartMask.Text = GetEventMaskText(_startMaskEvents);//I dont want to show the GUID
                }
                else
                    txtStartMask.Text = value; 
                UpdateMasks();
            }

        }
        internal string StopMask
        {
            get 
            {
                if (SearchMethod == MaskPatternMethod.Events)
                    return _stopMaskEventTxt;
                else
                    return txtStopMask.Text;
            }
            set 
            {
                if (SearchMethod == MaskPatternMethod.Events)
                {
                    _stopMaskEventTxt = value;
                    UpdateEventMasks(ref _stopMaskEventTxt, ref _stopMaskEvents);
                    txtStopMask.Text = GetEventMaskText(_stopMaskEvents);//I dont want to show the GUID
                }
                else
                    txtStopMask.Text = value; 
                UpdateMasks();
            }

        }
        internal int EncodingPage
        {
            get { return ((ItemEncoder)_encodingComboBox.SelectedItem).Encoding.CodePage; }
            set
            {
                _encodingComboBox.SelectedItem = new ItemEncoder(System.Text.Encoding.GetEncoding(value));
            }
        }

        private string EscapeFilter
        {
            get            
            {
                string escapeFilterString = "";
                if (_preFilterList != null)
                    escapeFilterString = _preFilterList.ToString();
                return escapeFilterString;
            }
            set
            {
                try
                {
                    _preFilterList = new PreFilterList(value);
                }
                catch(Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(this, ex.Message);
                    if (this._preFilterList != null)
                        this._preFilterList.Clear();
                }
            }
        }
        internal MaskPatternMethod SearchMethod
        {
            get
            {
                MaskPatternMethod sm = MaskPatternMethod.Wildcards;
                try
                {
                    Searcher srch = _searchMethodComboBox.SelectedItem as Searcher;
                    sm = srch.SearchMethod;
                }
                catch { sm = MaskPatternMethod.Wildcards; }
                return sm;
            }
            set
            {
                try
                {
                    int iSize = _searchMethodComboBox.Items.Count;
                    for (int i = 0; i < iSize; i++)
                    {
                        Searcher searcher = (Searcher)_searchMethodComboBox.Items[i];
                        if (searcher.SearchMethod == value)                        
                        {        
                           
                            _searchMethodComboBox.SelectedIndex = i;
                            break;
                        }
                    }
                    UpdateMasks();
                }
                catch { }
            }
        }
        private class Searcher
        {
            private MaskPatternMethod _method;

            internal MaskPatternMethod SearchMethod
            {
                get { return _method; }
            }
            internal Searcher(MaskPatternMethod method)
            {
                this._method = method;
            }
            internal Searcher()
                : this(MaskPatternMethod.Wildcards)
            {
            }
            public override string ToString()
            {
                string s = string.Empty;                
                switch (_method)
                {
                    case MaskPatternMethod.Wildcards:
                        s = StreamInputConstants.SEARCHMETHOD_WILDCARDS;
                        break;
                    case MaskPatternMethod.RegularExpression:
                        s = StreamInputConstants.SEARCHMETHOD_REGULAREXPRESSION;
                        break;
                    case MaskPatternMethod.Events:
                        s = StreamInputConstants.SEARCHMETHOD_EVENTS;
                        break;
                    default:
                        s = StreamInputConstants.SEARCHMETHOD_WILDCARDS;
                        break;
                }
                return s;
            }
            public bool Equals(object obj)
            {
                if(!(obj is Searcher))
                {
                    return false;
                }
                return _method == ((Searcher)obj)._method;
            }
        }
        private System.Text.RegularExpressions.Regex StringToRegEx(string mask)
        {
            string regexMask = "";
            System.Text.RegularExpressions.Regex regex;
            switch (SearchMethod)
            {
                case MaskPatternMethod.Wildcards:
                    {
                        regexMask = WildCardRegEx.WildcardToRegex(mask);
                    }
                    break;
                default:
                    {
                        regexMask = mask;
                    }
                    break;
            }
            regex = null;
            try
            {
                if (regexMask != null && regexMask.Length > 0)
                    regex = new System.Text.RegularExpressions.Regex(regexMask);
            }
            catch
            {
                regex = null;
            }
            return regex;
        }        

        private void UpdateMasks()
        {
            if (SearchMethod == MaskPatternMethod.Wildcards ||
                SearchMethod == MaskPatternMethod.RegularExpression)
            {
                _filterEditorControl.StartMask = StartMask;
                System.Text.RegularExpressions.Regex regEx = StringToRegEx(StartMask);
                _filterEditorControl.StartPatterns = new System.Text.RegularExpressions.Regex[] { regEx };
                _filterEditorControl.EndMask = StopMask;
                regEx = StringToRegEx(StopMask);
                _filterEditorControl.EndPatterns = new System.Text.RegularExpressions.Regex[] { regEx };
                _startMaskEventButton.Enabled = false;
                _stopMaskEventButton.Enabled = false;
                txtStartMask.ReadOnly = false;
                txtStopMask.ReadOnly = false;
                if (SearchMethod == MaskPatternMethod.Wildcards)
                    _filterEditorControl.MaskPattern = StreamInputConstants.SEARCHMETHOD_WILDCARDS;
                else
                    _filterEditorControl.MaskPattern = StreamInputConstants.SEARCHMETHOD_REGULAREXPRESSION;
            }
            else // search by events
            {
                if (_startMaskEvents != null)
                {
                    //update startmask
                    _filterEditorControl.StartMask = StartMask;
                    
                    var allRegEx = new System.Collections.Generic.List< 
                                                System.Text.RegularExpressions.Regex>();
                    foreach(var tEvent in _startMaskEvents)
                        allRegEx.Add(GetRegularExpressionFromEvent(tEvent));
                    
                    _filterEditorControl.StartPatterns = allRegEx.ToArray();
                }

                if(StartMask != "")
                {
                    _stopMaskEventButton.Enabled = true;
                }
                else
                {
                    _stopMaskEventButton.Enabled = false;
                    _stopMaskEvents = null;
                    _stopMaskEventTxt = "";
                }
                {
                    if (_stopMaskEvents != null)
                    {
                        //update stopmask
                        
                        var allRegEx = new System.Collections.Generic.List<
                            System.Text.RegularExpressions.Regex>();
                        foreach (var tEvent in _stopMaskEvents)
                            allRegEx.Add(GetRegularExpressionFromEvent(tEvent));

                        _filterEditorControl.EndPatterns = allRegEx.ToArray();
                    }            
                }
                _startMaskEventButton.Enabled = true;

                txtStartMask.ReadOnly = true;
                txtStopMask.ReadOnly = true;
                _filterEditorControl.MaskPattern = StreamInputConstants.SEARCHMETHOD_EVENTS;
            }
        }
        private string ReadResource(string key)
        {
            return _resourceManager.GetString(key);
        }
        private void SetFilterEditorProperties()
        {
            this._filterEditorControl.FilterEncoding = System.Text.Encoding.GetEncoding(this.EncodingPage);
            this._filterEditorControl.PreFilters = this._preFilterList;
            this._filterEditorControl.Provider = this.Provider;
        }        
        protected override void ShowProperties()
        {            
            _encodingComboBox.DisplayMember = "Name";
            System.Collections.Hashtable encodings = new System.Collections.Hashtable();
         
            System.Text.EncodingInfo[] encodingsInfo = System.Text.Encoding.GetEncodings();
            

            foreach (System.Text.EncodingInfo encodingInfo in encodingsInfo)
            {
                AddCodePage(encodingInfo.CodePage, encodings);
            }
            
            FillSearchMethodCombo();
            if (this.Properties == null)
                return;
            try
            {
                this.EncodingPage = int.Parse(this.Properties[StreamInputConstants.ENCODING_KEY].ToString());
            }
            catch
            {
                this.EncodingPage = System.Text.Encoding.UTF8.CodePage;
            }
            try
            {
                this.SearchMethod = (MaskPatternMethod)Enum.Parse(typeof(MaskPatternMethod), this.Properties[StreamInputConstants.SEARCHMETHOD_KEY].ToString());
            }
            catch { this.SearchMethod = MaskPatternMethod.Wildcards; }

            this.StartMask = this.Properties[StreamInputConstants.STARTMASK_KEY];
            this.StopMask = this.Properties[StreamInputConstants.STOPMASK_KEY];
            this.EscapeFilter = this.Properties[StreamInputConstants.ESCAPEFILTER_KEY];
            SetFilterEditorProperties();      
        }
        private void AddCodePage(int page, System.Collections.Hashtable encodings)
        {
            try
            {
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(page);
                if (encodings[encoding.CodePage] == null)
                {
                    encodings[encoding.CodePage] = encoding;
                    this._encodingComboBox.Items.Add(new ItemEncoder(encoding));
                }
            }
            catch { }
        }
        private void FillSearchMethodCombo()
        {
            _searchMethodComboBox.Items.Clear();
            try
            {
                int[] values = (int[])Enum.GetValues(typeof(MaskPatternMethod));
                MaskPatternMethod method;
                foreach (int i in values)
                {
                    method = (MaskPatternMethod)i;
                    _searchMethodComboBox.Items.Add(new Searcher(method));
                }
            }
            catch { }
            _searchMethodComboBox.SelectedIndex = 0;
        }
        protected override void RetrieveProperties()
        {
            if (this.Properties == null)
            {
                this.Properties = new System.Collections.Specialized.NameValueCollection();
            }
            this._preFilterList = this._filterEditorControl.PreFilters;
            this.Properties[StreamInputConstants.STARTMASK_KEY] = this.StartMask;
            this.Properties[StreamInputConstants.STOPMASK_KEY] = this.StopMask;
            this.Properties[StreamInputConstants.ENCODING_KEY] = this.EncodingPage.ToString();
            this.Properties[StreamInputConstants.ESCAPEFILTER_KEY] = this.EscapeFilter;
            this.Properties[StreamInputConstants.SEARCHMETHOD_KEY] = this.SearchMethod.ToString();
        }

        protected override bool ValidateData()
        {
            if (txtStartMask.Text == "")
            {
                return false;
            }
            return true;
        }

        private struct ItemEncoder
        {
            private System.Text.Encoding _encoding;

            public ItemEncoder(System.Text.Encoding _encoding)
            {
                this._encoding = _encoding;
            }
            public System.Text.Encoding Encoding
            {
                get { return _encoding; }
            }
            public string Name
            {
                get
                {
                    return string.Format("{1} ({0})", Encoding.CodePage, Encoding.EncodingName);
                }
            }
            public bool Equals(object obj)
            {
                if (!(obj is ItemEncoder))
                {
                    return false;
                }
                return _encoding.CodePage == ((ItemEncoder)obj).Encoding.CodePage;
            }
        }

        private void _encodingComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            this._filterEditorControl.FilterEncoding = System.Text.Encoding.GetEncoding(this.EncodingPage);
        }

        private void txtStartMask_TextChanged(object sender, EventArgs e)
        {
            string tempText = txtStartMask.Text.Trim();
            if (tempText != "")
            {
                UpdateMasks();
                txtStopMask.Enabled = true;
            }
            else
            {
                txtStopMask.Enabled = false;
                if (txtStopMask.Text.Trim() == "")
                    UpdateMasks();
                else
                {
                    txtStopMask.Text = "";
                }
                UpdateMasks();
            }
        }

        private void txtStopMask_TextChanged(object sender, EventArgs e)
        {
            UpdateMasks();
        }

        private void _searchMethodComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(SearchMethod == MaskPatternMethod.RegularExpression || 
                SearchMethod == MaskPatternMethod.Wildcards)
            {
                if (_stopMaskEvents != null ||
                    _startMaskEvents != null ||
                    _stopMaskEventTxt != "" ||
                    _startMaskEventTxt != "")
                {
                    _startMaskEvents = null;
                    _stopMaskEvents = null;
                    _stopMaskEventTxt = "";
                    _startMaskEventTxt = "";
                    StartMask = "";
                    StopMask = "";
                }
            }
            else if (SearchMethod == MaskPatternMethod.Events) //initialize it as empty if wasnt already
            {
                if (_stopMaskEvents == null &&
                    _startMaskEvents == null &&
                    _stopMaskEventTxt == "" &&
                    _startMaskEventTxt == "")
                {
                    StartMask = "";
                    StopMask = "";
                }
            }
            UpdateMasks();
        }
        private void ConfigurationEditor_Load(object sender, EventArgs e)
        {
            //Datamodel is send from parent - in this one the reads are made otherwise datamodel is set before selectstream and ready to be read
            _filterEditorControl.dataModel = this._dataModel;
            _filterEditorControl.ReadLastCapture();
            _filterEditorControl.CurrentSourceId = SourceId;
        }

        private void _startMaskEventButton_Click(object sender, EventArgs e)
        {
            GetEvents();
            if (_allEvents != null)
            {
                using (var form = new VideoOS.Transact.Providers.StreamInput.ConfigUI.EventSelectionForm(_allEvents.Values, 
                                                  GetEventIdsFromMask(StartMask)))
                {
                    if(form.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                    {
                        _startMaskEvents = form.SelectedEvents;
                        StartMask = GetMaskFromEvents(_startMaskEvents);
                    }
                }
            }
        }

        private void _stopMaskEventButton_Click(object sender, EventArgs e)
        {
            GetEvents();
            if (_allEvents != null)
            {
                using (var form = new VideoOS.Transact.Providers.StreamInput.ConfigUI.EventSelectionForm(_allEvents.Values, 
                                                  GetEventIdsFromMask(StopMask)))
                {
                    if(form.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                    {
                        _stopMaskEvents = form.SelectedEvents;
                        StopMask = GetMaskFromEvents(_stopMaskEvents);
                    }
                }
            }
        }


        // helper methods for managing event masks
        private string GetMaskFromEvents(VideoOS.Transact.Webservice.WSTransactEvent[] events)
        {
            var sb = new System.Text.StringBuilder();
            if (events != null)
            {
                for (int i = 0; i < events.Length; i++)
                {
                    sb.Append(events[i].Id.ToString());
                    if (i < events.Length - 1)
                        sb.Append(",");
                }
            }
            return sb.ToString();
        }

        private Guid[] GetEventIdsFromMask(string mask)
        {
            var allMaskId = mask.Split(',');

            var allIds = new System.Collections.Generic.List<System.Guid>();
            Guid eventId;
            foreach (var id in allMaskId)
            {
                if (Guid.TryParse(id.Trim(), out eventId))
                    allIds.Add(eventId);
            }
            return allIds.ToArray();
        }

        private void GetEvents()
        {
            if (_allEvents == null)
            {
                var events = _filterEditorControl.dataModel.GetEvents();
                if (events != null)
                {
                    _allEvents = new System.Collections.Generic.Dictionary<Guid, VideoOS.Transact.Webservice.WSTransactEvent>();
                    foreach (var tEvent in events)
                        _allEvents.Add(tEvent.Id, tEvent);
                }
            }
        }

        private string GetEventMaskText(VideoOS.Transact.Webservice.WSTransactEvent[] events)
        {
            var sb = new System.Text.StringBuilder();
            if (events != null)
            {
                for (int i = 0; i < events.Length; i++)
                {
                    sb.Append(events[i].Name);
                    if (i < events.Length - 1)
                        sb.Append(", ");
                }
            }
            return sb.ToString();
        }

        private void UpdateEventMasks(ref string mask, 
                                      ref VideoOS.Transact.Webservice.WSTransactEvent[] eventsToUpdate)
        {
            GetEvents();

            Guid[] allGuids = GetEventIdsFromMask(mask);
            if (_allEvents != null)
            {
                VideoOS.Transact.Webservice.WSTransactEvent tEvent;
                var allEvents = new System.Collections.Generic.List<
                    VideoOS.Transact.Webservice.WSTransactEvent>();
                foreach (var id in allGuids)
                {
                    if (_allEvents.TryGetValue(id, out tEvent))
                        allEvents.Add(tEvent);
                }
                eventsToUpdate = allEvents.ToArray();
                mask = GetMaskFromEvents(eventsToUpdate);
            }
        }

        public System.Text.RegularExpressions.Regex
            GetRegularExpressionFromEvent(VideoOS.Transact.Webservice.WSTransactEvent tEvent)
        {
            System.Text.RegularExpressions.Regex regEx = null;
            //case DOESNT apply with full reg ex !
            if (tEvent.SearchType == "Regex")
            {
                if(tEvent.CaseSensitive)
                    regEx = new System.Text.RegularExpressions.Regex(RealSearchString(tEvent), 
                                                     System.Text.RegularExpressions.RegexOptions.Multiline);
                else
                    regEx = new System.Text.RegularExpressions.Regex(RealSearchString(tEvent));
            }
            else
            {
                if (tEvent.CaseSensitive)
                    regEx = new System.Text.RegularExpressions.Regex(RealSearchString(tEvent));
                else
                    regEx = new System.Text.RegularExpressions.Regex(RealSearchString(tEvent),
                                                     System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }

            return regEx;
        }
        private string RealSearchString(VideoOS.Transact.Webservice.WSTransactEvent tEvent)
        {
            var realSearchString = tEvent.SearchString;
            if (!tEvent.CaseSensitive && tEvent.SearchType != "Regex")
                realSearchString = tEvent.SearchString.ToUpper();
                
            switch(tEvent.SearchType)
            {
                case "Simple":
                    realSearchString = WildCardRegEx.WildcardToRegex("*" + realSearchString + "*");
                    break;
                case "Wildcards":
                    realSearchString = WildCardRegEx.WildcardToRegex(realSearchString);
                    break;
                case "Exact":
                    realSearchString = "^" + System.Text.RegularExpressions.Regex.Escape(realSearchString) + @"\z";
                    break;
            }
            return realSearchString;
        }

    }
}
