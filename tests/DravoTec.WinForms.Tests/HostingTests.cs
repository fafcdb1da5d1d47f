using System.Drawing;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class HostingTests
	{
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
	}
}
