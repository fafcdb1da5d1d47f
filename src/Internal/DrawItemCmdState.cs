/*
 * State bits for drawing a command item. ComboBoxEdit and Toolbar use high bits, apart from the
 * low state bits.
 */
using System;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum DrawItemCmdState
	{
		None = 0,
		Selected = 1,
		Grayed = 2,
		Disabled = 4,
		Checked = 8,
		Focus = 0x10,
		Default = 0x20,
		ComboBoxEdit = 0x1000,
		Toolbar = 0x2000
	}
}
