/*
 * Delegate signature for handlers that receive PaintMarkerEventArgs.
 */
namespace DravoTec.WinForms
{
	public delegate void PaintMarkerEventHandler(object sender, PaintMarkerEventArgs e);
}
