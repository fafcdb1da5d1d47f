/*
 * Works out the on-screen layout of a chart axis: how big its labels are once rotated or clipped,
 * the geometry handed to painting code, and which part of the axis range a scroll bar shows.
 * BuildPaintInfo fills an AxisPaintInfo with the axis position, tick, wall, gap and label sizes.
 * It uses MeasureLabels, ClipLabels and RotateSize to get the label box, then adds everything up
 * into adjustedSize. Scale and scroll state live in fields: ApplyScaleRange sets scaleMin and
 * scaleMax. Recalculate then runs UpdateScrollRange before ComputeScrollPosition, because the
 * second reads the scrollSize and scrollPosition written by the first.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using Drawing = System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Adornments;

using DravoTec.WinForms.Internal.Highlight;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public abstract partial class Axis: AxisSectionBase, 
		IPersistable, 
		ILegendItemCollection, 
		IScrollBarContainer, 
		IUIObjPaint, IUIObjectTrack,
		IHighlightObject,
		IRequiresAmbient, IRequiresIndex,
		IDisposable
	{
		#region Methods
		/// <summary>
		/// The minimum and maximum labels are measured separately, and the larger width and the
		/// larger height are combined, so the box fits both. Date-time formats are measured by the
		/// overload that takes the format. In 3D the format comes from GetValueFormat rather than
		/// the valueFormat field.
		/// </summary>
		internal Drawing.Size MeasureLabels(IGraphicsEx gra, Drawing.Font font, bool is3D)
		{
			Drawing.Size maxSize, minSize;
			ValueFormat format;
			if (!is3D)
				format = valueFormat;
			else
				format = GetValueFormat();
			if (format.IsDateTime)
				return MeasureLabels(gra, font, format);
			maxSize = MeasureValue(gra, font, scaleMax, maxValue, format);
			minSize = MeasureValue(gra, font, scaleMin, minValue, format);
			return new Size(Math.Max(minSize.Width, maxSize.Width), Math.Max(minSize.Height, maxSize.Height));
		}

		/// <summary>
		/// Positions a box relative to an anchor at the origin: Far shifts it by its full size,
		/// Center by half, and Near leaves it at 0. Example: a 40x10 box with both alignments
		/// Center lands at (-20, -4), because -10/2 + 1 = -4.
		/// </summary>
		static Rectangle AlignLabelRectangle(StringAlignment alignment, StringAlignment lineAlignment, Size titleSize)
		{
			Rectangle rect = new Rectangle(0, 0, titleSize.Width, titleSize.Height);
			if (lineAlignment == StringAlignment.Far)
				rect.Y = -titleSize.Height;
			else if (lineAlignment == StringAlignment.Center)
				rect.Y = -titleSize.Height / 2 + 1;
			if (alignment == StringAlignment.Far)
				rect.X = -titleSize.Width;
			else if (alignment == StringAlignment.Center)
				rect.X = -titleSize.Width / 2;
			return rect;
		}

		/// <summary>
		/// When horizontal is false the size comes back unchanged. Otherwise the pixel distance of
		/// |angle| (doubled for two label levels) replaces the width if vertical is set, or the
		/// height if not. The result is then rotated by the labelAngle field, not by the angle
		/// parameter.
		/// </summary>
		Size ComputeLabelSize(double angle, bool horizontal, bool vertical, bool useTwoLevels, Size size)
		{
			int diag;
			Size newSize;
			if (!horizontal)
				return size;

			diag = Math.Abs(DistanceToPixel(Math.Abs(angle)));

			if (useTwoLevels)
				diag *= 2;

			newSize = new Size();
			if (vertical)
			{
				newSize.Width = diag;
				newSize.Height = size.Height;
			}
			else
			{
				newSize.Height = diag;
				newSize.Width = size.Width;
			}
			RotateSize(vertical, ref newSize, (int)labelAngle);
			return newSize;
		}

		/// <summary>
		/// Returns the bounding size of a box turned by angle degrees; an angle of 0 returns early.
		/// Example with firstLineVertical, 100x10 at 90°: width = min(10, 10/1) = 10 and height =
		/// 100*1 + 10*cos/2, which truncates to 100. The small thresholds skip the cap when sin or
		/// cos is effectively zero, so there is no division by zero.
		/// </summary>
		static void RotateSize(bool firstLineVertical, ref Size size, int angle)
		{
			double radiansAngle;
			double sin;
			double cos;

			if (angle == 0)
				return;

			radiansAngle = GeometryHelper.DegreesToRadians(angle);
			sin = Math.Abs(Math.Sin(radiansAngle));
			cos = Math.Abs(Math.Cos(radiansAngle));

			if (firstLineVertical)
			{
				int width = (int)(size.Width * cos + size.Height * sin);
				if (sin > 0.0000000000001)
				{
					int newWidth = (int)(size.Height / sin);
					if (newWidth < width)
						width = newWidth;
				}
				size.Height = (int)(size.Width * sin + size.Height * cos / 2d);
				size.Width = width;
			}
			else
			{
				int height = (int)(size.Width * sin + size.Height * cos);
				if (cos > 0.0000000000001)
				{
					int newHeight = (int)(size.Height / cos);
					if (newHeight < height)
						height = newHeight;
				}
				size.Width = (int)(size.Width * cos + size.Height * sin);
				size.Height = height;
			}
		}

		/// <summary>
		/// plotRectangle must hold entries up to index 3, and up to index 4 when maxSizePercentage
		/// is not 100 (ClipLabels reads that entry).
		/// </summary>
		AxisPaintInfo BuildPaintInfo(ScaleInfoBase scaleInfo, IGraphicsEx gra, bool is3D, Rectangle[] plotRectangle)
		{
			AxisPaintInfo info;
			int scrollOffset;
			int wallOffset;
			int wallWidth;

			info = new AxisPaintInfo();
			info.gx = gra;
			info.is3D = is3D;
			// default values
            info.axisPaintRet = AxisPaint.None;
            info.bAxis2 = position == AxisPosition.Far;
            info.bHorz = IsHorizontal(scaleInfo);
            info.scrollBarVisible = HasScrollBar(scaleInfo);

			// The scroll bar is embedded only for a visible bar in 3D with the ScrollBars style on
			// the near primary axis; in that case wallOffset is 0 and the wall absorbs the space.
			info.bEmbeddedScroll = info.scrollBarVisible && is3D && scaleInfo.IsStyle(ChartStyles.ScrollBars) && !info.bAxis2 && IsPrimary();
			info.nGap = scaleInfo.LogicalToPhysical(1);
			info.nSeparation = scaleInfo.LogicalToPhysical(separation);
			scrollOffset = info.scrollBarVisible ? 8 : 0;
			wallOffset = info.bEmbeddedScroll ? 0 : scrollOffset;
			wallWidth = scaleInfo.LogicalToPhysical(scaleInfo.m_wallWidth);
			// With an embedded bar, the wall is widened to at least 8 logical units and ticks are
			// dropped. In 3D otherwise, ticks of 6 appear only when there is no wall. 2D has no
			// wall and 6-unit ticks.
			if (is3D && info.bEmbeddedScroll)
			{
				info.nTick = 0;
				info.nWall = scaleInfo.LogicalToPhysical(Math.Max(scaleInfo.m_wallWidth, 8));
			}
			else if (is3D)
			{
				info.nWall = wallWidth;
				if (info.nWall == 0)
					info.nTick = scaleInfo.LogicalToPhysical(6);
				else
					info.nTick = 0;
			}
			else
			{
				info.nWall = 0;
				info.nTick = scaleInfo.LogicalToPhysical(6);
			}
			info.rightAligned = false;

			// Far axes negate the tick so it points the other way. The axis line comes from
			// rectangle 1's Bottom (far) or rectangle 3's Top (near), shifted by wallOffset.
			if (info.bHorz)
			{
				if (info.bAxis2)
				{
					info.zAxis = scaleInfo.m_zWall;
					info.nTick = -info.nTick;
					info.nRectangleIndex = 1;
					info.xyAxis = plotRectangle[info.nRectangleIndex].Bottom - wallOffset;
				}
				else
				{
					info.zAxis = scaleInfo.HasFloor ? (scaleInfo.m_zSig > 0 ? 0 : scaleInfo.m_zMax) : scaleInfo.m_zWall;
					info.nRectangleIndex = 3;
					info.xyAxis = plotRectangle[info.nRectangleIndex].Top + wallOffset;
				}
			}
			else
			{
				if (info.bAxis2)
				{
					info.xyAxis = plotRectangle[2].Left + wallOffset;
					info.nTick = -info.nTick;
					info.nRectangleIndex = 2;
				}
				else
				{
					info.xyAxis = plotRectangle[0].Right - wallOffset;
					info.nRectangleIndex = 0;
				}
				// rightAligned is true when bAxis2 differs from (m_zSig < 0). bAxis2 is then
				// replaced by IsFarSide, and zAxis is m_zMax when (m_x3DSig > 0) differs from that
				// new value.
				info.rightAligned = !(info.bAxis2 == scaleInfo.m_zSig < 0);
				info.bAxis2 = IsFarSide(scaleInfo);
				info.zAxis = scaleInfo.m_x3DSig > 0 != info.bAxis2 ? scaleInfo.m_zMax : 0;
			}
			// The gap takes the tick's sign so both extend in the same direction.
			info.nGap = info.nTick < 0 ? -info.nGap : info.nGap;
			if (title != null)
				info.sizeTitle = title.MeasureHeight(gra);
			else
				info.sizeTitle = 0;
			info.useTwoLevels = (axisStyles & AxisStyles.Show2Levels) != 0;
			// Labels clip unless NotClipped is set, and then only with a fixed step or custom step
			// values; ClipLabels may still turn clipping on.
			info.clipped = (axisStyles & AxisStyles.NotClipped) == 0 &&
				(!IsAutoStep || customStepValues != null);
			info.iDir = info.bAxis2 ? -1 : 1;
			// Clipping limits the unrotated label width, because rotation is applied afterwards.
			info.pLabel = MeasureLabels(gra, false, out info.szLabel);
			ClipLabels(plotRectangle, ref info);
			
			if (labelAngle != 0)
				RotateSize(info.bHorz, ref info.szLabel, (int)labelAngle);

			info.hasLabels = !info.pLabel.IsEmpty;

			info.labelPixels = info.bHorz ? info.szLabel.Height : info.szLabel.Width;
			info.lastLabelIndex = -1;
			info.labelOffset = 0;

			if (scaleMin < scaleMax)
				info.paintMin = scaleMin;
			else
				info.paintMin = scaleMax;
			info.yGap = info.xGap = 0;
			info.gridOffset = 0.0;
			info.dataOffset = 0.0;
			info.adjustedSize = info.labelPixels;
			// HideText wins over Show2Levels. Example: 12-pixel labels with Show2Levels,
			// separation 2, gap 1, tick 6, no title and no scroll bar give 24 + 2 + 1 + 6 = 33.
			if ((axisStyles & AxisStyles.HideText) != 0)
				info.adjustedSize = 0;
			else if ((axisStyles & AxisStyles.Show2Levels) != 0)
				info.adjustedSize *= 2;
			if (!info.bEmbeddedScroll && info.scrollBarVisible)
			info.adjustedSize += 8;
			info.adjustedSize += info.nSeparation + Math.Abs(info.nGap) + Math.Abs(info.nTick) + info.sizeTitle;
			return info;
		}
		/// <summary>
		/// Integer percentage of rectangle 4's height (horizontal axis) or width. Example: 200 at
		/// 30% gives 60, so a 90-wide label is cut to 60. An empty rectangle asks the ambient to
		/// repaint.
		/// </summary>
		void ClipLabels(Rectangle[] plotRectangle, ref AxisPaintInfo info)
		{
			if (maxSizePercentage == 100)
				return;
			Rectangle rect = plotRectangle[4];
			int width;
			if (info.bHorz)
				width = rect.Height;
			else
				width = rect.Width;
			int temp = width * maxSizePercentage / 100;
			if (info.szLabel.Width > temp)
			{
				info.szLabel.Width = temp;
				info.clipped = (axisStyles & AxisStyles.NotClipped) == 0;
			}
			if (rect.IsEmpty && Ambient != null)
				Ambient.Repaint(repaintFlags);
		}

		/// <summary>
		/// Without scrolling, or when the scale uses X data, the range is minValue to maxValue as
		/// is. Otherwise the range spans exactly m_pointCount units: with AutoScale and 10 points
		/// it runs 0.5 to 10.5, and Inverted swaps the ends.
		/// </summary>
		internal void ApplyScaleRange(ScaleInfoBase scaleInfo)
		{
			if (!IsScrollEnabled() || scaleInfo.m_bUseXData)
			{
				scaleMin = minValue;
				scaleMax = maxValue;
				return;
			}
			if (!AutoScale)
				scaleMin = minValue;
			else
				scaleMin = 1;
			scaleMin -= 0.5;  // pull back in in the axis so that first value does not lie on the axis
			scaleMax = scaleMin + scaleInfo.m_pointCount;
			if ((axisStyles & AxisStyles.Inverted) != 0)
				AdornmentPainter.Swap(ref scaleMin, ref scaleMax);
		}

		/// <summary>
		/// Returns false when scaleMin is double.MaxValue, when Hide is set, or when scaleMax
		/// equals the negative literal.
		/// </summary>
		bool HasValidRange()
		{
			if (scaleMin == double.MaxValue)
				return false;
			if ((this.axisStyles & AxisStyles.Hide) != 0)
				return false;
			return scaleMax != -1.79769313486231e+308;
		}

		/// <summary>
		/// A scaleMin of double.MaxValue gives false before any other test.
		/// </summary>
		bool IsRangeUnset()
		{
			if (scaleMin == double.MaxValue)
				return false;
			if (scaleMin == -1.79769313486231e+308)
				return true;
			return scaleMin > scaleMax;
		}

		//! Checks whether this is a horizontal axis
		protected internal bool IsHorizontal(ScaleInfoBase scaleInfo)
		{
            // The result flips when the scale's m_bHorizontal is set.
            if (scaleInfo.m_bHorizontal)
                return this.isVertical;
            else
                return !this.isVertical;
		}

		bool ShouldScrollLabels(bool useXData)
		{
			return !useXData && IsScrollEnabled();
		}

		bool IsScrollEnabled()
		{
			// Scrolling applies only to the non-vertical primary axis (index 0).
			return !isVertical && IsPrimary();
		}

		bool IsFarSide(ScaleInfoBase scaleInfo)
		{
			bool far = position == AxisPosition.Far;
			if (!IsHorizontal(scaleInfo) && scaleInfo.m_zSig < 0)
				far = !far;
			return far;
		}

		//! Returns whether this is the Y axis
		protected internal bool IsY()
		{
			return this.isVertical;
		}

		//! Returns whether this is the '0' Index (main) axis
		bool IsPrimary()
		{
			return this.index == 0;
		}

		internal virtual Pane GetPane()
		{
			return null;
		}

		internal int Index
		{
			get {	return index; }
		}

		/// <summary>
		/// Needs a range strictly crossing zero: -5..20 returns true, 0..20 returns false.
		/// </summary>
		internal bool ShouldBreakZero()
		{
			if ((this.axisStyles & AxisStyles.BreakZero) != 0)
			{

				double min;
				double max;
				this.GetOrderedRange(out min, out max, true);
				if (min < 0)
				{
					return max > 0;
				}
			}
			return false;
		}


		#endregion
		#region Internal and private properties
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public double StepCore
		{
			get { return majorStep; }
		}
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public Drawing.Rectangle DrawingArea
		{
			get { return axisRect; }
		}

		internal bool IsAutoStep
		{
			// A zero or negative majorStep means automatic stepping; CurrentStep uses its
			// magnitude.
			get { return majorStep <= 0; }
		}

		internal double CurrentStep
		{
			get { return Math.Abs(majorStep); }
		}

		bool UsesGalleryScale(ScaleInfoBase scaleInfo)
		{
			if ((scaleInfo.m_dwTypeProp & GalleryProp.Axis) == 0)
				return false;
			if (scaleInfo.IsStyle(ChartStyles.AllowScroll) || isZoomed)
				return scrollPixelsPerUnit != 0.0;
			return false;
		}

		#region internal properties

		internal bool Zoomed
		{
			get { return isZoomed; }
		}

		internal bool CalculateScrollFromMinMax
		{
			get { return calculateFromMinMax; }
		}

		#endregion

		#endregion

		#region Methods

		/// <summary>
		/// Rounds toward zero with tolerance: floor for positive values, ceiling for negative.
		/// </summary>
		internal void RoundStep()
		{
			if (pixelsPerUnit > 0)
				pixelsPerUnit = GeometryHelper.FloorWithTolerance(pixelsPerUnit);
			else
				pixelsPerUnit = GeometryHelper.CeilingWithTolerance(pixelsPerUnit);
		}

		/// <summary>
		/// Counts scroll units in GetMinStep steps. A length of zero or less after margins zeroes
		/// both values; a zero step leaves them unchanged. Example, with ToLogScale leaving values
		/// unchanged: scale 0..100, view 20..50, step 10 gives position 2 and size 2 + 5 = 7.
		/// </summary>
		void UpdateScrollRange(ScaleInfoBase scaleInfo, int physicalLength, bool applyMargins)
		{
			double  dStep;
			int oldExtent;

			if (applyMargins)
				physicalLength -= marginBefore + marginAfter;
			if (physicalLength <= 0)
			{
				scrollPosition = scrollSize = 0;
				return;
			}
			dStep = GetMinStep();
			if (dStep == 0)
				return;
			oldExtent = scrollSize;
			if (calculateFromMinMax)
			{
				scrollPosition = (int)GeometryHelper.FloorWithTolerance(Math.Abs((minViewValue - ToLogScale(scaleMin)) / ToLogScale(dStep)));
				scrollSize = scrollPosition + (int)GeometryHelper.CeilingWithTolerance(Math.Abs(ToLogScale(scaleMax) - maxViewValue) / ToLogScale(dStep));
				// Pixels per view unit, after taking 8 pixels off the length.
				scrollPixelsPerUnit = (physicalLength - 8) / Math.Abs(maxViewValue - minViewValue);
			}
			else
			{
				scrollSize = CountVisibleLabels(scaleInfo, physicalLength, dStep);
				scrollPosition = Math.Min(scrollPosition, scrollSize);
			}
			// A repaint happens only when the extent switches between zero and non-zero.
			if ((scrollSize != 0) != (oldExtent != 0))
				Repaint(repaintFlags);
		}

		/// <summary>
		/// Reverses UpdateScrollRange. With scale 0..100, step 10, size 7 and position 2, the view
		/// becomes 20..50. The step is negated when scaleMin &gt; scaleMax so the view moves in the
		/// scale's direction.
		/// </summary>
		void ComputeScrollPosition(ScaleInfoBase scaleInfo)
		{
			double scaleIncrement;

			scaleIncrement = GetMinStep();
			if (scaleMin > scaleMax)
				scaleIncrement = -scaleIncrement;
			if (scaleIncrement == 0)
			{
				minViewValue = ToLogScale(scaleMin);
				maxViewValue = ToLogScale(scaleMax);
				return;
			}
			minViewValue = ToLogScale(scaleMin) + scrollPosition * ToLogScale(scaleIncrement);
			maxViewValue = ToLogScale(scaleMax) - (scrollSize - scrollPosition) * ToLogScale(scaleIncrement);
			// Data is moved to the truncated offset of minViewValue from scaleMin.
			if (ShouldScrollLabels(scaleInfo.m_bUseXData))
				scaleInfo.ScrollDataTo((int)(minViewValue - scaleMin));
		}

		/// <summary>
		/// Uses the minor step if it is non-zero, otherwise the major step; both zero returns 0,
		/// which the scroll methods treat as "no stepping".
		/// </summary>
		double GetMinStep()
		{
			double dStep = Math.Abs(minorStep);
			if (dStep == 0)
				dStep = Math.Abs(majorStep);
			return dStep;
		}

		//! Calculates axis info.
        internal void Recalculate(ScaleInfoBase scaleInfo, int physicalLength, bool applyMargins)
		{
			// The order matters: the position is computed from the extent just set.
			UpdateScrollRange(scaleInfo, physicalLength, applyMargins);
			ComputeScrollPosition(scaleInfo);
		}

		/// <summary>
		/// Unlike ComputeScrollPosition's zero-step branch, this copies scaleMin and scaleMax
		/// without passing them through ToLogScale.
		/// </summary>
		void ResetScrollBounds()
		{
			maxViewValue = scaleMax;
			minViewValue = scaleMin;
		}

		#endregion

	}
}
