using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.ElteRo.Util
{
	/// <summary>
	/// A control whose content of ScrollSize pixels scrolls inside ScrollableRectangle with two
	/// scroll bars. ScrollPosition is the content's offset, so its coordinates are zero or negative.
	/// </summary>
	public class ScrollableControl : Control
	{
		HScrollBar _hbar = new HScrollBar();
		VScrollBar _vbar = new VScrollBar();
		Size _scrollSize;
		Point _scrollPos;
		bool _hShow, _vShow;

		public ScrollableControl()
		{
			_hbar.Dock = DockStyle.Bottom;
			_vbar.Dock = DockStyle.Right;
			_hbar.Visible = _vbar.Visible = false;
			_hbar.ValueChanged += new EventHandler(OnScrollBar);
			_vbar.ValueChanged += new EventHandler(OnScrollBar);
			Controls.Add(_hbar);
			Controls.Add(_vbar);
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Point ScrollPosition
		{
			get { return _scrollPos; }
			set
			{
				Size view = ViewSize;
				value.X = Math.Min(0, Math.Max(value.X, view.Width - _scrollSize.Width));
				value.Y = Math.Min(0, Math.Max(value.Y, view.Height - _scrollSize.Height));
				if (value == _scrollPos)
					return;
				_scrollPos = value;
				_hbar.Value = -value.X;
				_vbar.Value = -value.Y;
				Invalidate();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Size ScrollSize
		{
			get { return _scrollSize; }
			set
			{
				// a new size means the layout changed, so the whole view is drawn again
				if (value != _scrollSize)
					Invalidate();
				_scrollSize = value;
				UpdateScrollBars();
			}
		}

		/// <summary>The part of the client area that the content scrolls in.</summary>
		[Browsable(false)]
		public virtual Rectangle ScrollableRectangle
		{
			get { return ClientRectangle; }
		}

		// the scrollable rectangle less the scroll bars that show (Visible reads false until the form shows)
		Size ViewSize
		{
			get
			{
				Size view = ScrollableRectangle.Size;
				if (_vShow) view.Width -= _vbar.Width;
				if (_hShow) view.Height -= _hbar.Height;
				return view;
			}
		}

		void UpdateScrollBars()
		{
			Size view = ScrollableRectangle.Size;
			_hShow = _scrollSize.Width > view.Width;
			_vShow = _scrollSize.Height > view.Height - (_hShow ? _hbar.Height : 0);
			_hShow = _scrollSize.Width > view.Width - (_vShow ? _vbar.Width : 0);
			_hbar.Visible = _hShow;
			_vbar.Visible = _vShow;
			view = ViewSize;
			_hbar.Maximum = Math.Max(0, _scrollSize.Width - 1);
			_hbar.LargeChange = Math.Max(1, view.Width);
			_vbar.Maximum = Math.Max(0, _scrollSize.Height - 1);
			_vbar.LargeChange = Math.Max(1, view.Height);
			_hbar.SmallChange = _vbar.SmallChange = 12;
			ScrollPosition = _scrollPos;
		}

		void OnScrollBar(object sender, EventArgs e)
		{
			ScrollPosition = new Point(-_hbar.Value, -_vbar.Value);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateScrollBars();
		}
	}
}
