namespace DravoTec.WinForms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing.Text;
	using System.Drawing.Drawing2D;

	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Internal.Highlight;

	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
	{
		internal Axis(bool vertical, bool primary)
		{
			isVertical = vertical;
			valueFormat = new ValueFormat(Ambient);
			scaleUnit = labelValue = 1.0;
			axisStyles = AxisStyles.Default;
			scaleMin = minValue = double.MaxValue;
			scaleMax = maxValue = double.MinValue;
			pixelsPerUnit = 1.0;
			separation = 4;
			position = primary ? AxisPosition.Near : AxisPosition.Far;
			ambientFont = default(AmbientFont);
			axisLine = new Line(ElementColor.AxisLine);
			index = -1;
			lineSpacing = 1.5;
			contextValue = double.NaN;
			maxSizePercentage = 100;
			labelTrimming = StringTrimming.None;
		}

		///<summary>
		///Gets or sets a custom step for each tick of the current axis.
		///</summary>
		///<remarks>
		///<para>Use this property to specify a custom distance for each tick.</para>
		///<example>[C#]
		///In the following example we override this property so that the axis ticks are placed at 1, 10, 25 and 90:
		///<code lang="C#">
		///double [] custSteps = { 1.0, 10.0, 25.0, 90.0 };
		///axisY.CustomSteps = custSteps;    
		///</code>
		///</example>
		///<seealso href="CFX3014056">Customizing Ticks Placement</seealso>
		///</remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public double[] CustomSteps
		{
			get { return customStepValues; }
			set
			{
				if (value == null)
					customStepValues = null;
				else
				{
					customStepValues = new double[value.Length];
					value.CopyTo(customStepValues, 0);
				}
				Repaint(RepaintFlags.AxisMinMax);
			}
		}

		///<summary>
		///Gets or sets the line spacing used for the labels of this axis.
		///</summary>
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public double LineSpacing
		{
			get { return lineSpacing; }
			set
			{
				lineSpacing = value;
				Repaint(repaintFlags | RepaintFlags.MarginChanged);
			}
		}

		///<summary>
		///Gets or sets the maximum size, in percent, available to this axis.
		///</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public int MaxSizePercentage
		{
			get { return maxSizePercentage; }
			set
			{
				maxSizePercentage = value;
				Repaint(repaintFlags | RepaintFlags.MarginChanged);
			}
		}

		///<summary>
		///Gets or sets how to display the label when trimming occurs.
		///</summary>
		///<seealso href="CFX3012468">Controlling Label Placements And Sizes</seealso>
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public StringTrimming LabelTrimming
		{
			get { return labelTrimming; }
			set
			{
				labelTrimming = value;
				Repaint(RepaintFlags.MarginChanged);
			}
		}

		///<summary>
		///Gets the collection of custom grid lines of this axis.
		///</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor ("DravoTec.Designer.CfxCollectionEditor,DravoTec.Designer, Version=7.0.5764.29669", typeof(System.Drawing.Design.UITypeEditor))]
		[EldevexDescription("Axis.CustomGridLines")]
		public CustomGridLineCollection CustomGridLines
		{
			get
			{
				if (customGridLines == null)
					customGridLines = new CustomGridLineCollection(Ambient, this);
				return customGridLines;
			}
		}

		///<summary>
		///Gets the collection of sections of this axis.
		///</summary>
		[Editor ("DravoTec.Designer.CfxCollectionEditor,DravoTec.Designer, Version=7.0.5764.29669", typeof(System.Drawing.Design.UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[EldevexDescription("Axis.Sections")]
		public AxisSectionCollection Sections
		{
			get
			{
				if (sections == null)
					sections = new AxisSectionCollection(Ambient, this);
				return sections;
			}
		}

		///<summary>
		///Sets the range of values that is visible on this axis.
		///</summary>
		public void SetScrollView(double min, double max)
		{
			Ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
			ScaleInfoBase scaleInfo = Ambient.ScaleInfo;
			if (ShouldScrollLabels(scaleInfo.m_bUseXData))
			{
				min -= 0.5;
				max += 0.5;
			}
			if (scaleMin > scaleMax)
			{
				min = Math.Min(min, scaleMin);
				max = Math.Max(max, scaleMax);
				if (min <= max)
					return;
			}
			else
			{
				min = Math.Max(min, scaleMin);
				max = Math.Min(max, scaleMax);
				if (min >= max)
					return;
			}
			minViewValue = ToLogScale(min);
			maxViewValue = ToLogScale(max);
			scrollPixelsPerUnit = 0;
			calculateFromMinMax = true;
			RepaintFlags flags = RepaintFlags.AxisMinMax;
			if (IsScrollEnabled() && ((ILegendItemCollection)this).ShowInLegend)
				flags |= RepaintFlags.Legend;
			Repaint(flags);
		}

		///<summary>
		///Gets the range of values that is visible on this axis.
		///</summary>
		public void GetScrollView(out double min, out double max)
		{
			GetOrderedRange(out min, out max, false);
			if (!isVertical && !Ambient.ScaleInfo.UseXData)
			{
				min = min + 0.5;
				max = max - 0.5;
			}
		}

		///<summary>
		///Zooms this axis to the specified range of values.
		///</summary>
		public void Zoom(double min, double max)
		{
			if (!isZoomed)
			{
				isZoomed = true;
				pixelsPerUnitBeforeZoom = scrollPixelsPerUnit;
			}
			SetScrollView(min, max);
			AdjustScaleRange();
		}

		///<summary>
		///Restores this axis to the state it had before zooming.
		///</summary>
		public void ZoomOff()
		{
			if (!isZoomed)
				return;
			scrollPixelsPerUnit = pixelsPerUnitBeforeZoom;
			isZoomed = false;
			RepaintFlags flags = RepaintFlags.Zoom | RepaintFlags.AxisMinMax;
			if (IsScrollEnabled())
				flags |= RepaintFlags.Scrollbar;
			Repaint(flags);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont() { return !ambientFont.IsFromAmbient; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeLabelAngle() { return labelAngle != 0 && !HasStyle(AxisStyles.AutoLabelLayout); }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeStaggered() { return Staggered && !HasStyle(AxisStyles.AutoLabelLayout); }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeSections()
		{
			if (sections == null || sections.Count <= 0)
				return false;
			if (Ambient == null)
				return true;
			return !Ambient.HasExtensions;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeCustomGridLines()
		{
			if (customGridLines == null || customGridLines.Count == 0)
				return false;
			if (Ambient == null)
				return true;
			return !Ambient.HasExtensions;
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			FileContents contents = (FileContents)persist.FileContents;
			AxisStyles previousStyles = axisStyles;
			persist.Serialize("Index", ref index, index);

			if ((contents & FileContents.General) != 0)
			{
				axisStyles = (AxisStyles)persist.Serialize("Style", axisStyles, AxisStyles.Default);
				if (((int)persist.Flags & 2) != 0)
				{
					uint bits = (uint)axisStyles;
					bits = LayoutHelper.SerializeStyleBit(persist, "AutoScale", bits, 4096u, true, true);
					bits = LayoutHelper.SerializeStyleBit(persist, "Notify", bits, 2u, false, true);
					bits = LayoutHelper.SerializeStyleBit(persist, "Visible", bits, 64u, true, false);
					bits = LayoutHelper.SerializeStyleBit(persist, "ForceZero", bits, 8192u, true, true);
					bits = LayoutHelper.SerializeStyleBit(persist, "Staggered", bits, 4u, false, true);
					bits = LayoutHelper.SerializeStyleBit(persist, "Inverted", bits, 262144u, false, true);
					axisStyles = (AxisStyles)bits;
				}
				valueFormat = (ValueFormat)persist.Serialize("LabelsFormat", valueFormat, "ValueFormat", ObjFlags.None);
				altValueFormat = (ValueFormat)persist.Serialize("DataFormat", altValueFormat, "ValueFormat", ObjFlags.None);
				persist.Serialize("LogBase", ref logBase, 0.0);
				persist.Serialize("LabelAngle", ref labelAngle, (short)0);
				SerializeSectionBase(persist);
				persist.Serialize("FirstLabel", ref firstLabel, 0);
				axisLine = (Line)persist.Serialize("Line", axisLine, "Line", ObjFlags.Existing);
				position = (AxisPosition)persist.Serialize("Position", position, IsPrimary() ? AxisPosition.Near : AxisPosition.Far);
				persist.Serialize("Separation", ref separation, 4);
				persist.Serialize("LineSpacing", ref lineSpacing, 1.5);
				if (persist.FileVersion >= 5)
				{
					persist.Serialize("MaxSizePercentage", ref maxSizePercentage, 100);
					labelTrimming = (StringTrimming)persist.Serialize("LabelTrimming", labelTrimming, StringTrimming.None);
				}
			}

			if ((contents & FileContents.Text) != 0)
			{
				labelCollection = (ILabelCollection)persist.Serialize("Labels", labelCollection, "LabelCollection", ObjFlags.Collection);
				keyLabelCollection = (ILabelCollection)persist.Serialize("KeyLabels", keyLabelCollection, "LabelCollection", ObjFlags.Collection);
				if (!saving)
				{
					if (labelCollection != null)
						((LabelCollection)labelCollection).UseData = IsScrollEnabled();
					if (keyLabelCollection != null)
						((LabelCollection)keyLabelCollection).UseData = IsScrollEnabled();
				}
			}

			if ((contents & FileContents.Fonts) != 0)
				ambientFont.Serialize("Font", persist);

			if ((contents & FileContents.Scale) != 0)
			{
				if ((axisStyles & AxisStyles.AutoScale) != 0)
				{
					persist.Serialize("Min", ref minValue, minValue);
					persist.Serialize("Max", ref maxValue, maxValue);
				}
				else
				{
					persist.Serialize("Min", ref minValue, double.MaxValue);
					persist.Serialize("Max", ref maxValue, double.MinValue);
				}
				persist.Serialize("Step", ref majorStep, majorStep >= 0 ? 0.0 : majorStep);
				persist.Serialize("MinorStep", ref minorStep, minorStep >= 0 ? 0.0 : minorStep);
				persist.Serialize("ScaleUnit", ref scaleUnit, 1.0);
				persist.Serialize("LabelValue", ref labelValue, 1.0);
				persist.Serialize("PixelsPerUnit", ref scrollPixelsPerUnit, 0.0);
				if (!saving && customStepValues == null && ((int)persist.Flags & 2) != 0)
					customStepValues = new double[0];
				customStepValues = (double[])persist.Serialize("CustomSteps", customStepValues, string.Empty, ObjFlags.Array);
				if (customStepValues != null && customStepValues.Length == 0)
					customStepValues = null;
			}
			else if (!saving)
			{
				axisStyles &= ~AxisStyles.Hide;
				axisStyles |= previousStyles & AxisStyles.Hide;
			}

			if ((contents & FileContents.ScrollZoomInfo) != 0)
			{
				persist.Serialize("ScrollPosition", ref scrollPosition, 0);
				persist.Serialize("Zoomed", ref isZoomed, false);
				persist.Serialize("PixelsPerUnitBeforeZoom", ref pixelsPerUnitBeforeZoom, 0.0);
			}

			if ((contents & FileContents.Titles) != 0)
				title = (Title)persist.Serialize("Title", title, "Title", ObjFlags.None);

			if ((contents & FileContents.AxisSections) != 0)
			{
				sections = (AxisSectionCollection)persist.Serialize("Sections", sections, "AxisSectionCollection", ObjFlags.Collection);
				if (!saving && sections != null)
					sections.Axis = this;
			}

			if (((FileContents)persist.FileContents & FileContents.CustomGridlines) != 0)
			{
				customGridLines = (CustomGridLineCollection)persist.Serialize("CustomGridlines", customGridLines, "CustomGridLineCollection", ObjFlags.Collection);
				if (!saving && customGridLines != null)
					customGridLines.Axis = this;
			}
		}

		void IDisposable.Dispose()
		{
			ClearLabels();
			DisposeSections();
			DisposeGridLines();
			LayoutHelper.SafeDispose(title);
			ambientFont.Dispose();
			LayoutHelper.SafeDispose(embeddedScrollBar);
			LayoutHelper.SafeDispose(title);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			SetAmbient(ambient);
			AmbientUtils.SetAmbient(customGridLines, ambient);
			AmbientUtils.SetAmbient(labelCollection, ambient);
			AmbientUtils.SetAmbient(keyLabelCollection, ambient);
			AmbientUtils.SetAmbient(title, ambient);
			AmbientUtils.SetAmbient(axisLine, ambient);
			AmbientUtils.SetAmbient(valueFormat, ambient);
			AmbientUtils.SetAmbient(altValueFormat, ambient);
			AmbientUtils.SetAmbient(sections, ambient);
			if (title != null)
				title.Owner = this;
		}

		void IRequiresIndex.SetIndex(int value)
		{
			index = value;
		}

		/// <summary>
		/// Determines whether specified style is set for this axis. Styles are combined with OR operation.
		/// </summary>
		/// <param name="styles">Styles to be checked in this axis.</param>
		/// <returns>The value indicating whether any of the specified style(s) is set.</returns>
		/// <seealso href="CFX3006199">Axis Styles</seealso>
		bool HasStyle(AxisStyles styles) { return ((axisStyles & styles) != 0); }

		/// <summary>
		/// Sets or clears specified style for this axis.
		/// </summary>
		/// <param name="styles">Styles to be modified in this axis.</param>
		/// <param name="enabled">Inidicates whether the specified style should be set or reset in this axis.</param>
		/// <seealso href="CFX3006199">Axis Styles</seealso>
		void SetStyle(AxisStyles styles, bool enabled)
		{
			if (enabled)
				axisStyles |= styles;
			else
				axisStyles = axisStyles & ~styles;
		}

		internal void DisposeGridLines()
		{
			if (customGridLines != null)
			{
				((IDisposable)customGridLines).Dispose();
				customGridLines = null;
			}
		}

		///<summary>
		///Gets or sets the minimum data value that may be displayed on this axis.
		///</summary>
		protected double MinValidated
		{
			get { return scaleMin; }
			set { scaleMin = value; }
		}

		///<summary>
		///Gets or sets the maximum data value that may be displayed on this axis.
		///</summary>
		protected double MaxValidated
		{
			get { return scaleMax; }
			set { scaleMax = value; }
		}

		///<summary>
		///Gets or sets the minimum value of the axis after ticks are applied.
		///</summary>
		protected double MinView
		{
			get { return minViewValue; }
			set { minViewValue = value; }
		}

		///<summary>
		///Gets or sets the maximum value of the axis after ticks are applied.
		///</summary>
		protected double MaxView
		{
			get { return maxViewValue; }
			set { maxViewValue = value; }
		}

		///<summary>
		///Gets or sets the pixels per unit value after ticks are applied.
		///</summary>
		///<seealso href="CFX3009310">Setting the Step Size (PixelsPerUnit Property)</seealso>  
		protected double CalculatedPixelsPerUnit
		{
			get { return pixelsPerUnit; }
			set { pixelsPerUnit = value; }
		}

		///<summary>
		///Gets the distance from the current axis to the pane's first pixel.
		///</summary>
		protected int PaneOffsetFromMin { get { return marginBefore; } }

		///<summary>
		///Sets the size of the scroll view of this axis.
		///</summary>
		protected void UpdateScrollSize(int value)
		{
			scrollSize = value;
		}

		internal void LayoutAxis(ScaleInfoBase scaleInfo, IGraphicsEx graphics, int width, int height, int marginStart, int marginEnd)
		{
			int size;
			ApplyScaleRange(scaleInfo);
			UpdateTitleDock(scaleInfo);
			UpdateScaleData(scaleInfo);
			SetMargins(marginStart, marginEnd);
			size = IsHorizontal(scaleInfo) ? width : height;
			size -= marginBefore + marginAfter;
			if (Visible)
			{
				CalculateStep(scaleInfo, graphics, size, false);
				Recalculate(scaleInfo, size, false);
			}
			else
			{
				ResetScrollBounds();
			}
			SetScaleFactor(size, false);
			if (HasScrollBar(scaleInfo))
				UpdateScrollBar(scaleInfo, size);
			scaleInfo.m_usedMargins = (UsedMargins)((int)scaleInfo.m_usedMargins | (int)repaintFlags);
		}

		void UpdateScaleData(ScaleInfoBase scaleInfo)
		{
			scaleData = CreateScaleData(scaleInfo, null);
		}

		internal AxisLabelFormatter CreateScaleData(ScaleInfoBase scaleInfo, IData data)
		{
			IDataArray dataArray;
			int count;

			if (customStepValues != null)
				return new SteppedScale(this, customStepValues);

			if (data != null)
			{
				dataArray = data.X;
				count = data.Points;
			}
			else
			{
				if (IsScrollEnabled() && !scaleInfo.m_bUseXData)
					dataArray = scaleInfo.m_data.X;
				else
					dataArray = null;
				count = Ambient.ScaleInfo.m_pointCount;
			}

			if (valueFormat.Format >= AxisFormat.Date)
			{
				ILabelCollection labels = GetLabels();
				if (labels.IsEmpty)
					return new DateScale(this, dataArray, count);
			}

			return new LabelScale(this, dataArray, count);
		}

		internal void SetOffset(double value)
		{
			minStep = value;
		}
	}
}
