namespace DravoTec.WinForms
{
	/// <summary>
	/// Part of an adornment that is laid out or drawn.
	/// </summary>
	public enum AdornmentItem
	{
		Border = 0,			// border of the frame
		Background = 1,		// background behind the contents
		Self = 2,			// border around the draw rectangle left by the bars
		InsideBorder = 3,	// border painted inside the client (when the frame does not draw it)
		Extents = 4,		// border of a docked bar
		CompactExtents = 5	// border of a compact docked bar
	}
}
