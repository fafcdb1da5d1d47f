/*
 * Pairs an axis with a section; resolvers cast section and section-text items to it.
 */
namespace DravoTec.WinForms.Internal.Highlight {
	public sealed class AxisSectionTest {
		Axis m_axis;
		AxisSection m_section;

		public AxisSectionTest( Axis axis, AxisSection section ) {
			m_axis = axis;
			m_section = section;
		}

		public AxisSection Section {
			get { return m_section; }
		}

		public Axis Axis {
			get { return m_axis; }
		}
	}
}
