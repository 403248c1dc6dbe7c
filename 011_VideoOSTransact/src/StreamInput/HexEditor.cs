/*
 * Renders a string as a grid of fixed-width character cells, draws control characters as small
 * boxed two-digit hex codes, and marks where filter strings occur in it. Whenever the data or the
 * filters change, ApplyFilters scans the string into a list of FilterUse spans and counts newline
 * filters to size the scroll area. The Paint handler then walks the string and those spans
 * together, drawing plain runs, the selection and each filter. The mouse handlers turn pixel
 * positions back into string indices through IndexFromScreenPos, which uses the same span list and
 * the cell sizes measured by the Font setter. Filters and encoding come from an enclosing
 * FilterEditorControl when the control sits in a Panel inside one, and from local fields
 * otherwise.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace VideoOS.Transact.StreamInput
{
	/// <summary>
	/// An editor for viewing HEX-code with colored filters
	/// </summary>
	public class HexEditor : System.Windows.Forms.UserControl
    {
        private const int SB_HORZ = 0x0;
        private const int SB_VERT = 0x1;

        /// <summary>
        /// Scroll window messages, watched in WndProc to raise ScrollChange.
        /// </summary>
        private const int WM_VSCROLL = 0x115;
        private const int WM_HSCROLL = 0x114;

        /// <summary>
        /// Returns the FilterEditorControl that hosts this control through an intermediate Panel,
        /// or null. When a host is present, Filters and FilterEncoding are read from it instead of
        /// the local fields.
        /// </summary>
        private FilterEditorControl EditorParent
        {
            get
            {
                if (Parent != null && Parent is Panel && Parent.Parent is FilterEditorControl)
                {
                    return Parent.Parent as FilterEditorControl;
                }
                return null;
            }
        }
        /// <summary>
        /// Gets or sets the horizontal scrollposition
        /// </summary>
        public int HScrollPos
        {
            get
            {
                // AutoScrollPosition reports the offset as negative coordinates, so it is negated
                // here. For example, a view scrolled 40 pixels right reads -40 from
                // AutoScrollPosition and 40 from this property.
                return -AutoScrollPosition.X;
            }
            set
            {
                // The AutoScrollPosition setter takes positive values, so the value is passed as
                // is and the current vertical position is kept.
                AutoScrollPosition = new Point(value, VScrollPos);
                this.Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the Vertical scrollposition
        /// </summary>
        public int VScrollPos
        {
            get
            {
                return -AutoScrollPosition.Y;
            }
            set
            {
                AutoScrollPosition = new Point(HScrollPos, value);
                this.Invalidate();
            }
        }

        private IList _lineStartList = new ArrayList();
        /// <summary>
        /// The local filter list is used only when no FilterEditorControl host is found; see
        /// Filters.
        /// </summary>
        private ArrayList _filters = new ArrayList();
        /// <summary>
        /// Encoding used when there is no host; the number is a code page identifier passed to
        /// Encoding.GetEncoding.
        /// </summary>
        private Encoding _encoding = Encoding.GetEncoding(865);
        private string _dataString = "";
        /// <summary>
        /// -1 in both selection fields means no selection. Otherwise they are inclusive indices
        /// into DataString in the order the drag set them, so the start can be greater than the
        /// end.
        /// </summary>
        private int _selectedStart = -1;
        private int _selectedEnd = -1;
        /// <summary>
        /// When true, every character of DataString, filter matches included, is drawn one cell
        /// wide, with a colored background on matches. When false, plain filter matches are hidden
        /// and substitution filters show their substitution text. Mouse selection works only when
        /// true.
        /// </summary>
        private bool _drawFilteredData = true;
        private HexEditFilter _selectedFilter;

        /// <summary>
        /// Gets or sets the selected filter
        /// </summary>
        public HexEditFilter SelectedFilter
        {
            get { return _selectedFilter; }
            set
            {
                // SelectedFilterChange is raised on every assignment, even when the value is
                // unchanged or null.
                _selectedFilter = value;
                OnSelectedFilterChange(this, new EventArgs());
            }
        }
        public event System.EventHandler SelectedFilterChange;
        protected void OnSelectedFilterChange(object sender, EventArgs e)
        {
            if (SelectedFilterChange != null)
            {
                SelectedFilterChange(sender, e);
            }

        }

        /// <summary>
        /// Gets or sets the encoding of the ascii-signs
        /// </summary>
        public Encoding FilterEncoding
        {
            get
            {
                if (EditorParent != null)
                {
                    return EditorParent.FilterEncoding;
                }
                return _encoding;
            }
            set
            {
                _encoding = value;
            }
        }

        /// <summary>
        /// Gets or sets the datastring
        /// </summary>
        public string DataString
        {
            get { return _dataString; }
            set
            {
                // The selection is cleared first because its indices refer to the old string.
                // ApplyFilters then rebuilds the filter spans and the scroll size before the
                // repaint.
                _dataString = value;
                SelectedStart = SelectedEnd = -1;
                ApplyFilters();
                this.Invalidate();
            }
        }

        public bool DrawFilteredData
        {
            get
            {
                return _drawFilteredData;
            }
            set
            {
                _drawFilteredData = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets the filters to match the datastring with
        /// </summary>
        public ArrayList Filters
        {
            get
            {
                if (EditorParent != null)
                {
                    return EditorParent.Filters;
                }
                return _filters;
            }
        }

        public int SelectFrom
        {
            get
            {
                // Gives the lower end of the selection whatever the drag direction; it is -1 when
                // nothing is selected.
                return Math.Min(SelectedStart, SelectedEnd);
            }
        }

        internal int SelectedStart
        {
            get { return _selectedStart; }
            set
            {
                // Each assignment raises SelectedTextChange, so clearing both ends raises it
                // twice.
                _selectedStart = value;
                OnTextSelectedChange(this, new EventArgs());
            }
        }

        internal int SelectedEnd
        {
            get { return _selectedEnd; }
            set
            {
                _selectedEnd = value;
                OnTextSelectedChange(this, new EventArgs());
            }
        }

        private string _endMask;
        public string EndMask
        {
            get { return _endMask; }
            set { _endMask = value; }
        }
        private string _startMask;
        public string StartMask
        {
            get { return _startMask; }
            set { _startMask = value; }
        }
        private string _maskPattern;
        public string MaskPattern
        {
            get { return _maskPattern; }
            set { _maskPattern = value;; }
        }
        private Regex[] _endPatterns = null;
        public Regex[] EndPatterns
        {
            get { return _endPatterns; }
            set
            { 
                _endPatterns = value;
                // The control repaints at once only while filtered data is hidden; otherwise the
                // new patterns take effect at the next paint.
                if (!DrawFilteredData)
                {
                    this.Invalidate();
                }
            }
        }
        private Regex[] _startPatterns = null;
        public Regex[] StartPatterns
        {
            get { return _startPatterns; }
            set
            { 
                _startPatterns = value;
                if (!DrawFilteredData)
                {
                    this.Invalidate();
                }
            }
        }
        public event System.EventHandler SelectedTextChange;
        protected void OnTextSelectedChange(object sender, EventArgs e)
        {
            if (SelectedTextChange != null)
            {
                SelectedTextChange(sender, e);
            }
        }
        public int SelectTo
        {
            get
            {
                // Gives the upper, inclusive end of the selection.
                return Math.Max(SelectedStart, SelectedEnd);
            }
        }
        public event System.EventHandler ScrollChange;
        protected void OnScrollChange(object sender, EventArgs e)
        {
            if (ScrollChange != null)
            {
                ScrollChange(sender, e);
            }
        }
        public string SelectedString
        {
            get
            {
                // Returns empty when either end is unset or when the selection begins at or after
                // the last character. In a 10-character string, 9..9 gives "", while 3..5 gives
                // the characters at indices 3, 4 and 5.
                if (SelectedStart == -1 || SelectedEnd == -1 || (SelectFrom >= DataString.Length - 1))
                {
                    return "";
                }

                return DataString.Substring(SelectFrom, SelectTo - SelectFrom + 1);
            }
        }

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// _lineHeight and _charWidth are the pixel size of one grid cell, set by the Font setter.
        /// _lineCount and _maxLineLength give the content extent in cells and are set by
        /// ApplyFilters.
        /// </summary>
        private int _lineHeight;
        private int _charWidth;
        private int _lineCount;
        private int _maxLineLength;
        /// <summary>
        /// Font for the hex codes drawn inside control-character boxes.
        /// </summary>
        private Font _smallFont = new Font("Small Font", 5, FontStyle.Regular, GraphicsUnit.Point, 0);
        /// <summary>
        /// Translucent backgrounds (alpha 64) that DrawFilter uses for plain, substitution and
        /// newline filter matches.
        /// </summary>
        private readonly Brush _filterBrush = new SolidBrush(Color.FromArgb(64, 255, 0, 0));
        private readonly Brush _substitutionBrush = new SolidBrush(Color.FromArgb(64, 0, 255, 0));
        private readonly Brush _newLineBrush = new SolidBrush(Color.FromArgb(64, 0, 0, 255));

        /// <summary>
        /// Pixel origin of the content, equal to AutoScrollPosition. Each paint refreshes it;
        /// IndexFromScreenPos reads it, and DrawFilter returns x to it after a newline filter.
        /// </summary>
        private int _xBase;
        private int _yBase = 0;

        /// <summary>
        /// Filter spans in ascending start order, rebuilt by ApplyFilters and read by Paint,
        /// IndexFromScreenPos, IsAFilterInRange and GetUsedFilter.
        /// </summary>
        private ArrayList _filterUseList = new ArrayList();

        private static readonly StringFormat _smallStringFormat = new StringFormat();

        /// <summary>
        /// Static field initializers run before this body whatever their textual order, so
        /// _textStringFormat, declared below, already exists here. Hex codes are centered in their
        /// box; ordinary characters are centered horizontally and aligned to the bottom of the
        /// cell.
        /// </summary>
        static HexEditor()
        {
            _smallStringFormat.Alignment = StringAlignment.Center;
            _smallStringFormat.LineAlignment = StringAlignment.Center;
            _textStringFormat.Alignment = StringAlignment.Center;
            _textStringFormat.LineAlignment = StringAlignment.Far;
        }

        private static readonly StringFormat _textStringFormat = new StringFormat();

        public HexEditor()
        {
            InitializeComponent();
            
            // Painting is done in user code with double buffering. ResizeRedraw repaints on each
            // resize, so the paint bitmap, which is sized to the client area, is rebuilt.
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.ResizeRedraw |
                     ControlStyles.UserMouse |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer, true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// The this.Font assignment below resolves to this class's Font property, so its setter
        /// measures _lineHeight and _charWidth. IndexFromScreenPos divides by both, so they must
        /// not stay zero.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // HexEditor
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "HexEditor";
            this.Size = new System.Drawing.Size(296, 232);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.HexEditor_MouseUp);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.HexEditor_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.HexEditor_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.HexEditor_MouseDown);
        }

        #endregion

        /// <summary>
        /// ScrollChange is raised before base handling processes the message, so a handler reading
        /// the position may still see the value from before this scroll.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_VSCROLL || 
                m.Msg == WM_HSCROLL)
            {
                OnScrollChange(this, new EventArgs());
            }
            base.WndProc(ref m);
        }
        /// <summary>
        /// Returns positive offsets, the same form SetScrollPos passes to AutoScrollPosition, so
        /// the two round-trip.
        /// </summary>
        public Point GetScrollPos()
        {
            return new Point(HScrollPos, VScrollPos);
        }
        public void SetScrollPos(Point pos)
        {
            AutoScrollPosition = pos;
            this.Invalidate();
        }

        /// <summary>
        /// Gets or sets the font of the editor
        /// </summary>
        public Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                // The line height is the font height plus 2 pixels. The character width is the
                // measured width of 1000 'W's divided by 1000, plus 2 pixels: a measured width of
                // 7000.4 gives 7000 / 1000 + 2 = 9.
                _lineHeight = (int)(base.Font.GetHeight() + 2);
                Graphics g = CreateGraphics();
                _charWidth = (int)g.MeasureString(new String('W', 1000), Font).Width / 1000 + 2;
                g.Dispose();
                Invalidate();
            }
        }

        public int LineHeight
        {
            get
            {
                return _lineHeight;
            }
        }

        /// <summary>
        /// Sorts the filter list longest first, so ApplyFilters, which takes the first filter that
        /// matches at each position, prefers a longer filter over a shorter one that is its prefix.
        /// When a host exists, the host's list is reordered. Call this after changing Filters.
        /// </summary>
        public void UpdateFilters()
        {
            IComparer com = new FilterComparer();
            Filters.Sort(com);
            ApplyFilters();
            Invalidate();
        }
        /// <summary>
        /// Maps a pixel to a DataString index, assuming each character fills one cell. Negative
        /// coordinates clamp to 0, and points below the last row give the last index. Row 0 counts
        /// columns from the start; row n counts from just past the n-th newline filter. With cells
        /// 9x14, no scroll and (30, 30): row 2, column 3, so if the second newline span ends at 13
        /// the result is 17.
        /// </summary>
        public int IndexFromScreenPos(int x, int y)
        {
            if (x < 0)
            {
                x = 0;
            }
            if (y < 0)
            {
                y = 0;
            }
            // Subtracting the origin converts view pixels to content pixels; _yBase is zero or
            // negative when scrolled.
            int line = (y - _yBase) / _lineHeight;
            int pos = (x - _xBase)/ _charWidth;

			if (line >= _lineCount)
			{
				return DataString.Length - 1;
			}

            if (line == 0)
            {
				return pos;
            }

			// Walks the spans until the row's preceding newline filter is reached; index is left
			// on that filter's span.
			int currentline = 1;
			int index = -1;
			while(_filterUseList != null && currentline <= line)
			{
				index++;
				if (((FilterUse) _filterUseList[index])._filter.IsNewLine)
				{
					currentline++;
				}
			}
			if (index == -1)
			{
				return 0;
			}

            return ((FilterUse)_filterUseList[index])._end + 1 + pos;
        }
		
		/// <summary>
		/// True between a left-button press and the next release; MouseMove selects only while it
		/// is set.
		/// </summary>
		private bool _mouseDown = false;

		#region Event code

		private void HexEditor_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		    // Right-button and filtered-view presses leave the current selection alone.
		    if (e.Button != MouseButtons.Left || !DrawFilteredData)
		    {
		        return;
		    }
		    SelectedStart = -1;
		    SelectedEnd = -1;
		    _mouseDown = true;
		    Invalidate();
		}

		private void HexEditor_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		    if (!_mouseDown || !DrawFilteredData)
		    {
		        return;
		    }
		    int index = IndexFromScreenPos(e.X, e.Y);
		    if (index < 0)
		    {
		        return;
		    }
		    // Columns past the end of the string clamp to the last character.
		    if (index >= DataString.Length)
		    {
		        index = DataString.Length - 1;
		    }

		    // Cancels the whole selection when IsAFilterInRange reports a filter between the
		    // anchor and the pointer, or under the pointer itself. Paint draws a selection only
		    // inside a plain run.
		    if (SelectedStart != -1 && IsAFilterInRange(SelectedStart, index) || IsAFilterInRange(index, index))
		    {
		        SelectedStart = -1;
		        SelectedEnd = -1;
		        Invalidate();
		    }
		    else
		    {
		        // The first valid move sets the anchor. Later moves change only SelectedEnd, and a
		        // repaint happens only when it changes.
		        if (SelectedStart == -1)
		        {
		            SelectedStart = index;
		            SelectedEnd = index;
		            Invalidate();
		        }
		        else if (SelectedEnd != index)
		        {
		            SelectedEnd = index;
		            Invalidate();
		        }
		    }
		}

		private void HexEditor_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		    if (!DrawFilteredData)
		    {
		        return;
		    }
		    _mouseDown = false;
		    int index = IndexFromScreenPos(e.X, e.Y);

		    // On release, the filter under the pointer is reported, or null over plain data, even
		    // after a drag.
		    SelectedFilter = GetUsedFilter(index);
		}

		#endregion

		#region Drawing code

		private void HexEditor_Paint(object sender, PaintEventArgs e)
		{
			// Draws content into an off-screen bitmap 2 pixels smaller than the client area, then
			// copies it inside the 3D border at (1, 1).
			ControlPaint.DrawBorder3D(e.Graphics, 0, 0, this.Width, this.Height, Border3DStyle.SunkenInner, Border3DSide.All);

			Size clientSize = ClientSize;
			if (clientSize.Width <= 2 || clientSize.Height <= 2)
			{
				return;
			}
			Bitmap bm = new Bitmap(clientSize.Width - 2, ClientSize.Height - 2);
            Graphics g = Graphics.FromImage(bm);
			// Keeps the drawing origin equal to the scroll offset; when it changed, another paint
			// is queued so the whole area is redrawn with the new origin.
			if (_xBase != -HScrollPos || _yBase != -VScrollPos)
			{
				_xBase = -HScrollPos;
				_yBase = -VScrollPos;
				Invalidate();
			}

            g.FillRectangle(SystemBrushes.Window, 0, 0, Width, Height);

            // Without start patterns all text counts as started; with them, text stays light gray
            // until a plain run matches a start pattern.
            bool start = true;
            if (_startPatterns != null )
            {
                start = false;
            }

			float x = _xBase;
            float y = _yBase;
			
            // endIndex is the start of the next filter span, or the string length when no span
            // remains. i moves through the string in alternating plain runs and filter spans.
            int endIndex = this.DataString.Length;
			int fu = 0;
            if (_filterUseList.Count > 0)
            {
                endIndex = ((FilterUse)_filterUseList[fu])._start;
            }

            int i = 0;
            while (i < this.DataString.Length)
            {
                if (i < endIndex)
                {
                    // The whole plain run up to the next filter is the text tested against the
                    // start and end patterns; a start match draws a rule above the current row.
                    string line = this.DataString.Substring(i, endIndex-i);
                    if (_startPatterns != null && IsMatch(_startPatterns, line))
                    {
                        g.DrawLine(Pens.Black, 0, y, Width, y);
                        start = true;
                    }
                    // The run is split into up to three draws around the selection: a run 0..9
                    // with selection 3..5 draws 0..2, then 3..5 highlighted, then 6..9. With no
                    // selection SelectFrom is -1, so only the last draw runs.
                    if (SelectFrom > i)
                    {
                        int notSelectedEnd = Math.Min(SelectFrom, endIndex);
                        int notSelectedLength = notSelectedEnd - i;
                        DrawString(g, this.DataString.Substring(i, notSelectedLength), ref x, ref y, false, start);
                        i = i + notSelectedLength;
                    }
                    if (i == SelectFrom)
                    {
                        int selectLength = SelectTo - SelectFrom + 1;
                        DrawString(g, this.DataString.Substring(i, selectLength), ref x, ref y, true, start);
                        i = i + selectLength;
                    }
                    if (i < endIndex)
                    {
                        int inSelectedEnd = Math.Min(endIndex, this.DataString.Length);
                        int inSelectedLength = inSelectedEnd - i;
                        DrawString(g, this.DataString.Substring(i, inSelectedLength), ref x, ref y, false, start);
                        i = i + inSelectedLength;
                    }
                    // An end match closes a started region with a rule under the current row; it
                    // needs both pattern sets and an open region.
                    if (start && _startPatterns != null && _endPatterns != null && IsMatch(_endPatterns, line))
                    {
                        g.DrawLine(Pens.Black, 0, y + _lineHeight, Width, y + _lineHeight);
                        start = false;
                    }
                }
                else
                {
                    // Here i equals the next span's start, so the whole filter is drawn and the
                    // following span's start becomes the new limit.
                    HexEditFilter f = ((FilterUse)_filterUseList[fu])._filter;
                    DrawFilter(g, f, ref x, ref y, start);
                    i = i + f.Length;
                    fu++;
                    if (fu < _filterUseList.Count)
                    {
                        endIndex = ((FilterUse)_filterUseList[fu])._start;
                    }
                    else
                    {
                        endIndex = this.DataString.Length ;
                    }
                }
            }

            e.Graphics.DrawImageUnscaled(bm, 1, 1);
            g.Dispose();
            bm.Dispose();
        }

        /// <summary>
        /// Draws one filter match at the current position and advances x and y. Newline filters
        /// always move to the start of the next row, even when their text is hidden. With
        /// DrawFilteredData false, substitution filters draw their substitution text and plain
        /// filters draw nothing and take no width.
        /// </summary>
        private void DrawFilter(Graphics g, HexEditFilter filter, ref float x, ref float y, bool isStarted)
        {
            Brush b = _filterBrush;
            if (filter.IsNewLine)
            {
                if (DrawFilteredData)
                {
                    b = _newLineBrush;
                    // The background covers one cell per character of the filter string, behind
                    // the text drawn over it.
                    g.FillRectangle(b, x, y + 1, _charWidth * filter.FilterString.Length, _lineHeight - 2);
                    DrawString(g, filter.FilterString, ref x, ref y, false, isStarted);
                }
                y = y + _lineHeight;
                x = _xBase;
            }
            else if (filter.IsSubstitution)
            {
                if (DrawFilteredData)
                {
                    b = _substitutionBrush;
                    g.FillRectangle(b, x, y + 1, _charWidth * filter.FilterString.Length, _lineHeight - 2);
                    DrawString(g, filter.FilterString, ref x, ref y, false, isStarted);
                }
                else
                {
                    DrawString(g, filter.SubstitutionString, ref x, ref y, false, isStarted);
                }
            }
            else
            {
                if (DrawFilteredData)
                {
                    g.FillRectangle(b, x, y + 1, _charWidth * filter.FilterString.Length, _lineHeight - 2);
                    DrawString(g, filter.FilterString, ref x, ref y, false, isStarted);
                }
            }
        }

        /// <summary>
        /// Draws s one cell per character, advancing x by _charWidth each time and leaving y
        /// unchanged.
        /// </summary>
        private void DrawString(Graphics g, string s, ref float x, ref float y, bool selected, bool isStarted)
        {
            for (int i = 0; i < s.Length; i++)
            {
                char c = s.ToCharArray()[i];
                if (char.IsControl(c))
                {
                    // Control characters are shown as their code in lowercase hex, padded to two
                    // digits: tab (9) gives "09" and carriage return (13) gives "0d".
                    string text = String.Format("{0:x}", Convert.ToInt16(c));
                    if (text.Length == 1)
                    {
                        text = "0" + text;
                    }
                    if (selected)
                    {
                        g.FillRectangle(SystemBrushes.Highlight, new RectangleF(x, y, _charWidth, _lineHeight));
                    }
                    RectangleF r = new RectangleF(x, y, (float)_charWidth, (float)_lineHeight);
                    // A negative inflation shrinks the box toward a square. With _charWidth 9 and
                    // _lineHeight 14, (9 - 14) / 2 truncates to -2, giving a box 10 pixels high
                    // starting 2 pixels down.
                    r.Inflate(0, ((int)((_charWidth - _lineHeight) / 2)));
                    DrawRoundRect(g, Pens.DarkCyan, r.Left, r.Top, r.Width - 1, r.Height, 2);
                    // The text rectangle is shifted 1 pixel left to center it in the box, which is
                    // drawn 1 pixel narrower than the cell.
                    r = new RectangleF(x - 1, y, _charWidth, _lineHeight);
                    g.DrawString(text, this._smallFont, Brushes.DarkCyan, r, _smallStringFormat);
                }
                else
                {
                    Brush b = SystemBrushes.WindowText;
                    // Characters outside a started region are grayed; selection overrides either
                    // color.
                    if (!isStarted)
                    {
                        b = Brushes.LightGray;
                    }

                    if (selected)
                    {
                        b = SystemBrushes.HighlightText;
                        g.FillRectangle(SystemBrushes.Highlight, new RectangleF(x, y, _charWidth, _lineHeight));
                    }
                    g.DrawString(c.ToString(), Font, b, new RectangleF(x, y, _charWidth, _lineHeight), _textStringFormat);
                }
                x = x + _charWidth;
            }
        }

        /// <summary>
        /// Draws a roundrectangle
        /// </summary>
        /// <param name="g">The graphics object to draw on</param>
        /// <param name="p">The pen to draw the rectangle</param>
        /// <param name="X">X-coord of the rectangle</param>
        /// <param name="Y">Y-coord of the rectangle</param>
        /// <param name="width">Width of the rectangle</param>
        /// <param name="height">Height of the rectangle</param>
        /// <param name="radius">Radius of the rounded edges of the rectangle</param>
        public void DrawRoundRect(Graphics g, Pen p, float X, float Y, float width,
        float height, float radius)
        {
            // Builds the outline with CreateRoundPath, strokes it and disposes the temporary path;
            // the pen stays the caller's.
            GraphicsPath gp = new GraphicsPath();
            CreateRoundPath(gp, X, Y, width, height, radius);
            g.DrawPath(p, gp);
            gp.Dispose();
        }
        /// <summary>
        /// Draws a rounded corner rectangle filled with the specified brush
        /// </summary>
        /// <param name="g">The graphics object for drawing</param>
        /// <param name="brush">The brush object for filling</param>
        /// <param name="X">The X coorinate value for the top left point</param>
        /// <param name="Y">The Y coorinate value for the top left point</param>
        /// <param name="width">Width of the rectangle</param>
        /// <param name="height">Height of the rectangle</param>
        /// <param name="radius">Radius of the rounded corner</param>
        public void FillRoundRect(Graphics g, Brush brush, float X, float Y, float width,
        float height, float radius)
        {
            // Fills the same outline CreateRoundPath builds for DrawRoundRect; the brush stays the
            // caller's.
            GraphicsPath gp = new GraphicsPath();
            CreateRoundPath(gp, X, Y, width, height, radius);
            g.FillPath(brush, gp);
            gp.Dispose();
        }
        /// <summary>
        /// Generates a round shaped GraphicPath
        /// </summary>
        /// <param name="gp">The GraphicsPath object to contain the shape</param>
        /// <param name="X">The X coordinates of the upper left corner</param>
        /// <param name="Y">The Y coordinates of the upper left corner</param>
        /// <param name="width">Width of the shape</param>
        /// <param name="height">Height of the shape</param>
        /// <param name="radius">Corner radius</param>
        private static void CreateRoundPath(GraphicsPath gp, float X, float Y, float width,
        float height, float radius)
        {
            // Traces the outline clockwise from the top edge. Each arc sweeps 90 degrees inside a
            // square of side 2 * radius: top-right from 270, bottom-right from 0, bottom-left from
            // 90, top-left from 180. Straight edges join the arcs, and CloseFigure joins the end
            // to the start.
            gp.AddLine(X + radius, Y, X + width - (radius * 2), Y);
            gp.AddArc(X + width - (radius * 2), Y, radius * 2, radius * 2, 270, 90);
            gp.AddLine(X + width, Y + radius, X + width, Y + height - (radius * 2));
            gp.AddArc(X + width - (radius * 2), Y + height - (radius * 2), radius * 2, radius
            * 2, 0, 90);
            gp.AddLine(X + width - (radius * 2), Y + height, X + radius, Y + height);
            gp.AddArc(X, Y + height - (radius * 2), radius * 2, radius * 2, 90, 90);
            gp.AddLine(X, Y + height - (radius * 2), X, Y + radius);
            gp.AddArc(X, Y, radius * 2, radius * 2, 180, 90);
            gp.CloseFigure();
        }

        #endregion

		#region Utility code

		private bool IsMatch(Regex[] patterns, string line)
		{
			// Null entries are skipped; an empty array gives false.
			foreach (Regex r in patterns)
			{
				if (r != null && r.IsMatch(line))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Scans left to right. At each position the first filter in Filters whose text occurs
		/// there wins, its span is recorded, and the scan resumes right after it. With "\r\n"
		/// sorted before "\r", "a\r\nb" yields one span, 1..2.
		/// </summary>
		private void ApplyFilters()
		{
			_filterUseList.Clear();
            for (int i = 0; i < this.DataString.Length; i++)
            {
                foreach (HexEditFilter f in Filters)
                {
                    // Filters longer than the text remaining from i are skipped at this position.
                    if (DataString.Length >= i + f.Length)
                    {
                        string str = this.DataString.Substring(i, f.Length);
                        if (str == f.FilterString)
                        {
							_filterUseList.Add(new FilterUse(i, f));
                            i = i + f.Length - 1;
                            break;
                        }
                    }
                }
            }

            // Counts rows as one plus one per newline filter, and takes the widest row as the
            // largest gap between newline span ends. A 20-character string with newline spans
            // ending at 5 and 13 gives gaps 5, 8 and 7, so _lineCount is 3 and _maxLineLength is
            // 8.
            _lineCount = 1;
		    _maxLineLength = 0;
		    int charCount = 0;
		    int filterUseNo = 0;
		    while (_filterUseList != null && filterUseNo < _filterUseList.Count)
            {
				FilterUse fu = (FilterUse) _filterUseList[filterUseNo];
				if (fu._filter.IsNewLine)
				{
					++_lineCount;
					_maxLineLength = Math.Max(fu._end - charCount, _maxLineLength);
					charCount = fu._end;
				}
				filterUseNo++;
            }

            _maxLineLength = Math.Max(DataString.Length - charCount, _maxLineLength);

			// The scroll area covers the widest row plus 5 pixels and all rows; _charWidth and
			// _lineHeight must already be measured.
			this.AutoScrollMinSize = new Size(_charWidth * _maxLineLength + 5, _lineHeight * _lineCount);
			AdjustScrollPos();
		}
		
		/// <summary>
		/// Keeps the scroll position within the new content: an axis whose content fits the control
		/// resets to 0, otherwise the position is capped at the content size. Any exception raised
		/// while scrolling is swallowed.
		/// </summary>
		private void AdjustScrollPos()
		{
			try
			{
				Point scrollPos = GetScrollPos();
				int width = _charWidth * _maxLineLength;

				int height = _lineHeight * _lineCount;
				int x = 0;
				if (width > this.Width)
				{
					x = Math.Min(width, scrollPos.X);
				}
				int y = 0;
				if (height > this.Height)
				{
					y = Math.Min(height, scrollPos.Y);
				}
				Point pos = new Point(x, y);
				SetScrollPos(pos);
			}
			catch{}
		}


        /// <summary>
        /// True if any span overlaps from..to inclusive: it starts inside, ends inside, or encloses
        /// the range. A span 4..5 overlaps 5..8 and 2..4 but not 6..9.
        /// </summary>
        private bool IsAFilterInRange(int from, int to)
        {
            foreach (FilterUse f in _filterUseList)
            {
                if (((f._start >= from) && (f._start <= to)) ||
                    ((f._end >= from) && (f._end <= to)) ||
                    ((f._start < from) && (f._end > to)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the filter of the first span, in start order, that covers index, or null.
        /// </summary>
        private HexEditFilter GetUsedFilter(int index)
        {
            foreach (FilterUse f in _filterUseList)
            {
                if (f._start <= index && f._end >= index)
                {
                    return f._filter;
                }
            }
            return null;
        }
        /// <summary>
        /// One filter: the text to find, optional substitution text, and whether a match ends a
        /// displayed row. The constructors are internal. The properties can be changed later, but
        /// the spans update only when ApplyFilters runs again, through UpdateFilters or a new
        /// DataString.
        /// </summary>
        public class HexEditFilter
        {
            private string _filterString;
            private string _substitutionString;
            private bool _isNewLine;

            internal HexEditFilter(string filterstring, string substitutionstring, bool isNewLine)
            {
                _filterString = filterstring;
                _substitutionString = substitutionstring;
                _isNewLine = isNewLine;
            }

            internal HexEditFilter(string filterstring, bool isNewLine)
                : this(filterstring, null, isNewLine)
            {
            }

            internal HexEditFilter(string filterstring, string substitutionstring)
                : this(filterstring, substitutionstring, false)
            {
            }

            internal HexEditFilter(string filterstring)
                : this(filterstring, null, false)
            {
            }
            public string FilterString
            {
                get
                {
                    return _filterString;
                }
                set
                {
                    _filterString = value;
                }
            }
            public string SubstitutionString
            {
                get
                {
                    return _substitutionString;
                }
                set
                {
                    _substitutionString = value;
                }
            }

            public bool IsNewLine
            {
                get
                {
                    return _isNewLine;
                }
                set
                {
                    _isNewLine = value;
                }
            }
            /// <summary>
            /// A filter counts as a substitution whenever SubstitutionString is non-null, even when
            /// it is empty.
            /// </summary>
            public bool IsSubstitution
            {
                get
                {
                    return _substitutionString != null;
                }
            }
            public int Length
            {
                get
                {
                    // Null filter text counts as length 0, which FilterUse and ApplyFilters rely
                    // on.
                    if (_filterString == null)
                    {
                        return 0;
                    }
                    return _filterString.Length;
                }
            }

            public string ToFilterString(Encoding encoding)
            {
                return StringToListString(FilterString, encoding);
            }

            public string ToSubstitutionString(Encoding encoding)
            {
                return StringToListString(SubstitutionString, encoding);
            }

            /// <summary>
            /// Combines the three fields that Equals compares, with multiplier 29; null strings
            /// contribute 0.
            /// </summary>
            public override int GetHashCode()
            {
                int result = _filterString != null ? _filterString.GetHashCode() : 0;
                result = 29 * result + (_substitutionString != null ? _substitutionString.GetHashCode() : 0);
                result = 29 * result + _isNewLine.GetHashCode();

                return result;
            }

            public override bool Equals(Object obj)
            {
                if (this == obj) return true;

                HexEditFilter that = obj as HexEditFilter;
                if (that == null) return false;

                if (!_isNewLine.Equals(that._isNewLine)) return false;
                // String != compares by value, so separately built filters with the same texts and
                // flag are equal.
                if (_filterString != that._filterString) return false;
                if (_substitutionString != that._substitutionString) return false;
                
                return true;
            }

            /// <summary>
            /// Builds a comma-separated display list: printable characters appear as themselves,
            /// control characters as their encoded bytes in hex. With an ASCII-compatible encoding,
            /// "A\tB" gives "A, 0x09, B".
            /// </summary>
            public string StringToListString(string str, Encoding encoding)
            {
                StringBuilder sb = new StringBuilder();
                Boolean first = true;
                foreach (Char c in str.ToCharArray())
                {
                    if (Char.IsControl(c))
                    {
                        Char[] tmp;
                        tmp = new Char[1];
                        tmp[0] = c;
                        Byte[] bytes = encoding.GetBytes(tmp);
                        foreach (Byte b in bytes)
                        {
                            // Bytes below 16 get an explicit 0 so every byte shows two hex digits:
                            // 9 becomes 0x09, not 0x9.
                            if (b < 16)
                            {
                                if (!first)
                                {
                                    sb.Append(", ");
                                }
                                sb.AppendFormat("0x0{0:x}", b);
                            }
                            else
                            {
                                if (!first)
                                {
                                    sb.Append(", ");
                                }
                                sb.AppendFormat("0x{0:x}", b);
                            }
                        }
                    }
                    else
                    {
                        if (!first)
                        {
                            sb.Append(", ");
                        }
                        sb.Append(c);
                    }
                    first = false;
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// One match of a filter in DataString. _end is inclusive (start + length - 1), so a
        /// 2-character filter at 4 spans 4..5.
        /// </summary>
        public struct FilterUse
        {
            internal int _start;
            internal int _end;
            internal HexEditFilter _filter;

			internal FilterUse(int start, HexEditFilter filter)
			{
				_start = start;
				_end = start + filter.Length - 1;
				_filter = filter;
			}
        }

        /// <summary>
        /// Orders filters longest first with null entries last; identical filter strings compare
        /// equal. Two different strings of the same length return 1 in either order, so their
        /// relative order after sorting is not fixed.
        /// </summary>
        public class FilterComparer : IComparer
        {
            #region IComparer Members

            int IComparer.Compare(object x, object y)
            {
                HexEditFilter f1 = x as HexEditFilter;
                HexEditFilter f2 = y as HexEditFilter;

                if (f1 == null)
                    return 1;
                if (f2 == null)
                    return -1;

                if (f1.FilterString == f2.FilterString)
                    return 0;
                else if (f1.FilterString.Length > f2.FilterString.Length)
                    return -1;
                else
                    return 1;
            }

            #endregion
        }
        #endregion
    }
}
