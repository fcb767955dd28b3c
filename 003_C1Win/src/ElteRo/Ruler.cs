namespace C1.Win.ElteRo
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using C1.Win.C1Report;

	/// <summary>
	/// Specifies whether the rulers should be visible.
	/// </summary>
	[Flags]
	public enum ShowRulerFlags
	{
		/// <summary>
		/// Hide both the vertical and horizontal rulers.
		/// </summary>
		None = 0x00,
		/// <summary>
		/// Show the horizontal ruler.
		/// </summary>
		Horizontal = 0x01,
		/// <summary>
		/// Show the vertical ruler.
		/// </summary>
		Vertical = 0x02,
		/// <summary>
		/// Show both the vertical and horizontal rulers.
		/// </summary>
		Both = 0x03
	}

	/// <summary>
	/// Represents the report's horizontal or vertical ruler.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Ruler
	{
		/// <summary>
		/// Pixels of section-coloured margin kept on each side of the ruler strip across its
		/// thickness.
		/// </summary>
		internal const int SZ_RULER = 3;
		/// <summary>
		/// Shared by every ruler and created once by the first constructor; text is centred in each
		/// tick cell and never wraps.
		/// </summary>
		internal static StringFormat _sf;
		ElteRo _owner;
		SolidBrush _brBack;
		SolidBrush _brEmpty;
		SolidBrush _brFore;
		SolidBrush _brHighlight;
		Border3DStyle _bdrStyle;
		Font _font;
		ShowRulerFlags _show;
		bool _canSelect;

		/// <summary>
		/// Ruler constructor.
		/// </summary>
		/// <param name="owner">An object of type <see cref="C1.Win.ElteRo.ElteRo"/> the ruler belongs to.</param>
		internal Ruler(ElteRo owner)
		{
			if (_sf == null)
			{
				_sf = new StringFormat();
				_sf.Alignment = StringAlignment.Center;
				_sf.LineAlignment = StringAlignment.Center;
				// Clipping is turned back on so a number cannot spill past its tick cell.
				_sf.FormatFlags &= ~StringFormatFlags.NoClip;
				_sf.FormatFlags |= StringFormatFlags.NoWrap;
			}

			_owner = owner;
			_font = new Font("Tahoma", 7);
			// The system brushes are only read, never disposed; the colour setters swap in new
			// brushes rather than changing these.
			_brBack = (SolidBrush)SystemBrushes.Window;
			_brEmpty = (SolidBrush)SystemBrushes.ControlDark;
			_brFore = (SolidBrush)SystemBrushes.WindowText;
			_brHighlight = (SolidBrush)SystemBrushes.Info;
			_bdrStyle = Border3DStyle.SunkenInner;
			_show = ShowRulerFlags.Both;
			_canSelect = true;
		}

		/// <summary>
		/// Gets or sets the style of the border drawn around the ruler.
		/// </summary>
		[Description("Gets or sets the style of the border drawn around the ruler."),
		DefaultValue(Border3DStyle.SunkenInner)]
		public Border3DStyle BorderStyle
		{
			get { return _bdrStyle; }
			set 
			{ 
				_bdrStyle = value;
				_owner.Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the font used to paint values on the ruler.
		/// </summary>
		[Description("Gets or sets the font used to paint values on the ruler."),
		DefaultValue(typeof(Font), "Tahoma, 7pt")]
		public Font Font
		{
			get { return _font; }
			set 
			{ 
				_font = value;
				_owner.Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the background color of the ruler over the page.
		/// </summary>
		[Description("Gets or sets the background color of the ruler over the page."),
		DefaultValue(typeof(Color), "Window")]
		public Color BackColor
		{
			get { return _brBack.Color; }
			set 
			{
				// A new brush is made because the default brush is a system brush whose colour
				// cannot be changed.
				_brBack = new SolidBrush(value);
				_owner.Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the background color of the ruler beyond the edge of the page.
		/// </summary>
		[Description("Gets or sets the background color of the ruler beyond the edge of the page."),
		DefaultValue(typeof(Color), "ControlDark")]
		public Color BackColorEmpty
		{
			get { return _brEmpty.Color; }
			set 
			{
				_brEmpty = new SolidBrush(value);
				_owner.Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the color used to highlight the ruler during selection.
		/// </summary>
		[Description("Gets or sets the color used to highlight the ruler during selection."),
		DefaultValue(typeof(Color), "Info")]
		public Color Highlight
		{
			get { return _brHighlight.Color; }
			set 
			{
				_brHighlight = new SolidBrush(value);
				_owner.Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the color used to paint values on the ruler.
		/// </summary>
		[Description("Gets or sets the color used to paint values on the ruler."),
		DefaultValue(typeof(Color), "WindowText")]
		public Color ForeColor
		{
			get { return _brFore.Color; }
			set 
			{
				_brFore = new SolidBrush(value);
				_owner.Invalidate();
			}
		}

		/// <summary>
		/// Specifies whether the ruler should be displayed.
		/// </summary>
		[Description("Specifies whether the ruler should be displayed."),
		DefaultValue(ShowRulerFlags.Both)]
		public ShowRulerFlags Visible
		{
			get { return _show; }
			set
			{
				_show = value;
				// Refresh rather than Invalidate because showing or hiding a ruler changes the
				// layout, not just the paint.
				_owner.Refresh();
			}
		}

		/// <summary>
		/// Specifies whether the ruler can be used for field selection.
		/// </summary>
		[Description("Specifies whether the ruler can be used for field selection."),
		DefaultValue(true)]
		public bool AllowSelection
		{
			get { return _canSelect; }
			set { _canSelect = value; }
		}

		/// <summary>
		/// Draws the horizontal ruler.
		/// </summary>
		/// <param name="g">A <see cref="System.Drawing.Graphics"/> object that specifies where to draw the ruler.</param>
		internal void DrawRulerHorz(Graphics g)
		{
			// assert ruler is visible
			if (_owner._cyRuler == 0)
				return;

			// get ruler layout stuff
			Point pixPerTick = _owner.Grid._pixPerTick;
			int minorTicks = _owner.Grid._minorTicks;
			// 32000 serves as a width wider than any view, so the strip always reaches the right
			// edge.
			Rectangle rc = new Rectangle(0, 0, 32000, _owner._cyRuler);

			// erase background behind ruler
			g.FillRectangle(_owner._brSection, rc);

			// draw ruler background
			Rectangle rcRuler = rc;
			// The strip starts right of the vertical ruler, so the corner where the rulers meet
			// stays section-coloured.
			rcRuler.X += _owner._cxRuler;
			rcRuler.Width = 32000;
			rcRuler.Inflate(0, -SZ_RULER);
			g.FillRectangle(_brBack, rcRuler);
			Util.Win32.DrawBorder3D(g, rcRuler, _bdrStyle);

			// draw area beyond end of strip
			if (_owner._report != null)
			{
				Layout l = _owner._report.Layout;
				double width = l.PageSize.Width - l.MarginLeft - l.MarginRight;
				// The page's printable width in pixels, shifted by the scroll offset, gives where
				// the page ends on screen; anything right of it is shaded as empty.
				int x = _owner.ScrollPosition.X + _owner.ToPixelsX(width);
				if (x > 0)
				{
					Rectangle rcEmpty = rcRuler;
					rcEmpty.X = rcRuler.X + x;
					g.FillRectangle(_brEmpty, rcEmpty);
				}
			}

			// if selecting, draw selection
			if (_owner._mouseHandler.State == MouseStateEnum.SelectRuler)
			{
				Rectangle rcSelect = _owner._mouseHandler.Marquee;
				// Only a marquee that spans the full control height came from a horizontal ruler
				// drag.
				if (rcSelect.Height == _owner.Height && rcSelect.Width > 0)
				{
					rcSelect.Intersect(rcRuler);
					if (rcSelect.Width > 0)
					{
						g.FillRectangle(_brHighlight, rcSelect);
						// The border is drawn again because the highlight fill covered it.
						Util.Win32.DrawBorder3D(g, rcRuler, _bdrStyle);
					}
				}
			}

			// draw ruler ticks
			int step = pixPerTick.X;
			Rectangle rcTick = rcRuler;
			// Ticks scroll with the page; the extra 1 pixel nudges the numbers down.
			rcTick.Offset(_owner.ScrollPosition.X, 1);
			rcTick.Width = 0;
			// A zero-width cell widened by its height on each side, so a number is centred on the
			// tick position.
			rcTick.Inflate(rcTick.Height, 0);
			int index = 1;
			while (true)
			{
				rcTick.Offset(step, 0);
				// Ticks that scroll under the vertical ruler are skipped but still counted, so
				// numbering stays aligned with the page.
				if (rcTick.Left > rcRuler.Left)
				{
					// Ticks stop at the clip edge; with a step of zero or less this check would
					// never be reached.
					if (rcTick.Left > g.ClipBounds.Right)
						break;

					// Every minorTicks-th tick carries a number; for example with 8 minor ticks,
					// ticks 8, 16 and 24 show 1, 2 and 3.
					if (index % minorTicks != 0)
					{
						// draw a small tick
						Rectangle sm = rcTick;
						sm.X = (rcTick.Left + rcTick.Right) / 2;
						sm.Y = (rcTick.Top + rcTick.Bottom) / 2 - 1;
						sm.Width = 1;
						// The halfway tick is 4 pixels long and the rest 1; a minorTicks below 2
						// makes this divide by zero.
						sm.Height = (index % (minorTicks / 2)) != 0 ? 1 : 4;
						g.FillRectangle(_brFore, sm);
					}
					else
					{
						// draw a number
						int n = index / minorTicks;
						g.DrawString(n.ToString(), _font, _brFore, rcTick, _sf);
					}
				}
				index++;
			}

			// draw end of ruler strip
			rcRuler.X = _owner._cxRuler - 1;
			// One-pixel edge line along the bottom of the horizontal ruler.
			rcRuler.Y = rc.Bottom - 1;
			rcRuler.Height = 1;
			g.FillRectangle(_owner._brEdge, rcRuler);

			// prevent further drawing in this area (minor optimization)
			g.ExcludeClip(rc);
		}

		/// <summary>
		/// Draws the vertical ruler.
		/// </summary>
		/// <param name="g">The graphic device context to draw on.</param>
		/// <param name="rc">The area to draw the ruler in.</param>
		internal void DrawRulerVert(Graphics g, Rectangle rc)
		{
			// assert ruler is visible
			if (_owner._cxRuler == 0)
				return;

			// get ruler layout stuff
			Point pixPerTick = _owner.Grid._pixPerTick;
			int minorTicks = _owner.Grid._minorTicks;

			// erase background behind ruler
			Rectangle rcRuler = rc;
			rcRuler.X = 0;
			rcRuler.Width = _owner._cxRuler;
			g.FillRectangle(_owner._brSection, rcRuler);

			// draw ruler background
			Rectangle rcStrip = rcRuler;
			// Strips 5 pixels tall or less are too short for background and ticks, so only the
			// edge line is drawn.
			rcStrip.Inflate(-SZ_RULER, -1);
			if (rcStrip.Height > 5)
			{
				g.FillRectangle(_brBack, rcStrip);
				Util.Win32.DrawBorder3D(g, rcStrip, _bdrStyle);

				// if selecting, draw selection
				if (_owner._mouseHandler.State == MouseStateEnum.SelectRuler)
				{
					Rectangle rcSelect = _owner._mouseHandler.Marquee;
					// Only a marquee that spans the full control width came from a vertical ruler
					// drag.
					if (rcSelect.Width == _owner.Width && rcSelect.Height > 0)
					{
						rcSelect.Intersect(rcStrip);
						if (rcSelect.Height > 0)
						{
							g.FillRectangle(_brHighlight, rcSelect);
							Util.Win32.DrawBorder3D(g, rcStrip, _bdrStyle);
						}
					}
				}

				// draw ruler ticks
				int step = pixPerTick.Y;
				Rectangle rcTick = rcRuler;
				rcTick.Height = 0;
				// A zero-height cell grown by the ruler width above and below, centring each
				// number on its tick.
				rcTick.Inflate(0, rcTick.Width);
				int index = 1;
				while (true)
				{
					rcTick.Offset(0, step);
					// Ticks count from the top of the given rectangle, so numbering restarts with
					// each call; rc is presumably one section.
					if (rcTick.Bottom >= rcStrip.Bottom)
						break;
					if (rcTick.Bottom > rcStrip.Top)
					{
						if (index % minorTicks != 0)
						{
							// draw a small tick
							Rectangle sm = rcTick;
							sm.X = (rcTick.Left + rcTick.Right) / 2;
							sm.Y = (rcTick.Top + rcTick.Bottom) / 2;
							sm.Width = (index % (minorTicks / 2)) != 0 ? 1 : 4;
							sm.Height = 1;
							g.FillRectangle(_brFore, sm);
						}
						else
						{
							// draw a number
							int n = index / minorTicks;
							g.DrawString(n.ToString(System.Globalization.CultureInfo.CurrentCulture), _font, _brFore, rcTick, _sf);
						}
					}
					index++;
				}
			}
			// draw end of ruler strip
			if (rcStrip.Height > 0)
			{
				rcStrip.Inflate(0, 1);
				// One-pixel edge line along the right side of the vertical ruler.
				rcStrip.X = rcRuler.Right - 1;
				rcStrip.Width = 1;
				g.FillRectangle(_owner._brEdge, rcStrip);
			}

			// prevent further drawing in this area (minor optimization)
			g.ExcludeClip(rcRuler);
		}
	}
}
