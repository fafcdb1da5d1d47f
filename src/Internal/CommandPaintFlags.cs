/*
 * Bit flags that control how a command item is painted. Each member is a distinct bit from 1 to
 * 0x8000.
 */
using System;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum CommandPaintFlags
	{
		Horz = 1,
		List = 2,
		NoImage = 4,
		NoSelector = 8,
		NoListSel = 0x10,
		MenuBar = 32,
		NoCheck = 64,
		MenuFixes = 128,
		Text = 256,
		ComboEdit = 512,
		ForceOwnerDraw = 0x400,
		Toolbar = 0x800,
		IndentText = 0x1000,
		Combo = 0x2000,
		ForceDisabled = 0x4000,
		NoText = 0x8000
	}
}
