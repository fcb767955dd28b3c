using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Resources;
using C1.Win.C1Report;
using C1.Win.ElteRo.Util;

namespace C1.Win.ElteRo
{
	/// <summary>
	///Класс, представляющий объект ClipboardHandler, наследующий объект Object, 
	///который поддерживает реализацию данной конструкции (...).
	/// </summary>
	public class ClipboardHandler
	{
        /// <summary>
        /// Private clipboard format name. Fields are stored as report definition text under it.
        /// </summary>
        const string _clipFormat = "cfC1Fields";

        ElteRo    _owner;

        internal ClipboardHandler(ElteRo owner)
        {
            _owner = owner;
        }

        /// <summary>
		/// Возвращает признак того, можно ли копировать(вставлять)
		///полученное значение в буфер обмена;
		///в конкретном случае - внутри отчета.
		/// </summary>
        public bool CanCut
        {
            get { return _owner._selection.Count > 0; }
        }

        /// <summary>
		/// Возвращает признак того, можно ли вставлять
		///данные из буфера обмена;
		///в конкретном случае - внутри отчета.
		/// </summary>
        public bool CanPaste
        {
            get
            {
                if (_owner._report == null)
                    return false;

                // A negative paste section means there is no target section, so pasting is
                // disabled.
                if (_owner._pasteSection < 0)
                    return false;

                IDataObject idataObject = Clipboard.GetDataObject();
                return idataObject != null && idataObject.GetDataPresent(_clipFormat);
            }
        }

        /// <summary>
		/// Выполняет копирование внутри отчета с последующим его 
		///удалением.
		/// </summary>
		/// <returns>Возвращает true</returns>
        public bool Cut()
        {
            if (!CanCut)
                return false;
            // Copy runs before Delete so the clipboard holds the fields before they leave the
            // report.
            Copy();
            Delete();
            return true;
        }

        /// <summary>
		/// Выполняет копирование внутри отчета.
		/// </summary>
		/// <returns>Возвращает true</returns>
        public bool Copy()
        {
            if (!CanCut)
                return false;

            // build a report with the copied fields
            C1.Win.C1Report.C1Report rpt = new C1.Win.C1Report.C1Report();
            foreach (Field field in _owner._selection)
            {
                rpt.Fields.Add(field);
            }

            DataFormats.Format format = DataFormats.GetFormat(_clipFormat);
            // The private format carries all selected fields, so pasting back restores full field
            // definitions.
            DataObject o = new DataObject(format.Name, rpt.ReportDefinition);

            // copy text and image from a single selected field
            if (_owner._selection.Count == 1)
            {
                Field field = (Field)_owner._selection[0];
                if (field.Text != null && field.Text.Length > 0)
                    o.SetData(field.Text);

                C1.Win.C1Report.Util.PictureHolder ph = field.Picture as C1.Win.C1Report.Util.PictureHolder;
                if (ph != null && ph.Image != null)
                    o.SetData(ph.Image);
            }

            // set data object
            Clipboard.SetDataObject(o);

            return true;
        }

        /// <summary>
		/// Удаляет выделенные поля отчета.
		/// </summary>
		public bool Delete()
        {
            if (!CanCut)
                return false;

            _owner.SaveUndoState();
            _owner.DeleteSelection();
            return true;
        }

        /// <summary>
		/// Осуществляет вставку данных из буфера обмена.
		/// </summary>
		public bool Paste()
        {
            if (_owner._pasteSection < 0)
                return false;

            // get rdl from clipboard
            IDataObject idataObject = Clipboard.GetDataObject();
            // Data in another format, or no data, yields null and nothing is pasted.
            string rdl = idataObject == null ? null : idataObject.GetData(_clipFormat) as string;
            if (rdl == null)
                return false;

            // parse report definition to get fields
            C1.Win.C1Report.C1Report tmp = new C1.Win.C1Report.C1Report();
            tmp.ReportDefinition = rdl;
            // A definition with no fields pastes nothing and saves no undo state.
            if (tmp.Fields.Count < 1)
                return false;

            // add fields to report in current paste section
            _owner.SaveUndoState();
            _owner.ClearSelection();
            Section section = _owner._report.Sections[_owner._pasteSection];
            foreach (Field field in tmp.Fields)
            {
                Field fld = section.Fields.Add(field);
                // Pasted copies may clash with existing names and positions, so each one is
                // renamed and moved if needed before being selected.
                _owner.EnsureUniqueName(fld);
                _owner.EnsureUniquePosition(fld);
                _owner.SelectField(fld, SelectCmd.Select);
            }
            // Dimensions are refreshed once after all fields are added, then selection listeners
            // are notified.
            _owner.UpdateDimensions();
            _owner.ValidateReportDimensions();
            _owner.FireSelectionChanged();
            return true;
        }
    }

	/// <summary>
	///Класс, служащий для изменения свойств события CreateField.
	/// </summary>
    public class CreateFieldEventArgs: EventArgs
    {
		/// <summary>
		///Позволяет получить доступный для только чтения данных в 
		///Microsoft Intermediate Language (MSIL) Section.
		/// </summary>
        public readonly Section             Section;
		/// <summary>
		///Позволяет получить доступный для только чтения данных в 
		///Microsoft Intermediate Language (MSIL) Rectangle.
		/// </summary>
        public readonly Rectangle           ClientBounds;
		/// <summary>
		///Позволяет получить доступный для только чтения данных в 
		///Microsoft Intermediate Language (MSIL) Rectangle.
		/// </summary>
        public readonly Rectangle           FieldBounds;
		/// <summary>
		///Позволяет получить доступный для только чтения данных в 
		///Microsoft Intermediate Language (MSIL) CreateFieldInfo.
		/// </summary>
        public readonly object              CreateFieldInfo;

        internal CreateFieldEventArgs(Section section, Rectangle rcClient, 
            Rectangle rcField, object creatorInfo)
        {
            Section = section;
            FieldBounds = rcField;
            ClientBounds = rcClient;
            CreateFieldInfo = creatorInfo;
        }
    }

	/// <summary>
	///Класс, служащий для изменения свойств события MoveCopyFields.
	/// </summary>
    public class MoveCopyFieldsEventArgs: EventArgs
    {
		/// <summary>
		///Позволяет получить или задать признак AllowMove.
		/// </summary>
        public bool AllowMove;
		/// <summary>
		///Позволяет получить или задать признак AllowCopy.
		/// </summary>
        public bool AllowCopy;

        internal MoveCopyFieldsEventArgs()
        {
            // Both actions are allowed by default; handlers clear a flag to forbid one.
            AllowMove = AllowCopy = true;
        }
    }

	/// <summary>
	///Класс, служащий для изменения свойств события ResizeFieldSection.
	/// </summary>
    public class ResizeFieldSectionEventArgs: EventArgs
    {
		/// <summary>
		///Позволяет получить доступный для только чтения данных в 
		///Microsoft Intermediate Language (MSIL) HitTestInfo.
		/// </summary>
        public readonly HitTestInfo HitTestInfo;
		/// <summary>
		///Позволяет получить или задать признак Cancel.
		/// </summary>
		public bool Cancel;

        internal ResizeFieldSectionEventArgs(HitTestInfo ht)
        {
            HitTestInfo = ht;
            Cancel = false;
        }
    }

	/// <summary>
	///Класс, служащий для изменения свойств события DeleteField.
	/// </summary>
    public class DeleteFieldEventArgs: EventArgs
    {
		/// <summary>
		///Позволяет получить или задать признак Cancel.
		/// </summary>
		public bool Cancel;

		internal DeleteFieldEventArgs()
		{
			Cancel = false;
		}
	}

	/// <summary>
	///Класс, служащий для изменения свойств события RenderField.
	/// </summary>
    public class RenderFieldEventArgs: EventArgs
    {
        public readonly Field Field;
        public  string Text;

        internal RenderFieldEventArgs(Field field, string text)
        {
            Field = field;
            Text = text;
        }
    }

	/// <summary>
	///Класс, служащий для изменения свойств события RenderSectionHeader.
	/// </summary>
    public class RenderSectionHeaderEventArgs: EventArgs
    {
		/// <summary>
		///Позволяет получить доступный для только чтения данных в 
		///Microsoft Intermediate Language (MSIL) Section.
		/// </summary>
		public readonly Section Section;
		/// <summary>
		///Позволяет присвоить Section новое описание.
		/// </summary>
		public string SectionDescription;
		/// <summary>
		///Позволяет присвоить GroupDescription новое описание.
		/// </summary>
		public string GroupDescription;

        internal RenderSectionHeaderEventArgs(Section section, 
            string sectionDescription, string groupDescription)
        {
            Section = section;
            SectionDescription = sectionDescription;
            GroupDescription = groupDescription;
        }
    }

	/// <summary>
	///Класс, представляющий объект FieldEditor, 
	///который поддерживает реализацию данной конструкции (...).
	/// </summary>
    internal class FieldEditor: TextBox
    {
        ElteRo    _owner;
        Field               _field;

        internal FieldEditor(ElteRo owner)
        {
            _owner = owner;

            Visible = false;
            Multiline = true;
            WordWrap = true;
            // Limit on the characters the in-place editor accepts.
            MaxLength = 256000;
            BorderStyle = BorderStyle.FixedSingle;

            owner.Controls.Add(this);

        }

        /// <summary>
        /// A printable key starts a fresh text holding only that character, with the caret after
        /// it. Control keys such as F2 load the field's current text instead.
        /// </summary>
        internal void StartEditing(Field f, char key)
        {
            _field = f;
            if (key >= (char)32)
            {
                Text = key.ToString(CultureInfo.CurrentCulture);
                Select(1, 0);
            }
            else
            {
                Text = f.Text;
            }

            Rectangle rc = _owner.GetFieldRect(f, true);
            // Growing by one pixel lets the FixedSingle border cover the field's outline.
            rc.Width += 1;
            rc.Height += 1;
            Bounds = rc;

            Color back = _owner.BackColor;
            try
            {
                back = f.BackColor;
                if (back.A != 255)
                    back = _owner.Report.Sections[f.Section].BackColor;
                if (back.A != 255)
                    back = Color.White;
            }
            catch
            {}
            Font = (Font)f.Font;
            ForeColor = f.ForeColor;
            BackColor = back;
            Visible = true;
            Focus();
        }

        /// <summary>
        /// Losing focus commits the text to the field with an undo step, unless Escape has already
        /// cleared _field.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus (e);
            Visible = false;

            if (_field != null)
            {
                _owner.SaveUndoState();
                _field.Text = Text;
                _owner.FireValuesChanged();
            }

        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress (e);

            switch (e.KeyChar)
            {
                // Escape discards the edit: clearing _field before hiding stops OnLostFocus from
                // committing.
                case (char)((int)Keys.Escape):
                    _field = null;
                    Visible = false;
                    _owner.Focus();
                    break;
                // Enter hides the editor; the focus change then commits through OnLostFocus.
                case (char)((int)Keys.Enter):
                    Visible = false;
                    _owner.Focus();
                    break;
            }
        }
    }

    /// <summary>
    /// Класс, определяющий свойства объекта сетка, которые отображаются 
    /// на дизайнере (размер, тип линий, цвет).
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Grid
    {
        #region ** fields

        ElteRo            _owner;
        GridUnitsEnum               _units;
        bool                        _visible;
        bool                        _snap;
        bool                        _metric;
        Color                       _clrMajor;
        Color                       _clrMinor;
        Brush                       _brMajor;
        Brush                       _brMinor;
        internal Point              _pixPerTick;
        internal int                _minorTicks;

        #endregion

        internal Grid(ElteRo owner)
        {
            _owner = owner;
            _visible = true;
            SetUnits(GridUnitsEnum.Auto);
            ColorMajor = Color.Black;
            ColorMinor = Color.DimGray;
        }

        #region ** properties

        /// <summary>
		/// Свойство, определяющее отображать ли линии сетки.
        /// </summary>
        [
        Description("Gets or sets whether the grid is visible."),
        DefaultValue(true),
        ]
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; _owner.Invalidate(); }
        }

        /// <summary>
		/// Свойство, определяющее "прикреплять" ли объекты к сетке при их размещении.
        /// </summary>
        [
        DefaultValue(false),
        Description("Gets or sets whether mouse editing actions should snap to grid measurements."),
        ]
        public bool Snap
        {
            get { return _snap; }
            set { _snap = value; }
        }

        /// <summary>
		/// Свойство, определяющее в каких единицах задаются координаты.
        /// </summary>
        [
        Description("Gets or sets the grid units (metric, English, or automatic)."),
        DefaultValue(GridUnitsEnum.Auto)
        ]
        public GridUnitsEnum Units
        {
            get { return _units; }
            set { SetUnits(value); }
        }

        /// <summary>
		/// Свойство, определяющее цвет линий главной сетки.
        /// </summary>
        [
        Description("Gets or sets the color of the major grid lines."),
        DefaultValue(typeof(Color), "Black"),
        ]
        public Color ColorMajor
        {
            get { return _clrMajor; }
            set 
            {
                _clrMajor = value;
                // The major and minor brushes are drawn at 50/255 and 40/255 alpha, so grid lines
                // stay faint. A new brush is built on every set.
                _brMajor = new HatchBrush(HatchStyle.Percent50, 
                    Color.FromArgb(50, _clrMajor),Color.Transparent);
                _owner.Invalidate(); 
            }
        }

        /// <summary>
		/// Свойство, определяющее цвет линий второстепенной сетки.
        /// </summary>
        [
        Description("Gets or sets the color of the minor grid lines."),
        DefaultValue(typeof(Color), "DimGray"),
        ]
        public Color ColorMinor
        {
            get { return _clrMinor; }
            set
            {
                _clrMinor = value;
                _brMinor = new HatchBrush(HatchStyle.Percent50,
                    Color.FromArgb(40, _clrMinor), Color.Transparent);
                _owner.Invalidate(); 
            }
        }

        /// <summary>
		/// Свойство, возвращяющее количество пикселов на контрольное деление на линейке.
        /// </summary>
        [
        Description("Gets the number of pixels between grid tick marks."),
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public Point PixelsPerTick
        {
            get { return _pixPerTick; }
        }

        #endregion

        #region ** methods

        internal void SetUnits(GridUnitsEnum units)
        {
            _units = units;

            switch (units)
            {
                case GridUnitsEnum.Auto:
                    _metric = RegionInfo.CurrentRegion.IsMetric;
                    break;
                case GridUnitsEnum.Metric:
                    _metric = true;
                    break;
                case GridUnitsEnum.English:
                    _metric = false;
                    break;
            }

            // Metric: 567 twips is about 1 cm, split into 2 ticks of 0.5 cm. English: 1440 twips
            // is 1 inch, split into 8 ticks of 1/8 inch. At 96 dpi, 1440 twips is 96 px, so a tick
            // is 12 px.
            if (_metric)
            {
                _minorTicks = 2;
                _pixPerTick.X = _owner.ToPixelsX(567) / _minorTicks;
                _pixPerTick.Y = _owner.ToPixelsY(567) / _minorTicks;
            }
            else
            {
                _minorTicks = 8;
                _pixPerTick.X = _owner.ToPixelsX(1440) / _minorTicks;
                _pixPerTick.Y = _owner.ToPixelsY(1440) / _minorTicks;
            }
            // The tick size depends on the designer's pixel conversion, so it must be recomputed
            // when that changes.
            _owner.Invalidate();
        }

        internal void DrawGrid(Graphics g, Rectangle rc)
        {
            if (!_visible)
                return;

            int dx = _pixPerTick.X;
            int dy = _pixPerTick.Y;
            Rectangle rcTick;
            int i;

            // horizontal lines
            rcTick = rc;
            rcTick.Height = 1;
            // Lines start one tick in from rc. Every _minorTicks-th line uses the major brush,
            // e.g. every 8th line in inches.
            i = 1;
            // The loop needs a positive tick size; a zero size would never advance.
            while (rcTick.Top < rc.Bottom)
            {
                rcTick.Offset(0, dy);
                bool majorTick = (i % _minorTicks == 0);
                g.FillRectangle(majorTick ? _brMajor : _brMinor, rcTick);
                i++;
            }

            // vertical lines
            rcTick = rc;
            rcTick.Width = 1;
            i = 1;
            while (rcTick.Left < rc.Right)
            {
                rcTick.Offset(dx, 0);
                bool majorTick = (i % _minorTicks == 0);
                g.FillRectangle(majorTick ? _brMajor : _brMinor, rcTick);
                i++;
            }
        }

        internal Point SnapToGrid(HitTestInfo ht)
        {
            if (!_snap)
                return ht._pt;

            // Coordinates are snapped relative to the content origin, not the client origin. X is
            // measured from past the ruler, and Y from the top of the hit section, both adjusted
            // for scrolling.
            Point pt = ht._pt;

            // snap x coordinate
            int offset = _owner._cxRuler - _owner.ScrollPosition.X;
            int pix  = _pixPerTick.X;
            pt.X -= offset;
            // The result is rounded to half-tick steps: (2*x)/pix*pix/2. With pix 12 and x 17:
            // 34/12=2, 2*12=24, 24/2=12. Integer division truncates toward zero.
            pt.X = (2 * pt.X) / pix * pix / 2;
            pt.X += offset;

            // snap y coordinate
            if (ht._sec > -1)
            {
                offset = _owner.SI(ht._sec)._rc.Y - _owner.ScrollPosition.Y;
                pix  = _pixPerTick.Y;
                pt.Y -= offset;
                pt.Y = (2 * pt.Y) / pix * pix / 2;
                pt.Y += offset;
            }
            return pt;
        }

        #endregion
    }

	/// <summary>
	///Структура, описывающая значения, возможные при работе с HitTest .
	/// </summary>
    public partial struct HitTestInfo
    {
		// Represents the Constant EDGE_TOLERANCE
        internal const int EDGE_TOLERANCE = 4;

		// Represents ElteRo
        private ElteRo _owner;
		// Represents a Point in the plane.
		internal Point _pt;
		// Represents HitCodeEnum.
        internal HitCodeEnum _code;
		// Represents HitHandleFlags.
        internal HitHandleFlags _hdl;
		// Represents Section.
        internal int _sec;
		// Represents Field.
        internal int _fld;
		// Represents whether the point is on a section header.
        internal bool _hdr;
		

		/// <summary>
		///Свойство, возвращающее код результата проверки попадания.
		/// </summary>
		public HitCodeEnum Code
        {
            get { return _code; }
        }

		/// <summary>
		///Свойство, возвращающее маркеры поля, на которые попала точка.
		/// </summary>
		public HitHandleFlags HitHandleFlags
        {
            get { return _hdl; }
        }

		/// <summary>
		///Свойство, определяющее значение по Х оси.
		/// </summary>
		public int X
        {
            get { return _pt.X; }
        }

		/// <summary>
		///Свойство, определяющее значение по Y оси.
		/// </summary>
		public int Y
        {
            get { return _pt.Y; }
        }

		/// <summary>
		///Свойство, указывающее на выбранное поле.
		/// </summary>
		public Field Field
        {
            get 
            { 
                // A negative section or field index means nothing was hit, so the result is null.
                if (_sec < 0 || _fld < 0)
                    return null;
                Section sd = SI(_sec)._section;
                return sd.Fields[_fld];
            }
        }

		/// <summary>
		///Свойство, указывающее на выбранную секцию.
		/// </summary>
		public Section Section
        {
            get 
            {
                int type = SectionType;
                return type >= 0 ? _owner._report.Sections[type] : null;
            }
        }

		/// <summary>
		///Вспомогательный метод, выполняющий проверку попадания для заданной точки.
		/// </summary>
		internal void TestPoint(int x, int y)
        {
            _pt.X = x;
            _pt.Y = y;

            if (_owner._report == null)
                return;

            //-------------------------
            // check rulers
            if (y < _owner._cyRuler)
            {
                // The top-left corner where both rulers meet returns with no hit code.
                if (x >= _owner._cxRuler) // exclude corner
                    _code = HitCodeEnum.RulerHorz;
                return;
            }

            // there are no sections...
            if (_owner._report.Sections.Count == 0)
                return;

            // Sets _sec and _hdr before any later check reads them.
            HitTestInfoSection();

            // check vertical ruler
            if (x < _owner._cxRuler)
            {
                _code = HitCodeEnum.RulerVert;
                return;
            }

            //--------------------------
            // check for edges

            int cx = SI(0)._rc.Right + _owner.ScrollPosition.X;
            // In multi-column layouts, every section but Detail spans all columns, so its right
            // edge moves out by the extra column widths.
            if (_owner._cols > 1 && _sec >= 0)
            {
                Section sd = SI(_sec)._section;
                if (sd.Type != SectionTypeEnum.Detail)
                    cx += (_owner._cols - 1) * SI(0)._rc.Width;
            }
            // Within the tolerance of the right edge (and not more than 1 px left of it) the hit
            // is a right-edge resize, unless the point is on a header.
            if (x > cx - 2 && Math.Abs(x - cx) < EDGE_TOLERANCE)
            {
                _code = _hdr ? HitCodeEnum.SectionHdr : HitCodeEnum.EdgeRight;
                return;
            }
            if (x > cx)
            {
                _code = _hdr ? HitCodeEnum.SectionHdr : HitCodeEnum.Empty;
                return;
            }

            int last = _owner._sectionCache.Count - 1;
            int cy = SI(last)._rc.Bottom + _owner.ScrollPosition.Y;
            // Below the last section: near its bottom it resizes the last section, further down it
            // is empty space.
            if (y > cy)
            {
                if (Math.Abs(y - cy) < EDGE_TOLERANCE)
                {
                    _sec = last;
                    _code = HitCodeEnum.EdgeBottom;
                }
                else 
                    _code = HitCodeEnum.Empty;
                return;
            }

            if (_sec >= 0)
            {
                cy = SI(_sec)._rc.Bottom + _owner.ScrollPosition.Y;
                if (Math.Abs(y - cy) < EDGE_TOLERANCE)
                {
                    _code = HitCodeEnum.EdgeBottom;
                    return;
                }
            }

            // A point on a header near the bottom of the section above resizes that section.
            if (_sec > 0 && _hdr)
            {
                cy = SI(_sec-1)._rc.Bottom + _owner.ScrollPosition.Y;
                if (Math.Abs(y - cy) < EDGE_TOLERANCE)
                {
                    _code = HitCodeEnum.EdgeBottom;
                    _sec--;
                    return;
                }
            }

            // hit section header?
            if (_sec >= 0 && _hdr)
            {
                x -= _owner._cxRuler;
                _code = HitCodeEnum.SectionHdr;
                return;
            }

            // hit section body?
            if (_sec >= 0 && _owner._createFieldInfo != null)
            {
                _code = HitCodeEnum.Section;
                return;
            }

            // hit existing field?
            if (_sec >= 0 && !_hdr)
            {
                // get fields collection
                Section sd = SI(_sec)._section;
                FieldCollection fields = sd.Fields;
                long nSelected = _owner._selection.Count;

                // enumerate fields
                Rectangle rcSmall = Rectangle.Empty; // smallest field containing pt
                int iSmall = -1, zSmall = -1;
                bool bSmallIsOpaque = false;

                for (int i = 0; i < fields.Count; i++)
                {
                    Field fld = fields[i];
                    Rectangle rcFld = _owner.GetFieldRect(fld, true);

                    // inflate the field rectangle to make sure we
                    // can hit handles if the field is too small
                    int sz = 3;
                    rcFld.Inflate(sz, sz);

                    if (rcFld.Contains(_pt))
                    {
                        // get the refine the hit test if a field is selected
                        if (nSelected > 0 && _owner._selection.IndexOf(fld) == nSelected - 1)
                        {
                            // it does, test handles to determine hit code
                            HitHandleFlags hdl = C1.Win.ElteRo.HitHandleFlags.None;
                            rcFld.Inflate(-sz, -sz);
                            if (Math.Abs(x - rcFld.Left) < sz)
                                hdl |= C1.Win.ElteRo.HitHandleFlags.Left;
                            else if (Math.Abs(x - rcFld.Right) < sz)
                                hdl |= C1.Win.ElteRo.HitHandleFlags.Right;
                            else if (Math.Abs(x - (rcFld.Left + rcFld.Width / 2)) < sz)
                                hdl |= C1.Win.ElteRo.HitHandleFlags.Center;
                            if (Math.Abs(y - rcFld.Top) < sz)
                                hdl |= C1.Win.ElteRo.HitHandleFlags.Top;
                            else if (Math.Abs(y - rcFld.Bottom) < sz)
                                hdl |= C1.Win.ElteRo.HitHandleFlags.Bottom;
                            else if (Math.Abs(y - (rcFld.Top + rcFld.Height / 2)) < sz)
                                hdl |= C1.Win.ElteRo.HitHandleFlags.CenterV;

                            // select field whenever we hit handles
                            if ((hdl & C1.Win.ElteRo.HitHandleFlags.Horz) != 0 &&
                                (hdl & C1.Win.ElteRo.HitHandleFlags.Vert) != 0) 
                            {
                                _code = HitCodeEnum.Field;
                                _fld = i;
                                _hdl = hdl;
                                return;
                            }
                        }

                        bool smaller;
                        // get smaller field            
                        smaller = (iSmall < 0 || fld.ZOrder > zSmall) ? true : false;

                        // break tie on smaller z order to give opaque fields priority
                        // NOTE: 'transparent' means that field doesn't have a background color.
                        //       This is not the same as the transparent property in C1Report.
                        if (!smaller && fld.ZOrder == zSmall && !bSmallIsOpaque)
                            smaller = rcFld.Width * rcFld.Height < 
                                rcSmall.Width * rcSmall.Height;

                        if (smaller)
                        {
                            // A field counts as opaque here when its BackColor is not
                            // Color.Transparent. An opaque winner keeps priority at equal z-order.
                            bSmallIsOpaque = fld.BackColor != Color.Transparent;
                            rcSmall = rcFld;
                            iSmall = i;
                            zSmall = fld.ZOrder;
                        }
                    }
                }

                // hit existing field?
                _code = iSmall >= 0 ? HitCodeEnum.Field : HitCodeEnum.Section;
                _fld = iSmall;
                return;
            }
        }

		// >>> Метод, помогающий методу TestPoint реализовывать HitTest . 
        internal void HitTestInfoSection()
        {
            // Section rectangles are in unscrolled coordinates, so the scroll offset is applied to
            // the point.
            int cy = _pt.Y - _owner.ScrollPosition.Y;
            for (int i = 0; i < _owner._sectionCache.Count; i++)
            {
                // Sections with a zero-height header are skipped entirely and can never be hit.
                // The first section whose header top is at or above the point and whose bottom is
                // below it wins.
                if (SI(i)._rcHeader.Height != 0 &&
                    cy >= SI(i)._rcHeader.Top)
                {
                    if (cy <= SI(i)._rcHeader.Bottom)
                    {
                        _hdr = true;
                        _sec = i;
                        return;
                    }
                    if (cy <= SI(i)._rc.Bottom)
                    {
                        _sec = i;
                        return;
                    }
                }
            }
        }

		/// <summary>
		///Метод, позволяющий привязать(прикрепить) объект к сетке дизайнера.
		/// </summary>
		internal void SnapToGrid()
        {
            _pt = _owner._grid.SnapToGrid(this);
        }

        internal int SectionType
        {
            get
            {
                if (_sec < 0)
                    return -1;
                return (int)SI(_sec)._section.Type;
            }
        }

        internal SectionInfo SI(int index)
        {
            return _owner._sectionCache[index];
        }
    }

	/// <summary>
	///Класс, представляющий объект KeyboardHandler, наследующий объект Object, 
	///который поддерживает реализацию данной конструкции (...).
	/// </summary>
    internal class KeyboardHandler
    {
		ElteRo _owner;
		KeyChangeFlags _changed;

		internal KeyboardHandler(ElteRo owner)
		{
			_owner = owner;
			_changed = KeyChangeFlags.None;
		}

		// Handles a key-down notification...
		internal void HandleKeyDown(KeyEventArgs e)
		{
			bool shift = e.Shift;
			// Arrows step 5 px, or 1 px when Ctrl is held; Shift resizes instead of moving.
			int cpx = e.Control ? 1 : 5;
			switch (e.KeyCode)
			{
				case Keys.ControlKey:
					_owner._mouseHandler.UpdateMoveCursor();
					break;
				case Keys.Escape:
					_owner._createFieldInfo = null;
					_owner._mouseHandler.ResetMouseState();
					break;
				case Keys.Tab:
					_owner.ShiftSelection(e.Shift);
					_changed |= KeyChangeFlags.SelectionChanged;
					e.Handled = true;
					break;
				case Keys.Delete:
					// Undo is saved only on the first change in a key-down sequence, so
					// auto-repeat produces a single undo step.
					if (_changed == KeyChangeFlags.None)
						_owner.SaveUndoState();
					_owner.DeleteSelection();
					_changed |= KeyChangeFlags.SelectionChanged | KeyChangeFlags.ValuesChanged;
					break;
				case Keys.Up:
					MoveSizeSelection(0, -cpx, shift);
					break;
				case Keys.Down:
					MoveSizeSelection(0, cpx, shift);
					break;
				case Keys.Left:
					MoveSizeSelection(-cpx, 0, shift);
					break;
				case Keys.Right:
					MoveSizeSelection(cpx, 0, shift);
					break;
				case Keys.F2:
					_owner.StartEditingField();
					break;
			}

			// don't wait for idle event to update display
			_owner.Update();
		}

		internal void MoveSizeSelection(int dx, int dy, bool resize)
		{
			// give user a chance to cancel
			if (resize)
			{
				// The resize event is raised with a hit test at the first selected field's
				// top-left corner; a handler may cancel.
				if (_owner._selection.Count > 0)
				{
					Rectangle rc = _owner.GetFieldRect((Field)_owner._selection[0], true);
					HitTestInfo ht = new HitTestInfo(_owner, rc.X, rc.Y);
					if (!_owner.FireResizeFieldSection(ht))
						return;
				}
			}
			else
			{
				bool moveOK, copyOK;
				// Only moveOK is checked; copyOK is unused for keyboard moves.
				_owner.FireMoveCopyFields(out moveOK, out copyOK);
				if (!moveOK)
					return;
			}

			// ok, now move/resize the fields
			if (_changed == KeyChangeFlags.None)
				_owner.SaveUndoState();
			if (resize)
				_owner.ResizeSelection(dx, dy);
			else
				_owner.OffsetSelection(dx, dy);
			_changed |= KeyChangeFlags.ValuesChanged;
		}

		// Handles a key-up notification...
		internal void HandleKeyUp(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.ControlKey)
				_owner._mouseHandler.UpdateMoveCursor();
			// Change events are raised once, on key-up, for everything done during the key-down
			// sequence, and then the flags reset.
			if ((_changed & KeyChangeFlags.SelectionChanged) != 0)
				_owner.FireSelectionChanged();
			if ((_changed & KeyChangeFlags.ValuesChanged) != 0)
				_owner.FireValuesChanged();
			_changed = KeyChangeFlags.None;
		}

		// Gets a value indicating whether the control should pass the 
		// specified key combination to the HandleKeyDown(KeyEventArgs) method.
		internal bool IsInputKey(Keys keyData)
		{
			// Modifiers are stripped so Shift/Ctrl arrows and Shift+Tab also reach HandleKeyDown.
			keyData &= ~(Keys.Shift | Keys.Control | Keys.Alt); // ignore modifiers
			switch (keyData)
			{
				case Keys.Tab:
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
				case Keys.Delete:
					return true;
			}
			return false;
		}

		// Handles a key-press notification...
		internal void HandleKeyPress(KeyPressEventArgs e)
		{
			// type a character to start editing
			if (e.KeyChar >= 32)
                _owner.StartEditingField(e.KeyChar);
		}

		[Flags]
		private enum KeyChangeFlags
		{
			None				= 0,
			ValuesChanged		= 1,
			SelectionChanged	= 2
		}
	}

}
