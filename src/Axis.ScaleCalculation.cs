using System;
using System.ComponentModel;
using System.Drawing;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void CalculateStep(ScaleInfoBase scaleInfo, IGraphicsEx gx, int availableSpace, bool processPane)
		{
			double dStepNew;

			if (minorStep <= 0)
				minorStep = 0;

			if ((axisStyles & AxisStyles.Hide) != 0 || !IsAutoStep)
				return;

			if (!IsValidValue(scaleMin))
				return;

			if (logBase != 0)
			{
				majorStep = -Math.Pow(logBase, Math.Floor(ToLogScale(scaleMin)));
				return;
			}

			if (processPane)
			{
				availableSpace -= marginBefore + marginAfter;
			}

			if (scaleData == null)
				UpdateScaleData(scaleInfo);

			if (scaleData.IsEnabled() && !calculateFromMinMax)
			{
				if (!IsValidValue(maxValue) || !IsValidValue(minValue))
					return;
				dStepNew = maxValue - minValue;
			}
			else if (calculateFromMinMax)
				dStepNew = Math.Abs(maxViewValue - minViewValue);
			else
				dStepNew = Math.Abs(scaleMax - scaleMin);

			if (availableSpace < 0)
			{
				majorStep = -Math.Abs(dStepNew);
				return;
			}

			dStepNew = ComputeTickStep(scaleInfo, dStepNew, availableSpace);
			if (dStepNew == 0)
			{
				majorStep = 0;
				return;
			}

			Size szName;
			ILabelCollection labels = MeasureLabels(gx, false, out szName);
			bool hasLabels = !labels.IsEmpty;
			AxisStyles previousStyles = axisStyles;
			int previousAngle = labelAngle;

			if ((axisStyles & AxisStyles.AutoLabelLayout) != 0)
				ApplyLabelLayoutMode(LabelLayoutMode.Level0);

			LayoutSteps(scaleInfo, dStepNew, availableSpace, szName, hasLabels);

			if (!IsHorizontal(scaleInfo) || (axisStyles & AxisStyles.AutoLabelLayout) == 0 || !hasLabels)
				return;

			LabelLayoutMode bestMode = LabelLayoutMode.Level0;
			for (LabelLayoutMode mode = LabelLayoutMode.Level1; mode < LabelLayoutMode.Level4; mode++)
			{
				double previousSize = Math.Abs(majorStep);
				ApplyLabelLayoutMode(mode);
				LayoutSteps(scaleInfo, dStepNew, availableSpace, szName, hasLabels);
				if (Math.Abs(majorStep) < previousSize)
					bestMode = mode;
			}
			ApplyLabelLayoutMode(bestMode);
			LayoutSteps(scaleInfo, dStepNew, availableSpace, szName, hasLabels);

			if (axisStyles != previousStyles || previousAngle != labelAngle)
				Repaint(repaintFlags);
		}

		void LayoutSteps(ScaleInfoBase scaleInfo, double range, int availableSpace, Size szName, bool hasLabels)
		{
			int dFontX;
			int nDivider;
			bool horizontal = IsHorizontal(scaleInfo);

			dFontX = scaleInfo.LogicalToPhysical((int)Font.Size);

			if ((axisStyles & AxisStyles.Show2Levels) != 0 && !(scaleInfo.m_rotatedView && horizontal))
			{
				availableSpace *= 2; // show 2 scales
				dFontX /= 2;         // reserve second's scale width
			}

			szName.Width += dFontX;
			szName.Height = (int)(szName.Height * lineSpacing);

			if (labelAngle != 0)
				RotateSize(horizontal, ref szName, labelAngle);

			if (scaleInfo.m_rotatedView)
			{
				Point3D point3d = new Point3D();
				Point p1;
				Point p2;

				point3d.z = point3d.y = point3d.x = 0;
				p1 = scaleInfo.m_engine3D.Project(ref point3d);

				if (horizontal)
					point3d.x = availableSpace;
				else
					point3d.y = availableSpace;

				p2 = scaleInfo.m_engine3D.Project(ref point3d);
				nDivider = Math.Abs(p2.X - p1.X) / szName.Width;

				if (!horizontal || (axisStyles & AxisStyles.RotateText) == 0)
					nDivider = Math.Max(Math.Abs(p2.Y - p1.Y) / szName.Height, nDivider);
			}
			else
			{
				nDivider = availableSpace / (horizontal ? szName.Width : szName.Height);
			}

			double step = Math.Abs(range / Math.Max(nDivider, 1));
			step = Math.Max(step, minStep);
			double labelStep = step;

			if (!hasLabels && (axisStyles & AxisStyles.RoundStep) != 0)
				scaleData.ComputeMajorStep(range, ref labelStep, ref step);

			if (labelStep == 0)
			{
				minorStep = majorStep = -1;
				return;
			}

			if (scaleUnit != 1)
				labelStep = GeometryHelper.CeilingWithTolerance(labelStep / scaleUnit) * scaleUnit;

			if (hasLabels || labelValue != 1)
				step = labelStep = GeometryHelper.CeilingWithTolerance(labelStep / labelValue) * labelValue;

			majorStep = -labelStep;
			if (minorStep <= 0)
				minorStep = -step;
		}

		internal RepaintFlags AffectedMargins { get { return repaintFlags; } }

		void ApplyLabelLayoutMode(LabelLayoutMode nLevel)
		{
			switch (nLevel)
			{
				case LabelLayoutMode.Level1:
					axisStyles |=  AxisStyles.Show2Levels;
					labelAngle = 0;
					break;

				case LabelLayoutMode.Level0:
					axisStyles &= ~AxisStyles.Show2Levels;
					labelAngle = 0;
					break;

				case LabelLayoutMode.Level2:
					axisStyles &= ~AxisStyles.Show2Levels;
					labelAngle = 45;
					break;

				case LabelLayoutMode.Level3:
					axisStyles &= ~AxisStyles.Show2Levels;
					labelAngle = 90;
					break;
			}
		}

		private void NormalizeRanges()
		{
			AdornmentPainter.Swap(ref minValue, ref maxValue);
			AdornmentPainter.Swap(ref scaleMin, ref scaleMax);
		}

		/// <summary>
		/// Compares the <see cref="Axis.Min"/> and <see cref="Axis.Max"/> properties against the value
		/// held in the specified argument. Increases the boundaries of the axis if
		/// required (default behavior of the <see cref="AutoScale"/> property).
		/// </summary>
		/// <param name="dValue">
		/// <para>The value against which <see cref="Axis.Min"/> and <see cref="Axis.Max"/>
		/// should be tested.</para>
		/// </param>
		/// <returns>
		/// <para><see langword="true"/> if <see cref="Axis.Min"/> and/or
		/// <see cref="Axis.Max"/> are updated; <see langword="false"/> otherwise.</para>
		/// </returns>
		internal bool ExpandRange(double dValue)
		{
			bool expanded = false;
			if ((axisStyles & AxisStyles.AutoScale) == 0 || DataValues.IsHiddenValue(dValue))
				return false;

			if ((axisStyles & AxisStyles.Inverted) != 0)
			{
				if (minValue < maxValue || minValue == double.MaxValue)
					NormalizeRanges();
				if (dValue < maxValue)
				{
					maxValue = dValue;
					expanded = true;
				}
				if (dValue > minValue)
				{
					minValue = dValue;
					expanded = true;
				}
			}
			else
			{
				if (dValue < minValue)
				{
					minValue = dValue;
					expanded = true;
				}
				if (dValue > maxValue)
				{
					maxValue = dValue;
					expanded = true;
				}
			}
			return expanded;
		}

		internal ValueFormat GetValueFormat()
		{
			return altValueFormat ?? valueFormat;
		}

		/// <summary>
		/// Gets the range shown by the axis (see <see cref="GetOrderedRange"/>).
		/// </summary>
		internal void GetRange(out double min, out double max, bool includeInverted)
		{
			GetOrderedRange(out min, out max, includeInverted);
		}

		/// <summary>
		/// Accesses the actual minimum and maximum values of the axis.
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <param name="includeInverted"></param>
		internal void GetOrderedRange(out double min, out double max,  bool includeInverted)
		{
			if (!includeInverted)
			{
				min = minViewValue;
				max = maxViewValue;
				return;
			}
			if (minViewValue < maxViewValue)
			{
				min = FromLogScale(minViewValue);
				max = FromLogScale(maxViewValue);
			}
			else
			{
				//swap
				min = FromLogScale(maxViewValue);
				max = FromLogScale(minViewValue);
			}
		}

		/// <summary>
		/// Adjusts current values to available space
		/// </summary>
		/// <param name="availableSpace">length of the widest axis</param>
		/// <param name="processPane">TRUE to exclude the axis margins from the available space</param>
		void SetScaleFactor(int availableSpace, bool processPane)
		{
			if (processPane == true)
				availableSpace -= marginBefore + marginAfter;
			if (scaleMin == double.MaxValue || maxViewValue == minViewValue)
				pixelsPerUnit = 1;
			else
				pixelsPerUnit = availableSpace / (maxViewValue - minViewValue);
		}

		/// <summary>
		/// Converts a value into a pixel position, applying the logarithmic scale if requested.
		/// </summary>
		/// <param name="scaleInfo"></param>
		protected internal virtual int ValueToPixel(ScaleInfoBase scaleInfo, double dValue)
		{
			var value = (this.ToLogScale(dValue) - minViewValue) * pixelsPerUnit + .5;
			if (value > (1 << 30) - 1)
				value = (1 << 30) - 1;
			else if (value < -1 << 30)
				value = -1 << 30;
			value += marginBefore;
			if (isVertical)
				return scaleInfo.m_minYPix + scaleInfo.m_ySign * (int)value;
			return scaleInfo.m_minXPix + scaleInfo.m_xSign * (int)value;
		}

		/// <summary>
		/// Converts Pixel value into Value based on current scroll and zoom factors.
		/// </summary>
		/// <param name="scaleInfo"></param>
		/// <param name="xyPixel"></param>
		/// <returns>Value</returns>
		protected internal virtual double PixelToValue(ScaleInfoBase scaleInfo, int xyPixel)
		{
			double val;
			if (isVertical == true)
				val = (xyPixel - scaleInfo.m_minYPix - scaleInfo.m_ySign * marginBefore) / (pixelsPerUnit * scaleInfo.m_ySign) + minViewValue;
			else
				val = (xyPixel - scaleInfo.m_minXPix + scaleInfo.m_ySign * marginBefore) / (pixelsPerUnit * scaleInfo.m_xSign) + minViewValue;
			return FromLogScale(val);
		}

		/// <summary>
		/// Converts from transformed scale to Real value si display
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		internal double FromLogScale(double value)
		{
			if (this.logBase != 0.0)
			{
				if (logBase == Math.E)
					return Math.Exp(value);
				return Math.Pow(logBase, value);
			}
			return value;
		}

		/// <summary>
		/// Converts Value from real scale to transformed (n-th base)
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		internal double ToLogScale(double value)
		{
			if (logBase != 0.0)
			{
				if (value <= 0)
					return -valueFormat.Decimals;
				if (logBase == 10.0)
					return Math.Log10(value);
				else if (logBase == Math.E)
					return Math.Log(value);
				else
					return AdornmentPainter.Log(value, logBase);
			}
			return value;
		}

		internal void ApplyAffectedMargins(ScaleInfoBase scaleInfo)
		{
			bool horizontal = IsHorizontal(scaleInfo);
			if (IsFarSide(scaleInfo))
				repaintFlags = horizontal ? RepaintFlags.TopMargin : RepaintFlags.RightMargin;
			else
				repaintFlags = horizontal ? RepaintFlags.BottomMargin : RepaintFlags.LeftMargin;

			valueFormat.AffectedMargins = repaintFlags;
			if (altValueFormat != null)
				altValueFormat.AffectedMargins = repaintFlags;
		}

		private void SetMargins(int marginBeforeValue, int marginAfterValue)
		{
			marginBefore = marginBeforeValue;
			marginAfter = marginAfterValue;
		}

		internal void PaintAxis(ScaleInfoBase scaleInfo, IGraphicsEx gx, ref Rectangle availableRect, RepaintFlags flags)
		{
			ApplyAffectedMargins(scaleInfo);
			if ((repaintFlags & flags) != 0)
			{
				ApplyScaleRange(scaleInfo);
				AdornmentPainter.RemoveMargin(ref availableRect, repaintFlags, MeasureSize(scaleInfo, gx));

				if (customGridLines != null)
					customGridLines.MeasureLabelBounds(scaleInfo, this, flags, ref availableRect, gx);
			}
		}

		void RepaintLabels()
		{
			Repaint(repaintFlags | RepaintFlags.AffectsLayoutBounds | RepaintFlags.AffectsAxesWidthAdjustment);
		}

		internal int MeasureSize(ScaleInfoBase scaleInfo, IGraphicsEx gx)
		{
			if (!HasValidRange())
				return 0;

			Rectangle [] margins = scaleInfo.GetMarginsArray();
			var r = BuildPaintInfo(scaleInfo, gx, scaleInfo.IsFlag(AttributesFlags.Show3D), margins);
			return r.adjustedSize;
		}

		/// <summary>
		/// Returns collection of labels to be placed by this axis.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public ILabelCollection GetLabels()
		{
			if ((axisStyles & AxisStyles.IgnoreLabels) != 0)
			{
				return EmptyLabelCollection.GetInstance();
			}
			ILabelCollection labels = keyLabelCollection;
			if (labels == null || labels.IsEmpty)
				labels = labelCollection;
			if (labels == null)
				labels = EmptyLabelCollection.GetInstance();
			return labels;
		}

		/// <summary>
		/// Calculates layout extent in horizontal and vertical dimensions
		/// for the labels of this axis.
		/// </summary>
		/// <param name="gx"></param>
		/// <param name="horz"></param>
		/// <param name="size">Corrected size of the labels</param>
		/// <returns>Collection of labels, also outputs new size of axis</returns>
		private ILabelCollection MeasureLabels(IGraphicsEx gx, bool horz, out Size size)
		{
			ILabelCollection labels = this.GetLabels();
			Size extent;
			bool bStagger;
			if (labels.IsEmpty == false)
			{
				extent = labels.GetTextExtent(gx, Font, true, out bStagger);
			}
			else
			{
				extent = MeasureLabels(gx, Font, horz);
			}
			size = new System.Drawing.Size(extent.Width + 2, extent.Height + 1);
			return labels;
		}

		/// <summary>
		/// Measures the text of a value formatted with the given format.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="fallback"></param>
		/// <param name="format"></param>
		/// <returns></returns>
		Size MeasureValue(IGraphicsEx gx, Font font, double value, double fallback, ValueFormat format)
		{
			if (!IsValidValue(value))
				value = fallback;
			if (!IsValidValue(value))
				return new Size(0, 0);

			String str = format.FormatNumber(value * labelValue / scaleUnit);
			SizeF sz = gx.MeasureString(str, font);
			return sz.ToSize();
		}
	}
}
