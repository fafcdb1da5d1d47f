/*
 * Bundles the brushes, pens, font and spacing used to paint command items, with a background that
 * a painter object can override.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	public struct CommandPaint : IDisposable
	{
		public IPainter painterBack;
		
		public Brush brushBack;
		
		public Pen penSeparatorDark;
		
		public Pen penSeparatorLight;
		
		public Brush brushText;
		
		public SolidBrush brushTextDisabled;
		
		public Font fontText;
		
		public int xGapText;
		
		public CommandStyles cmdStyle;

		public int imageGap;
		
		/// <summary>
		/// A set painterBack wins; otherwise brushBack must be non-null for the fill.
		/// </summary>
		public void DrawBackground(IGraphicsEx gx, Rectangle r)
		{
			if (this.painterBack != null)
			{
				this.painterBack.Paint(gx, r);
				return;
			}
			gx.FillRectangle(this.brushBack, r);
		}
		/// <summary>
		/// Releases only the two separator pens, brushBack and brushTextDisabled, and nulls each so
		/// a repeat call on the same value does nothing; because this is a struct, copies still
		/// hold the old references.
		/// </summary>
		public void Dispose()
		{
			if (this.penSeparatorDark != null)
			{
				this.penSeparatorDark.Dispose();
				this.penSeparatorDark = null;
			}
			if (this.penSeparatorLight != null)
			{
				this.penSeparatorLight.Dispose();
				this.penSeparatorLight = null;
			}
			if (this.brushBack != null)
			{
				this.brushBack.Dispose();
				this.brushBack = null;
			}
			if (this.brushTextDisabled != null)
			{
				this.brushTextDisabled.Dispose();
				this.brushTextDisabled = null;
			}
		}
	}
}
