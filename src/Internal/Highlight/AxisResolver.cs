/*
 * Decides highlight states when one axis is the target. The matching axis is highlighted, and axes
 * of the other orientation (Y versus non-Y) stay normal. Other axes of the same orientation are
 * dimmed. Items that are not axes stay normal, and CanHighlight accepts only axis items.
 */
using DravoTec.WinForms;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms.Internal.Highlight 
{
	public class AxisResolver: IHighlightResolver {
		Axis m_axis;

		#region --- constructor ---
		public AxisResolver( Axis axis ) {
			m_axis = axis;
		}
		#endregion

		public override bool Equals( object obj ) {
			AxisResolver ar = obj as AxisResolver;
			if ( ar == null ) return false;
			// Equality is by reference to the target axis.
			return m_axis == ar.m_axis ;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		#region IHighlightResolver Members
				HighlightState IHighlightResolver.GetState( HighlightType itemType, object item ) {
					switch( itemType ) {
						case HighlightType.Axis:
							AxisValue av = (AxisValue)item;
							if ( av.Axis == m_axis ) return HighlightState.Highlighted;
							// Example: with a Y axis as the target, an X axis item stays Normal
							// and a second Y axis is Dimmed.
							if ( av.Axis.IsY() != m_axis.IsY() ) return HighlightState.Normal;
							return HighlightState.Dimmed;
					}
					return HighlightState.Normal;
				}

				Highlightable IHighlightResolver.CanHighlight( HighlightType itemType, object item ) {
					if ( itemType == HighlightType.Axis ) {
						AxisValue axisV = (AxisValue)item;
						// Writes the target axis into the caller's AxisValue, so the caller learns
						// which axis to highlight.
						axisV.Axis = m_axis;
						return Highlightable.Yes;
					}
					return Highlightable.No;
				}

				bool IHighlightResolver.OnKey( bool verticalArrows, System.Windows.Forms.KeyEventArgs args ) { return false; }
				
				HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs() {
					return new HighlightingEventArgs( m_axis );
				}
			#endregion
		}
}
