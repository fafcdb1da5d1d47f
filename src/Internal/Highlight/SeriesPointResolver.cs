/*
 * Resolves highlight states when the target is a series, a point index, or one point of a series.
 * A series of -1 means a point-only target, and a point of -1 means a series-only target. The
 * constructor turns the series into a range using GetSeriesRange and, for series-only targets,
 * keeps that series' X and Y axes. GetState compares SeriesPointInfo items against the range and
 * point, and it also decides axes, axis sections and custom grid lines relative to the target.
 * CanHighlight accepts only the item kind that fits the target and writes the target indices into
 * the caller's item.
 */
using DravoTec.WinForms;
using DravoTec.WinForms.Internal.Highlight;


namespace DravoTec.WinForms.Internal.Highlight {
	public sealed class SeriesPointResolver: IHighlightResolver {
			#region --- various constructors ---
			public SeriesPointResolver( Chart chart, int series, int point, DravoTec.WinForms.Pane pane, bool inBetween, bool connectedMarkers, int realPoint ) {
				m_chart = chart;
				m_point = point;
				// With -1 there is no range: m_lastSeries stays 0.
				if ( series == -1 ) {
					m_series = -1;
				} else {
					int firstSeries, pointCount;
					// The range runs from firstSeries up to, but not including, firstSeries plus
					// the count. Example: first 3 and count 2 match series 3 and 4.
					chart.GetSeriesRange( series, out firstSeries, out pointCount );
					m_series = firstSeries;
					m_lastSeries = firstSeries + pointCount;
				}
				// The axes are kept only for series-only targets; they are indexed with the series
				// argument itself.
				if ( chart != null && point == -1 ) {
					DravoTec.WinForms.SeriesAttributes seriesAt = chart.Series[ series ];
					m_axisY = seriesAt.AxisY;
					m_axisX = seriesAt.AxisX;
				}
				m_pane = pane;
				m_inBetween = inBetween;
				m_connectedMarkers = connectedMarkers;
				m_realPoint = realPoint;
			}
			/// <summary>
			/// Uses point as the real point, so ForcePoint makes no difference for resolvers built
			/// this way.
			/// </summary>
			public SeriesPointResolver( Chart chart, int series, int point, DravoTec.WinForms.Pane pane, bool inBetween, bool connectedMarkers ) : this( chart, series, point, pane, inBetween, connectedMarkers, point ) {}
			public SeriesPointResolver( Chart chart, int series, int point ) : this( chart, series, point, null, false, false ) {}
			#endregion

			/// <summary>
			/// Equal when first series, point and in-between flag match; pane, chart, connected
			/// markers and real point are not compared.
			/// </summary>
			public override bool Equals( object obj ) {
				SeriesPointResolver spr = obj as SeriesPointResolver;
				if ( spr == null ) return false;
				return m_series == spr.m_series && m_point == spr.m_point && m_inBetween == spr.m_inBetween;
			}

			public override int GetHashCode() {
				return base.GetHashCode();
			}

			/// <summary>
			/// A point of -2 matches anything, and ForcePoint compares against m_realPoint. Unless
			/// both sides use connected markers, only an exact index matches. An in-between target
			/// also matches the next marker, so target 4 matches 4 and 5. A marker target also
			/// matches the in-between slot before it, so target 4 matches 3 and 4.
			/// </summary>
			bool PointMatchImpl( SeriesPointInfo spi ) 
			{
				int point = spi.Point;
				if ( point == -2 ) return true;
				int target = spi.ForcePoint ? m_realPoint : m_point;
				if ( !m_connectedMarkers || !spi.ConnectedMarkers ) return point == target;
				if ( m_inBetween ) {
					if ( spi.InBetween ) return point == target;
					if ( point == target ) return true;
					return point - 1 == target;
				}
				else {
					if ( !spi.InBetween ) return point == target;
					if ( point == target ) return true;
					return point == target - 1;
				}
			}
			
			/// <summary>
			/// A series of -2 matches anything; otherwise the item's series must lie in the range
			/// from m_series up to, but not including, m_lastSeries.
			/// </summary>
			bool SeriesMatchImpl( SeriesPointInfo spi )
			{
				return ( spi.Series == -2 ) || ( spi.Series < m_series ? false : ( ( spi as SeriesPointInfo ).Series< m_lastSeries ? true : false ) );
			}

		#region IHighlightResolver Members
				HighlightState IHighlightResolver.GetState( HighlightType itemType, object item ) 
				{
					bool matches = false;
					SeriesPointInfo spi = null;
					int point = m_point;
					// Only series and point item types carry a SeriesPointInfo. ForcePoint changes
					// the point used by the -1 checks as well as the one used in matching.
					if ( itemType == HighlightType.Series || itemType == HighlightType.Point || itemType == HighlightType.SeriesPoint ) {
						spi = item as SeriesPointInfo;
						if ( spi.ForcePoint ) point = m_realPoint;
					}
					switch ( itemType ) {
						case HighlightType.Series:
							// Series items react only to series-only targets. A non-matching
							// series is dimmed when there is no pane or chart, or when it shares
							// the target pane; series in other panes stay Normal.
							if ( point != -1 ) return HighlightState.Normal;
							matches = SeriesMatchImpl( spi );
							if ( matches ) return HighlightState.Highlighted;
							if ( m_pane == null || m_chart == null ) return HighlightState.Dimmed;
							if ( m_chart.Series[ spi.Series ].Pane == m_pane ) return HighlightState.Dimmed;
							return HighlightState.Normal;

						case HighlightType.Point:
							// Point items react only to point-only targets.
							if ( m_series != -1 ) return HighlightState.Normal;
							matches = PointMatchImpl( spi );
							if ( matches ) return HighlightState.Highlighted;
							return HighlightState.Dimmed;

						case HighlightType.SeriesPoint:
							matches = true;
							// For a point-only target with a pane, series in other panes stay
							// Normal; otherwise the series must be in range. The point is also
							// checked unless the target is series-only. Example: a series-only
							// target for series 3–4 highlights series 4, point 7.
							if ( m_series == -1 ) {
								if ( m_pane != null && m_chart.Series[ spi.Series ].Pane != m_pane ) return HighlightState.Normal;
							} else {
								matches &= SeriesMatchImpl( spi );
							}
							if ( point != -1 ) matches &= PointMatchImpl( spi );
							if ( matches ) return HighlightState.Highlighted;
							return HighlightState.Dimmed;

						case HighlightType.Axis:
						case HighlightType.AxisValue:
							// Only series-only targets affect axes. The series' own X and Y axes
							// stay Normal. Other axes are dimmed when there is no pane or they
							// share the target pane; the rest stay Normal.
							if ( point != -1 || m_series == -1 ) return HighlightState.Normal;
							AxisValue av = (AxisValue)item;
							if ( m_axisY == av.Axis ) return HighlightState.Normal;
							if ( m_axisX == av.Axis ) return HighlightState.Normal;
							if ( m_pane == null || m_pane == av.Axis.GetPane() ) return HighlightState.Dimmed;
							return HighlightState.Normal;

						case HighlightType.AxisSection:
							AxisSection section = ((AxisSectionTest)item).Section;
							// A section series of -3 stays Normal and other negative values dim. A
							// non-negative value is highlighted only when it equals the first
							// series of the range.
							if ( section.Series < 0 ) {
								if ( section.Series == -3 ) return HighlightState.Normal;
								return HighlightState.Dimmed;
							}
							if ( section.Series != m_series ) return HighlightState.Dimmed;
							return HighlightState.Highlighted;

						case HighlightType.AxisSectionText:
						case HighlightType.Attributes:
							return HighlightState.Normal;

						case HighlightType.CustomGridLine:
							DravoTec.WinForms.CustomGridLine gLine = (DravoTec.WinForms.CustomGridLine)item;
							// Grid lines follow the same rule as sections, using their
							// Highlight.Series.
							if ( gLine.Highlight.Series < 0 ) {
								if ( gLine.Highlight.Series == -3 ) return HighlightState.Normal;
								return HighlightState.Dimmed;
							}
							if ( gLine.Highlight.Series != m_series ) return HighlightState.Dimmed;
							return HighlightState.Highlighted;

						default:
							return HighlightState.Normal;
					}
				}

				Highlightable IHighlightResolver.CanHighlight( HighlightType itemType, object item ) {
					SeriesPointInfo spi = null;
					int point = m_point;
					if ( itemType == HighlightType.Series || itemType == HighlightType.Point || itemType == HighlightType.SeriesPoint ) {
						spi = item as SeriesPointInfo;
						if ( spi.ForcePoint ) point = m_realPoint;
					}
					switch ( itemType ) {
						case HighlightType.Series:
							// Each kind accepts only its matching target shape, then writes the
							// target indices into the item so the caller knows what to highlight.
							if ( m_series == -1 || point != -1 ) return Highlightable.No;
							spi.Series = m_series;
							return Highlightable.Yes;

						case HighlightType.Point:
							if ( point == -1 || m_series != -1 ) return Highlightable.No;
							spi.Point = point;
							return Highlightable.Yes;

						case HighlightType.SeriesPoint:
							if ( point == -1 || m_series == -1 ) return Highlightable.No;
							spi.Point = point;
							spi.Series = m_series;
							return Highlightable.Yes;

						case HighlightType.Axis:
							if ( point != -1 ) return Highlightable.No;
							// Series-only targets answer Yes combined with Unknown for axes.
							if ( m_series != -1 ) return Highlightable.Yes|Highlightable.Unknown;
							return Highlightable.No;
					}
					return Highlightable.No;
				}

				bool IHighlightResolver.OnKey( bool verticalArrows, System.Windows.Forms.KeyEventArgs args ) { return false; }

				HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs() {
					// The track object receives the inverse of the in-between flag.
					return new HighlightingEventArgs( new PointTrackObject( m_chart, m_series, m_point, !m_inBetween, m_connectedMarkers ) );
				}
			#endregion

		/// <summary>
		/// m_lastSeries is the exclusive end of the series range and stays 0 when the series is -1.
		/// </summary>
		int m_series, m_lastSeries;
		int m_point;
		Pane m_pane;
		Chart m_chart;
		Axis m_axisY, m_axisX;
		bool m_inBetween, m_connectedMarkers;
		/// <summary>
		/// The point compared instead of m_point whenever an item sets ForcePoint.
		/// </summary>
		int m_realPoint;
	}
}
