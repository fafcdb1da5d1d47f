/*
 * Highlights one axis section. Data values inside its inclusive From–To range are highlighted and
 * other values are dimmed, and Shift inverts that test. Items for the section itself and its text
 * are highlighted, while other sections and plain axes are dimmed. It extends AxisValueResolver by
 * overriding CheckDataValue with the range test, and it leaves all other item types to the base
 * GetState.
 */
using DravoTec.WinForms;
using DravoTec.WinForms.Internal.Highlight;


namespace DravoTec.WinForms.Internal.Highlight 
{
	public class AxisSectionResolver: AxisValueResolver {
		/// <summary>
		/// The bounds are doubles copied once in the constructor, so later changes to the section's
		/// From or To are not seen here.
		/// </summary>
		double m_sectionStart, m_sectionEnd;
		AxisSection m_section;
		#region --- constructor ---
		public override bool Equals( object obj ) {
			AxisSectionResolver sectionResolver = obj as AxisSectionResolver;
			return sectionResolver != null && sectionResolver.m_section == m_section;
		}
		
		public override int GetHashCode() {
			return m_section.GetHashCode();
		}

		public AxisSectionResolver( Chart chart, Axis axis, AxisSection section ) : 
			base( chart, axis, 0, HighlightCondition.GreaterThan, false ) 
		{
			m_sectionStart = section.From;
			m_sectionEnd = section.To;
			m_section = section;
		}
		#endregion
		
		#region AxisValueResolver  implementation
		protected override HighlightState CheckDataValue( double value ) {
			bool differenceOrTest;
			// Both bounds are inclusive. Example: with From 10 and To 20, the values 10 and 20 are
			// highlighted and 20.5 is dimmed; with Shift held, 20.5 is highlighted.
			if( value>=m_sectionStart && value<=m_sectionEnd ) {
				differenceOrTest = true;
			}
			else {
				differenceOrTest = false;
			}

			if ( this.ShiftPressed ) differenceOrTest = !differenceOrTest; 
			if ( differenceOrTest )	return HighlightState.Highlighted;

			return HighlightState.Dimmed;
		}

		public override HighlightState GetState( HighlightType itemType, object item ) {
			switch( itemType ) {
				case HighlightType.AxisSection:
				case HighlightType.AxisSectionText:
					AxisSectionTest ast = (AxisSectionTest)item;
					// Sections are compared by reference, so only this exact section object is
					// highlighted.
					if ( ast.Section != this.m_section ) return HighlightState.Dimmed;
					return HighlightState.Highlighted;

				case HighlightType.Axis:
					return HighlightState.Dimmed;

				default:
					return base.GetState( itemType, item );
			}
		}

		#endregion
	}
}
