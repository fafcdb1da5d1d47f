using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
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
			writer.Serialize("Personalize", new PersonalizeAttributes { Name = "Sales", AutoSave = true, EnableRestore = false }, "PersonalizeAttributes", ObjFlags.None);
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
			var personalize = (PersonalizeAttributes)reader.Serialize("Personalize", null, "PersonalizeAttributes", ObjFlags.None);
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
		public void XmlKeepsDecimalNumbersInTheCultureOfTheChart()
		{
			var german = new CultureInfo("de-DE");
			var condition = new Condition { From = 5.5, To = 1234.25 };
			var stream = new MemoryStream();
			IPersistBase writer = new XmlPersistWriter(stream, german, PersFlags.None);
			writer.Start(new Printer(), "CFX7", PersFlags.None);
			writer.Serialize("Condition", condition, "Condition", ObjFlags.None);
			writer.Dispose();
			stream.Position = 0;
			IPersistBase reader = new XmlPersistReader(stream, new Printer(), german);
			reader.Start(new Printer(), "CFX7", PersFlags.None);
			var read = (Condition)reader.Serialize("Condition", null, "Condition", ObjFlags.None);
			Assert.Equal(5.5, read.From);
			Assert.Equal(1234.25, read.To);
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
	}
}
