/*
 * Delegate signature for handlers that receive HitTestEventArgs.
 */
namespace DravoTec.WinForms
{
	public delegate void HitTestEventHandler(object sender, HitTestEventArgs e);
}
