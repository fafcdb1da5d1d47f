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

		// A chart of two series of bars, red and blue, with the legend and the data grid hidden.
		internal static Chart Bars(ChartForm host)
		{
			Chart chart = host.Chart;
			ChartForm.Fill(chart, 2, 5, (s, p) => s == 0 ? 10 + 3 * p : 20 + 2 * p);
			chart.Gallery = Gallery.Bar;
			chart.Series[0].Color = Color.Red;
			chart.Series[1].Color = Color.Blue;
			return chart;
		}

		// titles are drawn on the side they are docked to and take their room from the plot; an empty one takes none
		[Fact]
		public void TitlesAreDrawnWhereDockedAndTakeTheirRoom()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host);
				host.Picture().Dispose();
				Rectangle plain = chart.Panes[0].BoundingRectangle;
				chart.Titles.Add(new TitleDockable("") { Dock = DockArea.Top });
				host.Picture().Dispose();
				Assert.Equal(plain, chart.Panes[0].BoundingRectangle);
				chart.Titles.Add(new TitleDockable("Sales by month") { TextColor = Color.Green, Font = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold) });
				chart.Titles.Add(new TitleDockable("source: ledger") { TextColor = Color.Magenta, Dock = DockArea.Bottom, Alignment = StringAlignment.Far });
				using (Bitmap picture = host.Picture())
				{
					Rectangle pane = chart.Panes[0].BoundingRectangle, whole = new Rectangle(Point.Empty, picture.Size);
					Assert.True(pane.Top > plain.Top && pane.Bottom < plain.Bottom);
					Rectangle top = PlotPixels.Bounds(picture, Color.Green, whole), bottom = PlotPixels.Bounds(picture, Color.Magenta, whole);
					Assert.True(top.Height > 10 && top.Bottom <= pane.Top);
					Assert.True(bottom.Top >= pane.Bottom && bottom.Left > picture.Width / 2);
				}
			}
		}

		// the legend docks beside the plot with a swatch per series and its custom items, lies across it at the
		// bottom, keeps a width given by hand and fits its items again on SizeToFit; attributes set on an item copy out
		[Fact]
		public void LegendListsTheSeriesBesideThePlotAndFitsItsItems()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host);
				host.Picture().Dispose();
				Rectangle whole = PlotPixels.Plot(chart);
				chart.LegendBox.Visible = true;
				chart.LegendBox.Dock = DockArea.Right;
				chart.LegendBox.CustomItems.Add(new CustomLegendItem { Text = "Forecast", Color = Color.Magenta, MarkerShape = MarkerShape.Rect });
				using (Bitmap picture = host.Picture())
				{
					Rectangle legend = PlotPixels.Bar(chart);
					Assert.True(legend.Height > legend.Width && legend.Left >= PlotPixels.Plot(chart).Right);
					Assert.True(PlotPixels.Plot(chart).Width < whole.Width);
					Assert.True(PlotPixels.Count(picture, Color.Red, legend) > 10);
					Assert.True(PlotPixels.Count(picture, Color.Blue, legend) > 10);
					Assert.True(PlotPixels.Count(picture, Color.Magenta, legend) > 10);
				}
				int fitted = PlotPixels.Bar(chart).Width;
				chart.LegendBox.Width = 250;
				host.Picture().Dispose();
				Assert.InRange(PlotPixels.Bar(chart).Width, 244, 256);
				chart.LegendBox.SizeToFit();
				host.Picture().Dispose();
				Assert.Equal(fitted, PlotPixels.Bar(chart).Width);
				chart.LegendBox.Dock = DockArea.Bottom;
				host.Picture().Dispose();
				Rectangle across = PlotPixels.Bar(chart);
				Assert.True(across.Width > across.Height && across.Top >= PlotPixels.Plot(chart).Bottom);
				var hidden = new LegendItemAttributes { Visible = false };
				chart.LegendBox.ItemAttributes[chart.Series, 1] = hidden;
				var copied = new LegendItemAttributes[1];
				chart.LegendBox.ItemAttributes.CopyTo(copied, 0);
				Assert.Same(hidden, copied[0]);
			}
		}

		// the data grid shows under the plot in its colours, and a cell takes the colour set on it
		[Fact]
		public void DataGridShowsTheValuesInItsColours()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host);
				Color cream = Color.FromArgb(255, 250, 200), orange = Color.FromArgb(255, 150, 0);
				chart.DataGrid.Visible = true;
				chart.DataGrid.BackColorData = cream;
				chart.DataGrid.TextColorData = Color.Green;
				chart.DataGrid.Cells[1, 3].BackColor = orange;
				using (Bitmap picture = host.Picture())
				{
					Rectangle grid = PlotPixels.Bar(chart);
					Assert.True(grid.Width > grid.Height && grid.Top >= PlotPixels.Plot(chart).Bottom);
					Assert.True(PlotPixels.Count(picture, cream, grid) > 500);
					Assert.True(PlotPixels.Count(picture, Color.Green, grid) > 20);
					Rectangle cell = PlotPixels.Bounds(picture, orange, grid);
					Assert.True(cell.Width > 10 && cell.Width < grid.Width / 3 && cell.Height < grid.Height / 2);
				}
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
