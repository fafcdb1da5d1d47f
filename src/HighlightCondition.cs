/*
 * Comparison kinds for highlighting: greater, less, between or equal.
 */
namespace DravoTec.WinForms
{
	public enum HighlightCondition
	{
		None,
		GreaterThan,
		LessThan,
		Between,
		Equal
	}
}
