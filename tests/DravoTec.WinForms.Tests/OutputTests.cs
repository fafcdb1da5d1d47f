using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DravoTec.WinForms.Adornments;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class OutputTests
	{
		// the chart exports a bitmap of the asked size with its border, background and bars, and its data as
		// tab separated text: values in the format of their axis, a hidden value as an empty cell
		[Fact]
		public void ChartIsExportedAsBitmapAndText()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				chart.Data.Series = 2;
				chart.Data.Points = 2;
				chart.Data[0, 0] = 1;
				chart.Data[1, 0] = 3;
				chart.Data[0, 1] = 2;
				chart.Data[1, 1] = DataValues.Hidden;
				chart.AxisX.Labels[0] = "Jan";
				chart.AxisX.Labels[1] = "Feb";
				chart.Gallery = Gallery.Bar;
				chart.Series[0].Text = "North";
				chart.Series[1].Text = "South";
				chart.Series[1].Color = Color.Magenta;
				chart.Border = new SimpleBorder { Color = Color.Blue };
				chart.Background = new GradientBackground(GradientType.LeftRight) { ColorFrom = Color.Red, ColorTo = Color.Yellow };
				chart.ExportImageSize = new Size(300, 200);
				var stream = new MemoryStream();
				chart.Export(FileFormat.Bitmap, stream);
				stream.Position = 0;
				using (var bitmap = new Bitmap(stream))
				{
					Assert.Equal(new Size(300, 200), bitmap.Size);
					Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
					Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(299, 199).ToArgb());
					Color left = bitmap.GetPixel(2, 100), right = bitmap.GetPixel(297, 100);
					Assert.True(left.R > 200 && left.G < 60, left.ToString());
					Assert.True(right.R > 200 && right.G > 200, right.ToString());
					Assert.True(ChartForm.Count(bitmap, Color.Magenta) > 100);
				}

				stream = new MemoryStream();
				chart.Export(FileFormat.Text, stream);
				string text = Encoding.Unicode.GetString(stream.ToArray()).TrimStart('\uFEFF');
				Assert.Equal(string.Format("\tNorth\tSouth{0}Jan\t1\t3{0}Feb\t2\t{0}", Environment.NewLine), text);
				chart.Data.X[0, 0] = 10;
				chart.ExtraStyle |= ChartStyles.ExportXValues;
				stream = new MemoryStream();
				chart.Export(FileFormat.Text, stream);
				Assert.Contains(Environment.NewLine + "Jan\t10\t1\t", Encoding.Unicode.GetString(stream.ToArray()));
			}
		}

		// Clipboard export: the text put on the clipboard reads back as it was written, and the bitmap stays readable for the clipboard
		[Fact]
		public void ClipboardReadsBackTheExportedText()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				chart.Data.Series = 1;
				chart.Data.Points = 2;
				chart.Data[0, 0] = 5;
				chart.Data[0, 1] = 7;
				var stream = new MemoryStream();
				chart.Export(FileFormat.Text, stream);
				chart.Export(FileFormat.Text);
				Assert.Equal(Encoding.Unicode.GetString(stream.ToArray()).TrimStart('\uFEFF'), Clipboard.GetText());
				chart.Export(FileFormat.Bitmap);
				Clipboard.GetImage();
			}
		}

		// the print settings a calling program sets are kept in the chart's file, and the page handler paints the
		// chart inside the margins of the page
		[Fact]
		public void PrintSettingsAreKeptAndThePageIsPaintedInsideTheMargins()
		{
			using (var host = new ChartForm())
			using (var other = new ChartForm())
			{
				Chart chart = host.Chart;
				chart.Gallery = Gallery.Bar;
				chart.Series[0].Color = Color.Magenta;
				chart.Printer.Orientation = PageOrientation.Landscape;
				chart.Printer.Margins = new System.Drawing.Printing.Margins(50, 60, 70, 80);
				var stream = new MemoryStream();
				chart.Export(FileFormat.Binary, stream);
				stream.Position = 0;
				other.Chart.Import(FileFormat.Binary, stream);
				Assert.Equal(PageOrientation.Landscape, other.Chart.Printer.Orientation);
				Assert.Equal(new System.Drawing.Printing.Margins(50, 60, 70, 80), other.Chart.Printer.Margins);

				// no printer here: the page handler is given a 100 dpi Letter page
				using (var page = new Bitmap(850, 1100))
				{
					page.SetResolution(100, 100);
					using (Graphics graphics = Graphics.FromImage(page))
					{
						graphics.Clear(Color.White);
						var args = new System.Drawing.Printing.PrintPageEventArgs(graphics, new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), new System.Drawing.Printing.PageSettings());
						typeof(Printer).GetMethod("OnPrintPage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(chart.Printer, new object[] { null, args });
						Assert.False(args.HasMorePages);
					}
					Rectangle bounds = Printer.ComputePageLayout(new Size(850, 1100), PageOrientation.Default, new System.Drawing.Printing.Margins(100, 100, 100, 100), chart.ClientSize);
					Assert.True(ChartForm.Count(page, Color.Magenta) > 1000);
					Assert.Equal(Color.White.ToArgb(), page.GetPixel(bounds.Left - 2, bounds.Top + 10).ToArgb());
					Assert.Equal(Color.White.ToArgb(), page.GetPixel(bounds.Left + 10, bounds.Bottom + 2).ToArgb());
					Assert.NotEqual(Color.White.ToArgb(), page.GetPixel(bounds.Left + 1, bounds.Top + 1).ToArgb());
				}
			}
		}

		[Fact]
		public void PrintedChartIsTurnedWithThePageAndFittedInsideTheMargins()
		{
			var letter = new Size(850, 1100);
			var margins = new System.Drawing.Printing.Margins(100, 100, 100, 100);
			// landscape page: the wide chart fills the width, at the top
			Assert.Equal(new Rectangle(100, 100, 900, 450), Printer.ComputePageLayout(letter, PageOrientation.Landscape, margins, new Size(400, 200)));
			// a tall chart fills the height and is centred across
			Assert.Equal(new Rectangle(469, 100, 162, 650), Printer.ComputePageLayout(letter, PageOrientation.Landscape, margins, new Size(100, 400)));
			Assert.Equal(new Rectangle(100, 100, 650, 325), Printer.ComputePageLayout(letter, PageOrientation.Portrait, margins, new Size(400, 200)));
			// no chart size: the whole printable area; margins wider than the page: nothing
			Assert.Equal(new Rectangle(100, 100, 650, 900), Printer.ComputePageLayout(letter, PageOrientation.Default, margins, Size.Empty));
			Assert.Equal(Size.Empty, Printer.ComputePageLayout(letter, PageOrientation.Portrait, new System.Drawing.Printing.Margins(500, 500, 0, 0), new Size(4, 3)).Size);
		}
	}
}
