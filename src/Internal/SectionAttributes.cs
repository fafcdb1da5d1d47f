/*
 * Collects a section's font, text drawer, grid pen and line flags; ReadGridInfo or ReadLineInfo
 * fills the line state, and Dispose frees the three disposable resources.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public struct SectionAttributes : IDisposable
	{
		public Font font;
		
		public DrawText textDraw;
		
		public System.Drawing.Color colorInterlaced;
		
		public bool showGrid;
		
		public Pen penGrid;
		
		public TickMark tickMark;
		
		public bool major, interlaced, dashLine;
		
		/// <summary>
		/// Uses the grid line's own tick mark and visibility.
		/// </summary>
		public void ReadGridInfo(PaintMarkBase pms, GridLine gridLine, HighlightState highlightState)
		{
			ReadLineInfo(pms, gridLine, gridLine.TickMark, gridLine.Visible, highlightState);
		}
		public void ReadLineInfo(PaintMarkBase pms, Line line, TickMark tick, bool visible, HighlightState highlightState)
		{
			this.tickMark = tick;
			this.showGrid = visible;
			this.penGrid = pms.CreatePenWithDimming(line, highlightState);
			// Dashed handling applies only outside 3D mode and only when the created pen is not
			// solid.
			this.dashLine = (!pms.IsFlag(AttributesFlags.Show3D) && !AdornmentPainter.IsSolidPen(this.penGrid));
		}
		public void Dispose()
		{
			if (this.font != null)
			{
				this.font.Dispose();
				this.font = null;
			}
			if (this.textDraw != null)
			{
				this.textDraw.Dispose();
				this.textDraw = null;
			}
			if (this.penGrid != null)
			{
				this.penGrid.Dispose();
				this.penGrid = null;
			}
		}
	}
}
