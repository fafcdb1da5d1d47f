/*
 * Delegate signature for handlers that receive HighlightingEventArgs.
 */
namespace DravoTec.WinForms
{
	public delegate void HighlightingEventHandler(object sender, HighlightingEventArgs e);
}
