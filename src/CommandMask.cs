using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum CommandMask
	{
		Font = 1,
		Color = 2,
		TextColor = 4,
		ShowText = 32,
	}
}
