using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Small helpers shared by the layout, painting and persistence code.
	/// </summary>
	internal static class LayoutHelper
	{
		#region Arithmetic and swapping

		public static int MulDiv(int number, int numerator, int denominator)
		{
			return AdornmentPainter.MulDiv(number, numerator, denominator);
		}

		public static void Swap(ref int a, ref int b)
		{
			AdornmentPainter.Swap(ref a, ref b);
		}

		public static void SwapInts(ref int first, ref int second)
		{
			AdornmentPainter.Swap(ref first, ref second);
		}

		public static void Swap(ref Point first, ref Point second)
		{
			Point temp = first;
			first = second;
			second = temp;
		}

		/// <summary>
		/// Grows <paramref name="maxSize"/> so that it also holds <paramref name="size"/>.
		/// </summary>
		public static void GrowToFit(Size size, ref Size maxSize)
		{
			maxSize.Width = Math.Max(maxSize.Width, size.Width);
			maxSize.Height = Math.Max(maxSize.Height, size.Height);
		}

		#endregion

		#region Dates

		public static double DateTimeToDouble(DateTime date)
		{
			return AdornmentPainter.MakeDateTime(date);
		}

		public static DateTime DoubleToDateTime(double value)
		{
			return AdornmentPainter.DoubleToDate(value);
		}

		public static double DateToDouble(DateTime date)
		{
			return AdornmentPainter.MakeDateTime(date);
		}

		#endregion

		#region Persistence

		public static uint SerializeStyleBit(IPersistBase persist, string name, uint bits, uint bit, bool defaultValue, bool positive)
		{
			return AdornmentPainter.SerializeFlags(persist, name, bits, bit, defaultValue, positive);
		}

		public static uint Flag(IPersistBase persist, string name, uint bits, uint bit, bool defaultValue, bool positive)
		{
			return SerializeStyleBit(persist, name, bits, bit, defaultValue, positive);
		}

		public static uint SerializeBit(IPersistBase persist, string name, uint bits, uint bit, bool defaultValue, bool positive)
		{
			return SerializeStyleBit(persist, name, bits, bit, defaultValue, positive);
		}

		#endregion

		#region Resources

		public static void SafeDispose(object obj)
		{
			AdornmentPainter.DisposeObject(obj);
		}

		public static void SetNull(ref Font font, bool dispose)
		{
			AdornmentPainter.Dispose(ref font, dispose);
		}

		/// <summary>
		/// Creates a graphics object to measure text when no paint is in progress.
		/// The caller disposes it.
		/// </summary>
		public static IGraphicsEx CreateGraphics(IAmbient ambient)
		{
			// without a Graphics, GraphicsEx measures on a bitmap of its own
			IGraphicsEx gx = new GraphicsEx(null);
			if (ambient != null)
				ambient.PrepareGraphics(gx);
			return gx;
		}

		#endregion

		#region Colors and fonts

		public static Color GetAlphaColor(int alpha, Color color)
		{
			return Color.FromArgb(Math.Max(0, Math.Min(255, alpha)), color);
		}

		/// <summary>
		/// Gets the colors of an edit box over a cell of <paramref name="backColor"/>:
		/// the fill (the cell color) and a text color that contrasts with it.
		/// </summary>
		public static void GetEditColors(Color backColor, out Color fillColor, out Color textColor)
		{
			fillColor = backColor;
			textColor = backColor.GetBrightness() < 0.5f ? Color.White : Color.Black;
		}

		public static Font ShowFontDialog(Font font, ref bool handled)
		{
			return AdornmentPainter.ShowFontDialog(font, ref handled);
		}

		#endregion

		#region Layout

		public static bool IsVertical(DockArea dock)
		{
			return AdornmentPainter.IsVertical(dock);
		}

		public static bool IsHorizontalDock(DockArea dock)
		{
			return AdornmentPainter.IsHorizontalDock(dock);
		}

		/// <summary>
		/// Widens the margin of a custom grid line label: the sides named in <paramref name="used"/>
		/// (left, top, right, bottom as X, Y, Width, Height) get <paramref name="size"/>.
		/// </summary>
		public static void AutoAdjustLabelBounds(ref Rectangle bounds, RepaintFlags used, int size)
		{
			if ((used & RepaintFlags.LeftMargin) != 0)
				bounds.X = Math.Max(bounds.X, size);
			if ((used & RepaintFlags.TopMargin) != 0)
				bounds.Y = Math.Max(bounds.Y, size);
			if ((used & RepaintFlags.RightMargin) != 0)
				bounds.Width = Math.Max(bounds.Width, size);
			if ((used & RepaintFlags.BottomMargin) != 0)
				bounds.Height = Math.Max(bounds.Height, size);
		}

		/// <summary>
		/// Scrolls the area <paramref name="rect"/> of the surface by (<paramref name="dx"/>, <paramref name="dy"/>).
		/// The bits are not moved: the area is repainted, which gives the same picture.
		/// </summary>
		public static void ScrollArea(ChartSurface surface, int dx, int dy, Rectangle rect, RedrawMode mode)
		{
			if ((dx == 0 && dy == 0) || rect.IsEmpty)
				return;
			if ((mode & RedrawMode.Invalidate) != 0)
				surface.Invalidate(rect);
			else
				surface.Refresh();
		}

		#endregion

		#region Mouse

		/// <summary>
		/// The mouse gesture that shows the credits: a right click with Ctrl, Shift and Alt held down.
		/// </summary>
		public static bool a(MouseEventArgs e)
		{
			return e.Button == MouseButtons.Right && Control.ModifierKeys == (Keys.Control | Keys.Shift | Keys.Alt);
		}

		/// <summary>
		/// The number of clicks of a mouse-down: 1 for a single click, 2 for a double click.
		/// </summary>
		public static int ClickCount(MouseEventArgs e)
		{
			return e.Clicks;
		}

		#endregion
	}
}
