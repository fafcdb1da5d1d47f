/*
 * Draws the value label for a chart series point and supplies helpers for marker placement and
 * line clipping. PaintCurrentPointLabel picks a cached text style and works out the label offset.
 * It builds the text from a format string or the number, lets the Y axis event change or suppress
 * it, then calls PaintPointLabel. PaintPointLabel either hands the label to the label organizer or
 * draws background, border and text itself. The point index m_currentPoint may be moved back for
 * rotated painting and is restored before returning; GetMarkerPos and GetPointPos turn a point
 * into axis values and the 3D marker position.
 */
namespace DravoTec.WinForms {
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using HitType = DravoTec.WinForms.HitType;
  using Math = System.Math;
  using Point3D = DravoTec.WinForms.Internal.Point3D;
  using RECT = DravoTec.WinForms.Internal.RECT;
  using ToolTip = System.Windows.Forms.ToolTip;

  internal sealed partial class SeriesMarkPainter : DravoTec.WinForms.Internal.PaintMarkBase
  {

    public override void PaintCurrentPointLabel(Point p, bool isRotated)
    {
      // Labels are skipped when hidden, when the clipped flags for the relevant pass are set, or
      // while m_bDetecting is on.
      if (!m_attributesThis.pointLabels.visible)
        return;

      if (isRotated && m_clippedFlagsLast != 0)
        return;

      if (!isRotated && m_clippedFlags != 0)
        return;

      if (m_bDetecting)
        return;

      // The index is saved because a rotated pass steps back by m_pointSign; every exit after this
      // line must put it back.
      int point = m_currentPoint;
      if (isRotated)
        m_currentPoint -= m_pointSign;

      double pointValue = m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint];
      // When DataValues.b reports true for the value, no label is drawn and the saved index is
      // restored first.
      if (DataValues.b(pointValue))
      {
        m_currentPoint = point;
        return;
      }

      Internal.DrawText udtLabels;

      Point labelOffset = m_labelOffset;

      // The stored angle is multiplied by ten, so a setting of 45 becomes 450, and it is divided
      // by ten again before the trigonometry below.
      int angle = m_attributesThis.pointLabels.angle * 10;

      Internal.DrawTextStyles styles = Internal.DrawTextStyles.NoClipping;

      if (m_attributesThis.pointLabels.richText)
        styles |= Internal.DrawTextStyles.RichText;

      // Points below the starting value use a mirrored style and a negated X offset, so their
      // labels sit on the opposite side.
      if (m_dValue < m_iniValue)
      {
        if (m_udtLabelsInvert == null)
        {
          StringAlignment alignment = m_labelsAlignment;
          StringAlignment lineAlignment = m_labelsLineAlignment;

          // On a horizontal scale with angle 0, or a vertical scale with any nonzero angle, the
          // horizontal alignment is mirrored; otherwise the line alignment is.
          if (m_scaleInfo.m_bHorizontal == (angle == 0))
            alignment = MirrorAlignment(alignment);
          else
            lineAlignment = MirrorAlignment(lineAlignment);

          m_udtLabelsInvert = new Internal.DrawText(m_attributesThis.pointLabels.textColor, 
			alignment, lineAlignment, styles, angle);
        }

        udtLabels = m_udtLabelsInvert;
        labelOffset.X = -labelOffset.X;
      }
      else
      {
        // Both styles are built once on first use and reused for later points.
        if (m_udtLabels == null)
          m_udtLabels = new Internal.DrawText(m_attributesThis.pointLabels.textColor, m_labelsAlignment, 
			m_labelsLineAlignment, styles, angle);

        udtLabels = m_udtLabels;
      }

      // With a visible marker and no organizer, the label is pushed past the marker by markerSize
      // + 1. For angle 0 and markerSize 4, markerOffsetY is -5, so Near line alignment adds 5 to Y
      // and Far subtracts 5.
      if (m_labelOrganizer == null && (m_dwTypeProp & Internal.GalleryProp.Marker) != 0 &&
          m_attributesThis.markerShape != MarkerShape.None)
      {
        int offsetX;
        int markerOffsetY;

        if (angle == 0)
        {
          offsetX = 0;
          markerOffsetY = -(m_attributesThis.markerSize + 1);
        }
        else
        {
          double radians = AngleMath.b(angle / 10d);

          markerOffsetY = (int)(-Math.Cos(radians) * (m_attributesThis.markerSize + 1));
          offsetX = (int)(-Math.Sin(radians) * (m_attributesThis.markerSize + 1));
        }

        if (m_labelsLineAlignment == StringAlignment.Near)
        {
          labelOffset.Y -= markerOffsetY;
          labelOffset.X -= offsetX;
        }
        else if (m_labelsLineAlignment == StringAlignment.Far)
        {
          labelOffset.Y += markerOffsetY;
          labelOffset.X += offsetX;
        }
      }

      string point_String;

      if (m_attributesThis.pointLabels.format != null)
      {
        point_String = m_paintedChart.GetInfoString(m_attributesThis.pointLabels.format, 
			HitType.PointLabel, m_currentSeries, m_currentPoint,
                        Internal.GetInfoStringFlag.Point);
      }
      else
      {
        // Without a format the value is divided by the axis ScaleUnit first; 2500 with a ScaleUnit
        // of 1000 is formatted from 2.5.
        point_String = m_axisY.al().FormatNumber(pointValue / m_axisY.ScaleUnit);
      }

      // A null result here means an event handler took over and no label is painted.
      point_String = GetPointLabelFromEvent(m_axisY, point_String, m_currentSeries, m_currentPoint);
      labelOffset.Offset(m_labelOffsetUser.X, m_labelOffsetUser.Y);

      // For centered labels on bars that start from a base value, the label moves halfway between
      // the point and the projected zero line. If p.X is 200 and the zero line projects to X 100,
      // it lands at X 150.
      if (!m_bConnected && (m_dwTypeProp & Internal.GalleryProp.UseIniValues) != 0 &&
          m_attributesThis.pointLabels.alignment == StringAlignment.Center &&
          m_attributesThis.pointLabels.lineAlignment == StringAlignment.Center)
      {
        Point3D p3D = default(Point3D);
        p3D.z = m_p3DMarker.z;

        Point projected;
        if (m_scaleInfo.m_bHorizontal)
        {
          p3D.y = m_p3DMarker.y;
          p3D.x = m_xyZero;
          projected = m_engine3D.Project(ref p3D);
          projected.X = (p.X + projected.X) / 2;
        }
        else
        {
          p3D.x = m_p3DMarker.x;
          p3D.y = m_xyZero;
          projected = m_engine3D.Project(ref p3D);
          projected.Y = (p.Y + projected.Y) / 2;
        }

        p.X = projected.X;
        p.Y = projected.Y;
      }

      p.Y += labelOffset.Y;
      p.X += labelOffset.X;

      if (point_String != null)
        PaintPointLabel(udtLabels, point_String, p);

      m_currentPoint = point;
    }


    /// <summary>
    /// With an organizer, only the marker clearance is computed and drawing is deferred to it.
    /// </summary>
    public override void PaintPointLabel(Internal.DrawText drawText, string s, Point p)
    {
      if (m_labelOrganizer != null)
      {
        int markerSpace = 0;
        if ((m_dwTypeProp & Internal.GalleryProp.Marker) != 0 && m_attributesThis.markerShape != MarkerShape.None)
          markerSpace = m_attributesThis.markerSize + 1;

        m_labelOrganizer.AddLabel(drawText, s, p, markerSpace, m_labelFont, m_labelBackground, m_labelBorder);
        return;
      }

      // CurrentObject is cleared while the label is drawn and restored afterwards.
      object CurrentObjectTemp = graphics.CurrentObject;
      graphics.CurrentObject = null;

      if (m_labelBackground != null || m_labelBorder != null)
      {
        Rectangle tag;

        // GetTextBounds returns a polygon or, when it returns null, only the rectangle in tag;
        // fill comes before border so the outline stays visible.
        Point[] background = drawText.GetTextBounds(graphics, m_labelFont, s, p, out tag);

        if (background != null)
        {
          if (m_labelBackground != null)
            graphics.FillPolygon(m_labelBackground, background);

          if (m_labelBorder != null)
            graphics.DrawPolygon(m_labelBorder, background);
        }
        else
        {
          if (m_labelBackground != null)
            graphics.FillRectangle(m_labelBackground, tag);

          if (m_labelBorder != null)
            graphics.DrawRectangle(m_labelBorder, tag);
        }
      }

      drawText.DrawString(graphics, m_labelFont, s, p);

      graphics.CurrentObject = CurrentObjectTemp;      
    }


    public override string GetPointLabelFromEvent(Axis axis, string label, int series, int point)
    {
      // Events are raised only when the axis style includes Notify. Changed text is kept, but
      // Handled makes the method return null even if the text was changed.
      if ((axis.Style & AxisStyles.Notify) != 0)
      {
        PointLabelEventArgs e = new PointLabelEventArgs(label, series, point, axis);
        m_paintedChart.OnGetPointLabel(e);
        if (e.TextChanged)
          label = e.Text;
        if (e.Handled)
          return null;
      }
      return label;
    }

    public override string GetAxisLabelFromEvent(Axis axis, string label)
    {
      if ((axis.Style & AxisStyles.Notify) != 0)
      {
        AxisLabelEventArgs e = new AxisLabelEventArgs(axis, label);
        m_paintedChart.OnGetAxisLabel(e);
        if (e.TextChanged)
          return e.Text;
      }
      return label;
    }

    /// <summary>
    /// Adds a point on the vertical line x = leftX to a buffer of at most two points. The y value
    /// is formed from rect through MathHelper.a and kept only when it lies within rcScaled's top
    /// and bottom. ClipPolylineToRect passes its segment rectangle as rect and the draw area as
    /// rcScaled.
    /// </summary>
    private static void ClipToVerticalEdge(
      ref RECT rect, ref RECT rcScaled,
      ref Point[] lineBuffer, ref int lineIndex,
      int leftX)
    {
      int topY;

      if (lineIndex >= 2)
        return;

      // A zero-width rect is skipped here, before it is used as the last argument to MathHelper.a.
      if (rect.right == rect.left)
        return;

      topY = rect.top + MathHelper.a(rect.bottom - rect.top, leftX - rect.left,
        rect.right - rect.left);

      if (topY < rcScaled.top || topY > rcScaled.bottom)
        return;

      lineBuffer[lineIndex++] = new Point(leftX, topY);
    }

    /// <summary>
    /// Same as ClipToVerticalEdge with the axes exchanged: it finds x on the line y = topY and
    /// keeps it only within rcScaled's left and right.
    /// </summary>
    private static void ClipToHorizontalEdge(
      ref RECT rect, ref RECT rcScaled,
      ref Point[] lineBuffer, ref int lineIndex,
      int topY)
    {
      int leftX;

      if (lineIndex >= 2)
        return;

      if (rect.top == rect.bottom)
        return;

      leftX = rect.left + MathHelper.a(rect.right - rect.left, topY - rect.top,
        rect.bottom - rect.top);

      if (leftX < rcScaled.left || leftX > rcScaled.right)
        return;

      lineBuffer[lineIndex++] = new Point(leftX, topY);
    }

    /// <summary>
    /// Both rectangles are passed by ref and multiplied by dx and dy in place, so the caller sees
    /// the scaled values. ptBuffer needs room for the one end point appended after up to two edge
    /// points.
    /// </summary>
    private static void ClipPolylineToRect(
      ref RECT rect,
      ref RECT rcScaled,
      int dx, int dy,
      bool draw, bool needGlueLine,
      Internal.Outside outSt,
      Internal.Outside outEnd,
      ref Point[] ptBuffer, ref int ptBufCount)
    {
      int topY;
      int bottomY;

      RECT rcDraw = default(RECT);
      Internal.Outside outside;

      // Scale all the data...
      rect.left *= dx;
      rect.top *= dy;
      rect.right *= dx;
      rect.bottom *= dy;

      rcScaled.left *= dx;
      rcScaled.top *= dy;
      rcScaled.right *= dx;
      rcScaled.bottom *= dy;

      if (draw)
      {
        outside = outSt | outEnd;

        // Nothing is added when the ends are outside horizontally and the bits under mask 12 match
        // for both ends, or when both ends share the same flags with no vertical flag.
        if ((outside & Internal.Outside.Horizontal) != 0 && ((int)outSt & 12) == ((int)outEnd & 12))
          return;

        if ((outSt == outEnd) && (outside & Internal.Outside.Vertical) == 0)
          return;

        topY = Math.Min(rcScaled.top, rcScaled.bottom);
        bottomY = Math.Max(rcScaled.top, rcScaled.bottom);

        // rcDraw is the overlap of rect with rcScaled after its corners are put in order; the +1
        // makes right and bottom inclusive.
        rcDraw.left = Math.Max(rect.left, Math.Min(rcScaled.left, rcScaled.right));
        rcDraw.top = Math.Max(rect.top, topY);
        rcDraw.right = Math.Min(rect.right, Math.Max(rcScaled.left, rcScaled.right)) + 1;
        rcDraw.bottom = Math.Min(rect.bottom, bottomY) + 1;

        if (!rcDraw.IsEmpty())
        {
          if ((outside & Internal.Outside.Up) != 0)
            ClipToHorizontalEdge(ref rcScaled, ref rcDraw, ref ptBuffer, ref ptBufCount, rect.top);

          if ((outside & Internal.Outside.Down) != 0)
            ClipToHorizontalEdge(ref rcScaled, ref rcDraw, ref ptBuffer, ref ptBufCount, rect.bottom);
        }

        if (needGlueLine)
        {
          // For the glue line, a vertical outside flag widens rcDraw to the full top-to-bottom
          // span before the left and right edges are tried.
          if ((outside & Internal.Outside.Vertical) != 0)
          {
            rcDraw.top = topY;
            rcDraw.bottom = bottomY + 1;
          }

          if ((outside & Internal.Outside.Left) != 0)
            ClipToVerticalEdge(ref rcScaled, ref rcDraw, ref ptBuffer, ref ptBufCount, rect.left);

          if ((outside & Internal.Outside.Right) != 0)
            ClipToVerticalEdge(ref rcScaled, ref rcDraw, ref ptBuffer, ref ptBufCount, rect.right);
        }
      }

      // With two points, they are passed to MathHelper.a when the first lies farther in X from
      // rcScaled.left than the second.
      if (ptBufCount == 2 && Math.Abs(ptBuffer[0].X - rcScaled.left) > Math.Abs(ptBuffer[1].X - rcScaled.left))
        MathHelper.a(ref ptBuffer[0], ref ptBuffer[1]);

      ptBuffer[ptBufCount].X = rcScaled.right;
      ptBuffer[ptBufCount].Y = rcScaled.bottom;
      ptBufCount++;

      // Each point is clamped into rect and then multiplied by dx and dy again; a point at X 5
      // with rect.left 10 becomes 10 before scaling.
      for (int i = 0; i < ptBufCount; i++)
      {
        if (ptBuffer[i].X < rect.left)
          ptBuffer[i].X = rect.left;
        else if (ptBuffer[i].X > rect.right)
          ptBuffer[i].X = rect.right;

        if (ptBuffer[i].Y < rect.top)
          ptBuffer[i].Y = rect.top;
        else if (ptBuffer[i].Y > rect.bottom)
          ptBuffer[i].Y = rect.bottom;

        ptBuffer[i].X *= dx;
        ptBuffer[i].Y *= dy;
      }
    }

    public override void GetPointPos()
    {
      // On a horizontal scale the value runs along x and the index along y; otherwise they are the
      // other way round.
      if (m_scaleInfo.m_bHorizontal)
      {
        m_p3DMarker.x =
          m_xyValue;
        m_p3DMarker.y =
          m_xyIndex;
      }
      else
      {
        m_p3DMarker.x =
          m_xyIndex;
        m_p3DMarker.y =
          m_xyValue;
      }
    }

    public override int GetMarkerPos(int series, int point, out double val)
    {
      Axis axisX = m_axisX;

      // Without X data the position comes from the point index. Normally it is ValidatedMin +
      // point, plus 0.5 when centered: min 0, point 3 gives 3.5. On an inverted axis it is
      // ValidatedMax + point + 1, minus 0.5 when centered: max 10, point 3 gives 13.5.
      if ((m_flags & Internal.PaintMarkFlags.UseXData) == 0)
      {
        if ((axisX.Style & AxisStyles.Inverted) != 0)
        {
          val = axisX.ValidatedMax + point + 1d;
          if ((m_dwTypeProp & Internal.GalleryProp.Centered) != 0)
            val -= 0.5;
        }
        else
        {
          val = point + axisX.ValidatedMin;
          if ((m_dwTypeProp & Internal.GalleryProp.Centered) != 0)
            val += 0.5;
        }
      }
      else
      {
        val = m_scaleInfo.m_data.X[series, point];
      }

      // get pixels from value
      return axisX.ValueToPixel(val);
    }
  }
}
