namespace DravoTec.WinForms
{
	using System;

	/// <summary>
	/// Properties of an adornment.
	/// </summary>
	[Flags]
	public enum AdornmentFlags
	{
		None = 0,
		IsLineBorder = 0x1,		// a plain line around the whole frame, bars are laid out inside it
		InternalLine = 0x2,		// docked bars are separated by the border line
		NoBackground = 0x4,		// Draw painted the background itself
		CoversAll = 0x10		// paints every pixel of its area (printing keeps it, double buffering allowed)
	}
}
