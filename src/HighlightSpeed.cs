/*
 * Highlight speeds with the values 1, 5 and 10, from Fast to Slow.
 */
namespace DravoTec.WinForms
{
	public enum HighlightSpeed
	{
		Fast = 1,
		Normal = 5,
		Slow = 10
	}
}
