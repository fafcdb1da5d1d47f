/*
 * Draws and hit-tests an axis's ticks, grid lines, custom grid, title and sections in both flat
 * and 3D modes, and holds the axis's scale minimum. The painting helpers read a shared
 * AxisPaintInfo passed by reference: the axis position, direction, wall depth and title size. They
 * write their results back into its axisPaintRet bits. In detecting mode the same paint path fills
 * black shapes and asks the painter whether the probe point was hit. HitTest reads those returned
 * bits to decide whether the hit object is the title, the axis or its scroll bar, or a section.
 */
namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Internal.Highlight;
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;

	/// <summary>
	/// The <see cref="T:DravoTec.WinForms.Axis"/> class manages a single chart axis.
	/// </summary>
	public abstract partial class Axis : AxisSectionBase, 
		IPersistable, ILegendItemCollection, 
		IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
	{
        /// <summary>
        /// For an axis drawn vertically, draws a horizontal tick at y = position. For example, with
        /// xyAxis 50, iDir 1 and size 4, Inside spans x 51–55, Outside spans 47–50, and any other
        /// mark spans 47–55. In 3D, ticks and grid are drawn as wall lines instead.
        /// </summary>
        private static void PaintTicks(SeriesMarkPainter painter, ref AxisPaintInfo info, int position, ref SectionAttributes attributes, int size)
        {
            if (painter.IsFlag(AttributesFlags.Show3D)) {
                PaintWallLine(painter, attributes.penGrid, position, attributes.showGrid, ref info, size);
            } else {
                if (attributes.tickMark != TickMark.None) {
                    painter.m_gx.DrawLine(attributes.penGrid,
                        (attributes.tickMark == TickMark.Inside) ? info.xyAxis + info.iDir : info.xyAxis - size + info.iDir,
                        position,
                        (attributes.tickMark != TickMark.Outside) ? info.xyAxis + size + info.iDir : info.xyAxis,
                        position);
                }
                if (attributes.showGrid) {
                    painter.DrawBackWallLine(attributes.penGrid, position, true);
                }
            }
        }
        /// <summary>
        /// Mirror of PaintTicks for an axis drawn horizontally: a vertical tick at x = position.
        /// Inside extends toward smaller y (xyAxis - iDir down to xyAxis - size - iDir), and
        /// Outside runs from xyAxis + size - iDir back to xyAxis.
        /// </summary>
        private static void PaintInverseTicks(SeriesMarkPainter painter, ref AxisPaintInfo info, int position, ref SectionAttributes attributes, int size) {
            if (painter.IsFlag(AttributesFlags.Show3D)) {
                PaintWallEdge(painter, attributes.penGrid, position, attributes.showGrid, ref info, size);
            } else {
                if (attributes.tickMark != TickMark.None) {
                    painter.m_gx.DrawLine(attributes.penGrid,
                        position,
                        (attributes.tickMark == TickMark.Inside) ? info.xyAxis - info.iDir : info.xyAxis + size - info.iDir,
                        position,
                        (attributes.tickMark != TickMark.Outside) ? info.xyAxis - size - info.iDir : info.xyAxis);
                }
                if (attributes.showGrid) {
                    painter.DrawSideWallLine(attributes.penGrid, position, true);
                }
            }
        }
        private static void PaintWallLine(SeriesMarkPainter painter, Pen pen, int position, bool showGrid, ref AxisPaintInfo info, int size) {
            if (showGrid) {
                painter.DrawBackWallLine(pen, position, info.back);
            }
            ScaleInfoBase scaleInfo = painter.m_scaleInfo;
            // A nonzero wall depth replaces the tick size, so the line spans the full wall.
            if (info.nWall != 0) {
                size = info.nWall;
            }
            // Off the wall plane the line runs along x, its direction set by m_x3DSig. On the wall
            // plane it runs in depth from m_zWall, one pixel left of the axis.
            if (info.nWall == 0 || info.zAxis != scaleInfo.m_zWall) {
                painter.m_engine3D.DrawLine(painter.m_gx, pen, info.xyAxis, position, info.zAxis, info.xyAxis + scaleInfo.m_x3DSig * (size - 1), position, info.zAxis);
            } else {
                painter.m_engine3D.DrawLine(painter.m_gx, pen, info.xyAxis - 1, position, scaleInfo.m_zWall, info.xyAxis - 1, position, scaleInfo.m_zWall + scaleInfo.m_zSig * size);
            }
        }
        private static void PaintWallEdge(SeriesMarkPainter painter, Pen pen, int position, bool showGrid, ref AxisPaintInfo info, int size) {
            ScaleInfoBase scaleInfo = painter.m_scaleInfo;
            if (info.nWall != 0) {
                size = info.nWall;
            }
            // Without a floor there is no edge to mark, so only the grid line is drawn, through
            // the full chart height at the wall depth.
            if (scaleInfo.HasFloor) {
                if (showGrid) {
                    painter.DrawSideWallLine(pen, position, info.back);
                }
                if (info.nWall == 0 || info.zAxis != scaleInfo.m_zWall) {
                    painter.m_engine3D.DrawLine(painter.m_gx, pen, position, info.xyAxis, info.zAxis, position, info.xyAxis + size - 1, info.zAxis);
                } else {
                    painter.m_engine3D.DrawLine(painter.m_gx, pen, position, info.xyAxis + 1, scaleInfo.m_zWall, position, info.xyAxis + 1, scaleInfo.m_zWall + scaleInfo.m_zSig * size);
                }
            } else if (showGrid) {
                painter.m_engine3D.DrawLine(painter.m_gx, pen, position, scaleInfo.m_rcChart.bottom, scaleInfo.m_zWall, position, scaleInfo.m_rcChart.top - 1, scaleInfo.m_zWall);
            }
        }

        private void PaintCustomGrid(SeriesMarkPainter painter, AxisPaint axisPaint, ref AxisPaintInfo info) {
            // Custom lines are skipped while detecting. The Before bit tells ApplyToAll which pass
            // is being drawn. Setting After in the result lets the caller know something was
            // drawn.
            if ((axisPaint & AxisPaint.CustomGrid) != 0 && customGridLines != null && !painter.m_bDetecting) {
                customGridLines.ApplyToAll(painter, this, ((axisPaint & AxisPaint.Before) != 0));
                info.axisPaintRet |= AxisPaint.CustomGrid | AxisPaint.After;
            }
        }
        
        private void PaintTitleHighlight(SeriesMarkPainter painter, Rectangle rect, ref AxisPaintInfo info, HighlightState highlight) {
            if (this.title == null) return;
            Rectangle bounds = GetTitleBounds(painter, rect, ref info);
            // Detection paints the title box solid so DetectCheck can test it. The After bit set
            // on a hit is what makes HitTest return the title.
            if (painter.m_bDetecting) {
                painter.m_gx.FillRectangle(Brushes.Black, bounds);
                if (painter.DetectCheck()) {
                    info.axisPaintRet |= AxisPaint.After;
                    // With DetectArea set, the Detected bit is cleared, so a title hit is not
                    // reported as a hit on the axis scale.
                    if ((axisStyles & AxisStyles.DetectArea) != 0) {
                        info.axisPaintRet = info.axisPaintRet & (~AxisPaint.Detected);
                    }
                }
            } else {
                this.title.DrawElement(painter, null, ref bounds, false, highlight);
            }
        }

        private static Rectangle GetTitleBounds(SeriesMarkPainter painter, Rectangle rect, ref AxisPaintInfo info) {
            ScaleInfoBase scaleInfo = painter.m_scaleInfo;
            if (info.bAxis2) {
                rect.Offset(scaleInfo.m_zDesp, -scaleInfo.m_zDesp);
            }
            // Horizontal titles sit in a band of height sizeTitle. For example, with rect from y
            // 100 to 300, sizeTitle 20 and separation 5, the primary title spans y 276–296, and
            // the secondary title starts at y 105.
            if (info.bHorz) {
                if (info.bAxis2) {
                    rect.Y += info.nSeparation;
                } else {
                    rect.Y = rect.Bottom - info.sizeTitle - info.nSeparation + 1;
                }
                rect.Height = info.sizeTitle;
            } else {
                // In 3D, both ends of the axis line at xyAxis are projected at the axis depth.
                // This gives the title the on-screen vertical span, and its X is placed curSize
                // away from the projected point.
                if (painter.IsFlag(AttributesFlags.Show3D)) {
                    int curSize = rect.Width;
                    rect.Width = info.sizeTitle;
                    if (info.bAxis2) {
                        rect.X = info.xyAxis;
                        Point3D pt0 = new Point3D(rect.X, rect.Y, info.zAxis);
                        Point3D pt1 = new Point3D(rect.X, rect.Bottom, info.zAxis);
                        Point p0 = painter.m_engine3D.Project(ref pt0);
                        Point p1 = painter.m_engine3D.Project(ref pt1);
                        rect.X = p0.X + curSize - rect.Width;
                        rect.Y = p0.Y;
                        rect.Height = p1.Y - p0.Y;
                    } else {
                        rect.X = info.xyAxis - curSize;
                        Point3D pt0 = new Point3D(rect.X + curSize, rect.Y, info.zAxis);
                        Point3D pt1 = new Point3D(rect.X + curSize, rect.Bottom, info.zAxis);
                        Point p0 = painter.m_engine3D.Project(ref pt0);
                        Point p1 = painter.m_engine3D.Project(ref pt1);
                        rect.X = p0.X - curSize;
                        rect.Y = p0.Y;
                        rect.Height = p1.Y - p0.Y;
                    }
                }
                // The vertical title band is sizeTitle wide and sits separation pixels inside the
                // rectangle edge. It is on the right for the secondary axis and on the left for
                // the primary.
                if (info.bAxis2) {
                    rect.X = rect.Right - info.sizeTitle - info.nSeparation + 1;
                } else {
                    rect.X += info.nSeparation;
                }
                rect.Width = info.sizeTitle;
            }
            return rect;
        }

        /// <summary>
        /// Docks the title on the outer side: Top or Right for a far-side axis, Bottom or Left
        /// otherwise, chosen by whether the axis is horizontal.
        /// </summary>
        private void UpdateTitleDock(ScaleInfoBase scaleInfo) {
            if (title != null) {
                title.Flags &= ~((TitleFlags) 8);
                if (this.IsFarSide(scaleInfo)) {
                    title.Dock = IsHorizontal(scaleInfo) ? DockArea.Top : DockArea.Right;
                } else if (IsHorizontal(scaleInfo)) {
                    title.Dock = DockArea.Bottom;
                } else {
                    title.Dock = DockArea.Left;
                }
                title.Flags |= TitleFlags.d;
            }
        }

        internal void PaintSections(SeriesMarkPainter painter) {
            // Sections are drawn only for display, never during detection. Each section is drawn
            // in its own highlight state.
            if (this.sections != null && !painter.m_bDetecting) {
                foreach (AxisSection section in (IEnumerable) this.sections) {
                    HighlightState state, otherState;
                    section.GetHighlightStates(painter, out state, out otherState);
                    section.DrawHighlight(painter, this, state);
                }
            }
        }

        /// <summary>
        /// Because of Conditional("SERVER"), calls to this method are removed unless the SERVER
        /// symbol is defined where they are compiled.
        /// </summary>
        [Conditional("SERVER")]
        private void PaintPlotArea(SeriesMarkPainter painter, Rectangle[] rects, ref AxisPaintInfo info) {
            IGraphicsEx gx = painter.m_gx;
            // With no sections, the whole axis rectangle is filled transparently while tagged as
            // the current object, so the plot area registers as this axis.
            if (this.sections == null || this.sections.Count == 0) {
                gx.CurrentObject = this;
                if (painter.IsFlag(AttributesFlags.Show3D)) {
                    Point3D[] pt = new Point3D[] { new Point3D(this.axisRect.X, this.axisRect.Y, info.zAxis), new Point3D(this.axisRect.Right, this.axisRect.Y, info.zAxis),
						new Point3D(this.axisRect.Right, this.axisRect.Bottom, info.zAxis), new Point3D(this.axisRect.X, this.axisRect.Bottom, info.zAxis)};
                    painter.m_engine3D.Polygon3D(painter.m_gx, pt, 4, Brushes.Transparent, null);
                } else {
                    gx.FillRectangle(Brushes.Transparent, this.axisRect);
                }
                gx.CurrentObject = null;
            }
            if (info.scrollBarVisible) {
                gx.CurrentObject = this;
                this.PaintEmbeddedScrollBar(painter, rects[5], ref info);
                gx.CurrentObject = null;
            }
        }

        /// <summary>
        /// Re-runs PaintAxis in detecting mode with every part requested, then reads the returned
        /// bits. When customGridOnly is set, only the custom grid lines are searched.
        /// </summary>
        internal IUIObject HitTest(SeriesMarkPainter painter, int x, int y, Rectangle[] rects, ref RepaintFlags flags, bool customGridOnly) {
            this.scrollBarHit = false;
            if (customGridOnly) {
                if (customGridLines == null) return null;
                return customGridLines.FindHitObject(painter, this, false);
            }
            AxisSection section;
            AxisPaint axisPaint = this.PaintAxis(painter, rects, ref flags, AxisPaint.Axis | AxisPaint.Grid | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid | AxisPaint.Before,
                out section);
            // Nothing on the scale was hit. After means the title was hit. Before alone means the
            // scroll bar area was hit, which is flagged in scrollBarHit. Neither means nothing.
            if ((axisPaint & AxisPaint.Detected) == 0) {
                if ((axisPaint & AxisPaint.After) != 0) return this.title;
                if ((axisPaint & AxisPaint.Before) == 0) return null;
                this.scrollBarHit = true;
                return this;
            }
            int pixel = IsHorizontal(painter.m_scaleInfo) ? x : y;
            double value = PixelToValue(pixel);
            // When labels are scrolled, the value is shifted half a unit, presumably to match
            // labels centered between data points.
            if (this.ShouldScrollLabels(painter.m_scaleInfo.m_bUseXData)) value -= 0.5;
            // Snaps to the nearest lower grid step only when that step maps to the very same
            // pixel. For example, with scaleMin 0, step 0.5 and value 2.7, the truncated count 5
            // gives 2.5, which is kept only if ValueToPixel(2.5) equals pixel.
            double step = (minorStep != 0) ? minorStep : majorStep;
            double snapped = (int) ((value - scaleMin) / step);
            snapped *= step;
            snapped += scaleMin;
            if (ValueToPixel(snapped) == pixel) value = snapped;
            // Stored for LastHitValue, so callers can read the value under the point after
            // HitTest.
            this.contextValue = value;
            // A hit inside a section returns that section rather than the axis.
            if (section == null) return this;
            return section;
        }

        internal double ValidatedMin { get { return scaleMin; } }

        internal double ValidatedMax { get { return scaleMax; } }

        internal double LastHitValue {
            get {
                return contextValue;
            }
        }

        /// <summary>
        /// Exchanges collections: the caller receives the axis's current Labels and KeyLabels, and
        /// the axis keeps the collections that were passed in.
        /// </summary>
        internal void SwapLabelCollections(ref ILabelCollection labels, ref ILabelCollection keyLabels) {
            ILabelCollection givenLabels = labels, givenKeyLabels = keyLabels;
            labels = Labels;
            keyLabels = KeyLabels;
            this.labelCollection = givenLabels; 
            this.keyLabelCollection = givenKeyLabels;
        }

        internal void DisposeSections() {
            if (this.sections != null) {
                ((IDisposable) this.sections).Dispose();
                // Nulling the field makes a repeat call do nothing, and it makes PaintSections
                // skip drawing.
                this.sections = null;
            }
        }

        internal bool YAxis { get { return isVertical; } }

        /// <summary>
        /// Both label collections are cleared and dropped. When scrolling is enabled, extra repaint
        /// flags are added to the label repaint.
        /// </summary>
        internal void ClearLabels() {
            RepaintFlags repaintFlags;
            if (this.labelCollection != null) {
                this.labelCollection.Clear();
                this.labelCollection = null;
            }
            if (this.keyLabelCollection != null) {
                this.keyLabelCollection.Clear();
                this.keyLabelCollection = null;
            }
            repaintFlags = (RepaintFlags) 0x20;
            if (this.IsScrollEnabled()) {
                repaintFlags |= (RepaintFlags) 0x11200;
            }
            Repaint(repaintFlags);
        }

        /// <summary>
        /// double.MaxValue and double.MinValue act as "unset" markers rather than real scale
        /// limits.
        /// </summary>
        private static bool IsValidValue(double value) {
            return value != double.MaxValue && value != double.MinValue;
        }

        [EldevexDescriptionAttribute("Axis.Min")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(MinMaxConverter))]
        [NotifyParentProperty(true)]
        public double Min {
            get {
                return minValue;
            }
            // An invalid value stores the MaxValue marker and turns AutoScale on. Any real value
            // fixes the minimum and turns AutoScale off. Labels are always repainted, and design
            // mode also requests an extra repaint.
            set {
                if (!IsValidValue(value)) {
                    minValue = double.MaxValue;
                    axisStyles |= AxisStyles.AutoScale;
                } else {
                    minValue = value;
                    axisStyles &= ~AxisStyles.AutoScale;
                }
                if (Ambient != null && Ambient.DesignMode) {
                    Repaint((RepaintFlags) 0x800000);
                }
                RepaintLabels();
            }
        }
	}
}
