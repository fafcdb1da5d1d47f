/*
 * Bits for box faces and border options. All (0x3F0000) sets the six faces from Front to Bottom,
 * but none of the border or shadow bits.
 */
using System;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum Face
	{
		Front = 0x10000,
		Back = 0x20000,
		Right = 0x40000,
		Left = 0x80000,
		Top = 0x100000,
		Bottom = 0x200000,
		NoSideBorders = 16777216,
		LeftBorder = 33554432,
		RightBorder = 67108864,
		NoShadows = 134217728,
		All = 0x3F0000,
		Highlight_Depth3 = 0x10000000
	}
}
