/*
 * Describes the series/point item being queried: its Series and Point indices, plus flags for
 * in-between positions, connected markers and ForcePoint. In SeriesPointResolver, -2 in either
 * index matches anything, ForcePoint switches the comparison to the real point, and CanHighlight
 * writes indices back into this object.
 */
namespace DravoTec.WinForms.Internal.Highlight {
	public sealed class SeriesPointInfo
	{
		private int m_series;
		private int m_point;
		private bool m_inBetween;
		private bool m_connectedMarkers;
		bool m_forcePoint;

		public SeriesPointInfo() {
		}

		public int Series 
		{
			get { return m_series; }
			set { m_series = value; }
		}

		public int Point 
		{
			get { return m_point; }
			set { m_point = value; }
		}

		public bool InBetween 
		{
			get { return m_inBetween; }
			set { m_inBetween = value; }
		}

		public bool ConnectedMarkers 
		{
			get { return m_connectedMarkers; }
			set { m_connectedMarkers = value; }
		}

		public bool ForcePoint {
			get { return m_forcePoint; }
			set { m_forcePoint = value; }
		}
	}
}
