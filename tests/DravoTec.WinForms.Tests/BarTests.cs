using System.Drawing;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class BarTests
	{
		[Fact]
		public void DockedAreasSurroundTheInnerRectangle()
		{
			var outer = new Rectangle(0, 0, 100, 100);
			var inner = new Rectangle(10, 20, 70, 60);
			Rectangle[] areas = AdornmentPainter.LayoutTitles(ref outer, ref inner, 0);
			Assert.Equal(new Rectangle(0, 0, 100, 20), areas[(int)DockArea.Top]);
			Assert.Equal(new Rectangle(0, 20, 10, 60), areas[(int)DockArea.Left]);
			Assert.Equal(new Rectangle(80, 20, 20, 60), areas[(int)DockArea.Right]);
			Assert.Equal(new Rectangle(0, 80, 100, 20), areas[(int)DockArea.Bottom]);
			areas = AdornmentPainter.LayoutTitles(ref outer, ref inner, 1);
			Assert.Equal(new Rectangle(0, 0, 10, 100), areas[(int)DockArea.Left]);
			Assert.Equal(new Rectangle(10, 0, 70, 20), areas[(int)DockArea.Top]);

			var size = new Size(20, 10);
			Assert.Equal(new Rectangle(40, 0, 20, 10), AdornmentPainter.RectTranslate(ref outer, ref size, StringAlignment.Center, StringAlignment.Near, false, false));
			Assert.Equal(new Rectangle(80, 90, 20, 10), AdornmentPainter.RectTranslate(ref outer, ref size, StringAlignment.Far, StringAlignment.Near, true, false));
		}

		[Fact]
		public void TitlesTakeTheirMarginFromTheSideTheyAreDockedTo()
		{
			var ambient = new AxisTests.TestAmbient(new Rectangle(0, 0, 300, 200));
			var titles = new TitleCollection(ambient);
			titles.Add(new TitleDockable("Sales"));
			var footer = new TitleDockable("Source: ledger");
			footer.Dock = DockArea.Bottom;
			titles.Add(footer);
			var hidden = new TitleDockable("");
			hidden.Dock = DockArea.Left;
			titles.Add(hidden);
			using (var bitmap = new Bitmap(300, 200))
			using (var gx = new GraphicsEx(Graphics.FromImage(bitmap)))
			{
				var bounds = new Rectangle(0, 0, 300, 200);
				titles.MeasureTitles(gx, RepaintFlags.TopMargin | RepaintFlags.BottomMargin | RepaintFlags.LeftMargin, ref bounds);
				Assert.True(bounds.Top > 0);
				Assert.True(bounds.Bottom < 200);
				Assert.Equal(0, bounds.Left);
				Assert.Equal(300, bounds.Width);
				bounds = new Rectangle(0, 0, 300, 200);
				titles.MeasureTitles(gx, RepaintFlags.BottomMargin, ref bounds);
				Assert.Equal(0, bounds.Top);
			}
			Assert.Same(footer, titles.FindTitleByDock(DockArea.Bottom, 0));
		}

		[Fact]
		public void LegendAsksForOneRowPerItemWhenDockedAtTheSide()
		{
			var ambient = new AxisTests.TestAmbient(new Rectangle(0, 0, 400, 300));
			var items = new CustomLegendItemCollection();
			foreach (string text in new[] { "North", "South", "East" })
			{
				var item = new CustomLegendItem();
				item.Text = text;
				items.Add(item);
			}
			ambient.LegendBoxItems = new ILegendItemCollection[] { items };
			var legend = new LegendBox(ambient);
			using (var bitmap = new Bitmap(400, 300))
			using (var gx = new GraphicsEx(Graphics.FromImage(bitmap)))
			{
				var side = new BarBestSize { gx = gx, sizeAvail = new Size(400, 300), nDockPos = DockArea.Right };
				((IDockableBar)legend).BarEvent(BarEvent.BestSize, side);
				var bottom = new BarBestSize { gx = gx, sizeAvail = new Size(400, 300), nDockPos = DockArea.Bottom };
				((IDockableBar)legend).BarEvent(BarEvent.BestSize, bottom);
				Assert.True(side.size.Height > 2 * bottom.size.Height);
				Assert.True(bottom.size.Width > 2 * side.size.Width);
				ambient.LegendBoxItems = new ILegendItemCollection[] { new CustomLegendItemCollection() };
				((IDockableBar)legend).BarEvent(BarEvent.BestSize, side);
				Assert.True(side.size.Height < bottom.size.Height);
			}
		}

		[Fact]
		public void DataGridCellTakesRowThenColumnThenItsOwnAttributes()
		{
			var cells = new CellAttributesCollection();
			cells[1].BackColor = Color.Red;
			cells[1].BorderWidth = 3;
			cells[-1, 2].BackColor = Color.Blue;
			cells[-1, 2].TextColor = Color.White;
			cells[1, 2].BackColor = Color.Green;

			var cell = new CellAttributes();
			Assert.True(cells.MergeInto(cell, 1, 2));
			Assert.Equal(Color.Green, cell.BackColor);
			Assert.Equal(Color.White, cell.TextColor);
			Assert.Equal(3, cell.BorderWidth);
			cell = new CellAttributes();
			Assert.True(cells.MergeInto(cell, 1, 5));
			Assert.Equal(Color.Red, cell.BackColor);
			Assert.False(cells.MergeInto(new CellAttributes(), 0, 0));
			cells[1, 2] = null;
			cell = new CellAttributes();
			cells.MergeInto(cell, 1, 2);
			Assert.Equal(Color.Blue, cell.BackColor);
		}
	}
}
