/*
 * Draws a radar (polar) chart: each point becomes a spoke at an angle around the center, and its
 * value sets the distance from the center. The style options (lines, filled area, circular or
 * polygon grid, closed outline, shaded sectors, direction) are bits of one GalleryStyle value that
 * the bool properties read and write. Serialize writes that value whole or one named flag at a
 * time. Paint shrinks the plot area to leave room for labels, then calls PaintGrid and
 * PaintValueAxis, then draws each series through PaintSegment. Paint also runs in detection mode,
 * where it reports the hit series and point instead of drawing.
 */
namespace DravoTec.WinForms.Galleries
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Drawing;
	using DravoTec.WinForms;
	using DravoTec.WinForms.Internal;

	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.5764.29669", "System.ComponentModel.Design.Serialization.CodeDomSerializer")]
	public sealed class Radar : IGalleryType, IRequiresAmbient, IPersistable
	{
		/// <summary>
		/// Holds every style bit behind the bool properties; LocalReset sets it to
		/// GalleryStyle.Alternate, and SetupFlags changes one bit at a time.
		/// </summary>
		private GalleryStyle m_data;

		/// <summary>
		/// Set through IRequiresAmbient; when it is set, NotifyChanged asks it to repaint after
		/// each property change.
		/// </summary>
		private IAmbient ambient;

		public Radar()
		{
			this.LocalReset();
		}

		private void LocalReset()
		{
			this.m_data = GalleryStyle.Alternate;
		}

		void IPersistable.Serialize(bool saving, IPersistBase stream)
		{
			GalleryStyle radarAttribute = this.m_data;
			// In non-binary streams the whole style goes out as one value with Alternate as its
			// default. Otherwise each option is read or written as its own named flag bit, and the
			// bits are put back together into the style.
			if ((stream.Flags & PersistBaseOptions.BinarySerializable) == PersistBaseOptions.None)
			{
				radarAttribute = (GalleryStyle)stream.Serialize(null, this.m_data, GalleryStyle.Alternate);
			}
			else
			{
				uint mData = (uint)radarAttribute;
				mData = ChartHelpers.SerializeFlags(stream, "ShowLines", mData, 1U, true, true);
				mData = ChartHelpers.SerializeFlags(stream, "FillArea", mData, 2U, false, true);
				mData = ChartHelpers.SerializeFlags(stream, "Circular", mData, 4U, false, true);
				mData = ChartHelpers.SerializeFlags(stream, "Closed", mData, 8U, true, true);
				mData = ChartHelpers.SerializeFlags(stream, "Clockwise", mData, 32U, true, true);
				mData = ChartHelpers.SerializeFlags(stream, "Shadows", mData, 16U, false, true);
				radarAttribute = (GalleryStyle)mData;
			}
			this.m_data = radarAttribute;
		}

		void IGalleryType.Reset()
		{
		}

		int IGalleryType.GetNumSeries(int plotPoints)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int currentPlot)
		{
			// The same property set is returned for every plot; currentPlot is ignored.
			return GalleryProp.NeedPen | GalleryProp.Connected | GalleryProp.Marker | GalleryProp.XY | GalleryProp.No3D | GalleryProp.NoCluster | GalleryProp.NoCrossTab;
		}

		object IGalleryType.GetAttr(int currentPlot, GalleryAttribute attr, object param, PaintMarkBase mark)
		{
			switch (attr)
			{
				case GalleryAttribute.Reset:
				{
					// Puts the style bits back to their defaults, so every option property returns
					// to its reset value.
					this.LocalReset();
					return null;
				}
				case GalleryAttribute.Highlight:
				{
					// Highlighting reuses the point attributes of the Lines gallery.
					return Chart.GetPointAttributes(Gallery.Lines, param);
				}
			}
			return null;
		}

		void IGalleryType.Paint(int currentPlot, PaintMarkBase mark, out int iMarkStep, out int iMarkSkip)
		{
			iMarkStep = 1;
			iMarkSkip = 0;
			IData data = mark.m_scaleInfo.m_data;
			int cDrawPoints = data.Points;
			Rectangle rcChart = mark.m_rcChart;
			// Shrinks the chart rectangle on every side by the size of the widest axis label, so
			// angle labels drawn at the rim stay inside. With no labels, the text of the point
			// count is measured as a sample label instead.
			if (mark.m_axisX.Visible)
			{
				ILabelCollection labels = mark.m_axisX.GetLabels();
				Size labelSize;
				if (labels.Count != 0)
				{
					bool multiLine;
					labelSize = labels.GetTextExtent(mark.m_gx, mark.m_axisX.Font, false, out multiLine);
				}
				else
				{
					string text = string.Format(mark.m_culture, "{0}", cDrawPoints);
					labelSize = mark.m_gx.MeasureString(text, mark.m_axisX.Font).ToSize();
				}
				rcChart.Inflate(-labelSize.Width, -labelSize.Height);
			}
			int centerX;
			int centerY;
			int radiusX;
			int radiusY;
			AdornmentPainter.GetInscribedEllipse(ref rcChart, out centerX, out centerY, out radiusX, out radiusY, true);
			// Keeps the radii at least 1 pixel, so a very small chart still yields a non-zero
			// scale.
			radiusX = Math.Max(radiusX, 1);
			radiusY = Math.Max(radiusY, 1);
			bool useXData = (mark.m_flags & PaintMarkFlags.UseXData) != 0;
			// With 8 points each point is 45 degrees on from the last. With X data the grid uses
			// fixed 45-degree steps, and the real angle of each point is its X value.
			double angleStep = 360.0 / cDrawPoints;
			double gridStep;
			if (mark.m_axisX.IsAutoStep)
			{
				gridStep = useXData ? 45.0 : angleStep;
			}
			else
			{
				gridStep = mark.m_axisX.Step;
			}
			// Negating both steps turns the drawing direction from clockwise to counterclockwise.
			if (!Clockwise)
			{
				angleStep = -angleStep;
				gridStep = -gridStep;
			}
			int gridCount = this.PaintGrid(mark, centerX, centerY, radiusX, radiusY, rcChart, gridStep);
			// PaintValueAxis returns false only when minY >= maxY; no data is plotted then,
			// because the value scale would divide by zero or go negative.
			if (!PaintValueAxis(mark, centerX, centerY, radiusX, radiusY, gridStep, gridCount, Circular))
			{
				return;
			}
			double angle = useXData ? 0.0 : -90.0;
			bool found = false;
			bool stop = false;
			int foundSeries = 0;
			int foundPoint = 0;
			for (int i = mark.m_firstSeries; i <= mark.m_lastSeries; i++)
			{
				mark.m_currentSeries = i;
				mark.SelectSeries(i);
				if (mark.IsFlag(AttributesFlags.HideSeries))
				{
					continue;
				}
				bool firstHidden = false;
				int x = 0;
				int y = 0;
				int prevX = 0;
				int prevY = 0;
				int firstX = 0;
				int firstY = 0;
				double prevValue = 0;
				double minY = mark.m_minY;
				double maxY = mark.m_maxY;
				// Turns values into pixel radii from the horizontal radius. Example: radiusX 100
				// and a range of 0..50 give a scale of 2, so a value of 20 is plotted 40 pixels
				// from the center.
				double scale = radiusX / (maxY - minY);
				for (int j = 0; j < cDrawPoints; j++)
				{
					mark.m_currentPoint = j;
					mark.BeginLoop();
					mark.CreateGDIObjects(true);
					// When a line hit in InBetween mode set found on the last step, this step
					// still runs so its marker can claim the hit, and then the loop stops.
					stop = found;
					double value = mark.m_dValue;
					if (useXData)
					{
						if (Clockwise)
						{
							angle = mark.m_dXValue;
						}
						else
						{
							angle = -mark.m_dXValue;
						}
					}
					GeometryHelper.NormalizeAngleDouble(ref angle);
					// A hidden value breaks the line. The previous point still gets its marker
					// through a marker-only segment, unless that point was hidden too.
					if (DataValues.IsHiddenValue(value))
					{
						if (j == 0)
						{
							firstHidden = true;
						}
						else if (!DataValues.IsHiddenValue(prevValue) && !this.PaintSegment(mark, prevX, prevY, x, y, i, j, j - 1, true, centerX, centerY, ref foundSeries, ref foundPoint))
						{
							found = true;
							if ((mark.m_flags & PaintMarkFlags.InBetween) == 0)
							{
								stop = true;
							}
							if (stop)
							{
								break;
							}
						}
					}
					else
					{
						// A value outside minY..maxY leaves x and y at the last plotted position.
						// No segment is drawn for it, and the next plotted point connects from
						// there.
						if (value <= maxY && value >= minY)
						{
							value -= minY;
							int radius = (int)(value * scale);
							GeometryHelper.GetRoundedPointAtAngle(angle, radius, radius, centerX, centerY, out x, out y);
							// Each segment runs from the previous point to this one. The first
							// point draws nothing here and only records where the closing segment
							// must end.
							if (j != 0 && !DataValues.IsHiddenValue(prevValue))
							{
								if (!this.PaintSegment(mark, prevX, prevY, x, y, i, j, j - 1, false, centerX, centerY, ref foundSeries, ref foundPoint))
								{
									found = true;
									if ((mark.m_flags & PaintMarkFlags.InBetween) == 0)
									{
										stop = true;
									}
								}
							}
							else if (j == 0)
							{
								firstX = x;
								firstY = y;
							}
						}
						prevX = x;
						prevY = y;
						if (stop)
						{
							break;
						}
					}
					prevValue = value;
					angle += angleStep;
					mark.EndLoop(0, 0);
				}
				if (stop)
				{
					break;
				}
				// A series that ends in a hidden value gets no closing segment and no last marker.
				if (DataValues.IsHiddenValue(prevValue))
				{
					continue;
				}
				mark.m_bConnected = false;
				mark.BeginLoop();
				mark.CreateGDIObjects(true);
				// When the series is not closed, the closing call becomes a zero-length segment at
				// the last point. That still draws the last point's marker and label, since
				// PaintSegment draws the marker at its start point.
				if (!Closed)
				{
					firstX = x;
					firstY = y;
				}
				// Draws the segment from the last point back to the first. It draws only the
				// marker if the first value was hidden.
				if (!this.PaintSegment(mark, x, y, firstX, firstY, i, mark.m_currentPoint, mark.m_currentPoint, firstHidden, centerX, centerY, ref foundSeries, ref foundPoint))
				{
					found = true;
					break;
				}
				mark.EndLoop(0, 0);
				if (!firstHidden && !mark.m_bDetecting && Closed)
				{
					mark.m_currentPoint = 0;
					mark.m_bConnected = false;
					mark.BeginLoop();
					mark.CreateGDIObjects(true);
					this.PaintSegment(mark, firstX, firstY, firstX, firstY, i, 0, -1, true, centerX, centerY, ref foundSeries, ref foundPoint);
					mark.EndLoop(0, 0);
				}
			}
			// Hands the hit back to the caller as the current series and point. Zero step and skip
			// tell the caller that detection found something.
			if (found)
			{
				mark.m_currentSeries = foundSeries;
				mark.m_currentPoint = foundPoint;
				iMarkSkip = 0;
				iMarkStep = 0;
				return;
			}
			// This method walks every point itself in one call, so it adjusts the shared value
			// count and leaves the current point at the last point.
			mark.m_nValues -= cDrawPoints - 1;
			mark.m_currentPoint = mark.m_lastPoint;
		}

		private int PaintGrid(PaintMarkBase mark, int centerX, int centerY, int radiusX, int radiusY, Rectangle rcChart, double step)
		{
			Axis axisX = mark.m_axisX;
			bool monochrome = mark.IsStyle(ChartStyles.Monochrome);
			Point[] pointArray = new Point[3];
			pointArray[0].X = centerX;
			pointArray[0].Y = centerY;
			bool circular = Circular;
			bool shadows = Shadows;
			Color insideColor = mark.InsideColor;
			// Gives the number of sectors, truncated. A step of 45 gives 8. A step of 50 gives 7,
			// so the sectors cover only 350 degrees.
			int count = (int)Math.Abs(360.0 / step);
			int deltaR;
			int deltaG;
			int deltaB;
			// Shading splits each color channel into count + 1 steps. Example: red 200 with 8
			// sectors gives a delta of 22 per sector.
			if (shadows && insideColor.A != 0 && !monochrome)
			{
				deltaR = insideColor.R / (count + 1);
				deltaG = insideColor.G / (count + 1);
				deltaB = insideColor.B / (count + 1);
			}
			else
			{
				shadows = false;
				deltaR = 0;
				deltaG = 0;
				deltaB = 0;
			}
			Brush solidBrush = new SolidBrush(insideColor);
			Pen pen1 = mark.m_axisX.Line.CreatePen(Color.Empty);
			Pen pen2 = mark.m_axisY.Line.CreatePen(Color.Empty);
			// A circular grid with no shading gets one fill and one outline ellipse. With shading,
			// each sector is filled as its own pie slice in the loop below.
			if (circular && !mark.m_bDetecting)
			{
				if (!shadows)
				{
					mark.m_gx.FillEllipse(solidBrush, rcChart.Left, rcChart.Top, radiusX * 2, radiusY * 2);
				}
				mark.m_gx.DrawEllipse(pen1, rcChart.Left, rcChart.Top, radiusX * 2, radiusY * 2);
			}
			GridLine grids = axisX.Grids.Major;
			bool visible = grids.Visible;
			Pen pen = null;
			if (visible)
			{
				pen = mark.CreatePen(grids, ElementColor.Grid);
			}
			ILabelCollection labels = axisX.GetLabels();
			int labelCount = labels.Count;
			Font font = axisX.Font;
			Color textColor = monochrome ? Color.Black : axisX.TextColor;
			// Grid spokes start at 0 degrees for X data and at 270 degrees otherwise. In the loop,
			// x1 and y1 are always the rim point of the current spoke.
			double angle = (mark.m_flags & PaintMarkFlags.UseXData) != 0 ? 0 : 270;
			Color color = insideColor;
			Brush brush = solidBrush;
			mark.m_gx.CurrentObject = null;
			int x1;
			int y1;
			GeometryHelper.GetRoundedPointAtAngle(angle, radiusX, radiusY, centerX, centerY, out x1, out y1);
			for (int i = 0; i < count; i++)
			{
				bool showLabels = !mark.m_bDetecting && axisX.Visible;
				if (showLabels)
				{
					PaintAngleLabel(mark, count, labels, labelCount, font, textColor, x1, y1, angle, i);
				}
				angle += step;
				GeometryHelper.NormalizeAngleDouble(ref angle);
				int x2;
				int y2;
				GeometryHelper.GetRoundedPointAtAngle(angle, radiusX, radiusY, centerX, centerY, out x2, out y2);
				pointArray[1].X = x1;
				pointArray[1].Y = y1;
				pointArray[2].X = x2;
				pointArray[2].Y = y2;
				if (Clockwise)
				{
					ChartHelpers.Swap(ref pointArray[1], ref pointArray[2]);
				}
				if (!mark.m_bDetecting)
				{
					if (shadows)
					{
						brush = new SolidBrush(color);
					}
					if (!circular)
					{
						mark.m_gx.FillPolygon(brush, pointArray);
						mark.m_gx.DrawLine(pen1, x1, y1, x2, y2);
					}
					else if (shadows)
					{
						// The angle has already moved on by one step, so the slice starts at the
						// previous spoke and covers one step.
						mark.m_gx.FillPie(brush, rcChart, angle - step, step);
					}
					if (shadows)
					{
						brush.Dispose();
					}
					// The first spoke is always drawn, in the Y axis line pen, to carry the value
					// labels. The other spokes are drawn only when major X grid lines are visible,
					// and only while labels are shown.
					if ((i == 0 || visible) && showLabels)
					{
						mark.m_gx.DrawLine(i == 0 ? pen2 : pen, centerX, centerY, x1, y1);
					}
				}
				x1 = x2;
				y1 = y2;
				// The shade darkens for the first half of the sectors and then lightens again, so
				// the colors run back toward the inside color around the circle.
				if (shadows)
				{
					if (i < (count + 1) / 2)
					{
						color = ChartHelpers.MakeColor(insideColor.A, color.R - deltaR, color.G - deltaG, color.B - deltaB);
					}
					else if (i != count)
					{
						color = ChartHelpers.MakeColor(insideColor.A, color.R + deltaR, color.G + deltaG, color.B + deltaB);
					}
					else
					{
						color = insideColor;
					}
				}
			}
			pen1.Dispose();
			pen2.Dispose();
			if (pen != null)
			{
				pen.Dispose();
			}
			solidBrush.Dispose();
			return count;
		}

		private static void PaintAngleLabel(PaintMarkBase mark, int count, ILabelCollection labels, int labelCount, Font font, Color color, int x, int y, double angle, int index)
		{
			string str;
			DrawText drawText;
			StringAlignment near = StringAlignment.Near;
			StringAlignment stringAlignment;
			// Labels at 90 and 270 degrees are centered horizontally. Labels on the left half are
			// aligned to their far edge, and those at or past 180 degrees are aligned far
			// vertically.
			if (angle == 270 || angle == 90)
			{
				near = StringAlignment.Center;
			}
			else if (angle >= 90 && angle <= 270)
			{
				near = StringAlignment.Far;
			}
			if (angle >= 180)
			{
				stringAlignment = StringAlignment.Far;
			}
			else
			{
				stringAlignment = StringAlignment.Near;
			}
			// Uses an axis label when there are any. Otherwise it shows the spoke's angle in
			// degrees for X data, and otherwise a 1-based point number or a multiple of the axis
			// step.
			if (labelCount != 0)
			{
				str = labels[index];
			}
			else if ((mark.m_flags & PaintMarkFlags.UseXData) != 0)
			{
				str = mark.m_axisX.LabelsFormat.FormatNumber(index * 360.0 / count) + "°";
			}
			else
			{
				ValueFormat labelsFormat = mark.m_axisX.LabelsFormat;
				double value;
				if (mark.m_axisX.IsAutoStep)
				{
					value = index + 1;
				}
				else
				{
					value = index * mark.m_axisX.CurrentStep;
				}
				str = labelsFormat.FormatNumber(value);
			}
			str = mark.GetAxisLabelFromEvent(mark.m_axisX, str);
			drawText = new DrawText(color, near, stringAlignment);
			drawText.DrawString(mark.m_gx, font, str, new Point(x, y));
			drawText.Dispose();
		}

		private static bool PaintValueAxis(PaintMarkBase mark, int centerX, int centerY, int radiusX, int radiusY, double step, int count, bool circular)
		{
			double minY = mark.m_minY;
			double maxY = mark.m_maxY;
			if (minY >= maxY)
			{
				return false;
			}
			Axis axisY = mark.m_axisY;
			AxisStyles axisStyle = axisY.Style;
			// A hidden Y axis, or a detection pass, draws nothing but still lets the data be
			// plotted.
			if ((axisStyle & AxisStyles.Hide) != 0 || mark.m_bDetecting)
			{
				return true;
			}
			if (axisY.IsAutoStep)
			{
				axisY.CalculateStep(mark.m_scaleInfo, mark.m_gx, radiusY, true);
			}
			double valueStep = axisY.CurrentStep;
			bool showText = (axisStyle & AxisStyles.HideText) == 0;
			// Writing the test as !(valueStep > 0) also rejects a NaN step, which would otherwise
			// loop without end.
			if (!(valueStep > 0))
			{
				return true;
			}
			ValueFormat labelsFormat = axisY.LabelsFormat;
			Font font = axisY.Font;
			bool monochrome = mark.IsStyle(ChartStyles.Monochrome);
			ILabelCollection labels = axisY.GetLabels();
			int labelCount = labels.Count;
			Color color = monochrome ? Color.Black : axisY.TextColor;
			GridLine major = axisY.Grids.Major;
			bool visible = major.Visible;
			Pen pen = mark.CreatePen(major, ElementColor.Grid);
			DrawText drawText = new DrawText(color, StringAlignment.Near, StringAlignment.Near);
			// Uses the same horizontal-radius scale as the data, so the rings line up with the
			// plotted values.
			double scale = radiusX / (maxY - minY);
			int height = mark.m_gx.MeasureString(labelsFormat.FormatNumber(mark.m_maxY), font).ToSize().Height;
			int prevX = 0;
			int prevY = 0;
			for (double value = minY + valueStep; value <= maxY; value += valueStep)
			{
				double angle = 270;
				int radius = (int)((value - minY) * scale);
				// Rings within 4 pixels of the outer rim are not drawn. Visible stays false for
				// every larger value too, so no ring lands on top of the outer grid.
				if (Math.Abs(radius - radiusX) < 4)
				{
					visible = false;
				}
				if (visible && circular)
				{
					mark.m_gx.DrawEllipse(pen, centerX - radius, centerY - radius, radius * 2, radius * 2);
				}
				// At i == 0 (the 270-degree spoke) it draws the value label and a tick. On later
				// spokes it draws polygon rings one edge at a time, but only for a polygon grid
				// with visible grid lines.
				for (int i = 0; i <= count; i++)
				{
					int x;
					int y;
					GeometryHelper.GetRoundedPointAtAngle(angle, radius, radius, centerX, centerY, out x, out y);
					if (i == 0)
					{
						if (showText)
						{
							string str;
							if (labelCount != 0)
							{
								// Maps the value to an axis label by how many label intervals it
								// lies above minY. The 0.1 guards against floating-point values
								// falling just short of a whole interval.
								int index = (int)GeometryHelper.FloorWithTolerance((value - minY) / axisY.LabelValue + 0.1);
								str = labels[index];
							}
							else
							{
								str = labelsFormat.FormatNumber(value);
							}
							str = mark.GetAxisLabelFromEvent(axisY, str);
							// Draws the label 4 pixels right of the tick, centered vertically,
							// using a height measured from the maxY text.
							drawText.DrawString(mark.m_gx, font, str, new Point(x + 4, y - height / 2));
						}
						mark.m_gx.DrawLine(pen, x - 2, y, x + 2, y);
					}
					else
					{
						if (!visible || circular)
						{
							break;
						}
						mark.m_gx.DrawLine(pen, prevX, prevY, x, y);
					}
					angle += step;
					prevX = x;
					prevY = y;
				}
			}
			drawText.Dispose();
			pen.Dispose();
			return true;
		}

		private bool PaintSegment(PaintMarkBase mark, int x1, int y1, int x2, int y2, int series, int point, int prevPoint, bool markerOnly, int centerX, int centerY, ref int foundSeries, ref int foundPoint)
		{
			bool hitBetween = false;
			bool detecting = mark.m_bDetecting;
			// Marker-only calls skip the area wedge and the line. The wedge is the triangle from
			// the two points to the center.
			if (!markerOnly)
			{
				if (FillArea)
				{
					Point[] pointArray = new Point[3];
					pointArray[0].X = x1;
					pointArray[0].Y = y1;
					pointArray[1].X = x2;
					pointArray[1].Y = y2;
					pointArray[2].X = centerX;
					pointArray[2].Y = centerY;
					mark.m_gx.FillPolygon(mark.m_brushFill, pointArray);
				}
				if (ShowLines)
				{
					mark.m_gx.DrawLine(mark.m_penBorder, x1, y1, x2, y2);
				}
				// A hit on the line is stored as the segment's start point and flagged InBetween.
				// Detection is then reset, so the marker check below can run on its own.
				if (detecting && mark.DetectCheck())
				{
					foundSeries = series;
					foundPoint = prevPoint;
					mark.m_flags |= PaintMarkFlags.InBetween;
					hitBetween = true;
					mark.ResetDetect();
				}
			}
			int markerIndex = point;
			int markerStep;
			// A positive markerStep N marks points 0, N, 2N and so on, and 0 counts as 1. A
			// negative step -3 offsets the index by 2, which marks points 1, 4 and 7.
			if (mark.m_attributesThis.markerStep >= 0)
			{
				markerStep = Math.Max(mark.m_attributesThis.markerStep, (short)1);
			}
			else
			{
				markerStep = -mark.m_attributesThis.markerStep;
				markerIndex += markerStep - 1;
			}
			// prevPoint -1 means the segment has no start point of its own, so no marker or label
			// is drawn for it.
			if (prevPoint >= 0 && mark.m_attributesThis.markerShape != MarkerShape.None && markerIndex % markerStep == 0)
			{
				if ((mark.m_flags & (PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker)) != 0 && mark.SelectPoint(mark.m_currentSeries, prevPoint, false))
				{
					mark.CreateGDIObjects(true);
				}
				mark.DrawMarker(x1, y1, 0);
				if (detecting && mark.DetectCheck())
				{
					// A marker hit takes priority over a line hit: it clears InBetween, so Paint
					// stops at once.
					mark.m_flags &= ~PaintMarkFlags.InBetween;
					foundSeries = series;
					foundPoint = prevPoint;
					return false;
				}
			}
			if (detecting)
			{
				// During detection this returns false only on a hit, and skips point labels.
				return !hitBetween;
			}
			mark.m_gx.CurrentObject = null;
			if (mark.m_attributesThis.pointLabels.visible && prevPoint != -1)
			{
				// The second argument is false only for the zero-length closing call, where the
				// start point and end point are the same.
				mark.PaintCurrentPointLabel(new Point(x1, y1), prevPoint != point);
			}
			return true;
		}

		void IRequiresAmbient.SetAmbient(IAmbient value)
		{
			this.ambient = value;
		}

		private void SetupFlags(GalleryStyle flag, bool value)
		{
			if (value)
			{
				this.m_data |= flag;
			}
			else
			{
				// Clearing or setting a bit always triggers a repaint, even when the bit already
				// had that value.
				this.m_data = this.m_data & ~flag;
			}
			this.NotifyChanged();
		}

		private void NotifyChanged()
		{
			if (this.ambient != null)
			{
				this.ambient.Repaint(RepaintFlags.UpdateData);
			}
		}

		public override string ToString()
		{
			return "Radar / Polar";
		}

		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		[EldevexDescription("Radar.ShowLines")]
		public bool ShowLines
		{
			get
			{
				return (this.m_data & GalleryStyle.Plain) != 0;
			}
			set
			{
				this.SetupFlags(GalleryStyle.Plain, value);
			}
		}

		[DefaultValue(false)]
		[EldevexDescription("Radar.FillArea")]
		[NotifyParentProperty(true)]
		public bool FillArea
		{
			get
			{
				return (this.m_data & GalleryStyle.Outlined) != 0;
			}
			set
			{
				this.SetupFlags(GalleryStyle.Outlined, value);
			}
		}

		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool Circular
		{
			get
			{
				return (this.m_data & GalleryStyle.Shaded) != 0;
			}
			set
			{
				this.SetupFlags(GalleryStyle.Shaded, value);
			}
		}

		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool Closed
		{
			get
			{
				return (this.m_data & GalleryStyle.Textured) != 0;
			}
			set
			{
				this.SetupFlags(GalleryStyle.Textured, value);
			}
		}

		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool Shadows
		{
			get
			{
				return (this.m_data & GalleryStyle.Glossy) != 0;
			}
			set
			{
				this.SetupFlags(GalleryStyle.Glossy, value);
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		public bool Clockwise
		{
			get
			{
				return (this.m_data & GalleryStyle.Flat) != 0;
			}
			set
			{
				this.SetupFlags(GalleryStyle.Flat, value);
			}
		}
	}
}
