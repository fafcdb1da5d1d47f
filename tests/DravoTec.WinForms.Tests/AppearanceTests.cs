using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Galleries;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class AppearanceTests
	{
		[Fact]
		public void GraphicsExFillsTheAskedPixelsAndGivesBackABorrowedSurface()
		{
			using (var bitmap = new Bitmap(12, 12))
			using (var graphics = Graphics.FromImage(bitmap))
			{
				graphics.Clear(Color.White);
				using (var gx = new GraphicsEx(graphics, false))
				{
					gx.FillRectangle(Brushes.Red, 2, 2, 5, 5);
					gx.Transform = new Matrix(1, 0, 0, 1, 4, 4);
				}
				Assert.True(graphics.Transform.IsIdentity);
				graphics.FillRectangle(Brushes.Lime, 10, 10, 1, 1);
				Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(3, 3).ToArgb());
				Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(8, 8).ToArgb());
				Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(10, 10).ToArgb());
			}
		}

		[Fact]
		public void BorderEffectsShadeTheColourTheWayTheirNameSays()
		{
			Color navy = Color.FromArgb(0, 0, 128);
			Assert.Equal(navy, AdornmentPainter.ModifyColor(BorderEffect.None, navy));
			Assert.Equal(Color.FromArgb(179, 179, 179), AdornmentPainter.ModifyColor(BorderEffect.Dark, Color.White));
			Assert.Equal(Color.FromArgb(102, 102, 102), AdornmentPainter.ModifyColor(BorderEffect.Light, Color.Black));
			// the alternate colour of a series (Opposite) lightens a dark colour and darkens a light one
			Assert.Equal(Color.FromArgb(102, 102, 178), AdornmentPainter.ModifyColor(BorderEffect.Opposite, navy));
			Assert.Equal(Color.FromArgb(179, 179, 179), AdornmentPainter.ModifyColor(BorderEffect.Opposite, Color.White));
			Assert.True(AdornmentPainter.ModifyColor(BorderEffect.Shadow, Color.White).R < 179);
			Assert.Equal(AdornmentPainter.ModifyColor(BorderEffect.Dark, navy), AdornmentPainter.GetOpposite(BorderEffect.Light, navy));
		}

		[Fact]
		public void NamedPaletteLoadsItsSchemeFromTheEmbeddedFile()
		{
			var basic = new Palette("Schemes.Basic");
			var earth = new Palette("Schemes.Earth");
			var standard = new Palette(null);
			Assert.Equal("Schemes.Earth", earth.Name);
			Assert.Equal(Palette.DefaultPaletteName, standard.Name);
			// the sub palettes of a file share its colours, each one mapping the series to them its own way
			Assert.Equal(basic.GetSeriesColor(10), earth.GetSeriesColor(0));
			Assert.NotEqual(basic.GetSeriesColor(0), earth.GetSeriesColor(0));
			Assert.NotEqual(standard.GetSeriesColor(0), basic.GetSeriesColor(0));
			Assert.Equal(earth.GetSeriesColor(1), earth.GetSeriesColor(17));
			Assert.Equal(Color.Empty, earth.GetSeriesColor(-1));

			var names = new string[9];
			earth.GetSubPalettes("Schemes", names, new[] { -1, 1, 6, 8 });
			Assert.Equal(new[] { null, "Schemes.Bright", null, null, null, null, "Schemes.Earth", null, "Schemes.Ocean" }, names);

			// an unknown file or scheme falls back to the default palette
			foreach (string name in new[] { "NoSuchFile", "Schemes.NoSuchScheme" })
			{
				var palette = new Palette(name);
				Assert.Equal(Palette.DefaultPaletteName, palette.Name);
				Assert.Equal(standard.Colors, palette.Colors);
			}
		}

		[Fact]
		public void BorderAndBackgroundAdornmentsPaintTheirArea()
		{
			using (var bitmap = new Bitmap(40, 20))
			using (var gx = new GraphicsEx(Graphics.FromImage(bitmap)))
			{
				gx.Graphics.Clear(Color.White);
				var background = new GradientBackground(GradientType.LeftRight) { ColorFrom = Color.Red, ColorTo = Color.Blue };
				Rectangle area = new Rectangle(0, 0, 40, 20);
				AdornmentPainter.PaintBackground(gx, ref area, background, Color.Green);
				Color left = bitmap.GetPixel(1, 10), right = bitmap.GetPixel(38, 10);
				Assert.True(left.R > 200 && left.B < 60, left.ToString());
				Assert.True(right.B > 200 && right.R < 60, right.ToString());

				// a border paints its line on the edge and the back colour inside it
				var border = new SimpleBorder { Color = Color.Black };
				var info = new AdornmentInfo { clrBack = Color.Yellow };
				var paintInfo = new PaintInfo { gx = gx };
				Rectangle bounds = new Rectangle(5, 5, 20, 10);
				((IAdornment)border).Draw(AdornmentItem.Border, gx, ref bounds, ref info, ref paintInfo);
				Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(5, 5).ToArgb());
				Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(24, 14).ToArgb());
				Assert.Equal(Color.Yellow.ToArgb(), bitmap.GetPixel(15, 10).ToArgb());
				Assert.Equal(left.ToArgb(), bitmap.GetPixel(1, 10).ToArgb());

				// the thick image border keeps its 6 pixel frame inside the area
				var frame = new ImageBorder(ImageBorderType.DravoTec6) { Color = Color.Gray };
				bounds = new Rectangle(0, 0, 40, 20);
				info = new AdornmentInfo { clrBack = Color.Yellow };
				((IAdornment)frame).Draw(AdornmentItem.Border, gx, ref bounds, ref info, ref paintInfo);
				Assert.NotEqual(Color.Yellow.ToArgb(), bitmap.GetPixel(3, 10).ToArgb());
				Assert.Equal(Color.Yellow.ToArgb(), bitmap.GetPixel(7, 10).ToArgb());
			}
		}

		// Paints two half transparent labels whose boxes overlap; returns how many pixels got both of them
		static int PaintOverlappingLabels(PointLabelOrganizer organizer)
		{
			using (var bitmap = new Bitmap(80, 60))
			using (var gx = new GraphicsEx(Graphics.FromImage(bitmap)))
			using (var font = new Font(FontFamily.GenericSansSerif, 10f))
			using (var text = new DrawText(Color.Transparent, StringAlignment.Center, StringAlignment.Far))
			{
				gx.Graphics.Clear(Color.White);
				organizer.Initialize();
				organizer.AddLabel(text, "Label", new Point(36, 30), 2, font, new SolidBrush(Color.FromArgb(128, Color.Black)), null);
				organizer.AddLabel(text, "Label", new Point(44, 30), 2, font, new SolidBrush(Color.FromArgb(128, Color.Black)), null);
				organizer.DrawLabels(gx, false);
				organizer.Clear();
				int twice = 0, once = 0;
				for (int x = 0; x < bitmap.Width; x++)
					for (int y = 0; y < bitmap.Height; y++)
					{
						int shade = bitmap.GetPixel(x, y).R;
						if (shade < 100) twice++;
						else if (shade < 200) once++;
					}
				Assert.True(once > 0);
				return twice;
			}
		}

		[Fact]
		public void PointLabelOrganizerKeepsLabelsFromCoveringEachOther()
		{
			var organizer = new PointLabelOrganizer { Enabled = true };
			Assert.True(PaintOverlappingLabels(organizer) > 0);
			organizer.AutoArrange = true;
			Assert.Equal(0, PaintOverlappingLabels(organizer));
		}

		// A user extension as a plug-in would be written
		sealed class Plugin : IMouseX, IPaintX
		{
			public bool Handles;
			public int Calls;
			public bool MouseDown(MouseEventArgs e) { Calls++; return Handles; }
			public bool MouseUp(MouseEventArgs e) { Calls++; return Handles; }
			public bool MouseMove(MouseEventArgs e) { Calls++; return Handles; }
			public bool PaintBackground(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY) { return false; }
			public bool PaintBefore(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY) { return false; }
			public bool PaintAfter(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY)
			{
				gx.FillRectangle(Brushes.Red, r);
				return true;
			}
			public bool PaintRecalc(IGraphicsEx gx, Rectangle r, bool printing) { return false; }
		}

		// extensions added to the chart get the mouse on the plot in turn until one handles it, and paint over the chart
		[Fact]
		public void ExtensionsGetTheMouseInTurnAndPaintOverTheChart()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host, 1, 10, 20, 30);
				var first = new Plugin();
				var handler = new Plugin { Handles = true };
				var last = new Plugin { Handles = true };
				chart.Extensions.Add(first);
				chart.Extensions.Add(handler);
				chart.Extensions.Add(last);
				int downs = 0;
				chart.MouseDown += (sender, e) => downs++;
				Control plot = null;
				foreach (Control child in chart.Controls)
					if (child is ChartSurface)
						plot = child;
				MethodInfo onMouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
				var click = new MouseEventArgs(MouseButtons.Left, 1, plot.Width / 2, plot.Height / 2, 0);
				onMouseDown.Invoke(plot, new object[] { click });
				Assert.Equal(new[] { 1, 1, 0 }, new[] { first.Calls, handler.Calls, last.Calls });
				Assert.Equal(0, downs);
				chart.Extensions.Remove(handler);
				chart.Extensions.Remove(last);
				onMouseDown.Invoke(plot, new object[] { click });
				Assert.Equal(1, downs);
				using (Bitmap picture = host.Picture())
				{
					Rectangle area = PlotPixels.Plot(chart);
					Assert.True(PlotPixels.Count(picture, Color.Red, area) > area.Width * area.Height * 9 / 10);
				}
			}
		}

		[Fact]
		public void GalleryExtensionIsSelectedByItsCommandUntilRemoved()
		{
			var extensions = new ExtensionCollection();
			var gallery = new Galleries.Bubble();
			extensions.Add(gallery);
			extensions.RegisterGalleryCommand(29952, gallery, 1);
			int subType;
			Assert.Same(gallery, extensions.FindGalleryCommand(29952, out subType));
			Assert.Equal(1, subType);
			extensions.Remove(gallery);
			Assert.Null(extensions.FindGalleryCommand(29952, out subType));
		}

		// each point takes the attributes of the condition its value (or its position) meets, unless the callback
		// takes them away; the conditions with a text join the legend
		[Fact]
		public void ConditionalAttributesColourThePointsTheyMatch()
		{
			using (var host = new ChartForm())
			{
				double[] values = { 5, 15, 25, 35, 45, 12, 8 };
				Chart chart = Bars(host, values);
				Color grey = Color.FromArgb(128, 128, 128), green = Color.FromArgb(0, 180, 0), red = Color.FromArgb(230, 0, 0), orange = Color.FromArgb(255, 140, 0);
				chart.Series[0].Color = grey;
				chart.AxisY.Min = 0;
				chart.AxisY.Max = 50;
				chart.LegendBox.Visible = true;
				chart.ConditionalAttributesCallback += (sender, e) => { if (e.Point == 6) e.Attributes = -1; };
				chart.ConditionalAttributes.Add(new ConditionalAttributes(0, 20, green) { Text = "Low", MarkerShape = MarkerShape.Rect });
				chart.ConditionalAttributes.Add(new ConditionalAttributes(30, 100, red) { MarkerShape = MarkerShape.Rect });
				var third = new ConditionalAttributes(3, 3, orange);
				third.Condition.DataElement = DataElement.XValue;
				chart.ConditionalAttributes.Add(third);
				using (Bitmap picture = host.Picture())
				{
					string colours = "";
					for (int p = 0; p < values.Length; p++)
					{
						Color pixel = picture.GetPixel(chart.AxisX.ValueToPixel(p + 1), chart.AxisY.ValueToPixel(values[p] / 2));
						colours += Near(pixel, green) ? "G" : Near(pixel, red) ? "R" : Near(pixel, orange) ? "O" : Near(pixel, grey) ? "-" : "?";
					}
					Assert.Equal("GGORRG-", colours);
					Rectangle legend = PlotPixels.Bar(chart);
					Assert.True(PlotPixels.Count(picture, green, legend) > 10);
					Assert.Equal(0, PlotPixels.Count(picture, red, legend));
				}
			}
		}

		[Fact]
		public void ConditionMatchesItsRangeWithOpenClosedAndInvertedBounds()
		{
			var condition = new Condition { From = 10, To = 20 };
			Assert.True(condition.Evaluate(10));
			Assert.True(condition.Evaluate(20));
			Assert.False(condition.Evaluate(9.99));
			condition.FromOpen = true;
			condition.ToOpen = true;
			Assert.False(condition.Evaluate(10));
			Assert.False(condition.Evaluate(20));
			Assert.True(condition.Evaluate(15));
			condition.Inverse = true;
			Assert.True(condition.Evaluate(10));
			Assert.True(condition.Evaluate(25));
			Assert.False(condition.Evaluate(15));
			Assert.True(new Condition().Evaluate(double.MaxValue));
		}

		// PrePaint paints under the chart and PostPaint over it; with ChartStyles.PaintMarker a PrePaintMarker handler
		// that sets Handled leaves the point out, and PaintMarker gets the others
		[Fact]
		public void PaintHooksDrawUnderAndOverTheChartAndCanLeaveAPointOut()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				chart.Data.Series = 2;
				chart.Data.Points = 5;
				for (int p = 0; p < 5; p++)
				{
					chart.Data[0, p] = 10 + 3 * p;
					chart.Data[1, p] = 30 - 2 * p;
				}
				chart.Gallery = Gallery.Lines;
				chart.AllSeries.Line.Width = 3;
				chart.Series[0].Color = Color.Red;
				chart.Series[1].Color = Color.Blue;
				chart.PrePaint += (sender, e) => e.Graphics.FillRectangle(Brushes.Yellow, 0, 0, e.Width, e.Height);
				chart.PostPaint += (sender, e) => { using (var pen = new Pen(Color.Magenta, 5)) e.Graphics.DrawLine(pen, 0, 0, e.Width, e.Height); };
				chart.ExtraStyle |= ChartStyles.PaintMarker;
				var painted = new List<string>();
				chart.PrePaintMarker += (sender, e) => e.Handled = e.Series == 1;
				chart.PaintMarker += (sender, e) => painted.Add(e.Series + "/" + e.Point);
				using (Bitmap picture = host.Picture())
				{
					Rectangle plot = PlotPixels.Plot(chart);
					Assert.True(PlotPixels.Count(picture, Color.Yellow, plot) > 10000);
					Assert.True(PlotPixels.Count(picture, Color.Magenta, plot) > 1000);
					Assert.True(PlotPixels.Count(picture, Color.Red, plot) > 300);
					Assert.Equal(0, PlotPixels.Count(picture, Color.Blue, plot));
				}
				Assert.Contains("0/4", painted);
			}
		}

		// each series and a single point paint in their own colour, and the 3D view turns the picture
		[Fact]
		public void SeriesAndPointColoursAndThe3DViewShowInThePicture()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host, 10, 20, 30, 40);
				chart.Data.Series = 2;
				for (int p = 0; p < 4; p++)
					chart.Data[1, p] = 25;
				chart.Series[1].Color = Color.Blue;
				Color orange = Color.FromArgb(255, 140, 0);
				chart.Points[0, 2].Color = orange;
				using (Bitmap flat = host.Picture())
				{
					Rectangle plot = PlotPixels.Plot(chart);
					Assert.True(PlotPixels.Count(flat, Color.Magenta, plot) > 1000);
					Assert.True(PlotPixels.Count(flat, Color.Blue, plot) > 1000);
					Rectangle point = PlotPixels.Bounds(flat, orange, plot);
					Assert.InRange(point.Top - chart.AxisY.ValueToPixel(30), -2, 2);
					Assert.True(point.Left < chart.AxisX.ValueToPixel(3) && point.Right <= chart.AxisX.ValueToPixel(3) + 2);
					chart.View3D.Enabled = true;
					using (Bitmap deep = host.Picture())
					{
						int changed = 0;
						for (int y = plot.Top; y < plot.Bottom; y++)
							for (int x = plot.Left; x < plot.Right; x++)
								if (flat.GetPixel(x, y) != deep.GetPixel(x, y))
									changed++;
						Assert.True(changed > 5000);
					}
				}
				// a hatch pattern given back as the chart holds it is kept
				chart.Series[1].Pattern = HatchStyle.Cross;
				chart.Series[1].Pattern = chart.Series[1].Pattern;
				using (Bitmap hatched = host.Picture())
				{
					Assert.Equal(HatchStyle.Cross, chart.Series[1].Pattern);
					Assert.True(PlotPixels.Count(hatched, Color.Blue, PlotPixels.Plot(chart)) > 1000);
				}
			}
		}

		// a border colour set on all series, or on one, is drawn instead of the border effect they inherit
		[Fact]
		public void BorderColourIsDrawnInsteadOfTheInheritedEffect()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host, 10, 20, 30);
				chart.Data.Series = 2;
				for (int p = 0; p < 3; p++)
					chart.Data[1, p] = 25;
				chart.Series[1].Color = Color.Blue;
				Color cyan = Color.FromArgb(0, 200, 200);
				chart.AllSeries.Border.Visible = true;
				chart.AllSeries.Border.Width = 3;
				chart.AllSeries.Border.Color = Color.Lime;
				chart.Series[1].Border.Color = cyan;
				using (Bitmap picture = host.Picture())
				{
					Rectangle plot = PlotPixels.Plot(chart);
					Assert.True(PlotPixels.Count(picture, Color.Lime, plot) > 300);
					Assert.True(PlotPixels.Count(picture, cyan, plot) > 300);
				}
			}
		}

		// horizontal bars lie across the plot, a row a point from the bottom up, as long as the Y axis maps their value
		[Fact]
		public void HorizontalBarsLieAcrossThePlotOneRowAPoint()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host, 10, 20, 30, 40, 50);
				chart.AllSeries.Horizontal = true;
				using (Bitmap picture = host.Picture())
				{
					Assert.True(chart.AxisY.ValueToPixel(50) > chart.AxisY.ValueToPixel(0));
					Assert.True(chart.AxisX.ValueToPixel(1) > chart.AxisX.ValueToPixel(5));
					Rectangle plot = PlotPixels.Plot(chart);
					int column = chart.AxisY.ValueToPixel(5), rows = 0;
					bool inside = false;
					for (int y = plot.Top; y < plot.Bottom; y++)
					{
						bool magenta = Near(picture.GetPixel(column, y), Color.Magenta);
						if (magenta && !inside)
							rows++;
						inside = magenta;
					}
					Assert.Equal(5, rows);
					int top = chart.AxisX.ValueToPixel(5);
					Rectangle longest = PlotPixels.Bounds(picture, Color.Magenta, new Rectangle(plot.Left, top - 2, plot.Width, 5));
					Assert.InRange(longest.Right - chart.AxisY.ValueToPixel(50), -2, 2);
				}
			}
		}

		// point labels show the values above the points; with Notify on the Y axis GetPointLabel gets each label and
		// can drop it
		[Fact]
		public void PointLabelsShowTheValuesAndTheEventCanDropThem()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host, 10, 20, 30);
				chart.AxisY.Min = 0;
				chart.AxisY.Max = 50;
				chart.AllSeries.PointLabels.Visible = true;
				chart.AllSeries.PointLabels.TextColor = Color.Blue;
				using (Bitmap picture = host.Picture())
				{
					Rectangle labels = PlotPixels.Bounds(picture, Color.Blue, PlotPixels.Plot(chart));
					Assert.True(labels.Bottom <= chart.AxisY.ValueToPixel(10) && labels.Top < chart.AxisY.ValueToPixel(30));
				}
				var texts = new List<string>();
				chart.GetPointLabel += (sender, e) => { texts.Add(e.Text); e.Handled = true; };
				chart.AxisY.Notify = true;
				using (Bitmap picture = host.Picture())
					Assert.Equal(0, PlotPixels.Count(picture, Color.Blue, PlotPixels.Plot(chart)));
				Assert.Equal(new[] { "10", "20", "30" }, texts.Distinct());
			}
		}

		// A chart of one magenta series of bars with the values given.
		internal static Chart Bars(ChartForm host, params double[] values)
		{
			Chart chart = host.Chart;
			ChartForm.Fill(chart, 1, values.Length, (s, p) => values[p]);
			chart.Gallery = Gallery.Bar;
			chart.Series[0].Color = Color.Magenta;
			return chart;
		}

		static bool Near(Color pixel, Color colour)
		{
			return Math.Abs(pixel.R - colour.R) <= 30 && Math.Abs(pixel.G - colour.G) <= 30 && Math.Abs(pixel.B - colour.B) <= 30;
		}
	}
}
