/*
 * Real-time actions: Append or Insert, with AppendNew as an alias of Append.
 */
namespace DravoTec.WinForms
{
	public enum RealTimeAction
	{
		Append,
		Insert,
		AppendNew = Append
	}
}
