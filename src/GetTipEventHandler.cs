/*
 * Delegate signature for handlers that receive GetTipEventArgs.
 */
namespace DravoTec.WinForms
{
	public delegate void GetTipEventHandler(object sender, GetTipEventArgs e);
}
