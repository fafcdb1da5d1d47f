namespace DravoTec.WinForms
{
	using System;

	/// <summary>
	/// Sides of the rectangle <see cref="SimpleBorderCore.DrawEdge"/> draws.
	/// </summary>
	[Flags]
	public enum BorderCoreFlag
	{
		Left = 0x1,
		Top = 0x2,
		Right = 0x4,
		Bottom = 0x8,
		Rect = Left | Top | Right | Bottom
	}
}
