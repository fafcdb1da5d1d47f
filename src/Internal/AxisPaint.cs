/*
 * Axis painting bits. All (0x1F) covers Axis through CustomGrid. Before shares 0x8000 with
 * DetectedScroll, and After shares 0x4000 with DetectedTitle.
 */
using System;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum AxisPaint
	{
		None = 0,
		Axis = 1,
		Grid = 2,
		Labels = 4,
		Title = 8,
		CustomGrid = 0x10,
		All = 0x1F,
		Before = 32768,
		After = 16384,
		Detected = 8192,
		DetectedTitle = 0x4000,
		DetectedScroll = 0x8000,
		FullPaint = 0x100,
		NoBorder = 0x200
	}
}
