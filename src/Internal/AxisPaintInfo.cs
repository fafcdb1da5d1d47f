/*
 * Mutable struct of settings and layout values for painting one axis. It holds gaps, tick and
 * title sizes, the label size and rectangle, offsets, alignment, the graphics target and label
 * collection, and an AxisPaint result field. Because it is a struct, a callee that gets a copy by
 * value cannot pass changes such as axisPaintRet back unless the struct is passed by ref.
 */
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	public struct AxisPaintInfo
	{
		public int nGap;
		public int nWall;
		public int nTick;
		public int xyAxis;
		public int zAxis;
		public bool bAxis2;
		public int nRectangleIndex;
		public int sizeTitle;
		public int nSeparation;
		public bool bEmbeddedScroll;
		public bool bHorz;
		public bool bFirstInGroup;
		public bool useTwoLevels;
		public bool clipped;
		public bool hasLabels;
		public int iDir;
		public bool rightAligned;
		/// <summary>
		/// An interface-typed field, so copies of the struct share the same label collection
		/// object.
		/// </summary>
		public ILabelCollection pLabel;
		public int xGap;
		public int yGap;
		public double gridOffset;
		public double dataOffset;
		public System.Drawing.Size szLabel;
		public int labelPixels;
		public int lastLabelIndex;
		public int labelOffset;
		public double paintMin;
		/// <summary>
		/// An interface-typed field, so every copy of this struct draws through the same graphics
		/// object.
		/// </summary>
		public IGraphicsEx gx;
		public bool is3D;
		public System.Drawing.Rectangle rcLabel;
		public bool scrollBarVisible;
		public bool back;
		public DravoTec.WinForms.HighlightState highlightGridState;
		public DravoTec.WinForms.AxisSection axisSection;
		public AxisPaint axisPaintRet;
		public int xAct;
		public int yAct;
		public System.Drawing.StringAlignment alignment;
		public System.Drawing.StringAlignment lineAlignment;
		public int adjustedSize;
	}
}
