/*
 * Paints a chart's markers point by point. PaintMarkers installs a clip region and then repeats
 * BeginLoop, CreateGDIObjects, PaintPoints and EndLoop until m_nValues reaches zero; afterwards it
 * draws labels and restores the saved clip. PaintPoints tests the current value against the axis
 * limits, clips the segment from the previous point, and may paint clipped intersection points
 * before the main gallery call. EndLoop moves the series and point cursors in the direction of the
 * sign fields, and ComputeSeriesOffsets resets stacking totals and moves the cluster or
 * side-by-side slot when a group of series is used up. All of these share state through the
 * painter's fields, so their order matters.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	internal sealed partial class SeriesMarkPainter : PaintMarkBase {
		/// <summary>
		/// With moveSeries set, series advance first; past the last series the cursor wraps to the
		/// first series, moves to the next point and restarts the cluster and side slots for that
		/// direction. Hidden series are skipped when MultiFlag.Visible is set or panes exist.
		/// </summary>
		public override void EndLoop(int moveSeries, int movePoint) {
			m_previousSeries = m_currentSeries;
			m_previousPoint = m_currentPoint;
			if (moveSeries != 0) {
				bool pointAdvanced = false;
				int startCluster = m_nCluster;
				while (true) {
					int previousSeries = m_currentSeries;
					bool seriesAdvanced = false;
					if (m_currentSeries != m_lastSeries) {
						seriesAdvanced = true;
						m_currentSeries += m_seriesSign;
					} else {
						m_currentSeries = m_firstSeries;
						if (m_currentPoint != m_lastPoint) {
							pointAdvanced = true;
							ComputeSeriesOffsets(previousSeries);
							m_nCluster = m_seriesSign > 0 ? 0 : m_nDepth - 1;
							m_nSide = m_seriesSign > 0 ? 0 : m_nSideBySide - 1;
							m_currentPoint += m_pointSign;
							m_nThisCluster = GetReqSeries(m_currentSeries);
						}
					}
					SeriesAttributes attributes = m_paintedChart.GetSeriesAttributes(m_currentSeries);
					bool visible = attributes.Visible;
					Gallery gallery = attributes.Gallery;
					if (!visible && (IsMulti(MultiFlag.Visible) || m_panes != null)) {
						continue;
					}
					// Offsets are updated only after the visibility test, so a skipped hidden
					// series does not use up the group counter here.
					if (seriesAdvanced) {
						ComputeSeriesOffsets(previousSeries);
					}
					bool found;
					if (!IsMulti(MultiFlag.Gallery)) {
						found = true;
					} else if (m_attributesThis.gallery != gallery) {
						found = false;
					} else {
						// With several galleries, a series is accepted only if it has the current
						// gallery and the cluster index is back at its value from before the loop.
						found = startCluster == m_nCluster;
					}
					if (found) {
						break;
					}
					// If the points ran out without a match, the point rewinds to the first and
					// the search stops.
					if (!pointAdvanced && m_currentPoint == m_lastPoint) {
						m_currentPoint = m_firstPoint;
						break;
					}
				}
			}
			// With movePoint set, points advance first; after the last point the next visible
			// series starts at the first point, stopping at the last series even if it is hidden.
			if (movePoint != 0) {
				if (m_currentPoint != m_lastPoint) {
					m_currentPoint += m_pointSign;
				} else if (m_currentSeries != m_lastSeries) {
					m_currentPoint = m_firstPoint;
					int previousSeries = m_currentSeries;
					bool visible;
					do {
						m_currentSeries += m_seriesSign;
						visible = m_ambient.IsSeriesVisible(m_currentSeries);
					} while (m_currentSeries != m_lastSeries && (IsMulti(MultiFlag.Visible) || m_panes != null) && !visible);
					ComputeSeriesOffsets(previousSeries);
				}
			}
			// Each pass uses up one value; PaintMarkers stops when this reaches zero.
			m_nValues--;
			m_attributesThis.markerShape = m_nOriginalMarkerShape;
			graphics.CurrentObject = null;
		}

		/// <summary>
		/// Decrements the group counter and does nothing more until it reaches zero. For example,
		/// with RequiredSeries 2 the first call leaves 1 and returns, and the second call reaches 0
		/// and goes on.
		/// </summary>
		private void ComputeSeriesOffsets(int series) {
			int remaining = m_nThisCluster - 1;
			m_nThisCluster = remaining;
			if (remaining != 0) {
				return;
			}
			SeriesAttributes previous = m_paintedChart.GetSeriesAttributes(series);
			Gallery previousGallery = previous.Gallery;
			GalleryProp previousProp = previous.TypeProp;
			SeriesAttributes current = m_paintedChart.GetSeriesAttributes(m_currentSeries);
			Gallery currentGallery = current.Gallery;
			GalleryProp currentProp = current.TypeProp;
			bool newGroup;
			// Without multi-stacking, a group ends unless stacking is on. With multi-stacking, the
			// group continues only if both series use the same gallery and both galleries support
			// stacking; the direction decides which series' own Stacked setting is checked.
			if (!m_scaleInfo.m_multiStacked) {
				newGroup = m_attributesThis.stacked == Stacked.No;
			} else {
				bool currentStacked = m_paintedChart.GetSeriesAttributes(m_currentSeries).Stacked && (currentProp & GalleryProp.Stacked) != 0;
				if (m_seriesSign >= 0) {
					newGroup = !currentStacked || (previousProp & GalleryProp.Stacked) == 0 || previousGallery != currentGallery;
				} else {
					bool previousStacked = m_paintedChart.GetSeriesAttributes(series).Stacked && (previousProp & GalleryProp.Stacked) != 0;
					newGroup = !previousStacked || (currentProp & GalleryProp.Stacked) == 0 || previousGallery != currentGallery;
				}
			}
			if (newGroup) {
				m_dAcumMax = 0d;
				m_dAcumMin = 0d;
			}
			m_nThisCluster = current.RequiredSeries;
			if (!newGroup) {
				return;
			}
			// The slot wraps within its range. For example, with m_nDepth 3 and sign +1, cluster 2
			// becomes 3 and then wraps to 0.
			if (IsFlag(AttributesFlags.Cluster)) {
				m_nCluster += m_seriesSign;
				bool wrapped = m_seriesSign > 0 ? m_nCluster >= m_nDepth : m_seriesSign < 0 && m_nCluster < 0;
				if (wrapped) {
					m_nCluster = m_seriesSign > 0 ? 0 : m_nDepth - 1;
				}
			} else if (!IsMulti(MultiFlag.Gallery) || (previousProp & GalleryProp.SideBySide) != 0) {
				m_nSide += m_seriesSign;
				bool wrapped = m_seriesSign > 0 ? m_nSide >= m_nSideBySide : m_seriesSign < 0 && m_nSide < 0;
				if (wrapped) {
					m_nSide = m_seriesSign > 0 ? 0 : m_nSideBySide - 1;
				}
			}
		}

		/// <summary>
		/// Grows the rectangle by the depth offset in width and height and moves it up by the same
		/// amount, disposing any earlier region.
		/// </summary>
		private void SetClipRegion(Rectangle bounds) {
			bounds.Width += m_scaleInfo.m_zDesp;
			bounds.Height += m_scaleInfo.m_zDesp;
			bounds.Y -= m_scaleInfo.m_zDesp;
			if (m_regionClip != null) {
				m_regionClip.Dispose();
			}
			m_regionClip = new Region(bounds);
		}

		public void PaintMarkers() {
			int nextSeries, nextPoint;
			m_bDetecting = false;
			// The original clip is kept so it can be restored after all points are painted.
			m_regionFull = graphics.Clip;
			SetClipRegion(new Rectangle(m_rcChart.X, m_rcChart.Y, m_rcChart.Width, m_rcChart.Height));
			bool noHighlight = m_modeHighlight == Internal.Highlight.HighlightModes.None;
			while (m_nValues != 0) {
				BeginLoop();
				CreateGDIObjects(noHighlight);
				PaintPoints(out nextSeries, out nextPoint);
				EndLoop(nextSeries, nextPoint);
			}
			if (m_labelOrganizer != null) {
				m_labelOrganizer.DrawLabels(graphics, m_bConnected);
			}
			graphics.Clip = m_regionFull;
			if (m_regionFull != null) {
				m_regionFull.Dispose();
			}
			m_regionClip.Dispose();
			m_regionClip = null;
			m_regionFull = null;
			graphics.CurrentObject = null;
		}

		public void PaintPoints(out int nextSeries, out int nextPoint) {
			Outside clipped = Outside.None;
			int clippedCount = 0;
			Point[] clipPoints = new Point[3];
			if (!m_hidden) {
				// With percentage replacement, a small tolerance stops values that sit at a limit
				// through rounding from being marked as outside.
				double tolerance = (m_nAccumulate & ACCUMFLAG.ReplacePercentage) != 0 ? 0.0001 : 0d;
				if (m_dValue + tolerance < m_minY) {
					// A negative pixel scale flips the axis, so the same value test maps to the
					// opposite screen side.
					clipped |= m_axisY.PixelsPerUnit < 0d ? Outside.Down : Outside.Up;
				}
				if (m_dValue > m_maxY + tolerance) {
					clipped |= m_axisY.PixelsPerUnit < 0d ? Outside.Up : Outside.Down;
				}
				if (m_scaleInfo.m_bUseXData) {
					double x = m_scaleInfo.m_data.X[m_currentSeries, m_currentPoint];
					if (x < m_minX) {
						clipped |= m_axisX.PixelsPerUnit < 0d ? Outside.Right : Outside.Left;
					}
					if (x > m_maxX) {
						clipped |= m_axisX.PixelsPerUnit < 0d ? Outside.Left : Outside.Right;
					}
				}
				if ((m_dwTypeProp & GalleryProp.NoClip) == 0) {
					RECT bounds = new RECT(m_minXPix, m_minYPix, m_maxXPix, m_maxYPix);
					RECT segment = new RECT(m_xyLastIndex, m_xyLastValue, m_xyIndex, m_xyValue);
					// Clipping continues from the previous point only for connected, unstacked,
					// visible segments that are not the first point.
					bool fromLast = m_bConnected
						&& m_currentPoint != m_firstPoint
						&& m_attributesThis.stacked == Stacked.No
						&& !m_scaleInfo.m_multiStacked
						&& (m_dwTypeProp & GalleryProp.ClipStraight) == 0
						&& !m_hiddenLast;
					ClipPolylineToRect(ref bounds, ref segment, (int)m_scaleInfo.m_xSign, (int)m_scaleInfo.m_ySign, fromLast, m_scaleInfo.m_bUseXData, clipped, m_clippedFlags, ref clipPoints, ref clippedCount);
				}
			}
			m_xyLastValue = m_xyValue;
			m_xyLastIndex = m_xyIndex;
			m_clippedFlagsLast = m_clippedFlags;
			int firstPoint = m_firstPoint;
			// Intersection points are painted before the real point. m_dValue is set to MaxValue
			// and m_lastPoint is pushed one step past its end, and painting is turned off for
			// horizontal clipping; these are restored afterwards.
			if (clippedCount > 1) {
				double value = m_dValue;
				m_dValue = double.MaxValue;
				int lastPoint = m_lastPoint;
				m_lastPoint += m_lastPoint > m_firstPoint ? 1 : -1;
				bool paint = m_bPaint;
				m_bPaint = m_bPaint && (m_clippedFlags & Outside.Horizontal) == 0;
				m_xyIndex = clipPoints[0].X;
				m_xyValue = clipPoints[0].Y;
				GetPointPos();
				int ignoredSeries, ignoredPoint;
				PaintGallery(out ignoredSeries, out ignoredPoint);
				m_firstPoint += m_lastPoint > m_firstPoint ? -1 : 1;
				m_bPaint = paint;
				m_clippedFlagsLast = Outside.Up;
				m_hiddenLast = m_hidden;
				if (clippedCount > 2) {
					m_clippedFlags = Outside.None;
					m_xyIndex = clipPoints[1].X;
					m_xyValue = clipPoints[1].Y;
					GetPointPos();
					PaintGallery(out ignoredSeries, out ignoredPoint);
				}
				m_dValue = value;
				m_lastPoint = lastPoint;
			}
			// A point that is outside and has no clip intersection is not painted; otherwise the
			// last intersection becomes its screen position.
			if (clippedCount == 0) {
				if (clipped != Outside.None && (m_dwTypeProp & GalleryProp.NoClip) == 0) {
					m_bPaint = false;
				}
			} else {
				m_xyIndex = clipPoints[clippedCount - 1].X;
				m_xyValue = clipPoints[clippedCount - 1].Y;
			}
			m_clippedFlags = clipped;
			bool notify = IsStyle(ChartStyles.PaintMarker) && !m_bDetecting && !m_hidden;
			GetPointPos();
			if (notify) {
				Point marker = m_engine3D.Project(ref m_p3DMarker);
				PaintMarkerEventArgs args = new PaintMarkerEventArgs(graphics.Graphics, m_currentSeries, m_currentPoint, marker);
				m_paintedChart.OnPrePaintMarker(args);
				// A handler that sets Handled suppresses painting of this marker.
				if (args.Handled) {
					m_bPaint = false;
				}
			}
			PaintGallery(out nextSeries, out nextPoint);
			m_firstPoint = firstPoint;
			m_hiddenLast = m_hidden;
			// The unclipped coordinates saved above become current again, so the next point clips
			// its segment from them.
			m_xyIndex = m_xyLastIndex;
			m_xyValue = m_xyLastValue;
			Point position = m_engine3D.Project(ref m_p3DMarker);
			if (!m_bConnected && !m_hidden && m_bPaint) {
				PaintCurrentPointLabel(position, false);
			}
			if (notify) {
				m_paintedChart.OnPaintMarker(new PaintMarkerEventArgs(graphics.Graphics, m_currentSeries, m_currentPoint, position));
			}
		}

		private void PaintGallery(out int nextSeries, out int nextPoint) {
			m_attributesThis.galleryType.Paint(m_attributesThis.galleryIndex, this, out nextSeries, out nextPoint);
			// m_bFirst is cleared after the first gallery paint.
			m_bFirst = false;
		}

		/// <summary>
		/// Swaps Near and Far and leaves Center unchanged.
		/// </summary>
		private static StringAlignment MirrorAlignment(StringAlignment alignment) {
			if (alignment == StringAlignment.Near) {
				return StringAlignment.Far;
			}
			if (alignment == StringAlignment.Far) {
				return StringAlignment.Near;
			}
			return alignment;
		}
	}
}
