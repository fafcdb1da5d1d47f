/*
 * Maps a mouse position to the chart object under it. FindHitObject checks titles first, then
 * picks the grid cell (and so the series) holding the point, sets up the painter for that series,
 * and either asks the gallery type to hit-test or runs its Paint in a detection pass.
 * HitTestMarkers checks axes and panes first. It then tries the gallery's own hit test, walks the
 * values with BeginLoop/EndLoop testing marker boxes and DetectMarker, and falls back to
 * HitTestChartElements. All of these read and set shared painter fields such as m_currentSeries,
 * m_currentPoint, m_bPaint and m_p3DMarker, so attributes must be applied before detection.
 */
using DravoTec.WinForms.Internal;
using System.Drawing;

namespace DravoTec.WinForms
{
    internal sealed partial class SeriesMarkPainter : PaintMarkBase
    {

        private IUIObject FindHitObject(bool detailed, int x, int y)
        {
            // With includeAxes false, this checks only titles in the margins, and only when not
            // detailed, so in detailed mode it yields null and the search goes on.
            IUIObject hitObject = this.HitTestChartElements(detailed, x, y, false);
            if (hitObject != null)
            {
                return hitObject;
            }
            // In non-detailed mode titles were the only candidate, so nothing else is hit.
            if (!detailed)
            {
                return null;
            }

            int seriesCount = m_scaleInfo.m_seriesCount;
            // The chart is split into a grid of cells only when more than one series is visible
            // and the gallery is one-series-per-cell or the Gallery multi flag is set.
            if (m_scaleInfo.m_visibleSeriesCount > 1 && ((m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 || IsMulti(MultiFlag.Gallery)))
            {
                // Worked example: 5 visible series with depth 1 give 5 cells; with 3 columns, rows
                // = (5 + 2) / 3 = 2.
                int cellCount = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;
                int columns = this.CalcSeriesPerRow();
                int rows = (cellCount + columns - 1) / columns;
                int cellWidth = (m_scaleInfo.m_rcChart.right - m_scaleInfo.m_rcChart.left) / columns;
                int cellHeight = (m_scaleInfo.m_rcChart.bottom - m_scaleInfo.m_rcChart.top) / rows;
                // Integer division of the offset by the cell size gives the cell. A 300 px wide
                // chart with 3 columns has 100 px cells, so x at left + 250 is column 2, and in
                // row 1 that is cell 5, which may be an empty cell past the last series.
                int column = (x - m_scaleInfo.m_rcChart.left) / cellWidth;
                int row = (y - m_scaleInfo.m_rcChart.top) / cellHeight;
                int cell = row * columns + column;

                // When every series is visible and it is not a multi-gallery, each cell holds
                // GetReqSeries consecutive series, so the cell's first series is a plain product.
                if (!IsMulti(MultiFlag.Gallery) && seriesCount == m_scaleInfo.m_visibleSeriesCount)
                {
                    m_currentSeries = cell * m_activeAttributes.GetReqSeries();
                }
                else
                {
                    // Otherwise series are walked in steps of each one's RequiredSeries, counting
                    // only visible ones, stopping at the cell-th visible series; if the cell is
                    // past the last one, series ends at or past seriesCount.
                    int visibleIndex = 0;
                    int series = 0;

                    while (series < seriesCount)
                    {
                        SeriesAttributes attributes = m_paintedChart.GetSeriesAttributes(series);
                        if (attributes.Visible)
                        {
                            if (visibleIndex >= cell)
                            {
                                break;
                            }
                            visibleIndex++;
                        }
                        series += attributes.RequiredSeries;
                    }
                    m_currentSeries = series;
                }

                // Restricting first and last series to the chosen one makes the later detection
                // cover only that cell.
                m_lastSeries = (m_firstSeries = m_currentSeries);
                // A point in an empty cell, past the last series, hits nothing.
                if (m_currentSeries >= seriesCount)
                {
                    return null;
                }
                // Lays out the selected cell, passing the column count, the cell index and the
                // active volume value.
                this.ArrangeSeriesGrid(columns, cell, (int)m_activeAttributes.volume);
            }
            else
            {
                // Without a grid the whole series range from the scale info is used, with a
                // one-column layout, cell -1 and 100.
                m_firstSeries = (m_currentSeries = m_scaleInfo.m_firstSeries);
                m_lastSeries = m_scaleInfo.m_lastSeries;
                this.ArrangeSeriesGrid(1, -1, 100);
            }

            // Series attributes and label layout are applied before the gallery call because the
            // gallery reads them from this painter.
            this.ApplySeriesAttributes(m_currentSeries);
            this.ApplyPointLabelLayout(true);
            int galleryIndex = m_activeAttributes.galleryIndex;
            IGalleryType galleryType = m_activeAttributes.galleryType;
            bool hit = false;
            var hitTestGallery = galleryType as IGalleryTypeHitTest;
            IUIObject hitTestResult = null;

            // Galleries with their own hit test answer directly; others are painted in a detection
            // pass with axis drawing off and the 3D engine set up and restored around it, and a
            // hit is signalled when both outputs are zero.
            if (hitTestGallery != null)
            {
                hit = hitTestGallery.HitTest(galleryIndex, this, x, y, out hitTestResult);
            }
            else
            {
                this.m_bAxis = false;
                this.Setup3DEngine();
                int paintResult;
                int paintDetail;
                galleryType.Paint(galleryIndex, this, out paintResult, out paintDetail);
                this.RestoreEngine3D();
                hit = paintResult == 0 && paintDetail == 0;
            }

            // A hit with no specific object becomes a track object for the current series and
            // point; its fourth argument is true unless the InBetween flag is set.
            if (hit && hitTestResult == null)
            {
                hitTestResult = new PointTrackObject(m_paintedChart, m_currentSeries, m_currentPoint, (m_flags & PaintMarkFlags.InBetween) == 0, m_markersConnected);
            }
            return hitTestResult;
        }

        /// <summary>
        /// Returns the first non-null of: axis hit, pane hit (both only when includeAxes and not
        /// OnlyChart, in non-layout mode), then titles when not detailed.
        /// </summary>
        private IUIObject HitTestChartElements(bool detailed, int x, int y, bool includeAxes)
        {
            System.Drawing.Rectangle[] marginsArray = m_scaleInfo.GetMarginsArray();
            IUIObject hitObject;
            if (includeAxes && !IsStyle(ChartStyles.OnlyChart))
            {
                hitObject = m_paintedChart.AxesX.HitTestAxis(this, marginsArray, x, y, false);
                if (hitObject != null)
                {
                    return hitObject;
                }
                hitObject = m_paintedChart.Panes.HitTest(this, marginsArray, x, y, false);
                if (hitObject != null)
                {
                    return hitObject;
                }
            }
            // The titles result is returned as is, even when null.
            if (!detailed && m_paintedChart.ShouldSerializeTitles())
            {
                hitObject = m_paintedChart.Titles.HitTestInMargins(this, marginsArray);
                return hitObject;
            }
            return null;
        }

        /// <summary>
        /// Same axis and pane checks as HitTestChartElements but passing true to both, and with no
        /// title check.
        /// </summary>
        private IUIObject HitTestLayout(int x, int y, bool includeAxes)
        {
            System.Drawing.Rectangle[] marginsArray = m_scaleInfo.GetMarginsArray();
            if (includeAxes && !IsStyle(ChartStyles.OnlyChart))
            {
                IUIObject hitObject = m_paintedChart.AxesX.HitTestAxis(this, marginsArray, x, y, true);
                if (hitObject != null)
                {
                    return hitObject;
                }
                hitObject = m_paintedChart.Panes.HitTest(this, marginsArray, x, y, true);
                if (hitObject != null)
                {
                    return hitObject;
                }
            }
            return null;
        }

        private IUIObject HitTestMarkers(bool detailed, int x, int y)
        {
            IUIObject hitObject = this.HitTestLayout(x, y, true);
            if (hitObject != null)
            {
                return hitObject;
            }

            GlobalAttributes allSeries = m_paintedChart.AllSeries;
            IGalleryTypeHitTest galleryHitTest = allSeries.GalleryType as IGalleryTypeHitTest;
            if (galleryHitTest != null)
            {
                // When the gallery reports no hit, detailed is cleared so the value loop is
                // skipped; a hit with no object falls through to the loop.
                if (galleryHitTest.HitTest(allSeries.GalleryIndex, this, x, y, out hitObject))
                {
                    if (hitObject != null)
                    {
                        return hitObject;
                    }
                }
                else
                {
                    detailed = false;
                }
            }

            // In stacked mode a later series can replace an earlier hit, so the loop keeps
            // scanning instead of stopping at the first one.
            this.m_stacked = (int)m_globalAttributes.stacked != 0 || m_scaleInfo.m_multiStacked;
            int hitSeries = -1;
            int hitPoint = -1;
            bool hitOnPoint = false;
            bool onPoint = false;

            if (detailed)
            {
                bool markerHit = false;
                // NoDetect zeroes the value count so the loop does not run.
                if ((this.m_dwTypeProp & GalleryProp.NoDetect) != 0)
                {
                    this.m_nValues = 0;
                }
                while (this.m_nValues != 0)
                {
                    BeginLoop();

                    int hitRadius;
                    // Hit radius: the marker size for centered markers with a shape, 2 for
                    // connected series, 0 otherwise.
                    if ((this.m_dwTypeProp & (GalleryProp.Marker | GalleryProp.Centered)) == (GalleryProp.Marker | GalleryProp.Centered) && (int)this.m_attributesThis.markerShape != 0)
                    {
                        hitRadius = this.m_attributesThis.markerSize;
                    }
                    else if (this.m_bConnected)
                    {
                        hitRadius = 2;
                    }
                    else
                    {
                        hitRadius = 0;
                    }

                    this.m_bHitMarker = onPoint = false;
                    // With no radius or a hidden point there is no box test; the point counts as
                    // on-point only for unconnected series.
                    if (hitRadius == 0 || this.m_scaleInfo.m_data.IsHidden(this.m_currentSeries, this.m_currentPoint))
                    {
                        onPoint = !this.m_bConnected;
                    }
                    else
                    {
                        this.GetPointPos();
                        System.Drawing.Point point = this.m_engine3D.Project(ref this.m_p3DMarker);
                        // Square box test around the projected marker: a marker at (100, 50) with
                        // radius 4 accepts x 96..104 and y 46..54. A miss on an unconnected series
                        // clears m_bPaint so DetectMarker is skipped.
                        if (x > point.X + hitRadius || x < point.X - hitRadius || y > point.Y + hitRadius || y < point.Y - hitRadius)
                        {
                            if (!this.m_bConnected)
                            {
                                this.m_bPaint = false;
                            }
                        }
                        else
                        {
                            this.m_bHitMarker = onPoint = true;
                        }
                    }

                    if (this.m_bPaint && !this.m_scaleInfo.m_bUseXData)
                    {
                        System.Drawing.Rectangle rect;
                        this.m_bPaint = this.DetectMarker(x, y, false, out rect, false);
                    }

                    int seriesStep;
                    int pointStep;
                    // The step values are read now, before ResetDetect, and passed to EndLoop to
                    // advance the loop.
                    this.GetPointRange(out seriesStep, out pointStep);
                    // When not stacked, the first hit wins. When stacked, the point and on-point
                    // state are replaced unless the series is the same, this is not a marker hit,
                    // and a marker was already hit, so a marker hit on that series is not
                    // overridden by a body hit.
                    if (this.m_bHitMarker || DetectCheck())
                    {
                        if (!this.m_stacked)
                        {
                            hitSeries = this.m_currentSeriesAttributes;
                            hitPoint = this.m_currentPoint;
                            break;
                        }
                        if (hitSeries != this.m_currentSeries || this.m_bHitMarker || !markerHit)
                        {
                            hitPoint = this.m_currentPoint;
                            hitOnPoint = onPoint;
                        }
                        hitSeries = this.m_currentSeriesAttributes;
                        this.ResetDetect();
                        if (this.m_bHitMarker)
                        {
                            markerHit = true;
                        }
                    }
                    EndLoop(seriesStep, pointStep);
                }
            }

            // With no series or point found, the search falls back to axes, panes and titles.
            if (hitSeries < 0 || hitPoint < 0)
            {
                return this.HitTestChartElements(detailed, x, y, true);
            }
            if (this.m_stacked)
            {
                onPoint = hitOnPoint;
            }
            this.m_attributesThis.galleryType.Reset();
            // For connected series the first point counts as on-point; otherwise, when stepping
            // forward, the hit is given to the previous point.
            if (this.m_bConnected)
            {
                onPoint = onPoint || this.m_currentPoint == this.m_firstPoint;
                if (!onPoint && this.m_pointSign > 0)
                {
                    hitPoint = this.m_currentPoint - 1;
                }
            }

            PointTrackObject trackObject = new PointTrackObject(m_paintedChart, hitSeries, hitPoint, onPoint, m_markersConnected);
            System.Drawing.Rectangle trackRect = System.Drawing.Rectangle.Empty;
            if (onPoint)
            {
                System.Drawing.Point markerPosition = this.m_engine3D.Project(ref this.m_p3DMarker);
                int halfWidth;
                int halfHeight;
                if ((this.m_dwTypeProp & (GalleryProp.Marker | GalleryProp.Centered)) == (GalleryProp.Marker | GalleryProp.Centered))
                {
                    halfHeight = (halfWidth = this.m_attributesThis.markerSize);
                }
                else
                {
                    // For example, m_xyWidth 40 with 2 side-by-side gives halfWidth 10 and a 20 x
                    // 6 box, turned upright for horizontal charts.
                    halfWidth = this.m_xyWidth / (this.m_scaleInfo.m_nSideBySide * 2);
                    halfHeight = 3;
                    if (this.m_scaleInfo.m_bHorizontal)
                    {
                        AdornmentPainter.Swap(ref halfWidth, ref halfHeight);
                    }
                }
                trackRect = new System.Drawing.Rectangle(markerPosition.X - halfWidth, markerPosition.Y - halfHeight, halfWidth * 2, halfHeight * 2);
            }
            // The area stays empty when the hit is not on a point.
            trackObject.SetTrackArea(trackRect, this.m_dwTypeProp, this.m_attributesThis.markerSize);
            return trackObject;
        }
    }
}
