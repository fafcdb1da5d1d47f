using System.Drawing;
using System.Globalization;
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
	}
}
