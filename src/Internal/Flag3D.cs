/*
 * 3D painting option bits. Each member except None is a single bit.
 */
using System;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum Flag3D
	{
		None = 0,
		InternalBorder = 1,
		PaintSides = 2,
		PieHole = 4,
		Horizontal = 8,
		CubeExactBorder = 16,
		NoShadow = 32
	}
}
