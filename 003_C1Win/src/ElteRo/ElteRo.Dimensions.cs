using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.ElteRo.Util;

namespace C1.Win.ElteRo
{
	public partial class ElteRo
	{
		private XpTheme _theme;

		/// <summary>
		/// Rebuilds the section cache, then takes the column count from the report's layout and
		/// sets the page size and the scroll size (the page and a margin to reach its edges).
		/// </summary>
		internal void UpdateDimensions()
		{
			_sectionCache.Update();
			if (_report == null)
				return;
			_cols = Math.Max(1, _report.Layout.Columns);
			int n = _sectionCache.Count;
			_pageSize = new Size(
				ToPixelsX(_report.Layout.Width * _cols),
				n > 0 ? SI(n - 1)._rc.Bottom - _cyRuler : 0);
			ScrollSize = _pageSize + new Size(2 * HitTestInfo.EDGE_TOLERANCE, 2 * HitTestInfo.EDGE_TOLERANCE);
		}

		/// <summary>
		/// Draws a section header bar, themed where the system has themes.
		/// </summary>
		internal void DrawHeader(Graphics g, Rectangle rc, Brush br, Border3DStyle bs, bool selected)
		{
			if (_theme == null)
				_theme = new XpTheme(this);
			_theme.DrawHeader(g, rc, br, bs, selected);
		}
	}
}
