using System;
using System.Drawing;
using DravoTec.WinForms.Galleries;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class GalleryTests
	{
		[Fact]
		public void PieIsOneSeriesUnlessStacked()
		{
			var pie = new Pie();
			IGalleryType type = pie;
			GalleryProp common = GalleryProp.NoDetect | GalleryProp.Percentage | GalleryProp.NoCluster | GalleryProp.AcumSeries;
			Assert.Equal(1, type.GetNumSeries((int)Gallery.Pie));
			Assert.Equal(common | GalleryProp.OneSeries, type.GetProperties((int)Gallery.Pie));
			pie.Stacked = true;
			Assert.Equal(common | GalleryProp.Stacked, type.GetProperties((int)Gallery.Pie));
		}

		[Fact]
		public void BarLayoutDependsOnTheGalleryAndOverlap()
		{
			var bar = new Bar();
			IGalleryType type = bar;
			GalleryProp vertical = GalleryProp.Horz | GalleryProp.Cylinder | GalleryProp.Axis;
			Assert.Equal(vertical | GalleryProp.Stacked | GalleryProp.UseIniValues | GalleryProp.SideBySide, type.GetProperties((int)Gallery.Bar));
			Assert.Equal(vertical | GalleryProp.SideBySide, type.GetProperties((int)Gallery.Cube));
			Assert.Equal(GalleryProp.AlwaysHorz, type.GetProperties((int)Gallery.Gantt) & GalleryProp.AlwaysHorz);
			bar.Overlap = true;
			Assert.Equal(vertical | GalleryProp.Stacked | GalleryProp.UseIniValues, type.GetProperties((int)Gallery.Bar));
		}

		[Fact]
		public void FinancialGalleriesTakeThreeOrFourSeriesAndBubblesTwo()
		{
			var highLow = new HighLow();
			IGalleryType type = highLow;
			Assert.Equal(3, type.GetNumSeries((int)Gallery.HighLowClose));
			Assert.Equal(4, type.GetNumSeries((int)Gallery.OpenHighLowClose));
			Assert.Equal(4, type.GetNumSeries((int)Gallery.Candlestick));
			highLow.HighLowClose4Series = true;
			Assert.Equal(4, type.GetNumSeries((int)Gallery.HighLowClose));

			IGalleryType bubble = new Bubble();
			Assert.Equal(2, bubble.GetNumSeries((int)Gallery.Bubble));
			Assert.Equal(GalleryProp.XY, bubble.GetProperties((int)Gallery.Bubble) & GalleryProp.XY);
		}

		[Fact]
		public void FinancialSampleDataKeepsOpenAndCloseBetweenLowAndHigh()
		{
			var random = new Random(7);
			IGalleryType type = new HighLow();
			var candles = (IGalleryDesign)type.GetAttr((int)Gallery.Candlestick, GalleryAttribute.DesignObject, 0, null);
			var threeSeries = (IGalleryDesign)type.GetAttr((int)Gallery.HighLowClose, GalleryAttribute.DesignObject, 0, null);
			candles.SetRange(0, 100);
			threeSeries.SetRange(0, 100);
			for (int point = 0; point < 20; point++)
			{
				// low, open, close, high
				var values = new double[4];
				candles.GetRandomData(values, random, 0, 4, point, 20);
				Assert.True(0 <= values[0] && values[0] <= Math.Min(values[1], values[2]), string.Join(",", values));
				Assert.True(Math.Max(values[1], values[2]) <= values[3] && values[3] <= 100, string.Join(",", values));

				// low, close, high
				values = new double[] { -1, -1, -1, -1 };
				threeSeries.GetRandomData(values, random, 0, 3, point, 20);
				Assert.True(values[0] <= values[1] && values[1] <= values[2], string.Join(",", values));
				Assert.Equal(-1, values[3]);
			}
		}

		static SeriesMarkPainter Painter(GraphicsEx gx, Pen pen)
		{
			var painter = new SeriesMarkPainter(gx);
			painter.m_attributesThis = new AttributesBase();
			painter.m_scaleInfo = new ScaleInfoBase(null);
			painter.m_engine3D = Renderer3D.CreateDefault();
			painter.m_penBorder = pen;
			return painter;
		}

		[Fact]
		public void CurvePassesThroughItsPointsAndBendsSmoothlyBetweenThem()
		{
			int[] xs = { 10, 50, 90 }, ys = { 70, 30, 70 };
			using (var bitmap = new Bitmap(100, 100))
			using (var gx = new GraphicsEx(Graphics.FromImage(bitmap)))
			using (var pen = new Pen(Color.Red))
			{
				gx.Graphics.Clear(Color.White);
				var painter = Painter(gx, pen);
				painter.m_attributesThis.gallery = Gallery.Curve;
				painter.m_scaleInfo.m_nNumMark = painter.m_scaleInfo.m_pointCount = 3;
				painter.m_lastPoint = 2;
				painter.m_pointSign = 1;
				painter.m_maxXPix = painter.m_minYPix = 99;
				IGalleryType curve = new Curve { Native = false };
				int minSeries, maxSeries;
				// the chart calls Paint once per point to collect the control points, then again to draw the segments
				for (int pass = 0; pass < 2; pass++)
					for (int point = 0; point < (pass == 0 ? 3 : 2); point++)
					{
						painter.m_bFirst = pass == 0 && point == 0;
						painter.m_currentPoint = point;
						painter.m_p3DMarker.x = xs[point];
						painter.m_xyValue = ys[point];
						curve.Paint((int)Gallery.Curve, painter, out minSeries, out maxSeries);
					}
				Func<int, int, bool> drawn = (x, y) => bitmap.GetPixel(x, y).ToArgb() == Color.Red.ToArgb();
				for (int point = 0; point < 3; point++)
					Assert.True(drawn(xs[point], ys[point]), "point " + point);
				// a natural spline, not the chord: halfway between (10,70) and (50,30) it bows up to y 42
				Assert.True(drawn(30, 42) && drawn(70, 42));
				Assert.False(drawn(30, 50) || drawn(70, 50));
				// and it turns flat over the middle point instead of making a corner
				Assert.True(drawn(46, 30) && drawn(54, 30));
			}
		}

		static int Pixels(ChartForm host, Color colour)
		{
			using (Bitmap picture = host.Picture())
				return ChartForm.Count(picture, colour);
		}

		// the gallery of the whole chart, then of one series: the second series turns from bars into a line
		[Fact]
		public void GalleryOfTheChartAndOfOneSeriesChangeThePicture()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				ChartForm.Fill(chart, 2, 4, (s, p) => 20 + 10 * s + p);
				chart.Series[0].Color = Color.Magenta;
				chart.Series[1].Color = Color.Lime;
				chart.Gallery = Gallery.Bar;
				int bars = Pixels(host, Color.Lime);
				chart.Series[1].Gallery = Gallery.Lines;
				Assert.Equal(Gallery.Bar, chart.Gallery);
				int line = Pixels(host, Color.Lime);
				Assert.True(line > 0 && line < bars / 5, bars + " -> " + line);
				Assert.True(Pixels(host, Color.Magenta) > 2000);
				// an area chart: the second series (the taller) fills its area in front of the first
				chart.Gallery = Gallery.Area;
				Assert.True(Pixels(host, Color.Lime) > 3 * bars / 2);
			}
		}

		// A gallery object tunes its gallery: a Pie object is the Pie gallery (no extension), a doughnut of thickness
		// 100 paints as a pie, and with Bar.Overlap the second series covers the first instead of standing beside it
		[Fact]
		public void GalleryObjectsTuneTheirBuiltInGallery()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				ChartForm.Fill(chart, 2, 4, (s, p) => 10 + 10 * s);
				chart.Series[0].Color = Color.Magenta;
				chart.Gallery = Gallery.Bar;
				Assert.True(Pixels(host, Color.Magenta) > 1000);
				((Bar)chart.GalleryAttributes).Overlap = true;
				Assert.Equal(0, Pixels(host, Color.Magenta));

				var pie = new Pie();
				chart.GalleryAttributes = pie;
				Assert.Equal(Gallery.Pie, chart.Gallery);
				Assert.Same(pie, chart.GalleryAttributes);
				Assert.Empty(chart.Extensions);
				chart.Gallery = Gallery.Doughnut;
				((Pie)chart.GalleryAttributes).DoughnutThickness = 250;
				Assert.Equal(100, ((Pie)chart.GalleryAttributes).DoughnutThickness);
				Assert.True(Pixels(host, chart.Points[0].Color) > 1000);
			}
		}

		// Surface and its top view, Contour, colour one band per step of the Y axis
		[Fact]
		public void SurfaceAndContourColourOneBandPerStepOfTheValueRange()
		{
			Color[] bands = { Color.Red, Color.Lime, Color.Blue, Color.Yellow };
			foreach (Gallery gallery in new[] { Gallery.Surface, Gallery.Contour })
				using (var host = new ChartForm())
				{
					Chart chart = host.Chart;
					ChartForm.Fill(chart, 6, 8, (s, p) => 100.0 * (s + p) / 12);
					chart.Gallery = gallery;
					((Surface)chart.GalleryAttributes).Colors = bands;
					chart.AxisY.Min = 0;
					chart.AxisY.Max = 100;
					chart.AxisY.Step = 25;
					foreach (Color band in bands)
						Assert.True(Pixels(host, band) > 2000, gallery + " " + band);
				}
		}

		// A bubble's size is the second series' share of its axis times MaximumBubbleSize: twice the size, four times the area
		[Fact]
		public void BubbleSizeFollowsTheSecondSeriesAndTheMaximumSize()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				ChartForm.Fill(chart, 2, 3, (s, p) => s == 0 ? 30 + 20 * p : 50);
				chart.Gallery = Gallery.Bubble;
				chart.Series[0].Color = Color.Magenta;
				chart.AllSeries.MarkerShape = MarkerShape.Circle;
				var bubble = (Bubble)chart.GalleryAttributes;
				bubble.MaximumBubbleSize = 10;
				int small = Pixels(host, Color.Magenta);
				bubble.MaximumBubbleSize = 20;
				int large = Pixels(host, Color.Magenta);
				Assert.True(small > 100 && large > 3 * small && large < 5 * small, small + " -> " + large);
			}
		}
	}
}
