using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Windows.Forms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class OutputTests
	{
		// The frame paints for a control that is its client and adornment host; only Chart is one in the library
		sealed class FrameClient : Control, IFrameClient, IAdornmentHost
		{
			public Rectangle ClientArea;

			public void LayoutClient(BarLayoutEventArgs args, LayoutClientState layoutState) { }
			public void GetAdornmentInfo(ref AdornmentInfo info) { info.clrBack = Color.White; }
			public void PaintClient(PaintBar paint, IGraphicsEx gx, ref Rectangle r)
			{
				ClientArea = r;
				gx.FillRectangle(Brushes.Lime, r.X + r.Width / 2 - 2, r.Y + r.Height / 2 - 2, 4, 4);
			}
			bool IFrameAmbient.IsSerializing { get { return false; } }
			void IFrameAmbient.GetMargins(ref Size size, ref Size sizeBrowser) { }
			void IFrameAmbient.UpdateMargin(RepaintFlags flags) { }
			Font IAmbientDisplay.AmbientFont { get { return Font; } }
			Color IAmbientDisplay.GetElementColor(ElementColor index) { return Color.Black; }
			int IAmbientDisplay.LogicalToPhysical(int value) { return value; }
			void IAmbientDisplay.RecalcLayout() { }
			void IAmbientDisplay.Repaint() { }
			void IAmbientDisplay.ShowContextMenu(Point point, IUIObject uiel, bool constructOnly) { }
			IFrameAmbient IAdornmentHost.FrameAmbient { get { return this; } }
			void IAdornmentHost.DrawElement(IGraphicsEx graphics, AdornmentElement element, ref Rectangle rectangle) { }
			object IAdornmentHost.GetElementInfo(IGraphicsEx g, AdornmentElement element) { return null; }
			void IAdornmentHost.SetElementInfo(AdornmentElement element, object value) { }
			void IAdornmentHost.OnAdornmentDirty(bool flush, bool bMeasure) { }
			void IAdornmentHost.PaintBackground(ref PaintInfo pi, ref Rectangle bounds, DockBorder inflate) { }
			void IAdornmentHost.RecalcLayout(bool bMeasure) { }
		}

		[Fact]
		public void ExportedBitmapHasTheBorderTheBackgroundAndTheChartBody()
		{
			using (var client = new FrameClient())
			{
				var frame = new DockableFrame(client);
				frame.Border = new SimpleBorder { Color = Color.Blue };
				frame.Background = new GradientBackground(GradientType.LeftRight) { ColorFrom = Color.Red, ColorTo = Color.Yellow };
				using (Bitmap bitmap = frame.PaintToBitmap(new Size(60, 40), PaintBar.Background | PaintBar.Border | PaintBar.Export))
				{
					Assert.Equal(new Size(60, 40), bitmap.Size);
					Assert.Equal(new Rectangle(1, 1, 58, 38), client.ClientArea);
					Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
					Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(59, 39).ToArgb());
					Color left = bitmap.GetPixel(2, 20), right = bitmap.GetPixel(57, 20);
					Assert.True(left.R > 200 && left.G < 60, left.ToString());
					Assert.True(right.R > 200 && right.G > 200, right.ToString());
					Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(30, 20).ToArgb());
				}
			}
		}

		// Only the Chart implements IDataAmbient; this stand-in gives the text export its point labels and axes
		sealed class ExportAmbient : RealProxy
		{
			public readonly LabelCollection PointLabels = new LabelCollection();
			readonly AxisX axisX = new AxisX();
			readonly AxisY axisY = new AxisY();

			public ExportAmbient() : base(typeof(IDataAmbient))
			{
				AmbientUtils.SetAmbient(axisX, (IAmbient)GetTransparentProxy());
				AmbientUtils.SetAmbient(axisY, (IAmbient)GetTransparentProxy());
			}

			public override IMessage Invoke(IMessage message)
			{
				var call = (IMethodCallMessage)message;
				Type type = ((MethodInfo)call.MethodBase).ReturnType;
				object result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
				if (call.MethodName == "GetValuesLegend")
					result = PointLabels;
				else if (call.MethodName == "GetSeriesAxes")
					return new ReturnMessage(null, new object[] { call.Args[0], axisX, axisY }, 3, call.LogicalCallContext, call);
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		[Fact]
		public void DataIsExportedAsTabSeparatedRowsOfPoints()
		{
			var host = new ExportAmbient();
			host.PointLabels.AddRange(new[] { "Jan", "Feb" });
			var data = new DataValues((IDataAmbient)host.GetTransparentProxy());
			data[0, 0] = 1;
			data[1, 0] = 3;
			data[0, 1] = 2;
			data[1, 1] = DataValues.Hidden;
			var stream = new MemoryStream();
			data.ExportText(stream, new UnicodeEncoding(false, true), false);
			string text = new UnicodeEncoding().GetString(stream.ToArray()).TrimStart('\uFEFF');
			// values are written in the format of their axis; a hidden value leaves its cell empty
			Assert.Equal(string.Format("Jan\t1\t3{0}Feb\t2\t{0}", Environment.NewLine), text);

			data.X[0, 0] = 10;
			data.X[0, 1] = 20;
			stream = new MemoryStream();
			data.ExportText(stream, new UnicodeEncoding(false, false), true);
			Assert.StartsWith("Jan\t10\t1\t", new UnicodeEncoding().GetString(stream.ToArray()));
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
