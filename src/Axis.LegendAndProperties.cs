/*
 * Exposes the axis's point labels to the legend through ILegendItemCollection and defines the
 * axis's public scale, label, scroll and style properties. Legend drawing calls BeforeLoop to set
 * a painter's first, last and current point and its step direction, then calls NextItem until it
 * returns false; each call advances one point and picks text from labels, shared X values, key
 * labels or a numbered mask. GetTextExtent measures text in the same order of preference. Setters
 * mostly store a value and call Repaint with flags, and the label collections and value format are
 * created on first read.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using DravoTec.WinForms.Internal.Design;

namespace DravoTec.WinForms
{
	public abstract partial class Axis : AxisSectionBase, IPersistable
		, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack
		, IHighlightObject
		, IRequiresAmbient
		, IRequiresIndex
		, IDisposable
	{
		bool ILegendItemCollection.ShowInLegend
		{
			get 
			{
				// A custom legend hides these items. Single-series or each-bar galleries always
				// list them, and otherwise they are listed only when key labels exist.
				if ((this.Ambient.ScaleInfo.m_dwTypeProp & GalleryProp.CustomLegend) != 0)
					return false;
				if ((this.Ambient.ScaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0
					|| this.Ambient.ScaleInfo.IsFlag(AttributesFlags.EachBar))
					return true;
				return this.keyLabelCollection != null && this.keyLabelCollection.Count > 0; 
			}
		}
		/// <summary>
		/// Counts legend entries for the visible marks, leaving out empty labels when the
		/// collection has any.
		/// </summary>
		int ILegendItemCollection.CountVisible()
		{
			bool hasEmpty = this.labelCollection != null && this.labelCollection.CountNotEmpty != this.labelCollection.Count;

			if (hasEmpty)
			{
				// Only part of the points is visible, so the count starts at m_nNumMark and loses
				// one for each empty label from scrollPosition onward. For example, 5 marks with
				// two empty labels among those checked gives 3.
				if (this.Ambient.ScaleInfo.m_nNumMark != this.Ambient.ScaleInfo.m_pointCount)
				{
					int count = this.Ambient.ScaleInfo.m_nNumMark;
					for (int i = 0; i <= this.Ambient.ScaleInfo.m_nNumMark; i++)
					{
						if (this.labelCollection[scrollPosition + i].Length == 0)
							count--;
					}
					return count;
				}
				// Every point is visible, so the collection's count of non-empty labels is the
				// answer.
				return this.labelCollection.CountNotEmpty;
			}

			// There are no labels, or none is empty, so every visible mark makes one entry.
			return this.Ambient.ScaleInfo.m_nNumMark;
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get 
			{
				return this.HasKeyLegends;
			}
		}
		bool HasLegends
		{
			get
			{
				return this.labelCollection != null && this.labelCollection.Count > 0;
			}
		}
		bool HasKeyLegends
		{
			get 
			{
				return keyLabelCollection != null ? keyLabelCollection.Count > 0 : false;
			}
		}

		/// <summary>
		/// X values can serve as legend text only when they exist and are shared by the series.
		/// </summary>
		private static bool HasSharedXData(ScaleInfoBase scaleInfo)
		{
			return scaleInfo.m_data.X.HasData && scaleInfo.m_data.X.Shared;
		}

		bool ILegendItemCollection.DrawLine(PaintMarkBase painter)
		{
			// A line sample is drawn only for pen-based galleries, and never in 3D.
			return (painter.m_dwTypeProp & GalleryProp.NeedPen) != 0 && !painter.IsFlag(AttributesFlags.Show3D);
		}
		void ILegendItemCollection.BeforeLoop(PaintMarkBase painter, bool inverted, bool visibleOnly, ref bool flag)
		{
			// Sets the point range and step direction that NextItem walks. For example,
			// visibleOnly with scroll position 10 and 5 marks gives first 10 and last 14. Inverted
			// then swaps them to first 14 and last 10 with sign -1.
			if (visibleOnly)
			{
				painter.m_firstPoint = painter.m_scaleInfo.m_nScrollPos;
				painter.m_lastPoint = painter.m_firstPoint + painter.m_scaleInfo.m_nNumMark - 1;
			}
			else
			{
				painter.m_firstPoint = 0;
				painter.m_lastPoint = painter.m_scaleInfo.m_pointCount - 1;
			}

			if (inverted)
			{
				painter.m_pointSign = -1;
				AdornmentPainter.Swap(ref painter.m_firstPoint, ref painter.m_lastPoint);
			}
			else
				painter.m_pointSign = 1;
			// The current point starts one step before the first, because NextItem advances before
			// reading. In the inverted example it starts at 15, so the first item is point 14.
			painter.m_currentPoint = painter.m_firstPoint - painter.m_pointSign;
		}
		void ILegendItemCollection.AfterLoop(PaintMarkBase painter)
		{
		}
		bool ILegendItemCollection.NextItem(PaintMarkBase painter, bool reserved, out string keyText, out string text, out ILegendBoxItem item, out int index)
		{
			text = keyText = null;
			item = null;
			index = -1;
			// The walk ends once the last point has been returned, so each point in the range is
			// produced exactly once.
			if (painter.m_currentPoint == painter.m_lastPoint)
				return false;
			painter.m_currentPoint += painter.m_pointSign;
			index = painter.m_currentPoint;
			// The point is selected and its GDI objects are built before the marker is adjusted,
			// so the painter's attributes belong to this point.
			painter.SelectPoint(-1, painter.m_currentPoint, false);
			painter.CreateGDIObjects(false);
			// Galleries without markers, and 3D galleries other than scatter, show a rectangle in
			// the legend.
			if ((painter.m_dwTypeProp & GalleryProp.Marker) == 0
				|| (painter.IsFlag(AttributesFlags.Show3D)
				&& painter.m_attributesThis.gallery != Gallery.Scatter))
				painter.m_attributesThis.markerShape = MarkerShape.Rect;
			// Text comes from labels first, else from formatted shared X values. Key labels fill
			// keyText and also stand in for missing text.
			if (HasLegends)
			{
				text = this.labelCollection[painter.m_currentPoint];
			}
			else if (HasSharedXData(painter.m_scaleInfo))
			{
				text = GetValueFormat().FormatNumber(painter.m_scaleInfo.m_data.X[painter.m_currentPoint]);
			}
			if (this.HasKeyLegends)
				keyText = this.keyLabelCollection[painter.m_currentPoint];
			if (text == null)
				text = keyText;
			// With no text at all, the 1-based point number fills the localized mask. Point 0
			// becomes 1, and keyText becomes "1" if still unset.
			if (text == null)
			{
				string mask = Ambient.GetStringFromTable("LegMask.Values");
				System.Globalization.CultureInfo culture = Ambient.Culture;
				text = string.Format(culture, mask, painter.m_currentPoint + 1); 
				if (keyText == null)
					keyText = (painter.m_currentPoint + 1).ToString(culture);
			}
			return true;
		}
		System.Drawing.Size ILegendItemCollection.GetTextExtent(IGraphicsEx graphics, System.Drawing.Font font, out bool uniform, out System.Drawing.Size keySize)
		{
			// The key column is measured from key labels. It is empty when labels or shared X
			// values supply the text, and otherwise it is sized for the integer part of scaleMax
			// (12.7 measures "12").
			if( this.HasKeyLegends)
				keySize = this.keyLabelCollection.GetTextExtent(graphics, font, true, out uniform);
			else if (this.HasLegends || HasSharedXData(this.Ambient.ScaleInfo))
				keySize = Size.Empty;
			else
			{
				uniform = true;
				string maxText = ((int)this.scaleMax).ToString(Ambient.Culture);
				keySize = graphics.MeasureString(maxText, font).ToSize();
			}

			// Labels decide the returned size and overwrite uniform; shared X values are measured
			// per label and are not uniform.
			if( this.HasLegends)
				return this.labelCollection.GetTextExtent(graphics, font, true, out uniform);

			if (HasSharedXData(this.Ambient.ScaleInfo))
			{
				uniform = false;
				return this.MeasureLabels(graphics, font, true);
			}
			// The numbered fallback is sized by formatting the mask with the largest scale value,
			// as the widest number NextItem could produce.
			uniform = true;
			string mask = Ambient.GetStringFromTable("LegMask.Values");
			string valueText = string.Format(Ambient.Culture, mask, (int)this.scaleMax);
			return graphics.MeasureString(valueText, font).ToSize();
		}

		bool ILegendItemCollection.GetHighlightArgs(DravoTec.WinForms.Chart chart, int index, HighlightEventArgs args)
		{
			// The highlight targets point index with series argument -1 and applies immediately;
			// the method always reports success.
			args.Resolver = new SeriesPointResolver(chart, -1, index);
			args.Mode |= HighlightModes.Immediate;
			return true;
		}
		ILabelCollection ILegendItemCollection.Labels
		{
			get
			{
				// Returns labels, else key labels, else the Labels property, which creates a label
				// collection on demand.
				ILabelCollection labels = this.labelCollection != null ? this.labelCollection : keyLabelCollection;
				return labels != null ? labels : Labels;
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ValueFormat DataFormat
		{
			get
			{
				// Created on first access and reused afterwards.
				if (this.altValueFormat == null)
					this.altValueFormat = new ValueFormat(this.Ambient);
				return this.altValueFormat;
			}
		}

		[EldevexDescription("Axis.ScaleUnit")]
		[DefaultValue(1.0)]
		[NotifyParentProperty(true)]
		public double ScaleUnit
		{
			get
			{
				return this.scaleUnit;
			}
			set
			{
				// A zero unit is replaced with 1.
				this.scaleUnit = value == 0 ? 1 : value;
				this.Repaint(this.repaintFlags | RepaintFlags.Gp | RepaintFlags.For);
			}
		}

		[EldevexDescription("Axis.Step")]
		[DefaultValue(0.0)]
		[NotifyParentProperty(true)]
		public double Step
		{
			get
			{
				// In design mode an automatic step reads as 0, matching the DefaultValue, so the
				// computed step is not reported as a set value.
				if (this.IsAutoStep && this.Ambient != null && this.Ambient.DesignMode)
					return 0;
				return this.majorStep;
			}
			set
			{
				this.majorStep = value;
				// A negative step is stored without a repaint.
				if (value >=0)
					this.Repaint(RepaintFlags.Gp | RepaintFlags.For);
			}
		}

		[EldevexDescription("Axis.MinorStep")]
		[DefaultValue(0.0)]
		[NotifyParentProperty(true)]
		public double MinorStep
		{
			get
			{
				// In design mode a non-positive minor step reads as 0, the DefaultValue.
				if (this.minorStep <= 0 && this.Ambient != null && this.Ambient.DesignMode)
					return 0;
				return this.minorStep;
			}
			set
			{
				this.minorStep = value;
				this.Repaint(RepaintFlags.Gp | RepaintFlags.For);
			}
		}
		[EldevexDescription("Axis.LogBase")]
		[DefaultValue(0.0)]
		[NotifyParentProperty(true)]
		public double LogBase
		{
			get
			{
				return this.logBase;
			}
			set
			{
				this.logBase = value;
				this.Repaint(this.repaintFlags | RepaintFlags.Gp | RepaintFlags.For | RepaintFlags.FZp);
			}
		}
		[EldevexDescription("Axis.Font")]
		[NotifyParentProperty(true)]
		public Font Font
		{
			get
			{
				return this.ambientFont.Get(this.Ambient);
			}
			set
			{
				this.ambientFont.Set(value);
				this.Repaint(this.repaintFlags | RepaintFlags.For);
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public AxisStyles Style
		{
			get
			{
				return this.axisStyles;
			}
			set
			{
				this.axisStyles = value;
				this.Repaint(this.repaintFlags | RepaintFlags.Gp | RepaintFlags.For | RepaintFlags.ForceChangeSize);
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public double PixelsPerUnit
		{
			get
			{
				return this.pixelsPerUnit;
			}
			set
			{
				// The setter writes scrollPixelsPerUnit, the field AutoScroll tests, while the
				// getter returns pixelsPerUnit.
				this.scrollPixelsPerUnit = value;
				this.Repaint(RepaintFlags.Gp | RepaintFlags.For);
			}
		}
		[DefaultValue(false)]
		[EldevexDescription("Axis.AutoScroll")]
		[NotifyParentProperty(true)]
		public bool AutoScroll
		{
			get
			{
				// Scrolling is on whenever a scroll density is set.
				return this.scrollPixelsPerUnit != 0;
			}
			set
			{
				// Turning it on keeps an existing density and uses 40 only when none is set.
				if (!value)
					this.scrollPixelsPerUnit = 0;
				else if (this.scrollPixelsPerUnit == 0)
					this.scrollPixelsPerUnit = 40;
				this.Repaint(this.repaintFlags | RepaintFlags.For);
			}
		}

		[DefaultValue(1.0)]
		[EldevexDescription("Axis.LabelValue")]
		[NotifyParentProperty(true)]
		public double LabelValue
		{
		    get { return labelValue; }
            set
            {
                // A zero label value is replaced with 1.
                this.labelValue = value == 0 ? 1 : value;
                this.Repaint(this.repaintFlags | RepaintFlags.Gp | RepaintFlags.For);
            }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public LabelCollection Labels
		{
			get
			{
				if (this.labelCollection == null)
					this.labelCollection = CreateLabels();
				return (LabelCollection)this.labelCollection;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public LabelCollection KeyLabels
		{
			get
			{
				if (this.keyLabelCollection == null)
					this.keyLabelCollection = CreateLabels();
				return (LabelCollection)(this.keyLabelCollection);
			}
		}
		[EldevexDescription("Axis.LabelAngle")]
		[NotifyParentProperty(true)]
		public short LabelAngle
		{
			get
			{
				return this.labelAngle;
			}
			set
			{
				this.labelAngle = value;
				// The angle is normalized, and automatic label layout is turned off so the
				// explicit angle stays in effect.
				GeometryHelper.NormalizeAngleShort(ref this.labelAngle);
				this.axisStyles &= ~AxisStyles.AutoLabelLayout;
				this.Repaint(this.repaintFlags | RepaintFlags.For | RepaintFlags.ForceChangeSize);
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool AutoScale
		{
			get
			{
				return this.HasStyle(AxisStyles.AutoScale);
			}
			set
			{
				this.SetStyle(AxisStyles.AutoScale, value);
			}
		}
		[EldevexDescription("Axis.Notify")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool Notify
		{
			get
			{
				return this.HasStyle(AxisStyles.Notify);
			}
			set
			{
				this.SetStyle(AxisStyles.Notify, value);
				this.Repaint();
			}
		}
		[NotifyParentProperty(true)]
		[EldevexDescription("Axis.FirstLabel")]
		[DefaultValue(0)]
		public int FirstLabel
		{
			get
			{
				return this.firstLabel;
			}
			set
			{
				this.firstLabel = value;
				this.Repaint(RepaintFlags.For);
			}
		}
		[NotifyParentProperty(true)]
		[EldevexDescription("Axis.Staggered")]
		public bool Staggered
		{
			get
			{
				return this.HasStyle(AxisStyles.Show2Levels);
			}
			set
			{
				this.SetStyle(AxisStyles.Show2Levels, value);
				// Turning staggering on or off also turns automatic label layout off.
				this.axisStyles &= ~AxisStyles.AutoLabelLayout;
				this.Repaint(this.repaintFlags | RepaintFlags.Gp | RepaintFlags.For | RepaintFlags.ForceChangeSize);
			}
		}
		[EldevexDescription("Axis.Inverted")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool Inverted
		{
			get
			{
				return this.HasStyle(AxisStyles.Inverted);
			}
			set
			{
				// When a range is set (minValue is not the MaxValue sentinel) and its min/max
				// order disagrees with the new direction, NormalizeRanges runs before the flag
				// changes.
				if (this.minValue != double.MaxValue && (value && this.minValue < this.maxValue || !value && this.minValue > this.maxValue))
					this.NormalizeRanges();
				this.SetStyle(AxisStyles.Inverted, value);
				this.Repaint(RepaintFlags.Tp | RepaintFlags.ApplyTo | RepaintFlags.Cp | RepaintFlags.OuterObj);
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int Separation
		{
			get
			{
				return this.separation;
			}
			set
			{
				this.separation = value;
				this.Repaint(this.repaintFlags | RepaintFlags.For);
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		[EldevexDescription("Axis.Line")]
		public Line Line
		{
			get
			{
				return this.axisLine;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int ScrollPosition
		{
			get
			{
				return this.scrollPosition;
			}
			set
			{
				int position = value;
				// Negative positions become 0, and an unchanged position returns without a
				// repaint.
				if (position < 0)
				{
					position = 0;
				}
				if (position == this.scrollPosition)
				{
					return;
				}
				this.scrollPosition = position;
				// While repainting is disabled, the position is stored but the scroll position is
				// not recomputed.
				if (this.RepaintDisable == 0)
				{
					this.ComputeScrollPosition(this.Ambient.ScaleInfo);
					this.Repaint(RepaintFlags.Gp | RepaintFlags.For);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int ScrollSize
		{
			get
			{
				// Scale info is refreshed first so the returned size reflects current data.
				this.Ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
				return this.scrollSize;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Horizontal
		{
			get
			{
				// With no ambient, orientation comes from the stored isVertical field.
				if (this.Ambient != null)
				{
					return this.IsHorizontal(this.Ambient.ScaleInfo);
				}
				return !this.isVertical;
			}
		}
	}
}
