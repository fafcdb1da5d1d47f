namespace DravoTec.WinForms.Internal
{
	using System;
	using System.Drawing;

	/// <summary>
	/// A border or background painted by the frame around (or behind) the chart and its docked bars.
	/// </summary>
	public interface IAdornment : IDisposable
	{
		Color Color { get; set; }
		AdornmentFlags Flags { get; }
		IAdornmentHost Host { get; set; }

		// Plain drawing into a graphics (used to show the adornment behind other contents)
		void Draw(Graphics graphics, Rectangle bounds, Color color);
		AdornmentFlags Draw(AdornmentItem item, IGraphicsEx graphics, ref Rectangle bounds, ref AdornmentInfo info, ref PaintInfo paintInfo);
		void GetInternalOffset(IAdornment adornment, DockArea area, out int offsetX, out int offsetY);
		// Deflates bounds by the space the item takes; inner receives the area left for the background
		void RecalcLayout(AdornmentItem item, ref Rectangle bounds, ref Rectangle inner, int flags);
	}
}
