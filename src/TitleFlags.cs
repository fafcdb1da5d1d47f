/*
 * Internal title state bits with role aliases. Default equals Flag1, and d is an alias of c
 * (0x100).
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	internal enum TitleFlags
	{
		Flag1 = 1,
		Flag2 = 2,
		Flag4 = 4,
		Flag8 = 8,
		Flag16 = 16,
		Flag32768 = 32768,
		Default = 1,
		PlotAreaOnly = Flag1,
		Hidden = Flag2,
		RichText = Flag4,
		NoMargin = Flag8,
		MarginOnly = Flag16,
		DockLocked = Flag32768,
		ShowPending = 0x20,
		b = 0x40,
		f = 0x80,
		c = 0x100,
		d = c
	}
}
