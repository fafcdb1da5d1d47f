/*
 * Delegate signature for handlers that receive CommandUIEventArgs.
 */
namespace DravoTec.WinForms
{
	public delegate void CommandUIEventHandler(object sender, CommandUIEventArgs e);
}
