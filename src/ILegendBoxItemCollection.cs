namespace DravoTec.WinForms
{
	/// <summary>
	/// A list of items the legend box can show; it identifies the list a legend item belongs to.
	/// </summary>
	public interface ILegendBoxItemCollection
	{
	}
}
