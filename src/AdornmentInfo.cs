namespace DravoTec.WinForms
{
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Describes how an adornment must be drawn: colors, background and offset of the painted area in the frame.
	/// </summary>
	public struct AdornmentInfo
	{
		public IAdornmentHost host;
		public IAdornment adornmentBack;
		public Color clrBack;
		public Color clrExternal;
		public bool bNoBack;
		public bool bNoAdornment;
		public DockBorder dockBorder;
		public int nParam;			// docking position of the bar (DockArea)
		public Point ptOffset;		// position of the painted area inside the frame
		public Rectangle rBack;
	}
}
