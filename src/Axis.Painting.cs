/*
 * Hit-tests and paints one chart axis, with PaintAxis as the entry point that the caller drives
 * through AxisPaint flags. In detect mode it checks, in turn, the embedded scroll bar, the
 * sections under the point inside the chart area and, with the DetectArea style, the axis area
 * itself via DetectPaint. Otherwise it draws the axis line, labels, ticks, grids, title and custom
 * grid. FindSectionAt is shared by both detection paths. The RepaintFlags argument gathers which
 * sides have already been painted, so the order in which axes are painted decides which axis on a
 * side draws the axis line.
 */
using System;
using System.Drawing;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
    public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
    {
        /// <summary>
        /// Title hits take priority and return After. Any other hit in the axis rectangle returns
        /// Detected, whether or not a section lies under the point. Points outside the rectangle
        /// return None and leave section untouched.
        /// </summary>
        private AxisPaint DetectPaint(SeriesMarkPainter painter, ref AxisPaintInfo info, ref AxisSection section)
        {
            Rectangle rect;

            if (axisRect.Contains(painter.m_xDetect, painter.m_yDetect))
            {
                if (title != null)
                {
                    rect = GetTitleBounds(painter, axisRect, ref info);
                    if (rect.Contains(painter.m_xDetect, painter.m_yDetect))
                        return AxisPaint.After;
                }

                section = FindSectionAt(painter, painter.m_xDetect, painter.m_yDetect);
                // A section found here is flagged to suppress highlighting, unlike the chart-area
                // hit in PaintAxis, which clears the flag.
                if (section != null)
                    section.suppressHighlight = true;
                return AxisPaint.Detected;
            }
            else
                return AxisPaint.None;
        }


        /// <summary>
        /// Sections are scanned from the last to the first, so where sections overlap the later one
        /// wins. For example, with [0,10] and [5,15] a value of 7 returns the second.
        /// </summary>
        private AxisSection FindSectionAt(SeriesMarkPainter painter, int x, int y)
        {
            int n;
            AxisSection axesSec;
            double value;
            int ix;

            if (sections == null)
                return null;

            if (painter.IsFlag(AttributesFlags.Show3D))
            {
                // n starts at the same index as ix and is decremented with it, so sections[n] is
                // the same element as sections[ix].
                n = sections.Count - 1;
                for (ix = sections.Count - 1; ix >= 0; ix--)
                {
                    axesSec = sections[n];
                    // In 3D the pixel cannot simply be mapped to a value, so each range is filled
                    // and the painter's detect check reports whether the fill covers the point.
                    painter.FillAxisRange(painter.m_brushFill, painter.m_attributesThis.color, axesSec.From, axesSec.To, this);
                    if (painter.DetectCheck())
                        return axesSec;
                    n--;
                }
            }
            else
            {
                // Only the coordinate along the axis is converted; the bounds test below is
                // inclusive at both ends.
                value = PixelToValue(IsHorizontal(painter.m_scaleInfo) ? x : y);
                for (ix = sections.Count - 1; ix >= 0; ix--)
                {
                    axesSec = sections[ix];
                    if (value >= axesSec.From && value <= axesSec.To)
                        return axesSec;
                }
            }
            return null;
        }

        internal AxisPaint PaintAxis(SeriesMarkPainter painter, Rectangle[] rects, ref RepaintFlags repaint, AxisPaint paint, out AxisSection section)
        {
            IGraphicsEx         gx;
            AxisPaintInfo       info;
            HighlightState      highlightSideBarState;
            double              fMin, fMax;
            Color               textColor;
            Color               colorInterlaced;
            Color               color;
            Color               colorAmbient;
            DrawTextStyles      dts;

            section = null;
            if (!HasValidRange())
                return AxisPaint.None;

            // A zero major step leaves no step between ticks or labels, so nothing is painted or
            // detected.
            if ((majorStep) == 0)
                return AxisPaint.None;
           
            calculateFromMinMax = false;
            var scaleInfo = painter.m_scaleInfo;
            gx =            painter.m_gx;

            info = BuildPaintInfo(scaleInfo, gx, painter.IsFlag(AttributesFlags.Show3D), rects);

            if (info.scrollBarVisible)
            {
                // A scroll bar hit returns Before at once, ahead of any section or axis-area
                // detection.
                if (painter.m_bDetecting)
                {
                    if (embeddedScrollBar.IsHit(painter.m_xDetect, painter.m_yDetect))
                        return AxisPaint.Before;
                }
                else
                    PaintEmbeddedScrollBar(painter, rects[5], ref info);
            }
            else
            {
                if (embeddedScrollBar != null)
                {
                    // The embedded scroll bar is released when it is hidden, unless it is
                    // currently being hit.
                    if (!scrollBarHit)
                        embeddedScrollBar = null;
                }
            }

            highlightSideBarState = HighlightState.Normal;

            if (painter.m_bDetecting)
            {
                // A hit on a section inside the plot area wins over detection in the axis area
                // itself.
                if (sections != null && painter.m_rcChart.Contains(painter.m_xDetect, painter.m_yDetect))
                {
                    section = FindSectionAt(painter, painter.m_xDetect, painter.m_yDetect);
                    if (section != null)
                    {
                        section.suppressHighlight = false;
                        return AxisPaint.Detected;
                    }
                }
            }
  
            //AXES

            if (painter.m_bDetecting && !painter.m_rotatedView && ((axisStyles & AxisStyles.DetectArea) != 0))
            {
                info.axisPaintRet = DetectPaint(painter, ref info, ref section);
            }
            else if ((paint & ( AxisPaint.Grid | AxisPaint.Labels)) != 0)
            {
                // The line is drawn by the first axis painted on its side. For a horizontal
                // secondary axis this means Top has not yet been added to repaint; for the primary
                // axis, Bottom. Left and Right work the same way for vertical axes.
                if (info.bHorz)
                    info.bFirstInGroup = ((repaint & RepaintFlags.Top) == 0 && info.bAxis2 || (repaint & RepaintFlags.Bottom) == 0 && !info.bAxis2);
                else
                    info.bFirstInGroup = ((repaint & RepaintFlags.Right) == 0 && info.bAxis2 || (repaint & RepaintFlags.Left) == 0 && !info.bAxis2);

                if (!info.scrollBarVisible && info.bFirstInGroup)
                {
                    DrawAxisLine(painter, rects, ref info);
                }

                if ((painter.IsStyle(ChartStyles.Monochrome)))
                    textColor = Color.Black;
                else
                    textColor = TextColor;

                //Highlight Grid
                color =                 textColor;
                colorAmbient =          color;
                colorInterlaced =       Grids.InterlacedColor;
                // color and colorInterlaced may be changed to their highlighted values, while
                // colorAmbient keeps the plain text color for the ticks.
                highlightSideBarState = GetHighlightState(painter, ref color, ref colorInterlaced);
                info.highlightGridState = highlightSideBarState;

                // A Highlighted state is turned back to Normal for the grid only;
                // highlightSideBarState keeps it for the title.
                if (info.highlightGridState == HighlightState.Highlighted)
                {
                    info.highlightGridState = HighlightState.Normal;
                }


                //LABELS
                var flags =           ApplyLabelLayout(painter, rects, ref info, out dts);
                var extent = this.ComputeLabelSize(majorStep, info.clipped, info.bHorz, info.useTwoLevels, info.szLabel);
                info.rcLabel = AlignLabelRectangle(info.alignment, info.lineAlignment, extent);

                if ((axisStyles & AxisStyles.SingleLine) == 0 && info.hasLabels && !info.useTwoLevels)
                {
                    if (info.clipped)
                    {
                        // Word breaking is allowed only for clipped, one-level labels when the
                        // SingleLine style is off; all other cases are forced onto a single line.
                        dts |= DrawTextStyles.WordBreak;
                    }
                }
                else
                    dts |= DrawTextStyles.SingleLine;

                if (!info.clipped)
                {
                    dts |= DrawTextStyles.NoClipping;
                }

                //FIX RIGHT ALIGNMENT
                if (info.hasLabels
                    && ((axisStyles & AxisStyles.FixRightAligned) != 0))
                    dts |= DrawTextStyles.RightAlignBug;

                info.back = ((paint & AxisPaint.Before) != 0);

                // During the Before pass with GridFront set, nothing is drawn. Grid and After are
                // added to the result so the caller paints the grid in a later pass, on top of the
                // series.
                if (info.back && ((axisStyles & AxisStyles.GridFront) != 0))
                {
                    info.axisPaintRet |= AxisPaint.Grid | AxisPaint.After;
                }
                else
                {
                    //GRIDS AND LABELS
                    GetOrderedRange(out fMin, out fMax, true);
                    // A full paint uses the whole scale range in place of the ordered range.
                    if ((paint & AxisPaint.FullPaint) != 0)
                    {
                        fMin = scaleMin;
                        fMax = scaleMax;
                    }

                    //DRAW TIE MARKS, GRIDS AND LABELS
                    var sectionAttributes = default(SectionAttributes);
                    sectionAttributes.textDraw = new DrawText(color, info.alignment, info.lineAlignment, dts, flags);
                    sectionAttributes.textDraw.Trimming =  labelTrimming;
                    sectionAttributes.font =               ambientFont.Get(Ambient);
                    sectionAttributes.colorInterlaced =    colorInterlaced;
                    sectionAttributes.interlaced =         Grids.Interlaced;

                    PaintLabel(painter, rects, repaint, paint, ref sectionAttributes, ref info, fMin, fMax);
                    // PaintLabel can record a hit section in info.
                    section = info.axisSection;

                    // Labels use the possibly highlighted color; ticks switch back to the plain
                    // text color.
                    sectionAttributes.textDraw.Color = colorAmbient;

                    this.PaintTick(painter, ref info, ref sectionAttributes, info.xAct, info.yAct);

                    // The DrawText object is disposed only after both labels and ticks have used
                    // it.
                    sectionAttributes.textDraw.Dispose();
                }
            }

            if (painter.m_bDetecting)
            {
                // A detection hit returns here, skipping label bounds, the repaint merge, the
                // title and the custom grid.
                if ((info.axisPaintRet & AxisPaint.Detected) != 0)
                {
                    return info.axisPaintRet;
                }
            }

            LayoutLabelBounds(rects, ref info);
            // Merging this axis's flags makes later axes on the same side see it as painted, so
            // they skip the axis line.
            repaint |= repaintFlags;

            if ((paint & AxisPaint.Title) != 0)
            {
                // Gets the side bar state, which is still Highlighted when the axis is
                // highlighted.
                PaintTitleHighlight(painter, axisRect, ref info, highlightSideBarState);
            }

            gx.CurrentObject = null;
            PaintCustomGrid(painter, paint, ref info);

            return info.axisPaintRet;
        }

    }
}
