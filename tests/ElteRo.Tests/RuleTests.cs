using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Report;
using C1.Win.ElteRo;
using Xunit;

namespace ElteRo.Tests
{
	/// <summary>The rules the designer's jobs rest on.</summary>
	public class RuleTests
	{
		[Fact]
		public void HitTestFindsRulersHeadersEdgesAndEmptySpace()
		{
			using (Designer d = new Designer())
			{
				int top = d.SectionTop(SectionTypeEnum.Detail), bottom = top + d.ToPixelsY(1440);
				int right = d.ScrollableRectangle.X + d.ToPixelsX(9360);
				Assert.Equal(HitCodeEnum.Nowhere, d.HitTest(5, 5).Code);
				Assert.Equal(HitCodeEnum.RulerHorz, d.HitTest(100, 5).Code);
				Assert.Equal(HitCodeEnum.RulerVert, d.HitTest(5, top + 10).Code);
				Assert.Equal(HitCodeEnum.SectionHdr, d.HitTest(300, top - 8).Code);
				Assert.Equal(HitCodeEnum.Section, d.HitTest(500, top + 50).Code);

				HitTestInfo edge = d.HitTest(300, bottom + 2);
				Assert.Equal(HitCodeEnum.EdgeBottom, edge.Code);
				Assert.Equal(SectionTypeEnum.Detail, edge.Section.Type);
				Assert.Equal(HitCodeEnum.EdgeRight, d.HitTest(right + 2, top + 50).Code);
				HitTestInfo beyond = d.HitTest(right + 20, top + 50);
				Assert.Equal(HitCodeEnum.Empty, beyond.Code);
				Assert.Equal(SectionTypeEnum.Detail, beyond.Section.Type);
				Assert.Equal(HitCodeEnum.SectionHdr, d.HitTest(right + 20, top - 8).Code);
				Assert.Equal(HitCodeEnum.Empty, d.HitTest(300, d.Height - 5).Code);
				Assert.Null(d.HitTest(300, d.Height - 5).Section);
			}
		}

		[Fact]
		public void HitTestPrefersHandlesOfTheLastSelectedFieldThenTheSmallestOrTopField()
		{
			using (Designer d = new Designer())
			{
				d.SelectedFields = new[] { d.Name, d.Phone };
				int w = d.ToPixelsX(2000), h = d.ToPixelsY(300);
				HitTestInfo corner = d.HitTest(d.At(d.Phone, w, h).X, d.At(d.Phone, w, h).Y);
				Assert.Same(d.Phone, corner.Field);
				Assert.Equal(HitHandleFlags.Right | HitHandleFlags.Bottom, corner.HitHandleFlags);
				Assert.Equal(HitHandleFlags.None, d.HitTest(d.At(d.Name, w, h).X, d.At(d.Name, w, h).Y).HitHandleFlags);

				Field big = Designer.Add(d.Report, SectionTypeEnum.Detail, "Big", "", 0, 100, 6000, 1200);
				Point inName = d.At(d.Name, 20, 8);
				Assert.Same(d.Name, d.HitTest(inName.X, inName.Y).Field);
				big.ZOrder = 1;
				Assert.Same(big, d.HitTest(inName.X, inName.Y).Field);

				d.CreateFieldInfo = "Field";
				Assert.Equal(HitCodeEnum.Section, d.HitTest(inName.X, inName.Y).Code);
			}
		}

		[Fact]
		public void SnapAlignsMovesAndSizesToHalfTicks()
		{
			using (Designer d = new Designer())
			{
				d.Grid.Units = GridUnitsEnum.English; // ticks of 12 px, snapped to 6 px
				d.Grid.Snap = true;
				d.Click(d.At(d.Phone, 5, 5));
				d.Drag(d.At(d.Phone, 5, 5), d.At(d.Phone, 22, 13));
				Assert.Equal(new Point(174, 18), new Point(d.ToPixelsX(d.Phone.Left), d.ToPixelsY(d.Phone.Top)));

				int w = d.ToPixelsX(d.Phone.Width);
				d.Drag(d.At(d.Phone, w, 10), d.At(d.Phone, w + 10, 10));
				Assert.Equal(312, d.ToPixelsX(d.Phone.Left) + d.ToPixelsX(d.Phone.Width));
			}
		}

		[Fact]
		public void PastedFieldsGetUniqueNamesAndPositions()
		{
			using (Designer d = new Designer())
			{
				d.Phone.Name = "NAME1";
				d.Click(d.At(d.Name, 5, 5));
				d.ClipboardHandler.Copy();
				d.ClipboardHandler.Paste();
				d.ClipboardHandler.Paste();
				Field second = d.SelectedFields[0];
				Assert.NotNull(d.Find("Name2"));
				Assert.Equal("Name3", second.Name);
				Assert.Equal(new Point(12, d.ToPixelsY(200) + 12), new Point(d.ToPixelsX(second.Left), d.ToPixelsY(second.Top)));

				d.ClipboardHandler.Copy();
				d.ClipboardHandler.Paste();
				Assert.Equal("Name4", d.SelectedFields[0].Name);
			}
		}

		[Fact]
		public void UndoKeepsTheLastTwelveStatesAndANewChangeDropsRedo()
		{
			using (Designer d = new Designer())
			{
				d.Click(d.At(d.Phone, 5, 5));
				for (int i = 0; i < 15; i++)
					d.Key(Keys.Right);
				int undone = 0;
				while (d.UndoStack.Undo())
					undone++;
				Assert.Equal(11, undone);
				Assert.Equal(2400 + 4 * d.ToTwipsX(5), d.Find("Phone").Left);

				d.UndoStack.Redo();
				d.SelectedFields = new[] { d.Find("Phone") };
				d.Key(Keys.Down);
				Assert.False(d.UndoStack.CanRedo);
			}
		}

		[Fact]
		public void AutoAdjustGrowsWhatItIsSetToAndCountsWideSectionsPerColumn()
		{
			using (Designer d = new Designer())
			{
				Section detail = d.Sec(SectionTypeEnum.Detail);
				d.Click(d.At(d.Phone, 5, 5));
				for (int i = 0; i < 20; i++)
					d.Key(Keys.Down);
				Assert.Equal(d.Phone.Top + d.Phone.Height, detail.Height);
				double height = detail.Height;
				int bottom = d.SectionTop(SectionTypeEnum.Detail) + d.ToPixelsY(height);
				d.Drag(new Point(500, bottom), new Point(500, bottom - 60));
				Assert.Equal(height, detail.Height);

				d.AutoAdjustReportDimensions = AutoAdjustEnum.ReportWidth;
				d.Key(Keys.Down);
				Assert.Equal(height, detail.Height);

				d.Report.Layout.Columns = 2;
				d.Refresh();
				d.Title.Left = 8000 - d.ToTwipsX(5);
				d.SelectedFields = new[] { d.Title };
				d.Key(Keys.Right);
				Assert.Equal(9360, d.Report.Layout.Width);
				d.Phone.Left = 10000 - d.ToTwipsX(5);
				d.SelectedFields = new[] { d.Phone };
				d.Key(Keys.Right);
				Assert.Equal(12000, d.Report.Layout.Width);
			}
		}
	}
}
