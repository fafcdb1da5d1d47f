/*
 * Draws a smoothed curve or curve-area chart series in two passes over its points. In the first
 * pass, Paint stores each visible point's pixel position in m_controlPoints. It also splits the
 * series into runs, kept as groups of four ints in m_regionPoints, wherever a point is hidden or
 * the brush or pen changes. At the last point, AddLine fills the margin slots on both sides with
 * neighbouring points, solves the natural spline when GDI+ curves are not used, and rewinds the
 * point cursor. In the second pass, each run is painted through FillRegion and PaintSegment, and
 * hit detection is narrowed down to a single point. PrePaint must run before Reset, because Reset
 * clears the list that PrePaint creates.
 */
namespace DravoTec.WinForms.Galleries {
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using DravoTec.WinForms;
	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Adornments;

	/// <summary>
	/// Gallery class for Bézier curve effect similar to the
	/// type produced by a spline curve algorithm.
	/// </summary>
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.5764.29669", "System.ComponentModel.Design.Serialization.CodeDomSerializer")]
	public sealed class Curve : IGalleryType, IPersistable, IRequiresAmbient {

		/// <summary>
		/// Private face bits that mark the left or right end face of a 3D area; DrawSegment ORs
		/// them into the faces of the first or last trapezoid of a series.
		/// </summary>
		private const Face FaceLeftSide		= (Face)0x40000;
		private const Face FaceRightSide	= (Face)0x80000;

		private IAmbient m_ambient;

		//
		// State
		//
		private int		m_regionPrevX, m_regionPrevY;
		/// <summary>
		/// Next free slot in m_controlPoints; it restarts at m_pointMargin so the first slots stay
		/// free for points outside the visible range.
		/// </summary>
		private int		m_currentPoint;
		/// <summary>
		/// False while points are being collected; true during the replay pass that paints the
		/// stored runs.
		/// </summary>
		private bool	m_bDetecting;
		/// <summary>
		/// Pixel positions of the curve, with m_pointMargin extra slots on each side; m_d, m_u and
		/// m_y2 are spline work arrays of the same length.
		/// </summary>
		private Point[]	m_controlPoints;
		private double[] m_d, m_u, m_y2;
		/// <summary>
		/// Run list made of groups of four ints: an isLast flag, the data point where the run
		/// starts, and the start and end (exclusive) slots in m_controlPoints.
		/// </summary>
		private ArrayList m_regionPoints;
		private int [] m_regionArray;
		/// <summary>
		/// Slot in m_controlPoints where the current run began; m_detectPoint is the matching data
		/// point index.
		/// </summary>
		private int		m_lastPoint;
		private int		m_detectPoint;
		/// <summary>
		/// Offset into m_regionArray of the next run to paint; it moves forward by 4 for each run.
		/// </summary>
		private int		m_nextPoint;
		private bool	m_useGdiCurve;
		private bool	m_allowLinecap;
		private int		m_pointMargin;
		private int		m_lastControlPoint;
		private float   m_tension;
		private bool    m_native;
		private string	m_configName;

		/// <summary>
		/// Creator.
		/// </summary>
		public Curve() {
			// Two margin slots per side give the spline up to two neighbouring points beyond each
			// end of the visible range.
			m_pointMargin	= 2;
			m_native		= true;
			m_tension		= 0.5f;
		}

		#region	IPersistable
		/// <summary>
		/// A single call both reads and writes the values through ref; the defaults match those set
		/// in the constructor.
		/// </summary>
		void IPersistable.Serialize(bool store, IPersistBase pb) {
			pb.Serialize("Native", ref m_native, true);
			pb.Serialize("Tension", ref m_tension, 0.5f);
		}
		#endregion

		#region	IRequiresAmbient
		void	IRequiresAmbient.SetAmbient(IAmbient ambient) {
			this.m_ambient = ambient;
		}
		#endregion

		#region	IGalleryType
		void IGalleryType.Reset() {
			Reset();
		}
		#endregion

		/// <summary>
		/// Puts the collection state back to a fresh series; it expects m_regionPoints to have been
		/// created by PrePaint.
		/// </summary>
		internal void Reset() {
			this.m_currentPoint	= this.m_pointMargin;
			this.m_bDetecting	= false;
			this.m_lastPoint	= this.m_pointMargin;
			this.m_regionPoints.Clear();
			this.m_regionArray	= null;
			this.m_nextPoint	= 0;
		}

		int IGalleryType.GetNumSeries(int numSeriesIn) {
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int numSeriesIn) {
			// The value 6 gets pen and marker properties; any other count gets clustering instead.
			if (numSeriesIn == 6) {
				return GalleryProp.NeedPen|GalleryProp.Connected|GalleryProp.Marker|
					GalleryProp.XY | GalleryProp.Centered |
					GalleryProp.Axis | GalleryProp.NoClip;
			} else {
				return GalleryProp.Connected | GalleryProp.MustCluster |
					GalleryProp.XY | GalleryProp.Centered |
					GalleryProp.Axis | GalleryProp.NoClip;
			}
		}

		object IGalleryType.GetAttr(int numSeriesIn, GalleryAttribute galleryAttrIn, object attrDataIn, PaintMarkBase pmb) {
			switch (galleryAttrIn) {
			case GalleryAttribute.NumSeriesPaint:
				break;
			case GalleryAttribute.Highlight:
				// Highlight attributes are delegated to the Lines gallery; a DesignString is
				// stored so that ToString can return it; every other attribute returns null.
				return Chart.GetPointAttributes(Gallery.Lines, attrDataIn);
			case GalleryAttribute.DesignString:
				this.m_configName = attrDataIn as string;
				break;
			}
			return	null;
		}

		void IGalleryType.Paint(int numSeries, PaintMarkBase pmb, out int minSeries, out int maxSeries) {
			int		xPos, yPos;
			bool	addPoint, hasEntry;

			minSeries	=0;
			maxSeries	=1;

			// On the first point of a series, arrays are sized before Reset, which needs the
			// region list that PrePaint creates.
			if (pmb.m_bFirst) {
				PrePaint(pmb);																	// Get References
				Reset();																	// Initialize Variables
				m_detectPoint	= pmb.m_firstPoint;
			}
			xPos	= pmb.m_p3DMarker.x;
			yPos	= pmb.m_p3DMarker.y;

			// Replay pass: a run is painted once the walk reaches the point just after its
			// starting data point (entry offset +1 holds that point), and then the marker label is
			// drawn from the previous marker to the current one.
			if (m_bDetecting) {
				if ((m_nextPoint < m_regionArray.Length) && (m_regionArray[m_nextPoint + 1] == pmb.m_currentPoint - pmb.m_pointSign)) {
					FillRegion(pmb, m_nextPoint, m_nextPoint + 4);
					m_nextPoint	+= 4;
				}
				bool	bCurve	= !pmb.IsFlag(AttributesFlags.Show3D) && (pmb.m_attributesThis.gallery == Gallery.Curve);
				Line.PaintMarkerLabel(pmb, m_regionPrevX, m_regionPrevY, pmb.m_p3DMarker.x, pmb.m_p3DMarker.y, bCurve);
				if (pmb.m_dValue != double.MaxValue)
					m_currentPoint++;
				// After the last point the state is reset, so the next series starts a new
				// collection pass.
				if (pmb.m_currentPoint == pmb.m_lastPoint)
					Reset();
				m_regionPrevX	= xPos;
				m_regionPrevY	= yPos;
				return;
			}

			if (pmb.m_dValue == double.MaxValue)
				return;

			addPoint	= true;
			// When the series has hidden points, a hidden point closes the current run through
			// AddEntry and is not stored itself.
			if (pmb.m_hiddenCount != 0) {
				if (pmb.m_hidden) {											// Handle Skipped Points
					hasEntry	= AddEntry(pmb, true);
					addPoint	= false;
				} else {
					hasEntry	= true;
				}
				if (hasEntry) {
					m_detectPoint	= pmb.m_currentPoint;
					m_lastPoint		= m_currentPoint;
				}
			}
			// A change of brush or pen closes the run at the previous point; the new run starts
			// one slot back so it shares that point and the curve stays joined.
			if (((pmb.m_flags & (PaintMarkFlags.NewBrush | PaintMarkFlags.NewPen)) != 0) && (m_currentPoint != m_pointMargin) && addPoint && AddEntry(pmb, false)) {
				m_detectPoint	= pmb.m_currentPoint - pmb.m_pointSign;
				m_lastPoint		= m_currentPoint - 1;
			}
			if (addPoint) {
				m_controlPoints[m_currentPoint].X	= xPos;
				// Y is taken from m_xyValue, not from the marker's y position.
				m_controlPoints[m_currentPoint].Y	= pmb.m_xyValue;
				m_lastControlPoint	= m_currentPoint;
				m_currentPoint++;
			}
			pmb.m_nValues++;
			// At the last point, the final run is closed, the caller's cursor is moved one step
			// before the first point, and AddLine prepares the curve for the replay handled above.
			if (pmb.m_currentPoint == pmb.m_lastPoint) {
				AddEntry(pmb, true);
				m_bDetecting		= true;
				m_currentPoint		= m_pointMargin;
				pmb.m_currentPoint	= pmb.m_firstPoint - pmb.m_pointSign;
				pmb.m_bHitMarker	= false;
				m_detectPoint		= pmb.m_firstPoint;
				AddLine(pmb);
			}
			m_nextPoint	= 0;
		}

		/// <summary>
		/// Called before drawing a curve series to allocate and initialize points.
		/// </summary>
		/// <param name="pmb">Intermediate paint mark structure</param>
		private void PrePaint(PaintMarkBase pmb) {
			GraphicsExCaps capsGdi;
			// Every array is sized to the point count plus m_pointMargin slots on each side; for
			// example, 10 points give 14 slots.
			int pointCount	= pmb.m_scaleInfo.m_nNumMark;

			if (pmb.IsFlag(AttributesFlags.Show3D)) {
				m_useGdiCurve	= false;
			} else {
				capsGdi = pmb.m_gx.Caps;
				// GDI+ curves are used only in 2D, only when the surface reports anti-aliasing,
				// and only when Native is set.
				m_useGdiCurve		= (((int)capsGdi & (int)GraphicsExCaps.AntiAliasing) > 0);
				m_allowLinecap	= (((int)capsGdi & (int)GraphicsExCaps.LineCap) > 0);
			}
			if (!m_native) {
				m_useGdiCurve	= false;
			}
			if (m_regionPoints == null) {
				m_regionPoints	= new ArrayList();
			}

			pointCount	+= m_pointMargin * 2;
			// Arrays are reallocated only when the needed size changes, so they are reused between
			// paints.
			if ((m_controlPoints==null) || m_controlPoints.Length != pointCount) {
				m_controlPoints	= new Point[pointCount];
				m_d = new double[pointCount];
				m_u = new double[pointCount];
				m_y2 = new double[pointCount];
			}
		}

		private bool	PaintSegment(DravoTec.WinForms.Internal.PaintMarkBase pmb, int start, int segments, int point) {
			int length	= this.m_controlPoints.Length;
			int count, i, next, end;

			if (start >= length)
				return(true);
			// Count is the number of segments; it is capped so that start + count stays inside the
			// array, because segment i joins slot i and slot i+1.
			count	= Math.Min(length - start - 1, segments);

			// During hit detection, a run of several segments is painted one segment at a time, so
			// a hit can be traced to the point that starts that segment.
			if (pmb.m_bDetecting && (((pmb.m_flags & PaintMarkFlags.UseXData) != 0) || !this.m_useGdiCurve) && (count > 1)) {
				for (i = 0; i < count; i++) {
					next	= point + pmb.m_pointSign;
					if (!this.PaintSegment(pmb, start, 1, point)) {		// Hit?
						pmb.m_currentPoint	= next;
						return(false);
					}
					start++;
					point	= next;
				}
				return(true);
			}

			if (this.m_useGdiCurve) {
				try {
					if (pmb.m_attributesThis.gallery == Gallery.CurveArea) {
						Point[] points	= new Point[4];
						GraphicsPath path	= new GraphicsPath();
						// A curve-area path is closed by drawing from the last curve point down to
						// the zero line, across to the x of the first point, and back up.
						if ((count > 1) || (count < length))
							path.AddCurve(this.m_controlPoints, start, count, this.m_tension);
						else
							path.AddLine(this.m_controlPoints[start], this.m_controlPoints[start + count]);
						points[0]	= this.m_controlPoints[start + count];
						points[1]	= new Point(this.m_controlPoints[start + count].X, pmb.m_xyZero);
						points[2]	= new Point(this.m_controlPoints[start].X, pmb.m_xyZero);
						points[3]	= this.m_controlPoints[start];
						path.AddLines(points);
						pmb.m_gx.FillPath(pmb.m_brushFill, path);
						pmb.m_gx.DrawPath(pmb.m_penBorder, path);
						path.Dispose();
						if (pmb.IsFlag(AttributesFlags.InternalBorder)) {
							for (i = start; i < start + count; i++)
								pmb.m_gx.DrawLine(pmb.m_penBorder, this.m_controlPoints[i].X, this.m_controlPoints[i].Y, this.m_controlPoints[i].X, pmb.m_xyZero);
						}
					} else if (this.m_allowLinecap) {
						GraphicsPath path	= new GraphicsPath();
						path.AddCurve(this.m_controlPoints, start, count, this.m_tension);
						pmb.m_gx.DrawPath(pmb.m_penBorder, path);
						path.Dispose();
					} else {
						pmb.m_gx.DrawCurve(pmb.m_penBorder, this.m_controlPoints, start, count, this.m_tension);
					}
				} catch (OutOfMemoryException) {
				}
			} else {
				for (i = 0; i < count; i++, start++)
					this.DrawSegment(pmb, start, i, count, this.m_controlPoints[start].X, this.m_controlPoints[start].Y, this.m_controlPoints[start + 1].X, this.m_controlPoints[start + 1].Y);
			}

			// A false return means a hit; the callers stop painting further segments when they get
			// it.
			if (!pmb.m_bDetecting || !pmb.DetectCheck())
				return(true);

			end	= point + segments * pmb.m_pointSign;
			if (pmb.m_pointSign > 0)
				pmb.m_currentPoint	= point;
			else
				pmb.m_currentPoint	= end;
			// For index-based x data across several segments, the hit pixel is turned into a point
			// index and clamped to the run's range; for example, a detected value of 7.4 with a
			// range of 3..5 gives 5.
			if (((pmb.m_flags & PaintMarkFlags.UseXData) == 0) && (count != 1)) {
				pmb.m_currentPoint	= (int)pmb.m_axisX.PixelToValue(pmb.m_xDetect) - 1;
				if (point > end)
					ChartHelpers.Swap(ref point, ref end);
				pmb.m_currentPoint	= Math.Max(pmb.m_currentPoint, point);
				pmb.m_currentPoint	= Math.Min(pmb.m_currentPoint, end);
			}
			return(false);
		}

		/// <summary>
		/// Walks outward from the given data point, skipping hidden values and stopping at either
		/// end of the data. It writes up to m_pointMargin neighbours into the slots next to index
		/// and returns how many it found.
		/// </summary>
		private int	ScanOutsidePoints(DravoTec.WinForms.Internal.PaintMarkBase pmb, int point, int index, int direction) {
			int count	= 0;
			double value;

			while (count < this.m_pointMargin) {
				point	+= direction * pmb.m_pointSign;
				if ((point < 0) || (point >= pmb.m_scaleInfo.m_pointCount))
					break;
				value	= pmb.m_scaleInfo.m_data.Y[pmb.m_currentSeries, point];
				if (DataValues.IsHiddenValue(value))
					continue;
				index	+= direction;
				this.m_controlPoints[index].Y	= pmb.m_axisY.ValueToPixel(pmb.m_scaleInfo, value);
				this.m_controlPoints[index].X	= pmb.GetMarkerPos(pmb.m_currentSeries, point, out value);
				count++;
			}
			return count;
		}

		/// <summary>
		/// Fewer than two stored points since the run began make no run, and false is returned;
		/// true tells Paint that a run was closed.
		/// </summary>
		private bool	AddEntry(DravoTec.WinForms.Internal.PaintMarkBase pmb, bool isLast) {
			if (Math.Abs(this.m_currentPoint - this.m_lastPoint) <= 1)
				return(false);
			if (this.m_lastPoint != this.m_currentPoint) {
				this.m_regionPoints.Add(isLast ? 1 : 0);
				this.m_regionPoints.Add(this.m_detectPoint);
				this.m_regionPoints.Add(this.m_lastPoint);
				this.m_regionPoints.Add(this.m_currentPoint);
			}
			return(true);
		}

		private void	AddLine(DravoTec.WinForms.Internal.PaintMarkBase pmb) {
			int first, before, after, index;
			Point fill;

			// With margin 2 and one neighbour found before the first point, slot 1 gets that
			// neighbour and slot 0 copies slot 1; with none found, both copy slot 2.
			first	= this.m_pointMargin;
			before	= ScanOutsidePoints(pmb, pmb.m_firstPoint, this.m_pointMargin, -1);
			index	= first - before;
			fill	= this.m_controlPoints[index];
			index--;

			while (index >= 0) {
				this.m_controlPoints[index]	= fill;
				index--;
			}
			after	= ScanOutsidePoints(pmb, pmb.m_lastPoint, this.m_lastControlPoint, 1);
			index	= this.m_lastControlPoint + after;

			// Slots past the last filled one copy it, so that segments near the end never read
			// unset points.
			if (index < this.m_controlPoints.Length) {
				fill	= this.m_controlPoints[index];
				index++;
				while (index < this.m_controlPoints.Length) {
					this.m_controlPoints[index]	= fill;
					index++;
				}
			}
			// Spline coefficients are needed only by FitCurve, which the non-GDI+ path uses.
			if (!this.m_useGdiCurve) {
				NaturalCurve(first - before, this.m_lastControlPoint + after);
			}
			this.m_regionArray = (int[])this.m_regionPoints.ToArray(typeof(int));
		}

		private void	FillRegion(DravoTec.WinForms.Internal.PaintMarkBase pmb, int startIndex, int endIndex) {
			int point, first, last, count, index;

			if (pmb.m_regionClip!=null) {
				pmb.m_gx.Clip	= pmb.m_regionClip;
			}
			// Each entry is four ints; the isLast flag is skipped. For an entry with first 2 and
			// last 7, slots 2 to 6 give 4 segments.
			endIndex = Math.Min(this.m_regionArray.Length, endIndex);
			index = startIndex;
			while (index < endIndex) {
				index++;
				point = this.m_regionArray[index++];
				first = this.m_regionArray[index++];
				last = this.m_regionArray[index++];
				count = Math.Abs(last-first)-1;
				if ((count >= 1) && !PaintSegment(pmb, first, count, point))
					break;
			}
			// The clip set for the run is put back to the full region after painting.
			if (pmb.m_regionClip!=null) {
				pmb.m_gx.Clip	= pmb.m_regionFull;
			}
		}

		private double SegmentWidth(int v) {
			return (this.m_controlPoints[v+1].X - this.m_controlPoints[v].X);
		}

		/// <summary>
		/// Solves for the second derivatives of a natural cubic spline over slots p1..p2, with zero
		/// at both ends. It builds a tridiagonal system in m_d and m_u, removes the lower diagonal
		/// going forward, then back-substitutes into m_y2. Zero widths are replaced by 1 in the
		/// setup steps to avoid division by zero.
		/// </summary>
		private void NaturalCurve(int p1, int p2) {
			double hRight, hLeft;
			int v;
			for (v = p1 + 1;v < p2;v++) {
				this.m_d[v] = 2 * (this.m_controlPoints[v+1].X - this.m_controlPoints[v-1].X);
				if (this.m_d[v] == 0.0)
					this.m_d[v] = 1.0;
			}
			for (v = p1 + 1;v < p2;v++) {
				hRight = SegmentWidth(v);
				if (hRight == 0.0)
					hRight = 1.0;
				hLeft = SegmentWidth(v-1);
				if (hLeft == 0.0)
					hLeft = 1.0;
				this.m_u[v] = 6.0 * ((this.m_controlPoints[v+1].Y - this.m_controlPoints[v].Y) / hRight - (this.m_controlPoints[v].Y - this.m_controlPoints[v-1].Y) / hLeft);
			}
			this.m_y2[p1] = 0.0;
			this.m_y2[p2] = 0.0;
			for (v = p1 + 1;v < p2 - 1;v++) {
				this.m_u[v+1] -= this.m_u[v] * SegmentWidth(v) / this.m_d[v];
				this.m_d[v+1] -= SegmentWidth(v) * SegmentWidth(v) / this.m_d[v];
			}
			for (v = p2 - 1;v > p1;v--)
				this.m_y2[v] = (this.m_u[v] - SegmentWidth(v) * this.m_y2[v+1]) / this.m_d[v];
		}

		private void DrawSegment(DravoTec.WinForms.Internal.PaintMarkBase pmb, int start, int segment, int count, int x1, int y1, int x2, int y2) {
			IGraphicsEx gx;
			int xPos, yPos;
			int xSign	= pmb.m_scaleInfo.m_xSign;
			bool area;

			// The segment is skipped when both ends lie beyond the same horizontal plot edge;
			// xSign turns the comparison around for a reversed axis.
			if ((x1 * xSign < pmb.m_minXPix * xSign) && (x2 * xSign < pmb.m_minXPix * xSign))
				return;
			if ((x1 * xSign > pmb.m_maxXPix * xSign) && (x2 * xSign > pmb.m_maxXPix * xSign))
				return;

			gx		= pmb.m_gx;
			yPos	= 0;
			area	= (pmb.m_attributesThis.gallery == Gallery.CurveArea);

			if (!pmb.IsFlag(AttributesFlags.Show3D)) {
				bool prevClipped	= true;
				bool clipped;
				int lastX	= 0, lastY	= 0;
				SmoothFlags smooth;

				if (x1 > x2)
					AdornmentPainter.Swap(ref x1, ref x2);
				x1 = Math.Max(pmb.m_minXPix, x1);
				x2 = Math.Min(pmb.m_maxXPix, x2);
				smooth		= gx.Smooth;
				// Smoothing is turned off for the pixel-by-pixel drawing and restored afterwards.
				gx.Smooth	= 0;

				xPos	= x1;
				while (xPos <= x2) {
					if (xPos == x1)
						yPos	= y1;
					else if (xPos == x2)
						yPos	= y2;
					else
						yPos	= FitCurve(xPos, start);

					// Pixel y grows downward, so m_minYPix is the bottom edge and m_maxYPix the
					// top; values outside are clamped and marked as clipped.
					if ((yPos > pmb.m_minYPix) || (yPos < pmb.m_maxYPix)) {
						yPos	= Math.Min(yPos, pmb.m_minYPix);
						yPos	= Math.Max(yPos, pmb.m_maxYPix);
						clipped	= true;
						pmb.m_clippedFlags	= Outside.Up;
					} else {
						clipped	= false;
					}
					if (xPos == x1) {
						lastX	= xPos;
						lastY	= yPos;
					}
					// A line is drawn only if this pixel or the one before it lies inside the
					// plot, so runs along a clamped edge are not drawn.
					if (!prevClipped || !clipped) {
						gx.DrawLine(pmb.m_penBorder, lastX, lastY, xPos, yPos);
						lastX	= xPos;
						lastY	= yPos;
					}
					if (area)
						gx.FillRectangle(pmb.m_brushFill, xPos, yPos, 1, pmb.m_xyZero - yPos);
					prevClipped	= clipped;
					xPos++;
				}
				gx.Smooth	= smooth;

				if (area) {
					gx.DrawLine(pmb.m_penBorder, x1, pmb.m_xyZero, x2, pmb.m_xyZero);
					if (pmb.m_currentPoint == pmb.m_firstPoint + 1)
						gx.DrawLine(pmb.m_penBorder, x1, pmb.m_xyZero, x1, y1);
					if ((pmb.m_currentPoint == pmb.m_lastPoint) || pmb.IsFlag(AttributesFlags.InternalBorder))
						gx.DrawLine(pmb.m_penBorder, xPos - 1, pmb.m_xyZero, xPos - 1, yPos);
				}
				return;
			}

			IEngine3D engine	= pmb.m_engine3D;
			int zFront	= pmb.m_p3DMarker.z;
			int zBack	= zFront;
			int edgeX, clipX, clipY;
			Point3D visible, from, to;
			Face faces, edgeFace, face;
			bool clippedSeg;

			// Depending on what IsVisible reports, the depth width is added either to the back or
			// to the front z.
			if (engine.IsVisible(0, 0, -100, out visible))
				zBack	+= pmb.m_zWidth;
			else
				zFront	+= pmb.m_zWidth;

			edgeX	= pmb.m_bDetecting ? x1 : x2;
			if (x1 > x2) {
				AdornmentPainter.Swap(ref x1, ref x2);
				AdornmentPainter.Swap(ref y1, ref y2);
				edgeFace	= pmb.m_bDetecting ? FaceRightSide : FaceLeftSide;
			} else {
				edgeFace	= pmb.m_bDetecting ? FaceLeftSide : FaceRightSide;
			}
			// The end face is used only on the last segment of the run, and only for areas.
			if (segment != count - 1)
				edgeFace	= 0;

			if (area) {
				faces	= Face.Front | Face.Back | Face.Top | Face.Bottom | Face.NoSideBorders;
			} else {
				faces		= Face.Top | Face.Bottom | Face.NoSideBorders;
				edgeFace	= 0;
			}

			from	= new Point3D();
			to		= new Point3D();
			from.z	= zFront;
			to.z	= zBack;
			yPos	= y1;
			clippedSeg	= false;
			xPos	= x1;

			while (xPos < x2) {
				from.x	= xPos;
				from.y	= yPos;
				// In 3D the curve is drawn as trapezoids, each 6 pixels wide, with the final one
				// ending exactly at x2.
				xPos	+= 6;
				xPos	= Math.Min(xPos, x2);
				to.x	= xPos;
				yPos	= FitCurve(xPos, start);

				if (area) {
					yPos	= Math.Min(yPos, pmb.m_minYPix);
					yPos	= Math.Max(yPos, pmb.m_maxYPix);
					from.y	= Math.Min(from.y, pmb.m_minYPix);
					from.y	= Math.Max(from.y, pmb.m_maxYPix);
					to.y	= pmb.m_xyZero;
					face	= faces;
					if ((from.x == edgeX) || (to.x == edgeX))
						face	|= edgeFace;
					engine.Trapezoid(gx, from, to, pmb.m_brushFill, pmb.m_penBorder, (pmb.m_clippedFlags != 0) ? pmb.m_brushClipped : null, face, Flag3D.None, 0, yPos - from.y);
					continue;
				}

				to.y	= yPos;
				if (clippedSeg || (yPos > pmb.m_minYPix) || (yPos < pmb.m_maxYPix)) {
					// A flat step is skipped, which also avoids division by zero in the crossing
					// formula.
					if (yPos == from.y)
						continue;
					pmb.m_clippedFlags	= Outside.Up;
					// Finds where the step crosses the bottom edge; for example, from (0,100) to
					// (6,130) with a bottom edge of 120 gives 20*6/30 = 4. If that crossing falls
					// outside the step, the top edge is tried instead.
					clipX	= (int)((double)((pmb.m_minYPix - from.y) * (xPos - from.x)) / (double)(yPos - from.y) + from.x);
					if ((clipX >= from.x) && (clipX <= xPos)) {
						clipY	= pmb.m_minYPix;
					} else {
						clipX	= (int)((double)((pmb.m_maxYPix - from.y) * (xPos - from.x)) / (double)(yPos - from.y) + from.x);
						if ((clipX < from.x) || (clipX > xPos)) {
							clippedSeg	= true;
							continue;
						}
						clipY	= pmb.m_maxYPix;
					}
					// When entering the plot from a clipped state, the start moves to the
					// crossing; when leaving it, the end does.
					if (clippedSeg) {
						from.x	= clipX;
						from.y	= clipY;
					} else {
						to.x	= clipX;
						to.y	= clipY;
					}
					clippedSeg	= (yPos > pmb.m_minYPix) || (yPos < pmb.m_maxYPix);
				}
				engine.Trapezoid(gx, from, to, pmb.m_brushFill, pmb.m_penBorder, null, faces, Flag3D.None, from.y - to.y, to.y - from.y);
			}

			// The left edge of the area is drawn at every segment when InternalBorder is set, or
			// otherwise only when start is 2, the first slot after the default margin.
			if (area && (pmb.IsFlag(AttributesFlags.InternalBorder) || (start == 2))) {
				engine.MoveTo3D(gx, x1, pmb.m_xyZero, zFront);
				engine.LineTo3D(gx, pmb.m_penBorder, x1, y1, zFront);
				engine.LineTo3D(gx, pmb.m_penBorder, x1, y1, zBack);
			}
		}

			/// <summary>
			/// Gives w³ − w, which is zero at both w = 0 and w = 1; for w = 0.5 it gives −0.375.
			/// </summary>
			private static double CubeMinus(double a) {
				return (a * a * a - a);
			}

			/*
			 * Interpolates the curve's pixel position at the given x
			 * from the spline coefficients of the segment.
			 */
			private int FitCurve(int xPos, int index) {
				double w, x, y, h;
				h = SegmentWidth(index);
				if (h == 0.0)
					h = 1.0;
				// Since both cubic terms vanish at w = 0 and w = 1, the result passes exactly
				// through the two control points.
				w = (xPos - this.m_controlPoints[index].X) / h;
				x = w * this.m_controlPoints[index+1].Y + (1.0 - w) * this.m_controlPoints[index].Y;
				y = SegmentWidth(index) * SegmentWidth(index) * ( CubeMinus(w) * this.m_y2[index+1] + CubeMinus(1.0 - w) * this.m_y2[index] ) / 6.0;
				return (int)(x + y);
			}

			private void Repaint() {
				// Nothing is repainted until an ambient has been supplied through SetAmbient.
				if (this.m_ambient!=null) {
					this.m_ambient.Repaint(RepaintFlags.DataChanged | RepaintFlags.InvalidateGallery);
				}
			}

			public override String ToString() {
				if (this.m_configName != null) {
					return this.m_configName;
				}
				return "Curve";
			}

			[EldevexDescription("Curve.Native")]
			[DefaultValue(true)]
			[NotifyParentProperty(true)]
			public bool Native {
				get { return m_native; }
				set {
					// Changing either property triggers a repaint, so the curve is recomputed with
					// the new setting.
					this.m_native = value;
					this.Repaint();
				}
			}

			[NotifyParentProperty(true)]
			[EldevexDescription("Curve.Tension")]
			[DefaultValue(0.5f)]
			public float Tension {
				get { return m_tension; }
				set {
					this.m_tension = value;
					this.Repaint();
				}
			}
		}
	}
