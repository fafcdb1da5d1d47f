using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.WinForms.Tests
{
	// Where things stand in the picture of a chart (ChartForm.Picture): the plot area and the docked bars, and where a
	// colour was painted there. The chart lays itself out for the picture, so right after Picture() the pixels its axes
	// and panes give (Axis.ValueToPixel, Pane.BoundingRectangle) are those of the picture.
	static class PlotPixels
	{
		// The plot area of the chart (its ChartSurface child) in the picture.
		public static Rectangle Plot(Chart chart)
		{
			foreach (Control child in chart.Controls)
				if (child is ChartSurface)
					return child.Bounds;
			throw new InvalidOperationException("the chart has no plot area");
		}

		// The first visible docked bar of the chart (legend, data grid, ...) in the picture.
		public static Rectangle Bar(Chart chart)
		{
			foreach (Control child in chart.Controls)
				if (!(child is ChartSurface) && child.Visible)
					return child.Bounds;
			return Rectangle.Empty;
		}

		// Pixels of the picture within 12 of colour on each channel, inside area.
		public static int Count(Bitmap picture, Color colour, Rectangle area)
		{
			return Find(picture, colour, area, out Rectangle bounds);
		}

		// The smallest rectangle holding the pixels of colour inside area (empty when there are none).
		public static Rectangle Bounds(Bitmap picture, Color colour, Rectangle area)
		{
			Find(picture, colour, area, out Rectangle bounds);
			return bounds;
		}

		static int Find(Bitmap picture, Color colour, Rectangle area, out Rectangle bounds)
		{
			area.Intersect(new Rectangle(Point.Empty, picture.Size));
			int count = 0, left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
			for (int y = area.Top; y < area.Bottom; y++)
				for (int x = area.Left; x < area.Right; x++)
				{
					Color pixel = picture.GetPixel(x, y);
					if (Math.Abs(pixel.R - colour.R) > 12 || Math.Abs(pixel.G - colour.G) > 12 || Math.Abs(pixel.B - colour.B) > 12)
						continue;
					count++;
					left = Math.Min(left, x);
					top = Math.Min(top, y);
					right = Math.Max(right, x);
					bottom = Math.Max(bottom, y);
				}
			bounds = count == 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
			return count;
		}
	}
}
