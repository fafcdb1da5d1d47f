/*
 * Bit flags that control how a custom grid line and its text appear.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum CustomGridLineStyles
	{
		None = 0,
		HideText = 1,
		Hide = 2,
		BackOnly = 8,
		ColorText = 0x10,
		HideLine = 0x20,
		OutsideText = 0x40,
		ShowValue = 0x80
	}
}
