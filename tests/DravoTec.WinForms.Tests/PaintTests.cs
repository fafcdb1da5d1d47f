using System.Drawing;
using DravoTec.WinForms.Galleries;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class PaintTests
	{
		static readonly Color Fill = Color.FromArgb(255, 0, 0, 255), Border = Color.FromArgb(255, 255, 0, 0);

		static Bitmap Blank()
		{
			var bitmap = new Bitmap(100, 100);
			using (Graphics graphics = Graphics.FromImage(bitmap))
				graphics.Clear(Color.White);
			return bitmap;
		}

		static void DrawBar(Bitmap bitmap, bool horizontal, int x, int y, int width, int zero)
		{
			using (var gx = new GraphicsEx(Graphics.FromImage(bitmap)))
			using (var brush = new SolidBrush(Fill))
			using (var pen = new Pen(Border))
			{
				var painter = new SeriesMarkPainter(gx);
				painter.m_attributesThis = new AttributesBase();
				painter.m_scaleInfo = new ScaleInfoBase(null);
				painter.m_scaleInfo.m_bHorizontal = horizontal;
				painter.m_engine3D = Renderer3D.CreateDefault();
				painter.m_brushFill = brush;
				painter.m_penBorder = pen;
				painter.m_bBorders = true;
				Bar.DrawBar(painter, x, y, width, zero, 0, 0, Face.All);
			}
		}

		// One character per pixel: F fill, B border, K black, . background.
		static string Line(Bitmap bitmap, int x0, int y0, int dx, int dy, int count)
		{
			var text = new System.Text.StringBuilder();
			for (int i = 0; i < count; i++)
			{
				int argb = bitmap.GetPixel(x0 + i * dx, y0 + i * dy).ToArgb();
				text.Append(argb == Fill.ToArgb() ? 'F' : argb == Border.ToArgb() ? 'B' : argb == Color.Black.ToArgb() ? 'K' : argb == Color.White.ToArgb() ? '.' : '?');
			}
			return text.ToString();
		}

		[Fact]
		public void BarIsFilledFromItsValueToTheZeroLineAndBordered()
		{
			using (Bitmap bitmap = Blank())
			{
				DrawBar(bitmap, false, 10, 20, 10, 80);
				Assert.Equal("..B" + new string('F', 9) + "B..", Line(bitmap, 8, 50, 1, 0, 15));
				Assert.Equal("..B" + new string('F', 59) + "B..", Line(bitmap, 15, 18, 0, 1, 65));
			}
			using (Bitmap bitmap = Blank())
			{
				// horizontal bars grow along x from the zero line and take their width along y
				DrawBar(bitmap, true, 20, 80, 10, 10);
				Assert.Equal("..B" + new string('F', 69) + "B..", Line(bitmap, 8, 24, 1, 0, 75));
				Assert.Equal("..B" + new string('F', 8) + "B..", Line(bitmap, 50, 17, 0, 1, 14));
			}
		}

		static Bitmap Marker(MarkerShape shape, bool monochrome)
		{
			Bitmap bitmap = Blank();
			using (var gx = new GraphicsEx(Graphics.FromImage(bitmap)))
			using (var brush = new SolidBrush(Fill))
			using (var pen = new Pen(Border))
				SeriesMarkPainter.DrawMarkerShape(gx, 50, 50, 4, shape, brush, pen, pen, monochrome, null, null, Fill);
			return bitmap;
		}

		[Fact]
		public void MarkersAreDrawnInTheirShapeAroundTheirCentre()
		{
			using (Bitmap rect = Marker(MarkerShape.Rect, false))
			using (Bitmap circle = Marker(MarkerShape.Circle, false))
			using (Bitmap diamond = Marker(MarkerShape.Diamond, false))
			using (Bitmap none = Marker(MarkerShape.None, false))
			using (Bitmap picture = Marker(MarkerShape.Picture, false))
			using (Bitmap monochrome = Marker(MarkerShape.Rect, true))
			{
				Assert.Equal(".B" + new string('F', 8) + "B.", Line(rect, 44, 50, 1, 0, 12));
				Assert.Equal(".B" + new string('F', 8) + "B.", Line(rect, 50, 44, 0, 1, 12));
				Assert.Equal('B', Line(rect, 45, 45, 1, 0, 1)[0]);
				Assert.Equal('F', Line(circle, 50, 50, 1, 0, 1)[0]);
				Assert.Equal('.', Line(circle, 45, 45, 1, 0, 1)[0]);
				Assert.Equal('F', Line(diamond, 50, 50, 1, 0, 1)[0]);
				Assert.Equal('.', Line(diamond, 47, 47, 1, 0, 1)[0]);
				Assert.Equal(new string('.', 12), Line(none, 44, 50, 1, 0, 12));
				// a picture marker without an image falls back to a square
				Assert.Equal(Line(rect, 44, 50, 1, 0, 12), Line(picture, 44, 50, 1, 0, 12));
				Assert.Equal('K', Line(monochrome, 50, 50, 1, 0, 1)[0]);
			}
		}

		[Fact]
		public void MarkerShapeIsResolvedPerSeriesAndFill()
		{
			Assert.Equal(MarkerShape.Rect, SeriesMarkPainter.ResolveMarkerShape(0, MarkerShape.Many, FillMode.Solid));
			Assert.Equal(MarkerShape.Diamond, SeriesMarkPainter.ResolveMarkerShape(3, MarkerShape.Many, FillMode.Solid));
			Assert.Equal(MarkerShape.Circle, SeriesMarkPainter.ResolveMarkerShape(12, MarkerShape.Many, FillMode.Solid));
			Assert.Equal(MarkerShape.Marble, SeriesMarkPainter.ResolveMarkerShape(0, MarkerShape.Marble, FillMode.Solid));
			Assert.Equal(MarkerShape.Circle, SeriesMarkPainter.ResolveMarkerShape(0, MarkerShape.Marble, FillMode.Gradient));
			Assert.Equal(MarkerShape.Triangle, SeriesMarkPainter.ResolveMarkerShape(0, MarkerShape.Triangle, FillMode.Gradient));
		}

		[Fact]
		public void PolygonsAreClippedToAHorizontalBand()
		{
			// a triangle with its apex above the band loses the apex to two points on the band's top edge
			var triangle = new[] { new Point3D(0, 0, 0), new Point3D(20, 20, 0), new Point3D(40, 0, 0) };
			var clipped = new Point3D[6];
			int count = Renderer3D.ClipPolygonToBand(triangle, clipped, 0, 10, 3);
			var corners = new System.Collections.Generic.List<string>();
			for (int i = 0; i < count; i++)
				corners.Add(clipped[i].x + "," + clipped[i].y);
			Assert.Equal(new[] { "0,0", "10,10", "30,10", "40,0" }, corners);
			// wholly above or below the band leaves nothing
			Assert.Equal(0, Renderer3D.ClipPolygonToBand(triangle, clipped, 30, 40, 3));
			Assert.Equal(0, Renderer3D.ClipPolygonToBand(triangle, clipped, -20, -10, 3));
		}
	}
}
