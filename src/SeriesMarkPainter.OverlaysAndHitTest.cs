/*
 * Draws the chart's overlays (z-axis series labels, the loop marker for real-time data, the
 * watermark and the area around the plot), builds pattern and gradient brushes, and finds the
 * chart element under a point. Hit testing reuses the painting code. HitTest sets black pens and
 * brushes, draws into a small detection bitmap, and DetectCheck reads that bitmap's first pixel
 * while ResetDetect clears it. HitTestSeries first asks HitTestElements about titles, then works
 * out which series cell holds the point before it hit-tests or paints that series' gallery. Most
 * members read state that PrepareScale and the painter fields set up beforehand.
 */
using DravoTec.WinForms.Internal;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace DravoTec.WinForms
{
    sealed internal partial class SeriesMarkPainter : PaintMarkBase
    {
        /// <summary>
        /// Returns null unless every condition holds: the cluster flag is set, there is more than
        /// one depth slot, z labels are not hidden, no legend box is shown, au() is true and the
        /// collection has items. DrawZAxisLabels relies on null meaning "draw nothing".
        /// </summary>
        internal ILabelCollection GetLabelCollection()
        {
            if (!IsFlag(AttributesFlags.Cluster))
                return null;
            if (m_scaleInfo.m_nDepth <= 1)
                return null;
            if (IsStyle(ChartStyles.HideZLabels))
                return null;
            if (IsLegendBoxVisible)
                return null;
            ILabelCollection links = null;
            if (m_paintedChart.au())
                links = m_paintedChart.Series;
            if (links == null || links.Count == 0)
                return null;
            return links;
        }
        void DrawZAxisLabels()
        {
            ILabelCollection links = GetLabelCollection();
            if (links == null)
                return;
            // The labels sit one wall width outside the plot, on the side given by the sign of
            // m_x3DSig. A negative sign puts them past the right edge, any other value puts them
            // before the left edge.
            int zDesp = m_scaleInfo.LogicalToPhysical(m_scaleInfo.m_wallWidth);
            DravoTec.WinForms.Internal.Point3D point3D = new DravoTec.WinForms.Internal.Point3D();
            if (m_scaleInfo.m_x3DSig < 0)
            {
                point3D.x = m_scaleInfo.m_rcChart.right + zDesp;
            }
            else
            {
                point3D.x = m_scaleInfo.m_rcChart.left - zDesp;
            }
            point3D.y = m_scaleInfo.m_rcChart.bottom;
            point3D.z = 0;
            bool line = 0 != (m_dwTypeProp & GalleryProp.ConnectedZAxis);
            // Each series gets an equal slice of the z range. For example, m_zMax 90 and depth 3
            // give z 30.
            int z = m_scaleInfo.m_zMax / m_scaleInfo.m_nDepth;
            StringFormat format = new StringFormat();
            // Text is centred horizontally only in a rotated view where the z and x3D signs match.
            // Otherwise it starts at the projected point.
            format.Alignment = m_rotatedView && m_scaleInfo.m_zSig == m_scaleInfo.m_x3DSig ? StringAlignment.Center : StringAlignment.Near;
            format.LineAlignment = line && m_engine3D.AngleX == 90 ? StringAlignment.Center : StringAlignment.Near;
            Font font = m_axisX.Font;
            var brush = new SolidBrush(ResolveColor(ElementColor.AxisXFont, Color.Empty));
            int series = m_scaleInfo.m_data.Series;
            for (int i = 0; i < series; i++)
            {
                if (m_paintedChart.GetSeriesAttributes(i).Visible)
                {
                    // Labels are indexed by series index, not by visible position, so hidden
                    // series leave their label unused.
                    var str = links[i];
                    if (line)
                        point3D.z = (z * i) + MathHelper.a(z, i, series);
                    else
                        point3D.z = z * i + (z / 2);
                    var size = m_engine3D.Project(ref point3D);
                    graphics.DrawString(str, font, brush, size.X, size.Y, format);
                }
            }

            brush.Dispose();
            format.Dispose();
        }
        void DrawRealTimeMarkers()
        {
            // The marker is left out of printed output and is only drawn when real-time data runs
            // in loop mode.
            if (m_scaleInfo.IsPrinting)
                return;
            if (m_paintedChart.RealTime.Mode != RealTimeMode.Loop)
                return;
            int pointIndex;
            // A head position of 0 means the newest point is the last one. For example, with 100
            // points the marker goes on point 99; otherwise it goes on head minus one.
            if (m_scaleInfo.m_data.RealTimeHeadPosition != 0)
                pointIndex = m_scaleInfo.m_data.RealTimeHeadPosition - 1;
            else
                pointIndex = m_scaleInfo.m_pointCount - 1;
            // These two checks keep the marker within the scrolled window, from m_nScrollPos to
            // m_nScrollPos + m_nNumMark - 1.
            if (pointIndex < m_scaleInfo.m_nScrollPos)
                return;
            if (pointIndex - m_scaleInfo.m_nScrollPos >= m_scaleInfo.m_nNumMark)
                return;
            m_currentPoint = pointIndex;
            m_currentSeries = 0;
            m_xyIndex = GetMarkerPos(m_currentSeries, m_currentPoint, out m_dXValue);
            // For galleries that are not centred, the marker moves half a point spacing in the x
            // direction, so it falls between points rather than on one.
            if ((m_scaleInfo.m_dwTypeProp & GalleryProp.Centered) == 0)
            {
                m_xyIndex += m_scaleInfo.m_xSign * m_scaleInfo.m_xyDist / 2;
            }
            Pen pen = CreatePen(m_paintedChart.RealTime.LoopMarker, ElementColor.Primary);
            // Horizontal charts draw the marker as back-wall lines, other charts as side-wall
            // lines, both passed as non-y-axis lines.
            if (m_scaleInfo.m_bHorizontal)
            {
                DrawBackWallLines(pen, m_xyIndex, false/*isYAxis*/);
            }
            else
            {
                DrawSideWallLines(pen, m_xyIndex, false/*isYAxis*/);
            }
            pen.Dispose();
        }
        /// <summary>
        /// Any colour other than pure white at pixel (0,0) means something was drawn onto the
        /// detection bitmap since the last ResetDetect.
        /// </summary>
        override public bool                DetectCheck()
        {
            Color color = m_bitmapDetect.GetPixel(0, 0);
            if (color.R != 255 || color.G != 255)
                return true;
            return color.B != 255;
        }
        /// <summary>
        /// Sets the probe pixel back to white so that the next DetectCheck reports only new
        /// drawing.
        /// </summary>
        override public void                ResetDetect()
        {
            m_bitmapDetect.SetPixel(0, 0, Color.White);
        }

        public static void DrawWatermark(
            IGraphicsEx gx,
            Chart chart,
            float shadowIntensity
            )
        {
            // The image is cached in the static field uz after the first successful load. If the
            // load returns null, it is tried again on every call.
            if (uz == null)
            {
                uz = (Image)Chart.a("Watermark.png", true);
            }
            Image image = uz;
            if (image != null)
            {
                IAmbient ambient = chart;
                var scaleInfo = ambient.ScaleInfo;
                var rect = (Rectangle)scaleInfo.m_rcChart;
                // The image is placed inside the plot rectangle, but the text below uses the whole
                // control rectangle.
                MathHelper.a(gx, ref rect, image, MathHelper.de.e, chart.PlotAreaColor, shadowIntensity);

                var chartVersion = MathHelper.a();
                string version = string.Format(ambient.Culture, "DravoTec {0}.{1}.{2}.{3}", chartVersion.Major, chartVersion.Minor, chartVersion.Build, chartVersion.Revision);
                var FrameworkVersionInfo = Environment.Version;
                string version2 = string.Format(ambient.Culture, "Framework {0}.{1}.{2}.{3}", FrameworkVersionInfo.Major, FrameworkVersionInfo.Minor, FrameworkVersionInfo.Build, FrameworkVersionInfo.Revision);
                rect = (Rectangle)scaleInfo.m_rcControl;
                // The text colour is built from shadowIntensity scaled to 0–255. For example, 0.5
                // gives 127. Far/Far alignment puts the framework and component versions in the
                // bottom-right corner.
                var drawText1 = new DrawText(MathHelper.a((int)(shadowIntensity * 255f), 0, 0, 0), StringAlignment.Far, StringAlignment.Far);
                drawText1.DrawString(gx, ((IAmbientDisplay)ambient).AmbientFont, version2 + " - " + version, ref rect);
                drawText1.Dispose();

                // The "Serial" table string is used as a format pattern, and chart.License.d()
                // fills its first placeholder. Far/Near alignment puts it in the top-right corner.
                var serial = ambient.GetStringFromTable("Serial");
                serial = string.Format(ambient.Culture, serial, chart.License.d());
                var drawText2 = new DrawText(MathHelper.a((int)(shadowIntensity * 255f), 0, 0, 0), StringAlignment.Far, StringAlignment.Near);
                drawText2.DrawString(gx, ((IAmbientDisplay)ambient).AmbientFont, serial, ref rect);
                drawText2.Dispose();
            }
        }

        public void PaintBarAdornment(PaintBar paintBar, IAdornment adornment, bool useClipping, Point ptOffset)
        {
            bool flag;
            Color insideColor, outsideColor;

            // The four margin strips are filled directly only when all of these hold: clipping is
            // requested, the chart has axes and is not chart-only, the plot rectangle is not
            // empty, and no adornment is given. Every other case goes through the adornment path.
            if (!useClipping)
            {
                flag = false;
            }
            else if (IsStyle(ChartStyles.OnlyChart))
            {
                flag = false;
            }
            else if ((m_dwTypeProp & GalleryProp.Axis) == 0)
            {
                flag = false;
            }
            else if (m_scaleInfo.m_rcChart.IsEmpty())
            {
                flag = false;
            }
            else
            {
                flag = adornment == null;
            }
            outsideColor = BackColor;
            if (outsideColor != Color.Transparent)
            {
                Rectangle r = (Rectangle)m_scaleInfo.m_rcControl;
                insideColor = InsideColor;
                // The strip fill is also limited to flat charts whose inside colour is opaque and
                // differs from the outside colour. Otherwise the whole control rectangle goes to
                // the adornment helper.
                if (flag && !IsFlag(AttributesFlags.Show3D) && insideColor.A == 255 && insideColor != outsideColor)
                {
                    var brush = new SolidBrush(outsideColor);
                    // The top and left strips reach one pixel further, to rcChart.top and
                    // rcChart.left. For example, a control top of 0 and a chart top of 40 give a
                    // height of 41.
                    r.Height = m_scaleInfo.m_rcChart.top - m_scaleInfo.m_rcControl.top + 1;
                    graphics.FillRectangle(brush, r);
                    r.Y = m_scaleInfo.m_rcChart.bottom;
                    r.Height = m_scaleInfo.m_rcControl.bottom - m_scaleInfo.m_rcChart.bottom;
                    graphics.FillRectangle(brush, r);
                    r.Y = m_scaleInfo.m_rcControl.top;
                    r.Height = m_scaleInfo.m_rcControl.bottom - m_scaleInfo.m_rcControl.top;
                    r.X = m_scaleInfo.m_rcChart.right;
                    r.Width = m_scaleInfo.m_rcControl.right - m_scaleInfo.m_rcChart.right;
                    graphics.FillRectangle(brush, r);
                    r.X = m_scaleInfo.m_rcControl.left;
                    r.Width = m_scaleInfo.m_rcChart.left - m_scaleInfo.m_rcControl.left + 1;
                    graphics.FillRectangle(brush, r);
                    brush.Dispose();
                }
                else
                {
                    var paintInfo = new PaintInfo();
                    paintInfo.gx = graphics;
                    paintInfo.adornmentInfo.ptOffset = ptOffset;
                    paintInfo.adornmentInfo.host = m_paintedChart;
                    paintInfo.paintBar = paintBar;
                    MathHelper.a(ref paintInfo, ref r, adornment, outsideColor);
                }
            }
            // This runs in every case, including a transparent back colour, after the margins have
            // been handled.
            m_engine3D.EraseBkgnd(this.graphics, BackColor);
        }

        bool IsLegendBoxVisible
        {
            get
            {
                // LegendBox is only read when ShouldSerializeLegendBox reports it. Otherwise the
                // box counts as hidden.
                if (m_paintedChart.ShouldSerializeLegendBox())
                {
                    return (m_paintedChart.LegendBox.Visible);
                }
                return false;
            }
        }

        private Brush CreatePatternBrush(Color foreColor, Color backColor)
        {
            // An image in the attributes takes precedence over any hatch pattern.
            Image image = m_attributesThis.image;
            if (image != null)
            {
                return new TextureBrush(image);
            }
            int _hatchType_i;
            // A negative pattern picks the hatch by series index. The result is reduced modulo 53,
            // the number of HatchStyle values. For example, series 60 gives style 7.
            if ((int)m_attributesThis.pattern >= 0)
            {
                _hatchType_i = (int)m_attributesThis.pattern;
            }
            else
            {
                _hatchType_i = m_currentSeries;
            }
            _hatchType_i %= 53;
            return new HatchBrush((HatchStyle)_hatchType_i, foreColor, backColor);
        }
        private Brush CreateGradientBrush(Color foreColor, Color backColor, Rectangle rect, bool adjustRect)
        {
            if (adjustRect)
            {
                // The rectangle grows by one pixel on each side. In a non-rotated 3D view it is
                // also moved to this cluster's depth and stretched to cover the depth face.
                rect.Inflate(1, 1);
                if (IsFlag(AttributesFlags.Show3D) && !m_rotatedView)
                {
                    DravoTec.WinForms.Internal.Point3D point3D = new DravoTec.WinForms.Internal.Point3D();

                    point3D.x = 0;
                    point3D.y = 0;
                    point3D.z = m_nCluster * m_zDist;
                    var pointTemp = m_engine3D.Project(ref point3D);
                    rect.Offset(pointTemp.X, pointTemp.Y);
                    // For example, an m_zWidth of 20 adds 7 pixels to the width and height and
                    // moves the top up by 7.
                    int num6 = (int)(((double)m_zWidth) * 0.35355);
                    rect.Width += num6;
                    rect.Y -= num6;
                    rect.Height += num6;
                }
            }
            // The gradient runs along the bar's length axis: horizontal for horizontal charts,
            // vertical otherwise.
            return new LinearGradientBrush(rect, foreColor, backColor, m_scaleInfo.m_bHorizontal ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical);
        }
        public IUIObject HitTest(int x, int y, out HitType hit)
        {
            hit = HitType.Other;
            // When CheckLicenseError returns false, nothing can be hit and hit stays Other.
            if (!CheckLicenseError())
                return null;

            Rectangle rc = new Rectangle(
                m_scaleInfo.m_rcChart.left, m_scaleInfo.m_rcChart.top, m_scaleInfo.m_rcChart.Width, m_scaleInfo.m_rcChart.Height);
            // The test area grows by the 3D depth offset to the right and upward, while the bottom
            // edge stays put. This lets depth faces count as inside the plot.
            rc.Width += m_scaleInfo.m_zDesp;
            rc.Height += m_scaleInfo.m_zDesp;
            rc.Y -= m_scaleInfo.m_zDesp;
            bool flag = rc.Contains(x, y);
            CreateDetectGraphics(x, y);
            // Between is only a starting value. It is returned unchanged when the point is inside
            // an axis chart but no element claims it.
            if (flag && (m_scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0)
            {
                hit = HitType.Between;
            }

            IUIObject uiObject;
            if (PrepareScale(true))
            {
                // The pens and brush are pure black, and the border is at least 3 wide, so that
                // any stroke through the probe point turns the white detection pixel non-white.
                m_penBorder = MathHelper.a(Color.Black, (float)Math.Max(3, (int)m_globalAttributes.border.width));
                this.m_brushFill = Brushes.Black;
                m_penMarker = Pens.Black;
                m_penMarkerLeft = Pens.Black;

                if ((m_dwTypeProp & GalleryProp.Axis) != 0)
                {
                    uiObject = HitTestMarker(flag, x, y);
                }
                else
                {
                    uiObject = HitTestSeries(flag, x, y);
                }
                m_penBorder.Dispose();
            }
            else
            {
                uiObject = null;
            }
            // Resources are released whether or not PrepareScale succeeded.
            DisposeResources();
            return uiObject;
        }

        private IUIObject HitTestSeries(bool insidePlot, int x, int y)
        {
            // insidePlot is passed as skipTitles and axes are left out, so titles are only tested
            // for points outside the plot.
            IUIObject result = HitTestElements(insidePlot, x, y, false);
            if (result != null)
                return result;
            if (!insidePlot)
                return null;

            int seriesCount = m_scaleInfo.m_seriesCount;
            if (m_scaleInfo.m_visibleSeriesCount > 1 &&
                ((m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 || IsMulti(MultiFlag.Gallery)))
            {
                // Multi-series galleries lay out one cell per series in a grid. For example, 5
                // visible series at depth 1 in 2 columns give 5 cells in 3 rows. A point 250 px
                // into a 400 px-wide plot falls in column 1.
                int count = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;
                int columns = CalcGridColumns();
                int rows = (count + columns - 1) / columns;
                int cellWidth = (m_scaleInfo.m_rcChart.right - m_scaleInfo.m_rcChart.left) / columns;
                int cellHeight = (m_scaleInfo.m_rcChart.bottom - m_scaleInfo.m_rcChart.top) / rows;
                int column = (x - m_scaleInfo.m_rcChart.left) / cellWidth;
                int row = (y - m_scaleInfo.m_rcChart.top) / cellHeight;
                int cell = row * columns + column;
                // When every series is visible, the cell maps straight to a series index by
                // dividing by the series each gallery needs.
                if (!IsMulti(MultiFlag.Gallery) && m_scaleInfo.m_visibleSeriesCount == seriesCount)
                {
                    m_currentSeries = cell / m_activeAttributes.GetReqSeries();
                }
                else
                {
                    int seriesIndex = 0;
                    int visibleIndex = 0;
                    // Otherwise the loop steps through series groups of RequiredSeries each and
                    // counts only visible ones until it reaches the cell number. If it runs past
                    // the last series, seriesIndex equals seriesCount.
                    while (seriesIndex < seriesCount)
                    {
                        SeriesAttributes sa = m_paintedChart.GetSeriesAttributes(seriesIndex);
                        if (sa.Visible)
                        {
                            if (visibleIndex >= cell)
                                break;
                            visibleIndex++;
                        }
                        seriesIndex += sa.RequiredSeries;
                    }
                    m_currentSeries = seriesIndex;
                }
                this.m_firstSeries = (this.m_lastSeries = this.m_currentSeries);
                // A cell beyond the last series group, such as the empty tail of the last grid
                // row, hits nothing.
                if (m_currentSeries >= seriesCount)
                    return null;
                LayoutSeriesBounds(columns, cell, (int)m_activeAttributes.volume);
            }
            else
            {
                // Single-area charts hit-test the whole scaled series range as one cell.
                int cluster = m_scaleInfo.m_firstSeries;
                m_currentSeries = cluster;
                m_firstSeries = cluster;
                m_lastSeries = m_scaleInfo.m_lastSeries;
                LayoutSeriesBounds(1, -1, 100);
            }

            LoadSeriesAttributes(m_currentSeries);
            InitPointLabels(true);
            int gallery = this.m_activeAttributes.galleryIndex;
            IGalleryType gt = this.m_activeAttributes.galleryType;
            bool interactive = false;
            IGalleryTypeHitTest gtHit = gt as IGalleryTypeHitTest;
            IUIObject userobject = null;
            // A gallery type with its own hit test decides alone, and can supply its own result
            // object.
            if (gtHit != null)
            {
                if (gtHit.HitTest(gallery, this, x, y, out userobject))
                {
                    interactive = true;
                }
            }
            else
            {
                // Without its own hit test, the gallery is painted in detection mode. Zero start
                // and end offsets count as a hit.
                this.m_bAxis = false;
                Prepare3DEngine();

                int startSeriesOffset, lastSeriesOffset;
                gt.Paint(gallery, this, out startSeriesOffset, out lastSeriesOffset);

                Restore3DEngine();
                if (startSeriesOffset == 0 && lastSeriesOffset == 0)
                {
                    interactive = true;
                }
            }
            if (interactive && userobject == null)
            {
                // The default result records the series and point found. Its fourth argument is
                // true when the InBetween flag is clear.
                userobject = new ap(m_paintedChart, m_currentSeries, m_currentPoint,
                    0 == (this.m_flags & PaintMarkFlags.InBetween), m_markersConnected);
            }
            return userobject;
        }
        private IUIObject HitTestElements(bool skipTitles, int x, int y, bool includeAxes)
        {
            IUIObject result;
            Rectangle[] margins = m_scaleInfo.GetMarginsArray();
            // Axes and panes are only tested when includeAxes is set and the chart shows more than
            // the plot. The first element found wins.
            if (includeAxes && !IsStyle(ChartStyles.OnlyChart))
            {
                result = this.m_paintedChart.AxesX.HitTestAxis(this, margins, x, y, false);
                if (result != null)
                {
                    return result;
                }
                result = this.m_paintedChart.Panes.HitTest(this, margins, x, y, false);
                if (result != null)
                {
                    return result;
                }
            }
            if (skipTitles)
            {
                return null;
            }
            // Titles are only tested when the chart reports titles worth serializing.
            if (this.m_paintedChart.ShouldSerializeTitles())
            {
                result = this.m_paintedChart.Titles.HitTestInMargins(this, margins);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
    }
}
