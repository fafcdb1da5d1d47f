/*
 * Axis bit flags: NonLinear (1) and PointAttr (2), with None as zero.
 */
using System;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum AxisFlags
	{
		NonLinear = 1,
		PointAttr = 2,
		None = 0
	}
}
