/*
 * Draws one data series as a stacked pyramid or cone in which each non-zero visible point becomes
 * one horizontal slice, and handles hit detection, point labels, persistence and the
 * designer-facing options. Paint walks the points in an order chosen from the 3D view angle, turns
 * the accumulated total into a slice height, and draws each slice through the 3D engine of
 * PaintMarkBase. PaintLabel places the percentage label of each slice and is called only while
 * painting, not while hit-testing. Property setters ask the ambient for a repaint, which only
 * happens after SetAmbient has supplied one.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries {
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.5764.29669", "System.ComponentModel.Design.Serialization.CodeDomSerializer")]
	public sealed class Pyramid : IGalleryType, IRequiresAmbient, IPersistable {
		private IAmbient ambient = null;
		private int _Faces;
		private bool _Shadow2D;
		private bool _Inverted;
		private bool _Conic;
		private int _Separation;
		private bool _DistributeHeight;

		public Pyramid() {
			_Faces = 4;
			_Separation = 5;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			this.ambient = ambient;
		}

		void IPersistable.Serialize(bool saving, IPersistBase p) {
			// The defaults passed here match the constructor's values (4 faces, separation 5).
			p.Serialize("Faces", ref _Faces, 4);
			p.Serialize("Shadow2D", ref _Shadow2D, false);
			p.Serialize("Conic", ref _Conic, false);
			p.Serialize("Inverted", ref _Inverted, false);
			p.Serialize("Separation", ref _Separation, 5);
			// DistributeHeight is read or written only when the stream's FileVersion is 9 or
			// higher; older streams keep the field's current value.
			if (p.FileVersion >= 9)
				p.Serialize("DistributeHeight", ref _DistributeHeight, false);
		}

		void IGalleryType.Reset() {
		}

		int IGalleryType.GetNumSeries(int series) {
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int series) {
			return GalleryProp.OneSeries | GalleryProp.NoDetect | GalleryProp.Percentage | GalleryProp.NoCluster | GalleryProp.AcumSeries;
		}

		object IGalleryType.GetAttr(int series, GalleryAttribute attr, object value, PaintMarkBase pmb) {
			switch (attr) {
				case GalleryAttribute.Highlight:
					// Highlight attributes are borrowed from the Pie gallery.
					return Chart.GetPointAttributes(Gallery.Pie, value);
				default:
					return null;
			}
		}

		void IGalleryType.Paint(int series, PaintMarkBase pmb, out int hit_offsetx, out int hit_offsety) {
			// These hit offsets are returned unless a point is detected, in which case both are
			// reset to 0.
			hit_offsetx = 1;
			hit_offsety = 0;

			PercLabelInfo percLabelInfo;
			pmb.InitPercentageLabel(out percLabelInfo);

			IData data = pmb.m_scaleInfo.m_data;
			int max = data.Points;
			Rectangle rc = pmb.m_rcChart;
			// The rectangle is trimmed by the 3D depth displacement on the right and top, leaving
			// uDepth2 as the drawable height and uWidth2 as the width.
			rc.Width -= pmb.m_scaleInfo.m_zDesp;
			rc.Y += pmb.m_scaleInfo.m_zDesp;
			rc.Height -= pmb.m_scaleInfo.m_zDesp;
			int uDepth2 = rc.Height;
			int uWidth2 = rc.Width;

			// This is the area of a triangle spanning the height left after all gaps, e.g. height
			// 100, width 50, separation 0 gives 2500.
			double dAreaD = ((double)uDepth2 - (double)(this._Separation * (max - 1))) * rc.Width / 2.0;
			double dSeparationRelation = (double)uDepth2 / uWidth2;
			Face borderEffect = Face.Front | Face.Back | Face.Right | Face.Left | (Face)pmb.m_attributesThis.borderEffect;

			if (!pmb.IsFlag(AttributesFlags.Show3D))
				borderEffect |= Face.NoShadows;

			if (this._Separation != 0)
				borderEffect |= Face.Top | Face.Bottom;

			int depth;
			int sign;
			int top;
			int bottom;
			// Inverted swaps the apex to the bottom edge, and sign flips every vertical step.
			if (this._Inverted) {
				depth = -uDepth2;
				sign = -1;
				top = rc.Bottom;
				bottom = rc.Y;
			} else {
				depth = uDepth2;
				sign = 1;
				top = rc.Y;
				bottom = rc.Bottom;
			}

			Point3D pt1 = new Point3D();
			Point3D pt2 = new Point3D();
			pt1.x = rc.Left;
			// The starting y values sit one separation outside the rectangle, so the first slice's
			// separation step lands exactly on top or bottom.
			pt1.y = bottom + sign * this._Separation;
			pt1.z = 0;
			pt2.x = rc.Right;
			pt2.y = top - sign * this._Separation;
			pt2.z = pmb.m_scaleInfo.m_zMax;

			bool detected = false;

			int pointx = (rc.Right + rc.Left) / 2;

			// Picks whether points are drawn last-to-first or first-to-last from the X view angle,
			// with the test reversed when inverted. The chosen direction also decides which height
			// branch below is used.
			if (this._Inverted ? pmb.m_engine3D.AngleX > 90 : pmb.m_engine3D.AngleX <= 90) {
				pmb.m_pointSign = -1;
				pmb.m_firstPoint = pmb.m_currentPoint = (max - 1);
				pmb.m_lastPoint = 0;
			} else {
				pmb.m_pointSign = 1;
				pmb.m_firstPoint = pmb.m_currentPoint = 0;
				pmb.m_lastPoint = max - 1;
			}

			// In 2D the face count setting is ignored and 4 is used.
			int faces = pmb.IsFlag(AttributesFlags.Show3D) ? this._Faces : 4;

			for (int y = 0; y < max; y++) {
				pmb.BeginLoop();

				// Zero or hidden values produce no slice, but EndLoop still runs to advance the
				// point.
				if (pmb.m_dMarkerValue == 0 || DataValues.IsHiddenValue(pmb.m_dMarkerValue)) {
					pmb.EndLoop(0, 1);
					continue;
				}

				int uInvertedHeight;
				// Forward order grows slices from the apex and stacks each one below the previous
				// pt2. Reverse order starts from the base and computes the height left above the
				// accumulated part.
				if (pmb.m_pointSign >= 0) {
					if (_DistributeHeight)
						uInvertedHeight = (int)(Math.Abs(pmb.m_dValue) / pmb.m_dTotalSeries * uDepth2);
					else {
						double dNotInvertedArea = pmb.m_dAcumMax * dAreaD / pmb.m_dTotalSeries;
						// The slice boundary is the height whose apex triangle has the accumulated
						// share of the area, so h = sqrt(2*A*height/width). Example: 2500 total
						// area, half accumulated gives A=1250, h = sqrt(1250*2*2) ≈ 70 with height
						// 100.
						uInvertedHeight = (int)Math.Sqrt(Math.Abs(2 * dNotInvertedArea * dSeparationRelation));
					}
					pt1.y = pt2.y + sign * _Separation;
					pt2.y = top + sign * uInvertedHeight;
				} else {
					if (_DistributeHeight)
						uInvertedHeight = uDepth2 - (int)(pmb.m_dAcumMax / pmb.m_dTotalSeries * uDepth2);
					else {
						double dInvertedArea = dAreaD - pmb.m_dAcumMax * dAreaD / pmb.m_dTotalSeries;
						uInvertedHeight = (int)Math.Sqrt(Math.Abs(2 * dInvertedArea * dSeparationRelation));
					}
					pt2.y = pt1.y - sign * _Separation;
					pt1.y = top + sign * uInvertedHeight;
				}

				// offset is the distance from the rectangle's base edge to the slice's pt2 edge.
				int offset = this._Inverted ? rc.Y - pt2.y : rc.Bottom - pt2.y;

				Flag3D flags = Flag3D.None;
				if (!pmb.IsFlag(AttributesFlags.Show3D) && !this._Shadow2D)
					flags |= Flag3D.NoShadow;
				if (pmb.IsFlag(AttributesFlags.InternalBorder))
					flags |= Flag3D.InternalBorder;

				pmb.SelectPoint(pmb.m_currentSeries, pmb.m_currentPoint, false);
				pmb.CreateGDIObjects(true);

				Face faceEffect = borderEffect;
				// The final slice drawn always gets top and bottom faces, even with zero
				// separation.
				if (y == max - 1)
					faceEffect |= Face.Top | Face.Bottom;

				if (this._Conic)
					pmb.m_engine3D.Cone(pmb.m_gx, pt1, pt2, pmb.m_brushFill, pmb.m_penBorder, null, faceEffect, flags, depth, offset);
				else
					pmb.m_engine3D.Pyramid(pmb.m_gx, pt1, pt2, pmb.m_brushFill, pmb.m_penBorder, null, faceEffect, flags, depth, offset, faces);

				// dRelation is this point's share of the series total, used for the percentage
				// label.
				double dRelation = pmb.m_dMarkerValue / pmb.m_dTotalSeries;

				if (pmb.m_bDetecting) {
					if (pmb.DetectCheck()) {
						detected = true;
						// A hit stops painting at once, leaving later slices undrawn.
						break;
					}
				} else if (pmb.m_attributesThis.pointLabels.visible) {
					PaintLabel(pmb, ref percLabelInfo, uWidth2, uDepth2, ref pt1, ref pt2, pointx, top, dRelation);
				}

				pmb.EndLoop(0, 1);
			}

			if (detected) {
				hit_offsetx = hit_offsety = 0;
				return;
			}

			// After a full pass the shared value count and current point are adjusted so the
			// caller resumes after the last point.
			pmb.m_nValues -= max - 1;
			pmb.m_currentPoint = pmb.m_lastPoint;
		}

		private void PaintLabel(PaintMarkBase pmb, ref PercLabelInfo percLabelInfo,
									int iGreenWidth, int iGreenHeight, ref Point3D pt1, ref Point3D pt2,
									int x, int top, double dRelation) {
			Point3D ptLabel3D = new Point3D();
			Point ptLabel;

			StringAlignment alignment = pmb.m_attributesThis.pointLabels.alignment;
			StringAlignment lineAlignment = pmb.m_attributesThis.pointLabels.lineAlignment;

			// Centered labels are moved to Near in 3D.
			if (pmb.IsFlag(AttributesFlags.Show3D) && alignment == StringAlignment.Center)
				alignment = StringAlignment.Near;

			// Vertical placement uses a slice edge or its middle, with Near and Far edges swapped
			// when inverted.
			switch (lineAlignment) {
				case StringAlignment.Near:
					ptLabel3D.y = this._Inverted ? pt2.y : pt1.y;
					break;
				case StringAlignment.Far:
					ptLabel3D.y = this._Inverted ? pt1.y : pt2.y;
					break;
				default:
					ptLabel3D.y = (pt1.y + pt2.y) / 2;
					break;
			}

			if (alignment == StringAlignment.Center) {
				ptLabel3D.x = x;
			} else {
				// GetEdgeOffset receives the label's depth below the apex, the half width and the
				// full height, and gives the horizontal distance from the centre line.
				int edgeOffset = ChartHelpers.GetEdgeOffset(ptLabel3D.y - top, iGreenWidth / 2, iGreenHeight);
				bool isLeft = this._Inverted ? alignment == StringAlignment.Near : alignment == StringAlignment.Far;

				ptLabel3D.x = (isLeft) ? (x - edgeOffset) : (x + edgeOffset);

				// The label is then moved by half the label height, to the left for Far and to the
				// right for Near.
				if (alignment == StringAlignment.Far)
					ptLabel3D.x -= pmb.m_cyLabel / 2;
				else
					ptLabel3D.x += pmb.m_cyLabel / 2;
			}

			// The label sits at mid depth before being projected to screen coordinates.
			ptLabel3D.z = pmb.m_scaleInfo.m_zMax / 2;

			ptLabel = pmb.m_engine3D.Project(ref ptLabel3D);

			string szLabel;
			szLabel = pmb.GetPercentageLabel(percLabelInfo, dRelation);

			// The percentage text may be replaced by the axis label event.
			szLabel = pmb.GetAxisLabelFromEvent(pmb.m_axisY, szLabel);

			DrawTextStyles styles = DrawTextStyles.None;

			if (pmb.m_attributesThis.pointLabels.richText)
				styles = DrawTextStyles.RichText;

			DrawText drawText = new DrawText(pmb.m_attributesThis.pointLabels.textColor,
				alignment,
				lineAlignment,
				styles);
			pmb.PaintPointLabel(drawText, szLabel, ptLabel);
			drawText.Dispose();
		}

		private void RequestRepaint() {
			if (ambient != null) {
				ambient.Repaint(RepaintFlags.DamageData | RepaintFlags.Fast);
			}
		}

		#region Object

		public override string ToString() {
			return "Pyramid";
		}

		#endregion

		#region Properties

		[DefaultValue(4), NotifyParentProperty(true), EldevexDescription("Pyramid.Faces")]
		public int Faces {
			get {
				return _Faces;
			}
			set {
				// Values below 3 are raised to 3.
				_Faces = System.Math.Max(value, 3);
				this.RequestRepaint();
			}
		}

		[DefaultValue(false), NotifyParentProperty(true), EldevexDescription("Pyramid.Shadow2D")]
		public bool Shadow2D {
			get {
				return _Shadow2D;
			}
			set {
				_Shadow2D = value;
				this.RequestRepaint();
			}
		}

		[DefaultValue(false), NotifyParentProperty(true), EldevexDescription("Pyramid.Inverted")]
		public bool Inverted {
			get {
				return _Inverted;
			}
			set {
				_Inverted = value;
				this.RequestRepaint();
			}
		}

		[DefaultValue(false), NotifyParentProperty(true), EldevexDescription("Pyramid.Conic")]
		public bool Conic {
			get {
				return _Conic;
			}
			set {
				_Conic = value;
				this.RequestRepaint();
			}
		}

		[DefaultValue(5), NotifyParentProperty(true), EldevexDescription("Pyramid.Separation")]
		public int Separation {
			get {
				return _Separation;
			}
			set {
				// Separation has no lower bound here and feeds straight into the area and gap
				// arithmetic in Paint.
				_Separation = value;
				this.RequestRepaint();
			}
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DefaultValue(false), NotifyParentProperty(true)]
		public bool DistributeHeight {
			get {
				return _DistributeHeight;
			}
			set {
				_DistributeHeight = value;
				this.RequestRepaint();
			}
		}
		#endregion
	}
}
