using System.Collections;
using System.Drawing;
using System.Windows.Forms;
namespace C1.Win.ElteRo
{
    // retangles for size of field
	// used for dragging the selection when user resizes fields
    internal class Marquee
	{
		internal ElteRo _owner; // we need this to get a graphics object when drawing in ondraw
		internal ArrayList _rects = new ArrayList();
		internal Rectangle _bounds;

		internal Rectangle Bounds
		{
			get{ return _bounds; }
		}
		internal Rectangle BoundsNormal
		{
			get{ return NormalizeRect(_bounds); }
		}

		internal void SetRect(Rectangle rc)
		{
			_rects.Clear();
			_rects.Add(rc);
			_bounds = rc;
		}
		internal void AddRect(Rectangle rc)
		{
			// The first rect sets the bounds outright so a stale bounds value is never unioned in.
			_bounds = (_rects.Count > 0) ? Rectangle.Union(rc, _bounds) : rc;
			_rects.Add(rc);
		}
		internal void Offset(int dx, int dy)
		{
			for (int i = 0; i < _rects.Count; i++)
			{
				Rectangle rc = (Rectangle)_rects[i];
				rc.Offset(dx, dy);
				_rects[i] = rc;
			}
			_bounds.Offset(dx, dy);
		}
		internal void Draw()
		{
			Draw(null);
		}
		internal void Draw(Brush brush)
		{
			using (Graphics graphics = _owner.CreateGraphics())
			{
				foreach (Rectangle rc in _rects)
				{
					Rectangle rcdraw = NormalizeRect(rc);
					if (brush != null)
					{
						graphics.FillRectangle(brush, rcdraw);
					}
					else
					{
						// Focus rectangles are drawn one pixel outside the shape, which is why
						// Erase inflates by one.
						rcdraw.Inflate(1, 1);
						ControlPaint.DrawFocusRectangle(graphics, rcdraw);
					}
				}
			}
		}
		internal void Erase() // inflate to ensure that everything gets invalidated
		{
			Rectangle rc = NormalizeRect(_bounds);
			// A zero-size marquee still leaves the focus rectangle that Draw inflated, so it is
			// repainted too.
			rc.Inflate(1, 1);
			_owner.Invalidate(rc);
			_owner.Update();
		}
		/// <summary>
		/// Flips a negative width or height so X,Y becomes the top-left corner, because drag
		/// rectangles grow up or left from the anchor. Example: X=50, Width=-20 gives X=30,
		/// Width=20.
		/// </summary>
		private static Rectangle NormalizeRect(Rectangle rc)
		{
			if (rc.Width < 0)
			{
				rc.Width = -rc.Width;
				rc.X -= rc.Width;
			}
			if (rc.Height < 0)
			{
				rc.Height = -rc.Height;
				rc.Y -= rc.Height;
			}
			return rc;
		}
    }
}
