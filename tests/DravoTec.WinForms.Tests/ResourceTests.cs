using System.Drawing;
using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using DravoTec.WinForms.Internal.UI;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class ResourceTests
	{
		[Fact]
		public void StringTableHasTheTextsTheCodeAsksFor()
		{
			foreach (string key in new[] { "ErrInvalidSeries", "ErrAttrCode", "InvalidFileFormat", "InvalidFileVersion", "LicExpired", "LicInvalid", "LicError", "General", "Series", "NoData", "ExportFilter" })
				Assert.False(string.IsNullOrEmpty(Chart.GetResourceString(key)), key);
			Assert.Contains("MyType", Chart.FormatResource("ErrSerializeClass", "MyType"));

			// a user interface culture with no translation falls back to the neutral table
			CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
			try
			{
				Assert.False(string.IsNullOrEmpty(Chart.GetResourceString("NoData")));
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = saved;
			}
		}

		[Fact]
		public void ImagesAndCursorLoadUnderTheNamesTheCodeUses()
		{
			using (var cursor = new Cursor(typeof(ChartSurface), "Res.ZoomCursor.ico"))
				Assert.NotEqual(System.IntPtr.Zero, cursor.Handle);
			using (var check = new Bitmap(typeof(Chart), "Res.Check.png"))
				Assert.True(check.Width > 0);
			foreach (string name in new[] { "Rotate.png", "RotateBalls.png", "Watermark.png", "Logo.png" })
				Assert.IsType<Bitmap>(Chart.GetResourceObject(name, true));
			Assert.Null(Chart.GetResourceObject("NoSuch.png", true));
			Assert.Throws<MissingManifestResourceException>(() => Chart.GetResourceObject("NoSuch.png", false));
		}

		[Fact]
		public void DialogPageLayoutIsReadThroughTheOptimizedResourceSet()
		{
			ResourceSet resources = Chart.CreateResourceManager("UI.GeneralPage", typeof(ResourceSetOptimized)).GetResourceSet(CultureInfo.InvariantCulture, true, true);
			var lookup = new ResourceLookup(resources, typeof(ChartSettingsPanel));
			Label label = SettingsDialog.CreateLabel(lookup, "lbAxes");
			Assert.Equal("Axes:", label.Text);
			Assert.Equal(new Point(8, 20), label.Location);
			CheckBox check = SettingsDialog.CreateCheckBox(lookup, "check3D");
			Assert.Equal("3D view", check.Text);
		}

		// a chart's culture and string table go with its file: a de-DE chart saved as XML loads its numbers in an
		// invariant chart, which takes the culture and the overridden message (Binary carries the table too)
		[Fact]
		public void CultureAndStringTableTravelWithTheFile()
		{
			using (var host = new ChartForm())
			{
				Chart saved = host.Chart;
				saved.Data.Series = 1;
				saved.Data.Points = 2;
				saved.Data[0, 0] = 1234.5;
				saved.Culture = new CultureInfo("de-DE");
				saved.SetMessageText("InvalidFileFormat", "Keine Diagrammdatei.");
				foreach (FileFormat format in new[] { FileFormat.Xml, FileFormat.Binary })
					using (var other = new ChartForm())
					{
						Chart chart = other.Chart;
						var stream = new MemoryStream();
						saved.Export(format, stream);
						stream.Position = 0;
						chart.Import(format, stream);
						Assert.Equal(1234.5, chart.Data[0, 0]);
						Assert.Equal("de-DE", chart.Culture.Name);
						var garbage = new MemoryStream(new byte[] { 88, 88, 88, 88 });
						Assert.Equal("Keine Diagrammdatei.", Assert.Throws<FormatException>(() => chart.Import(FileFormat.Binary, garbage)).Message);
					}
			}
		}
	}
}
