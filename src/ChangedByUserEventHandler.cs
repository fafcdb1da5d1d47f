/*
 * Delegate signature for handlers that receive ChangedByUserEventArgs.
 */
namespace DravoTec.WinForms
{
	public delegate void ChangedByUserEventHandler(object sender, ChangedByUserEventArgs e);
}
