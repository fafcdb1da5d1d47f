using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Tests
{
	// A Chart docked on a shown form, as a calling program holds one. It begins behind the licence check: for the
	// construction only, ChartLicenseProvider holds a licence with no key in the usage state under which the painter
	// draws the chart (Chart.HasLicenseError reads false); the provider gets its own licence back right after.
	sealed class ChartForm : IDisposable
	{
		public readonly Form Form;
		public readonly Chart Chart;

		public ChartForm(int width = 640, int height = 420)
		{
			Chart = BehindLicence(() => new Chart { Dock = DockStyle.Fill });
			Form = new Form { Width = width, Height = height };
			Form.Controls.Add(Chart);
			Form.Show();
			Application.DoEvents();
		}

		// Builds a chart (new Chart(), or a formatter that deserialises one) with the licence handed over
		public static T BehindLicence<T>(Func<T> build)
		{
			var license = new ChartLicense(typeof(Chart));
			license.SetUsageFlags(ResourceKind.Text);
			ChartLicense held = ChartLicenseProvider.cachedLicense;
			ChartLicenseProvider.cachedLicense = license;
			try
			{
				return build();
			}
			finally
			{
				ChartLicenseProvider.cachedLicense = held;
			}
		}

		// Gives the chart series x points values from code, value(series, point) each
		public static void Fill(Chart chart, int series, int points, Func<int, int, double> value)
		{
			chart.Data.Series = series;
			chart.Data.Points = points;
			for (int s = 0; s < series; s++)
				for (int p = 0; p < points; p++)
					chart.Data[s, p] = value(s, p);
		}

		// What the chart paints, as Export(FileFormat.Bitmap) hands it to a calling program.
		public Bitmap Picture()
		{
			Application.DoEvents();
			var stream = new MemoryStream();
			Chart.Export(FileFormat.Bitmap, stream);
			stream.Position = 0;
			return new Bitmap(stream);
		}

		// Pixels of the picture within 12 of colour on each channel.
		public static int Count(Bitmap picture, Color colour)
		{
			int count = 0;
			for (int y = 0; y < picture.Height; y++)
				for (int x = 0; x < picture.Width; x++)
				{
					Color pixel = picture.GetPixel(x, y);
					if (Math.Abs(pixel.R - colour.R) <= 12 && Math.Abs(pixel.G - colour.G) <= 12 && Math.Abs(pixel.B - colour.B) <= 12)
						count++;
				}
			return count;
		}

		public void Dispose()
		{
			Form.Dispose();
		}
	}
}
