/*
 * Four internal option bits, from 1 to 8, that combine as flags.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	internal enum InternalOptions
	{
		None = 0,
		Option1 = 1,
		Option2 = 2,
		Option4 = 4,
		Option8 = 8
	}
}
