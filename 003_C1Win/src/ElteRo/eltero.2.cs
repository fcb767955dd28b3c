/*
 * Hosts a report design surface: it holds a C1Report, an ordered list of selected fields and a
 * cache of section layout rectangles, and paints sections, fields, selection handles and rulers
 * from them. Mouse, keyboard and clipboard input goes to helper objects created in the
 * constructor, and they call back into the internal methods here to move, resize, select and
 * delete fields. Field positions are stored in twips and converted to pixels at a fixed DPI, and
 * the cached section origin plus the scroll position turn them into client coordinates. The Fire
 * methods raise the public events. Edits made through SetFieldRect, OffsetSelection and
 * ResizeSelection are followed by ValidateReportDimensions, which can grow the report width and
 * section heights.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Resources;

using C1.Win.C1Report;
using C1.Win.ElteRo.Util;

namespace C1.Win.ElteRo
{
	[LicenseProvider(typeof(LicenseProvider))]
	[System.Drawing.ToolboxBitmap(typeof(ElteRo))]
	[Designer(typeof(ReportDesignerDesigner))]
	public partial class ElteRo : Util.ScrollableControl, IC1LibrarySupport
	{
		#region Fields

		/// <summary>
		/// The report being edited, null until Report is set; DrawDesigner and
		/// ValidateReportDimensions check for null and return early.
		/// </summary>
		internal C1.Win.C1Report.C1Report _report;
		internal Grid _grid;
		internal Ruler _ruler;
		/// <summary>
		/// Width and height in pixels of the ruler strips; ScrollableRectangle and the drawing code
		/// shift content right and down by these amounts.
		/// </summary>
		internal int _cxRuler;
		internal int _cyRuler;

		/// <summary>
		/// Ordered selected fields. The last entry is the reference field, drawn with the
		/// SelHandleRef bitmap while the designer is not locked, and the IsDirty flag records
		/// changes since the last SelectionChanged.
		/// </summary>
		internal ArrayListChecked _selection;
		/// <summary>
		/// Per-section layout cache read through SI(index); its rectangles do not include
		/// scrolling, so ScrollPosition is added before drawing or comparing with client positions.
		/// </summary>
		internal SectionInfoCollection _sectionCache;
		internal MouseHandler _mouseHandler;
		internal KeyboardHandler _keyHandler;
		internal ClipboardHandler _clipHandler;
		internal UndoStack _undo;
		internal Size _pageSize;
		internal Cursor _userCursor;
		/// <summary>
		/// Index into _report.Sections of the selected section, or -1 for none; SelectedSection and
		/// ValidateSelection keep it in range.
		/// </summary>
		internal int _pasteSection;
		/// <summary>
		/// Column multiplier for wide sections: IsWideSection treats any value below 2 as a single
		/// column, and ValidateReportWidth divides wide-section field edges by it.
		/// </summary>
		internal int _cols;

		internal Border3DStyle _bdrSection;
		internal SolidBrush _brBack;
		internal SolidBrush _brForeSection;
		internal SolidBrush _brSection;
		internal SolidBrush _brBackEmpty;
		internal SolidBrush _brEdge;
		internal SolidBrush _brForeGroup;
		internal Pen _penField;
		internal Font _fontGroup;

		/// <summary>
		/// Description of the next field to create; FireCreateField passes it to the CreateField
		/// handler and then clears it, and Reset clears it too.
		/// </summary>
		internal object _createFieldInfo;
		internal AutoAdjustEnum _autoAdjust;

		internal FieldEditor _fieldEditor;
		internal bool _inPlaceEditing;
		internal bool _locked;

		internal bool _autoScroll = true;

		/// <summary>
		/// Set by the field initializer, so it holds whatever Assembly.GetCallingAssembly reports
		/// while this instance is being constructed.
		/// </summary>
		private Assembly _callingAssembly = Assembly.GetCallingAssembly();

		private EventHandler _selectionChanged;
		private EventHandler _reportChanged;
		private EventHandler _valuesChanged;
		private CreateFieldEventHandler _createField;
		private MoveCopyFieldsEventHandler _moveCopyFields;
		private ResizeFieldSectionEventHandler _resizeFieldSection;
		private DeleteFieldEventHandler _deleteField;
		private RenderFieldEventHandler _renderField;
		private RenderSectionHeaderEventHandler _renderSectionHeader;

		/// <summary>
		/// Twips per inch and per centimetre; all field coordinates are stored in twips and
		/// converted with these.
		/// </summary>
		internal const int ONE_INCH = 1440;
		internal const int ONE_CM = 567;
		internal const int CY_RULER = 280;
		internal const int CX_RULER = 280;
		internal const int CY_SECTIONSEP = 280;
		internal const int SZ_SELHANDLE = 3;

		/// <summary>
		/// Shared by every instance and initialized to 96 by 96; the ToPixels and ToTwips methods
		/// use it, so one inch (1440 twips) is 96 pixels.
		/// </summary>
		internal static PointF _dpi = new PointF((float)96, (float)96);
		/// <summary>
		/// These statics are built by the first constructor call and then shared by later
		/// instances.
		/// </summary>
		internal static StringFormat _sfDefault;
		internal static Bitmap _selHandle;
		internal static Bitmap _selHandleRef;

		#endregion

		#region Events

		/// <summary>
		/// Each event keeps its handlers in a private delegate field with Synchronized accessors,
		/// which lock on this instance while subscribing or unsubscribing; the Fire methods below
		/// read the fields directly to raise the events.
		/// </summary>
		public event EventHandler SelectionChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _selectionChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _selectionChanged -= value; }
		}

		public event EventHandler ReportChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _reportChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _reportChanged -= value; }
		}

		public event EventHandler ValuesChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _valuesChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _valuesChanged -= value; }
		}

		public event CreateFieldEventHandler CreateField
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _createField += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _createField -= value; }
		}

		public event MoveCopyFieldsEventHandler MoveCopyFields
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _moveCopyFields += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _moveCopyFields -= value; }
		}

		public event ResizeFieldSectionEventHandler ResizeFieldSection
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _resizeFieldSection += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _resizeFieldSection -= value; }
		}

		public event DeleteFieldEventHandler DeleteField
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _deleteField += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _deleteField -= value; }
		}

		public event RenderFieldEventHandler RenderField
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _renderField += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _renderField -= value; }
		}

		public event RenderSectionHeaderEventHandler RenderSectionHeader
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _renderSectionHeader += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _renderSectionHeader -= value; }
		}

		#endregion

		#region ctor
        
		/// <summary>
		/// Creates the helper objects, each given this control, then applies system default colors
		/// and the default behavior flags.
		/// </summary>
		public ElteRo()
		{
			// sanity
			C1.Win.ElteRo.ProviderInfo.Validate(typeof(ElteRo), this);
			_grid = new Grid(this);
			_ruler = new Ruler(this);
			_undo = new UndoStack(this);
			_mouseHandler = new MouseHandler(this);
			_keyHandler = new KeyboardHandler(this);
			_clipHandler = new ClipboardHandler(this);
			_sectionCache = new SectionInfoCollection(this);
			_fieldEditor = new FieldEditor(this);

			// The defaults are shared system brushes and pens; the color property setters replace
			// them with new brushes instead of changing these.
			_bdrSection = Border3DStyle.RaisedOuter;
			_brBack = (SolidBrush) SystemBrushes.Window;
			_brForeSection = (SolidBrush) SystemBrushes.ControlText;
			_brSection = (SolidBrush) SystemBrushes.Control;
			_brBackEmpty = (SolidBrush) SystemBrushes.AppWorkspace;
			_brEdge = (SolidBrush) SystemBrushes.ControlDarkDark;
			_brForeGroup = (SolidBrush) SystemBrushes.Highlight;
			_penField = SystemPens.Control;
			_fontGroup = new Font("Tahoma", 7);

			// Setting BackColor runs OnBackColorChanged, which swaps _brBack for a new brush of
			// the same color.
			BackColor = _brBack.Color;

			_autoAdjust = AutoAdjustEnum.Both;
			
			_userCursor = Cursors.Default;
			_report = null;
			_cols = 0;
			_pasteSection = -1;
			_inPlaceEditing = true;
			_locked = false;

			_selection = new ArrayListChecked();

			// Only the first instance loads the string format and the handle bitmaps; later
			// instances reuse the static copies.
			if (_sfDefault == null)
			{
				_sfDefault = new StringFormat(StringFormatFlags.NoWrap);
				_sfDefault.LineAlignment = StringAlignment.Center;
				_selHandle = new Bitmap(GetResourceStream("SelHandle.bmp"));
				_selHandleRef = new Bitmap(GetResourceStream("SelHandleRef.bmp"));
			}
		}

		/// <summary>
		/// Returns the first manifest resource of this assembly whose name ends with the given
		/// name, so a plain file name matches whatever namespace prefix the resource has; returns
		/// null when none matches.
		/// </summary>
		private Stream GetResourceStream(string name)
		{
			Assembly asm = Assembly.GetExecutingAssembly();
			foreach (string res in asm.GetManifestResourceNames())
			{
				if (res.EndsWith(name))
				{
					return asm.GetManifestResourceStream(res);
				}
			}
			return null;
		}

		#endregion

		#region Public properties

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual Assembly GetCallingAssembly()
		{
			return _callingAssembly;
		}

		[System.ComponentModel.Description("Gets or sets the C1Report control that contains the report being edited.")]
		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1.Win.C1Report.C1Report Report
		{
			get { return _report; }
			// Only a different report triggers work: Reset clears selection, undo and paste
			// section, FireReportChanged raises ReportChanged and then SelectionChanged, and the
			// whole control repaints.
			set
			{
				if (_report != value)
				{
					_report = value;
					Reset();
					FireReportChanged();
					base.Invalidate();
				}
			}
		}

		[System.ComponentModel.Description("Gets or sets the currently selected fields.")]
		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Field[] SelectedFields
		{
			// ToArray builds a new array, so changing the returned array does not alter the
			// selection.
			get { return (Field[]) _selection.ToArray(typeof(Field)); }
			// Fields already selected are skipped by SelectField, so duplicates in the array are
			// ignored, and SelectionChanged is raised once at the end, also for a null or empty
			// array.
			set
			{
				ClearSelection();
				if (value != null)
					foreach (Field f in value)
						SelectField(f, SelectCmd.Select);
				FireSelectionChanged();
			}
		}

		[System.ComponentModel.Description("Gets or sets the currently selected section.")]
		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Section SelectedSection
		{
			// -1 maps to null; any other index reads from the report, so a report must be set.
			get { return (_pasteSection < 0) ? null : _report.Sections[_pasteSection]; }
			set
			{
				// Clearing raises SelectionChanged even when no section was selected, but does not
				// repaint.
				if (value == null)
				{
					_pasteSection = -1;
					FireSelectionChanged();
					return;
				}

				// Sections are matched by reference. Selecting the section that is already
				// selected returns without an event, and a section that is not in the report
				// throws.
				for (int n = 0; n < _report.Sections.Count; n++)
				{
					if (_report.Sections[n] == value)
					{
						if (_pasteSection == n) return;
						_pasteSection = n;
						FireSelectionChanged();
						base.Invalidate();
						return;
					}
				}
				throw new Exception("Invalid section, can't select it.");
			}
		}

		[System.ComponentModel.Description("Convert twips to pixels.")]
		public int ToPixelsX(double twip)
		{
			// Adding 0.5 before truncating rounds to nearest for non-negative values: 100 twips at
			// 96 dpi gives 6.67 + 0.5 = 7.17, so 7 pixels.
			return (int)(twip * _dpi.X / ONE_INCH + 0.5);
		}
		[System.ComponentModel.Description("Convert twips to pixels.")]
		public int ToPixelsY(double twip)
		{
			return (int)(twip * _dpi.Y / ONE_INCH + 0.5);
		}

		[System.ComponentModel.Description("Convert pixels to twips.")]
		public double ToTwipsX(int pixels)
		{
			// No rounding here, so a round trip is not exact: 7 pixels come back as 105 twips, not
			// the original 100.
			return pixels * (double)ONE_INCH / _dpi.X;
		}
		[System.ComponentModel.Description("Convert pixels to twips.")]
		public double ToTwipsY(int pixels)
		{
			return pixels * (double)ONE_INCH / _dpi.Y;
		}

		[System.ComponentModel.Description("Gets a HitTestInfo object that describes the contents of the control at a given position on the screen.")]
		public HitTestInfo HitTest(int x, int y)
		{
			// Each call builds a new HitTestInfo for that client position.
			return new HitTestInfo(this, x, y);
		}

		[System.ComponentModel.Description("Gets the Grid object that controls the grid appearance and behavior.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Grid Grid
		{
			get { return _grid; }
		}

		[System.ComponentModel.Description("Gets the Ruler object that controls the ruler appearance and behavior.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Ruler Ruler
		{
			get { return _ruler; }
		}

		[System.ComponentModel.Description("Gets or sets the cursor that appears when the mouse passes over the control.")]
		public new Cursor Cursor
		{
			get { return _userCursor; }
			// The value becomes both the remembered user cursor and the active one, so
			// SetTempCursor(null) returns to it.
			set { _userCursor = base.Cursor = value; }
		}

		/// <summary>
		/// Sets a new cursor temporarily, restoring the user-specified cursor later.
		/// </summary>
		internal void SetTempCursor(Cursor tempCursor)
		{
			base.Cursor = (tempCursor != null) ? tempCursor : _userCursor;
		}

		[System.ComponentModel.Description("Gets the undo stack object used for undo/redo operations.")]
		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public UndoStack UndoStack
		{
			get { return _undo; }
		}

		[System.ComponentModel.Description("Gets the clipboard handler object used for clipboard operations.")]
		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ClipboardHandler ClipboardHandler
		{
			get { return _clipHandler; }
		}

		[System.ComponentModel.Description("Gets or sets an object that contains information about a field to be created by the designer.")]
		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object CreateFieldInfo
		{
			get { return _createFieldInfo; }
			set
			{
				if (_createFieldInfo != value)
				{
					_createFieldInfo = value;
				}
			}
		}

		[System.ComponentModel.Description("Gets or sets the border style for the Section headers.")]
		[System.ComponentModel.DefaultValue(System.Windows.Forms.Border3DStyle.RaisedOuter)]
		public Border3DStyle BorderStyleSection
		{
			get { return _bdrSection; }
			set { _bdrSection = value; base.Invalidate(); }
		}

		[System.ComponentModel.Description("Gets or sets the color used to draw the Section names.")]
		[System.ComponentModel.DefaultValue(typeof(Color), "ControlText")]
		public Color ForeColorSection
		{
			get { return _brForeSection.Color; }
			// Each set creates a new brush and invalidates the whole control; the other color
			// properties below follow the same pattern.
			set { _brForeSection = new SolidBrush(value); base.Invalidate(); }
		}

		[System.ComponentModel.Description("Gets or sets the background color of the Section headers.")]
		[System.ComponentModel.DefaultValue(typeof(Color), "Control")]
		public Color BackColorSection
		{
			get { return _brSection.Color; }
			set { _brSection = new SolidBrush(value); base.Invalidate(); }
		}

		[System.ComponentModel.Description("Gets or sets the color used to draw the Group information.")]
		[System.ComponentModel.DefaultValue(typeof(Color), "Highlight")]
		public Color ForeColorGroup
		{
			get { return _brForeGroup.Color; }
			set { _brForeGroup = new SolidBrush(value); base.Invalidate(); }
		}

		[System.ComponentModel.Description("Gets or sets the background color for the empty area.")]
		[System.ComponentModel.DefaultValue(typeof(Color), "AppWorkspace")]
		public Color BackColorEmpty
		{
			get { return _brBackEmpty.Color; }
			set { _brBackEmpty = new SolidBrush(value); base.Invalidate(); }
		}

		[System.ComponentModel.Description("Gets or sets the color of the edge drawn around the work area.")]
		[System.ComponentModel.DefaultValue(typeof(Color), "ControlDarkDark")]
		public Color ColorReportEdge
		{
			get { return _brEdge.Color; }
			set { _brEdge = new SolidBrush(value); base.Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the color of the edge drawn around the report fields.
		/// </summary>
		[System.ComponentModel.DefaultValue(typeof(Color), "Control")]
		[System.ComponentModel.Description("Gets or sets the color of the edge drawn around the report fields.")]
		public Color ColorFieldEdge
		{
			get { return _penField.Color; }
			set { _penField = new Pen(value); base.Invalidate(); }
		}

		[System.ComponentModel.Description("Gets or sets whether the control should automatically adjust the report dimensions after fields are moved.")]
		[System.ComponentModel.DefaultValue(AutoAdjustEnum.Both)]
		public AutoAdjustEnum AutoAdjustReportDimensions
		{
			get { return _autoAdjust; }
			// In label mode GetAutoAdjust ignores this value and reports None.
			set { _autoAdjust = value; }
		}

		[System.ComponentModel.Description("Gets or sets whether the fields are locked in the designer.")]
		[System.ComponentModel.DefaultValue(false)]
		public bool Locked
		{
			get { return _locked; }
			// While locked, FireMoveCopyFields and FireResizeFieldSection refuse operations, and
			// the reference handle bitmap is not used.
			set { _locked = value; base.Invalidate(); }
		}

		[System.ComponentModel.Description("Gets or sets whether the designer should scroll automatically when the user drags the mouse close to the edges of the control.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool AutoScroll
		{
			get { return _autoScroll; }
			set { _autoScroll = value; }
		}

		[System.ComponentModel.DefaultValue(typeof(Color), "Window")]
		public new Color BackColor
		{
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}
		/// <summary>
		/// Keeps _brBack matching BackColor, because section bodies whose color is white or
		/// transparent are filled with _brBack.
		/// </summary>
		protected override void OnBackColorChanged(EventArgs e)
		{
			_brBack = new SolidBrush(base.BackColor);
			base.OnBackColorChanged(e);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Color ForeColor
		{
			get { return base.ForeColor; }
			set { base.ForeColor = value; }
		}

		[System.ComponentModel.Description("Gets or sets whether the user should be able to edit field text in place.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool AllowInPlaceEditing
		{
			get { return _inPlaceEditing; }
			set { _inPlaceEditing = value; }
		}

		#endregion // Public properties

		#region Implementation

		/// <summary>
		/// Passing '\0' starts editing without an initial typed character.
		/// </summary>
		internal bool StartEditingField()
		{
			return StartEditingField('\0');
		}
		/// <summary>
		/// Editing starts only when in-place editing is allowed, exactly one field is selected,
		/// that field is at least 50 twips tall, has no subreport, is not a slanted line and shows
		/// no picture; in any other case it returns false and nothing changes.
		/// </summary>
		internal bool StartEditingField(char key)
		{
			if (!_inPlaceEditing)
				return false;

			if (_selection.Count != 1)
				return false;

			Field field = (Field)_selection[0];
			if (field.Height < 50)
				return false;

			if (field.Subreport != null || field.LineSlant != LineSlantEnum.NoSlant)
				return false;

			C1.Win.C1Report.Util.PictureHolder ph = field.Picture as C1.Win.C1Report.Util.PictureHolder;
			if (ph != null && !ph.IsEmpty)
				return false;

			_fieldEditor.StartEditing(field, key);

			return true;
		}

		/// <summary>
		/// The return value tells whether any operation is possible: false when locked, true when
		/// no MoveCopyFields handler is attached, and otherwise allowMove || allowCopy as the
		/// handler left them.
		/// </summary>
		internal bool FireMoveCopyFields(out bool allowMove, out bool allowCopy)
		{
			// check if designer locked
			if (_locked)
			{
				allowMove = allowCopy = false;
				return false;
			}

			// default to allow in absence of event handler
			allowMove = allowCopy = true;
			if (_moveCopyFields == null)
				return true;

			// fire event 
			MoveCopyFieldsEventArgs args = new MoveCopyFieldsEventArgs();
			_moveCopyFields(this, args);

			// if move is disabled, the result depends on copy
			allowMove = args.AllowMove;
			allowCopy = args.AllowCopy;
			if (!allowMove) return allowCopy;

			return true;
		}

		/// <summary>
		/// Returns true when the resize may go ahead. In label mode, dragging the bottom or right
		/// report edge is refused without raising the event; otherwise a handler can veto by
		/// setting Cancel.
		/// </summary>
		internal bool FireResizeFieldSection(HitTestInfo ht)
		{
			// check if designer locked
			if (_locked)
				return false;

			// report edge changes affect all sections, can't be undone!
			if (this.IsLabelMode) // label edge affect all sections
			{
				if (ht.Code == HitCodeEnum.EdgeBottom ||
					ht.Code == HitCodeEnum.EdgeRight)
				{
					return false;
				}
			}

			// default to allow in absence of event handler
			if (_resizeFieldSection == null)
				return true;

			// fire event 
			ResizeFieldSectionEventArgs args = new ResizeFieldSectionEventArgs(ht);
			_resizeFieldSection(this, args);
			return !args.Cancel;
		}

		/// <summary>
		/// IsDirty is cleared after the handlers run, so the flag counts only selection changes
		/// made since the last SelectionChanged.
		/// </summary>
		internal void FireSelectionChanged()
		{
			if (_selectionChanged != null)
			{
				_selectionChanged(this, EventArgs.Empty);
			}
			_selection.IsDirty = false;
		}

		internal void FireValuesChanged()
		{
			if (_valuesChanged != null)
				_valuesChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// A report change always counts as a selection change too, so both events are raised, in
		/// this order.
		/// </summary>
		internal void FireReportChanged()
		{
			if (_reportChanged != null)
				_reportChanged(this, EventArgs.Empty);
			FireSelectionChanged();
		}

		/// <summary>
		/// With no CreateField handler attached this does nothing, and _createFieldInfo stays as it
		/// was.
		/// </summary>
		internal void FireCreateField(Rectangle rc)
		{
			if (_createField != null)
			{
				// The rectangle's top-left corner picks the section. A corner over no section
				// skips the event, but the control still refreshes and the pending info is still
				// cleared.
				HitTestInfo ht = this.HitTest(rc.X, rc.Y);
				if (ht.Section != null)
				{
					// Converted to twips relative to the section; a drag that started above or
					// left of the section gives a negative origin, clamped to 0 (for example -30
					// becomes 0) while width and height are kept.
					Rectangle rcSection = ClientToSection(ht.Section, rc);
					if (rcSection.X < 0) rcSection.X = 0;
					if (rcSection.Y < 0) rcSection.Y = 0;
					CreateFieldEventArgs args = new CreateFieldEventArgs(
						ht.Section, rc, rcSection, _createFieldInfo);
					_createField(this, args);
				}
				Refresh();
				_createFieldInfo = null;
			}
		}

		/// <summary>
		/// A RenderField handler can replace the text shown for the field; without a handler the
		/// text is unchanged.
		/// </summary>
		internal void FireRenderField(Field f, ref string text)
		{
			if (_renderField != null)
			{
				RenderFieldEventArgs args = new RenderFieldEventArgs(f, text);
				_renderField(this, args);
				text = args.Text;
			}
		}

		/// <summary>
		/// Both the section name and the group caption may be replaced by the handler; each ref
		/// string keeps its value when no handler is attached.
		/// </summary>
		internal void FireRenderSectionHeader(Section section, ref string sectionText, ref string groupText)
		{
			if (_renderSectionHeader != null)
			{
				RenderSectionHeaderEventArgs args = new RenderSectionHeaderEventArgs(
					section, sectionText, groupText);
				_renderSectionHeader(this, args);
				sectionText = args.SectionDescription;
				groupText = args.GroupDescription;
			}
		}

		internal void SaveUndoState()
		{
			_undo.SaveState();
		}

		#endregion // Implementation

		#region Private properties

		/// <summary>
		/// Client area minus the horizontal ruler at the top and the vertical ruler at the left; a
		/// 500 by 400 client with 19-pixel rulers gives a 481 by 381 rectangle starting at (19,
		/// 19).
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public override Rectangle ScrollableRectangle
		{
			get
			{
				Rectangle rc = ClientRectangle;
				rc.Y = _cyRuler;
				rc.Height -= _cyRuler;
				rc.X = _cxRuler;
				rc.Width -= _cxRuler;
				return rc;
			}
		}
		#endregion // Private properties

		#region Virtual event handlers

		/// <summary>
		/// Layout is rebuilt first, then the report is grown to fit its fields, then selection
		/// entries that no longer exist are dropped, and only then is the control repainted.
		/// </summary>
		public override void Refresh()
		{
			UpdateDimensions();
			ValidateReportDimensions();
			ValidateSelection();
			base.Refresh();
		}

		protected override void OnParentChanged(EventArgs e)
		{
			// In the designer, a control placed without a report gets a new report whose sections
			// are all made visible, with the detail section one inch tall and the others 700
			// twips.
			if (DesignMode && Report == null)
			{
				// default configuration, as in lightest report available
				Report = new C1.Win.C1Report.C1Report();
				foreach (Section s in Report.Sections)
				{
					s.Visible = true;
					s.Height = s.Type == SectionTypeEnum.Detail ? ONE_INCH : 700;
				}
				Refresh();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// parent paint does nothing now...
			base.OnPaint(e);

			// draw the designer
			DrawDesigner(e);
		}

		/// <summary>
		/// The base background erase is skipped; DrawDesigner fills the empty areas with its own
		/// brushes.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// skip base-class
			return;
		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			_mouseHandler.HandleDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			_mouseHandler.HandleMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			_mouseHandler.HandleUp(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			_mouseHandler.HandleDoubleClick();
		}

		/// <summary>
		/// Keys claimed by the keyboard handler go to OnKeyDown instead of being used as dialog
		/// navigation keys.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			if (_keyHandler.IsInputKey(keyData))
				return true;
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// The designer's handler runs only when no KeyDown subscriber set Handled, so subscribers
		/// can take over a key; the KeyUp and KeyPress overrides below do the same.
		/// </summary>
		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (!e.Handled)
				_keyHandler.HandleKeyDown(e);
		}

		protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyUp(e);
			if (!e.Handled)
				_keyHandler.HandleKeyUp(e);
		}

		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (!e.Handled)
				_keyHandler.HandleKeyPress(e);
		}

		#endregion // Virtual event handlers

		#region Protected methods

		/// <summary>
		/// Returns the section cache entry at an index; DrawDesigner walks these indexes in order,
		/// and OffsetSelection maps one back to a section type.
		/// </summary>
		internal SectionInfo SI(int index)
		{
			return _sectionCache[index];
		}

		/// <summary>
		/// Compares exact client rectangles, not overlap. While another field in the same section
		/// has the same rectangle, the field moves 6 pixels right and down and the scan starts
		/// again: a field at (10,10) with copies at (10,10) and (16,16) moves to (16,16) and then
		/// to (22,22).
		/// </summary>
		internal void EnsureUniquePosition(Field field)
		{
			Rectangle rc = GetFieldRect(field, true);

			bool found = false;
			while (!found)
			{
				found = true;
				foreach (Field other in _report.Fields)
				{
					// compare
					if (other != field)
					{
						if (other.Section == field.Section)
						{
							if (GetFieldRect(other, true) == rc)
							{
								found = false;
								rc.Offset(6, 6);
								// SetFieldRect writes the moved position back in twips, so the
								// next pass compares against the updated field.
								SetFieldRect(field, rc);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Trailing digits are stripped and numbers are appended from 1. A name that was already
		/// unique still loses its digits: "Field3" becomes "Field" when that is free, or "Field1"
		/// when "Field" is taken and "Field1" is free.
		/// </summary>
		internal void EnsureUniqueName(Field field)
		{
			// strip number from name
			string name = (field.Name == null) ? string.Empty : field.Name;
			// Length > 1 keeps at least one character, so an all-digit name such as "123" is
			// reduced to "1".
			while (name.Length > 1 && char.IsDigit(name[name.Length - 1]))
				name = name.Substring(0, name.Length - 1);

			// compute unique name
			string stub = name;
			int index = 1;
			while (!NameIsUnique(field, name))
			{
				name = stub + index;
				index++;
			}
			field.Name = name;
			return;
		}

		/// <summary>
		/// Compares case-insensitively with the invariant culture against every other field of the
		/// report, so "field1" and "Field1" clash.
		/// </summary>
		internal bool NameIsUnique(Field field, string name)
		{
			foreach (Field other in _report.Fields)
			{
				if (other != field)
				{
					if (string.Compare(other.Name, name, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// With client false the result is in pixels relative to the section origin. With true, the
		/// scroll position and the cached section origin are added, and Rectangle.Empty is returned
		/// when no cached section has the field's section type.
		/// </summary>
		internal Rectangle GetFieldRect(Field f, bool client)
		{
			// convert twips to pixels
			Rectangle rc = new Rectangle(
				ToPixelsX(f.Left), ToPixelsY(f.Top),
				ToPixelsX(f.Width), ToPixelsY(f.Height));
			if (!client)
				return rc;

			// offset for scroll position
			Point scroll = ScrollPosition;
			rc.Offset(scroll.X, scroll.Y);

			// offset for section position
			foreach (SectionInfo siCheck in _sectionCache)
			{
				if (siCheck._section.Type == f.Section)
				{
					rc.Offset(siCheck._rc.Left, siCheck._rc.Top);
					return rc;
				}
			}
			return Rectangle.Empty;
		}

		/// <summary>
		/// Reverses GetFieldRect(f, true) and then converts to twips; the (int) casts truncate.
		/// </summary>
		internal Rectangle ClientToSection(Section s, Rectangle rc)
		{
			Point scroll = ScrollPosition;
			rc.Offset(-scroll.X, -scroll.Y);
			foreach (SectionInfo si in _sectionCache)
			{
				if (si._section.Type == s.Type)
				{
					rc.Offset(-si._rc.Left, -si._rc.Top);
					break;
				}
			}

			// convert pixels to twips
			rc.X = (int)ToTwipsX(rc.X);
			rc.Y = (int)ToTwipsY(rc.Y);
			rc.Width = (int)ToTwipsX(rc.Width);
			rc.Height = (int)ToTwipsY(rc.Height);
			return rc;
		}

		/// <summary>
		/// -1 is the marker for keeping the field's current section.
		/// </summary>
		internal void SetFieldRect(Field f, Rectangle rc)
		{
			SetFieldRect(f, rc, (SectionTypeEnum)(-1));
		}
		internal void SetFieldRect(Field f, Rectangle rc, SectionTypeEnum secType)
		{
			// get section type
			if ((int)secType == -1) secType = f.Section;

			// update rect in twips
			InvalidateField(f);
			// The old area was invalidated just above, and the new one is invalidated after the
			// update, so both get repainted.
			Point scroll = ScrollPosition;
			rc.Offset(-scroll.X, -scroll.Y);
			foreach (SectionInfo si in _sectionCache)
			{
				if (si._section.Type == secType)
				{
					rc.Offset(-si._rc.Left, -si._rc.Top);
					break;
				}
			}

			// prevent fields from being positioned outside sections
			if (rc.X < 0) rc.Offset(-rc.X, 0);
			if (rc.Y < 0) rc.Offset(0, -rc.Y);
			if (rc.Height < 0) rc.Height = 0;
			if (rc.Width < 0) rc.Width = 0;

			// set field properties
			f.Section = secType;
			f.Left = ToTwipsX(rc.X);
			f.Top = ToTwipsY(rc.Y);
			f.Width = ToTwipsX(rc.Width);
			f.Height = ToTwipsY(rc.Height);
			InvalidateField(f);

			// update, validate report sizes as needed
			UpdateDimensions();
			ValidateReportDimensions();
		}

		/// <summary>
		/// Inflated by 4 pixels so the selection handles, which start 3 pixels outside the field,
		/// are repainted too.
		/// </summary>
		internal void InvalidateField(Field f)
		{
			Rectangle rc = GetFieldRect(f, true);
			rc.Inflate(4, 4);
			base.Invalidate(rc);
		}

		/// <summary>
		/// Runs when the report is replaced; scroll position and layout are reset only while the
		/// control is visible.
		/// </summary>
		internal void Reset()
		{
			_selection.Clear();
			_undo.Clear();
			_createFieldInfo = null;
			_pasteSection = -1;

			if (this.Visible)
			{
				this.ScrollPosition = new Point(0, 0);
				UpdateDimensions();
				ValidateReportDimensions();
			}
		}

		internal void OffsetSelection(int pixelX, int pixelY)
		{
			OffsetSelection(pixelX, pixelY, -1);
		}
		/// <summary>
		/// The pixel delta is converted to twips once and added to every selected field; each field
		/// is clamped at 0 on its own, so fields can stop at the section edge independently.
		/// </summary>
		internal void OffsetSelection(int pixelX, int pixelY, int newSection)
		{
			double twipX = ToTwipsX(pixelX);
			double twipY = ToTwipsY(pixelY);
			foreach (Field f in _selection)
			{
				double left = f.Left + twipX;
				double top = f.Top + twipY;
				if (left < 0) left = 0;
				if (top < 0) top = 0;
				InvalidateField(f);
				f.Left = left;
				f.Top = top;
				// A non-negative newSection is a section cache index, mapped to its section type
				// through SI.
				if (newSection > -1)
					f.Section = SI(newSection)._section.Type;
				InvalidateField(f);
			}

			// Only ValidateReportDimensions runs here, and it rebuilds layout only when it had to
			// grow the report.
			ValidateReportDimensions();
		}

		/// <summary>
		/// Works like OffsetSelection, but the deltas are added to width and height, each clamped
		/// at 0.
		/// </summary>
		internal void ResizeSelection(int pixelX, int pixelY)
		{
			double twipX = ToTwipsX(pixelX);
			double twipY = ToTwipsY(pixelY);
			foreach (Field f in _selection)
			{
				double width = f.Width + twipX;
				double height = f.Height + twipY;
				if (width < 0) width = 0;
				if (height < 0) height = 0;
				InvalidateField(f);
				f.Width = width;
				f.Height = height;
				InvalidateField(f);
			}

			ValidateReportDimensions();
		}

		/// <summary>
		/// Repaints the old selection before clearing it; SelectionChanged is not raised here.
		/// </summary>
		internal void ClearSelection()
		{
			if (_selection.Count > 0)
			{
				InvalidateSelection();
				_selection.Clear();
			}
		}

		/// <summary>
		/// A DeleteField handler can cancel the whole deletion; otherwise every selected field is
		/// removed from the report and the selection is cleared.
		/// </summary>
		internal void DeleteSelection()
		{
			if (_deleteField != null)
			{
				DeleteFieldEventArgs args = new DeleteFieldEventArgs();
				_deleteField(this, args);
				if (args.Cancel)
					return;
			}
			foreach (Field f in _selection)
				_report.Fields.Remove(f);
			this.ClearSelection();
		}

		internal void InvalidateSelection()
		{
			foreach (Field f in _selection)
				InvalidateField(f);
		}

		internal bool IsFieldSelected(Field f)
		{
			return _selection.IndexOf(f) > -1;
		}

		/// <summary>
		/// Returns true only when the selection actually changed; Toggle becomes Select or Deselect
		/// depending on the current state.
		/// </summary>
		internal bool SelectField(Field f, SelectCmd select)
		{
			// get selection state
			int index = _selection.IndexOf(f);
			if (select == SelectCmd.Toggle)
				select = (index < 0) ? SelectCmd.Select : SelectCmd.Deselect;
			int count = _selection.Count;

			// select/deselect
			switch (select)
			{
				case SelectCmd.Select:
					if (index >= 0)
						return false;
					// The previous last field loses its reference handle, so it is repainted along
					// with the new field.
					if (count > 0) InvalidateField((Field)_selection[count - 1]);
					_selection.Add(f);
					InvalidateField(f);
					return true;

				case SelectCmd.Deselect:
					if (index < 0)
						return false;
					// Removing the last field makes the one before it the reference field, so that
					// field is repainted too.
					if (count > 1 && index == count - 1)
						InvalidateField((Field)_selection[count - 2]);
					_selection.RemoveAt(index);
					InvalidateField(f);
					return true;
			}

			// invalid parameter value...
			return false;
		}

		/// <summary>
		/// Replaces the selection with the next or previous field in reading order across the whole
		/// report, wrapping around: with sorted fields A, B, C and C selected last, stepping
		/// forward gives A. Returns false when nothing is selected or the step lands on the same
		/// field, as in a report with one field.
		/// </summary>
		internal bool ShiftSelection(bool back)
		{
			// get last field selected
			int indexLastSelected = _selection.Count - 1;
			if (indexLastSelected < 0)
				return false;

			Field f = (Field)_selection[indexLastSelected];

			// get sorted list of world coordinates
			ArrayList sortedFields = new ArrayList();
			foreach (Field fieldTest in _report.Fields)
				sortedFields.Add(fieldTest);
			// FieldComparer orders by client pixel top, then by left.
			sortedFields.Sort(new FieldComparer(this));

			// go to next field in order
			indexLastSelected = sortedFields.IndexOf(f);
			int count = sortedFields.Count;
			int indexBefore = indexLastSelected;
			indexLastSelected += back ? -1 : 1;
			if (indexLastSelected > count - 1)
				indexLastSelected = 0;
			if (indexLastSelected < 0)
				indexLastSelected = count - 1;
			if (indexLastSelected == indexBefore)
				return false;
			f = (Field)sortedFields[indexLastSelected];

			// clear existing selection, select new field
			foreach (Field fieldTest in _selection)
				InvalidateField(fieldTest);
			_selection.Clear();
			return SelectField(f, SelectCmd.Select);
		}

		/// <summary>
		/// The whole selection is discarded when any selected field is no longer in the report or
		/// the paste section index is past the section count; the control then repaints and
		/// SelectionChanged is raised.
		/// </summary>
		internal void ValidateSelection()
		{
			bool valid = _selection.Count == 0;
			foreach (Field f1 in _selection)
			{
				valid = false;
				foreach (Field f2 in _report.Fields)
				{
					if (!f1.Equals(f2))
						continue;
					valid = true;
					break;
				}
				if (!valid)
					break;
			}
			if (_pasteSection >= _report.Sections.Count)
				valid = false;

			if (!valid)
			{
				_pasteSection = -1;
				_selection.Clear();
				base.Invalidate();
				FireSelectionChanged();
			}
		}

		/// <summary>
		/// Returns true when the width or any section height was grown, and in that case layout is
		/// rebuilt. The |= keeps checking every section after one has been adjusted.
		/// </summary>
		internal bool ValidateReportDimensions()
		{
			// no report yet...
			if (_report == null)
				return false;

			// update/validate width
			bool adjusted = ValidateReportWidth();

			// update/validate section heights
			foreach (Section s in _report.Sections)
				adjusted |= ValidateSectionHeight(s);

			// update dimensions structures if necessary
			if (adjusted)
				UpdateDimensions();
			return adjusted;
		}

		/// <summary>
		/// Only ever grows the layout width. Wide sections span all columns, so a field's right
		/// edge there is divided by the column count: with 2 columns, a page header field ending at
		/// 10000 twips needs a width of 5000.
		/// </summary>
		internal bool ValidateReportWidth()
		{
			if (_report == null)
				return false;
			
			// check for 'AdjustReportWidth' flag
			if ((this.GetAutoAdjust() & AutoAdjustEnum.ReportWidth) == 0)
				return false;

			double width = _report.Layout.Width;
			double widthNeeded = 0;
			foreach (Field f in _report.Fields)
			{
				double r = f.Left + f.Width;
				// IsWideSection is false when _cols is below 2, so the division only uses a count
				// of 2 or more.
				if (IsWideSection(f.Section))
					r /= _cols;
				if (r > widthNeeded)
					widthNeeded = r;
			}
			if (width < widthNeeded)
			{
				_report.Layout.Width = widthNeeded;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Grows the section to the lowest field bottom: with field bottoms at 500 and 1200 twips,
		/// a 1000-twip section becomes 1200, while a taller section is left alone.
		/// </summary>
		internal bool ValidateSectionHeight(Section s)
		{
			if ((this.GetAutoAdjust() & AutoAdjustEnum.SectionHeight) == 0)
				return false;

			double height = s.Height;
			double heightNeeded = 0;
			FieldCollection fields = s.Fields;
			for (int i = 0; i < fields.Count; i++)
			{
				Field f = fields[i];
				double b = f.Top + f.Height;
				if (b > heightNeeded)
					heightNeeded = b;
			}
			if (height < heightNeeded)
			{
				s.Height = heightNeeded;
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when the report lays out labels; in that mode automatic adjustment is off and
		/// GetSectionCount reports a single section.
		/// </summary>
		internal bool IsLabelMode
		{
			get { return _report != null && _report.Layout.ColumnLayout == ColumnLayoutEnum.Labels; }
		}

		internal AutoAdjustEnum GetAutoAdjust()
		{
			return IsLabelMode ? AutoAdjustEnum.None : _autoAdjust;
		}

		/// <summary>
		/// DrawDesigner compares this count with the cache size to decide whether to refresh.
		/// </summary>
		internal int GetSectionCount()
		{
			return IsLabelMode ? 1 : _report.Sections.Count;
		}

		#endregion // Protected methods

		#region Private methods

		/// <summary>
		/// Paints the surface in layers: each section's header, body and fields, then the empty
		/// area below the last section and a bottom edge line, then the selection handles so they
		/// sit on top of the fields, and the rulers last. Without a report only the empty color is
		/// painted.
		/// </summary>
		private void DrawDesigner(PaintEventArgs e)
		{
			// no report?
			if (_report == null)
			{
				e.Graphics.FillRectangle(_brBackEmpty, this.ClientRectangle);
				return;
			}

			// adjust section cache
			if (_sectionCache.Count != this.GetSectionCount())
				Refresh();
			// When the cache size did not match GetSectionCount, the Refresh above rebuilt it
			// before any drawing.
			Graphics g = e.Graphics;

			// draw sections background
			int n;
			// Limited to the smaller count so the loop stays within both the cache and the section
			// list.
			int nSections = Math.Min(_sectionCache.Count, _report.Sections.Count);
			for (n = 0; n < nSections; n++)
			{
				Section s = SI(n)._section;
				DrawSectionHeader(e, n, s);
				DrawSectionBody(e, n, s);
				DrawSectionFields(e, n, s);
			}

			// draw remaining background
			Rectangle rc = new Rectangle(0, _cyRuler, 32000, 32000);
			if (nSections > 0)
				rc.Y = SI(nSections - 1)._rc.Bottom;
			rc.Offset(0, ScrollPosition.Y);
			g.FillRectangle(_brBackEmpty, rc);

			// draw edge
			rc.Height = 1;
			// The edge line spans the ruler plus the last section's width in label mode, or the
			// report width times the column count otherwise.
			rc.Width = _cxRuler + (
				IsLabelMode 
				? SI(nSections - 1)._rc.Width 
				: ToPixelsX((int)_report.Layout.Width * _cols) + 1
				);
			rc.Offset(ScrollPosition.X, 0);
			g.FillRectangle(_brEdge, rc);

			// draw handles on selection
			nSections = _selection.Count;
			// Only the last selected field gets the reference bitmap.
			for (n = 0; n < nSections; n++)
			{
				Field f = (Field)_selection[n];
				DrawFieldHandles(e, f, n == nSections - 1);
			}

			// draw rulers
			_ruler.DrawRulerHorz(g);
			nSections = Math.Min(_sectionCache.Count, _report.Sections.Count);
			// One vertical ruler piece is drawn beside each section body, shifted by the vertical
			// scroll only.
			for (n = 0; n < nSections; n++)
			{
				Section s = SI(n)._section;
				rc = SI(n)._rc;
				rc.Offset(0, ScrollPosition.Y);
				_ruler.DrawRulerVert(g, rc);
			}
		}

		/// <summary>
		/// Returns false without drawing when the header has no height or lies vertically outside
		/// the clip.
		/// </summary>
		private bool DrawSectionHeader(PaintEventArgs e, int index, Section s)
		{
			Rectangle rc = SI(index)._rcHeader;
			if (rc.Height == 0)
				return false;
			rc.Offset(0, ScrollPosition.Y);

			Graphics g = e.Graphics;
			RectangleF clip = g.ClipBounds;
			if (rc.Top > clip.Bottom || rc.Bottom < clip.Top)
				return false;

			// fill section header background
			rc.X = 0;
			// The background covers the ruler column and a large width from x 0, while the raised
			// border starts one pixel left of the ruler edge.
			rc.Width = 32000;
			g.FillRectangle(_brSection, rc);

			// draw 3-d border
			rc.X += _cxRuler - 1;
			DrawHeader(g, rc, _brSection, _bdrSection, ((int)s.Type == _pasteSection));

			// get section and group text
			string section = s.Name;
			string group = SI(index).GroupCaption;
			// RenderSectionHeader handlers may replace either string before drawing; a null or
			// empty string draws nothing.
			this.FireRenderSectionHeader(s, ref section, ref group);

			// draw section name
			if (_cxRuler == 0)
				rc.X += 4;
			if (section != null && section.Length > 0)
				g.DrawString(section, this.Font, _brForeSection, rc, _sfDefault);

			// draw group text
			if (group != null && group.Length > 0)
			{
				// Group text starts two inches right of the ruler, which is 192 pixels at 96 dpi.
				rc.X = _cxRuler + ToPixelsX(2 * ONE_INCH);
				g.DrawString(group, _fontGroup, _brForeGroup, rc, _sfDefault);
			}

			// done with header
			return true;
		}

		private bool DrawSectionBody(PaintEventArgs e, int index, Section s)
		{
			// get body rect
			Rectangle rc = SI(index)._rc;
			if (rc.Height == 0)
				return false;
			// Section bodies use both scroll offsets, unlike headers, which only move vertically
			// because they span the full width.
			rc.Offset(this.ScrollPosition);

			// are we showing it?
			Graphics g = e.Graphics;
			RectangleF clip = g.ClipBounds;
			if (rc.Top > clip.Bottom || rc.Bottom < clip.Top)
				return false;

			// deal with multi-columns
			if (IsWideSection(s.Type))
				rc.Width = _cols * rc.Width;
			// White and transparent both draw with the control background brush, so they follow
			// BackColor; other colors use a temporary brush that is disposed right away.
			if (s.BackColor == Color.White || s.BackColor == Color.Transparent)
				g.FillRectangle(_brBack, rc);
			else
			{
				using (Brush br = new SolidBrush(s.BackColor))
					g.FillRectangle(br, rc);
			}
			// Hidden sections are still shown in the designer, overlaid with a backward diagonal
			// hatch in the section header color.
			if (!s.Visible)
			{
				using (Brush br = new HatchBrush(HatchStyle.BackwardDiagonal, _brSection.Color, Color.Transparent))
					g.FillRectangle(br, rc);
			}

			// draw section grid
			_grid.DrawGrid(e.Graphics, rc);

			// clear after section
			rc.X = rc.Right;
			// The area right of the section body is filled with the empty color and closed with a
			// 1-pixel edge line.
			rc.Width = 32000;
			g.FillRectangle(_brBackEmpty, rc);
			rc.Width = 1;
			g.FillRectangle(_brEdge, rc);

			// done drawing section
			return true;
		}

		/// <summary>
		/// A wide section is drawn _cols times as wide as the report layout. With fewer than 2
		/// columns no section is wide; with any layout other than Down every section except Detail
		/// is wide; with Down only the report and page headers and footers are, and other section
		/// types keep the single width.
		/// </summary>
		private bool IsWideSection(SectionTypeEnum type)
		{
			if (_cols < 2)
				return false;
			if (_report.Layout.ColumnLayout != ColumnLayoutEnum.Down)
				return type != SectionTypeEnum.Detail;
			switch (type)
			{
				// section widths follow report widths...
				case SectionTypeEnum.Header:
				case SectionTypeEnum.Footer:
				case SectionTypeEnum.PageHeader:
				case SectionTypeEnum.PageFooter:
					return true;
			}
			return false;
		}

		private bool DrawSectionFields(PaintEventArgs e, int index, Section s)
		{
			// get body rect
			Rectangle rc = SI(index)._rc;
			// Only this section's fields are drawn, and only when its scrolled body overlaps the
			// clip vertically.
			rc.Offset(this.ScrollPosition);

			// are we showing it?
			RectangleF clip = e.ClipRectangle;
			if (rc.Top > clip.Bottom || rc.Bottom < clip.Top)
				return false;

			// draw fields that intercept clip rectangle
			// (inflate clip rectangle to make sure we draw selection handles)
			clip.Inflate(3, 3);
			foreach (Field f in s.Fields)
				DrawField(e, f, s, rc, clip);

			// done
			return true;
		}

		private void DrawField(PaintEventArgs e, Field f, Section s, Rectangle rcSection, RectangleF rcClip)
		{
			// compute field size and position
			Rectangle rc = new Rectangle(
				ToPixelsX(f.Left), ToPixelsY(f.Top),
				ToPixelsX(f.Width), ToPixelsY(f.Height));
			// rcSection is already scrolled, so the field's pixel position only needs its origin
			// added.
			rc.Offset(rcSection.Left, rcSection.Top);

			// draw if visible
			if (!rcClip.IntersectsWith(rc))
				return;

			// draw field contents
			string text = f.Text;
			FireRenderField(f, ref text);
			// The RenderField handler may change the text before the field renders itself; a field
			// whose border style is Transparent then gets an outline in ColorFieldEdge so its
			// bounds stay visible.
			f.RenderDesigner(e.Graphics, rc, text);

			// draw frame if necessary
			if (f.BorderStyle == C1.Win.C1Report.BorderStyleEnum.Transparent)
				e.Graphics.DrawRectangle(_penField, rc);

			// dim hidden fields
			if (!f.Visible && s.Visible)
			{
				// A forward hatch, the opposite direction to the hidden-section hatch; hidden
				// fields in hidden sections are not hatched again.
				Brush br = new HatchBrush(HatchStyle.ForwardDiagonal, _brSection.Color, Color.Transparent);
				e.Graphics.FillRectangle(br, rc);
				br.Dispose();
			}
		}

		/// <summary>
		/// Draws eight handles, at the corners and edge midpoints, each placed 3 pixels up and left
		/// of its point; the last selected field uses the reference bitmap unless the designer is
		/// locked.
		/// </summary>
		private void DrawFieldHandles(PaintEventArgs e, Field f, bool last)
		{
			// adjust rectangle, get selection handle
			Rectangle rc = GetFieldRect(f, true);
			rc.Offset(-3, -3);
			int x1 = (rc.Left + rc.Right) / 2;
			int y1 = (rc.Top + rc.Bottom) / 2;
			Bitmap bmp = (last && !_locked) ? _selHandleRef : _selHandle;

			// draw selection handles
			Graphics g = e.Graphics;
			g.DrawImage(bmp, rc.Left, rc.Top);
			g.DrawImage(bmp, rc.Left, rc.Bottom);
			g.DrawImage(bmp, rc.Right, rc.Top);
			g.DrawImage(bmp, rc.Right, rc.Bottom);
			g.DrawImage(bmp, x1, rc.Top);
			g.DrawImage(bmp, x1, rc.Bottom);
			g.DrawImage(bmp, rc.Left, y1);
			g.DrawImage(bmp, rc.Right, y1);
		}


		#endregion // Private methods

		#region Helper classes

		/// <summary>
		/// Sorts in reading order by client pixels: top first, then left, so fields with the same
		/// top are ordered left to right.
		/// </summary>
		internal class FieldComparer : IComparer
		{
			private ElteRo _owner;

			internal FieldComparer(ElteRo owner)
			{
				_owner = owner;
			}

			#region IComparer

			public int Compare(object f1, object f2)
			{
				Rectangle rc1 = _owner.GetFieldRect((Field)f1, true);
				Rectangle rc2 = _owner.GetFieldRect((Field)f2, true);

				int cmpTop = rc1.Top - rc2.Top;
				if (cmpTop != 0)
					return cmpTop;
				return rc1.Left - rc2.Left;
			}

			#endregion
		}

		/// <summary>
		/// An ArrayList that sets IsDirty on Add, Remove, RemoveAt, indexer sets and a Clear of a
		/// non-empty list; FireSelectionChanged resets the flag.
		/// </summary>
		internal class ArrayListChecked : ArrayList
		{
			private bool _isDirty = false;

			public bool IsDirty
			{
				get { return _isDirty; }
				set { _isDirty = value; }
			}

			/// <summary>
			/// Clearing an already empty list leaves the flag as it was.
			/// </summary>
			public override void Clear()
			{
				if (Count > 0) _isDirty = true;
				base.Clear();
			}

			public override int Add(object value)
			{
				_isDirty = true;
				return base.Add(value);
			}

			public override void Remove(object value)
			{
				_isDirty = true;
				base.Remove(value);
			}

			public override void RemoveAt(int index)
			{
				_isDirty = true;
				base.RemoveAt(index);
			}

			public override object this[int index]
			{
				get { return base[index]; }
				set { _isDirty = true; base[index] = value; }
			}
		}

		#endregion
	}
}
