/*
 * Tick mark placement: None, Outside, Inside or Cross.
 */
namespace DravoTec.WinForms
{
	public enum TickMark
	{
		None,
		Outside,
		Inside,
		Cross
	}
}
