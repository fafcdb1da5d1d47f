using System.Windows.Forms;
using DravoTec.WinForms.Internal.UI;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Defines the basic structure for a type that manages highlighting.
	/// </summary>
	public interface IHighlightManager
	{
		/// <summary>
		/// Gets a value indicating whether highlighting is enabled.
		/// </summary>
		bool Enabled { get; }

		/// <summary>
		/// Gets the mode.
		/// </summary>
		/// <value>The <see cref="HighlightModes"/> value that defines the highlighting mode.</value>
		HighlightModes Mode { get; }

		/// <summary>
		/// Occurs when an item is highlighted.
		/// </summary>
		event HighlightEventHandler Highlighted;

		/// <summary>
		/// Triggers the highlighting mechanism.
		/// </summary>
		/// <param name="x">The X.</param>
		/// <param name="y">The Y.</param>
		/// <param name="source">The <see cref="IHighlightSource"/> that targets the highlighting.</param>
		void OnMouseMove(int x, int y, IHighlightSource source);

		/// <summary>
		/// Handles the hovering of the mouse cursor above an item that might be highlited.
		/// </summary>
		/// <param name="ctrl">The control that triggers the underlying target of the highlight.</param>
		/// <param name="source">The <see cref="IHighlightSource"/> that targets the highlighting.</param>
		void OnMouseHover(object ctrl, IHighlightSource source);

		/// <summary>
		/// Is raised when the mouse cursor leaves the chart area.
		/// </summary>
		/// <param name="source">The <see cref="IHighlightSource"/> that targets the highlighting.</param>
		void OnMouseLeave(IHighlightSource source);

		/// <summary>
		/// Is raised when the mouse cursor is entering the chart area.
		/// </summary>
		/// <param name="source">The <see cref="IHighlightSource"/> that targets the highlighting.</param>
		void OnMouseEnter(IHighlightSource source);

		/// <summary>
		/// Is raised if highlighting has been triggered on an item.
		/// </summary>
		/// <param name="sender">The control that triggered the highlihing.</param>
		/// <param name="args">The arguments that provide the event.</param>
		void HighlightItem(object sender, HighlightEventArgs args);

		/// <summary>
		/// Informs the highlighting manager, that the specified sources item might not be highlitedable.
		/// </summary>
		/// <param name="source">The <see cref="IHighlightSource"/> that is to inform the highlight manager.</param>
		void Ignore(IHighlightSource source);

		/// <summary>
		/// Clears the highlight state.
		/// </summary>
		/// <param name="sender">The sender the highlighting had been originated.</param>
		void ClearHighlight(object sender);

		/// <summary>
		/// Adds the specified value to the internal lock data and returns the resulting state.
		/// </summary>
		/// <param name="increment">The value which is to add to the internal lock state.</param>
		int Lock(int increment);

		/// <summary>
		/// Is raised to apply the highlight drawings to the specified attributes.
		/// </summary>
		/// <param name="result">The <see cref="AttributesBase"/> that is to be used while drawing.</param>
		void ApplyHighlight(AttributesBase result);

		/// <summary>
		/// When hightlighting this method-call get's the process to find out the relevant base object.
		/// </summary>
		/// <param name="args">The <see cref="HighlightEventArgs"/> that holds the possible informations.</param>
		IUIObject GetUIObject(HighlightEventArgs args);

		/// <summary>
		/// Triggers an internal event according to the specified event kind.
		/// </summary>
		/// <param name="highlightEvent">The <see cref="HighlightEvent"/> kind to be referenced.</param>
		/// <param name="uiObject">The <see cref="IUIObject"/> that triggers this event.</param>
		void GenerateEvent(HighlightEvent highlightEvent, IUIObject uiObject);

		/// <summary>
		/// Retrieves the state of the specified item having the specified type.
		/// </summary>
		/// <param name="itemType">The kind of highlightable items.</param>
		/// <param name="item">The item which is to be highted.</param>
		HighlightState GetState(HighlightType itemType, object item);

		/// <summary>
		/// Indicates whether the specified item of the specified kind is highlitable.
		/// </summary>
		/// <param name="itemType">The kind of the highlightable item.</param>
		/// <param name="item">The item which is to be highted.</param>
		Highlightable CanHighlight(HighlightType itemType, object item);

		/// <summary>
		/// Gets the internal <see cref="IHighlightResolver"/> that calculates the highlight state.
		/// </summary>
		/// <value>The highlight state resolver.</value>
		IHighlightResolver Resolver { get; }

		/// <summary>
		/// Shows the highlighted object for the specified hit test element and mouse button.
		/// </summary>
		/// <param name="context">The <see cref="IHitTestElement"/> that invokes this call.</param>
		/// <param name="button">The mouse button.</param>
		void ShowHighlightedObject(IHitTestElement context, MouseButtons button);
	}
}
