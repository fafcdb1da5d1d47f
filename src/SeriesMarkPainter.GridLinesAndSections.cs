/*
 * Paints the axes' zero lines, grid lines and shaded axis ranges, and turns gallery properties
 * into the connection and accumulation flags. DrawValueLine maps a value to a pixel and drops it
 * when it falls outside the chart rectangle. Otherwise it hands the pixel to DrawBackWallLine or
 * DrawSideWallLine, which draw one segment per enumerated rectangle and, in 3D, a second segment
 * running along the depth. FillAxisRange limits two values to the axis range and fills the band
 * between them with PaintWalls or DrawWallPlanes. The last three methods only forward to these.
 */
using System;
using System.Drawing;
using System.Collections;
using DravoTec.WinForms.Internal;
namespace DravoTec.WinForms
{
	internal sealed partial class SeriesMarkPainter : PaintMarkBase
	{
		/// <summary>
		/// Accumulation flags build up in order: stacked or percentage sets Accumulate, a 100%
		/// stack on this series' attributes or the defaults adds PerValue and ReplacePercentage,
		/// series accumulation adds PerSeries, and a cone or pyramid bar on a normal stack adds
		/// PerValue.
		/// </summary>
		private void ApplyGalleryProp(GalleryProp dwTypeProp)
		{
			m_dwTypeProp = dwTypeProp;
			m_bConnected = (m_dwTypeProp & GalleryProp.Connected) != 0;
			if (m_bConnected)
			{
				// Markers count as connected only when both Connected and Marker are set.
				m_connectedMarkers = ((m_dwTypeProp & GalleryProp.Marker) != 0);
			}
			else
			{
				m_connectedMarkers = false;
			}
			if ((m_dwTypeProp & (GalleryProp.Stacked | GalleryProp.Percentage)) != 0)
			{
				m_nAccumulate = ACCUMFLAG.Accumulate;
			}
			else
			{
				m_nAccumulate = 0;
			}
			if ((m_attributesThis != null && m_attributesThis.stacked == Stacked.Stacked100) || m_defaultAttributes.stacked == Stacked.Stacked100)
			{
				m_nAccumulate |= (ACCUMFLAG.PerValue | ACCUMFLAG.ReplacePercentage);
			}
			if ((m_dwTypeProp & GalleryProp.AcumSeries) != 0)
			{
				m_nAccumulate |= (ACCUMFLAG.Accumulate | ACCUMFLAG.PerSeries);
			}
			if (m_attributesThis != null && m_attributesThis.stacked == Stacked.Normal)
			{
				if (m_attributesThis.barShape == BarShape.Cone || m_attributesThis.barShape == BarShape.Pyramid)
				{
					m_nAccumulate |= ACCUMFLAG.PerValue;
				}
			}
			// The gallery object receives the connected-markers value only while a highlight mode
			// is active.
			if (m_modeHighlight != 0)
			{
				m_galleryObject.ConnectedMarkers = m_connectedMarkers;
			}
		}
		private void DrawZeroLines(bool bBack, bool bBefore)
		{
			// In the back pass the zero line is always drawn; otherwise it is drawn before the
			// series when the axis grid is not in front, and after them when it is.
			if (bBack || (bBefore != ((m_axisY.Style & AxisStyles.GridFront) != 0)))
			{
				if (m_axisY.ShouldBreakZero())
				{
					DrawValueLine(bBefore, 0.0, m_axisY, m_scaleInfo.m_bHorizontal, m_axisX.Line, true, HighlightState.Always);
				}
			}
			// The X zero line exists only when the chart uses X data.
			if (m_scaleInfo.m_bUseXData && (bBack || (bBefore != ((m_axisX.Style & AxisStyles.GridFront) != 0))))
			{
				if (m_axisX.ShouldBreakZero())
				{
					DrawValueLine(bBefore, 0.0, m_axisX, !m_scaleInfo.m_bHorizontal, m_axisY.Line, true, HighlightState.Always);
				}
			}
		}
		// zero (base) lines of the axes: before the series on the back wall (3D) or behind the
		// series (2D), after the series in front of them when the axis has its grid in front
		private void PaintAxesBackground(bool show3D, bool before)
		{
			DrawZeroLines(show3D && before, before);
		}
		public int DrawValueLine(bool bBack, double value, Axis axis, bool bVertical, Line line, bool bDraw, HighlightState state)
		{
			Pen pen = CreatePenWithDimming(line, state);
			// A pixel outside the chart rectangle becomes -1; with bDraw false the in-range pixel
			// is still returned, so callers can get a position without drawing.
			int pixel = axis.ValueToPixel(value);
			// Not vertical means a horizontal line at a y pixel, checked against top and bottom.
			if (!bVertical)
			{
				if (pixel < m_scaleInfo.m_rcChart.top || pixel > m_scaleInfo.m_rcChart.bottom)
				{
					pixel = -1;
				}
				else if (bDraw)
				{
					DrawBackWallLine(pen, pixel, bBack);
				}
			}
			else
			{
				if (pixel < m_scaleInfo.m_rcChart.left || pixel > m_scaleInfo.m_rcChart.right)
				{
					pixel = -1;
				}
				else if (bDraw)
				{
					DrawSideWallLine(pen, pixel, bBack);
				}
			}
			pen.Dispose();
			return pixel;
		}
		public void DrawBackWallLine(Pen penMarker, int yV, bool bBack)
		{
			// Which end gets the depth segment depends on the sign of m_x3DSig, and the choice is
			// reversed between the back and front passes.
			bool bRight = (m_scaleInfo.m_x3DSig >= 0) ? bBack : !bBack;
			// Pane rectangles are enumerated only for horizontal charts; the side-wall method
			// passes them in the opposite case.
			IEnumerator enumerator = new MarkRectangleEnumerable(m_scaleInfo.m_bHorizontal ? m_chart.Panes : null, m_scaleInfo).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Rectangle r = (Rectangle)enumerator.Current;
					if (!IsFlag(AttributesFlags.Show3D))
					{
						m_gx.DrawLine(penMarker, r.Left, yV, r.Right, yV);
					}
					else
					{
						// The back pass draws at wall depth; the front pass uses the opposite
						// face, zMax when the wall sits at depth 0, else 0.
						int zV;
						if (bBack)
							zV = m_scaleInfo.m_zWall;
						else if (m_scaleInfo.m_zWall == 0)
							zV = m_scaleInfo.m_zMax;
						else
							zV = 0;
						m_engine3D.DrawLine(m_gx, penMarker, r.Left, yV, zV, r.Right - 1, yV, zV);
						int xV = bRight ? r.Right - 1 : r.Left;
						// This segment runs the full depth from 0 to zMax at one end, joining the
						// line on the side wall.
						m_engine3D.DrawLine(m_gx, penMarker, xV, yV, 0, xV, yV, m_scaleInfo.m_zMax);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
		public void DrawSideWallLine(Pen penMarker, int xV, bool bBack)
		{
			IEnumerator enumerator = new MarkRectangleEnumerable(m_scaleInfo.m_bHorizontal ? null : m_chart.Panes, m_scaleInfo).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Rectangle r = (Rectangle)enumerator.Current;
					if (!IsFlag(AttributesFlags.Show3D))
					{
						m_gx.DrawLine(penMarker, xV, r.Top, xV, r.Bottom);
						continue;
					}
					int z0;
					if (bBack)
						z0 = m_scaleInfo.m_zWall;
					else if (m_scaleInfo.m_zWall == 0)
						z0 = m_scaleInfo.m_zMax;
					else
						z0 = 0;
					m_engine3D.DrawLine(m_gx, penMarker, xV, r.Bottom, z0, xV, r.Top, z0);
					// Whether a floor is shown decides if the depth segment follows the bottom or
					// the top edge.
					bool bBottom = m_scaleInfo.HasFloor ? bBack : !bBack;
					int pt = bBottom ? r.Bottom : r.Top;
					m_engine3D.DrawLine(m_gx, penMarker, xV, pt, 0, xV, pt, m_scaleInfo.m_zMax);
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
		public void FillAxisRange(Brush brush, Color color, double value1, double value2, Axis axis)
		{
			double aMin;
			double aMax;
			// The ordered bounds of the axis feed AdornmentPainter.Range for both values; if the
			// results are equal the band is empty and nothing is painted.
			axis.GetOrderedRange(out aMin, out aMax, true);
			value1 = AdornmentPainter.Range(value1, aMin, aMax);
			value2 = AdornmentPainter.Range(value2, aMin, aMax);
			if (value1 != value2)
			{
				m_engine3D.SelectColor(m_gx, brush, color, BorderEffect.None);
				// value2 gives the first pixel and value1 the second, one pixel less, so the band
				// ends just short of value1.
				int y1 = axis.ValueToPixel(value2);
				int y2 = axis.ValueToPixel(value1) - 1;
				if (axis.IsHorizontal(m_scaleInfo))
				{
					this.PaintWalls(brush, y1, y2);
				}
				else
				{
					this.DrawWallPlanes(brush, y1, y2);
				}
			}
		}
		private void DrawWallPlanes(Brush brush, int y1, int y2)
		{
			Point3D[] bottom = new Point3D[4];
			Point3D[] top = new Point3D[4];
			// The bottom quad lies at wall depth between y1 and y2, with its x edges set per
			// rectangle and inset one pixel.
			bottom[0].z = bottom[1].z = bottom[2].z = bottom[3].z = m_scaleInfo.m_zWall;
			// The top quad lies in the plane x = m_xWall, spanning depth 0 to zMax, and is painted
			// only in 3D.
			top[0].x = top[1].x = top[2].x = top[3].x = m_scaleInfo.m_xWall;
			top[1].z = top[2].z = 0;
			top[0].z = top[3].z = m_scaleInfo.m_zMax;
			bottom[0].y = bottom[1].y = top[0].y = top[1].y = y1;
			bottom[2].y = bottom[3].y = top[2].y = top[3].y = y2;
			// The outline pen uses the fill brush and is disposed once every rectangle is drawn.
			Pen pen = new Pen(brush);
			try
			{
				IEnumerator enumerator = new MarkRectangleEnumerable(m_scaleInfo.m_bHorizontal ? m_chart.Panes : null, m_scaleInfo).GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						Rectangle r = (Rectangle)enumerator.Current;
						bottom[0].x = bottom[3].x = r.Left + 1;
						bottom[1].x = bottom[2].x = r.Right - 1;
						m_engine3D.Polygon3D(m_gx, bottom, 4, brush, pen);
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			finally
			{
				if (pen != null)
				{
					((IDisposable)pen).Dispose();
				}
			}
			if (IsFlag(AttributesFlags.Show3D))
			{
				m_engine3D.Plane(m_gx, top, 4, brush, null);
			}
		}
		// names the axis, section and grid-line painters call the above by
		public int PaintGridLine(bool bBack, double value, Axis axis, bool bVertical, CustomGridLine gridLine, bool bDraw, HighlightState state)
		{
			return DrawValueLine(bBack, value, axis, bVertical, gridLine, bDraw, state);
		}
		public void DrawAxisSection(Brush brush, Color line, double value1, double value2, Axis axis)
		{
			FillAxisRange(brush, line, value1, value2, axis);
		}
		public void FillRectangle(Brush brush, Color line, double value1, double value2, Axis axis)
		{
			FillAxisRange(brush, line, value1, value2, axis);
		}
	}
}
