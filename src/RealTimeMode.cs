/*
 * Real-time display modes: Scroll (0) or Loop (1).
 */
namespace DravoTec.WinForms
{
	public enum RealTimeMode
	{
		Scroll,
		Loop
	}
}
