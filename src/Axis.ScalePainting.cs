/*
 * Draws an axis's tick marks, grid lines, interlaced bands and labels by stepping through scale
 * values between a minimum and a maximum. When the minor step differs from the major step, one
 * pass walks the minor steps and a second walks the major steps. Each pass resolves per-value
 * section attributes, converts values to pixels, and hands drawing to PaintTicks,
 * PaintInverseTicks and a PaintLabel overload. Gaps, offsets and the last active pixel are written
 * back into the shared AxisPaintInfo for the caller.
 */
namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	/// <summary>
	/// The base axis class.
	/// </summary>
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, Internal.Highlight.IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
	{
		/// <summary>
		/// Walks the scale from rMin to rMax and paints each tick, grid line and label. Per-pass
		/// state lives in sectionAttributes, and the derived gaps and offsets live in axisInfo.
		/// Stops early when hit detection succeeds.
		/// </summary>
		void PaintLabel(DravoTec.WinForms.Internal.PaintMarkBase pmbase, Rectangle[] rects, RepaintFlags flags, AxisPaint paint, ref DravoTec.WinForms.Internal.SectionAttributes sectionAttributes, ref DravoTec.WinForms.Internal.AxisPaintInfo axisInfo, double rMin, double rMax)
		{
			SeriesMarkPainter painter=pmbase as SeriesMarkPainter;
			IGraphicsEx gx=painter.m_gx;
			DravoTec.WinForms.Internal.ScaleInfoBase scaleInfo=painter.m_scaleInfo;
			bool b3d=painter.IsFlag(AttributesFlags.Show3D);
			SmoothFlags smooth=gx.Smooth;

			// When bInverse is true, a tick at the near edge of the plot rectangle is drawn even
			// if it lies within one pixel of that edge. It is also forced on below when this axis
			// is highlighted.
			bool bInverse;
			if (painter.m_axesStyle==AxesStyle.None)
				bInverse=true;
			else if (b3d)
				bInverse=(painter.m_axesStyle==AxesStyle.Math);
			else
				bInverse=false;

			int xAct=0;
			int yAct=0;
			if (axisInfo.bHorz)
			{
				if (axisInfo.bAxis2)
				{
					if ((flags & RepaintFlags.HighlightAxisY2)!=0)
						bInverse=true;
				}
				else
				{
					if ((flags & RepaintFlags.HighlightAxisY)!=0)
						bInverse=true;
				}

				// On a horizontal axis the ticks move along x, so y stays at the axis position.
				// The gap grows by the wall thickness only for a 3D, non-Z-wall, first-in-group
				// axis, and otherwise by the tick length.
				yAct=axisInfo.xyAxis;
				axisInfo.yGap=axisInfo.nGap;
				if (b3d && axisInfo.zAxis!=scaleInfo.m_zWall && axisInfo.bFirstInGroup && axisInfo.nWall!=0)		// if not Z wall
				{
					axisInfo.yGap+=axisInfo.nWall;
				}
				else
				{
					axisInfo.yGap+=axisInfo.nTick;
				}
			}
			else
			{
				if (axisInfo.bAxis2)
				{
					if ((flags & RepaintFlags.HighlightAxisX2)!=0)
						bInverse=true;
				}
				else
				{
					if ((flags & RepaintFlags.HighlightAxisX)!=0)
						bInverse=true;
				}

				xAct=axisInfo.xyAxis;
				axisInfo.xGap=axisInfo.nGap;
				if (b3d && axisInfo.zAxis!=scaleInfo.m_zWall && axisInfo.bFirstInGroup && axisInfo.nWall!=0)		// if not Z wall
				{
					// The vertical case subtracts the wall, scaled by m_x3DSig, so the gap follows
					// the sign of the 3D x offset.
					axisInfo.xGap-=scaleInfo.m_x3DSig*axisInfo.nWall;
				}
				else
				{
					axisInfo.xGap+=axisInfo.nTick;
				}
			}

			// When bNoClip is true, a tick at the far edge of the plot rectangle is drawn even if
			// it lies within one pixel of that edge.
			bool bNoClip;
			if (bInverse)
				bNoClip=true;
			else
				bNoClip=(painter.m_axesStyle==AxesStyle.Math);

			if ((paint & AxisPaint.NoBorder) != 0)
			{
				bInverse=false;
				bNoClip=false;
			}

			// Scrolling labels shift values by half a unit and lower the limit to match. For
			// example, with rMin 0 and rMax 10, values start at 0.5 and stop at 9.5.
			bool bScroll=this.ShouldScrollLabels(scaleInfo.m_bUseXData);
			double rShift=0d;
			if (bScroll)
			{
				rShift=0.5;
				rMax-=rShift;
			}

			// If there is no distinct minor step, only the major pass runs. Otherwise the loop
			// runs the minor pass first, and the assignment at the end of the loop switches it to
			// major.
			bool bMajor=(minorStep==majorStep || minorStep==0d);
			bool bPending=true;
			while (bPending)
			{
				bool bShowLabels;
				int nFirst;
				double rStep;
				GridLine grid;
				if (bMajor)
				{
					bShowLabels=((axisStyles & AxisStyles.HideText)==0) && ((paint & AxisPaint.Labels)!=0);
					nFirst=this.firstLabel;
					rStep=majorStep;
					grid=this.Grids.Major;
					bPending=false;
				}
				else
				{
					bShowLabels=false;
					nFirst=0;
					rStep=minorStep;
					grid=this.Grids.Minor;
				}
				sectionAttributes.ReadGridInfo(painter, grid, axisInfo.highlightGridState);
				sectionAttributes.major=bMajor;

				if (painter.m_bDetecting)
					sectionAttributes.showGrid=false;

				// The grid is drawn only in the pass matching GridFront: the back pass when it is
				// clear, the front pass when it is set.
				if (axisInfo.back)
				{
					if ((axisStyles & AxisStyles.GridFront) != 0)
						sectionAttributes.showGrid=false;
				}
				else
				{
					if ((axisStyles & AxisStyles.GridFront) == 0)
						sectionAttributes.showGrid=false;
				}

				axisInfo.lastLabelIndex=-1;
				axisInfo.labelOffset=0;
				if ((paint & AxisPaint.NoBorder) != 0)
				{
					sectionAttributes.showGrid=false;
				}

				int nRealTimeOffset=0;
				double rRealTimeShift=0d;
				if (bScroll)
				{
					rRealTimeShift=rShift;
					nRealTimeOffset=scaleInfo.m_data.RealTimeDataOffset;
					axisInfo.labelOffset=scaleInfo.m_data.RealTimeLabelOffset;
				}

				bool bBreakZero=this.ShouldBreakZero();
				// When breaking at zero, the walk starts at 0 and goes up. Past rMax it turns
				// around and walks down from -rStep.
				double val=bBreakZero ? 0d : rMin+rShift;
				bool bCentered=bMajor && ((axisStyles & AxisStyles.Centered)!=0);
				double rStart=this.ToLogScale(bBreakZero ? 0d : axisInfo.paintMin+rShift);
				// NextTickPosition returns the offset to the first tick and may change bCentered;
				// a negative result is treated as 0.
				rStep=Math.Max(scaleData.NextTickPosition(this.ToLogScale(val), rStart, rStep, ref bCentered), 0d);

				// Clamped ends add ticks exactly at rMin and rMax.
				bool bClampEnds=((axisStyles & AxisStyles.ShowEnds)!=0) || bCentered;
				int tick=axisInfo.nTick;
				if (!bMajor)
				{
					// Minor ticks use half the length, with integer division, so 5 becomes 2.
					tick/=2;
				}

				axisInfo.gridOffset=0d;
				if (bCentered)
				{
					if (bScroll)
						axisInfo.gridOffset=rShift;

					if ((axisStyles & AxisStyles.LongTick)!=0 && bMajor && !painter.m_rotatedView)
					{
						if (axisInfo.nTick<0)
						{
							tick-=axisInfo.labelPixels;
						}
						else
						{
							tick+=axisInfo.labelPixels;
						}
					}
				}

				// For a linear scale with a first-label index, the first offset is that index
				// times a positive minor step. For example, 3 and 0.5 give 1.5; scrolling then
				// subtracts 1.
				if (logBase==0d && nFirst!=0)
				{
					double rCustomStep=nFirst;
					if (minorStep>0d)
						rCustomStep*=minorStep;
					if (bScroll)
						rStep=rCustomStep-1d;
					else
						rStep=rCustomStep;
				}

				axisInfo.dataOffset=0d;
				if (bScroll && nRealTimeOffset!=0)
				{
					double rMajor=Math.Abs(majorStep);
					// dataOffset is (offset - labelOffset) modulo the major step. For example,
					// offset 7, labelOffset 2 and major step 2 give 5 - 2*2 = 1. nRemainder is 7 -
					// 3*2 = 1, so the first step grows by 1 to keep ticks on major multiples.
					axisInfo.dataOffset=nRealTimeOffset-axisInfo.labelOffset-GeometryHelper.FloorWithTolerance((nRealTimeOffset-axisInfo.labelOffset)/rMajor)*rMajor;
					int nRemainder=(int)(nRealTimeOffset-GeometryHelper.FloorWithTolerance(nRealTimeOffset/rMajor)*rMajor);
					if (nRemainder!=0)
						rStep+=rMajor-nRemainder;
				}

				val+=rStep;
				int nIndex=(int)(rMin+rShift);
				if (this.sections!=null)
					this.sections.ResetState(false);

				int nPixel=0;
				int nStartPixel=bCentered ? ValueToPixel(rMin) : 0;
				int nPrevPixel=nStartPixel;
				bool bMinClamped=false;
				bool bMaxClamped=false;
				int nDirection=1;
				bool bFirst=true;
				for (;;)
				{
					// The tolerance, one thousandth of the step signed by direction, absorbs
					// floating error at the limits.
					double rTolerance=nDirection*(rStep/1000d);
					bool bForced=false;
					if (val>rMax+rTolerance)
					{
						// On overshoot, a clamping axis adds one final tick exactly at rMax unless
						// the previous tick landed on it. Otherwise the walk either ends or, when
						// breaking at zero, reverses with index 1 and restored section attributes.
						if (bClampEnds && !bMaxClamped && val!=rMax+rStep)
						{
							rStep=rMax-(val-rStep);
							bMaxClamped=true;
							val=rMax;
							nPrevPixel=nPixel;
							bForced=true;
						}
						else
						{
							if (!bBreakZero)
								break;
							val=-rStep;
							rStep=-rStep;
							nDirection=-1;
							nIndex=1;
							if (this.sections!=null)
							{
								this.sections.RestoreAttributes(ref sectionAttributes);
								this.sections.ResetState(true);
							}
							continue;
						}
					}

					if (val<rMin-rTolerance)
					{
						// Below rMin the walk adds at most one clamped tick at rMin, then stops.
						if (!bClampEnds || bMinClamped || val==rMin+rStep)
							break;
						val=rMin;
						bMinClamped=true;
						nPrevPixel=nPixel;
						bForced=true;
					}

					double rLabelOffset=axisInfo.dataOffset;
					double rLabelValue=val+axisInfo.labelOffset+axisInfo.dataOffset;
					bool bOutside;
					bool bPaintLabel;
					// ResolveTickOffset returns the size of the next step and may adjust the label
					// value. Its sign follows the walk direction, and the label value is then
					// scaled by labelValue / scaleUnit.
					double rNextStep=nDirection*Math.Max(scaleData.ResolveTickOffset(val, rMax, out bOutside, out bPaintLabel, ref rLabelValue), 0d);
					rLabelValue=rLabelValue*labelValue/this.scaleUnit;

					if (this.sections!=null)
						axisInfo.axisSection=this.sections.ResolveSection(painter, this, bMajor, rLabelValue, ref sectionAttributes);

					bool bTickMark=(sectionAttributes.tickMark!=TickMark.None);
					bool bInterlace=bMajor && sectionAttributes.interlaced && axisInfo.back && !painter.m_bDetecting;

					// draw interlaced rectangle
					if (bInterlace && (nIndex & 1)!=(nRealTimeOffset & 1))
					{
						Brush b=new SolidBrush(sectionAttributes.colorInterlaced);
						if (nDirection>=0)
						{
							painter.FillRectangle(b, sectionAttributes.colorInterlaced, val+axisInfo.gridOffset, val+axisInfo.gridOffset+rNextStep, this);
						}
						else
						{
							painter.FillRectangle(b, sectionAttributes.colorInterlaced, val+rNextStep+axisInfo.gridOffset, val+axisInfo.gridOffset, this);
						}
						b.Dispose();
					}

					// Ticks and grid lines are drawn with CurrentObject cleared. The saved object
					// is restored before the label is painted.
					object currentObject=gx.CurrentObject;
					gx.CurrentObject=null;
					nPixel=ValueToPixel(scaleInfo, val+axisInfo.gridOffset);
					// Dashed lines are drawn without smoothing, and the saved setting is restored
					// right after.
					if (sectionAttributes.dashLine)
					{
						gx.Smooth=SmoothFlags.None;
					}

					if (axisInfo.bHorz)
					{
						xAct=nPixel;
						if (bTickMark || sectionAttributes.showGrid)
						{
							// Ticks within one pixel of the plot rectangle's edges are skipped
							// unless bNoClip or bInverse allows them.
							if (bNoClip || xAct<rects[axisInfo.nRectangleIndex].Right-1)
							{
								if (bInverse || xAct>rects[axisInfo.nRectangleIndex].Left+1)
									PaintInverseTicks(painter, ref axisInfo, xAct, ref sectionAttributes, tick);
							}
						}
					}
					else
					{
						yAct=nPixel;
						if (bTickMark || sectionAttributes.showGrid)
						{
							// Vertical edge checks also leave room for the axis margins.
							if (bNoClip || yAct>rects[axisInfo.nRectangleIndex].Top+this.marginAfter+1)
							{
								if (bInverse || yAct<rects[axisInfo.nRectangleIndex].Bottom-this.marginBefore-1)
									PaintTicks(painter, ref axisInfo, yAct, ref sectionAttributes, tick);
							}
						}
					}

					if (sectionAttributes.dashLine)
					{
						gx.Smooth=smooth;
					}

					if (bCentered)
					{
						// Centered labels sit half a step back, between ticks. The first centered
						// label is forced unless the step is zero, in which case it is suppressed.
						rLabelOffset-=rStep/2d-rRealTimeShift;
						if (bFirst)
						{
							if (bScroll)
								rLabelOffset-=rShift;
							else if (rStep!=0d)
								bForced=true;
							else
								bPaintLabel=false;
						}
					}
					gx.CurrentObject=currentObject;

					if (bShowLabels && bPaintLabel && (rLabelOffset==0d || val+rLabelOffset<=rMax || val+rLabelOffset>=rMin))
					{
						if (axisInfo.clipped && customStepValues!=null)
						{
							Size szLabel=this.ComputeLabelSize(rStep, axisInfo.clipped, axisInfo.bHorz, axisInfo.useTwoLevels, axisInfo.szLabel);
							axisInfo.rcLabel=AlignLabelRectangle(axisInfo.alignment, axisInfo.lineAlignment, szLabel);
						}
						this.PaintLabel(painter, ref axisInfo, xAct, yAct, ref sectionAttributes, val, nIndex, nPixel, ref nPrevPixel, ref nStartPixel, bForced, rLabelOffset, rLabelValue, bOutside);
						// During hit detection, the first label that registers a hit ends the
						// walk.
						if (painter.m_bDetecting && painter.DetectCheck())
						{
							axisInfo.axisPaintRet|=AxisPaint.Detected;
							break;
						}
					}

					nIndex++;
					rStep=rNextStep;
					val+=rStep;
					bFirst=false;
				}

				// Attributes changed by sections are restored, and each pass's grid pen is
				// disposed.
				if (this.sections!=null)
					this.sections.RestoreAttributes(ref sectionAttributes);
				if (sectionAttributes.penGrid!=null)
					sectionAttributes.penGrid.Dispose();
				bMajor=true;
			}
			// The last tick pixel becomes the active coordinate for the caller.
			axisInfo.xAct=xAct;
			axisInfo.yAct=yAct;
		}
	}
}
