namespace DravoTec.WinForms
{
	/// <summary>
	/// Direction of the color gradient of a <see cref="DravoTec.WinForms.Adornments.GradientBackground"/>
	/// (same numbering as System.Drawing.Drawing2D.LinearGradientMode).
	/// </summary>
	public enum GradientType
	{
		LeftRight = 0,
		Horizontal = LeftRight,
		TopBottom = 1,
		Vertical = TopBottom,
		ForwardDiagonal = 2,
		BackwardDiagonal = 3
	}
}
