/*
 * Delegate signature for handlers that receive ProcessUrlEventArgs.
 */
namespace DravoTec.WinForms
{
	public delegate void ProcessUrlEventHandler(object sender, ProcessUrlEventArgs e);
}
