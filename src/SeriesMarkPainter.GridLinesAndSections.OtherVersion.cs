/*
 * Draws chart grid lines and filled wall bands, and turns gallery property bits into connection
 * and accumulation flags. ApplyGalleryProp sets the connected, marker and ACCUMFLAG state from the
 * gallery bits and the stacked attributes. DrawFrontGrids sends each scrollable axis to
 * DrawValueLine, which turns a value into a pixel, returns -1 when that pixel falls outside the
 * chart rectangle, and otherwise draws through DrawSideWallLine or DrawBackWallLine. Those two
 * draw one line per pane, through m_engine3D in 3D or directly on m_gx otherwise. FillAxisRange
 * maps a value range to pixels and fills it as wall planes.
 */
using System.Windows.Forms;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	sealed partial class SeriesMarkPainter : PaintMarkBase {

		void ApplyGalleryProp( GalleryProp dwTypeProp ) {
			m_dwTypeProp = dwTypeProp;
			m_bConnected = ( m_dwTypeProp & GalleryProp.Connected ) != 0;
			// Markers count only for connected galleries; unconnected ones always get false.
			m_bConnectedMarkers = m_bConnected ? ( m_dwTypeProp & GalleryProp.Marker ) != 0 : false;
			m_nAccumulate = ( m_dwTypeProp & ( GalleryProp.Stacked | GalleryProp.Percentage )) != 0 ? ACCUMFLAG.Orthogonalize : ACCUMFLAG.None;
			// The series' own attributes are optional, but Stacked100 on either them or the
			// gallery adds per-value, percentage-replacing accumulation.
			if(( m_attributesThis != null && m_attributesThis.stacked == Stacked.Stacked100 ) || m_attributesGallery.stacked == Stacked.Stacked100 )
				m_nAccumulate |= ACCUMFLAG.PerValue | ACCUMFLAG.ReplacePercentage;
			if(( m_dwTypeProp & GalleryProp.AcumSeries ) != 0 )
				m_nAccumulate |= ACCUMFLAG.Accumulate | ACCUMFLAG.PerSeries;
			// With normal stacking, cone and pyramid bars also accumulate per value.
			if( m_attributesThis != null && m_attributesThis.stacked == Stacked.Normal ) {
				if( m_attributesThis.barShape == BarShape.Cone || m_attributesThis.barShape == BarShape.Pyramid )
					m_nAccumulate |= ACCUMFLAG.PerValue;
				}
			// The gallery object gets the marker flag only outside normal highlight mode.
			if( m_modeHighlight != HighlightMode.Normal ) {
				m_galleryObj.ConnectedMarkers = m_bConnectedMarkers;
				}
		}

		void DrawFrontGrids( bool bAllGrids, bool bBehind ) {
			// An axis draws in this pass when all grids are requested, or when bBehind matches the
			// axis lacking GridFront. For example, bBehind true with GridFront clear draws, and
			// bBehind false then skips it.
			if(( bAllGrids || bBehind == (( m_axisY.Style & AxisStyles.GridFront ) == 0 )) && m_axisY.IsScrollable() )
				DrawValueLine( bBehind, 0.0, m_axisY, m_scaleInfo.m_bHorizontal, m_axisX.Line, true, HighlightState.Always );
			if( m_scaleInfo.m_bUseXData && ( bAllGrids || bBehind == (( m_axisX.Style & AxisStyles.GridFront ) == 0 )) && m_axisX.IsScrollable() )
				DrawValueLine( bBehind, 0.0, m_axisX, !m_scaleInfo.m_bHorizontal, m_axisY.Line, true, HighlightState.Always );
		}

		#region DrawValueLine

		public int DrawValueLine( bool bOrthog, double dUnity, Axis axView, bool bUnityGrid, Line lnGrid, bool bUnityBehind, HighlightState hs ) {
			Pen pen = CreatePenWithDimming( lnGrid, hs );
			int n = axView.ValueToPixel( dUnity );
			// The unity pixel is checked against the chart's left/right edges for a side-wall
			// line, or against its top/bottom edges for a back-wall line.
			if( bUnityGrid ) {
				if( n < m_scaleInfo.m_rcChart.left || n > m_scaleInfo.m_rcChart.right )
					n = -1;
				else if( bUnityBehind )
					DrawSideWallLine( pen, n, bOrthog );
				}
			else {
				if( n < m_scaleInfo.m_rcChart.top || n > m_scaleInfo.m_rcChart.bottom )
					n = -1;
				else if( bUnityBehind )
					DrawBackWallLine( pen, n, bOrthog );
				}
			// The pen is created in this method, so it is disposed here after drawing.
			pen.Dispose();
			return n;
			}

		public void DrawBackWallLine( Pen pen, int y, bool bOrthog ) {
			// With a negative x3DSig the depth edge flips sides, so bOrthog true then selects the
			// left edge.
			bool bRight = m_scaleInfo.m_x3DSig >= 0 ? bOrthog : !bOrthog;
			foreach( Rectangle rgn in new PaneEnumerator( m_scaleInfo.m_bHorizontal ? m_panes : null, m_scaleInfo ) ) {
				if( IsFlag( AttributesFlags.Show3D ) ) {
					int iz;
					// Orthogonal lines sit at the wall depth. Other lines take depth 0, or zMax
					// when the wall itself is at depth 0, which puts them on the opposite face.
					if( bOrthog )
						iz = m_scaleInfo.m_zWall;
					else if( m_scaleInfo.m_zWall != 0 )
						iz = 0;
					else
						iz = m_scaleInfo.m_zMax;
					m_engine3D.DrawLine( m_gx, pen, rgn.Left, y, iz, rgn.Right - 1, y, iz );
					int ix = bRight ? rgn.Right - 1 : rgn.Left;
					// A second segment runs along one pane edge through the full depth from 0 to
					// zMax.
					m_engine3D.DrawLine( m_gx, pen, ix, y, 0, ix, y, m_scaleInfo.m_zMax );
					}
				else {
					m_gx.DrawLine( pen, rgn.Left, y, rgn.Right, y );
					}
				}
			}

		public void DrawSideWallLine( Pen pen, int x, bool bOrthog ) {
			// Panes are passed here only for vertical charts, the opposite of the back-wall case.
			foreach( Rectangle rgn in new PaneEnumerator( m_scaleInfo.m_bHorizontal ? null : m_panes, m_scaleInfo ) ) {
				if( IsFlag( AttributesFlags.Show3D ) ) {
					int iz;
					if( bOrthog )
						iz = m_scaleInfo.m_zWall;
					else if( m_scaleInfo.m_zWall != 0 )
						iz = 0;
					else
						iz = m_scaleInfo.m_zMax;
					m_engine3D.DrawLine( m_gx, pen, x, rgn.Bottom, iz, x, rgn.Top, iz );
					// A floor puts orthogonal depth segments on the pane bottom; otherwise they go
					// on the top.
					bool bBottom = m_scaleInfo.HasFloor ? bOrthog : !bOrthog;
					int iy = bBottom ? rgn.Bottom : rgn.Top;
					m_engine3D.DrawLine( m_gx, pen, x, iy, 0, x, iy, m_scaleInfo.m_zMax );
					}
				else {
					m_gx.DrawLine( pen, x, rgn.Top, x, rgn.Bottom );
					}
				} // foreach( Rectangle rgn
			} // DrawSideWallLine()

		#endregion

		public void FillAxisRange( Brush brushWall, Color clrWall, double dBase, double dUnit, Axis axView ) {
			double dLogBase, dLogZero;
			axView.GetLogRange( out dLogBase, out dLogZero, true );
			// Both ends are converted to the axis log scale before comparing, so an empty range
			// draws nothing.
			dBase = GeometryUtil.ToLogScale( dBase, dLogBase, dLogZero );
			dUnit = GeometryUtil.ToLogScale( dUnit, dLogBase, dLogZero );
			if( dBase == dUnit )
				return;
			m_engine3D.SelectColor( m_gx, brushWall, clrWall, BorderEffect.None );
			int iUnit = axView.ValueToPixel( dUnit );
			int iBase = axView.ValueToPixel( dBase ) - 1;
			if( axView.IsHorizontal( m_scaleInfo ) ) {
				DrawWallPlanesHorizontal( brushWall, iUnit, iBase );
				}
			else {
				DrawWallPlanes( brushWall, iUnit, iBase );
				}
			}

		void DrawWallPlanes( Brush br, int iUnit, int iBase ) {
			int xw = m_scaleInfo.m_xWall;
			int zw = m_scaleInfo.m_zWall;
			int zm = m_scaleInfo.m_zMax;
			// back wall plane and side wall plane
			Point3D[] plane1 = new Point3D[ 4 ] {
				new Point3D( 0, iUnit, zw ),
				new Point3D( 0, iUnit, zw ),
				new Point3D( 0, iBase, zw ),
				new Point3D( 0, iBase, zw ),
				};
			Point3D[] plane2 = new Point3D[ 4 ] {
				new Point3D( xw, iUnit, zm ),
				new Point3D( xw, iUnit, 0 ),
				new Point3D( xw, iBase, 0 ),
				new Point3D( xw, iBase, zm ),
				};
			Pen penPlane = new Pen( br );
			try {
				foreach( Rectangle rgn in new PaneEnumerator( m_scaleInfo.m_bHorizontal ? m_panes : null, m_scaleInfo ) ) {
					// Only the x corners change per pane, inset one pixel from each pane side.
					plane1[ 0 ].x = plane1[ 3 ].x = rgn.Left + 1;
					plane1[ 1 ].x = plane1[ 2 ].x = rgn.Right - 1;
					m_engine3D.Polygon3D( m_gx, plane1, 4, br, penPlane );
					}
				}
			finally {
				// The finally block disposes the pen even if a polygon call throws.
				penPlane.Dispose();
				}
			// The side plane is drawn once, and only in 3D, after the per-pane back planes.
			if( IsFlag( AttributesFlags.Show3D ) )
				m_engine3D.Plane( m_gx, plane2, 4, br, null );
			}
		} // class SeriesMarkPainter
	} // namespace DravoTec.WinForms
