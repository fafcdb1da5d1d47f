namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Describes the highlight type.
	/// </summary>
    public enum HighlightType
	{
		/// <summary>
		/// A series.
		/// </summary>
        Series,
		/// <summary>
		/// A point.
		/// </summary>
        Point,
		/// <summary>
		/// A series data point.
		/// </summary>
        SeriesPoint,
		/// <summary>
		/// An axis.
		/// </summary>
        Axis,
		/// <summary>
		/// An axis value.
		/// </summary>
        AxisValue,
		/// <summary>
		/// An axis section.
		/// </summary>
        AxisSection,
		/// <summary>
		/// An axis section text.
		/// </summary>
        AxisSectionText,
		/// <summary>
		/// Attributes. It is a saved <see cref="Attributes" />
		/// </summary>
        Attributes,
		/// <summary>
		/// Custom grid line.
		/// </summary>
        CustomGridLine,
		/// <summary>
		/// A pane.
		/// </summary>
        Pane,
		/// <summary>
		/// An unknown type of highlightable item.
		/// </summary>
        Unknown
	}
}
