using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class PersistenceTests
	{
		// Sections as the chart writes them (Font, PageColor, Printer, View3D, Personalize, Palette), a conditional
		// attributes item and axis labels
		static void Write(IPersistBase writer)
		{
			Font font = new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Bold);
			Color color = Color.FromArgb(200, 10, 20, 30);
			var printer = new Printer { Orientation = PageOrientation.Landscape, Margins = new System.Drawing.Printing.Margins(10, 20, 30, 40) };
			var conditional = new ConditionalAttributes(5.5, 8, Color.Red) { Series = 2 };
			conditional.Condition.ToOpen = true;
			var labels = new LabelCollection();
			labels.AddRange(new[] { "Jan", "Feb", "Mar" });

			Assert.True(writer.Start(printer, "CFX7", PersFlags.None));
			writer.Serialize("Font", ref font);
			writer.Serialize("PageColor", ref color);
			writer.Serialize("Printer", printer, "Printer", ObjFlags.None);
			writer.Serialize("View3D", new Attributes3D(null) { AngleX = 45, Depth = 50 }, "Attributes3D", ObjFlags.None);
			writer.Serialize("Personalize", new PersonalizeAttributes { Name = "Sales", AutoSave = true, EnableRestore = false }, "PersonalizeAttributes", ObjFlags.Existing);
			writer.Serialize("Palette", new Palette("Schemes.Earth"), null, ObjFlags.None);
			writer.Serialize("Conditional", conditional, null, ObjFlags.None);
			writer.Serialize("Labels", labels, "LabelCollection", ObjFlags.Collection);
			writer.Dispose();
		}

		static void ReadAndCheck(IPersistBase reader)
		{
			Font font = null;
			Color color = Color.Empty;
			reader.Flags |= PersFlags.Reading;
			Assert.True(reader.Start(new Printer(), "CFX7", PersFlags.None));
			reader.Serialize("Font", ref font);
			reader.Serialize("PageColor", ref color);
			var printer = (Printer)reader.Serialize("Printer", null, "Printer", ObjFlags.None);
			// the chart reads its 3D settings into the object it has (Attributes3D is not created from the file)
			var view = new Attributes3D(null);
			Assert.Same(view, reader.Serialize("View3D", view, "Attributes3D", ObjFlags.None));
			// and its personalisation too: the default template it keeps for RestoreDefault survives a Load
			var personalize = new PersonalizeAttributes();
			Assert.Same(personalize, reader.Serialize("Personalize", personalize, "PersonalizeAttributes", ObjFlags.Existing));
			var palette = (Palette)reader.Serialize("Palette", null, null, ObjFlags.None);
			var conditional = (ConditionalAttributes)reader.Serialize("Conditional", null, null, ObjFlags.None);
			var labels = (LabelCollection)reader.Serialize("Labels", new LabelCollection(), "LabelCollection", ObjFlags.Collection);

			Assert.Equal(11f, font.SizeInPoints);
			Assert.True(font.Bold);
			Assert.Equal(Color.FromArgb(200, 10, 20, 30).ToArgb(), color.ToArgb());
			Assert.Equal(PageOrientation.Landscape, printer.Orientation);
			Assert.Equal(new System.Drawing.Printing.Margins(10, 20, 30, 40), printer.Margins);
			Assert.Equal(45, view.AngleX);
			Assert.Equal(50, view.Depth);
			Assert.True(view.Rotated);
			Assert.Equal(new Attributes3D(null) { AngleX = 45 }.CombinedAngle, view.CombinedAngle);
			Assert.Equal("Sales", personalize.Name);
			Assert.True(personalize.AutoSave && personalize.Enabled);
			Assert.False(personalize.AutoLoad || personalize.EnableRestore);
			Assert.Equal("Schemes.Earth", palette.Name);
			Assert.Equal(new Palette("Schemes.Earth").GetSeriesColor(3), palette.GetSeriesColor(3));
			Assert.Equal(Color.Red.ToArgb(), conditional.Color.ToArgb());
			Assert.Equal(2, conditional.Series);
			Assert.Equal(5.5, conditional.Condition.From);
			Assert.True(conditional.Condition.ToOpen);
			Assert.True(conditional.Condition.Evaluate(6));
			Assert.False(conditional.Condition.Evaluate(8));
			Assert.Equal(new[] { "Jan", "Feb", "Mar" }, new[] { labels[0], labels[1], labels[2] });
			Assert.Equal(3, labels.Count);
		}

		[Fact]
		public void BinaryWriterAndReaderGiveBackTheValuesWritten()
		{
			var stream = new MemoryStream();
			Write(new BinaryPersister(stream));
			stream.Position = 0;
			ReadAndCheck(new BinaryPersistReader(stream));
			Assert.Equal(stream.Length, stream.Position);

			// a command bar picture changed at run time (only the binary format keeps images)
			var picture = new Bitmap(3, 2);
			picture.SetPixel(2, 1, Color.Red);
			Image image = picture;
			stream = new MemoryStream();
			((IPersistBase)new BinaryPersister(stream)).Serialize("Picture", ref image);
			stream.Position = 0;
			image = null;
			((IPersistBase)new BinaryPersistReader(stream)).Serialize("Picture", ref image);
			Assert.Equal(new Size(3, 2), image.Size);
			Assert.Equal(Color.Red.ToArgb(), ((Bitmap)image).GetPixel(2, 1).ToArgb());
		}

		[Fact]
		public void XmlWriterAndReaderGiveBackTheValuesWritten()
		{
			var stream = new MemoryStream();
			Write(new XmlPersistWriter(stream, CultureInfo.InvariantCulture, PersFlags.None));
			stream.Position = 0;
			ReadAndCheck(new XmlPersistReader(stream, new Printer(), CultureInfo.InvariantCulture));
		}

		[Fact]
		public void BinaryReaderRefusesAForeignHeaderAndStopsAtTheEndOfACutStream()
		{
			var stream = new MemoryStream(Encoding.ASCII.GetBytes("CFX6\0\0\0\0\0\0"));
			Assert.False(new BinaryPersistReader(stream).Start(new Printer(), "CFX7", PersFlags.None));
			stream = new MemoryStream();
			Write(new BinaryPersister(stream));
			byte[] cut = new byte[stream.Length / 2];
			Array.Copy(stream.ToArray(), cut, cut.Length);
			Assert.Throws<EndOfStreamException>(() => ReadAndCheck(new BinaryPersistReader(new MemoryStream(cut))));
		}

		[Fact]
		public void XmlReaderGivenBrokenXmlReadsNothing()
		{
			var stream = new MemoryStream(Encoding.UTF8.GetBytes("<CFX7><PRINTER><MARGINLEFT>5</MARGINLEFT>"));
			IPersistBase reader = new XmlPersistReader(stream, new Printer(), CultureInfo.InvariantCulture);
			int build = 10;
			Assert.False(reader.Serialize("_Build", ref build, 10));
			Assert.Equal(10, build);
			Assert.Null(reader.Serialize("Printer", null, "Printer", ObjFlags.None));
		}

		// A chart filled as a calling program fills it: 3 series of 7 points, bars, two titles, a magenta series, a blue
		// point, a fixed Y scale and a light yellow background
		static void Dress(Chart chart)
		{
			chart.Data.Series = 3;
			chart.Data.Points = 7;
			for (int s = 0; s < 3; s++)
				for (int p = 0; p < 7; p++)
					chart.Data[s, p] = 10 * s + 2 * p + 6;
			chart.Gallery = Gallery.Bar;
			chart.Titles.Add(new TitleDockable("Sales 2024"));
			chart.Titles.Add(new TitleDockable("by region"));
			chart.Series[1].Color = Color.Magenta;
			chart.Points[2, 5].Color = Color.Blue;
			chart.AxisY.Min = 0;
			chart.AxisY.Max = 80;
			chart.AxisY.Step = 20;
			chart.BackColor = Color.LightYellow;
		}

		static void Reload(Chart from, FileFormat format, Chart into)
		{
			var stream = new MemoryStream();
			from.Export(format, stream);
			stream.Position = 0;
			into.Import(format, stream);
		}

		// a chart saved as Binary and as XML loads into a second chart with its data, gallery, titles, colours and Y scale
		[Fact]
		public void SavedChartLoadsIntoAnotherChart()
		{
			using (var host = new ChartForm())
			{
				Dress(host.Chart);
				foreach (FileFormat format in new[] { FileFormat.Binary, FileFormat.Xml })
					using (var other = new ChartForm())
					{
						Chart chart = other.Chart;
						Reload(host.Chart, format, chart);
						Assert.Equal(3, chart.Data.Series);
						Assert.Equal(7, chart.Data.Points);
						Assert.Equal(22, chart.Data[1, 3]);
						Assert.Equal(Gallery.Bar, chart.Gallery);
						Assert.Equal(2, chart.Titles.Count);
						Assert.Equal("Sales 2024", chart.Titles[0].Text);
						Assert.Equal(Color.Magenta.ToArgb(), chart.Series[1].Color.ToArgb());
						Assert.Equal(Color.Blue.ToArgb(), chart.Points[2, 5].Color.ToArgb());
						Assert.Equal(new[] { 0d, 80, 20 }, new[] { chart.AxisY.Min, chart.AxisY.Max, chart.AxisY.Step });
						Assert.Equal(Color.LightYellow.ToArgb(), chart.BackColor.ToArgb());
						using (Bitmap picture = other.Picture())
							Assert.True(ChartForm.Count(picture, Color.Magenta) > 1000, format.ToString());
					}
			}
		}

		// Save and load: the chart's collections come back with their items, each pane with its own Y axis, and the
		// real-time loop marker with its style
		[Fact]
		public void ChartCollectionsComeBackWithTheirItems()
		{
			using (var host = new ChartForm())
			{
				Chart saved = host.Chart;
				saved.Data.Series = 2;
				saved.Data.Points = 5;
				saved.Panes.Add(new Pane { Proportion = 2, Background = new GradientBackground { ColorFrom = Color.Red } });
				saved.Series[1].Pane = saved.Panes[1];
				saved.Panes[1].AxisY.Max = 500;
				saved.AxesX.Add(new AxisX { LogBase = 10 });
				saved.ConditionalAttributes.Add(new ConditionalAttributes(5.5, 8, Color.Green));
				saved.Series[0].Text = "Sales";
				saved.RealTime.LoopMarker.Style = DashStyle.Dot;
				foreach (FileFormat format in new[] { FileFormat.Binary, FileFormat.Xml })
					using (var other = new ChartForm())
					{
						Chart chart = other.Chart;
						Reload(saved, format, chart);
						Assert.Equal(2, chart.Panes.Count);
						Assert.Equal(2, chart.Panes[1].Proportion);
						Assert.Equal(500, chart.Panes[1].AxisY.Max);
						Assert.Equal(Color.Red.ToArgb(), ((GradientBackground)chart.Panes[1].Background).ColorFrom.ToArgb());
						Assert.Equal(2, chart.AxesX.Count);
						Assert.Equal(10, chart.AxesX[1].LogBase);
						Assert.Equal(Color.Green.ToArgb(), chart.ConditionalAttributes[0].Color.ToArgb());
						Assert.Equal(5.5, chart.ConditionalAttributes[0].Condition.From);
						Assert.Equal("Sales", chart.Series[0].Text);
						Assert.Equal(new object[] { DashStyle.Dot, 1 }, new object[] { chart.RealTime.LoopMarker.Style, chart.RealTime.LoopMarker.Width });
					}
			}
		}

		// Save and load: a template (through Chart.Template) carries the look with the default palette, and BinaryFormatter
		// gives back the whole chart
		[Fact]
		public void TemplateAndDotNetSerializationGiveBackTheChart()
		{
			using (var host = new ChartForm())
			using (var other = new ChartForm())
			{
				Dress(host.Chart);
				var stream = new MemoryStream();
				host.Chart.Export(FileFormat.BinaryTemplate, stream);
				other.Chart.Template = Convert.ToBase64String(stream.ToArray());
				Assert.Equal(Gallery.Bar, other.Chart.Gallery);
				Assert.Equal(Color.Magenta.ToArgb(), other.Chart.Series[1].Color.ToArgb());
				Assert.Equal(Color.LightYellow.ToArgb(), other.Chart.BackColor.ToArgb());
				Assert.Equal(host.Chart.Palette, other.Chart.Palette);

				var formatter = new BinaryFormatter();
				stream = new MemoryStream();
				formatter.Serialize(stream, host.Chart);
				stream.Position = 0;
				using (var copy = (Chart)ChartForm.BehindLicence(() => formatter.Deserialize(stream)))
				{
					Assert.Equal(22, copy.Data[1, 3]);
					Assert.Equal(Gallery.Bar, copy.Gallery);
					Assert.Equal(80, copy.AxisY.Max);
				}
			}
		}

		// Save and load: the docked bars come back as the chart's own (Binary and XML): a visible data grid, a legend on
		// the left and a customised toolbar; in XML the bar list ends, and a chart with the default Lines gallery loads as
		// Lines and can change gallery
		[Fact]
		public void BarsAndDefaultGalleryComeBack()
		{
			foreach (FileFormat format in new[] { FileFormat.Binary, FileFormat.Xml })
				using (var host = new ChartForm())
				using (var other = new ChartForm())
				{
					Chart saved = host.Chart, loaded = other.Chart;
					saved.DataGrid.Visible = true;
					saved.LegendBox.Visible = true;
					saved.LegendBox.Dock = DockArea.Left;
					saved.ToolBar.Insert(0, new ToolBarItem(CommandId.Gallery));
					Reload(saved, format, loaded);
					Assert.True(loaded.DataGrid.Visible);
					Assert.True(loaded.LegendBox.Visible);
					Assert.Equal(DockArea.Left, loaded.LegendBox.Dock);
					Assert.Equal((int)CommandId.Gallery, loaded.ToolBar[0].CommandId);
					other.Picture().Dispose();
					int left = PlotPixels.Plot(loaded).Left;
					loaded.LegendBox.Visible = false;	// the legend docked on the left is the chart's LegendBox
					using (Bitmap picture = other.Picture())
						Assert.Equal(loaded.Size, picture.Size);
					Assert.True(PlotPixels.Plot(loaded).Left < left, format.ToString());
				}
			using (var host = new ChartForm())
			using (var other = new ChartForm())
			{
				host.Chart.LegendBox.Visible = true;
				other.Chart.Gallery = Gallery.Pie;
				Reload(host.Chart, FileFormat.Xml, other.Chart);
				Assert.Equal(Gallery.Lines, other.Chart.Gallery);
				other.Chart.Gallery = Gallery.Bar;
				using (Bitmap picture = other.Picture())
					Assert.Equal(other.Chart.Size, picture.Size);
			}
		}

		// personal settings are saved, loaded and restored to the default taken before the user changed the chart
		[Fact]
		public void PersonalSettingsAreSavedLoadedAndRestored()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				chart.Personalize.Name = "PersistenceTests" + Guid.NewGuid().ToString("N");
				Assert.False(chart.Personalize.Load());
				chart.Personalize.Name = "PersistenceTests";	// Save replaces the file of the previous run
				chart.Gallery = Gallery.Area;
				chart.Personalize.SetAsDefault();
				Dress(chart);
				Assert.True(chart.Personalize.Save());
				chart.Gallery = Gallery.Pie;
				chart.BackColor = Color.PaleGreen;
				Assert.True(chart.Personalize.Load());
				Assert.Equal(Gallery.Bar, chart.Gallery);
				Assert.Equal(Color.LightYellow.ToArgb(), chart.BackColor.ToArgb());
				Assert.True(chart.Personalize.CanRestore);
				chart.Personalize.RestoreDefault();
				Assert.Equal(Gallery.Area, chart.Gallery);
				Assert.False(chart.Personalize.CanRestore);
			}
		}
	}
}
