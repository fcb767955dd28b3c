using System.Drawing;
using C1.Win.C1Report;

namespace C1.Win.ElteRo
{
	public partial class MouseHandler
	{
		/// <summary>
		/// A press on a selected field gets ready to move the selection: the marquee holds the
		/// selected fields' rectangles in selection order, and the offset takes the press point to
		/// the marquee's corner.
		/// </summary>
		internal void HandleDownMoveField(HitTestInfo ht)
		{
			_state = MouseStateEnum.PreMoveField;
			for (int i = 0; i < _owner._selection.Count; i++)
			{
				Rectangle rc = _owner.GetFieldRect((Field)_owner._selection[i], true);
				if (i == 0) _marquee.SetRect(rc);
				else _marquee.AddRect(rc);
			}
			_marqueeOffset = new Point(_marquee.Bounds.X - ht.X, _marquee.Bounds.Y - ht.Y);
		}
	}
}
