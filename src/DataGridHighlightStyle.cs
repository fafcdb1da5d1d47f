/*
 * Highlight choices for a data grid: None, Auto, Marker or Series.
 */
namespace DravoTec.WinForms
{
	public enum DataGridHighlightStyle
	{
		None,
		Auto,
		Marker,
		Series
	}
}
