/*
 * Bits for where the control runs: Designer, Runtime or Server.
 */
using System;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum ContainerFlags
	{
		Designer = 1,
		Runtime = 2,
		Server = 4
	}
}
