using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.C1Report;
using C1.Win.ElteRo;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ElteRo.Tests
{
	/// <summary>
	/// The designer on a shown form, editing a report like the example's, with the mouse, the keys
	/// and the painting driven by the test.
	/// </summary>
	class Designer : C1.Win.ElteRo.ElteRo, IDisposable
	{
		internal Form Form = new Form();
		internal Field Title, City, Phone;
		internal new Field Name;
		internal int SelectionChanges;
		internal bool WhollyInvalidated;

		internal Designer(int width = 800, int height = 600)
		{
			C1Report r = new C1Report();
			r.Groups.Add("CityGroup", "City");
			foreach (Section s in r.Sections)
				s.Height = 600;
			r.Sections[SectionTypeEnum.Detail].Height = 1440;
			Title = Add(r, SectionTypeEnum.ReportHeader, "Title", "Customer list", 0, 100, 4000, 400);
			City = Add(r, SectionTypeEnum.GroupHeader1, "City", "City", 0, 150, 3000, 300);
			Name = Add(r, SectionTypeEnum.Detail, "Name", "Name", 0, 200, 2000, 300);
			Phone = Add(r, SectionTypeEnum.Detail, "Phone", "Phone", 2400, 200, 2000, 300);

			Form.ClientSize = new Size(width, height);
			Dock = DockStyle.Fill;
			Form.Controls.Add(this);
			Report = r;
			Form.Show();
			Refresh();
			SelectionChanged += delegate { SelectionChanges++; };
		}

		internal static Field Add(C1Report r, SectionTypeEnum section, string name, string text,
			double left, double top, double width, double height)
		{
			Field f = new Field { Name = name, Text = text, Left = left, Top = top, Width = width, Height = height };
			return r.Sections[section].Fields.Add(f);
		}

		protected override void OnInvalidated(InvalidateEventArgs e)
		{
			WhollyInvalidated |= e.InvalidRect.Contains(ClientRectangle);
			base.OnInvalidated(e);
		}

		void IDisposable.Dispose()
		{
			Form.Dispose();
		}

		internal Section Sec(SectionTypeEnum type)
		{
			return Report.Sections[type];
		}

		/// <summary>The report's field of that name (undo and redo replace the field objects).</summary>
		internal Field Find(string name)
		{
			foreach (Field f in Report.Fields)
				if (f.Name == name)
					return f;
			return null;
		}

		/// <summary>The in-place editor, a text box on the designer.</summary>
		internal TextBox Editor
		{
			get
			{
				foreach (Control c in Controls)
					if (c is TextBox)
						return (TextBox)c;
				return null;
			}
		}

		/// <summary>A key typed into the in-place editor.</summary>
		internal void TypeInEditor(char c)
		{
			typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(Editor, new object[] { new KeyPressEventArgs(c) });
		}

		/// <summary>Client y of the top of a section's body, found by hit testing.</summary>
		internal int SectionTop(SectionTypeEnum type)
		{
			for (int y = 0; y < Height; y++)
			{
				HitTestInfo ht = HitTest(ScrollableRectangle.X + 300, y);
				if (ht.Section != null && ht.Section.Type == type && ht.Code != HitCodeEnum.SectionHdr)
					return y - 1;
			}
			throw new InvalidOperationException("section not shown");
		}

		/// <summary>The client point dx, dy pixels from the field's top-left corner.</summary>
		internal Point At(Field f, int dx, int dy)
		{
			return new Point(ScrollableRectangle.X + ScrollPosition.X + ToPixelsX(f.Left) + dx,
				SectionTop(f.Section) + ToPixelsY(f.Top) + dy);
		}

		internal Rectangle RectOf(Field f)
		{
			return new Rectangle(At(f, 0, 0), new Size(ToPixelsX(f.Width), ToPixelsY(f.Height)));
		}

		MouseEventArgs Mouse(Point p, MouseButtons b, int clicks = 1)
		{
			return new MouseEventArgs(b, clicks, p.X, p.Y, 0);
		}

		internal new void Click(Point p)
		{
			OnMouseDown(Mouse(p, MouseButtons.Left));
			OnMouseUp(Mouse(p, MouseButtons.Left));
		}

		internal void DoubleClickAt(Point p)
		{
			Click(p);
			OnMouseDown(Mouse(p, MouseButtons.Left, 2));
			OnDoubleClick(EventArgs.Empty);
			OnMouseUp(Mouse(p, MouseButtons.Left, 2));
		}

		internal void Drag(Point from, Point to)
		{
			OnMouseDown(Mouse(from, MouseButtons.Left));
			OnMouseMove(Mouse(new Point((from.X + to.X) / 2, (from.Y + to.Y) / 2), MouseButtons.Left));
			OnMouseMove(Mouse(to, MouseButtons.Left));
			OnMouseUp(Mouse(to, MouseButtons.Left));
		}

		internal void Key(Keys keys)
		{
			KeyEventArgs e = new KeyEventArgs(keys);
			OnKeyDown(e);
			OnKeyUp(e);
		}

		internal void Type(char c)
		{
			OnKeyPress(new KeyPressEventArgs(c));
		}

		/// <summary>What the designer paints, as a bitmap.</summary>
		internal Bitmap Shot()
		{
			Bitmap bmp = new Bitmap(Width, Height);
			using (Graphics g = Graphics.FromImage(bmp))
				OnPaint(new PaintEventArgs(g, ClientRectangle));
			return bmp;
		}

		/// <summary>Pixels in the rectangle that are not the given colour.</summary>
		internal static int Count(Bitmap bmp, Rectangle rc, Func<Color, bool> match)
		{
			int n = 0;
			for (int x = rc.Left; x < rc.Right; x++)
				for (int y = rc.Top; y < rc.Bottom; y++)
					if (match(bmp.GetPixel(x, y)))
						n++;
			return n;
		}

		internal static bool Dark(Color c)
		{
			return c.R + c.G + c.B < 200;
		}
	}
}
