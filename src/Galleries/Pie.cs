/*
 * Draws pie and doughnut charts for one series and maps a mouse position back to the slice under
 * it. The pie's options live in bit flags and plain fields that are persisted by name and reset to
 * fixed defaults. Both painting and hit testing start from CalcPieRectangle, which shrinks the
 * chart area for point labels, then for slice separation and 3D depth, and yields the ellipse
 * center and radii. Paint walks the points through the shared PaintMarkBase cursor (SelectPoint,
 * BeginLoop, EndLoop), draws each slice through the 3D engine and places its label. Property
 * setters ask the ambient supplied through SetAmbient to repaint.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Galleries
{
#region Gallery

/// <include file='docs.xml' path='CFX/Gallery/Pie/ClassDef/*' />
[System.ComponentModel.Design.Serialization.DesignerSerializerAttribute("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.5764.29669", "System.ComponentModel.Design.Serialization.CodeDomSerializer")]
public sealed class Pie : Internal.IGalleryType, Internal.IGalleryTypeHitTest, Internal.IPersistable, Internal.IRequiresAmbient
{
	#region overridden methods

		public Pie()
		{
			// There are no field initializers, so every default comes from Reset, which also
			// serves GetAttr's Reset request.
			Reset();
		}

		/// <summary>
		/// These defaults match the DefaultValue attributes on the public properties and the
		/// fallbacks passed to pb.Serialize; flags start as Default, so Square, LabelsInside and
		/// ShowLines are on and Shadows and Stacked are off.
		/// </summary>
		private void Reset()
		{
			this.maximumLabelMargin = 70;
			this.flags = PieOptions.Default;
			this.explodingMode = ExplodingMode.None;
			this.sliceSepSize = 20;
			this.doughnutThickness = 50;
			this.labelLineBreak = 10;
			this.startAngle = 90;
		}

		/// <summary>
		/// Reads or writes every setting through pb, in the same order in both directions. Under
		/// Level0 each option bit is persisted as its own named boolean and folded back into bits
		/// one flag at a time; otherwise the whole enum goes under a single Flags entry, with
		/// Default as its fallback.
		/// </summary>
		void Internal.IPersistable.Serialize(bool writing, Internal.IPersistBase pb)
		{
			if(( pb.Flags & Internal.SerializeFlags.Level0 ) != 0 )
			{
				uint bits = (uint)this.flags;
				bits = ChartHelpers.SerializeFlags(pb, "Square", bits, (uint)PieOptions.Square2, true, true);
				bits = ChartHelpers.SerializeFlags(pb, "Shadows", bits, (uint)PieOptions.Shadows2, false, true);
				bits = ChartHelpers.SerializeFlags(pb, "LabelsInside", bits, (uint)PieOptions.LabelsInside2, true, true);
				bits = ChartHelpers.SerializeFlags(pb, "ShowLines", bits, (uint)PieOptions.ShowLines2, true, true);
				bits = ChartHelpers.SerializeFlags(pb, "Stacked", bits, (uint)PieOptions.Stacked2, false, true);
				this.flags = (PieOptions)bits;
			}
			else
				this.flags = (PieOptions)pb.Serialize("Flags", (Enum)this.flags, (Enum)PieOptions.Default);

			// Each numeric setting is persisted by name with the same default that Reset assigns.
			pb.Serialize("MaximumLabelMargin", ref this.maximumLabelMargin, 70);
			pb.Serialize("SliceSeparation", ref this.sliceSepSize, 20);
			this.explodingMode = (ExplodingMode)pb.Serialize("ExplodingMode", (Enum)this.explodingMode, (Enum)ExplodingMode.None);
			pb.Serialize("DoughnutThickness", ref this.doughnutThickness, 50);
			pb.Serialize("LabelLineBreak", ref this.labelLineBreak, 10);
			pb.Serialize("StartAngle", ref this.startAngle, 90);					
		}

		/// <summary>
		/// Left empty; defaults come back only through GetAttr with GalleryAttribute.Reset.
		/// </summary>
		void Internal.IGalleryType.Reset()
		{}

		int DravoTec.WinForms.Internal.IGalleryType.GetNumSeries(int idx)
		{
			// A pie draws exactly one series per call, whatever idx is.
			return 1;
		}

		Internal.GalleryProp Internal.IGalleryType.GetProperties(int idx)
		{
			// Every pie reports percentage scaling and accumulated series, without clustering.
			// Stacked chooses between Stacked and OneSeries, which is why the Stacked setter
			// requests these properties again.
			Internal.GalleryProp prop = Internal.GalleryProp.NoDetect|Internal.GalleryProp.Percentage|Internal.GalleryProp.NoCluster|Internal.GalleryProp.AcumSeries;
			prop |= (Stacked) ? (Internal.GalleryProp.Stacked) : (Internal.GalleryProp.OneSeries);
			return prop;
		}

		object Internal.IGalleryType.GetAttr(int idx, Internal.GalleryAttribute attr, object obj, Internal.PaintMarkBase pmb)
		{
			// Only Highlight yields a value; every other attribute, including any not listed here,
			// returns null after its side effect.
			switch( attr )
			{
			case Internal.GalleryAttribute.Reset:
				this.Reset();
				break;

			case Internal.GalleryAttribute.Highlight:
				return Chart.GetPointAttributes(Gallery.Pie, obj);
			
			case Internal.GalleryAttribute.NumSeriesPaint:
				break;

			case Internal.GalleryAttribute.DesignString:
				// The string is kept for ToString; a non-string obj sets the field to null, so
				// ToString falls back to its fixed text.
				this.fakeInitString = obj as string;
				break;
			}
			return null;
		}

		/// <summary>
		/// Shrinks rc in place to make room for exploded slices and a 3D side wall, then derives
		/// center and radii from what remains. Callers pass cx, cy, rx and ry already set by
		/// GetEllipse, and all four are overwritten here from the final rc.
		/// </summary>
		private void CalcPieSpace(Internal.PaintMarkBase pmb, ref Rectangle rc, out int d3d, ref int cx, ref int cy, ref int rx, ref int ry, out int sliceSep)
		{
			sliceSep = 0;
			if( pmb.m_attributesThis.sliceSeparation != 0 || pmb.IsMulti(Internal.MultiFlag.SeparateSlice) || this.explodingMode != ExplodingMode.None )
			{
				// Separation comes from the current point's attributes and falls back to
				// sliceSepSize only when exploding is on. With SeparateSlice set, every point is
				// visited and the largest per-point separation wins.
				sliceSep = pmb.m_attributesThis.sliceSeparation;
				if( sliceSep == 0 && this.explodingMode != ExplodingMode.None )
					sliceSep = this.sliceSepSize;

				if( pmb.IsMulti(Internal.MultiFlag.SeparateSlice) )
				{
					int total = pmb.m_scaleInfo.m_data.Points;
					for( int point = 0; point < total; point++ )
					{
						pmb.BeginLoop();
						int pointSep = pmb.m_attributesThis.sliceSeparation;
						if( pointSep > sliceSep )
							sliceSep = pointSep;
						pmb.EndLoop(0,1);
					}
					// The scan moved pmb's cursor, so both previous-point and previous-series
					// markers are set back to -1 before painting begins.
					pmb.m_previousPoint = pmb.m_previousSeries = (-1);
				}

				if( sliceSep != 0 )
				{
					// Separation is a percentage of the final radius, so each half-size loses
					// sep/(100+sep) of itself. With sliceSep 20 and width 240, cxEx is 20*120/120
					// = 20, which leaves radius 100; a slice pushed out by 20% of 100 then reaches
					// exactly the old edge.
					int cxEx	= sliceSep * (rc.Width/2) / (100 + sliceSep);
					int cyEx	= sliceSep * (rc.Height/2) / (100 + sliceSep);
					rc.Inflate(-cxEx, -cyEx);
				}
			}

			d3d = 0;
			if( pmb.IsFlag(Internal.AttributesFlags.Show3D) )
			{
				// The view tilt is folded into 0 to 89: 300 becomes 60 and 135 becomes 45, while
				// 90 folds to itself and is forced to 85. Unrotated views use 40.
				int angle = pmb.m_engine3D.Rotated ? pmb.m_engine3D.AngleX : 40;
				if( angle > 180 )
					angle = 360-angle;
				if( angle >= 90 )
					angle = 180-angle;
				if( angle >= 90 )
					angle = 85;

				// The tilt squashes the ellipse and reserves depth below it. With height 300 and
				// angle 40, h is about 133 and d3d about 44, so the ellipse keeps about 167 pixels
				// and moves down about 44, which centers ellipse plus side wall in the original
				// height.
				int h = ChartHelpers.MulDiv(rc.Height, angle, 90);
				d3d = ChartHelpers.MulDiv(rc.Height/3, angle, 90);
				rc.Height -= h;
				rc.Y += (h-d3d)/2;
			}

			rx = rc.Width/2;
			ry = rc.Height/2;
			cx = (rc.Left + rc.Right)/2;
			cy = (rc.Top + rc.Bottom)/2;
		}

		/// <summary>
		/// Returns the ellipse's bounding rectangle after label margins and CalcPieSpace. It also
		/// outputs rc, the chart area grown by one pixel in width and height, which Paint uses as
		/// the label clip, and clipLabels, which tells whether the labels had to be squeezed.
		/// </summary>
		private Rectangle CalcPieRectangle(Internal.PaintMarkBase pmb, out Internal.PercLabelInfo pli, out int cx, out int cy, out int rx, out int ry, out Rectangle rc, out bool clipLabels, out int d3d, out int sliceSep)
		{
			Rectangle rect = pmb.m_rcChart;
			
			pmb.InitPercentageLabel(out pli);

			clipLabels = false;

			rc = rect;
			rc.Width++;
			rc.Height++;

			if( pmb.m_attributesThis.pointLabels.visible )
			{
				int widthAux = pli.m_szSizeLabel.Width + this.labelLineBreak;
				int heightAux = pli.m_szSizeLabel.Height + this.labelLineBreak;
				// maximumLabelMargin caps the share of the size that labels may take. With width
				// 400, margin 70 and a 150-pixel label plus a 10 break, two 160-pixel gutters
				// would leave 80, below the 120 (30%) floor, so each gutter becomes (400-120)/2 =
				// 140 and clipLabels turns on.
				int aux = rect.Width*(100-this.maximumLabelMargin)/100;

				if( rect.Width - widthAux * 2 < aux )
				{
					widthAux = (rect.Width-aux)/2;
					clipLabels = true;
				}
				rect.Width -= widthAux * 2;
				rect.X += widthAux;

				aux = rect.Height*(100-this.maximumLabelMargin)/100;
				if( rect.Height - heightAux * 2 < aux )
				{
					heightAux = (rect.Height - aux)/2;
					clipLabels = true;
				}
				rect.Height -= heightAux * 2;
				rect.Y += heightAux;
			}

			// GetEllipse receives the Square option and fills center and radii; CalcPieSpace then
			// recomputes them from its further reduced rectangle.
			ChartHelpers.GetEllipse(ref rect, out cx, out cy, out rx, out ry, (this.flags & PieOptions.Square2) != 0);
			this.CalcPieSpace(pmb, ref rect, out d3d, ref cx, ref cy, ref rx, ref ry, out sliceSep);
			return rect;
		}

		/// <summary>
		/// A nonzero per-point separation always wins. Otherwise the exploding mode pushes out
		/// every slice, only index 0, or only index nPoints - 1, by sliceSepSize. For example, with
		/// Last and 5 points only point 4 moves, and None returns 0.
		/// </summary>
		private int GetSliceSep(int sliceSep, int curPoint, int nPoints)
		{
			if( sliceSep != 0 )
				return sliceSep;

			switch ( explodingMode )
			{
				case ExplodingMode.All:
					return this.sliceSepSize;

				case ExplodingMode.First:
					if( curPoint == 0 )
						return this.sliceSepSize;
					break;

				case ExplodingMode.Last:
					if( curPoint == nPoints - 1 )
						return this.sliceSepSize;
					break;
			}
			return sliceSep;
		}

		void Internal.IGalleryType.Paint(int series, Internal.PaintMarkBase pmb, out int cx, out int cy)
		{	
			// cx and cy come back as 1 and 0 whatever is drawn.
			Internal.Flag3D flags3D = Internal.Flag3D.None;
			int leftLabelY = 0;
			int rightLabelY = 0;

			cx = 1;
			cy = 0;
			bool show3D = pmb.IsFlag(Internal.AttributesFlags.Show3D);
			bool separated = pmb.m_attributesThis.sliceSeparation != 0 || pmb.IsMulti(Internal.MultiFlag.SeparateSlice) || this.explodingMode != ExplodingMode.None;

			Internal.PercLabelInfo pli;
			int centerX, centerY, radiusX, radiusY, depth, sliceSep;
			Rectangle rcClip;
			bool clipLabels;
			Rectangle rcPie = this.CalcPieRectangle(pmb, out pli, out centerX, out centerY, out radiusX, out radiusY, out rcClip, out clipLabels, out depth, out sliceSep);
			// Nothing is drawn for a degenerate ellipse or a non-positive total, and the return
			// happens before any clip is installed.
			if( radiusX == 0 || radiusY == 0 || pmb.m_dTotalSeries <= 0 )
				return;

			if( depth <= 0 )
				show3D = false;

			Internal.IData data = pmb.m_scaleInfo.m_data;
			int points = data.Points;
			int direction = 1;
			// Angles run from -startAngle, so the default 90 starts at -90. Exploded 3D pies
			// always start at -90 and ignore both startAngle and rotation.
			double angle = (separated && show3D) ? -90 : -this.startAngle;
			int firstPoint = 0;

			int rotation = 0;
			if( !separated && show3D && pmb.m_engine3D.Rotated )
				rotation = pmb.m_engine3D.AngleY;

			if( rotation != 0 )
			{
				// Rotation becomes a value offset, and the walk finds the first slice that crosses
				// the full total. With total 100, rotation 90 and values 30, 40, 30, acum goes 25,
				// 55, 95, 125; point 2 crosses, so painting starts there at -90 + 95/100*360 = 252
				// degrees.
				double acum = rotation * pmb.m_dTotalSeries / 360;
				for( int i = 0; i < points; i++ )
				{
					double value = Math.Abs(DataValues.ValueOrZero(data.Y[pmb.m_currentSeries, i]));
					acum += value;
					if( acum > pmb.m_dTotalSeries )
					{
						angle = -this.startAngle + (acum - value) / pmb.m_dTotalSeries * 360;
						firstPoint = i;
						break;
					}
				}
			}

			double initialAngle = angle;
			Rectangle rcHole;
			// The hole is the pie rectangle shrunk on every side by doughnutThickness percent of
			// each radius; with radiusX 100 and thickness 50 it loses 50 per side. PieHole is set
			// only when some area remains.
			if( pmb.m_attributesThis.gallery == Gallery.Doughnut )
			{
				rcHole = rcPie;
				rcHole.Inflate(-(radiusX * this.doughnutThickness / 100), -(radiusY * this.doughnutThickness / 100));
				if( rcHole.Width > 0 && rcHole.Height > 0 )
					flags3D |= Internal.Flag3D.PieHole;
			}
			else
				rcHole = Rectangle.Empty;

			Rectangle rcPrevLabel = Rectangle.Empty;
			Rectangle rcLabel = Rectangle.Empty;
			Region oldClip = null;
			Region clipRegion = null;
			// With squeezed labels, drawing is clipped to rc; the previous clip is restored after
			// the loop.
			if( clipLabels )
			{
				clipRegion = new Region(rcClip);
				oldClip = pmb.m_gx.Clip;
				pmb.m_gx.Clip = clipRegion;
			}

			int point = firstPoint;
			// Adding points + direction before the remainder steps forward or backward without
			// going negative, wrapping from the last point to 0 and from 0 to the last.
			for( int count = 0; count < points; count++, point += points + direction )
			{
				point %= points;
				pmb.m_currentPoint = point;
				pmb.BeginLoop();
				// Starting at firstPoint can carry the running sum past the total, so one total is
				// subtracted to keep it in range.
				if( pmb.m_dAcumMax > pmb.m_dTotalSeries )
					pmb.m_dAcumMax -= pmb.m_dTotalSeries;

				double percent = pmb.m_dMarkerValue / pmb.m_dTotalSeries;
				// Zero or negative shares produce neither slice nor label, but EndLoop still
				// advances the cursor.
				if( percent <= 0 )
				{
					pmb.EndLoop(0,0);
					continue;
				}

				double sweep = direction * (percent * 360);
				double endAngle = angle + sweep;
				double midAngle = angle + sweep / 2;
				GeometryHelper.NormalizeAngleDouble(ref endAngle);
				GeometryHelper.NormalizeAngleDouble(ref midAngle);

				// Slices ending in the back half are painted from the other side
				if( direction > 0 && endAngle > 90 && endAngle < 270 )
				{
					// Painting restarts from firstPoint and runs backward from initialAngle. count
					// is decremented because this slice was not drawn, so the loop still visits
					// exactly points slices, and the slice that triggered the switch is reached
					// last, from the other side.
					direction = -1;
					point = firstPoint;
					angle = initialAngle;
					pmb.m_dAcumMax = 0;
					count--;
					pmb.EndLoop(0,0);
					continue;
				}

				int separation = this.GetSliceSep((int)pmb.m_attributesThis.sliceSeparation, point, points);
				pmb.SelectPoint(pmb.m_currentSeries, point, false);
				pmb.CreateGDIObjects(true);
				Rectangle rcSlice = rcPie;
				Rectangle rcSliceHole = rcHole;
				int offsetX = 0;
				int offsetY = 0;
				if( separation != 0 )
				{
					// The slice moves outward along its middle angle by separation percent of
					// radiusX, with the vertical part scaled by radiusY/radiusX so the offset
					// follows the ellipse; the hole moves with the slice.
					int distance = separation * radiusX / 100;
					GeometryHelper.GetRoundedPointAtAngle(midAngle, distance, distance * radiusY / radiusX, 0, 0, out offsetX, out offsetY);
					rcSlice.Offset(offsetX, offsetY);
					rcSliceHole.Offset(offsetX, offsetY);
				}

				// Internal borders are always on for separated pies; otherwise they follow the
				// attribute.
				if( pmb.IsFlag(Internal.AttributesFlags.InternalBorder) || separated )
					flags3D |= Internal.Flag3D.InternalBorder;
				else
					flags3D &= ~Internal.Flag3D.InternalBorder;

				double startArc, sweepArc, midArc;
				// On a circle, value angles are drawn as they are. On an ellipse, each value angle
				// goes through ComputeArcAngle, and the sweep is the difference of the converted
				// ends, except that a full 360 sweep is kept whole.
				if( radiusX == radiusY )
				{
					sweepArc = sweep;
					startArc = angle;
					midArc = midAngle;
				}
				else
				{
					startArc = GeometryHelper.ComputeArcAngle(angle, radiusX, radiusY);
					if( sweep != 360 )
						sweepArc = GeometryHelper.ComputeArcAngle(angle + sweep, radiusX, radiusY) - startArc;
					else
						sweepArc = 360;

					// Conversion can flip the sweep's sign across the 0/360 seam, so adding or
					// subtracting 360 makes it match the walking direction again, with a 1e-13
					// tolerance around zero.
					if( direction < 0 && sweepArc + 1e-13 > 0 )
						sweepArc -= 360;
					if( direction > 0 && sweepArc - 1e-13 < 0 )
						sweepArc += 360;

					midArc = GeometryHelper.ComputeArcAngle(midAngle, radiusX, radiusY);
				}

				// Shadows are drawn only for solid or gradient fills, and only when the Shadows
				// option is on.
				bool shadows = (pmb.m_attributesThis.fillMode == FillMode.Solid || pmb.m_attributesThis.fillMode == FillMode.Gradient) && (this.flags & PieOptions.Shadows2) != 0;

				pmb.m_engine3D.PieSlice(pmb.m_gx, ref rcSlice, startArc, sweepArc, pmb.m_brushFill, pmb.m_penBorder, flags3D, depth, ref rcSliceHole, separated, shadows);

				string label = null;
				if( pmb.m_attributesThis.pointLabels.visible )
				{
					// The percentage text can be replaced by an event handler for this series and
					// point; if the label ends up null, nothing is drawn for it.
					label = pmb.GetPercentageLabel(pli, percent);
					label = pmb.GetPointLabelFromEvent(pmb.m_axisY, label, pmb.m_currentSeries, pmb.m_currentPoint);
				}

				if( label != null )
				{
					StringAlignment hAlign = StringAlignment.Near;
					StringAlignment vAlign = StringAlignment.Near;
					int labelX = 0;
					int labelY = 0;
					bool showLines = (this.flags & PieOptions.ShowLines2) != 0;
					Size labelSize = pmb.m_gx.MeasureString(label, pmb.m_labelFont).ToSize();
					// The leader-line pen uses the label text color and is disposed once the label
					// position is settled.
					Pen pen = new Pen(pmb.m_attributesThis.pointLabels.textColor);
					bool placed = false;

					// Inside placement is tried only for pies without a hole and with LabelsInside
					// on. If it fails, the label falls through to outside placement.
					if( rcHole.IsEmpty && (this.flags & PieOptions.LabelsInside2) != 0 )
					{
						double fromAngle = startArc;
						double toAngle = startArc + sweepArc;
						GeometryHelper.NormalizeAngleDouble(ref fromAngle);
						GeometryHelper.NormalizeAngleDouble(ref toAngle);
						if( sweep < 0 )
							AdornmentPainter.Swap(ref fromAngle, ref toAngle);

						// Each branch below picks a case from the quadrants of the slice's two
						// edges. Most cases solve for the top-left offset that puts corners of the
						// label box on the two edge lines y = x*tan; sweeps over 270 degrees and
						// some wide spans use fixed corners instead.
						double tanFrom = Math.Tan(GeometryHelper.DegreesToRadians(fromAngle));
						double tanTo = Math.Tan(GeometryHelper.DegreesToRadians(toAngle));
						double labelOffsetX, labelOffsetY;

						if( Math.Abs(sweep) > 270 )
						{
							labelOffsetX = labelOffsetY = 0;
						}
						else if( fromAngle >= 270 && toAngle >= 270 )
						{
							labelOffsetY = (labelSize.Width * tanFrom * tanTo - labelSize.Height * tanFrom) / (tanFrom - tanTo);
							labelOffsetX = labelOffsetY / tanFrom;
						}
						else if( fromAngle >= 270 && toAngle <= 90 )
						{
							labelOffsetX = labelSize.Height / (tanTo - tanFrom);
							labelOffsetY = labelOffsetX * tanFrom;
						}
						else if( fromAngle >= 270 )
						{
							labelOffsetX = labelOffsetY = 0;
						}
						else if( fromAngle <= 90 && toAngle <= 90 )
						{
							labelOffsetX = (labelSize.Width * tanFrom + labelSize.Height) / (tanTo - tanFrom);
							labelOffsetY = labelOffsetX * tanTo - labelSize.Height;
						}
						else if( fromAngle <= 90 && toAngle <= 180 )
						{
							labelOffsetX = -(labelSize.Width * tanFrom) / (tanFrom - tanTo);
							labelOffsetY = labelOffsetX * tanTo;
						}
						else if( fromAngle <= 90 )
						{
							labelOffsetX = -labelSize.Width;
							labelOffsetY = 0;
						}
						else if( fromAngle <= 180 && toAngle <= 180 )
						{
							labelOffsetX = (labelSize.Height - labelSize.Width * tanFrom) / (tanFrom - tanTo);
							labelOffsetY = labelOffsetX * tanTo;
						}
						else if( fromAngle <= 180 && toAngle <= 270 )
						{
							labelOffsetY = -(labelSize.Height * tanTo) / (tanTo - tanFrom);
							labelOffsetX = labelOffsetY / tanTo - labelSize.Width;
						}
						else if( fromAngle <= 180 )
						{
							labelOffsetX = -labelSize.Width;
							labelOffsetY = -labelSize.Height;
						}
						else if( toAngle <= 180 )
						{
							labelOffsetX = 0;
							labelOffsetY = -labelSize.Height;
						}
						else
						{
							labelOffsetY = -((labelSize.Width * tanFrom + labelSize.Height) * tanTo) / (tanTo - tanFrom);
							labelOffsetX = (labelOffsetY + labelSize.Height) / tanFrom;
						}

						// Offsets are measured from the slice's own center, including its explode
						// offset. TryNudgeRectangle, given the middle angle in radians, decides
						// whether the box can be made to fit inside the slice.
						rcLabel.X = (int)labelOffsetX + centerX + offsetX;
						rcLabel.Y = (int)labelOffsetY + centerY + offsetY;
						rcLabel.Size = labelSize;
						if( GeometryHelper.TryNudgeRectangle(ref rcLabel, ref rcSlice, GeometryHelper.DegreesToRadians(midArc)) )
						{
							labelX = rcLabel.X;
							labelY = rcLabel.Y;
							placed = true;
						}
					}

					if( !placed )
					{
						// Labels whose middle angle lies between 90 and 270 go to the left and
						// align right; all others go to the right and align left.
						bool leftSide = midAngle > 90 && midAngle < 270;
						if( showLines )
						{
							// With leader lines, the labels on each side are stacked: leftLabelY
							// and rightLabelY hold the bottom of the last label placed on that
							// side, and a new label is never placed above it. The line runs from
							// lineLength inside the rim to lineLength outside, and its vertical
							// length is scaled by radiusY/radiusX.
							int lineLength = pmb.m_scaleInfo.LogicalToPhysical(this.labelLineBreak);
							int lineLengthY = radiusY * lineLength / radiusX;
							int side = midAngle > 180 ? 1 : -1;
							vAlign = StringAlignment.Center;
							int edgeX;
							if( leftSide )
							{
								hAlign = StringAlignment.Far;
								labelX = rcPie.Left - lineLength - sliceSep;
								labelY = leftLabelY;
								edgeX = rcPie.Left;
							}
							else
							{
								hAlign = StringAlignment.Near;
								labelX = rcPie.Right + lineLength + sliceSep;
								labelY = rightLabelY;
								edgeX = rcPie.Right;
							}

							int innerX, innerY, outerX, outerY;
							GeometryHelper.GetRoundedPointAtAngle(midAngle, radiusX - lineLength, radiusY - lineLengthY, centerX + offsetX, centerY + offsetY, out innerX, out innerY);
							GeometryHelper.GetRoundedPointAtAngle(midAngle, radiusX + lineLength, radiusY + lineLengthY, centerX + offsetX, centerY + offsetY, out outerX, out outerY);

							// When the slice's outer point lies above the next free slot, the line
							// has to bend to reach the label.
							if( outerY < labelY )
							{
								int edgeLineX, edgeLineY;
								GeometryHelper.GetRoundedPointAtAngle(midAngle, radiusX + 2, radiusY + 2, centerX, centerY, out edgeLineX, out edgeLineY);
								// When the slot lies beyond a point just past the rim (radius + 2,
								// measured from the unexploded center) in the direction given by
								// side, the line goes out to that point and then across. A drop of
								// at most a third of the label height is drawn flat; a larger drop
								// angles from the pie edge to the label.
								if( side * labelY >= side * edgeLineY )
								{
									pmb.m_gx.DrawLine(pen, innerX, innerY, edgeLineX, edgeLineY);
									if( labelY - edgeLineY <= labelSize.Height / 3 )
										pmb.m_gx.DrawLine(pen, edgeLineX, edgeLineY, labelX, edgeLineY);
									else
									{
										pmb.m_gx.DrawLine(pen, edgeLineX, edgeLineY, edgeX, edgeLineY);
										pmb.m_gx.DrawLine(pen, edgeX, edgeLineY, labelX, labelY);
									}
								}
								else
								{
									// Otherwise the line follows the ray from the center through
									// the outer point until it reaches the slot's row, or the
									// label's column when the outer point is level with the
									// center. It is pulled back to the pie's edge column if it
									// would pass it.
									int lineX, lineY;
									if( outerY == centerY )
									{
										lineY = (labelX - centerX) * (outerY - centerY) / (outerX - centerX) + centerY;
										lineX = labelX;
									}
									else
									{
										lineX = (labelY - centerY) * (outerX - centerX) / (outerY - centerY) + centerX;
										lineY = labelY;
									}

									if( leftSide ? lineX < edgeX : lineX > edgeX )
									{
										lineX = edgeX;
										lineY = (lineX - centerX) * (outerY - centerY) / (outerX - centerX) + centerY;
									}

									pmb.m_gx.DrawLine(pen, innerX, innerY, lineX, lineY);
									pmb.m_gx.DrawLine(pen, lineX, lineY, labelX, labelY);
								}
							}
							else
							{
								// The slot is free, so the label sits at the outer point's height
								// and the line runs straight out, then across.
								labelY = outerY;
								pmb.m_gx.DrawLine(pen, innerX, innerY, outerX, outerY);
								pmb.m_gx.DrawLine(pen, outerX, outerY, labelX, labelY);
							}

							if( leftSide )
								leftLabelY = labelY + labelSize.Height;
							else
								rightLabelY = labelY + labelSize.Height;
						}
						else
						{
							// Without leader lines, the label is anchored on the rim at the middle
							// angle and extends away from the center both horizontally and
							// vertically; rcLabel tracks its box for the overlap check.
							GeometryHelper.GetRoundedPointAtAngle(midAngle, radiusX, radiusY, centerX + offsetX, centerY + offsetY, out labelX, out labelY);
							rcLabel.Size = labelSize;
							if( leftSide )
							{
								hAlign = StringAlignment.Far;
								rcLabel.X = labelX - labelSize.Width;
							}
							else
							{
								hAlign = StringAlignment.Near;
								rcLabel.X = labelX;
							}

							if( midAngle > 180 )
							{
								vAlign = StringAlignment.Far;
								rcLabel.Y = labelY - labelSize.Height;
							}
							else
							{
								vAlign = StringAlignment.Near;
								rcLabel.Y = labelY;
							}

							// In 3D, labels that hang below their anchor move down past the side
							// wall's depth.
							if( show3D && midAngle < 180 )
							{
								rcLabel.Y += depth + 1;
								labelY += depth + 1;
							}

							// Only the previous label is checked. An overlap is resolved by
							// pushing this label just past that one, in a direction chosen by
							// 90-degree sectors of the middle angle centered on 90, 180, 270 and
							// 0; for example, a label at 100 degrees whose top sits 6 pixels above
							// the previous bottom moves down 7.
							Rectangle rcOverlap = Rectangle.Intersect(rcPrevLabel, rcLabel);
							if( !rcOverlap.IsEmpty )
							{
								int shift;
								if( midAngle >= 45 && midAngle < 135 )
								{
									shift = Math.Abs(rcPrevLabel.Bottom - rcLabel.Top) + 1;
									labelY += shift;
									rcLabel.Y += shift;
								}
								else if( midAngle >= 135 && midAngle < 225 )
								{
									shift = Math.Abs(rcPrevLabel.Left - rcLabel.Right) + 1;
									labelX -= shift;
									rcLabel.X -= shift;
								}
								else if( midAngle >= 225 && midAngle < 315 )
								{
									shift = Math.Abs(rcPrevLabel.Top - rcLabel.Bottom) + 1;
									labelY -= shift;
									rcLabel.Y -= shift;
								}
								else
								{
									shift = Math.Abs(rcPrevLabel.Right - rcLabel.Left) + 1;
									labelX += shift;
									rcLabel.X += shift;
								}
							}
							rcPrevLabel = rcLabel;
						}
					}

					pen.Dispose();
					// Rich text is used when the point labels request it, and the DrawText object
					// is disposed right after painting.
					Internal.DrawTextStyles style = Internal.DrawTextStyles.None;
					if( pmb.m_attributesThis.pointLabels.richText )
						style = Internal.DrawTextStyles.RichText;

					Internal.DrawText drawText = new Internal.DrawText(pmb.m_attributesThis.pointLabels.textColor, hAlign, vAlign, style);
					pmb.PaintPointLabel(drawText, label, new Point(labelX, labelY));
					drawText.Dispose();
				}

				// Advancing by the signed sweep keeps angle at the start of the next slice in
				// either direction.
				angle += sweep;
				pmb.EndLoop(0,0);
			}

			if( clipRegion != null )
			{
				pmb.m_gx.Clip = oldClip;
				clipRegion.Dispose();
			}

			// With 5 points this lowers m_nValues by 4, and the cursor is left at m_lastPoint.
			pmb.m_nValues -= points - 1;
			pmb.m_currentPoint = pmb.m_lastPoint;
		}

		/// <summary>
		/// Finds the slice under (x, y) and leaves its index in pmb.m_currentPoint; uio is always
		/// null. It returns false for a zero total or a degenerate ellipse.
		/// </summary>
		bool Internal.IGalleryTypeHitTest.HitTest(int idx, Internal.PaintMarkBase pmb, int x, int y, out Internal.IUIObject uio)
		{
			uio = null;

			if( pmb.m_dTotalSeries == 0 )
				return false;

			bool show3D = pmb.IsFlag(Internal.AttributesFlags.Show3D);

			Internal.PercLabelInfo pli;
			int cx, cy, rx, ry, d3d, sliceSep;
			Rectangle rc;
			bool clipLabels;
			this.CalcPieRectangle(pmb, out pli, out cx, out cy, out rx, out ry, out rc, out clipLabels, out d3d, out sliceSep);
			if( rx == 0 || ry == 0 )
				return false;

			bool separated = pmb.m_attributesThis.sliceSeparation != 0 || pmb.IsMulti(Internal.MultiFlag.SeparateSlice) || this.explodingMode != ExplodingMode.None;

			// dy is measured upward (cy - y). The angle is computed from offsets divided by rx and
			// ry, while radius stays the raw pixel distance.
			int dy = cy - y;
			int dx = x - cx;
			int radius = (int)Math.Sqrt((double)(dx*dx) + (double)(dy*dy));
			double angle = GeometryHelper.Atan2Degrees((double)dx/(double)rx, (double)dy/(double)ry);
			GeometryHelper.NormalizeAngleDouble(ref angle);
			Internal.IData data = pmb.m_scaleInfo.m_data;

			int rotation = 0;
			if( !separated && show3D && pmb.m_engine3D.Rotated )
				rotation = pmb.m_engine3D.AngleY;

			// Slices are walked downward from startAngle less any 3D rotation, each taking
			// value/total*360 degrees; the first slice whose end drops below the click angle holds
			// it.
			double rangle = this.startAngle - rotation;
			GeometryHelper.NormalizeAngleDouble(ref rangle);

			int point = 0;
			// When the click angle is above the start, the walk must first cross 0: it finds the
			// slice spanning 0, adds that share back and lifts rangle by 360. For example, with
			// start 90, values 25, 25, 50 of 100 and a click at 300, rangle goes 0 then -90, point
			// returns to 1 and rangle becomes 360; slice 1 then ends at 270, below 300, so it is
			// hit.
			if( angle > rangle )
			{
				while( rangle >= 0 )
				{
					rangle -= Math.Abs(DataValues.ValueOrZero(data.Y[pmb.m_currentSeries, point]) / pmb.m_dTotalSeries * 360);
					point++;
				}
				point--;
				rangle += Math.Abs(DataValues.ValueOrZero(data.Y[pmb.m_currentSeries, point]) / pmb.m_dTotalSeries * 360);
				rangle += 360;
			}

			for( ; point < data.Points; point++ )
			{
				double value = DataValues.ValueOrZero(data.Y[pmb.m_currentSeries, point]);
				rangle -= Math.Abs(value / pmb.m_dTotalSeries * 360);
				if( !(rangle < angle) )
					continue;

				int sepX = 0;
				int sepY = 0;
				pmb.SelectPoint(pmb.m_currentSeries, point, false);
				// Explode offsets widen both the outer and the inner bound along the click angle,
				// and when idx is 13 the doughnutThickness percent of each radius is added to the
				// inner bound.
				int separation = this.GetSliceSep((int)pmb.m_attributesThis.sliceSeparation, point, data.Points);
				if( separation != 0 )
				{
					sepX = separation * rx / 100;
					sepY = separation * ry / 100;
				}

				int outerX, outerY;
				GeometryHelper.GetRoundedPointAtAngle(angle, rx + sepX, ry + sepY, 0, 0, out outerX, out outerY);
				int outerRadius = (int)Math.Sqrt((double)(outerX*outerX + outerY*outerY));

				if( idx == 13 )
				{
					sepX += rx * this.doughnutThickness / 100;
					sepY += ry * this.doughnutThickness / 100;
				}

				int innerRadius = 0;
				if( sepX != 0 || sepY != 0 )
				{
					int innerX, innerY;
					GeometryHelper.GetRoundedPointAtAngle(angle, sepX, sepY, 0, 0, out innerX, out innerY);
					innerRadius = (int)Math.Sqrt((double)(innerX*innerX + innerY*innerY));
				}

				// A hit needs the pixel distance to fall between the inner and outer radius.
				if( radius <= outerRadius && radius >= innerRadius )
				{
					pmb.m_currentPoint = point;
					return true;
				}

				// Only the first candidate slice is tested. For 3D angles of 180 or more, the side
				// wall is tested against d3d instead, and pmb.m_currentPoint is set even when that
				// test fails.
				if( !show3D || !(angle >= 180) )
					return false;

				pmb.m_currentPoint = point;
				return y + (outerY - cy) <= d3d;
			}
			return false;
		}

		public override string ToString()
		{
			// Returns the string stored through GetAttr's DesignString, or a fixed name when none
			// was given.
			if( this.fakeInitString != null )
				return this.fakeInitString;
			return "Pie/Doughnut";
		}

		void Internal.IRequiresAmbient.SetAmbient(Internal.IAmbient ambient)
		{
			this.ambient = ambient;
		}

		private void Invalidate()
		{
			// Repaints only after SetAmbient has supplied an ambient; before that, setters just
			// store their values.
			if( this.ambient != null )
				this.ambient.Repaint(Internal.RepaintFlags.Invalidate);
		}

		private void SetFlag(PieOptions flag, bool value)
		{
			if( value )
				this.flags |= flag;
			else
				this.flags &= ~flag;

			// Every flag change requests a repaint.
			this.Invalidate();
		}

	#endregion

	#region static variables
	/// <summary>
	/// Bit flags packed into the single flags field. Default is 13 = Square2 | LabelsInside2 |
	/// ShowLines2, matching the DefaultValue attributes of the bool properties.
	/// </summary>
	private enum PieOptions
	{
		Square2 = 1,
		Shadows2 = 2,
		LabelsInside2 = 4,
		ShowLines2 = 8,
		Stacked2 = 16,
		Default = 13,
	}

	#endregion
	#region instance variables

	/// <summary>
	/// Null until SetAmbient is called, which turns Invalidate into a no-op until then.
	/// </summary>
	private Internal.IAmbient ambient;
	private string fakeInitString;
	/// <summary>
	/// Percent, 0 to 100, of the width or height that point labels may take.
	/// </summary>
	private int maximumLabelMargin;
	private PieOptions flags;
	private ExplodingMode explodingMode;
	/// <summary>
	/// Separation, in percent of the radius, for exploded slices that have none of their own.
	/// </summary>
	private int sliceSepSize;
	/// <summary>
	/// Hole inset per side, in percent of each radius.
	/// </summary>
	private int doughnutThickness;
	/// <summary>
	/// Added to the label size when reserving margins and, converted to pixels, used as the
	/// leader-line length.
	/// </summary>
	private int labelLineBreak;
	/// <summary>
	/// Degrees; painting starts at its negation.
	/// </summary>
	private int startAngle;
	#endregion

	#region	public interface

		#region public properties

		/// <include file='docs.xml' path='CFX/Gallery/Pie/MaximumLabel/*' />
		[Internal.EldevexDescriptionAttribute("Pie.MaximumLabelMargin"), System.ComponentModel.DefaultValue(70), System.ComponentModel.NotifyParentProperty(true)]
		public int MaximumLabelMargin
		{
			get
			{
				return this.maximumLabelMargin;
			}
			set
			{
				// Clamped to 0 to 100, and, unlike the other setters, this one requests no
				// repaint.
				this.maximumLabelMargin = Math.Max(0, Math.Min(value, 100));
			}
		}	

		/// <include file='docs.xml' path='CFX/Gallery/Pie/Square/*' />
		[Internal.EldevexDescriptionAttribute("Pie.Square"), System.ComponentModel.DefaultValue(true), System.ComponentModel.NotifyParentProperty(true)]
		public bool Square
		{
			get
			{
				return (this.flags & PieOptions.Square2) != 0;
			}
			set
			{
				SetFlag(PieOptions.Square2, value);
			}
		}

		/// <include file='docs.xml' path='CFX/Gallery/Pie/Shadows/*' />
		[Internal.EldevexDescriptionAttribute("Pie.Shadows"), System.ComponentModel.DefaultValue(false), System.ComponentModel.NotifyParentProperty(true)]
		public bool Shadows
		{
			get
			{
				return (this.flags & PieOptions.Shadows2) != 0;
			}		
			set
			{
				SetFlag(PieOptions.Shadows2, value);
			}
		}

		/// <include file='docs.xml' path='CFX/Gallery/Pie/LabelsInside/*' />
		[Internal.EldevexDescriptionAttribute("Pie.LabelsInside"), System.ComponentModel.DefaultValue(true), System.ComponentModel.NotifyParentProperty(true)]
		public bool LabelsInside
		{
			get
			{
				return (this.flags & PieOptions.LabelsInside2) != 0;
			}		
			set
			{
				SetFlag(PieOptions.LabelsInside2, value);
			}
		}

		/// <include file='docs.xml' path='CFX/Gallery/Pie/ShowLines/*' />
		[Internal.EldevexDescriptionAttribute("Pie.ShowLines"), System.ComponentModel.DefaultValue(true), System.ComponentModel.NotifyParentProperty(true)]
		public bool ShowLines
		{
			get
			{
				return (this.flags & PieOptions.ShowLines2) != 0;
			}		
			set
			{
				SetFlag(PieOptions.ShowLines2, value);
			}
		}

		/// <include file='docs.xml' path='CFX/Gallery/Pie/ExplodingMode/*' />
		[Internal.EldevexDescriptionAttribute("Pie.ExplodingMode"), System.ComponentModel.DefaultValue(ExplodingMode.None), System.ComponentModel.NotifyParentProperty(true)]		
		public ExplodingMode ExplodingMode
		{
			get
			{
				return this.explodingMode;
			}		
			set
			{
				this.explodingMode = value;
				Invalidate();
			}
		}
		
		/// <include file='docs.xml' path='CFX/Gallery/Pie/SliceSeparation/*' />
		[System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(20), Internal.EldevexDescriptionAttribute("Pie.SliceSeparation")]
		public int SliceSeparation
		{
			get
			{
				return this.sliceSepSize;
			}		
			set
			{
				// Not clamped; the new value is used from the next repaint on.
				this.sliceSepSize = value;
				Invalidate();
			}
		}

		/// <include file='docs.xml' path='CFX/Gallery/Pie/StackedPie/*' />
		[Internal.EldevexDescriptionAttribute("Pie.Stacked"), System.ComponentModel.DefaultValue(false), System.ComponentModel.NotifyParentProperty(true)]
		public bool Stacked
		{
			get
			{
				return (this.flags & PieOptions.Stacked2) != 0;
			}		
			set
			{
				// Stacked changes the gallery properties, so the global typeProp is refreshed from
				// GetProperties and the layout is redone, not just repainted.
				SetFlag(PieOptions.Stacked2, value);

				if( this.ambient != null )
				{
					Internal.AttributesBase ab = this.ambient.GlobalAttributes;
					ab.typeProp = ab.galleryType.GetProperties((int)ab.gallery);
					this.ambient.Repaint(Internal.RepaintFlags.Invalidate | Internal.RepaintFlags.RelayoutGallery);
				}
			}
		}

		/// <include file='docs.xml' path='CFX/Gallery/Pie/DoughnutThickness/*' />
		[Internal.EldevexDescriptionAttribute("Pie.DoughnutThickness"), System.ComponentModel.NotifyParentProperty(true), System.ComponentModel.DefaultValue(50)]
		public int DoughnutThickness
		{
			set
			{
				// Clamped to 0 to 100, so the hole never exceeds the pie.
				doughnutThickness = Math.Max(0, Math.Min(value, 100));
				Invalidate();
			}
			get
			{
				return this.doughnutThickness;
			}
		}
		
		/// <include file='docs.xml' path='CFX/Gallery/Pie/LabelLineBreak/*' />
		[Internal.EldevexDescriptionAttribute("Pie.LabelLineBreak"), System.ComponentModel.DefaultValue(10), System.ComponentModel.NotifyParentProperty(true)]
		public int LabelLineBreak
		{
			get
			{
				return this.labelLineBreak;
			}
			set
			{
				this.labelLineBreak = value;
				Invalidate();
			}
		}

		/// <include file='docs.xml' path='CFX/Gallery/Pie/LabelLineBreak/*' />
		[Internal.EldevexDescriptionAttribute("Pie.StartAngle"), System.ComponentModel.DefaultValue(90), System.ComponentModel.NotifyParentProperty(true)]
		public int StartAngle
		{
			get
			{
				return this.startAngle;
			}
			set
			{
				this.startAngle = value;
				Invalidate();
			}
		}

		#endregion

	#endregion
}
#endregion
}
