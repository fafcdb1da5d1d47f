/*
 * Delegate signature for handlers that receive axis label events with AxisLabelEventArgs.
 */
namespace DravoTec.WinForms
{
	public delegate void AxisLabelEventHandler(object sender, AxisLabelEventArgs e);
}
