using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Report;
using C1.Win.ElteRo;
using Xunit;

namespace ElteRo.Tests
{
	/// <summary>One test a job of the designer, driven as a user drives the example.</summary>
	public class JobTests
	{
		[Fact]
		public void ShowsRulersSectionHeadersFieldsAndHiddenParts()
		{
			using (Designer d = new Designer())
			{
				List<string> headers = new List<string>();
				d.RenderSectionHeader += (s, e) => headers.Add(e.SectionDescription + "|" + e.GroupDescription);
				d.Phone.Visible = false;
				d.Sec(SectionTypeEnum.PageFooter).Visible = false;
				d.Grid.Units = GridUnitsEnum.English;
				Bitmap bmp = d.Shot();

				Assert.Equal(new[] { "ReportHeader|", "PageHeader|", "CityGroup Header|CityGroup (City)", "Detail|",
					"CityGroup Footer|CityGroup (City)", "PageFooter|", "ReportFooter|" }, headers);
				Func<Color, bool> hatch = c => c.R - c.B >= 10; // the beige of the section colour
				Rectangle name = d.RectOf(d.Name), phone = d.RectOf(d.Phone);
				name.Inflate(-2, -2);
				phone.Inflate(-2, -2);
				Assert.True(Designer.Count(bmp, name, Designer.Dark) > 0);
				Assert.Equal(0, Designer.Count(bmp, name, hatch));
				Assert.True(Designer.Count(bmp, phone, hatch) > 0);
				int footer = d.SectionTop(SectionTypeEnum.PageFooter);
				Assert.True(Designer.Count(bmp, new Rectangle(300, footer + 5, 100, 20), hatch) > 0);

				Rectangle ruler = new Rectangle(d.ScrollableRectangle.X, 3, 600, 13);
				Assert.True(Designer.Count(bmp, ruler, Designer.Dark) > 0);
				d.Grid.Units = GridUnitsEnum.Metric;
				Bitmap metric = d.Shot();
				Assert.NotEqual(Designer.Count(bmp, ruler, Designer.Dark), Designer.Count(metric, ruler, Designer.Dark));
			}
		}

		[Fact]
		public void SelectsByClickTabRubberBandAndRuler()
		{
			using (Designer d = new Designer())
			{
				d.Click(d.At(d.Name, 5, 5));
				Assert.Equal(new[] { d.Name }, d.SelectedFields);
				d.Key(Keys.Tab);
				Assert.Equal(new[] { d.Phone }, d.SelectedFields);
				d.Key(Keys.Tab | Keys.Shift);
				d.Key(Keys.Tab | Keys.Shift);
				Assert.Equal(new[] { d.City }, d.SelectedFields);

				int top = d.SectionTop(SectionTypeEnum.Detail);
				d.Drag(new Point(500, top + 60), new Point(30, top + 5));
				Assert.Equal(new[] { d.Name, d.Phone }, d.SelectedFields);

				Point phone = d.At(d.Phone, 5, 0);
				d.Drag(new Point(phone.X, 8), new Point(phone.X + 10, 8));
				Assert.Equal(new[] { d.Title, d.City, d.Phone }, d.SelectedFields);

				int changes = d.SelectionChanges;
				d.Click(new Point(300, d.Height - 5));
				Assert.Empty(d.SelectedFields);
				Assert.True(d.SelectionChanges > changes);
			}
		}

		[Fact]
		public void MovesByDragAcrossSectionsAndByArrows()
		{
			using (Designer d = new Designer())
			{
				d.Click(d.At(d.Phone, 5, 5));
				d.Drag(d.At(d.Phone, 5, 5), d.At(d.Phone, 35, 20));
				Assert.Equal(2400 + d.ToTwipsX(30), d.Phone.Left);
				Assert.Equal(SectionTypeEnum.Detail, d.Phone.Section);

				d.Key(Keys.Right);
				Assert.Equal(2400 + d.ToTwipsX(35), d.Phone.Left);
				d.Key(Keys.Right | Keys.Control);
				Assert.Equal(2400 + d.ToTwipsX(36), d.Phone.Left);

				// a move past the section's bottom grows it, and the whole view is drawn again
				d.WhollyInvalidated = false;
				int bottom = d.SectionTop(SectionTypeEnum.Detail) + d.ToPixelsY(1440);
				d.Drag(d.At(d.Phone, 5, 2), new Point(d.At(d.Phone, 5, 2).X, bottom - 3));
				Assert.True(d.Sec(SectionTypeEnum.Detail).Height > 1440);
				Assert.True(d.WhollyInvalidated);

				Point to = new Point(d.At(d.Phone, 5, 0).X, d.SectionTop(SectionTypeEnum.GroupFooter1) + 10);
				d.Drag(d.At(d.Phone, 5, 5), to);
				Assert.Equal(SectionTypeEnum.GroupFooter1, d.Phone.Section);
			}
		}

		[Fact]
		public void MoveCopyFieldsAndLockedRefuseMoves()
		{
			using (Designer d = new Designer())
			{
				d.MoveCopyFields += (s, e) => e.AllowMove = e.AllowCopy = false;
				d.Click(d.At(d.Phone, 5, 5));
				d.Drag(d.At(d.Phone, 5, 5), d.At(d.Phone, 35, 20));
				d.Key(Keys.Right);
				Assert.Equal(2400, d.Phone.Left);

				using (Designer locked = new Designer())
				{
					locked.Locked = true;
					locked.Click(locked.At(locked.Phone, 5, 5));
					locked.Drag(locked.At(locked.Phone, 5, 5), locked.At(locked.Phone, 35, 20));
					locked.Key(Keys.Down);
					Assert.Equal(new[] { locked.Phone }, locked.SelectedFields);
					Assert.Equal(200, locked.Phone.Top);
				}
			}
		}

		[Fact]
		public void ResizesByHandleKeysAndDoubleClick()
		{
			using (Designer d = new Designer())
			{
				d.Click(d.At(d.Phone, 5, 5));
				int width = d.ToPixelsX(d.Phone.Width);
				d.Drag(d.At(d.Phone, width, 10), d.At(d.Phone, width + 30, 10));
				Assert.Equal(d.ToTwipsX(width + 30), d.Phone.Width);

				d.Key(Keys.Right | Keys.Shift);
				Assert.Equal(d.ToTwipsX(width + 35), d.Phone.Width);

				d.DoubleClickAt(d.At(d.Phone, width + 35, 10));
				int fit = d.ToPixelsX(d.Phone.Width);
				Assert.InRange(fit, 20, 60);

				d.ResizeFieldSection += (s, e) => e.Cancel = true;
				d.Key(Keys.Right | Keys.Shift);
				d.Drag(d.At(d.Phone, fit, 10), d.At(d.Phone, fit + 30, 10));
				Assert.Equal(fit, d.ToPixelsX(d.Phone.Width));
			}
		}

		[Fact]
		public void ResizesSectionAndReportByEdgesAndGrowsThemToFitFields()
		{
			using (Designer d = new Designer())
			{
				int bottom = d.SectionTop(SectionTypeEnum.Detail) + d.ToPixelsY(1440);
				d.Drag(new Point(300, bottom), new Point(300, bottom + 15));
				Assert.Equal(1440 + d.ToTwipsY(15), d.Sec(SectionTypeEnum.Detail).Height);

				int right = d.ScrollableRectangle.X + d.ToPixelsX(9360);
				d.Drag(new Point(right, bottom - 20), new Point(right + 20, bottom - 20));
				Assert.Equal(9360 + d.ToTwipsX(20), d.Report.Layout.Width);

				d.Click(d.At(d.Phone, 5, 5));
				d.Drag(d.At(d.Phone, 5, 5), new Point(760, d.At(d.Phone, 5, 5).Y));
				Assert.True(d.Phone.Left + d.Phone.Width > 9360 + d.ToTwipsX(20));
				Assert.Equal(d.Phone.Left + d.Phone.Width, d.Report.Layout.Width);
			}
		}

		[Fact]
		public void CreatesFieldFromDraggedRectangle()
		{
			using (Designer d = new Designer())
			{
				CreateFieldEventArgs args = null;
				d.CreateField += (s, e) => args = e;
				d.CreateFieldInfo = "Field";
				int top = d.SectionTop(SectionTypeEnum.Detail);
				d.Drag(new Point(400, top + 60), new Point(300, top + 40));

				Assert.Same(d.Sec(SectionTypeEnum.Detail), args.Section);
				Assert.Equal("Field", args.CreateFieldInfo);
				Assert.Equal(new Rectangle((int)d.ToTwipsX(300 - d.ScrollableRectangle.X), 600, 1500, 300), args.FieldBounds);
				Assert.Null(d.CreateFieldInfo);
			}
		}

		[Fact]
		public void EditsTextInPlace()
		{
			using (Designer d = new Designer())
			{
				d.Click(d.At(d.Name, 5, 5));
				d.Key(Keys.F2);
				Assert.True(d.Editor.Visible);
				Assert.Equal("Name", d.Editor.Text);
				d.Editor.Text = "Full name";
				d.TypeInEditor('\r');
				Assert.False(d.Editor.Visible);
				Assert.Equal("Full name", d.Name.Text);

				d.Type('X');
				Assert.Equal("X", d.Editor.Text);
				d.TypeInEditor((char)27);
				Assert.Equal("Full name", d.Name.Text);

				d.AllowInPlaceEditing = false;
				d.Key(Keys.F2);
				Assert.False(d.Editor.Visible);
			}
		}

		[Fact]
		public void CutsCopiesPastesAndDeletes()
		{
			using (Designer d = new Designer())
			{
				ClipboardHandler clip = d.ClipboardHandler;
				Clipboard.Clear();
				d.SelectedSection = d.Sec(SectionTypeEnum.Detail);
				Assert.False(clip.CanPaste);
				Assert.False(clip.Paste());
				d.Click(d.At(d.Name, 5, 5));
				Assert.True(clip.Copy());
				Assert.True(clip.Paste());
				Field copy = d.SelectedFields[0];
				Assert.Equal("Name1", copy.Name);
				Assert.Equal(SectionTypeEnum.Detail, copy.Section);

				Assert.True(clip.Cut());
				Assert.Null(d.Find("Name1"));
				Assert.True(d.UndoStack.Undo());
				Assert.Equal(SectionTypeEnum.Detail, d.Find("Name1").Section);
				Assert.True(d.UndoStack.Redo());
				Assert.Null(d.Find("Name1"));
				d.SelectedSection = d.Sec(SectionTypeEnum.ReportFooter);
				Assert.True(clip.Paste());
				Assert.Equal(SectionTypeEnum.ReportFooter, d.Find("Name1").Section);

				bool cancel = true;
				d.DeleteField += (s, e) => e.Cancel = cancel;
				d.Key(Keys.Delete);
				Assert.NotNull(d.Find("Name1"));
				cancel = false;
				Assert.True(clip.Delete());
				Assert.Null(d.Find("Name1"));
			}
		}

		[Fact]
		public void UndoesAndRedoesChanges()
		{
			using (Designer d = new Designer())
			{
				d.Click(d.At(d.Phone, 5, 5));
				d.Key(Keys.Right);
				d.Key(Keys.Delete);
				Assert.Null(d.Find("Phone"));

				Assert.True(d.UndoStack.Undo());
				Assert.Equal(2400 + d.ToTwipsX(5), d.Find("Phone").Left);
				Assert.True(d.UndoStack.Undo());
				Assert.Equal(2400, d.Find("Phone").Left);
				Assert.False(d.UndoStack.CanUndo);

				Assert.True(d.UndoStack.Redo());
				Assert.Equal(2400 + d.ToTwipsX(5), d.Find("Phone").Left);
				Assert.True(d.UndoStack.Redo());
				Assert.Null(d.Find("Phone"));
			}
		}

		[Fact]
		public void PropertiesChangeTheViewAndRenderEventsOnlyTheDrawnText()
		{
			using (Designer d = new Designer())
			{
				Rectangle empty = new Rectangle(450, d.SectionTop(SectionTypeEnum.Detail) + 30, 100, 50);
				Func<Color, bool> notWhite = c => c.ToArgb() != Color.White.ToArgb();
				Assert.True(Designer.Count(d.Shot(), empty, notWhite) > 0);
				d.Grid.Visible = false;
				Assert.Equal(0, Designer.Count(d.Shot(), empty, notWhite));

				bool changed = false;
				d.BackColorChanged += delegate { changed = true; };
				d.BackColor = Color.Yellow;
				Assert.True(changed);

				d.BackColorSection = Color.Red;
				Rectangle header = new Rectangle(300, d.SectionTop(SectionTypeEnum.Detail) - 10, 50, 5);
				Assert.Equal(250, Designer.Count(d.Shot(), header, c => c.ToArgb() == Color.Red.ToArgb()));

				Rectangle title = d.RectOf(d.Title);
				title.Inflate(-2, -2);
				d.RenderField += (s, e) => { if (e.Field == d.Title) e.Text = ""; };
				Assert.Equal(0, Designer.Count(d.Shot(), title, Designer.Dark));
				Assert.Equal("Customer list", d.Title.Text);

				d.Ruler.Visible = ShowRulerFlags.None;
				Assert.Equal(Point.Empty, d.ScrollableRectangle.Location);
				Assert.NotEqual(HitCodeEnum.RulerHorz, d.HitTest(100, 5).Code);
			}
		}

		[Fact]
		public void ScrollBarsScrollTheReport()
		{
			using (Designer d = new Designer(400, 300))
			{
				VScrollBar v = null;
				HScrollBar h = null;
				foreach (Control c in d.Controls)
				{
					if (c is VScrollBar) v = (VScrollBar)c;
					if (c is HScrollBar) h = (HScrollBar)c;
				}
				Assert.True(v.Visible && h.Visible);
				int top = d.SectionTop(SectionTypeEnum.Detail);
				v.Value = 50;
				h.Value = 30;
				Assert.Equal(new Point(-30, -50), d.ScrollPosition);
				Assert.Equal(top - 50, d.SectionTop(SectionTypeEnum.Detail));
				Assert.Equal(HitCodeEnum.Field, d.HitTest(d.At(d.Phone, 5, 5).X, d.At(d.Phone, 5, 5).Y).Code);

				d.Click(d.At(d.Name, 40, 5));
				d.Drag(d.At(d.Name, 66, 0), d.At(d.Name, 66, -30));
				Assert.Equal(0, d.Name.Top);
				Assert.Equal(d.ToTwipsY(d.ToPixelsY(200) + d.ToPixelsY(300)), d.Name.Height);
			}
		}
	}
}
