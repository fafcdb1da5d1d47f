namespace DravoTec.WinForms.Internal
{
	using System.Drawing;

	/// <summary>
	/// State passed along while the frame and its bars paint.
	/// </summary>
	public struct PaintInfo
	{
		public IGraphicsEx gx;
		public PaintBar paintBar;
		public Rectangle r;			// area left for the next bar
		public Rectangle rAll;		// whole bar area
		public Rectangle rClient;	// client area of the bar being painted
		public Rectangle rMain;		// inside rectangle of the frame
		public IAdornment adornment;
		public IAdornment adornmentBack;
		public AdornmentInfo adornmentInfo;
	}
}
