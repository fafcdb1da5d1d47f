/*
 * Highlights every series point that shares one PointAttributes object. For each point, the chart
 * looks up its attributes by series and point index, and a point whose attributes are the same
 * reference is highlighted while others are dimmed. An attributes item is highlighted when it is
 * that object and dimmed otherwise. Series always report Never and plain points stay Normal.
 * CanHighlight accepts only series-point and attributes items, and the event args carry the
 * attributes object.
 */
using System.Windows;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms.Internal.Highlight 
{
	public sealed class PointAttributesResolver: IHighlightResolver 
	{
		PointAttributes m_pointAttributes;
		Chart m_chart;

		public PointAttributesResolver( Chart chart, PointAttributes attributes ) {
			m_chart = chart; m_pointAttributes = attributes;
		}

		
		#region overrides
		public override bool Equals( object obj ) {
			PointAttributesResolver resolver = obj as PointAttributesResolver;
			if ( resolver == null ) return false;
			// Equality is by reference to the attributes object; the chart is not compared.
			return (m_pointAttributes == resolver.m_pointAttributes );
		}
		
		public override int GetHashCode() {
			return base.GetHashCode();
		}
		#endregion


		#region IHighlightResolver Members

		HighlightState IHighlightResolver.GetState( HighlightType itemType, object item ) {
			switch( itemType ) {
				case HighlightType.Series: return HighlightState.Never;
				case HighlightType.Point: return HighlightState.Normal;

				case HighlightType.Attributes:
					{
						PointAttributes pointAttributes = (PointAttributes)item;
						if ( m_pointAttributes == pointAttributes ) return HighlightState.Highlighted;
						return HighlightState.Dimmed;
					}

				case HighlightType.SeriesPoint:
				{
					SeriesPointInfo spi = (SeriesPointInfo)item;
					// The chart lookup happens only when both indices are non-negative; an item
					// with a negative series or point index stays Normal.
					if ( spi.Series >= 0 && spi.Point >= 0 ) {
						PointAttributes pointAttr = m_chart.Points.GetAttributes( spi.Series, spi.Point );
						if ( pointAttr == m_pointAttributes ) return HighlightState.Highlighted;
						return HighlightState.Dimmed;
					}
					return HighlightState.Normal;
				}
			}
			return HighlightState.Normal;
		}

		Highlightable IHighlightResolver.CanHighlight( HighlightType itemType, object item ) {
			switch( itemType ) {
				// Series points get Yes combined with the Unknown flag, while attributes items get
				// plain Yes.
				case HighlightType.SeriesPoint: return Highlightable.Yes|Highlightable.Unknown;
				case HighlightType.Attributes: return Highlightable.Yes;
				default: return Highlightable.No;
			}
		}

		bool IHighlightResolver.OnKey( bool verticalArrows, System.Windows.Forms.KeyEventArgs args ) { return false; }
		
		HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs() {
			return new HighlightingEventArgs( m_pointAttributes );
		}
		#endregion
	}
}
