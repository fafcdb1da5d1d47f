using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum CommandPaintStyle
	{
		Style2003 = 1,
	}
}
