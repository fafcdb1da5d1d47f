/*
 * Delegate signature for handlers that receive DrawItemCmdEventArgs.
 */
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	public delegate void DrawItemCmdEventHandler(object sender, DrawItemCmdEventArgs e);
}
