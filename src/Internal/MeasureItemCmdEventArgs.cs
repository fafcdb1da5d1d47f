/*
 * Event data for measuring one command item: the inputs are read-only, while ItemWidth and
 * ItemHeight start at zero and are written by the handler for the caller to read back.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public sealed class MeasureItemCmdEventArgs : EventArgs
	{
		private System.Drawing.Graphics graphics;
		private int index;
		private int itemWidth;
		private int itemHeight;
		/// <summary>
		/// Internal rather than private, so code in this assembly can replace the font after
		/// construction.
		/// </summary>
		internal System.Drawing.Font font;
		private int subIndex;
		public MeasureItemCmdEventArgs(System.Drawing.Graphics g, System.Drawing.Font font, int nIndex, int nSubIndex)
		{
			this.graphics = g;
			this.index = nIndex;
			this.font = font;
			this.subIndex = nSubIndex;
		}
		public System.Drawing.Graphics Graphics
		{
			get
			{
				return this.graphics;
			}
		}
		public int Index
		{
			get
			{
				return this.index;
			}
		}
		public int ItemWidth
		{
			get
			{
				return this.itemWidth;
			}
			set
			{
				this.itemWidth = value;
			}
		}
		public int ItemHeight
		{
			get
			{
				return this.itemHeight;
			}
			set
			{
				this.itemHeight = value;
			}
		}
		public System.Drawing.Font Font
		{
			get
			{
				return this.font;
			}
		}
		public int SubIndex
		{
			get
			{
				return this.subIndex;
			}
		}
	}
}
