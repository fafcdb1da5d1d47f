/*
 * Internal contract for objects that receive highlight notifications.
 */
namespace DravoTec.WinForms
{
	internal interface HighlightTarget
	{
		void OnHighlight(object sender, DravoTec.WinForms.Internal.Highlight.HighlightEventArgs e);
	}
}
