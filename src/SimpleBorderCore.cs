using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Drawing shared by the border adornments: 3D edges, lines and the background inside a border.
	/// </summary>
	public static class SimpleBorderCore
	{
		/// <summary>
		/// Draws a two pixels wide raised or sunken edge on the given sides of r, shaded from color.
		/// When adjust is true, r is deflated to the area inside the edge.
		/// </summary>
		public static void DrawEdge(IGraphicsEx gx, ref Rectangle r, BorderCoreType type, BorderCoreFlag flags, Color color, bool adjust)
		{
			Color light = ControlPaint.Light(color);
			Color lightLight = ControlPaint.LightLight(color);
			Color dark = ControlPaint.Dark(color);
			Color darkDark = ControlPaint.DarkDark(color);
			Rectangle rc = r;

			// outer then inner line: top-left color, bottom-right color
			if (type == BorderCoreType.Sunken)
			{
				DrawEdgeLines(gx, ref rc, flags, dark, lightLight);
				DrawEdgeLines(gx, ref rc, flags, darkDark, light);
			}
			else
			{
				DrawEdgeLines(gx, ref rc, flags, light, darkDark);
				DrawEdgeLines(gx, ref rc, flags, lightLight, dark);
			}

			if (adjust)
				r = rc;
		}

		// Draws one line on each side in flags and deflates r by it
		private static void DrawEdgeLines(IGraphicsEx gx, ref Rectangle r, BorderCoreFlag flags, Color topLeft, Color bottomRight)
		{
			if (r.Width <= 0 || r.Height <= 0)
				return;

			int right = r.Right - 1;
			int bottom = r.Bottom - 1;
			Pen pen = new Pen(topLeft);
			if ((flags & BorderCoreFlag.Left) != 0)
				gx.DrawLine(pen, r.X, r.Y, r.X, bottom);
			if ((flags & BorderCoreFlag.Top) != 0)
				gx.DrawLine(pen, r.X, r.Y, right, r.Y);
			pen.Dispose();

			pen = new Pen(bottomRight);
			if ((flags & BorderCoreFlag.Right) != 0)
				gx.DrawLine(pen, right, r.Y, right, bottom);
			if ((flags & BorderCoreFlag.Bottom) != 0)
				gx.DrawLine(pen, r.X, bottom, right, bottom);
			pen.Dispose();

			if ((flags & BorderCoreFlag.Left) != 0)
			{
				r.X++;
				r.Width--;
			}
			if ((flags & BorderCoreFlag.Top) != 0)
			{
				r.Y++;
				r.Height--;
			}
			if ((flags & BorderCoreFlag.Right) != 0)
				r.Width--;
			if ((flags & BorderCoreFlag.Bottom) != 0)
				r.Height--;
		}

		/// <summary>
		/// Draws a one pixel line along the inside of r.
		/// </summary>
		internal static void DrawFrame(IGraphicsEx gx, Rectangle r, Color color)
		{
			if (r.Width <= 0 || r.Height <= 0 || color.A == 0)
				return;
			Pen pen = new Pen(color);
			gx.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
			pen.Dispose();
		}

		/// <summary>
		/// Draws the border of a docked bar (dock is the DockArea of the bar).
		/// </summary>
		internal static void DrawBarBorder(IGraphicsEx gx, Rectangle r, DockBorder border, int dock, Color color)
		{
			if (border == DockBorder.None || r.Width <= 0 || r.Height <= 0 || color.A == 0)
				return;

			if (border != DockBorder.Bottom)
			{
				DrawFrame(gx, r, color);
				return;
			}

			// a single line on the side of the bar that faces the chart
			Pen pen = new Pen(color);
			int right = r.Right - 1;
			int bottom = r.Bottom - 1;
			switch ((DockArea)dock)
			{
				case DockArea.Left:
					gx.DrawLine(pen, right, r.Y, right, bottom);
					break;
				case DockArea.Right:
					gx.DrawLine(pen, r.X, r.Y, r.X, bottom);
					break;
				case DockArea.Bottom:
					gx.DrawLine(pen, r.X, r.Y, right, r.Y);
					break;
				default:
					gx.DrawLine(pen, r.X, bottom, right, bottom);
					break;
			}
			pen.Dispose();
		}

		/// <summary>
		/// Paints the background inside a border: the background adornment of info, or its back color.
		/// </summary>
		internal static void FillBackground(IGraphicsEx gx, Rectangle r, ref AdornmentInfo info, ref PaintInfo paintInfo)
		{
			if (r.Width <= 0 || r.Height <= 0)
				return;

			IAdornment back = info.adornmentBack;
			if (back != null)
			{
				back.Draw(AdornmentItem.Background, gx, ref r, ref info, ref paintInfo);
				return;
			}

			if (info.clrBack.A == 0)
				return;
			Brush brush = new SolidBrush(info.clrBack);
			gx.FillRectangle(brush, r);
			brush.Dispose();
		}

		/// <summary>
		/// Offsets of the inside of a border of the given width for a bar docked at area.
		/// </summary>
		internal static void GetOffset(int width, DockArea area, out int offsetX, out int offsetY)
		{
			offsetX = 0;
			offsetY = 0;
			switch (area)
			{
				case DockArea.Left:
					offsetX = width;
					break;
				case DockArea.Right:
					offsetX = -width;
					break;
				case DockArea.Top:
					offsetY = width;
					break;
				case DockArea.Bottom:
					offsetY = -width;
					break;
			}
		}
	}
}
