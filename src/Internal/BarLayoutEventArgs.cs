/*
 * Carries one adornment's layout state: the constructor seeds the layout, full and draw rectangles
 * from one rectangle, and ApplyLayout later snapshots the working rectangle and lets the adornment
 * recalculate itself.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public sealed class BarLayoutEventArgs : EventArgs
	{
		public IAdornment m_adornment;
		public System.Drawing.Rectangle m_rect, m_rectBack, m_rectFull, m_rectDraw;
		public IGraphicsEx m_gx;
		public IAdornmentHost m_host;
		public System.Drawing.Rectangle m_rectLastBar, m_rectLastBarClient;
		public bool m_bCalcDraw, m_bFixDraw;
		public LayoutFlag m_flags;
		/// <summary>
		/// Although r is passed by ref, it is only read; both draw flags start true.
		/// </summary>
		public BarLayoutEventArgs(IAdornment adornment, IAdornmentHost host, ref System.Drawing.Rectangle r, IGraphicsEx gx, LayoutFlag flags)
		{
			this.m_adornment = adornment;
			this.m_host = host;
			this.m_rectDraw = r;
			this.m_rect = r;
			this.m_rectFull = r;
			this.m_gx = gx;
			this.m_bFixDraw = true;
			this.m_bCalcDraw = true;
			this.m_flags = flags;
		}
		internal void ApplyLayout()
		{
			// The snapshot is taken before RecalcLayout, so m_rectDraw keeps the pre-recalculation
			// value while m_rect may be changed through the ref argument.
			this.m_rectDraw = this.m_rect;
			this.m_bCalcDraw = false;
			if (this.m_bFixDraw && this.m_adornment != null)
			{
				System.Drawing.Rectangle rectangle = this.m_rect;
				this.m_adornment.RecalcLayout(AdornmentItem.Self, ref this.m_rect, ref rectangle, (int)Painting.Layout);
			}
		}
	}
}
