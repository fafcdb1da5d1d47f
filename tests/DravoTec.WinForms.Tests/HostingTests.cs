using System.Drawing;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class HostingTests
	{
		// a chart docked on a shown form paints its data in the colours it was given
		[Fact]
		public void ChartOnAFormPaintsItsBars()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				chart.Data.Series = 1;
				chart.Data.Points = 3;
				for (int p = 0; p < 3; p++)
					chart.Data[0, p] = 10 * (p + 1);
				chart.Gallery = Gallery.Bar;
				chart.Series[0].Color = Color.Magenta;
				using (Bitmap picture = host.Picture())
				{
					Assert.Equal(chart.Size, picture.Size);
					Assert.True(ChartForm.Count(picture, Color.Magenta) > 1000);
				}
			}
		}

		// a font set on the chart sizes its texts; ResetFont goes back to the font of the form and the chart paints on
		[Fact]
		public void ResetFontGoesBackToTheFormFont()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				Font inherited = chart.Font;
				using (Bitmap plain = host.Picture())
				{
					chart.Font = new Font(FontFamily.GenericSansSerif, 16f, FontStyle.Bold);
					using (Bitmap big = host.Picture())
						Assert.False(SamePixels(plain, big));
					chart.ResetFont();
					Assert.Equal(inherited, chart.Font);
					Assert.False(chart.ShouldSerializeFont());
					using (Bitmap reset = host.Picture())
						Assert.True(SamePixels(plain, reset));
				}
			}
		}

		static bool SamePixels(Bitmap a, Bitmap b)
		{
			for (int y = 0; y < a.Height; y++)
				for (int x = 0; x < a.Width; x++)
					if (a.GetPixel(x, y) != b.GetPixel(x, y))
						return false;
			return true;
		}
	}
}
