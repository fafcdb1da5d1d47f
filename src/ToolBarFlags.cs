/*
 * Internal toolbar state bits, with one role alias for each numeric flag.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	internal enum ToolBarFlags
	{
		Flag1 = 1,
		Flag2 = 2,
		Flag4 = 4,
		Flag8 = 8,
		Flag16 = 16,
		Flag32 = 32,
		Vertical = Flag1,
		TextOnly = Flag2,
		Hidden = Flag4,
		Dirty = Flag8,
		SyncSelectors = Flag16,
		InCommand = Flag32
	}
}
