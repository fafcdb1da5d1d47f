using System.Drawing;
using System.Drawing.Drawing2D;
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
				organizer.a(text, "Label", new Point(36, 30), 2, font, new SolidBrush(Color.FromArgb(128, Color.Black)), null);
				organizer.a(text, "Label", new Point(44, 30), 2, font, new SolidBrush(Color.FromArgb(128, Color.Black)), null);
				organizer.a(gx, false);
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

		[Fact]
		public void ExtensionsGetTheMouseInTurnAndPaintOverTheChart()
		{
			var first = new Plugin();
			var handler = new Plugin { Handles = true };
			var last = new Plugin { Handles = true };
			var extensions = new ExtensionCollection();
			extensions.Add(first);
			extensions.Add(handler);
			extensions.Add(last);
			var click = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
			Assert.True(extensions.a(ExtensionHook.Mouse, IMouseXMethod.MouseDown, new object[] { click }));
			Assert.Equal(new[] { 1, 1, 0 }, new[] { first.Calls, handler.Calls, last.Calls });
			extensions.Remove(handler);
			extensions.Remove(last);
			Assert.False(extensions.a(ExtensionHook.Mouse, IMouseXMethod.MouseUp, new object[] { click }));

			// a gallery extension selected by its command, until the gallery is removed
			var gallery = new Galleries.Bubble();
			extensions.Add(gallery);
			extensions.a(29952, gallery, 1);
			int subType;
			Assert.Same(gallery, extensions.a(29952, out subType));
			Assert.Equal(1, subType);
			extensions.Remove(gallery);
			Assert.Null(extensions.a(29952, out subType));

			using (var bitmap = new Bitmap(10, 10))
			using (var gx = new GraphicsEx(Graphics.FromImage(bitmap)))
			{
				extensions.a(ExtensionHook.Hook0, IPaintXMethod.PaintAfter, gx, new Rectangle(2, 2, 3, 3), false, 0, 0);
				Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(3, 3).ToArgb());
				Assert.Equal(0, bitmap.GetPixel(6, 6).A);
			}
		}

		[Fact]
		public void ConditionalAttributesPickThePointsOfTheirSeriesAndElement()
		{
			var data = new DataValues(null);
			((IData)data).SuspendUpdate();
			data[0, 0] = 5;
			data[0, 1] = 15;
			data[1, 0] = 15;
			var attributes = new ConditionalAttributes(10, 20, Color.Red);
			Assert.False(attributes.MatchesData(data, 0, 0));
			Assert.True(attributes.MatchesData(data, 0, 1));
			Assert.True(attributes.MatchesData(data, 1, 0));
			attributes.Series = 1;
			Assert.False(attributes.MatchesData(data, 0, 1));
			Assert.True(attributes.MatchesData(data, 1, 0));
			// with no X values a condition on X tests the position of the point, counted from 1
			attributes.Condition.DataElement = DataElement.XValue;
			attributes.Condition.From = attributes.Condition.To = 2;
			Assert.False(attributes.MatchesData(data, 1, 0));
			Assert.True(attributes.MatchesData(data, 1, 1));
			attributes.Condition.Active = false;
			Assert.False(attributes.MatchesData(data, 1, 1));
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

		// J27: a PrePaintMarker handler that sets Handled turns off m_bPaint, and the gallery then leaves the marker out
		[Fact]
		public void GalleryLeavesOutTheMarkerTheHookHandled()
		{
			foreach (bool paint in new[] { true, false })
				using (var bitmap = new Bitmap(20, 20))
				using (var gx = new GraphicsEx(Graphics.FromImage(bitmap)))
				using (var pen = new Pen(Color.Red))
				{
					gx.Graphics.Clear(Color.White);
					var painter = new SeriesMarkPainter(gx);
					painter.m_attributesThis = new AttributesBase();
					painter.m_attributesThis.markerShape = MarkerShape.Rect;
					painter.m_attributesThis.markerSize = 3;
					painter.m_engine3D = Renderer3D.CreateDefault();
					painter.m_brushFill = Brushes.Blue;
					painter.m_penMarker = painter.m_penMarkerLeft = pen;
					painter.m_p3DMarker = new Point3D(10, 10, 0);
					painter.m_bPaint = paint;
					int result, step;
					((IGalleryType)new Scatter()).Paint((int)Gallery.Scatter, painter, out result, out step);
					Assert.Equal(paint ? Color.Blue.ToArgb() : Color.White.ToArgb(), bitmap.GetPixel(10, 10).ToArgb());
				}
		}
	}
}
