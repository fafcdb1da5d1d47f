using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Defines the minimum structure for a type, providing a functionality, that determines the highlighting state.
	/// </summary>
	public interface IHighlightResolver
	{
		/// <summary>
		/// Indicates whether the specified item of the specified kind is highlitable.
		/// </summary>
		/// <param name="itemType">The kind of the highlightable item.</param>
		/// <param name="item">The item which is to be highted.</param>
		Highlightable CanHighlight(HighlightType itemType, object item);

		/// <summary>
		/// Retrieves the state of the specified item having the specified type.
		/// </summary>
		/// <param name="itemType">The kind of highlightable items.</param>
		/// <param name="item">The item which is to be highted.</param>
		HighlightState GetState(HighlightType itemType, object item);

		/// <summary>
		/// Is raised if a key at the keyboard is pressed or released.
		/// </summary>
		/// <param name="down">A value indicating whether a key down event is occuring.</param>
		/// <param name="args">The <see cref="KeyEventArgs"/> that provides the event to be handled.</param>
		bool OnKey(bool down, KeyEventArgs args);

		/// <summary>
		/// Retrieves a <see cref="HighlightingEventArgs"/> instance.
		/// </summary>
		HighlightingEventArgs GetHighlightingEventArgs();
	}
}
