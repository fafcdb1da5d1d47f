/*
 * Extends the axis-value resolver to a custom grid line, passing it the line's axis, value and
 * condition with axis value display off. Explicit interface members replace GetState and the event
 * args when the resolver is called through IHighlightResolver. The selected line is highlighted
 * and other grid lines are dimmed, while all other item kinds fall through to the base rules.
 */
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.Highlight
{
	using DravoTec.WinForms;

	/// <summary>
	/// Supports cases when user highlights individual points and resolves actual highlighting.
	/// </summary>
	public sealed class CustomGridLineResolver : AxisValueResolver, IHighlightResolver
	{
		CustomGridLine gridLine;
		public CustomGridLineResolver(Chart chart, CustomGridLine gridLine)
			: base(chart, gridLine.Axis, gridLine.Value, gridLine.Highlight.Condition, false)
		{
			this.gridLine = gridLine;
		}

		HighlightState IHighlightResolver.GetState(
		   HighlightType itemType, object item)
		{
			if (itemType == HighlightType.CustomGridLine)
			{
				if (item == gridLine) return HighlightState.Highlighted;
				return HighlightState.Dimmed;
			}
			return base.GetState(itemType, item);
		}

		HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
		{
			return new HighlightingEventArgs(gridLine);
		}

		/// <summary>
		/// Returns the grid line's Series setting, which the base logic uses to dim every other
		/// series.
		/// </summary>
		protected override int Series
		{
			get
			{
				return gridLine.Highlight.Series;
			}
		}
	}
}
