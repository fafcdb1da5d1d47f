/*
 * Paints value labels for chart points and computes the positions that marker and line painting
 * use. PaintCurrentPointLabel chooses a text style, an offset and an anchor for the current or
 * previous point. It builds the text from a format macro or the Y axis number format and lets a
 * Notify axis replace or suppress it through GetPointLabelFromEvent. PaintPointLabel then either
 * queues the label with the label organizer or draws its background, border and text at once.
 * GetMarkerPos and GetPointPos place a point on the axes, and ClipPolylineToRect with its two edge
 * helpers clips one segment against a rectangle.
 */
namespace DravoTec.WinForms
{
    internal sealed partial class SeriesMarkPainter : DravoTec.WinForms.Internal.PaintMarkBase
    {
        public override void PaintCurrentPointLabel(System.Drawing.Point position, bool previousPoint)
        {
            int savedPoint;
            double value;
            DravoTec.WinForms.Internal.DrawText drawText;
            System.Drawing.Point offset;
            int angle;
            DravoTec.WinForms.Internal.DrawTextStyles styles;
            System.Drawing.StringAlignment alignment, lineAlignment;
            int markerOffsetX, markerOffsetY;
            string text;
            System.Drawing.Point midPoint;
            DravoTec.WinForms.Internal.Point3D point3D;
            double radians;
            // No label is drawn when labels are off, when the targeted point was clipped, or
            // during hit detection.
            if (!m_attributesThis.pointLabels.visible)
                return;
            if (previousPoint)
            {
                if (m_clippedFlagsLast != 0)
                    return;
            }
            else if (m_clippedFlags != 0)
                return;
            if (m_bDetecting)
                return;
            // m_currentPoint is moved to reach the previous point and is put back on both later
            // exits, so the caller sees it unchanged.
            savedPoint = m_currentPoint;
            if (previousPoint)
                m_currentPoint -= m_pointSign;
            value = m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint];
            // Hidden values get no label; the point index must be restored before leaving.
            if (DataValues.IsHiddenValue(value))
            {
                m_currentPoint = savedPoint;
                return;
            }
            offset = m_labelOffset;
            angle = m_attributesThis.pointLabels.angle * 10;
            styles = DravoTec.WinForms.Internal.DrawTextStyles.NoClipping;
            if (m_attributesThis.pointLabels.richText)
                styles |= DravoTec.WinForms.Internal.DrawTextStyles.RichText;
            // Values below the initial value use a mirrored DrawText and a negated X offset, so
            // the label sits on the other side of the point.
            if (m_dValue < m_iniValue)
            {
                // The inverted DrawText is cached on first use, so later changes to styles or
                // angle do not reach it while it exists.
                if (m_udtLabelsInvert == null)
                {
                    alignment = m_labelsAlignment;
                    lineAlignment = m_labelsLineAlignment;
                    // The horizontal alignment is flipped when the chart is horizontal with
                    // unrotated text, or vertical with rotated text; in the other cases the line
                    // alignment is flipped.
                    if (m_scaleInfo.m_bHorizontal == (angle == 0))
                        alignment = InvertAlignment(alignment);
                    else
                        lineAlignment = InvertAlignment(lineAlignment);
                    m_udtLabelsInvert = new DravoTec.WinForms.Internal.DrawText(
                        m_attributesThis.pointLabels.textColor, alignment, lineAlignment,
                        styles, angle
                        );
                }
                drawText = m_udtLabelsInvert;
                offset.X = -offset.X;
            }
            else
            {
                if (m_udtLabels == null)
                    m_udtLabels = new DravoTec.WinForms.Internal.DrawText(
                        m_attributesThis.pointLabels.textColor, m_labelsAlignment, m_labelsLineAlignment,
                        styles, angle
                        );
                drawText = m_udtLabels;
            }
            // Without an organizer, a visible marker pushes the label off by markerSize + 1 along
            // the text direction; the organizer gets the same amount as markerOffset instead.
            if (m_labelOrganizer == null && (m_dwTypeProp & DravoTec.WinForms.Internal.GalleryProp.Marker) != 0 && m_attributesThis.markerShape != 0)
            {
                if (angle == 0)
                {
                    markerOffsetX = 0;
                    markerOffsetY = -(m_attributesThis.markerSize + 1);
                }
                else
                {
                    // Example: angle 900 gives 90 degrees, so cos is 0 and sin is 1; with
                    // markerSize 4 this gives markerOffsetY 0 and markerOffsetX -5.
                    radians = GeometryHelper.DegreesToRadians(angle / 10d);
                    markerOffsetY = (int)(-System.Math.Cos(radians) * (m_attributesThis.markerSize + 1));
                    markerOffsetX = (int)(-System.Math.Sin(radians) * (m_attributesThis.markerSize + 1));
                }
                // Near alignment subtracts the marker offset, so X in the example grows by 5; Far
                // adds it; Center leaves the offset unchanged.
                if (m_labelsLineAlignment == System.Drawing.StringAlignment.Near)
                {
                    offset.Y -= markerOffsetY;
                    offset.X -= markerOffsetX;
                }
                else if (m_labelsLineAlignment == System.Drawing.StringAlignment.Far)
                {
                    offset.Y += markerOffsetY;
                    offset.X += markerOffsetX;
                }
            }
            // A format string is expanded as macros for this series and point; without one, the
            // value is divided by ScaleUnit first, so 2500 with ScaleUnit 1000 is formatted as
            // 2.5.
            if (m_attributesThis.pointLabels.format != null)
            {
                text = LabelEventDispatcher.ExpandMacros(m_attributesThis.pointLabels.format,
                    HitType.LabelValue, m_currentSeries, m_currentPoint,
                    DravoTec.WinForms.Internal.GetInfoStringFlag.None);
            }
            else
            {
                text = m_axisY.GetValueFormat().FormatNumber(value / m_axisY.ScaleUnit);
            }

            text = GetPointLabelFromEvent(m_axisY, text, m_currentSeries, m_currentPoint);
            // The user offset is added after the mirroring and the marker adjustment, so it is
            // never negated.
            offset.Offset(m_labelOffsetUser.X, m_labelOffsetUser.Y);
            // For unconnected galleries that use initial values and have fully centered labels,
            // the anchor moves halfway between the point and the projected zero line.
            if (!m_bConnected && (m_dwTypeProp & DravoTec.WinForms.Internal.GalleryProp.UseIniValues) != 0
                && m_attributesThis.pointLabels.alignment == System.Drawing.StringAlignment.Center
                && m_attributesThis.pointLabels.lineAlignment == System.Drawing.StringAlignment.Center)
            {
                point3D = default(DravoTec.WinForms.Internal.Point3D);
                point3D.z = m_p3DMarker.z;
                if (!m_scaleInfo.m_bHorizontal)
                {
                    point3D.x = m_p3DMarker.x;
                    point3D.y = m_xyZero;
                    // Example: a point at Y 100 whose zero line projects to Y 200 puts the label
                    // anchor at Y 150.
                    midPoint = m_engine3D.Project(ref point3D);
                    midPoint.Y = (position.Y + midPoint.Y) / 2;
                }
                else
                {
                    point3D.y = m_p3DMarker.y;
                    point3D.x = m_xyZero;
                    midPoint = m_engine3D.Project(ref point3D);
                    midPoint.X = (position.X + midPoint.X) / 2;
                }
                // The coordinate that is not averaged comes from the projection of the marker's
                // own position.
                position.X = midPoint.X;
                position.Y = midPoint.Y;
            }
            position.Y += offset.Y;
            position.X += offset.X;
            if (text != null)
                PaintPointLabel(drawText, text, position);
            m_currentPoint = savedPoint;
        }

        /// <summary>
        /// With an organizer the label is only queued, together with the marker clearance and
        /// styling. Otherwise m_gx.CurrentObject is cleared while drawing and restored afterwards.
        /// </summary>
        public override void PaintPointLabel(DravoTec.WinForms.Internal.DrawText drawText, string text, System.Drawing.Point position)
        {
            object previousObject;
            System.Drawing.Rectangle bounds;
            System.Drawing.Point[] polygon;
            int markerOffset;
            if (m_labelOrganizer != null)
            {
                markerOffset = 0;
                if ((m_dwTypeProp & DravoTec.WinForms.Internal.GalleryProp.Marker) != 0 && m_attributesThis.markerShape != 0)
                    markerOffset = m_attributesThis.markerSize + 1;
                m_labelOrganizer.AddLabel(drawText, text, position, markerOffset, m_labelFont, m_labelBackground, m_labelBorder);
                return;
            }
            previousObject = m_gx.CurrentObject;
            m_gx.CurrentObject = null;
            if (m_labelBackground != null || m_labelBorder != null)
            {
                // When GetTextBounds returns a polygon, background and border follow that shape;
                // otherwise they use the rectangle returned in bounds.
                polygon = drawText.GetTextBounds(m_gx, m_labelFont, text, position, out bounds);
                if (polygon != null)
                {
                    if (m_labelBackground != null)
                        m_gx.FillPolygon(m_labelBackground, polygon);
                    if (m_labelBorder != null)
                        m_gx.DrawPolygon(m_labelBorder, polygon);
                }
                else
                {
                    if (m_labelBackground != null)
                        m_gx.FillRectangle(m_labelBackground, bounds);
                    if (m_labelBorder != null)
                        m_gx.DrawRectangle(m_labelBorder, bounds);
                }
            }
            // The text is drawn after the background and border so it stays on top of them.
            drawText.DrawString(m_gx, m_labelFont, text, position);
            m_gx.CurrentObject = previousObject;
        }

        /// <summary>
        /// Only axes with the Notify style raise the event. A handled event returns null, which
        /// suppresses the label, and the event text is used only when TextChanged is set.
        /// </summary>
        public override string GetPointLabelFromEvent(Axis axis, string text, int series, int point)
        {
            if ((axis.Style & AxisStyles.Notify) == 0)
                return text;
            DravoTec.WinForms.PointLabelEventArgs args = new PointLabelEventArgs(
              text, series, point, axis);
            LabelEventDispatcher.OnGetPointLabel(args);
            if (args.Handled)
                return null;
            if (args.TextChanged)
                text = args.Text;
            return text;
        }

        /// <summary>
        /// Works like GetPointLabelFromEvent but has no Handled path, so the label cannot be
        /// suppressed here.
        /// </summary>
        public override string GetAxisLabelFromEvent(Axis axis, string text)
        {
            if ((axis.Style & AxisStyles.Notify) == 0)
                return text;
            DravoTec.WinForms.AxisLabelEventArgs args = new DravoTec.WinForms.AxisLabelEventArgs(axis, text);
            LabelEventDispatcher.OnGetAxisLabel(args);
            if (args.TextChanged)
                return args.Text;
            return text;
        }

        /// <summary>
        /// Without X data, the X value comes from the point index. Example: ValidatedMin 0, point
        /// 3, centered gives 3.5; an inverted axis with ValidatedMax 10 gives 14, or 13.5 when
        /// centered. The value is returned through the out parameter, and its pixel is the return
        /// value.
        /// </summary>
        public override int GetMarkerPos(int series, int point, out double value)
        {
            Axis axis = m_axisX;
            if ((m_flags & DravoTec.WinForms.Internal.PaintMarkFlags.UseXData) != 0)
            {
                value = m_scaleInfo.m_data.X[series, point];
            }
            else if ((axis.Style & AxisStyles.Inverted) == 0)
            {
                value = point + axis.ValidatedMin;
                if ((m_dwTypeProp & DravoTec.WinForms.Internal.GalleryProp.Centered) != 0)
                    value += 0.5;
            }
            else
            {
                value = axis.ValidatedMax + point + 1d;
                if ((m_dwTypeProp & DravoTec.WinForms.Internal.GalleryProp.Centered) != 0)
                    value = value - 0.5;
            }
            return axis.ValueToPixel(value);
        }

        /// <summary>
        /// Interpolates the Y at which the segment line crosses the vertical line x, so segment
        /// (0,0)-(10,20) at x 5 gives y 10. Nothing is added once two points exist, for a vertical
        /// segment (zero divisor), or when y falls outside clip.
        /// </summary>
        private static void AddVerticalEdgeIntersection(ref DravoTec.WinForms.Internal.RECT segment, ref DravoTec.WinForms.Internal.RECT clip, ref System.Drawing.Point[] points, ref int count, int x)
        {
            int y;
            if (count >= 2 || segment.right == segment.left)
                return;
            y = segment.top + LayoutHelper.MulDiv(segment.bottom - segment.top, x - segment.left, segment.right - segment.left);
            if (y < clip.top || y > clip.bottom)
                return;
            points[count++] = new System.Drawing.Point(x, y);
        }

        /// <summary>
        /// Interpolates the X at which the segment crosses the horizontal line y, so segment
        /// (0,0)-(10,20) at y 10 gives x 5; the skip rules mirror the vertical case.
        /// </summary>
        private static void AddHorizontalEdgeIntersection(ref DravoTec.WinForms.Internal.RECT segment, ref DravoTec.WinForms.Internal.RECT clip, ref System.Drawing.Point[] points, ref int count, int y)
        {
            int x;
            if (count >= 2 || segment.top == segment.bottom)
                return;
            x = segment.left + LayoutHelper.MulDiv(segment.right - segment.left, y - segment.top, segment.bottom - segment.top);
            if (x < clip.left || x > clip.right)
                return;
            points[count++] = new System.Drawing.Point(x, y);
        }

        /// <summary>
        /// Multiplies coordinates by xSign and ySign so one set of comparisons serves every
        /// direction. Because bounds and segment are passed by ref, the caller's copies stay in
        /// mirrored form. Adds up to two edge crossings plus the segment end, each clamped to
        /// bounds and mapped back.
        /// </summary>
        private void ClipPolylineToRect(ref DravoTec.WinForms.Internal.RECT bounds, ref DravoTec.WinForms.Internal.RECT segment, int xSign, int ySign, bool addIntersections, bool addVerticalIntersections, DravoTec.WinForms.Internal.Outside startOutside, DravoTec.WinForms.Internal.Outside endOutside, ref System.Drawing.Point[] points, ref int count)
        {
            int index, top, bottom;
            DravoTec.WinForms.Internal.RECT clip = default(DravoTec.WinForms.Internal.RECT);
            DravoTec.WinForms.Internal.Outside outside;
            bounds.left = bounds.left * xSign;
            bounds.top = bounds.top * ySign;
            bounds.right = bounds.right * xSign;
            bounds.bottom = bounds.bottom * ySign;
            segment.left = segment.left * xSign;
            segment.top = segment.top * ySign;
            segment.right = segment.right * xSign;
            segment.bottom = segment.bottom * ySign;
            if (addIntersections)
            {
                outside = startOutside | endOutside;
                // The early returns leave points and count untouched, so not even the end point is
                // added.
                if ((outside & DravoTec.WinForms.Internal.Outside.Horizontal) != 0
                    && (startOutside & DravoTec.WinForms.Internal.Outside.Vertical) == (endOutside & DravoTec.WinForms.Internal.Outside.Vertical))
                    return;
                if (startOutside == endOutside && (outside & DravoTec.WinForms.Internal.Outside.Vertical) == 0)
                    return;
                // clip is the overlap of the segment's box with bounds, widened by one on the
                // right and bottom.
                top = System.Math.Min(segment.top, segment.bottom);
                bottom = System.Math.Max(segment.top, segment.bottom);
                clip.left = System.Math.Max(bounds.left, System.Math.Min(segment.left, segment.right));
                clip.top = System.Math.Max(bounds.top, top);
                clip.right = System.Math.Min(bounds.right, System.Math.Max(segment.left, segment.right)) + 1;
                clip.bottom = System.Math.Min(bounds.bottom, bottom) + 1;
                if (!clip.IsEmpty())
                {
                    if ((outside & DravoTec.WinForms.Internal.Outside.Up) != 0)
                        AddHorizontalEdgeIntersection(ref segment, ref clip, ref points, ref count, bounds.top);
                    if ((outside & DravoTec.WinForms.Internal.Outside.Down) != 0)
                        AddHorizontalEdgeIntersection(ref segment, ref clip, ref points, ref count, bounds.bottom);
                }
                if (addVerticalIntersections)
                {
                    if ((outside & DravoTec.WinForms.Internal.Outside.Vertical) != 0)
                    {
                        // For side crossings of a segment that also leaves vertically, the Y range
                        // falls back to the segment's own span instead of the bounds.
                        clip.top = top;
                        clip.bottom = bottom + 1;
                    }
                    if ((outside & DravoTec.WinForms.Internal.Outside.Left) != 0)
                        AddVerticalEdgeIntersection(ref segment, ref clip, ref points, ref count, bounds.left);
                    if ((outside & DravoTec.WinForms.Internal.Outside.Right) != 0)
                        AddVerticalEdgeIntersection(ref segment, ref clip, ref points, ref count, bounds.right);
                }
            }
            // Two crossings are ordered so that the one nearer segment.left in X comes first.
            if (count == 2 && System.Math.Abs(points[0].X - segment.left) > System.Math.Abs(points[1].X - segment.left))
                LayoutHelper.Swap(ref points[0], ref points[1]);
            // The segment's end point is always appended after any crossings.
            points[count].X = segment.right;
            points[count].Y = segment.bottom;
            count = count + 1;
            for (index = 0; index < count; index++)
            {
                // Every point is clamped into bounds and then multiplied by the signs again to
                // undo the mirroring.
                if (points[index].X < bounds.left)
                    points[index].X = bounds.left;
                else if (points[index].X > bounds.right)
                    points[index].X = bounds.right;
                if (points[index].Y < bounds.top)
                    points[index].Y = bounds.top;
                else if (points[index].Y > bounds.bottom)
                    points[index].Y = bounds.bottom;
                points[index].X *= xSign;
                points[index].Y *= ySign;
            }
        }

        /// <summary>
        /// Horizontal charts put the value on x and the index on y, vertical charts the reverse; z
        /// is left as it is.
        /// </summary>
        public override void GetPointPos()
        {
            if (m_scaleInfo.m_bHorizontal)
            {
                m_p3DMarker.x = m_xyValue;
                m_p3DMarker.y = m_xyIndex;
            }
            else
            {
                m_p3DMarker.x = m_xyIndex;
                m_p3DMarker.y = m_xyValue;
            }
        }

    }
}
