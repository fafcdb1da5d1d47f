/*
 * Bit flags that choose which chart changes are allowed. Default (0xffe) sets every bit from
 * AxisStep to LogarithmicScale, so it leaves out AllowDrag and ResizePanes.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum AllowChanges
	{
		AllowDrag = 1,
		AxisStep = 2,
		GlobalGallery = 4,
		SeriesGallery = 8,
		View3D = 0x10,
		AxisScale = 0x20,
		Titles = 0x40,
		Fonts = 0x80,
		Print = 0x100,
		Rotate = 0x200,
		Clipboard = 0x400,
		LogarithmicScale = 0x800,
		ResizePanes = 0x1000,
		Default = 0xffe,
		All = 0x40000000
	}
}
