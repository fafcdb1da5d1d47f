namespace DravoTec.WinForms
{
	/// <summary>
	/// Side of the chart a bar or a title is docked to.
	/// </summary>
	/// <remarks>The values index the margin bits of RepaintFlags (1 &lt;&lt; dock) and the margin rectangles.</remarks>
	public enum DockArea
	{
		Left = 0,
		Top = 1,
		Right = 2,
		Bottom = 3
	}
}
