/*
 * Finds the chart object under a mouse position by trying several hit tests in a fixed order.
 * HitTestSeriesMarker checks axes and panes first, then a gallery type's own hit test, then walks
 * the points with BeginLoop and EndLoop, comparing each projected marker with the position. If no
 * point matches, it falls back to chart elements. GetSeriesObjectAt instead finds the pane that
 * holds the position, lays that pane out, and either calls the gallery's hit test or paints the
 * gallery to decide whether the series was hit. Both read and set painter state such as
 * m_currentSeries, m_currentPoint and m_bPaint, so the order of their calls matters.
 */
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesMarkPainter : PaintMarkBase
	{
		private IUIObject GetSeriesObjectAt(bool filter, int xPos, 
			int yPos)
		{
			// With checkAxes false, only titles can match here, and only when filter is false.
			IUIObject r = GetChartElementAt(filter, xPos, yPos, false);
			if (r != null)
				return r;
			// With filter false and no title hit, the series are not tested.
			if (!filter)
				return null;

			int seriesCount = m_scaleInfo.m_seriesCount;
			// Separate panes are used only when more than one series is visible and either the
			// one-series gallery flag or the gallery multi flag is set; otherwise the whole chart
			// is one pane.
			if ((m_scaleInfo.m_visibleSeriesCount > 1) &&
				((0 != (m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries)) ||
				IsMulti(MultiFlag.Gallery)))
			{
				int vs = m_scaleInfo.m_visibleSeriesCount - 
					m_scaleInfo.m_nDepth + 1;
				int cols = CalcColumnCount();
				// The row count is rounded up, so 5 panes in 2 columns gives 3 rows.
				int cx = (vs + cols - 1) / cols;
				int ww = (m_scaleInfo.m_rcChart.right - 
					m_scaleInfo.m_rcChart.left) / cols;
				int hh = (m_scaleInfo.m_rcChart.bottom - 
					m_scaleInfo.m_rcChart.top) / cx;
				// find the module the mouse position is in
				int x = (xPos - m_scaleInfo.m_rcChart.left) / ww;
				int y = (yPos - m_scaleInfo.m_rcChart.top) / hh;
				// Panes are numbered row by row; with 2 columns, row 1 column 0 is pane 2.
				int p = y * cols + x;
				if (!IsMulti(MultiFlag.Gallery) && 
					(m_scaleInfo.m_visibleSeriesCount == seriesCount))
				{
					// When every series is visible and the gallery flag is off, pane p maps
					// straight to p times GetReqSeries.
					m_currentSeries = p * yv.GetReqSeries();
				}
				else
				{
					// Otherwise the loop counts visible series, stepping by each one's
					// RequiredSeries, until it reaches the p-th visible one; if there are too few,
					// si ends at or past seriesCount.
					int n = 0;
					int si = 0;
					while (si < seriesCount)
					{
						SeriesAttributes sa = yn.e(si);
						if (sa.Visible)
						{
							if (n >= p)
								break;
							n++;
						}
						si += sa.RequiredSeries;
					}
					m_currentSeries = si;
				}
				m_firstSeries = m_lastSeries = m_currentSeries;
				// A grid cell past the last series returns no object.
				if (m_currentSeries >= seriesCount)
					return null;
				LayoutPane(cols, p, (int) yv.volume);
			}
			else
			{
				m_firstSeries = m_currentSeries = m_scaleInfo.m_firstSeries;
				m_lastSeries = m_scaleInfo.m_lastSeries;
				// Pane index -1 with one column stands for the whole chart.
				LayoutPane(1, -1, 100);
			}

			SelectSeriesAttributes(m_currentSeries);
			InitPointLabels(true);
			int newGalleryIndex = yv.galleryIndex;
			IGalleryType newGalleryType = yv.galleryType;
			bool hit = false;
			IGalleryTypeHitTest targ = 
				newGalleryType as IGalleryTypeHitTest;
			IUIObject uio = null;
			if (targ != null)
			{
				if (targ.HitTest(newGalleryIndex, this, xPos, yPos, out uio))
					hit = true;
			}
			else
			{
				int first, last;
				m_bAxis = false;
				Prepare3DEngine();
				// Galleries without their own hit test are painted with m_bAxis cleared and the 3D
				// engine prepared, and the code counts first and last both zero as a hit.
				newGalleryType.Paint(newGalleryIndex, this, out first, out last);
				Restore3DEngine();
				if ((first == 0) && (last == 0))
					hit = true;
			}

			if (!hit)
				return uio;
			// On a hit with no object supplied, one is built for the current point; its flag is
			// true when InBetween is not set.
			if (uio == null)
				uio = new v(yn, m_currentSeries, m_currentPoint,
					((m_flags & PaintMarkFlags.InBetween) == 0), zh);
			return uio;
		}

		private IUIObject GetChartElementAt(bool filter, int xPos, 
			int yPos, bool checkAxes)
		{
			IUIObject r;
			Rectangle[] margins = m_scaleInfo.GetMarginsArray();
			if (checkAxes && !IsStyle(ChartStyles.OnlyChart))
			{
				r = yn.AxesX.HitTestAxis(this, margins, xPos, yPos, false);
				if (r != null)
					return r;
				r = yn.Panes.HitTest(this, margins, xPos, yPos, false);
				if (r != null)
					return r;
			}
			if (!filter && yn.ShouldSerializeTitles())
			{
				r = yn.Titles.HitTestInMargins(this, margins);
				if (r != null)
					return r;
			}
			return null;
		}

		private IUIObject GetAxisElementAt(bool filter, int xPos, 
			int yPos, bool checkAxes)
		{
			IUIObject r;
			Rectangle[] margins = m_scaleInfo.GetMarginsArray();
			if (checkAxes && !IsStyle(ChartStyles.OnlyChart))
			{
				r = yn.AxesX.HitTestAxis(this, margins, xPos, yPos, true);
				if (r != null)
					return r;
				r = yn.Panes.HitTest(this, margins, xPos, yPos, true);
				if (r != null)
					return r;
			}
			return null;
		}

		private IUIObject HitTestSeriesMarker(bool filter, int xPos, 
			int yPos, ref Point point)
		{
			IUIObject r = null;
			bool ifi = false;
			// Axis and pane elements take priority over series points.
			r = GetAxisElementAt(filter, xPos, yPos, true);
			if (r != null)
				return r;

			GlobalAttributes ga = yn.AllSeries;
			IGalleryTypeHitTest targ = ga.GalleryType as IGalleryTypeHitTest;
			if (targ != null)
			{
				// If the gallery hit test reports a miss, filter is cleared, so the point loop is
				// skipped.
				if (targ.HitTest(ga.GalleryIndex, this, xPos, yPos, out r))
				{
					if (r != null)
						return r;
				}
				else
					filter = false;
			}

			if (yu.stacked != Stacked.No)
				zk = true;
			else
				zk = m_scaleInfo.m_multiStacked;

			int series = -1;
			int pointIndex = -1;
			bool inBetween = false;
			if (filter)
			{
				bool markerFound = false;
				// NoDetect galleries skip point detection by zeroing m_nValues.
				if ((m_dwTypeProp & GalleryProp.NoDetect) != 0)
					m_nValues = 0;
				while (m_nValues != 0)
				{
					BeginLoop();
					int k;
					// The tolerance k is the marker size for centered marker galleries with a
					// visible shape, 2 for connected series, and 0 otherwise; a marker size of 4
					// accepts positions within 4 pixels of the projected marker on each axis.
					if (((m_dwTypeProp & (GalleryProp.Marker | GalleryProp.Centered)) ==
						(GalleryProp.Marker | GalleryProp.Centered)) &&
						(m_attributesThis.markerShape != MarkerShape.None))
						k = m_attributesThis.markerSize;
					else if (m_bConnected)
						k = 2;
					else
						k = 0;

					m_bHitMarker = false;
					ifi = false;
					// A hidden point or a zero tolerance skips the box test; for unconnected
					// series the point is then marked in-between.
					if ((k == 0) || 
						m_scaleInfo.m_data.IsHidden(m_currentSeries, m_currentPoint))
					{
						ifi = !m_bConnected;
					}
					else
					{
						GetPointPos();
						Point ta = m_engine3D.Project(ref m_p3DMarker);
						if ((xPos <= ta.X + k) && (xPos >= ta.X - k) &&
							(yPos <= ta.Y + k) && (yPos >= ta.Y - k))
							m_bHitMarker = ifi = true;
						else if (!m_bConnected)
							m_bPaint = false;
					}

					if (m_bPaint && !m_scaleInfo.m_bUseXData)
					{
						Rectangle re;
						m_bPaint = HitTest(point, false, out re, false);
					}

					int first, last;
					PaintMarkers(out first, out last);
					if (m_bHitMarker || DetectCheck())
					{
						// Without stacking, the first detected point wins and the loop stops.
						if (!zk)
						{
							series = m_currentSeriesAttributes;
							pointIndex = m_currentPoint;
							break;
						}
						// With stacking, the point and its in-between flag change only when series
						// differs from m_currentSeries, the marker itself was hit, or no marker
						// has been found yet.
						if ((series != m_currentSeries) || m_bHitMarker || !markerFound)
						{
							pointIndex = m_currentPoint;
							inBetween = ifi;
						}
						series = m_currentSeriesAttributes;
						ResetDetect();
						if (m_bHitMarker)
							markerFound = true;
					}
					EndLoop(first, last);
				}
			}

			// When nothing is found, chart elements are checked, now including axes and panes.
			if ((series < 0) || (pointIndex < 0))
				return GetChartElementAt(filter, xPos, yPos, true);

			if (zk)
				ifi = inBetween;
			m_attributesThis.galleryType.Reset();
			if (m_bConnected)
			{
				// In connected series the first point counts as in-between; otherwise, when
				// m_pointSign is positive, the previous point is reported.
				ifi = ifi || (m_currentPoint == m_firstPoint);
				if (!ifi && (m_pointSign > 0))
					pointIndex = m_currentPoint - 1;
			}

			v pi = new v(yn, series, pointIndex, ifi, zh);
			Rectangle ap = Rectangle.Empty;
			if (ifi)
			{
				Point ta = m_engine3D.Project(ref m_p3DMarker);
				int w, h;
				if ((m_dwTypeProp & (GalleryProp.Marker | GalleryProp.Centered)) !=
					(GalleryProp.Marker | GalleryProp.Centered))
				{
					// With m_xyWidth 40 and 2 series side by side, w is 10.
					w = m_xyWidth / (m_scaleInfo.m_nSideBySide * 2);
					h = 3;
					if (m_scaleInfo.m_bHorizontal)
						GeometryUtil.b(ref w, ref h);
				}
				else
				{
					w = h = m_attributesThis.markerSize;
				}
				// The box is 2w by 2h, centred on the projected marker; it stays empty when ifi is
				// false.
				ap = new Rectangle(ta.X - w, ta.Y - h, w * 2, h * 2);
			}
			pi.a(ap, m_dwTypeProp, (int) m_attributesThis.markerSize);
			return pi;
		}
	}
}
