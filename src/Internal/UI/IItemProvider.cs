/*
 * Declares an internal contract for supplying tab pages to a settings dialog.
 */
namespace DravoTec.WinForms.Internal.UI
{
	internal interface IItemProvider
	{
		/// <summary>
		/// Receives the requesting dialog and returns its pages as an array.
		/// </summary>
		ChartTabPageBase[] GetItems(SettingsDialog dialog);
	}
}
