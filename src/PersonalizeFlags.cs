/*
 * Personalization bits with role aliases. Default (0x14) sets EnableRestore and Enabled, but not
 * AutoLoad or AutoSave.
 */
using System;
using System.Windows.Forms;

namespace DravoTec.WinForms
{
	[Flags]
	internal enum PersonalizeFlags
	{
		Default = 0x14,
		None = 0,
		Flag1 = 1,
		Flag2 = 2,
		Flag4 = 4,
		Flag8 = 8,
		Flag16 = 16,
		AutoLoad = Flag1,
		AutoSave = Flag2,
		EnableRestore = Flag4,
		Enabled = Flag16
	}
}
