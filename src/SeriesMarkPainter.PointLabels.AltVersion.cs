/*
 * Paints the value label of the current series point and supplies marker positions and clipping
 * helpers for the chart painter. PaintCurrentPointLabel reads the point's Y value and picks a
 * cached DrawText, mirrored for negative values when the baseline is zero. It shifts the anchor
 * off the marker, formats the text and passes it through GetPointLabelFromEvent, which may replace
 * or suppress it, before PaintPointLabel draws it. The clip helpers append points to a shared
 * terrain array, with nPoints as the running count. m_currentPoint is stepped back for blink
 * painting and restored on every path after it is saved.
 */
namespace DravoTec.WinForms
{
	using System;
	using System.Drawing;
	using DravoTec.WinForms.Adornments;
	using DravoTec.WinForms.Internal;

	internal sealed class SeriesMarkPainter : PaintMarkBase
	{
		public override void PaintCurrentPointLabel(Point pt, bool blink)
		{
			if (!m_attributesThis.pointLabels.visible)
				return;
			// In blink mode the label belongs to the previous point, so that point's clipping
			// flags (m_clippedFlagsLast) decide whether to skip it.
			if (blink)
			{
				if (m_clippedFlagsLast != 0)
					return;
			}
			else if (m_clippedFlags != 0)
				return;
			if (m_bDetecting)
				return;

			// Saved so the blink step-back is undone; both exits below restore it.
			int savedPoint = m_currentPoint;
			if (blink)
				m_currentPoint -= m_pointSign;

			double pointValue = m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint];
			if (DataValues.b(pointValue))
			{
				m_currentPoint = savedPoint;
				return;
			}

			Point p = m_labelOffset;
			int iMarkerAngle = m_attributesThis.pointLabels.angle * 10;
			DrawTextStyles style = DrawTextStyles.NoClipping;
			if (m_attributesThis.pointLabels.richText)
				style |= DrawTextStyles.RichText;

			// setup text alignment and rotation based on inversion
			DrawText udt;
			// Both DrawText objects are built once and cached, so style, colour and angle from the
			// first build stay in use until the cache is reset.
			if (pointValue < 0.0 && m_fZero == 0.0)
			{
				if (m_udtLabelsInvert == null)
				{
					StringAlignment alignment = m_labelsAlignment;
					StringAlignment lineAlignment = m_labelsLineAlignment;
					// For a horizontal chart with no rotation, or a vertical chart with rotation,
					// the horizontal alignment is mirrored; otherwise the line alignment is.
					if ((m_scaleInfo.m_bHorizontal) == (iMarkerAngle == 0))
						alignment = MirrorAlignment(alignment);
					else
						lineAlignment = MirrorAlignment(lineAlignment);
					m_udtLabelsInvert = new DrawText(m_attributesThis.pointLabels.textColor, alignment, lineAlignment, style, iMarkerAngle, iMarkerAngle);
				}
				udt = m_udtLabelsInvert;
				p.X = -p.X;
			}
			else
			{
				if (m_udtLabels == null)
					m_udtLabels = new DrawText(m_attributesThis.pointLabels.textColor, m_labelsAlignment, m_labelsLineAlignment, style, iMarkerAngle, iMarkerAngle);
				udt = m_udtLabels;
			}

			// Pushes the label clear of the marker by markerSize + 1 along the label angle. With
			// angle 0 and size 5, r1 = -6, so Near moves the label down 6 pixels and Far moves it
			// up 6; Center is not moved.
			if (zi == null && (m_dwTypeProp & GalleryProp.Marker) != 0 && m_attributesThis.markerShape != MarkerShape.None)
			{
				int r1;
				int r2;
				if (iMarkerAngle == 0)
				{
					r2 = 0;
					r1 = -(m_attributesThis.markerSize + 1);
				}
				else
				{
					double fPhi = AngleConverter.b(iMarkerAngle / 10.0);
					r1 = (int)(-Math.Cos(fPhi) * (m_attributesThis.markerSize + 1));
					r2 = (int)(-Math.Sin(fPhi) * (m_attributesThis.markerSize + 1));
				}
				if (m_labelsLineAlignment == StringAlignment.Near)
				{
					p.Y -= r1;
					p.X -= r2;
				}
				else if (m_labelsLineAlignment == StringAlignment.Far)
				{
					p.Y += r1;
					p.X += r2;
				}
			}

			// Without a format string the raw value is divided by the axis ScaleUnit before number
			// formatting.
			string text = (m_attributesThis.pointLabels.format != null) ? yn.a(m_attributesThis.pointLabels.format, HitType.PointLabel, m_currentSeries, m_currentPoint, GetInfoStringFlag.Default) : m_axisY.q().FormatNumber(pointValue / m_axisY.ScaleUnit);
			text = GetPointLabelFromEvent(m_axisY, text, m_currentSeries, m_currentPoint);
			// The user offset is added after the marker clearance, so the two add together.
			p.Offset(m_labelOffsetUser.X, m_labelOffsetUser.Y);

			// The zero-line point is projected at the marker's depth, and the value coordinate is
			// averaged with pt. For example, pt.Y = 100 and a zero line at 300 give 200. The other
			// coordinate is taken from the projection, not from pt.
			if (!m_bConnected && (m_dwTypeProp & GalleryProp.UseIniValues) != 0 &&
				m_attributesThis.pointLabels.alignment == StringAlignment.Center &&
				m_attributesThis.pointLabels.lineAlignment == StringAlignment.Center)
			{
				// Label centered between the zero line and the marker.
				Point3D p3D = new Point3D();
				p3D.z = m_p3DMarker.z;
				Point p1;
				if (m_scaleInfo.m_bHorizontal)
				{
					p3D.y = m_p3DMarker.y;
					p3D.x = m_xyZero;
					p1 = m_engine3D.Project(ref p3D);
					p1.X = (pt.X + p1.X) / 2;
				}
				else
				{
					p3D.x = m_p3DMarker.x;
					p3D.y = m_xyZero;
					p1 = m_engine3D.Project(ref p3D);
					p1.Y = (pt.Y + p1.Y) / 2;
				}
				pt.X = p1.X;
				pt.Y = p1.Y;
			}

			pt.Y += p.Y;
			pt.X += p.X;
			if (text != null)
				PaintPointLabel(udt, text, pt);
			m_currentPoint = savedPoint;
		}

		public override void PaintPointLabel(DrawText dt, String s, Point pl)
		{
			// When zi is set, drawing is delegated to it with the marker clearance and the fill
			// and border objects.
			if (zi != null)
			{
				int iRectDistance = 0;
				if ((m_dwTypeProp & GalleryProp.Marker) != 0 && m_attributesThis.markerShape != MarkerShape.None)
					iRectDistance = m_attributesThis.markerSize + 1;
				zi.a(dt, s, pl, iRectDistance, m_labelFont, yx, yy);
				return;
			}
			// CurrentObject is cleared while the label is drawn and restored afterwards.
			object currentObject = m_gx.CurrentObject;
			m_gx.CurrentObject = null;
			if (yx != null || yy != null)
			{
				Rectangle rcText;
				Point[] bounds = dt.GetTextBounds(m_gx, m_labelFont, s, pl, out rcText);
				// A polygon comes back for the text bounds when available; otherwise the rectangle
				// rcText is filled and outlined.
				if (bounds != null)
				{
					if (yx != null)
						m_gx.FillPolygon(yx, bounds);
					if (yy != null)
						m_gx.DrawPolygon(yy, bounds);
				}
				else
				{
					if (yx != null)
						m_gx.FillRectangle(yx, rcText);
					if (yy != null)
						m_gx.DrawRectangle(yy, rcText);
				}
			}
			dt.DrawString(m_gx, m_labelFont, s, pl);
			m_gx.CurrentObject = currentObject;
		}

		public override string GetPointLabelFromEvent(Axis axis, string text, int series, int point)
		{
			// Event handlers are consulted only for axes with the Notify style.
			if ((axis.Style & AxisStyles.Notify) == 0)
				return text;
			PointLabelEventArgs e = new PointLabelEventArgs(text, series, point, axis);
			this.yn.OnGetPointLabel(e);
			// Handled suppresses the label entirely, which is different from changing its text.
			if (e.Handled)
				return null;
			if (e.TextChanged)
				text = e.Text;
			return text;
		}

		public override string GetAxisLabelFromEvent(Axis axis, string text)
		{
			if ((axis.Style & AxisStyles.Notify) == 0)
				return text;
			AxisLabelEventArgs e = new AxisLabelEventArgs(axis, text);
			this.yn.OnGetAxisLabel(e);
			// Unlike point labels, axis labels cannot be suppressed; only replacement is honoured.
			return e.TextChanged ? e.Text : text;
		}

		/// <summary>
		/// Returns the marker's pixel position and outputs its X value. Without X data the value is
		/// index-based; for example, ValidatedMin 0, offset 2 and Centered give 2.5.
		/// </summary>
		public override int GetMarkerPos(int index, int iOffset, out double fxValue)
		{
			Axis axis;
			axis = m_axisX;
			if ((m_flags & PaintMarkFlags.UseXData) != 0)
			{
				fxValue = m_scaleInfo.m_data.X[index, iOffset];
			}
			else if ((axis.Style & AxisStyles.Inverted) != 0)
			{
				fxValue = axis.ValidatedMax + iOffset + 1.0;
				if ((m_dwTypeProp & GalleryProp.Centered) != 0)
					fxValue = fxValue - .5;
			}
			else
			{
				fxValue = iOffset + axis.ValidatedMin;
				if ((m_dwTypeProp & GalleryProp.Centered) != 0)
					fxValue = fxValue + .5;
			}
			return axis.ValueToPixel(fxValue);
		}

		// Clipping the polygon with border (PRIVATE FUNCTION)
		private void  ClipVerticalEdge(ref RECT rcClip, ref RECT rc, 
			ref Point[] aTerrain, ref int nPoints, int x)
		{
			// At most two edge crossings are collected per segment.
			if (nPoints >= 2)
				return ;

			if (rcClip.right == rcClip.left)
				return ;

			int y = rcClip.top + 
				GeometryUtil.a(
				rcClip.bottom - rcClip.top, 
				x - rcClip.left, 
				rcClip.right - rcClip.left);

			// The computed crossing is kept only if it lies within rc's vertical range.
			if (y < rc.top || y > rc.bottom)
				return ;

			aTerrain[nPoints++] = new Point(x, y);
		}


		// Clipping the polygon with border (PRIVATE FUNCTION)
		private void  ClipHorizontalEdge(ref RECT rcClip, ref RECT rc, 
			ref Point[] aTerrain, ref int nPoints, int y)
		{
			if (nPoints >= 2)
				return ;

			if (rcClip.top == rcClip.bottom)
				return ;

			int x = rcClip.left + 
				GeometryUtil.a(
				rcClip.right - rcClip.left, 
				y - rcClip.top, 
				rcClip.bottom - rcClip.top);

			// The computed crossing is kept only if it lies within rc's horizontal range.
			if (x < rc.left || x > rc.right)
				return ;

			aTerrain[nPoints++] = new Point(x, y);
		}

		// Clipping the polygon with border (PRIVATE FUNCTION)
		private void  ClipLineToRect(ref RECT rcCur, ref RECT rcLog, 
			int iCx, int iCy, bool allvalueszero, bool bFirst, Outside prev, Outside cur, 
			ref Point[] aTerrain, ref int nPoints)
		{
			// Both rects are passed by ref, so the caller's rects are scaled too. The output
			// points are multiplied by the same factors again at the end, which restores
			// orientation when the factors are 1 or -1.
			rcCur.left *= iCx;
			rcCur.top *= iCy;
			rcCur.right *= iCx;
			rcCur.bottom *= iCy;

			rcLog.left *= iCx;
			rcLog.top *= iCy;
			rcLog.right *= iCx;
			rcLog.bottom *= iCy;

			if (allvalueszero)
			{
				Outside outLadj = prev | cur;
				// These early returns leave the method entirely, so no end point is appended.
				if ((outLadj & Outside.Horizontal) != 0 && (prev & Outside.Vertical) == (cur & Outside.Vertical))
					return ;
				if (prev == cur && (outLadj & Outside.Vertical) == 0)
					return ;

				// rcLog may be inverted after scaling, so its vertical bounds are normalised
				// first.
				int miny = Math.Min(rcLog.top, rcLog.bottom);
				int maxy = Math.Max(rcLog.top, rcLog.bottom);

				RECT rcTmp = new RECT();
				rcTmp.left = Math.Max(rcCur.left, Math.Min(rcLog.left, rcLog.right));
				rcTmp.top = Math.Max(rcCur.top, miny);
				// The +1 makes the right and bottom edges inclusive.
				rcTmp.right = Math.Min(rcCur.right, Math.Max(rcLog.left, rcLog.right)) + 1;
				rcTmp.bottom = Math.Min(rcCur.bottom, maxy) + 1;

				if (!rcTmp.IsEmpty())
				{
					if ((outLadj & Outside.Up) != 0)
						this.ClipHorizontalEdge(ref rcLog, ref rcTmp, ref aTerrain, ref nPoints, rcCur.top);
					if ((outLadj & Outside.Down) != 0)
						this.ClipHorizontalEdge(ref rcLog, ref rcTmp, ref aTerrain, ref nPoints, rcCur.bottom);
				}

				// Vertical-edge crossings are added only for the first segment, using rcLog's full
				// vertical span.
				if (bFirst)
				{
					if ((outLadj & Outside.Vertical) != 0)
					{
						rcTmp.top = miny;
						rcTmp.bottom = maxy + 1;
					}
					if ((outLadj & Outside.Left) != 0)
						this.ClipVerticalEdge(ref rcLog, ref rcTmp, ref aTerrain, ref nPoints, rcCur.left);
					if ((outLadj & Outside.Right) != 0)
						this.ClipVerticalEdge(ref rcLog, ref rcTmp, ref aTerrain, ref nPoints, rcCur.right);
				}
			}

			if (nPoints == 2 && Math.Abs(aTerrain[0].X - rcLog.left) > Math.Abs(aTerrain[1].X - rcLog.left))
				GeometryUtil.a(ref aTerrain[0], ref aTerrain[1]);

			// The segment end (rcLog right and bottom) is always appended, so aTerrain needs room
			// for three points.
			aTerrain[nPoints].X = rcLog.right;
			aTerrain[nPoints++].Y = rcLog.bottom;

			// Each point is clamped into rcCur and then mapped back by the scale factors.
			for (int i = 0; i < nPoints; ++i)
			{
				if (aTerrain[i].X < rcCur.left)
					aTerrain[i].X = rcCur.left;
				else if (aTerrain[i].X > rcCur.right)
					aTerrain[i].X = rcCur.right;

				if (aTerrain[i].Y < rcCur.top)
					aTerrain[i].Y = rcCur.top;
				else if (aTerrain[i].Y > rcCur.bottom)
					aTerrain[i].Y = rcCur.bottom;

				aTerrain[i].X *= iCx;
				aTerrain[i].Y *= iCy;
			}
		}

		public override void GetPointPos()
		{
			// On horizontal charts the value runs along x and the index along y.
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
