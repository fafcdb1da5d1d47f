/*
 * Axis placement values: Near is 0 and Far is 2, and no member has the value 1.
 */
namespace DravoTec.WinForms
{
	public enum AxisPosition
	{
		Near,
		Far = 2
	}
}
