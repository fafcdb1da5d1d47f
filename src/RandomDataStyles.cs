/*
 * Random data option bits. Labels is 8 and Disabled is 0x10.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum RandomDataStyles
	{
		None,
		XValues,
		FromValues,
		NegativeValues = 4,
		Disabled = 0x10,
		Labels = 8
	}
}
