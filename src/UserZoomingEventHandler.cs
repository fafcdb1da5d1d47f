/*
 * Delegate signature for handlers that receive UserZoomingEventArgs.
 */
namespace DravoTec.WinForms
{
	public delegate void UserZoomingEventHandler(object sender, UserZoomingEventArgs e);
}
