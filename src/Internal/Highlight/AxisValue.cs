/*
 * Mutable pair of an axis and a value, used as the item for axis queries.
 */
namespace DravoTec.WinForms.Internal.Highlight {
	public sealed class AxisValue {
		private Axis m_axis;
		private double m_value;

		public AxisValue( Axis axis, double value ) { 
			m_axis = axis;
			m_value = value;
		}

		/// <summary>
		/// Value keeps its default of 0.
		/// </summary>
		public AxisValue( Axis axis ) {
			m_axis = axis;
		}

		public Axis Axis {
			get { return m_axis; }
			set { m_axis = value; }
		}

		public double Value {
			get { return m_value; }
			set { m_value = value; }
		}
	}
}
