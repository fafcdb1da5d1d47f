using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class AxisTests
	{
		[Fact]
		public void ValueFormatFormatsAndParsesByItsAxisFormat()
		{
			var format = new ValueFormat();
			format.Culture = CultureInfo.InvariantCulture;
			format.Format = AxisFormat.Number;
			format.Decimals = 2;
			Assert.Equal("1,234.50", format.FormatNumber(1234.5));
			Assert.Equal(1234.5, format.Parse("1,234.50"));
			format.Format = AxisFormat.Percentage;
			format.Decimals = 0;
			Assert.Equal("25%", format.FormatNumber(0.25));
			Assert.Equal(0.25, format.Parse("25 %"));
			format.Format = AxisFormat.Date;
			Assert.True(format.IsDateTime);
			double day = format.Parse("03/15/2020");
			Assert.Equal(new DateTime(2020, 3, 15), DateTime.FromOADate(day));
			Assert.Equal("03/15/2020", format.FormatNumber(day));
		}

		[Fact]
		public void CustomFormatWinsOverTheAxisFormatUntilCleared()
		{
			var format = new ValueFormat();
			format.Culture = CultureInfo.InvariantCulture;
			format.CustomFormat = "0.0 'kg'";
			format.Format = AxisFormat.Currency;
			format.Decimals = 2;
			Assert.Equal("2.5 kg", format.FormatNumber(2.5));
			format.CustomFormat = "MMM yyyy;MMM";
			Assert.Equal("Mar 2020", format.FormatDateTime(new DateTime(2020, 3, 15)));
			format.CustomFormat = "";
			Assert.Equal("¤2.50", format.FormatNumber(2.5));
		}

		[Fact]
		public void LabelScaleRoundsTheRangeOutToTidyValues()
		{
			var axis = new AxisY();
			axis.ForceZero = false;
			var scale = new LabelScale(axis, null, 0);
			double min = 13, max = 97;
			scale.ClearRange(ref min, ref max);
			Assert.Equal(10, min);
			Assert.Equal(100, max);
			axis.ForceZero = true;
			min = 13; max = 97;
			scale.ClearRange(ref min, ref max);
			Assert.Equal(0, min);
			axis.ForceZero = false;
			axis.LogBase = 10;
			min = 3; max = 970;
			scale.ClearRange(ref min, ref max);
			Assert.Equal(1, min, 9);
			Assert.Equal(1000, max, 9);
		}

		[Fact]
		public void DateScaleStepsByCalendarMonths()
		{
			var axis = new AxisX();
			axis.LabelsFormat.Format = AxisFormat.Date;
			var scale = new DateScale(axis, null, 0);
			double step = 40, minor = 0;
			scale.ComputeMajorStep(300, ref step, ref minor);
			Assert.Equal(60, step);
			step = 800;
			scale.ComputeMajorStep(3000, ref step, ref minor);
			Assert.Equal(3 * 365, step);
			bool center = false;
			double jan10 = new DateTime(2021, 1, 10).ToOADate();
			double offset = scale.NextTickPosition(jan10, jan10, 30, ref center);
			Assert.Equal(new DateTime(2021, 1, 31), DateTime.FromOADate(jan10 + offset));
			bool aligned, fixedStep;
			double position = 0;
			double next = scale.ResolveTickOffset(new DateTime(2021, 1, 31).ToOADate(), double.MaxValue, out aligned, out fixedStep, ref position);
			Assert.Equal(28, next);
		}

		[Fact]
		public void SteppedScaleFollowsTheCustomSteps()
		{
			var scale = new SteppedScale(new AxisY(), new double[] { 1, 9, 15 });
			bool center = false;
			Assert.Equal(5, scale.NextTickPosition(5, 0, 1, ref center));
			bool aligned, fixedStep;
			double position = 0;
			Assert.Equal(15, scale.ResolveTickOffset(10, 100, out aligned, out fixedStep, ref position));
			Assert.Equal(1, scale.ResolveTickOffset(25, 100, out aligned, out fixedStep, ref position));
		}

		// Pixels that differ between two pictures of the same size.
		static int Differ(Bitmap a, Bitmap b)
		{
			int count = 0;
			for (int y = 0; y < a.Height; y++)
				for (int x = 0; x < a.Width; x++)
					if (a.GetPixel(x, y) != b.GetPixel(x, y))
						count++;
			return count;
		}

		// the scale set on the Y axis places the bars, the axis converts both ways, and its labels come in its format
		[Fact]
		public void AxisScaleAndLabelFormatShapeThePaintedChart()
		{
			using (var host = new ChartForm())
			{
				Chart chart = AppearanceTests.Bars(host, 25, 50, 75);
				Axis axis = chart.AxisY;
				axis.Min = 0;
				axis.Max = 100;
				axis.Step = 25;
				axis.LabelsFormat.Format = AxisFormat.Currency;
				axis.LabelsFormat.Decimals = 2;
				axis.Notify = true;
				var labels = new List<string>();
				chart.GetAxisLabel += (sender, e) => { if (e.Axis == axis) labels.Add(e.Text); };
				using (Bitmap picture = host.Picture())
				{
					Rectangle plot = PlotPixels.Plot(chart);
					Rectangle bars = PlotPixels.Bounds(picture, Color.Magenta, plot);
					Assert.InRange(bars.Top - axis.ValueToPixel(75), -2, 2);
					Assert.InRange(bars.Bottom - axis.ValueToPixel(0), -2, 2);
				}
				Assert.InRange(axis.ValueToPixel(0) + axis.ValueToPixel(100) - 2 * axis.ValueToPixel(50), -1, 1);
				Assert.Equal(60, axis.PixelToValue(axis.ValueToPixel(60)), 0);
				Assert.Contains(25.0.ToString("C2", chart.Culture), labels);

				axis.LogBase = 10;
				axis.Min = 1;
				axis.Max = 10000;
				host.Picture().Dispose();
				Assert.InRange(axis.ValueToPixel(1) + axis.ValueToPixel(10000) - 2 * axis.ValueToPixel(100), -1, 1);
				Assert.InRange(axis.PixelToValue(axis.ValueToPixel(1000)), 950, 1050);
			}
		}

		// a label angle and staggered labels set on the X axis stay through the layouts and turn the labels
		[Fact]
		public void LabelAngleAndStaggeredStayThroughThePaint()
		{
			using (var host = new ChartForm())
			{
				Chart chart = AppearanceTests.Bars(host, 10, 20, 30, 40, 50, 60);
				string[] months = { "January", "February", "March", "April", "May", "June" };
				for (int i = 0; i < months.Length; i++)
					chart.AxisX.Labels[i] = months[i];
				using (Bitmap flat = host.Picture())
				{
					chart.AxisX.LabelAngle = 45;
					using (Bitmap turned = host.Picture())
						Assert.True(Differ(flat, turned) > 200);
					Assert.Equal(45, chart.AxisX.LabelAngle);
					chart.AxisX.LabelAngle = 0;
					chart.AxisX.Staggered = true;
					using (Bitmap staggered = host.Picture())
						Assert.True(Differ(flat, staggered) > 50);
					Assert.True(chart.AxisX.Staggered);
				}
			}
		}

		[Fact]
		public void ZoomShowsPartOfTheScaleRoundedToMinorStepsUntilZoomOff()
		{
			using (var host = new ChartForm())
			{
				Axis axis = AppearanceTests.Bars(host, 10, 90).AxisY;
				axis.Min = 0;
				axis.Max = 100;
				axis.Step = 10;
				axis.MinorStep = 10;
				host.Picture().Dispose();
				double min, max;
				axis.Zoom(22, 47);
				axis.GetScrollView(out min, out max);
				Assert.Equal(20, min);
				Assert.Equal(50, max);
				axis.Zoom(-50, 30);
				axis.GetScrollView(out min, out max);
				Assert.Equal(0, min);
				Assert.Equal(30, max);
				axis.Zoom(200, 300);
				axis.GetScrollView(out min, out max);
				Assert.Equal(0, min);
				host.Picture().Dispose();
				axis.ZoomOff();
				host.Picture().Dispose();
				axis.GetScrollView(out min, out max);
				Assert.Equal(0, min);
				Assert.Equal(100, max);
			}
		}

		[Fact]
		public void ZoomedXAxisShowsItsPointsOverTheWholePlot()
		{
			using (var host = new ChartForm())
			{
				Chart chart = AppearanceTests.Bars(host, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100);
				chart.AxisY.Min = 0;
				chart.AxisY.Max = 100;
				chart.AxisX.Zoom(3, 6);
				using (Bitmap picture = host.Picture())
				{
					// points 3 to 6 in view: four bars across the plot, the first one the third point (30)
					Rectangle plot = PlotPixels.Plot(chart);
					int row = chart.AxisY.ValueToPixel(5), bars = 0;
					bool inside = false;
					for (int x = plot.Left; x < plot.Right; x++)
					{
						bool magenta = PlotPixels.Count(picture, Color.Magenta, new Rectangle(x, row, 1, 1)) == 1;
						if (magenta && !inside)
							bars++;
						inside = magenta;
					}
					Assert.Equal(4, bars);
					Rectangle first = PlotPixels.Bounds(picture, Color.Magenta, new Rectangle(plot.Left, plot.Top, plot.Width / 4, plot.Height));
					Assert.InRange(first.Top - chart.AxisY.ValueToPixel(30), -2, 2);
				}
			}
		}

		[Fact]
		public void AxisCollectionsKeepTheirMainAxisFirst()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				AxisXCollection axes = chart.AxesX;
				AxisX main = axes[0];
				var second = new AxisX();
				var third = new AxisX();
				axes.Add(second);
				axes.Insert(0, third);
				Assert.Same(main, axes[0]);
				Assert.Same(third, axes[1]);
				Assert.Equal(2, second.Index);
				axes.RemoveAt(0);
				axes.Remove(main);
				Assert.Equal(3, axes.Count);
				axes.Remove(third);
				Assert.Equal(1, second.Index);
				axes.Clear();
				Assert.Single(axes);
				Assert.Same(main, axes[0]);

				var pane = new Pane();
				chart.Panes.Add(pane);
				Assert.Same(pane, pane.AxisY.Pane);
				var extraY = new AxisY();
				pane.Axes.Add(extraY);
				Assert.Same(pane, extraY.Pane);
				Assert.Equal(2, chart.Panes.Count);
			}
		}

		// a second pane takes its share of the plot by proportion, and the series put on it is drawn there by its axis
		[Fact]
		public void SecondPaneTakesItsShareOfThePlotAndShowsItsSeries()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				chart.Data.Series = 2;
				chart.Data.Points = 6;
				for (int p = 0; p < 6; p++)
				{
					chart.Data[0, p] = 10 + p;
					chart.Data[1, p] = 200 + 10 * p;
				}
				chart.Gallery = Gallery.Lines;
				chart.AllSeries.MarkerShape = MarkerShape.None;
				chart.AllSeries.Line.Width = 3;
				chart.Series[0].Color = Color.Red;
				chart.Series[1].Color = Color.Blue;
				var pane = new Pane();
				chart.Panes.Add(pane);
				chart.Series[1].Pane = pane;
				chart.Panes[0].Proportion = 2;
				using (Bitmap picture = host.Picture())
				{
					Rectangle top = chart.Panes[0].BoundingRectangle, bottom = pane.BoundingRectangle;
					Assert.True(top.Bottom <= bottom.Top);
					Assert.InRange((double)top.Height / bottom.Height, 1.6, 2.5);
					top.Inflate(3, 3);
					bottom.Inflate(3, 3);
					Rectangle whole = new Rectangle(Point.Empty, picture.Size);
					Assert.True(top.Contains(PlotPixels.Bounds(picture, Color.Red, whole)));
					Rectangle blue = PlotPixels.Bounds(picture, Color.Blue, whole);
					Assert.True(bottom.Contains(blue));
					Assert.InRange(blue.Top - pane.AxisY.ValueToPixel(250), -3, 3);
				}
			}
		}

		// reading the title of a lone pane leaves it the whole plot area; a title with text takes its room
		[Fact]
		public void LonePaneKeepsThePlotUntilItsTitleHasText()
		{
			using (var host = new ChartForm())
			{
				Chart chart = AppearanceTests.Bars(host, 10, 20, 30);
				host.Picture().Dispose();
				Rectangle whole = chart.Panes[0].BoundingRectangle;
				Title title = chart.Panes[0].Title;
				host.Picture().Dispose();
				Assert.Equal(whole, chart.Panes[0].BoundingRectangle);
				title.Text = "Pane";
				host.Picture().Dispose();
				Assert.True(chart.Panes[0].BoundingRectangle.Top > whole.Top);
			}
		}

		// a section colours the band of its range and a custom grid line is drawn at its value; those with a text
		// join the legend
		[Fact]
		public void SectionsAndCustomGridLinesAreDrawnAtTheirValuesAndListed()
		{
			using (var host = new ChartForm())
			{
				Chart chart = AppearanceTests.Bars(host, 5, 5, 5);
				chart.AxisY.Min = 0;
				chart.AxisY.Max = 50;
				chart.LegendBox.Visible = true;
				chart.LegendBox.Dock = DockArea.Right;
				Color orange = Color.FromArgb(255, 200, 120), violet = Color.FromArgb(200, 160, 255), cyan = Color.FromArgb(0, 170, 200);
				chart.AxisY.Sections.Add(new AxisSection(10, 20, orange) { Text = "Low" });
				chart.AxisY.Sections.Add(new AxisSection(30, 40, violet));
				chart.AxisY.CustomGridLines.Add(new CustomGridLine(25, "Target") { Color = cyan, Width = 3 });
				using (Bitmap picture = host.Picture())
				{
					Rectangle plot = PlotPixels.Plot(chart), legend = PlotPixels.Bar(chart);
					Rectangle band = PlotPixels.Bounds(picture, orange, plot);
					Assert.InRange(band.Top - chart.AxisY.ValueToPixel(20), -3, 3);
					Assert.InRange(band.Bottom - chart.AxisY.ValueToPixel(10), -3, 3);
					int line = chart.AxisY.ValueToPixel(25);
					Assert.True(PlotPixels.Count(picture, cyan, new Rectangle(plot.Left, line - 2, plot.Width, 5)) > plot.Width);
					Assert.True(PlotPixels.Count(picture, violet, plot) > 1000);
					Assert.True(PlotPixels.Count(picture, orange, legend) > 10);
					Assert.True(PlotPixels.Count(picture, cyan, legend) > 5);
					Assert.Equal(0, PlotPixels.Count(picture, violet, legend));
				}
			}
		}
	}
}
