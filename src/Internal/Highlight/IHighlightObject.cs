namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Defines the core structure for a type, that is highlightable.
	/// </summary>
	public interface IHighlightObject
	{
		/// <summary>
		/// A value indicating whether the highlight event is triggered from this object.
		/// </summary>
		/// <param name="chart">The <see cref="Chart"/> control invokes the call.</param>
		/// <param name="contextData">The context data.</param>
		/// <param name="args">The <see cref="HighlightEventArgs"/> that provides additional informations.</param>
		bool IsHighlight(Chart chart, object contextData, HighlightEventArgs args);
	}
}
