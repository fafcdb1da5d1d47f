using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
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

		// The chart's collections as Chart.SerializeContents writes and reads them (and builds them: Chart.Core/ObjectModel)
		static object[] ChartCollections(IPersistBase persist, object[] c)
		{
			persist.FileContents = (int)FileContents.Default;
			Assert.True(persist.Start(new Printer(), "CFX7", PersFlags.None));
			object[] result = {
				persist.Serialize("Panes", c[0], "PaneCollection", ObjFlags.ReadOnly | ObjFlags.Ambient),
				persist.Serialize("AxesX", c[1], "AxisXCollection", ObjFlags.ReadOnly | ObjFlags.Ambient),
				persist.Serialize("ConditionalAttributes", c[2], "ConditionalAttributesCollection", ObjFlags.Ambient),
				persist.Serialize("Series", c[3], "SeriesAttributesCollection", ObjFlags.Ambient),
				persist.Serialize("Points", c[4], "PointAttributesCollection", ObjFlags.Ambient),
				persist.Serialize("Titles", c[5], "TitleCollection", ObjFlags.Ambient),
				persist.Serialize("Highlight", c[6], "HighlightAttributes", ObjFlags.ReadOnly) };
			persist.Dispose();
			return result;
		}

		static object[] NewChartCollections(IAmbient ambient)
		{
			var points = new PointAttributesCollection();
			return new object[] { new PaneCollection(ambient), new AxisXCollection(ambient), new ConditionalAttributesCollection(ambient, points),
				new SeriesAttributesCollection(ambient), points, new TitleCollection(ambient), new HighlightAttributes() };
		}

		[Fact]
		public void ChartCollectionsComeBackWithTheirItems()
		{
			var ambient = new AxisTests.TestAmbient(new Rectangle(0, 0, 200, 100));
			object[] saved = NewChartCollections(ambient);
			((PaneCollection)saved[0]).Add(new Pane { Proportion = 2, Background = new GradientBackground { ColorFrom = Color.Red } });
			((AxisXCollection)saved[1]).Add(new AxisX { LogBase = 10 });
			((ConditionalAttributesCollection)saved[2]).Add(new ConditionalAttributes(5.5, 8, Color.Green));
			((SeriesAttributesCollection)saved[3]).Add(new SeriesAttributes { Text = "Sales" });
			((PointAttributesCollection)saved[4])[1, 3].Color = Color.Blue;
			((TitleCollection)saved[5]).Add(new TitleDockable("Report"));
			for (int xml = 0; xml < 2; xml++)
			{
				var stream = new MemoryStream();
				ChartCollections(xml == 0 ? (IPersistBase)new BinaryPersister(stream) : new XmlPersistWriter(stream, CultureInfo.InvariantCulture, PersFlags.None), saved);
				stream.Position = 0;
				IPersistBase reader = xml == 0 ? (IPersistBase)new BinaryPersistReader(stream) : new XmlPersistReader(stream, new Printer(), CultureInfo.InvariantCulture);
				reader.Flags |= PersFlags.Reading;
				object[] fresh = NewChartCollections(ambient);
				fresh[4] = null;	// the chart has no point attributes until they are asked for: the reader creates them
				object[] read = ChartCollections(reader, fresh);

				// panes, X axes and highlight are read-only properties of the chart: read into its own objects, items get its ambient
				Assert.Same(fresh[0], read[0]);
				Assert.Same(fresh[1], read[1]);
				Assert.Same(fresh[6], read[6]);
				var panes = (PaneCollection)read[0];
				Assert.Equal(2, panes.Count);
				Assert.Equal(2, panes[1].Proportion);
				Assert.Same(ambient, panes[1].Ambient);
				Assert.Equal(Color.Red.ToArgb(), ((GradientBackground)panes[1].Background).ColorFrom.ToArgb());
				var axes = (AxisXCollection)read[1];
				Assert.Equal(2, axes.Count);
				Assert.Equal(10, axes[1].LogBase);
				Assert.Equal(Color.Green.ToArgb(), ((ConditionalAttributesCollection)read[2])[0].Color.ToArgb());
				Assert.Equal(5.5, ((ConditionalAttributesCollection)read[2])[0].Condition.From);
				Assert.Equal("Sales", ((SeriesAttributesCollection)read[3])[0].Text);
				var points = (PointAttributesCollection)read[4];
				Assert.Equal(1, points.Count);
				Assert.Equal(Color.Blue.ToArgb(), points.a(1, 3).Color.ToArgb());
				Assert.Equal("Report", ((TitleCollection)read[5])[0].Text);
				if (xml == 0)
					Assert.Equal(stream.Length, stream.Position);
			}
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

		// J31: loading personal settings that were never saved under the name reports false
		[Fact]
		public void PersonalizationLoadWithNothingSavedReportsFalse()
		{
			var personalize = new PersonalizeAttributes { Name = "/JobPartsTests/NeverSaved" + Guid.NewGuid().ToString("N") };
			Assert.False(personalize.Load());
		}

		// J34: the chart stores its string table as Key/Value pairs closed by an empty key and reads it back in the same loop.
		// Only the binary format: the XML reader finds the first element of a name, so it would read the first key forever.
		static void WriteStringTable(IPersistBase persist, IDictionary<string, string> table)
		{
			persist.Start(new Printer(), "CFX7", PersFlags.None);
			bool hasTable = true;
			persist.Serialize("StringTable", ref hasTable, false);
			foreach (KeyValuePair<string, string> entry in table)
			{
				string text = entry.Key;
				persist.Serialize("Key", ref text);
				text = entry.Value;
				persist.Serialize("Value", ref text);
			}
			string end = string.Empty;
			persist.Serialize("Key", ref end);
			persist.Dispose();
		}

		static Dictionary<string, string> ReadStringTable(IPersistBase persist)
		{
			var table = new Dictionary<string, string>();
			persist.Flags |= PersFlags.Reading;
			persist.Start(new Printer(), "CFX7", PersFlags.None);
			bool hasTable = false;
			persist.Serialize("StringTable", ref hasTable, false);
			Assert.True(hasTable);
			string key = string.Empty, text = string.Empty;
			persist.Serialize("Key", ref key);
			while (key != null && key.Length != 0)
			{
				persist.Serialize("Value", ref text);
				table[key] = text;
				persist.Serialize("Key", ref key);
			}
			return table;
		}

		[Fact]
		public void StringTableOverridesAreWrittenAndReadBack()
		{
			var table = new Dictionary<string, string> { { "NoData", "Nothing to show" }, { "LicError", "Licence problem" } };
			var stream = new MemoryStream();
			WriteStringTable(new BinaryPersister(stream), table);
			stream.Position = 0;
			Assert.Equal(table, ReadStringTable(new BinaryPersistReader(stream)));
			// in XML the names Key and Value stand once per entry: each read takes the next one
			stream = new MemoryStream();
			WriteStringTable(new XmlPersistWriter(stream, CultureInfo.InvariantCulture, PersFlags.None), table);
			stream.Position = 0;
			Assert.Equal(table, ReadStringTable(new XmlPersistReader(stream, new Printer(), CultureInfo.InvariantCulture)));
		}
	}
}
