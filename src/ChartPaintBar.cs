namespace DravoTec.WinForms
{
	using System;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The PaintBar bits an adornment of the chart checks.
	/// </summary>
	[Flags]
	public enum ChartPaintBar
	{
		None = 0,
		Back = PaintBar.PaintBack,
		Frame = PaintBar.InFrame,
		Export = PaintBar.Export
	}
}
