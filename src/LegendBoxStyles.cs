/*
 * Legend box option bits. Default is ShowMenu alone.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum LegendBoxStyles
	{
		Wordbreak = 1,
		ShowMenu = 4,
		RightAlign = 0x10,
		NoColor = 0x20,
		HidePartial = 0x40,
		Default = ShowMenu
	}
}
