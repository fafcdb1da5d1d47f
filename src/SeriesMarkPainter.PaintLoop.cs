/*
 * Drives the per-point paint loop of a chart: PaintSeries repeats BeginLoop, CreateGDIObjects,
 * GetPointRange and EndLoop until the shared counter m_nValues reaches zero, and EndLoop
 * decrements it once per pass. GetPointRange classifies the current value against the axis ranges,
 * clips the segment from the previous pixel position, and paints any clipped pieces before the
 * point itself through PaintGallery. The gallery's Paint reports series and point steps, which
 * EndLoop uses to move m_currentSeries and m_currentPoint. ComputeSeriesLayout runs on those moves
 * to reset stacking accumulators and advance the cluster or side-by-side slot.
 */
using DravoTec.WinForms.Internal;
using System.Drawing;

namespace DravoTec.WinForms
{
    internal sealed partial class SeriesMarkPainter : PaintMarkBase
    {
        public override void EndLoop(int seriesStep, int pointStep)
        {
            // The previous indices are captured before any stepping, so they always name the
            // position just painted.
            m_previousSeries = m_currentSeries;
            m_previousPoint = m_currentPoint;
            // A series step walks across series for the same point; on reaching the last series it
            // returns to the first and moves to the next point.
            if(seriesStep != 0)
            {
                bool wrapped = false;
                int cluster = m_nCluster;
                while(true)
                {
                    int series = m_currentSeries;
                    bool advanced = false;
                    if(m_currentSeries != m_lastSeries)
                    {
                        advanced = true;
                        m_currentSeries += m_seriesSign;
                    }
                    else
                    {
                        m_currentSeries = m_firstSeries;
                        if(m_currentPoint != m_lastPoint)
                        {
                            wrapped = true;
                            // On wrapping to a new point, layout is computed for the series just
                            // left, then cluster and side restart at the end matching the
                            // direction: 0 going forward, the highest slot going backward.
                            this.ComputeSeriesLayout(series);
                            if(this.m_seriesSign > 0)
                            {
                                this.m_nCluster = 0;
                            }
                            else
                            {
                                this.m_nCluster = this.m_nDepth - 1;
                            }
                            m_nSide = ((this.m_seriesSign > 0) ? 0 : (this.m_nSideBySide - 1));
                            m_currentPoint += m_pointSign;
                            m_nThisCluster = GetReqSeries(m_currentSeries);
                        }
                    }
                    SeriesAttributes seriesAttributes = m_paintedChart.GetSeriesAttributes(m_currentSeries);
                    bool visible = seriesAttributes.Visible;
                    Gallery gallery = seriesAttributes.Gallery;
                    // Hidden series are skipped only when visibility varies per series or panes
                    // are in use; otherwise they are still visited.
                    if(!visible && (IsMulti(MultiFlag.Visible) || m_panes != null))
                    {
                        continue;
                    }
                    if(advanced)
                    {
                        this.ComputeSeriesLayout(series);
                    }
                    // The loop stops at once for a single-gallery chart; with mixed galleries it
                    // keeps stepping while the gallery differs from the one being painted, or
                    // while the cluster slot has moved from the value saved at entry.
                    bool done;
                    if(!IsMulti(MultiFlag.Gallery))
                    {
                        done = true;
                    }
                    else if(m_attributesThis.gallery != gallery)
                    {
                        done = false;
                    }
                    else
                    {
                        done = (cluster == this.m_nCluster);
                    }
                    if(done)
                    {
                        break;
                    }
                    // Without a wrap, reaching the last point ends the walk with the point reset
                    // to the first.
                    if(!wrapped && m_currentPoint == m_lastPoint)
                    {
                        m_currentPoint = m_firstPoint;
                        break;
                    }
                }
            }
            // A point step walks along the points of one series; after the last point it moves to
            // the next series, skipping hidden ones as above, but never past m_lastSeries.
            if(pointStep != 0)
            {
                if(m_currentPoint != m_lastPoint)
                {
                    m_currentPoint += m_pointSign;
                }
                else if(m_currentSeries != m_lastSeries)
                {
                    m_currentPoint = m_firstPoint;
                    int series = m_currentSeries;
                    bool visible;
                    do
                    {
                        m_currentSeries += m_seriesSign;
                        visible = m_ambient.IsSeriesVisible(m_currentSeries);
                    }
                    while(m_currentSeries != m_lastSeries && (IsMulti(MultiFlag.Visible) || m_panes != null) && !visible);
                    this.ComputeSeriesLayout(series);
                }
            }
            // Each pass consumes one value; this is what ends the loop in PaintSeries.
            m_nValues--;
            m_attributesThis.markerShape = m_nOriginalMarkerShape;
            m_gx.CurrentObject = null;
        }

        /// <summary>
        /// m_nThisCluster counts down the series that share one layout group, so the body runs only
        /// when the group's last series is left; it is then reloaded from the new series'
        /// RequiredSeries.
        /// </summary>
        private void ComputeSeriesLayout(int series)
        {
            this.m_nThisCluster--;
            if(this.m_nThisCluster != 0)
            {
                return;
            }
            SeriesAttributes previousAttributes = m_paintedChart.GetSeriesAttributes(series);
            Gallery previousGallery = previousAttributes.Gallery;
            GalleryProp previousTypeProp = previousAttributes.TypeProp;
            SeriesAttributes currentAttributes = m_paintedChart.GetSeriesAttributes(m_currentSeries);
            Gallery currentGallery = currentAttributes.Gallery;
            GalleryProp currentTypeProp = currentAttributes.TypeProp;
            bool reset;
            // With mixed stacking, accumulation carries over only when both series are stacked
            // galleries of the same type; walking backward, the Stacked attribute is read from the
            // series being left instead of the new one.
            if(m_scaleInfo.m_multiStacked)
            {
                bool currentStacked = m_paintedChart.GetSeriesAttributes(m_currentSeries).Stacked && ((currentTypeProp & GalleryProp.Stacked) != 0);
                if(this.m_seriesSign >= 0)
                {
                    reset = !currentStacked || ((previousTypeProp & GalleryProp.Stacked) == 0) || (previousGallery != currentGallery);
                }
                else
                {
                    bool previousStacked = m_paintedChart.GetSeriesAttributes(series).Stacked && ((previousTypeProp & GalleryProp.Stacked) != 0);
                    reset = !previousStacked || ((currentTypeProp & GalleryProp.Stacked) == 0) || (previousGallery != currentGallery);
                }
            }
            else
            {
                reset = (m_attributesThis.stacked == Stacked.No);
            }
            // Zeroing the accumulators starts a new stack base; when no reset happens the cluster
            // and side slots stay put, so stacked series share one slot.
            if(reset)
            {
                m_dAcumMax = 0.0;
                this.m_dAcumMin = 0.0;
            }
            this.m_nThisCluster = currentAttributes.RequiredSeries;
            if(!reset)
            {
                return;
            }
            // Clustered charts advance the depth slot and wrap it within 0..m_nDepth-1; for
            // example with depth 3, slot 2 moving forward becomes 3 and wraps to 0.
            if(IsFlag(AttributesFlags.Cluster))
            {
                this.m_nCluster += this.m_seriesSign;
                bool wrap;
                if(this.m_seriesSign > 0)
                {
                    wrap = (this.m_nCluster >= this.m_nDepth);
                }
                else
                {
                    wrap = (this.m_seriesSign < 0 && this.m_nCluster < 0);
                }
                if(wrap)
                {
                    if(this.m_seriesSign > 0)
                    {
                        this.m_nCluster = 0;
                    }
                    else
                    {
                        this.m_nCluster = this.m_nDepth - 1;
                    }
                }
                return;
            }
            // In a mixed-gallery chart, leaving a gallery without the side-by-side property does
            // not consume a side slot.
            if(IsMulti(MultiFlag.Gallery) && (previousTypeProp & GalleryProp.SideBySide) == 0)
            {
                return;
            }
            this.m_nSide += this.m_seriesSign;
            bool wrapSide;
            if(this.m_seriesSign > 0)
            {
                wrapSide = (this.m_nSide >= this.m_nSideBySide);
            }
            else
            {
                wrapSide = (this.m_seriesSign < 0 && this.m_nSide < 0);
            }
            if(wrapSide)
            {
                this.m_nSide = (this.m_seriesSign > 0) ? 0 : (this.m_nSideBySide - 1);
            }
        }
        
        /// <summary>
        /// Any earlier region is disposed before being replaced. The rectangle grows by the 3D
        /// depth offset upward and to the right while its bottom and left edges stay fixed:
        /// (10,20,100,50) with offset 8 becomes (10,12,108,58), still ending at y=70.
        /// </summary>
        private void SetClipRegion(Rectangle rectangle)
        {
            if(m_regionClip != null)
            {
                m_regionClip.Dispose();
            }
            rectangle.Width += m_scaleInfo.m_zDesp;
            rectangle.Height += m_scaleInfo.m_zDesp;
            rectangle.Y -= m_scaleInfo.m_zDesp;
            m_regionClip = new Region(rectangle);
        }

        public void PaintSeries()
        {
            int seriesStep = 0;
            int pointStep = 1;
            m_bDetecting = false;
            // For a partial paint, the current clip is kept in m_regionFull so it can be restored
            // and disposed after the loop.
            if(!m_fullPaint)
            {
                m_regionFull = m_gx.Clip;
                this.SetClipRegion(new Rectangle(m_rcChart.X, m_rcChart.Y, m_rcChart.Width, m_rcChart.Height));
            }
            // GDI objects are created only when no highlight mode is active.
            bool createObjects = (m_modeHighlight == Internal.Highlight.HighlightModes.None);
            while(m_nValues != 0)
            {
                BeginLoop();
                CreateGDIObjects(createObjects);
                this.GetPointRange(out seriesStep, out pointStep);
                EndLoop(seriesStep, pointStep);
            }
            // Labels gathered during the loop are drawn after all points, so they sit above every
            // series.
            if(m_labelOrganizer != null)
            {
                m_labelOrganizer.DrawLabels(m_gx, m_bConnected);
            }
            if(!m_fullPaint)
            {
                m_gx.Clip = m_regionFull;
                if(m_regionFull != null)
                {
                    m_regionFull.Dispose();
                }
                m_regionClip.Dispose();
                m_regionClip = null;
                m_regionFull = null;
            }
            m_gx.CurrentObject = null;
        }

        public void GetPointRange(out int seriesStep, out int pointStep) {
            var currentSeries = m_currentSeries;
            var currentPoint = m_currentPoint;
            var flags = Outside.None;
            var clusterCount = 0;
            var points = new Point[3];
            int partSeriesStep;
            int partPointStep;

            // Hidden points skip range classification and clipping, so clusterCount stays 0 and
            // flags stay None.
            if (!m_hidden) {
                double delta;
                // With percentage replacement, a tolerance of 0.0001 keeps values lying on the
                // range edge from counting as outside.
                if ((m_nAccumulate & ACCUMFLAG.ReplacePercentage) == 0) {
                    delta = 0.0;
                } else {
                    delta = 0.0001;
                }
                if (this.m_dValue + delta < this.m_minY) {
                    // A negative PixelsPerUnit means the axis runs inverted on screen, so
                    // below-minimum maps to Up rather than Down; the X checks follow the same
                    // rule.
                    flags |= (m_axisY.PixelsPerUnit < 0 ? Outside.Up : Outside.Down);
                }
                if (this.m_dValue > this.m_maxY + delta) {
                    flags |= (m_axisY.PixelsPerUnit < 0 ? Outside.Down : Outside.Up);
                }
                if (m_scaleInfo.m_bUseXData) {
                    double value = m_scaleInfo.m_data.X[currentSeries, currentPoint];
                    if (value < this.m_minX) {
                        flags |= (m_axisX.PixelsPerUnit < 0 ? Outside.Right : Outside.Left);
                    }
                    if (value > this.m_maxX) {
                        flags |= (m_axisX.PixelsPerUnit < 0 ? Outside.Left : Outside.Right);
                    }
                }

                if ((m_dwTypeProp & GalleryProp.NoClip) == 0) {
                    var bounds = new RECT(m_minXPix, m_minYPix, m_maxXPix, m_maxYPix);
                    var segment = new RECT((int)m_xyLastIndex, (int)m_xyLastValue, (int)m_xyIndex, (int)m_xyValue);
                    // Straight-line clipping of the joining segment applies only for a connected,
                    // unstacked gallery whose previous point was visible and whose current point
                    // is not the first, and whose type lacks ClipStraight.
                    var clip = !m_hiddenLast &&
                               (m_bConnected && m_currentPoint != m_firstPoint) &&
                               (m_attributesThis.stacked == Stacked.No) &&
                               ((m_dwTypeProp & GalleryProp.ClipStraight) == 0);
                    this.ClipPolylineToRect( ref bounds, ref segment, 
                        (int)m_scaleInfo.m_xSign,
                        (int)m_scaleInfo.m_ySign,
                        clip, 
                        m_scaleInfo.m_bUseXData, 
                        flags,
                        m_clippedFlags,
                        ref points, 
                        ref clusterCount);
                }
            } 

            // The unclipped current pixel position is saved as the start of the next segment
            // before the clipped points replace it.
            m_xyLastValue = m_xyValue;
            m_xyLastIndex = m_xyIndex;
            m_clippedFlagsLast = m_clippedFlags;
            var startingPoint = m_firstPoint;
            // More than one clipped point means the segment leaves and re-enters the plot area, so
            // the extra pieces are painted first. During these calls the value is set to
            // double.MaxValue, m_lastPoint is moved one step beyond the range and m_firstPoint one
            // step before it, and painting is suppressed when the clip was horizontal; each change
            // is undone afterwards.
            if (clusterCount > 1) {
                double savedValue = m_dValue;
                m_dValue = double.MaxValue;
                var savedLastPoint = m_lastPoint;
                m_lastPoint += (m_lastPoint > m_firstPoint) ? 1 : -1;
                var savedPaint = m_bPaint;
                m_bPaint = m_bPaint && (m_clippedFlags & Outside.Horizontal) == 0;
                m_xyIndex = points[0].X;
                m_xyValue = points[0].Y;
                GetPointPos();
                this.PaintGallery(out partSeriesStep, out partPointStep);
                m_firstPoint += (m_lastPoint > m_firstPoint) ? -1 : 1;
                m_bPaint = savedPaint;
                m_clippedFlagsLast = Outside.Up;
                m_hiddenLast = m_hidden;
                if (clusterCount > 2) {
                    m_clippedFlags = Outside.None;
                    m_xyIndex = points[1].X;
                    m_xyValue = points[1].Y;
                    GetPointPos();
                    this.PaintGallery(out partSeriesStep, out partPointStep);
                }
                m_dValue = savedValue;
                m_lastPoint = savedLastPoint;
            }

            // The final clipped point becomes the position of the current point; if nothing was
            // clipped but the value lies outside, the point is not painted.
            if (clusterCount != 0) {
                m_xyIndex = points[clusterCount - 1].X;
                m_xyValue = points[clusterCount - 1].Y;
            } else if (flags != Outside.None && (m_dwTypeProp & GalleryProp.NoClip) == 0) {
                m_bPaint = false;
            }

            m_clippedFlags = flags;
            bool notifyMarker = IsStyle(ChartStyles.PaintMarker) && !m_bDetecting && !m_hidden;
            GetPointPos();
            // User defined marking
            if (notifyMarker) {
                Point markerPosition = m_engine3D.Project(ref m_p3DMarker);
                PaintMarkerEventArgs e = new PaintMarkerEventArgs(m_gx.Graphics, m_currentSeries, m_currentPoint, markerPosition);
                m_paintedChart.OnPrePaintMarker(e);
                if(e.Handled) {
                    m_bPaint = false;
                }
            }

            // The gallery's steps returned here are the ones EndLoop uses to pick the next series
            // and point.
            this.PaintGallery(out seriesStep, out pointStep);            
            m_firstPoint = startingPoint;
            m_hiddenLast = m_hidden;
            // Restoring the unclipped position keeps a clipped replacement from carrying into the
            // next point's segment.
            m_xyIndex = m_xyLastIndex;
            m_xyValue = m_xyLastValue;
            Point markerPoint = m_engine3D.Project(ref m_p3DMarker);
            // Per-point labels are drawn here only for unconnected galleries.
            if (m_bConnected == false && m_hidden == false && m_bPaint) {
                PaintCurrentPointLabel(markerPoint, false);
            }
            if (notifyMarker) {
                m_paintedChart.OnPaintMarker(new PaintMarkerEventArgs(m_gx.Graphics, m_currentSeries, m_currentPoint, markerPoint));
            }
        }

        private void PaintGallery(out int seriesStep, out int pointStep)
        {
            this.m_attributesThis.galleryType.Paint(m_attributesThis.galleryIndex, this, out seriesStep, out pointStep);
            // m_bFirst is true only until the first gallery paint call of the pass.
            m_bFirst = false;
        }

        /// <summary>
        /// Near and Far are swapped; Center comes back unchanged.
        /// </summary>
        private StringAlignment InvertAlignment(StringAlignment alignment)
        {
            if(alignment == StringAlignment.Near)
            {
                return StringAlignment.Far;
            }
            if(alignment == StringAlignment.Far)
            {
                return StringAlignment.Near;
            }
            return alignment;
        }
    }
}
