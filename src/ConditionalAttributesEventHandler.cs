/*
 * Delegate signature for handlers that receive ConditionalAttributesEventArgs.
 */
namespace DravoTec.WinForms
{
	public delegate void ConditionalAttributesEventHandler(object sender, ConditionalAttributesEventArgs e);
}
