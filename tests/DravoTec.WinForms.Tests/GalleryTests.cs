using System;
using System.Drawing;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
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

		[Fact]
		public void SurfaceColoursOneBandPerStepOfTheValueRange()
		{
			var ambient = new AxisTests.TestAmbient(new Rectangle(0, 0, 100, 100));
			var axis = ambient.LaidOut<AxisY>(0, 100, 25);
			Color[] bands = { Color.Red, Color.Lime, Color.Blue, Color.Yellow };
			using (var bitmap = new Bitmap(100, 100))
			using (var gx = new GraphicsEx(Graphics.FromImage(bitmap)))
			using (var pen = new Pen(Color.Black))
			{
				gx.Graphics.Clear(Color.White);
				var painter = Painter(gx, pen);
				painter.m_scaleInfo = ambient.ScaleInfo;
				painter.m_scaleInfo.m_seriesCount = 2;
				painter.m_axisY = axis;
				painter.m_maxY = 100;
				painter.m_minYPix = 100;
				painter.m_lastSeries = painter.m_lastPoint = 1;
				painter.m_bPaint = true;
				IGalleryType surface = new Surface { Colors = bands };
				// bands follow the axis step; a 2 x 2 mesh rising from 0 at the back series to 100 at the front one, painted point by point
				int[] pixels = { 100, 0 };
				int stepCount, flags;
				for (int point = 0; point < 2; point++)
					for (int series = 0; series < 2; series++)
					{
						painter.m_bFirst = point == 0 && series == 0;
						painter.m_currentSeries = series;
						painter.m_currentPoint = point;
						painter.m_p3DMarker.x = 20 + 60 * point;
						painter.m_xyValue = pixels[series];
						surface.Paint((int)Gallery.Surface, painter, out stepCount, out flags);
					}
				for (int band = 0; band < 4; band++)
					Assert.Equal(bands[band].ToArgb(), bitmap.GetPixel(50, 88 - 25 * band).ToArgb());
				Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(10, 50).ToArgb());
			}
		}

		// Only the Chart implements IAmbient; the bubble asks it for nothing but the axes of its size series.
		sealed class SizeAxisAmbient : RealProxy
		{
			readonly AxisY axisY;

			public SizeAxisAmbient(AxisY axisY) : base(typeof(IAmbient))
			{
				this.axisY = axisY;
			}

			public override IMessage Invoke(IMessage message)
			{
				var call = (IMethodCallMessage)message;
				Assert.Equal("GetSeriesAxes", call.MethodName);
				Assert.Equal(1, call.Args[0]);
				return new ReturnMessage(null, new object[] { call.Args[0], null, axisY }, 3, call.LogicalCallContext, call);
			}
		}

		static string BubbleRow(int maximumSize, int size)
		{
			var layout = new AxisTests.TestAmbient(new Rectangle(0, 0, 100, 100));
			var axis = layout.LaidOut<AxisY>(0, 100, 25);
			var data = new DataValues(null);
			((IData)data).SuspendUpdate();
			data[0, 0] = 80;
			data[1, 0] = size;
			using (var bitmap = new Bitmap(100, 100))
			using (var gx = new GraphicsEx(Graphics.FromImage(bitmap)))
			using (var pen = new Pen(Color.Red))
			using (var brush = new SolidBrush(Color.Blue))
			{
				gx.Graphics.Clear(Color.White);
				var painter = Painter(gx, pen);
				painter.m_attributesThis.markerShape = MarkerShape.Rect;
				painter.m_brushFill = brush;
				painter.m_penMarker = painter.m_penMarkerLeft = pen;
				painter.m_scaleInfo.m_data = data;
				painter.m_scaleInfo.m_seriesCount = 2;
				painter.m_rcThisPane = new Rectangle(0, 0, 100, 100);
				painter.m_lastSeries = 1;
				painter.m_bPaint = true;
				painter.m_p3DMarker.x = painter.m_p3DMarker.y = 50;
				var bubble = new Bubble { MaximumBubbleSize = maximumSize };
				((IRequiresAmbient)bubble).SetAmbient((IAmbient)new SizeAxisAmbient(axis).GetTransparentProxy());
				int step, code;
				// the chart hands the bubble both series in turn: the first is drawn, the second (its size) is skipped
				for (int series = 0; series < 2; series++)
				{
					painter.m_currentSeries = series;
					((IGalleryType)bubble).Paint((int)Gallery.Bubble, painter, out step, out code);
				}
				var row = new System.Text.StringBuilder();
				for (int x = 30; x < 70; x++)
					row.Append(bitmap.GetPixel(x, 50).ToArgb() == Color.White.ToArgb() ? '.' : '#');
				return row.ToString();
			}
		}

		[Fact]
		public void BubbleSizeIsTheSecondSeriesShareOfItsAxisTimesTheMaximumSize()
		{
			// size = value / axis range * MaximumBubbleSize percent of half the pane's side: 50% of 20% of 50 pixels = 5
			Assert.Equal(new string('.', 14) + new string('#', 12) + new string('.', 14), BubbleRow(20, 50));
			Assert.Equal(new string('.', 9) + new string('#', 22) + new string('.', 9), BubbleRow(40, 50));
			Assert.Equal(BubbleRow(40, 50), BubbleRow(20, 100));
		}
	}
}
