using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// A border made of a single line around the chart; docked bars are laid out inside it.
	/// It is also the border used when printing or exporting with a border that does not cover its area.
	/// </summary>
	public class SimpleBorder : IAdornment, IPersistable
	{
		private const int LineWidth = 1;
		private IAdornmentHost m_host;
		private AmbientColor m_color;

		/// <summary>
		/// Initializes a new instance of the SimpleBorder class, drawn with the border color of the palette.
		/// </summary>
		public SimpleBorder()
		{
			m_color = new AmbientColor(ElementColor.Border);
		}

		/// <summary>
		/// Gets or sets the color of the line.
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

		private IAmbientDisplay Ambient
		{
			get { return m_host != null ? m_host.FrameAmbient : null; }
		}

		AdornmentFlags IAdornment.Flags
		{
			get { return AdornmentFlags.IsLineBorder | AdornmentFlags.CoversAll; }
		}

		IAdornmentHost IAdornment.Host
		{
			get { return m_host; }
			set { m_host = value; }
		}

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle bounds, ref Rectangle inner, int flags)
		{
			// A background needs no room; every border item takes the width of the line on each side
			if (item == AdornmentItem.Background)
				return;
			bounds.Inflate(-LineWidth, -LineWidth);
			if (item == AdornmentItem.Border)
				inner = bounds;
		}

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea area, out int offsetX, out int offsetY)
		{
			SimpleBorderCore.GetOffset(LineWidth, area, out offsetX, out offsetY);
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx graphics, ref Rectangle bounds, ref AdornmentInfo info, ref PaintInfo paintInfo)
		{
			Color color = Color;
			Rectangle inside = bounds;
			inside.Inflate(-LineWidth, -LineWidth);

			switch (item)
			{
				case AdornmentItem.Background:
					SimpleBorderCore.FillBackground(graphics, bounds, ref info, ref paintInfo);
					return AdornmentFlags.None;

				case AdornmentItem.Extents:
				case AdornmentItem.CompactExtents:
					if (!info.bNoBack)
						SimpleBorderCore.FillBackground(graphics, inside, ref info, ref paintInfo);
					if (!info.bNoAdornment)
						SimpleBorderCore.DrawBarBorder(graphics, bounds, info.dockBorder, info.nParam, color);
					break;

				default:
					if (!info.bNoBack)
						SimpleBorderCore.FillBackground(graphics, inside, ref info, ref paintInfo);
					if (!info.bNoAdornment)
						SimpleBorderCore.DrawFrame(graphics, bounds, color);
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
			Pen pen = new Pen(color);
			graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
			pen.Dispose();
		}

		void IDisposable.Dispose()
		{
			m_host = null;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			m_color.Serialize("Color", persist);
		}
	}
}
