/*
 * Bit flags for how commands are shown. GroupHead (6) is Group (2) plus Head (4), and TextOnly is
 * an alias of ShowTextOnly.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum CommandStyles
	{
		None,
		TwoState,
		Group,
		Head = 4,
		GroupHead = 6,
		Selector = 8,
		PreferImage = 0x10,
		OwnerDraw = 0x20,
		ChildImage = 0x40,
		VirtualList = 0x80,
		SmartList = 0x100,
		ShowTextOnly = 0x200,
		SelectorChild = 0x400,
		Transposed = 0x800,
		TextOnly = ShowTextOnly
	}
}
