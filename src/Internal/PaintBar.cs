namespace DravoTec.WinForms.Internal
{
	using System;

	/// <summary>
	/// What a frame, a bar or the chart surface paints, and for which output.
	/// </summary>
	[Flags]
	public enum PaintBar
	{
		None = 0,
		Border = 0x1,
		Background = 0x2,
		BackgroundPainted = 0x4,
		Client = 0x8,
		ClientOnly = 0x10,
		Contents = 0x20,
		InFrame = 0x40,
		PaintBack = 0x80,			// the client paints the frame background behind itself
		LineBorder = 0x100,
		ParentImage = 0x200,
		Screen = 0x400,
		HighResOutline = 0x800,
		Print = 0x1000,
		Export = 0x2000,
		PrintBar = InFrame,			// bars paint at their own position in the frame
		CalculateLayout = 0x8000,
		Markers = 0x10000,			// series of the chart
		Render = 0x20000,			// axes and plot area
		SkipBars = 0x40000,
		Monochrome = 0x80000,
		Invalidated = 0x100000,
		PaintLayout = 0x200000,		// layout done for printing or exporting
		FriendlyPainting = 0x400000,

		// Usual combinations
		Painting = Screen | PaintBack | Background | Markers,				// chart surface on the screen
		Full = Border | Background | Client | Contents | PaintBack | Screen,	// a bar control on the screen
		Control1 = Border | Background | Contents | Screen | SkipBars		// the chart control (bars are child controls)
	}
}
