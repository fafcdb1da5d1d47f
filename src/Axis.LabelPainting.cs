/*
 * Paints an axis's labels, its highlight popup and its axis line, and works out the label layout
 * and highlight state they use. The methods share state through the ref AxisPaintInfo struct.
 * ApplyLabelLayout writes info.alignment and info.lineAlignment and can switch off
 * info.useTwoLevels, and PaintLabel reads these. LayoutLabelBounds shrinks the rectangle at
 * info.nRectangleIndex and sets axisRect, and DrawAxisLine reads that same rectangle slot.
 * Highlighting goes through the painter's highlight resolver, and dimming is applied to the colors
 * passed by ref.
 */
using System;
using System.Drawing;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms {
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable {
		void PaintTick(SeriesMarkPainter painter,ref AxisPaintInfo info,ref SectionAttributes attributes,int x,int y) {
			// Tests only the On bit, unlike GetHighlightState, which compares the whole mode with
			// Off.
			if ((painter.m_modeHighlight & HighlightModes.On) == 0) {
				return;
			}

			IGraphicsEx lnGx= painter.m_gx;

			var axisValue = new AxisValue(this);
			IHighlightResolver resolver = painter.m_highlightManager.Resolver;
			bool highlightable = false;
			// The popup is drawn only when the axis is in the Highlighted state and its value can
			// be highlighted in some way.
			if (resolver.GetState(HighlightType.Axis, axisValue) == HighlightState.Highlighted) {
				highlightable = resolver.CanHighlight(HighlightType.AxisValue, axisValue) != Highlightable.No;
			}
			if (!highlightable) {
				return;
			}

			// Always reads the major grid's tick-mark attributes, in the Always state, so the tick
			// looks the same whatever the current highlight is.
			attributes.ReadLineInfo(painter, Grids.Major, Grids.Major.TickMark, true, HighlightState.Always);

			double value=axisValue.Value;
			int pixel=ValueToPixel(value+info.gridOffset);
			SmoothFlags last=lnGx.Smooth;
			// Dashed lines are drawn with AliasNormal smoothing, and the previous mode is put back
			// once the ticks are drawn.
			if ((attributes.dashLine)) {
				lnGx.Smooth=SmoothFlags.AliasNormal;
			}

			if (info.bHorz) {
				x=pixel;
				PaintInverseTicks(painter, ref info, x, ref attributes, info.nTick);
			} else {
				y=pixel;
				PaintTicks(painter, ref info, y, ref attributes, info.nTick);
			}

			if ((attributes.dashLine)) {
				lnGx.Smooth=last;
			}

			// In the back pass only the tick is drawn, with Grid and After added to axisPaintRet,
			// and no popup is shown.
			if (info.back) {
				info.axisPaintRet |= AxisPaint.Grid | AxisPaint.After;
				return;
			}

			double labelValue=value+info.labelOffset+info.dataOffset;

			string text=scaleData.FormatValue(labelValue, GetValueFormat());

			// After these initializations, the popup width can be computed
			SizeF popupSize=info.gx.MeasureString(text,Font);
			Size popupSizeS=popupSize.ToSize();

			// Places the popup 6 pixels from the tick, away from the axis side. For example, with
			// text 40x12 at (100,200) on a primary horizontal axis the origin becomes (106,182),
			// and on the secondary axis it becomes (54,206).
			if (info.bHorz) {
				if (info.bAxis2) {
					x-=popupSizeS.Width+6;
					y+=6;
				} else {
					x+=6;
					y-=popupSizeS.Height+6;
				}
			} else {
				if (info.bAxis2) {
					x-=popupSizeS.Width+6;
				} else {
					x+=6;
				}
				y+=4;
			}

			// Calc the popup rectangle
			Rectangle rectangle=new Rectangle(new Point(x,y),popupSizeS);

			// Grows the box by 2x1 pixels as padding, then shrinks it back so the text starts at
			// the measured origin.
			rectangle.Inflate(2,1);
			info.gx.FillRectangle(SystemBrushes.Info,rectangle);
			info.gx.DrawRectangle(Pens.Black,rectangle);
			rectangle.Inflate(-2,-1);

			info.gx.DrawString(text,Font,Brushes.Black,rectangle.X,rectangle.Y,StringFormat.GenericDefault);
		}

		void PaintLabel(SeriesMarkPainter painter,ref AxisPaintInfo info,int x,int y,ref SectionAttributes attributes,double value,int index,int position,ref int lastPosition,ref int lastPositionSecond,bool checkOverlap,double offset,double labelNumber,bool checkUnclipped) {
			// The pixel is computed again only when the label offset differs from the grid offset;
			// otherwise the caller's x or y is used.
			if (offset!=info.gridOffset) {
				int pixel=ValueToPixel(value+offset);
				if (info.bHorz) {
					x=pixel;
				} else {
					y=pixel;
				}
			}
			x-=info.xGap;
			y+=info.yGap;

			Point pt;
			// In 3D the point sits at the axis depth, and on the wall plane it is pushed nWall
			// units along m_zSig before projection.
			if (info.is3D) {
				Point3D p=new Point3D();
				p.x=x;
				p.y=y;
				p.z=info.zAxis;
				ScaleInfoBase scaleInfo=painter.m_scaleInfo;
				if (info.zAxis==scaleInfo.m_zWall) {
					p.z+=scaleInfo.m_zSig*info.nWall;
				}
				pt=painter.m_engine3D.Project(ref p);
			} else {
				pt=new Point(x,y);
			}

			// With two levels, labels whose index has the same parity as labelOffset go on the
			// second row. For example, with labelOffset 0, indexes 0, 2 and 4 are moved by one
			// label height (or width) in the iDir direction.
			bool secondLevel=info.useTwoLevels && (index & 1)==(info.labelOffset & 1);
			if (secondLevel) {
				if (info.bHorz) {
					pt.Y+=info.iDir*info.szLabel.Height;
				} else {
					pt.X-=info.iDir*info.szLabel.Width;
				}
			}

			if (info.rightAligned && info.alignment==StringAlignment.Far) {
				pt.X+=info.szLabel.Width;
			}

			string text=string.Empty;
			// The label index is the floor of (value-paintMin+dataOffset)/labelValue+0.1, and the
			// 0.1 absorbs rounding just below a whole number. For example, 9.99/5+0.1=2.098 gives
			// 2.
			int labelIndex=(int)GeometryHelper.FloorWithTolerance((value-info.paintMin+info.dataOffset)/labelValue+0.1);
			bool measure;
			if (info.hasLabels) {
				// Explicit labels repeat nothing: when the index equals lastLabelIndex the text
				// stays empty, and these labels are never measured.
				if (labelIndex!=info.lastLabelIndex) {
					text=info.pLabel[labelIndex];
				}
				measure=false;
			} else {
				text=scaleData.FormatValue(labelNumber, valueFormat);
				measure=(!info.clipped && checkUnclipped) || checkOverlap;
			}

			if (measure) {
				// Each level keeps its own last drawn position. A label whose rotated extent along
				// the axis is larger than the gap is blanked and leaves that position unchanged.
				// For example, with previous 100, position 130 and width 40, the label is hidden.
				int previous=secondLevel ? lastPositionSecond : lastPosition;
				int space=Math.Abs(position-previous);
				Size size=info.gx.MeasureString(text, attributes.font).ToSize();
				if (labelAngle!=0) {
					RotateSize(info.bHorz, ref size, labelAngle);
				}
				bool overlaps=info.bHorz ? size.Width>space : size.Height>space;
				if (overlaps) {
					text=string.Empty;
				} else if (secondLevel) {
					lastPositionSecond=position;
				} else {
					lastPosition=position;
				}
			}

			Rectangle rc=new Rectangle(info.rcLabel.Left+pt.X, info.rcLabel.Top+pt.Y, info.rcLabel.Width, info.rcLabel.Height);
			// In detection mode the label's rectangle is filled in solid black and no text is
			// drawn.
			if (painter.m_bDetecting) {
				info.gx.FillRectangle(Brushes.Black, rc);
				return;
			}

			// The event may replace the text, including a label that was blanked.
			text=painter.GetAxisLabelFromEvent(this, text);
			if (!info.clipped) {
				attributes.textDraw.DrawString(info.gx, attributes.font, text, pt);
				return;
			}

			// When wrapping is allowed, the height is set to the whole label band.
			if ((attributes.textDraw.FormatFlags & StringFormatFlags.NoWrap)==0) {
				rc.Height=info.adjustedSize;
			}
			attributes.textDraw.DrawString(info.gx, attributes.font, text, ref rc);
		}

		/// <summary>
		/// Returns Never when highlighting is off, and Normal when the axis cannot be highlighted.
		/// Otherwise it returns the resolver's state and dims both colors when that state is
		/// Dimmed.
		/// </summary>
		HighlightState GetHighlightState(SeriesMarkPainter painter,ref Color color,ref Color backColor) {
			if ((painter.m_modeHighlight) == HighlightModes.Off)
			{
				return HighlightState.Never;
			}

			bool dimmed = false;
			var axisValue = new AxisValue(this);
			IHighlightResolver resolver = painter.m_highlightManager.Resolver;
			Highlightable normalIfDimmed = resolver.CanHighlight(HighlightType.Axis, axisValue);
			if (normalIfDimmed == Highlightable.No)
			{
				return HighlightState.Normal;
			}

			axisValue.Axis = this;
			HighlightState state = resolver.GetState(HighlightType.Axis, axisValue);
			if (state == HighlightState.Dimmed)
			{
				dimmed = true;
			}

			if (dimmed)
			{
				color = painter.DimmedColor(color);
				backColor = painter.DimmedColor(backColor);
			}

			return state;
		}

		/// <summary>
		/// Returns the text angle in tenths of a degree, so labelAngle 45 gives 450 before any
		/// rotated-view correction is added.
		/// </summary>
		int ApplyLabelLayout(SeriesMarkPainter painter,Rectangle [] rects,ref AxisPaintInfo info,out DrawTextStyles textStyles) {
			int ret=labelAngle*10;
			bool center=info.bHorz;
			// For a rotated horizontal axis with RotateText, adds the screen angle of a horizontal
			// line from the centre of rects[5] to its right edge after the 3D transform. Outside
			// the 90 to 270 AngleY range both differences are swapped, which adds 180 degrees.
			if ( painter.m_rotatedView && info.bHorz && (axisStyles & AxisStyles.RotateText)!=0 ) {
				Point3D centerPoint=new Point3D();
				int wx=(rects[5].Right+rects[5].Left)/2;
				int wy=(rects[5].Bottom+rects[5].Top)/2;
				centerPoint.x=wx;
				centerPoint.y=wy;
				centerPoint.z=0;
				painter.m_engine3D.Transform(ref centerPoint);
				Point3D edgePoint=new Point3D();
				edgePoint.x=rects[5].Right;
				edgePoint.y=wy;
				edgePoint.z=0;
				painter.m_engine3D.Transform(ref edgePoint);
				if (painter.m_engine3D.AngleY>=3*90 || painter.m_engine3D.AngleY<=90) {
					ret+= (int) (GeometryHelper.RadiansToDegrees(Math.Atan2((double)centerPoint.y-edgePoint.y,(double)edgePoint.x-centerPoint.x))*10);
				} else {
					ret+=(int) (GeometryHelper.RadiansToDegrees(Math.Atan2((double)edgePoint.y-centerPoint.y,(double)centerPoint.x-edgePoint.x)) * 10);
				}
			} else if (painter.m_rotatedView) {
				center=false;
				info.useTwoLevels=info.useTwoLevels && !info.bHorz;
			}

			StringAlignment alignNear=StringAlignment.Near;
			StringAlignment alignFar=StringAlignment.Far;
			StringAlignment lineNear=StringAlignment.Near;
			StringAlignment lineFar=StringAlignment.Far;
			StringAlignment lineVertical=StringAlignment.Center;

			// Angled text is centred across the line. Vertical text on a vertical axis is centred
			// along it, and angles above 180 on horizontal axes swap near and far.
			if (labelAngle!=0 && !painter.m_bDetecting) {
				bool upper=labelAngle<=180;
				bool vertical=labelAngle==90 || labelAngle==270;
				center=false;
				lineNear=lineFar=StringAlignment.Center;
				if (vertical && !info.bHorz) {
					alignNear=alignFar=StringAlignment.Center;
					lineVertical=info.bAxis2==upper ? StringAlignment.Near : StringAlignment.Far;
				} else if (!upper && info.bHorz) {
					alignFar=StringAlignment.Near;
					alignNear=StringAlignment.Far;
				}
			}

			textStyles=DrawTextStyles.None;
			if (info.bHorz) {
				info.lineAlignment=info.bAxis2 ? lineFar : lineNear;
				if (center) {
					info.alignment=StringAlignment.Center;
					return ret;
				}
				// The near or far choice depends on whether the z sign matches the x 3D sign,
				// inverted when there is no floor, and then compared with bAxis2.
				bool zSig=painter.m_scaleInfo.m_zSig==painter.m_scaleInfo.m_x3DSig;
				if (!painter.m_scaleInfo.HasFloor) zSig=!zSig;
				info.alignment=info.bAxis2==zSig ? alignFar : alignNear;
				textStyles|=DrawTextStyles.SingleLine;
			} else {
				info.lineAlignment=lineVertical;
				if (labelAngle==0) {
					info.alignment=(axisStyles & AxisStyles.LeftAligned)!=0 ? alignNear : alignFar;
				} else {
					info.alignment=info.bAxis2 ? alignNear : alignFar;
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Cuts a band of adjustedSize (limited to the rectangle) for axisRect. A horizontal
		/// primary axis takes the top, a horizontal secondary axis the bottom, a vertical secondary
		/// axis the left and a vertical primary axis the right. For example, a height of 100 with
		/// size 30 leaves 70 below the band.
		/// </summary>
		void LayoutLabelBounds(Rectangle [] rects,ref AxisPaintInfo info) {
			// Slice off another rectangle, either horizontal or vertical
			Rectangle p=rects[info.nRectangleIndex];

			if (info.bHorz) {
				int height=Math.Min(info.adjustedSize,p.Height);
				if (info.bAxis2) {
					axisRect=new Rectangle(p.Left,p.Bottom-height,p.Width,height);
				} else {
					axisRect=new Rectangle(p.Left,p.Top,p.Width,height);
					p.Y+=height;
				}
				p.Height-=height;
				axisRect.X+=marginBefore;
				axisRect.Width-=marginBefore+marginAfter;
			} else {
				int width=Math.Min(info.adjustedSize,p.Width);
				if (info.bAxis2) {
					axisRect=new Rectangle(p.Left,p.Top,width,p.Height);
					p.X+=width;
				} else {
					axisRect=new Rectangle(p.Right-width,p.Top,width,p.Height);
				}
				p.Width-=width;
				axisRect.Y+=marginAfter;
				axisRect.Height-=marginBefore+marginAfter;
			}
			rects[info.nRectangleIndex]=p;
		}
		
		/// <summary>
		/// Draws the line one iDir step from xyAxis at depth zAxis, through the 3D engine, across
		/// the rectangle less its margins. The pen is disposed after use.
		/// </summary>
		void DrawAxisLine(SeriesMarkPainter painter,Rectangle [] rects,ref AxisPaintInfo info) {
			using (Pen line=painter.CreatePen(axisLine,ElementColor.Clear)) {
				if (info.bHorz) {
					painter.m_engine3D.DrawLine( painter.m_gx,line,rects[info.nRectangleIndex].Left+marginBefore,info.xyAxis-info.iDir,info.zAxis,rects[info.nRectangleIndex].Right-marginAfter-1,info.xyAxis-info.iDir,info.zAxis);
				} else {
					painter.m_engine3D.DrawLine( painter.m_gx,line,info.xyAxis+info.iDir,rects[info.nRectangleIndex].Top+marginAfter+1,info.zAxis,info.xyAxis+info.iDir,rects[info.nRectangleIndex].Bottom-marginBefore,info.zAxis);
				}
			}
		}
	}
}
