/*
 * Gallery attribute bits. Unused is the whole low byte, 0xFF.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum GalleryAttrFlag
	{
		None = 0,
		Unused = 0xFF,
		XData = 0x100,
		IniData = 0x200
	}
}
