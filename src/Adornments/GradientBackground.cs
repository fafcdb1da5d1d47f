using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// A background that fills its area with a linear gradient between two colors.
	/// </summary>
	public class GradientBackground : IAdornment, IPersistable
	{
		private IAdornmentHost m_host;
		private GradientType m_type;
		private AmbientColor m_colorFrom;
		private AmbientColor m_colorTo;

		/// <summary>
		/// Initializes a new instance of the GradientBackground class with a left to right gradient.
		/// </summary>
		public GradientBackground()
			: this(GradientType.LeftRight)
		{
		}

		/// <summary>
		/// Initializes a new instance of the GradientBackground class with the given direction. The colors go
		/// from the background color to the plot area color of the palette unless they are set.
		/// </summary>
		public GradientBackground(GradientType type)
		{
			m_type = type;
			m_colorFrom = new AmbientColor(ElementColor.Background);
			m_colorTo = new AmbientColor(ElementColor.PlotAreaColor);
		}

		/// <summary>
		/// Gets or sets the direction of the gradient.
		/// </summary>
		public GradientType Type
		{
			get { return m_type; }
			set
			{
				m_type = value;
				SetDirty();
			}
		}

		/// <summary>
		/// Gets or sets the color the gradient starts with.
		/// </summary>
		public Color ColorFrom
		{
			get { return m_colorFrom.Get(Ambient); }
			set
			{
				m_colorFrom.Set(value);
				SetDirty();
			}
		}

		/// <summary>
		/// Gets or sets the color the gradient ends with.
		/// </summary>
		public Color ColorTo
		{
			get { return m_colorTo.Get(Ambient); }
			set
			{
				m_colorTo.Set(value);
				SetDirty();
			}
		}

		public bool ShouldSerializeColorFrom()
		{
			return !m_colorFrom.IsFromAmbient;
		}

		public bool ShouldSerializeColorTo()
		{
			return !m_colorTo.IsFromAmbient;
		}

		private IAmbientDisplay Ambient
		{
			get { return m_host != null ? m_host.FrameAmbient : null; }
		}

		private void SetDirty()
		{
			if (m_host != null)
				m_host.OnAdornmentDirty(false, false);
		}

		// Brush for the gradient over area (the whole background, of which a part may be filled)
		private Brush CreateBrush(Rectangle area, Color from, Color to)
		{
			if (area.Width <= 0 || area.Height <= 0 || from == to)
				return new SolidBrush(from);
			return new LinearGradientBrush(area, from, to, (LinearGradientMode)m_type);
		}

		Color IAdornment.Color
		{
			get { return ColorFrom; }
			set { ColorFrom = value; }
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
			// A background is painted behind the contents and takes no room of its own
		}

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea area, out int offsetX, out int offsetY)
		{
			offsetX = 0;
			offsetY = 0;
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx graphics, ref Rectangle bounds, ref AdornmentInfo info, ref PaintInfo paintInfo)
		{
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return AdornmentFlags.None;

			// The gradient spans the background area of the frame when it is given, else the painted area
			Rectangle area = info.rBack.IsEmpty ? bounds : info.rBack;

			Brush brush = CreateBrush(area, ColorFrom, ColorTo);
			graphics.FillRectangle(brush, bounds);
			brush.Dispose();
			return AdornmentFlags.NoBackground;
		}

		void IAdornment.Draw(Graphics graphics, Rectangle bounds, Color color)
		{
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return;
			Brush brush = CreateBrush(bounds, color.IsEmpty ? ColorFrom : color, ColorTo);
			graphics.FillRectangle(brush, bounds);
			brush.Dispose();
		}

		void IDisposable.Dispose()
		{
			m_host = null;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			m_type = (GradientType)persist.Serialize("Type", m_type, GradientType.LeftRight);
			m_colorFrom.Serialize("ColorFrom", persist);
			m_colorTo.Serialize("ColorTo", persist);
		}
	}
}
