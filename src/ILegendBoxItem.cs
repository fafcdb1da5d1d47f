namespace DravoTec.WinForms
{
	/// <summary>
	/// An item the legend box can show (a series, a conditional attribute, a custom grid line, an axis section...).
	/// </summary>
	public interface ILegendBoxItem
	{
	}
}
