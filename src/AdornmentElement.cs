namespace DravoTec.WinForms
{
	/// <summary>
	/// Elements of the chart an adornment can measure, draw or change through its host.
	/// </summary>
	public enum AdornmentElement
	{
		BackColor = 0,
		Title = 1
	}
}
