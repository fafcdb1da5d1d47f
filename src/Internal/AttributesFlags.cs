/*
 * Bit flags for series attributes such as 3D, horizontal and border handling. None is zero.
 */
using System;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum AttributesFlags
	{
		UseBorderForLines = 1,
		Show3D = 0x100,
		Horizontal = 0x200,
		HideSeries = 8192,
		EachBar = 0x10000,
		Cluster = 0x20000,
		InternalBorder = 33554432,
		NoBorders = 67108864,
		None = 0
	}
}
