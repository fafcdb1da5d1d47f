using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using DravoTec.WinForms;

namespace DravoTec.WinForms.Internal {
	/// <summary>
	/// Drawing surface used by every painter of the chart: a <see cref="System.Drawing.Graphics"/> with integer
	/// coordinates, smoothing driven by <see cref="SmoothFlags"/>, rotated text and the object being painted.
	/// </summary>
	public interface IGraphicsEx: IDisposable {
		/// <summary>Underlying GDI+ surface.</summary>
		Graphics Graphics { get; }
		/// <summary>Optional capabilities of the surface.</summary>
		GraphicsExCaps Caps { get; }
		/// <summary>Smoothing applied to the next drawing operations.</summary>
		SmoothFlags Smooth { get; set; }
		/// <summary>Object the next drawing operations belong to (used to map painted areas back to objects).</summary>
		object CurrentObject { get; set; }
		Region Clip { get; set; }
		Matrix Transform { get; set; }

		void DrawArc(Pen pen, int x, int y, int width, int height, double startAngle, double sweepAngle);
		void DrawCurve(Pen pen, Point[] points, int offset, int numberOfSegments, float tension);
		void DrawEllipse(Pen pen, int x, int y, int width, int height);
		void DrawImage(Image image, RectangleF rect);
		void DrawImage(Image image, int x, int y);
		void DrawImage(Bitmap bitmap, int x, int y, Rectangle srcRect);
		void DrawImage(Image image, Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit srcUnit, ImageAttributes imageAttributes);
		void DrawLine(Pen pen, int x1, int y1, int x2, int y2);
		void DrawPath(Pen pen, GraphicsPath path);
		void DrawPolygon(Pen pen, Point[] points);
		void DrawPolygonBorder(Pen pen, Point[] points);
		void DrawRectangle(Pen pen, Rectangle rect);
		void DrawRectangle(Pen pen, int x, int y, int width, int height);
		void DrawString(string s, Font font, Brush brush, RectangleF layoutRectangle, StringFormat format);
		void DrawString(string s, Font font, Brush brush, Rectangle layoutRectangle, StringFormat format);
		void DrawString(string s, Font font, Brush brush, float x, float y, StringFormat format);
		void DrawStringAngle(string s, Font font, Brush brush, Point point, StringFormat format, float angle);
		void DrawStringAngle(string s, Font font, Brush brush, Rectangle layoutRectangle, StringFormat format, float angle);
		void DrawStringAngle(string s, Font font, Brush brush, Rectangle layoutRectangle, StringFormat format, float angle, Point center);
		void FillEllipse(Brush brush, int x, int y, int width, int height);
		void FillPath(Brush brush, GraphicsPath path);
		void FillPie(Brush brush, Rectangle rect, double startAngle, double sweepAngle);
		void FillPolygon(Brush brush, Point[] points);
		void FillRectangle(Brush brush, Rectangle rect);
		void FillRectangle(Brush brush, int x, int y, int width, int height);
		/// <summary>Line spacing of <paramref name="font"/> on this surface, in pixels.</summary>
		float GetFontHeight(Font font);
		SizeF MeasureString(string s, Font font);
		/// <summary>Marks the drawing that follows as the toolbar button of command <paramref name="commandId"/>.</summary>
		void RenderToolBarCommand(int commandId, IUIObject uiObject, Rectangle bounds);
	}
}
