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
		Flag32 = 32
	}
}
