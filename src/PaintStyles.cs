/*
 * Painting bits for Background, Border, Metafile and Print.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum PaintStyles
	{
		None,
		Background = 2,
		Border = 0x10,
		Metafile = 0x100,
		Print = 0x1000
	}
}
