using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// A decorative frame drawn around the chart contents, with the background painted inside it.
	/// The look is chosen with <see cref="ImageBorderType"/>; it is drawn with lines and edges in the border color.
	/// </summary>
	public class ImageBorder : IAdornment, IPersistable
	{
		private const int BarLineWidth = 1;
		private IAdornmentHost m_host;
		private ImageBorderType m_type;
		private AmbientColor m_color;

		/// <summary>
		/// Initializes a new instance of the ImageBorder class with a plain frame.
		/// </summary>
		public ImageBorder()
			: this(ImageBorderType.Unknown)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ImageBorder class with the given look.
		/// </summary>
		public ImageBorder(ImageBorderType type)
		{
			m_type = type;
			m_color = new AmbientColor(ElementColor.Border);
		}

		/// <summary>
		/// Gets or sets the look of the frame.
		/// </summary>
		public ImageBorderType Type
		{
			get { return m_type; }
			set
			{
				m_type = value;
				if (m_host != null)
					m_host.OnAdornmentDirty(true, true);
			}
		}

		/// <summary>
		/// Gets or sets the color of the frame.
		/// </summary>
		public Color Color
		{
			get { return m_color.Get(Ambient); }
			set
			{
				m_color.Set(value);
				if (m_host != null)
					m_host.OnAdornmentDirty(false, false);
			}
		}

		public bool ShouldSerializeColor()
		{
			return !m_color.IsFromAmbient;
		}

		private IAmbientDisplay Ambient
		{
			get { return m_host != null ? m_host.FrameAmbient : null; }
		}

		/// <summary>
		/// Width of the frame on each side, in pixels.
		/// </summary>
		private int FrameWidth
		{
			get { return m_type == ImageBorderType.DravoTec6 ? 6 : 1; }
		}

		// Draws the frame inside r
		private void DrawFrame(IGraphicsEx gx, Rectangle r, Color color)
		{
			if (m_type != ImageBorderType.DravoTec6)
			{
				SimpleBorderCore.DrawFrame(gx, r, color);
				return;
			}

			// dark outline, a band of a lighter shade, and a sunken edge around the inside
			Rectangle band = r;
			band.Inflate(-1, -1);
			Brush brush = new SolidBrush(ControlPaint.Light(color));
			int width = FrameWidth - 1;
			gx.FillRectangle(brush, new Rectangle(band.X, band.Y, band.Width, width));
			gx.FillRectangle(brush, new Rectangle(band.X, band.Bottom - width, band.Width, width));
			gx.FillRectangle(brush, new Rectangle(band.X, band.Y, width, band.Height));
			gx.FillRectangle(brush, new Rectangle(band.Right - width, band.Y, width, band.Height));
			brush.Dispose();
			SimpleBorderCore.DrawFrame(gx, r, ControlPaint.Dark(color));

			Rectangle edge = r;
			edge.Inflate(-(FrameWidth - 2), -(FrameWidth - 2));
			SimpleBorderCore.DrawEdge(gx, ref edge, BorderCoreType.Sunken, BorderCoreFlag.Rect, color, false);
		}

		AdornmentFlags IAdornment.Flags
		{
			get { return AdornmentFlags.CoversAll; }
		}

		IAdornmentHost IAdornment.Host
		{
			get { return m_host; }
			set { m_host = value; }
		}

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle bounds, ref Rectangle inner, int flags)
		{
			int width = FrameWidth;
			switch (item)
			{
				case AdornmentItem.Background:
					return;

				case AdornmentItem.Border:
					// the frame is drawn around the area the bars leave (Self); the background covers
					// the whole frame. When the bars do not define that area (printing) the frame
					// goes around the outside
					inner = bounds;
					if (flags != (int)Painting.Print)
						return;
					break;

				case AdornmentItem.Extents:
				case AdornmentItem.CompactExtents:
					width = BarLineWidth;
					break;
			}
			bounds.Inflate(-width, -width);
		}

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea area, out int offsetX, out int offsetY)
		{
			SimpleBorderCore.GetOffset(FrameWidth, area, out offsetX, out offsetY);
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx graphics, ref Rectangle bounds, ref AdornmentInfo info, ref PaintInfo paintInfo)
		{
			Color color = Color;
			Rectangle inside = bounds;

			switch (item)
			{
				case AdornmentItem.Background:
					SimpleBorderCore.FillBackground(graphics, bounds, ref info, ref paintInfo);
					return AdornmentFlags.None;

				case AdornmentItem.Extents:
				case AdornmentItem.CompactExtents:
					inside.Inflate(-BarLineWidth, -BarLineWidth);
					if (!info.bNoBack)
						SimpleBorderCore.FillBackground(graphics, inside, ref info, ref paintInfo);
					if (!info.bNoAdornment)
						SimpleBorderCore.DrawBarBorder(graphics, bounds, info.dockBorder, info.nParam, color);
					break;

				default:
					inside.Inflate(-FrameWidth, -FrameWidth);
					if (!info.bNoBack)
						SimpleBorderCore.FillBackground(graphics, inside, ref info, ref paintInfo);
					if (!info.bNoAdornment)
						DrawFrame(graphics, bounds, color);
					break;
			}
			return info.bNoBack ? AdornmentFlags.None : AdornmentFlags.NoBackground;
		}

		void IAdornment.Draw(Graphics graphics, Rectangle bounds, Color color)
		{
			if (color.IsEmpty)
				color = Color;
			if (color.A == 0 || bounds.Width <= 0 || bounds.Height <= 0)
				return;
			Pen pen = new Pen(color, FrameWidth);
			pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
			graphics.DrawRectangle(pen, bounds);
			pen.Dispose();
		}

		void IDisposable.Dispose()
		{
			m_host = null;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			m_type = (ImageBorderType)persist.Serialize("Type", m_type, ImageBorderType.Unknown);
			m_color.Serialize("Color", persist);
		}
	}
}
