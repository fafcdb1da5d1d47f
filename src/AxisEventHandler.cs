/*
 * Delegate signature for handlers that receive axis events with AxisEventArgs.
 */
namespace DravoTec.WinForms
{
	public delegate void AxisEventHandler(object sender, AxisEventArgs e);
}
