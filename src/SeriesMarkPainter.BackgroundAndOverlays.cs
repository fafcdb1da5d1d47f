/*
 * Draws the chart's background pieces: walls, floor, margins, Z-axis series labels, the real-time
 * loop marker and the watermark text. It also supplies the colours and brushes used when series
 * marks are filled, and runs the hit-test pass. Geometry comes from the shared m_scaleInfo
 * rectangles, and 3D output goes through m_engine3D. Every colour accessor falls back to white
 * when the Monochrome style is set. HitTest borrows the same painting state: it sets up detection
 * graphics and black pens, runs the marker or object search, and then releases resources.
 */
using DravoTec.WinForms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace DravoTec.WinForms
{
    internal sealed partial class SeriesMarkPainter : Internal.PaintMarkBase
    {
        /// <summary>
        /// Builds one four-corner wall polygon at depth m_zWall spanning left to right, and one
        /// floor quad at the chart bottom running from depth 0 back to m_zMax; the pen is made from
        /// the same brush so edges match the fill.
        /// </summary>
        private void PaintWalls(Brush brush, int left, int right)
        {
            Internal.Point3D[] wall = new Internal.Point3D[4];
            Internal.Point3D[] floor = new Internal.Point3D[4];
            for (int i = 0; i < 4; i++)
            {
                wall[i].z = m_scaleInfo.m_zWall;
                floor[i].y = m_rcChart.Bottom;
            }
            // The floor's front edge (corners 0 and 1) sits at depth 0 and its back edge (corners
            // 2 and 3) at m_zMax; corners 0 and 3 take the left x and 1 and 2 the right x.
            floor[0].z = floor[1].z = 0;
            floor[2].z = floor[3].z = m_scaleInfo.m_zMax;
            wall[0].x = wall[3].x = floor[0].x = floor[3].x = left;
            wall[1].x = wall[2].x = floor[1].x = floor[2].x = right;
            using (Pen pen = new Pen(brush))
            {
                // A horizontal chart passes null instead of the panes, so walls are not split per
                // pane; each yielded rectangle gets its own wall polygon.
                foreach (Rectangle rectangle in new MarkRectangleEnumerable(m_scaleInfo.m_bHorizontal ? null : m_paintedChart.Panes, m_scaleInfo))
                {
                    // The wall is inset one pixel at top and bottom of each rectangle, so a
                    // 100-pixel-tall pane gives a 98-pixel wall.
                    wall[0].y = wall[1].y = rectangle.Top + 1;
                    wall[2].y = wall[3].y = rectangle.Bottom - 1;
                    m_engine3D.Polygon3D(m_gx, wall, 4, brush, pen);
                }
            }
            // The floor is drawn only in 3D and only when the scale reports one, after all wall
            // polygons.
            if (IsFlag(Internal.AttributesFlags.Show3D) && m_scaleInfo.HasFloor)
            {
                m_engine3D.Plane(m_gx, floor, 4, brush, null);
            }
        }

        public override int GetReqSeries(int series)
        {
            return m_paintedChart.GetSeriesAttributes(series).RequiredSeries;
        }

        public void DrawCenteredText(Font font, string text)
        {
            // The control rectangle is inflated by -10 horizontally and 10 vertically before the
            // text is word-wrapped and centred in it with the point-label colour.
            Rectangle rcControl = (Rectangle)m_scaleInfo.m_rcControl;
            rcControl.Inflate(-10, 10);
            Internal.DrawText drawText = new Internal.DrawText(this.ResolveColor(Internal.ElementColor.LabelContent, m_attributesThis.pointLabels.textColor), StringAlignment.Center, StringAlignment.Center, Internal.DrawTextStyles.WordBreak);
            drawText.DrawString(m_gx, font, text, ref rcControl);
            drawText.Dispose();
        }

        /// <summary>
        /// In Monochrome style this and the three colour members below return white; otherwise each
        /// reads its own element colour from the ambient display.
        /// </summary>
        public override Color PrimaryColor()
        {
            if (!IsStyle(ChartStyles.Monochrome))
            {
                return ((Internal.IAmbientDisplay)m_ambient).GetElementColor(Internal.ElementColor.FavMonoColor);
            }
            return Color.White;
        }

        public override Color SecondaryColor()
        {
            if (!IsStyle(ChartStyles.Monochrome))
            {
                return ((Internal.IAmbientDisplay)m_ambient).GetElementColor(Internal.ElementColor.Favorite);
            }
            return Color.White;
        }

        public override Color BackColor
        {
            get
            {
                if (!IsStyle(ChartStyles.Monochrome))
                {
                    return ((Internal.IAmbientDisplay)m_ambient).GetElementColor(Internal.ElementColor.Background);
                }
                return Color.White;
            }
        }

        public override Color InsideColor
        {
            get
            {
                if (!IsStyle(ChartStyles.Monochrome))
                {
                    return ((Internal.IAmbientDisplay)m_ambient).GetElementColor(Internal.ElementColor.PlotAreaColor);
                }
                return Color.White;
            }
        }

        public override Internal.AttributesBase AttributesGlobal
        {
            get
            {
                return m_attributes;
            }
        }

        public void DrawBarAdornment(Internal.PaintBar paintBar, Internal.IAdornment adornment, bool paintBackground, Point offset)
        {
            // Margins are painted separately only for a background paint of an axis chart that is
            // not OnlyChart style, has a non-empty plot rectangle, and has no adornment.
            bool paintMargins = paintBackground && !IsStyle(ChartStyles.OnlyChart) && (m_dwTypeProp & Internal.GalleryProp.Axis) != 0 && !m_scaleInfo.m_rcChart.IsEmpty() && adornment == null;
            Color backColor = BackColor;
            if (backColor != Color.Transparent)
            {
                Rectangle rectangle = (Rectangle)m_scaleInfo.m_rcControl;
                Color insideColor = InsideColor;
                // The four-strip path needs 2D and an opaque inside colour that differs from the
                // back colour; otherwise the whole control rectangle is filled through
                // AdornmentPainter with the adornment and offset.
                if (paintMargins && !IsFlag(Internal.AttributesFlags.Show3D) && insideColor.A == 255 && backColor != insideColor)
                {
                    Brush brush = new SolidBrush(backColor);
                    // Top strip runs from the control top to the chart top plus one pixel; then
                    // the bottom strip, then full-height strips right and left of the chart, the
                    // left one also one pixel wider.
                    rectangle.Height = m_scaleInfo.m_rcChart.top - m_scaleInfo.m_rcControl.top + 1;
                    m_gx.FillRectangle(brush, rectangle);
                    rectangle.Y = m_scaleInfo.m_rcChart.bottom;
                    rectangle.Height = m_scaleInfo.m_rcControl.bottom - m_scaleInfo.m_rcChart.bottom;
                    m_gx.FillRectangle(brush, rectangle);
                    rectangle.Y = m_scaleInfo.m_rcControl.top;
                    rectangle.Height = m_scaleInfo.m_rcControl.bottom - m_scaleInfo.m_rcControl.top;
                    rectangle.X = m_scaleInfo.m_rcChart.right;
                    rectangle.Width = m_scaleInfo.m_rcControl.right - m_scaleInfo.m_rcChart.right;
                    m_gx.FillRectangle(brush, rectangle);
                    rectangle.X = m_scaleInfo.m_rcControl.left;
                    rectangle.Width = m_scaleInfo.m_rcChart.left - m_scaleInfo.m_rcControl.left + 1;
                    m_gx.FillRectangle(brush, rectangle);
                    brush.Dispose();
                }
                else
                {
                    Internal.PaintInfo paintInfo = default(Internal.PaintInfo);
                    paintInfo.gx = m_gx;
                    paintInfo.adornmentInfo.ptOffset = offset;
                    paintInfo.adornmentInfo.host = m_paintedChart;
                    paintInfo.paintBar = paintBar;
                    AdornmentPainter.FillRectangle(ref paintInfo, ref rectangle, adornment, backColor);
                }
            }
            // Runs after either fill, and also when the back colour is transparent.
            m_engine3D.EraseBkgnd(m_gx, BackColor);
        }

        private bool LegendVisible()
        {
            // When the legend box is not serialized, the legend counts as hidden without reading
            // LegendBox.
            return m_paintedChart.ShouldSerializeLegendBox() ? m_paintedChart.LegendBox.Visible : false;
        }

        internal Internal.ILabelCollection GetLabelCollection()
        {
            // Series names are used as Z labels only for a clustered chart with more than one
            // depth slot and Z labels not hidden; a visible legend suppresses them unless the
            // gallery type has a custom legend.
            if (!IsFlag(Internal.AttributesFlags.Cluster) || m_scaleInfo.m_nDepth <= 1 || IsStyle(ChartStyles.HideZLabels))
            {
                return null;
            }
            if ((m_globalAttributes.typeProp & Internal.GalleryProp.CustomLegend) == 0 && this.LegendVisible())
            {
                return null;
            }
            Internal.ILabelCollection series = null;
            if (m_paintedChart.HasMultiSelection())
            {
                series = m_paintedChart.Series;
            }
            // Without multi-selection, or with an empty series collection, null tells
            // DrawAxisLabels to draw nothing.
            if (series == null || series.Count == 0)
            {
                return null;
            }
            return series;
        }

        private void DrawAxisLabels()
        {
            Internal.ILabelCollection labelCollection = this.GetLabelCollection();
            if (labelCollection == null)
            {
                return;
            }
            int wallWidth = m_scaleInfo.LogicalToPhysical(m_scaleInfo.m_wallWidth);
            Internal.Point3D point3D = default(Internal.Point3D);
            // Labels sit one wall width outside the chart: left of it when m_x3DSig is
            // non-negative, otherwise right of it, on the chart's bottom edge.
            point3D.x = ((m_scaleInfo.m_x3DSig >= 0) ? (m_scaleInfo.m_rcChart.left - wallWidth) : (m_scaleInfo.m_rcChart.right + wallWidth));
            point3D.y = m_scaleInfo.m_rcChart.bottom;
            point3D.z = 0;
            bool connected = (m_dwTypeProp & Internal.GalleryProp.ConnectedZAxis) != 0;
            // Each series gets an equal depth slice; with m_zMax 300 and m_nDepth 3, depthStep is
            // 100.
            int depthStep = m_scaleInfo.m_zMax / m_scaleInfo.m_nDepth;
            StringFormat stringFormat = new StringFormat();
            // Text is left-aligned, except in a rotated view where the Z and X signs agree, where
            // it is right-aligned.
            stringFormat.Alignment = (!m_rotatedView || m_scaleInfo.m_zSig != m_scaleInfo.m_x3DSig) ? StringAlignment.Near : StringAlignment.Far;
            StringAlignment lineAlignment;
            if (connected && m_engine3D.AngleX == 90)
            {
                lineAlignment = StringAlignment.Center;
            }
            else
            {
                lineAlignment = StringAlignment.Near;
            }
            stringFormat.LineAlignment = lineAlignment;
            Font axisXfontSize = m_axisX.Font;
            Brush brush = new SolidBrush(this.ResolveColor(Internal.ElementColor.SeriesTitle, Color.Empty));
            int series = m_scaleInfo.m_data.Series;
            int i = 0;
            while (i < series)
            {
                // Hidden series are skipped, but i still advances, so later series keep their own
                // depth slot.
                if (m_paintedChart.GetSeriesAttributes(i).Visible)
                {
                    string text = labelCollection[i];
                    if (connected)
                    {
                        // Connected Z axis: with depthStep 100 and 3 series, series 1 lands at 100
                        // plus the MulDiv of 100, 1 and 3 (about 33), so positions spread across
                        // each slice.
                        point3D.z = depthStep * i + AdornmentPainter.MulDiv(depthStep, i, series);
                    }
                    else
                    {
                        // Otherwise each label sits mid-slice: series 1 at 100 + 50 = 150.
                        point3D.z = depthStep * i + depthStep / 2;
                    }
                    Point point = m_engine3D.Project(ref point3D);
                    m_gx.DrawString(text, axisXfontSize, brush, (float)point.X, (float)point.Y, stringFormat);
                }
                i++;
            }
            brush.Dispose();
            stringFormat.Dispose();
        }

        private void DrawScrollMarkers()
        {
            // The loop marker exists only on screen and only in RealTime Loop mode.
            if (m_scaleInfo.IsPrinting || m_paintedChart.RealTime.Mode != RealTimeMode.Loop)
            {
                return;
            }
            int point;
            // A head position of 0 means the newest point is the last one; otherwise it is the
            // point just before the head, so head 5 marks point 4.
            if (m_scaleInfo.m_data.RealTimeHeadPosition != 0)
            {
                point = m_scaleInfo.m_data.RealTimeHeadPosition - 1;
            }
            else
            {
                point = m_scaleInfo.m_pointCount - 1;
            }
            // The marker is skipped when that point is outside the visible window; with
            // m_nScrollPos 10 and m_nNumMark 20, only points 10 to 29 qualify.
            if (point < m_scaleInfo.m_nScrollPos || point - m_scaleInfo.m_nScrollPos >= m_scaleInfo.m_nNumMark)
            {
                return;
            }
            m_currentPoint = point;
            m_currentSeries = 0;
            m_xyIndex = GetMarkerPos(m_currentSeries, m_currentPoint, out m_dXValue);
            // For non-centred galleries the line moves half a point spacing in the X direction,
            // off the marker position itself.
            if ((m_scaleInfo.m_dwTypeProp & Internal.GalleryProp.Centered) == 0)
            {
                m_xyIndex += m_scaleInfo.m_xSign * m_scaleInfo.m_xyDist / 2;
            }
            Pen pen = CreatePen(m_paintedChart.RealTime.LoopMarker, Internal.ElementColor.LoopMarker);
            // A horizontal chart draws the marker on the back wall, a vertical one on the side
            // wall.
            if (m_scaleInfo.m_bHorizontal)
            {
                this.DrawBackWallLine(pen, m_xyIndex, false);
            }
            else
            {
                this.DrawSideWallLine(pen, m_xyIndex, false);
            }
            pen.Dispose();
        }

        public static void DrawWatermark(Internal.IGraphicsEx gx, Chart chart, float opacity)
        {
            // The image is loaded into the static field on first use; a null result is not cached
            // as a success, so the load is retried on later calls.
            if (uz == null)
            {
                uz = (Image)Chart.GetResourceObject("Watermark.png", true);
            }
            Image image = uz;
            if (image == null)
            {
                return;
            }
            Internal.IAmbient ambient = chart;
            Internal.ScaleInfoBase scaleInfo = ambient.ScaleInfo;
            Rectangle rectangle = (Rectangle)scaleInfo.m_rcChart;
            AdornmentPainter.a(gx, ref rectangle, image, AdornmentPainter.de.e, chart.PlotAreaColor, opacity);
            Version version = AdornmentPainter.a();
            string arg = string.Format(ambient.Culture, "DravoTec {0}.{1}.{2}.{3}", new object[]
            {
                version.Major,
                version.Minor,
                version.Build,
                version.Revision
            });
            Version version2 = Environment.Version;
            string arg2 = string.Format(ambient.Culture, "Framework {0}.{1}.{2}.{3}", new object[]
            {
                version2.Major,
                version2.Minor,
                version2.Build,
                version2.Revision
            });
            rectangle = (Rectangle)scaleInfo.m_rcControl;
            // The alpha-like first argument is opacity scaled to 0-255, so opacity 0.5 gives 127;
            // the framework and library versions go at the bottom-right of the control.
            Internal.DrawText drawText = new Internal.DrawText(AdornmentPainter.a((int)(opacity * 255f), 0, 0, 0), StringAlignment.Far, StringAlignment.Far);
            drawText.DrawString(gx, ((Internal.IAmbientDisplay)ambient).AmbientFont, arg2 + " - " + arg, ref rectangle);
            drawText.Dispose();
            string stringFromTable = ambient.GetStringFromTable("Serial");
            // The "Serial" table string is a format pattern filled with the license value, then
            // drawn at the top-right of the same control rectangle.
            string str = string.Format(ambient.Culture, stringFromTable, new object[]
            {
                chart.License.d()
            });
            drawText = new Internal.DrawText(AdornmentPainter.a((int)(opacity * 255f), 0, 0, 0), StringAlignment.Far, StringAlignment.Near);
            drawText.DrawString(gx, ((Internal.IAmbientDisplay)ambient).AmbientFont, str, ref rectangle);
            drawText.Dispose();
        }

        public override bool DetectCheck()
        {
            // Any pixel at (0,0) of the detection bitmap that is not pure white counts as a hit;
            // ResetDetect restores it to white.
            Color pixel = m_bitmapDetect.GetPixel(0, 0);
            return pixel.R != 255 || pixel.G != 255 || pixel.B != 255;
        }

        public override void ResetDetect()
        {
            m_bitmapDetect.SetPixel(0, 0, Color.White);
        }

        private Brush CreatePatternBrush(Color foreColor, Color backColor)
        {
            // An attribute image takes precedence and becomes a texture brush; otherwise a hatch
            // pattern is chosen.
            Image image = m_attributesThis.image;
            if (image != null)
            {
                return new TextureBrush(image);
            }
            int pattern;
            // A negative pattern means automatic: the current series index is used, so each series
            // gets a different hatch.
            if ((int)m_attributesThis.pattern >= 0)
            {
                pattern = (int)m_attributesThis.pattern;
            }
            else
            {
                pattern = m_currentSeries;
            }
            // The modulo keeps the value within the 53 HatchStyle values, 0 to 52; pattern 60
            // gives style 7.
            int hatchStyle = pattern % 53;
            return new HatchBrush((HatchStyle)hatchStyle, foreColor, backColor);
        }

        private Brush CreateGradientBrush(Color startColor, Color endColor, Rectangle bounds, bool expand)
        {
            if (expand)
            {
                // Expanded bounds grow by one pixel per side, so the gradient reaches the edges.
                bounds.Inflate(1, 1);
                // In unrotated 3D the bounds shift by the projected depth of the current cluster
                // and grow right and upward to cover the depth faces; m_zWidth 40 gives a
                // depthOffset of 14.
                if (IsFlag(Internal.AttributesFlags.Show3D) && !m_rotatedView)
                {
                    Internal.Point3D point3D = default(Internal.Point3D);
                    point3D.x = 0;
                    point3D.y = 0;
                    point3D.z = m_nCluster * m_zDist;
                    Point point = m_engine3D.Project(ref point3D);
                    bounds.Offset(point.X, point.Y);
                    int depthOffset = (int)((double)m_zWidth * 0.35355);
                    bounds.Width += depthOffset;
                    bounds.Y -= depthOffset;
                    bounds.Height += depthOffset;
                }
            }
            // Gradient direction follows the chart orientation: horizontal charts blend left to
            // right, others top to bottom.
            return new LinearGradientBrush(bounds, startColor, endColor, m_scaleInfo.m_bHorizontal ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical);
        }

        public Internal.IUIObject HitTest(int x, int y, out HitType hitType)
        {
            hitType = HitType.None;
            if (!this.HasConfigurationError())
            {
                return null;
            }
            Rectangle rectangle = new Rectangle(m_scaleInfo.m_rcChart.left, m_scaleInfo.m_rcChart.top, m_scaleInfo.m_rcChart.Width, m_scaleInfo.m_rcChart.Height);
            // The chart area is widened and raised by m_zDesp so the 3D depth band above and to
            // the right counts as inside.
            rectangle.Width += m_scaleInfo.m_zDesp;
            rectangle.Height += m_scaleInfo.m_zDesp;
            rectangle.Y -= m_scaleInfo.m_zDesp;
            bool inChart = rectangle.Contains(x, y);
            this.CreateDetectGraphics(x, y);
            // A point inside an axis chart reports Between unless a marker or object search
            // returns something more specific.
            if (inChart && (m_scaleInfo.m_dwTypeProp & Internal.GalleryProp.Axis) != 0)
            {
                hitType = HitType.Between;
            }
            Internal.IUIObject result = null;
            if (this.InitializePaintRange(true))
            {
                // Hit testing paints with black pens and brush, the border at least 3 pixels wide;
                // only the border pen is created here, so only it is disposed.
                m_penBorder = AdornmentPainter.CreatePen(Color.Black, (float)Math.Max(3, (int)m_globalAttributes.border.width));
                m_brushFill = Brushes.Black;
                m_penMarker = Pens.Black;
                m_penMarkerLeft = Pens.Black;
                if ((m_dwTypeProp & Internal.GalleryProp.Axis) != 0)
                {
                    result = this.HitTestMarkers(inChart, x, y);
                }
                else
                {
                    result = this.FindHitObject(inChart, x, y);
                }
                m_penBorder.Dispose();
            }
            // Runs whether or not the paint range initialised, and before the result is returned.
            this.ReleaseResources();
            return result;
        }
    }
}
