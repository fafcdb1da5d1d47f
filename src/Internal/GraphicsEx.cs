using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using DravoTec.WinForms;

namespace DravoTec.WinForms.Internal {
	/// <summary>
	/// <see cref="IGraphicsEx"/> over a <see cref="System.Drawing.Graphics"/>.
	/// </summary>
	/// <remarks>
	/// An owned surface (<c>GraphicsEx(g)</c>, <c>GraphicsEx(g, true)</c>) is disposed with this object; a borrowed one
	/// (<c>GraphicsEx(e.Graphics, false)</c>) is left alive and gets back the state it had when it was wrapped.
	/// Without a surface (<c>GraphicsEx(null)</c>) a one pixel bitmap is used, so that measuring still works.
	/// </remarks>
	public class GraphicsEx: IGraphicsEx, IDisposable {
		Graphics graphics;
		bool ownGraphics;
		GraphicsState savedState;
		Bitmap measureBitmap;
		SmoothFlags smooth;
		object currentObject;

		public GraphicsEx(Graphics graphics): this(graphics, true) {
		}
		public GraphicsEx(Graphics graphics, bool ownGraphics) {
			if (graphics==null) {
				measureBitmap = new Bitmap(1, 1);
				graphics = System.Drawing.Graphics.FromImage(measureBitmap);
				ownGraphics = true;
			}
			this.graphics = graphics;
			this.ownGraphics = ownGraphics;
			if (!ownGraphics)
				savedState = graphics.Save();
		}
		public void Dispose() {
			if (graphics==null)
				return;
			if (ownGraphics) graphics.Dispose();
			else graphics.Restore(savedState);
			graphics = null;
			if (measureBitmap!=null) {
				measureBitmap.Dispose();
				measureBitmap = null;
			}
		}

		#region Properties
		public Graphics Graphics {
			get { return graphics; }
		}
		public GraphicsExCaps Caps {
			get {
				GraphicsExCaps caps = GraphicsExCaps.LineCap;
				if ((smooth & SmoothFlags.Graphics)!=0) caps |= GraphicsExCaps.AntiAliasing;
				return caps;
			}
		}
		public SmoothFlags Smooth {
			get { return smooth; }
			set {
				smooth = value;
				graphics.TextRenderingHint = ((value & SmoothFlags.Text)!=0) ? TextRenderingHint.AntiAliasGridFit : TextRenderingHint.SingleBitPerPixelGridFit;
				bool lowQuality = (value & SmoothFlags.LowQuality)!=0;
				if ((value & SmoothFlags.PixelOffsetMode)!=0) graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
				else graphics.PixelOffsetMode = lowQuality ? PixelOffsetMode.HighSpeed : PixelOffsetMode.Default;
				graphics.CompositingQuality = lowQuality ? CompositingQuality.HighSpeed : CompositingQuality.Default;
				graphics.InterpolationMode = lowQuality ? InterpolationMode.Low : InterpolationMode.Default;
				graphics.SmoothingMode = GetSmoothingMode(SmoothFlags.Smooth);
			}
		}
		public object CurrentObject {
			get { return currentObject; }
			set { currentObject = value; }
		}
		public Region Clip {
			get { return graphics.Clip; }
			set {
				if (value==null) graphics.ResetClip();
				else graphics.Clip = value;
			}
		}
		public Matrix Transform {
			get { return graphics.Transform; }
			set {
				if (value==null) graphics.ResetTransform();
				else graphics.Transform = value;
			}
		}
		#endregion

		#region Smoothing
		// Smoothing mode for an operation of the given kind (SmoothFlags.Graphics for outlines, SmoothFlags.Fill for fills)
		SmoothingMode GetSmoothingMode(SmoothFlags kind) {
			if ((smooth & kind)==0)
				return SmoothingMode.None;
			if ((smooth & (SmoothFlags.SmoothingMode | SmoothFlags.LowQuality))==SmoothFlags.SmoothingMode)
				return SmoothingMode.HighQuality;
			return SmoothingMode.AntiAlias;
		}
		void Prepare(SmoothFlags kind) {
			SmoothingMode mode = GetSmoothingMode(kind);
			if (graphics.SmoothingMode!=mode) graphics.SmoothingMode = mode;
		}
		#endregion

		#region Lines and outlines
		public void DrawArc(Pen pen, int x, int y, int width, int height, double startAngle, double sweepAngle) {
			if (width<=0 || height<=0) return;
			Prepare(SmoothFlags.Graphics);
			graphics.DrawArc(pen, x, y, width, height, (float)startAngle, (float)sweepAngle);
		}
		public void DrawCurve(Pen pen, Point[] points, int offset, int numberOfSegments, float tension) {
			if (points==null || numberOfSegments<=0) return;
			Prepare(SmoothFlags.Graphics);
			graphics.DrawCurve(pen, points, offset, numberOfSegments, tension);
		}
		public void DrawEllipse(Pen pen, int x, int y, int width, int height) {
			Prepare(SmoothFlags.Graphics);
			graphics.DrawEllipse(pen, x, y, width, height);
		}
		public void DrawLine(Pen pen, int x1, int y1, int x2, int y2) {
			Prepare(SmoothFlags.Graphics);
			graphics.DrawLine(pen, x1, y1, x2, y2);
		}
		public void DrawPath(Pen pen, GraphicsPath path) {
			Prepare(SmoothFlags.Graphics);
			graphics.DrawPath(pen, path);
		}
		public void DrawPolygon(Pen pen, Point[] points) {
			Prepare(SmoothFlags.Graphics);
			DrawOutline(pen, points);
		}
		/// <summary>
		/// Draws the outline of a filled polygon, smoothed as fills are so that it covers the edge of the fill.
		/// </summary>
		public void DrawPolygonBorder(Pen pen, Point[] points) {
			Prepare(SmoothFlags.Fill);
			DrawOutline(pen, points);
		}
		void DrawOutline(Pen pen, Point[] points) {
			if (points==null || points.Length<2) return;
			if (points.Length==2) graphics.DrawLine(pen, points[0], points[1]);
			else graphics.DrawPolygon(pen, points);
		}
		public void DrawRectangle(Pen pen, Rectangle rect) {
			DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
		}
		public void DrawRectangle(Pen pen, int x, int y, int width, int height) {
			Prepare(SmoothFlags.Graphics);
			graphics.DrawRectangle(pen, x, y, width, height);
		}
		#endregion

		#region Fills
		public void FillEllipse(Brush brush, int x, int y, int width, int height) {
			Prepare(SmoothFlags.Fill);
			graphics.FillEllipse(brush, x, y, width, height);
		}
		public void FillPath(Brush brush, GraphicsPath path) {
			Prepare(SmoothFlags.Fill);
			graphics.FillPath(brush, path);
		}
		public void FillPie(Brush brush, Rectangle rect, double startAngle, double sweepAngle) {
			if (rect.Width<=0 || rect.Height<=0) return;
			Prepare(SmoothFlags.Fill);
			graphics.FillPie(brush, rect, (float)startAngle, (float)sweepAngle);
		}
		public void FillPolygon(Brush brush, Point[] points) {
			if (points==null || points.Length<3) return;
			Prepare(SmoothFlags.Fill);
			graphics.FillPolygon(brush, points);
		}
		public void FillRectangle(Brush brush, Rectangle rect) {
			FillRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height);
		}
		public void FillRectangle(Brush brush, int x, int y, int width, int height) {
			if (width<=0 || height<=0) return;
			Prepare(SmoothFlags.Fill);
			graphics.FillRectangle(brush, x, y, width, height);
		}
		#endregion

		#region Images
		public void DrawImage(Image image, RectangleF rect) {
			graphics.DrawImage(image, rect);
		}
		public void DrawImage(Image image, int x, int y) {
			graphics.DrawImage(image, x, y);
		}
		public void DrawImage(Bitmap bitmap, int x, int y, Rectangle srcRect) {
			graphics.DrawImage(bitmap, x, y, srcRect, GraphicsUnit.Pixel);
		}
		public void DrawImage(Image image, Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit srcUnit, ImageAttributes imageAttributes) {
			graphics.DrawImage(image, destRect, srcX, srcY, srcWidth, srcHeight, srcUnit, imageAttributes);
		}
		#endregion

		#region Text
		public void DrawString(string s, Font font, Brush brush, RectangleF layoutRectangle, StringFormat format) {
			graphics.DrawString(s, font, brush, layoutRectangle, format);
		}
		public void DrawString(string s, Font font, Brush brush, Rectangle layoutRectangle, StringFormat format) {
			graphics.DrawString(s, font, brush, (RectangleF)layoutRectangle, format);
		}
		public void DrawString(string s, Font font, Brush brush, float x, float y, StringFormat format) {
			graphics.DrawString(s, font, brush, x, y, format);
		}
		/// <summary>
		/// Draws text placed at <paramref name="point"/> (as <paramref name="format"/> aligns it) and turned by
		/// <paramref name="angle"/> degrees (clockwise) around that point.
		/// </summary>
		public void DrawStringAngle(string s, Font font, Brush brush, Point point, StringFormat format, float angle) {
			if (angle==0) {
				graphics.DrawString(s, font, brush, point.X, point.Y, format);
				return;
			}
			GraphicsState state = graphics.Save();
			graphics.TranslateTransform(point.X, point.Y);
			graphics.RotateTransform(angle);
			graphics.DrawString(s, font, brush, 0, 0, format);
			graphics.Restore(state);
		}
		/// <summary>
		/// Draws text in <paramref name="layoutRectangle"/> turned by <paramref name="angle"/> degrees around the
		/// point of the rectangle the text is aligned to (a corner, the middle of a side or the center).
		/// </summary>
		public void DrawStringAngle(string s, Font font, Brush brush, Rectangle layoutRectangle, StringFormat format, float angle) {
			Point anchor = new Point(AlignedPosition(layoutRectangle.Left, layoutRectangle.Right, format==null ? StringAlignment.Near : format.Alignment),
				AlignedPosition(layoutRectangle.Top, layoutRectangle.Bottom, format==null ? StringAlignment.Near : format.LineAlignment));
			DrawStringAngle(s, font, brush, layoutRectangle, format, angle, anchor);
		}
		static int AlignedPosition(int near, int far, StringAlignment alignment) {
			switch (alignment) {
				case StringAlignment.Center:
					return (near+far)/2;
				case StringAlignment.Far:
					return far;
			}
			return near;
		}
		/// <summary>
		/// Draws text in <paramref name="layoutRectangle"/> turned by <paramref name="angle"/> degrees around <paramref name="center"/>.
		/// </summary>
		public void DrawStringAngle(string s, Font font, Brush brush, Rectangle layoutRectangle, StringFormat format, float angle, Point center) {
			if (angle==0) {
				graphics.DrawString(s, font, brush, (RectangleF)layoutRectangle, format);
				return;
			}
			GraphicsState state = graphics.Save();
			graphics.TranslateTransform(center.X, center.Y);
			graphics.RotateTransform(angle);
			layoutRectangle.Offset(-center.X, -center.Y);
			graphics.DrawString(s, font, brush, (RectangleF)layoutRectangle, format);
			graphics.Restore(state);
		}
		public float GetFontHeight(Font font) {
			return font.GetHeight(graphics);
		}
		public SizeF MeasureString(string s, Font font) {
			if (string.IsNullOrEmpty(s)) return SizeF.Empty;
			return graphics.MeasureString(s, font);
		}
		#endregion

		public void RenderToolBarCommand(int commandId, IUIObject uiObject, Rectangle bounds) {
			currentObject = (uiObject!=null) ? (object)uiObject : (object)commandId;
		}
	}
}
