using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms.Galleries;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	// Jobs whose code runs inside the chart, tested on the parts the chart hands their work on to
	public class JobPartsTests
	{
		// Runs the message loop (the WinForms timers tick in it) until the condition holds or the time is up
		static bool PumpUntil(Func<bool> condition, int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (!condition())
			{
				if (DateTime.Now > end)
					return false;
				Application.DoEvents();
				System.Threading.Thread.Sleep(5);
			}
			return true;
		}

		// J9: a grid cell opens its editor with the value in the plain pattern of the axis format (not the custom format
		// of the labels), and the edited text is read back into a value with the same format
		[Fact]
		public void GridCellEditorShowsThePlainPatternAndReadsItBack()
		{
			ValueFormat format = new AxisY().GetValueFormat();
			format.Culture = CultureInfo.InvariantCulture;
			format.Format = AxisFormat.Date;
			format.CustomFormat = "MMM yyyy;MMM";
			double day = new DateTime(2020, 3, 15).ToOADate();
			string text = format.FormatWithDefaultPattern(day);
			Assert.Equal("03/15/2020", text);
			Assert.Equal(day, format.Parse(text));
			Assert.Equal("Mar 2020", format.FormatNumber(day));

			format.Format = AxisFormat.Number;
			format.Decimals = 2;
			format.CustomFormat = "0.0 'kg'";
			text = format.FormatWithDefaultPattern(1234.5);
			Assert.Equal("1,234.50", text);
			Assert.Equal(1234.5, format.Parse(text));
			Assert.Equal("1234.5 kg", format.FormatNumber(1234.5));
		}

		// J18: the chart finds the title under the mouse by drawing the titles in black into a one pixel bitmap at that point
		[Fact]
		public void HitTestFindsTheTitleDrawnUnderThePoint()
		{
			var ambient = new AxisTests.TestAmbient(new Rectangle(0, 0, 300, 200));
			var titles = new TitleCollection(ambient);
			var header = new TitleDockable("Sales");
			var footer = new TitleDockable("Source: ledger");
			footer.Dock = DockArea.Bottom;
			titles.Add(header);
			titles.Add(footer);
			ambient.ScaleInfo.SetBounds(new Rectangle(0, 0, 300, 200), new Rectangle(40, 40, 220, 120));

			Func<int, int, IUIObject> hitAt = (x, y) =>
			{
				var painter = new SeriesMarkPainter((IGraphicsEx)null);
				typeof(SeriesMarkPainter).GetMethod("CreateDetectGraphics", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(painter, new object[] { x, y });
				painter.m_bDetecting = true;
				painter.m_brushFill = Brushes.Black;
				return titles.a(painter, ambient.ScaleInfo.GetMarginsArray());
			};
			Assert.Same(header, hitAt(150, 10));
			// a bottom title is drawn just under the plot
			Assert.Same(footer, hitAt(150, 165));
			Assert.Null(hitAt(150, 100));
			// outside the plot width the titles (PlotAreaOnly by default) are not there
			Assert.Null(hitAt(10, 10));

			var e = new HitTestEventArgs((IHitTestElement)hitAt(150, 10));
			Assert.Equal(HitType.Title, e.HitType);
			Assert.Same(header, e.Object);
			Assert.Equal(-1, e.Series);
		}

		// J19: the tooltip helper asks the element under the mouse for its text once the delay has passed, and shows
		// a tip only when there is text (the tool bar stands for the plot area, the chart's own content provider)
		[Fact]
		public void TooltipShowsTheTextOfTheElementAfterTheDelay()
		{
			CommandCollection commands = InteractionTests.LoadCommands();
			var toolBar = new ToolBar(new AxisTests.TestAmbient(new Rectangle(0, 0, 700, 300)));
			toolBar.Control.Size = new Size(700, 28);
			ChartCommands.PopulateToolBar(commands, toolBar, false, false);
			IDockableBarMouse mouse = toolBar;
			using (var owner = new Control { Size = new Size(700, 28) })
			using (var tooltip = new TooltipController(owner, toolBar, 10, -1))
			{
				Rectangle button = toolBar[toolBar.FindCommand(CommandId.Show3D)].bounds;
				mouse.OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, button.X + 2, button.Y + 2, 0));
				// the first move only starts the delay
				Assert.False(tooltip.ClearPendingTooltip());
				Assert.True(PumpUntil(() => tooltip.ClearPendingTooltip(), 3000));

				Rectangle separator = toolBar[3].bounds;
				mouse.OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, separator.X + 1, separator.Y + 2, 0));
				Assert.False(PumpUntil(() => tooltip.ClearPendingTooltip(), 300));
			}
		}

		// J21: the crosshair readout reads the pixel as an axis value and writes it in the data format of the axis,
		// or in its label format when it has none
		[Fact]
		public void CrosshairReadoutWritesThePixelInTheFormatOfTheAxis()
		{
			var ambient = new AxisTests.TestAmbient(new Rectangle(0, 0, 200, 100));
			var axisX = new AxisX();
			AmbientUtils.SetAmbient(axisX, ambient);
			axisX.Min = 0;
			axisX.Max = 50;
			axisX.Step = 10;
			axisX.LabelsFormat.Decimals = 0;
			axisX.LayoutAxis(ambient.ScaleInfo, null, 200, 100, 0, 0);
			Assert.Equal("13", axisX.GetValueFormat().FormatNumber(axisX.PixelToValue(52)));
			axisX.DataFormat.Decimals = 2;
			axisX.DataFormat.Culture = CultureInfo.InvariantCulture;
			Assert.Equal("13.00", axisX.GetValueFormat().FormatNumber(axisX.PixelToValue(52)));
			Assert.Equal("0", axisX.LabelsFormat.FormatNumber(axisX.PixelToValue(0)));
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

		// J35: the credits ball rolls in from the left on the banner's timer and is drawn where it has got to
		[Fact]
		public void CreditsBallRollsIntoViewOnItsTimer()
		{
			var ambient = new AxisTests.TestAmbient(new Rectangle(0, 0, 200, 200));
			using (var control = new Control { Size = new Size(200, 200) })
			using (var banner = new CreditsBanner(control, ambient, 0, 1))
			using (var bitmap = new Bitmap(200, 200))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				Func<int> inked = () =>
				{
					graphics.Clear(Color.White);
					banner.Draw(graphics);
					int count = 0;
					for (int x = 0; x < 200; x += 2)
						for (int y = 0; y < 200; y += 2)
							if (bitmap.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
								count++;
					return count;
				};
				Assert.Equal(0, inked());
				Assert.True(PumpUntil(() => inked() > 100, 5000));
			}
		}
	}
}
