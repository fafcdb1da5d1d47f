/*
 * Delegate signature for handlers that receive DataChangedEventArgs.
 */
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	public delegate void DataChangedEventHandler(object sender, DataChangedEventArgs e);
}
