/*
 * Delegate signature for handlers that receive PointLabelEventArgs.
 */
namespace DravoTec.WinForms
{
	public delegate void PointLabelEventHandler(object sender, PointLabelEventArgs e);
}
