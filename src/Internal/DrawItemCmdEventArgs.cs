/*
 * Immutable event data for owner-drawing one command item: the constructor stores the graphics,
 * font, bounds, indexes, draw state and an extra parameter, and each is exposed read-only.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	public class DrawItemCmdEventArgs : EventArgs
	{
		private System.Drawing.Graphics graphics;	// Graphics
		private int index;	// Index
		private System.Drawing.Rectangle bounds;	// Bounds
		private DrawItemCmdState state;	// State
		private int subIndex;	// SubIndex
		private int param;	// Param
		private System.Drawing.Font font;	// Font
		/// <summary>
		/// Argument order differs from property order: font and bounds come before the indexes, and
		/// state sits between index and subIndex.
		/// </summary>
		public DrawItemCmdEventArgs(
			System.Drawing.Graphics g, System.Drawing.Font font, System.Drawing.Rectangle r, int nIndex, 
			DrawItemCmdState nState, int nSubIndex, int nParam)
		{
			this.graphics = g;
			this.index = nIndex;
			this.bounds = r;
			this.state = nState;
			this.subIndex = nSubIndex;
			this.param = nParam;
			this.font = font;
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
		public System.Drawing.Rectangle Bounds
		{
			get
			{
				return this.bounds;
			}
		}
		public DrawItemCmdState State
		{
			get
			{
				return this.state;
			}
		}
		public int SubIndex
		{
			get
			{
				return this.subIndex;
			}
		}
		/// <summary>
		/// Returned exactly as supplied; this class gives it no meaning.
		/// </summary>
		public int Param
		{
			get
			{
				return this.param;
			}
		}
		public System.Drawing.Font Font
		{
			get
			{
				return this.font;
			}
		}
	}
}
