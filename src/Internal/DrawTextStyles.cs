/*
 * Text drawing option bits that start at 256. None sets no option.
 */
using System;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum DrawTextStyles
	{
		None = 0,
		SingleLine = 256,
		NoClipping = 512,
		WordBreak = 1024,
		RightAlignBug = 2048,
		RichText = 4096
	}
}
