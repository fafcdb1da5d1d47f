/*
 * Bar behaviour bits, each member on its own bit from 1 to 1024.
 */
using System;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum BarFlags
	{
		PaintBackground = 1,
		AdornmentGrabber = 2,
		SupportTitles = 4,
		InteractiveOnly = 8,
		InternalLine = 0x10,
		Compact = 0x20,
		CompactPaint = 64,
		PlotAreaOnly = 128,
		Resizeable = 256,
		New = 512,
		NoBorderSpace = 1024
	}
}
