/*
 * Delegate signature for handlers that receive CustomPaintEventArgs.
 */
namespace DravoTec.WinForms
{
	public delegate void CustomPaintEventHandler(object sender, CustomPaintEventArgs e);
}
