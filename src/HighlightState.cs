/*
 * Highlight states: Never and Always are negative, Normal is zero and Dimmed is two.
 */
namespace DravoTec.WinForms
{
	public enum HighlightState
	{
		Never = -3,
		Always = -2,
		Normal = 0,
		Highlighted,
		Dimmed
	}
}
