/*
 * Rebuilds the series painter's drawing resources and per-series and per-point attribute state.
 * SelectSeries prepares a series, may redirect to a dynamic series the gallery reports, then
 * resolves axis limits, the zero baseline and depth spacing before resetting accumulators.
 * SelectPoint switches m_attributesThis between the shared defaults and per-point clones, layers
 * point, axis, highlight and monochrome overrides, and ORs the affected multi flags into
 * m_changedFlags. CreateGDIObjects and ApplyPointLabelLayout read m_changedFlags to rebuild only
 * the fill, pens, marker font and label objects those flags touch, unless a full rebuild is
 * requested.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	sealed internal partial class SeriesMarkPainter : PaintMarkBase
	{
		/// <summary>
		/// With bMinimal false every resource is rebuilt; with it true only those whose multi flags
		/// are set in m_changedFlags. Nothing is rebuilt while detecting.
		/// </summary>
		public override void  CreateGDIObjects(bool bMinimal)
		{
			if (m_bDetecting)
				return;

			// Highlight flags are cleared on every rebuild, so a highlight has to be set again
			// after resources are recreated.
			m_flags &= ~(PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker);

			if (!bMinimal || (m_changedFlags & (
				MultiFlag.Picture | MultiFlag.FillMode | 
				MultiFlag.Color | MultiFlag.BkColor | MultiFlag.Pattern)) != 0)
			{
				Rectangle rcArea;
				// The fill brush is sized to the bounds of the Y axis's pane when pane info
				// exists, otherwise to the whole chart rectangle.
				if (this.m_scaleInfo.m_paneInfo != null)
					rcArea = this.m_scaleInfo.m_paneInfo[this.m_axisY.Pane.Index].bounds;
				else
					rcArea = this.m_rcChart;

				this.UpdateFillBrush(ref rcArea, true);
			}

			if (!bMinimal || (m_changedFlags & (
				MultiFlag.BorderWidth | MultiFlag.BorderStyle | 
				MultiFlag.BorderColor | MultiFlag.BorderEffect | 
				MultiFlag.Color | MultiFlag.LineCap)) != 0)
				this.RefreshPens();

			bool bFontChanged = (m_changedFlags & (MultiFlag.MarkerSize | MultiFlag.MarkerFont)) != 0;
			// The marker font is only recreated when the gallery draws markers and the size or
			// font changed or no font exists yet.
			if (!bMinimal || ((this.m_dwTypeProp & GalleryProp.Marker) != 0 && (bFontChanged || this.m_markerFont == null)))
				this.CreateMarkerFont();
		}
		
		public void  CreateMarkerFont()
		{
			// Only negative marker shape values are drawn with a font. The size is 2 * markerSize
			// + 1 points, so markerSize 4 gives a 9-point font; the old font is disposed before
			// being replaced.
			if ((int) this.m_attributesThis.markerShape < 0)
			{
				String strName = this.m_attributesThis.markerFont.Name;
				FontStyle fontStyle = this.m_attributesThis.markerFont.Style;
				int nSize = 2 * this.m_attributesThis.markerSize + 1;
				if (this.m_markerFont!= null)
				{
					this.m_markerFont.Dispose();
				}
				this.m_markerFont = new Font(strName, nSize, fontStyle);
			}
		}
		
		void  ResolveAxisRanges()
		{
			if (this.m_bAxis)
			{
				this.m_axisY.GetRange(out this.m_minY, out this.m_maxY, true);
				this.m_axisX.GetRange(out this.m_minX, out this.m_maxX, true);
				
				double dblMin = this.m_axisY.Min;
				double dblMax = this.m_axisY.Max;
				
				if (dblMin > dblMax)
					AdornmentPainter.Swap(ref dblMin, ref dblMax);

				// Baseline choice: without BreakZero it is the axis minimum. With BreakZero, a
				// range of -3..8 gives 0, -20..-5 gives -5 and 5..20 gives 5.
				if ((this.m_axisY.Style & AxisStyles.BreakZero) == 0)
					this.m_fZero = this.m_minY;
				else if (this.m_minY <= 0.0 && this.m_maxY >= 0.0)
					this.m_fZero = 0.0;
				else if (this.m_maxY < 0.0)
					this.m_fZero = this.m_maxY;
				else
					this.m_fZero = this.m_minY;
			}

			if ((this.m_dwTypeProp & GalleryProp.Marker) != 0)
			{
				// The series marker shape is copied unless marker shape is marked as varying per
				// point.
				if (!IsMulti(MultiFlag.MarkerShape))
					this.m_attributesThis.markerShape = m_seriesAttributes.markerShape;
			}
			else
			{
				this.m_attributesThis.markerShape = MarkerShape.None;
			}

			if (IsMulti(MultiFlag.Gallery))
				this.m_bFirst = true;

			// Depth spacing example: zMax 60 and depth 3 give zDist 20, and volume 50 gives zWidth
			// 10. At depth 1 or less the full slot is used.
			this.m_zDist = this.m_scaleInfo.m_zMax / this.m_nDepth;
			if (this.m_nDepth <= 1)
				this.m_zWidth = this.m_zDist;
			else
				this.m_zWidth = this.m_zDist * this.m_attributesThis.volume / 100;

			// With no per-point attributes the label layout is set once per series here; otherwise
			// SelectPoint sets it for each point.
			if (!m_pointOwner.ShouldSerializePoint())
				this.ApplyPointLabelLayout(false);
		}
		/// <summary>
		/// Returns the series index actually selected, which may differ from iSeries when the
		/// gallery redirects to a dynamic series.
		/// </summary>
		public override int SelectSeries(int iSeries)
		{
			this.PrepareSeries(iSeries);

			if (this.m_currentPoint != - 1)
			{
				object dynamicSeries = this.m_attributesThis.galleryType.GetAttr(
					this.m_attributesThis.galleryIndex,
					GalleryAttribute.DynamicSeries, 0, this);

				// The main gallery is asked only when the point's gallery type and gallery index
				// both differ from the series' own.
				if (dynamicSeries == null &&
					this.m_attributesThis.galleryType != this.m_seriesAttributes.galleryType && 
					this.m_attributesThis.galleryIndex != this.m_seriesAttributes.galleryIndex)
				{
					dynamicSeries = this.m_seriesAttributes.galleryType.GetAttr(
						this.m_seriesAttributes.galleryIndex,
						GalleryAttribute.DynamicSeriesOnMainGallery, 0, this);
				}

				if (dynamicSeries != null && (int) dynamicSeries != iSeries)
				{
					iSeries = (int) dynamicSeries;
					this.PrepareSeries(iSeries);
				}
			}
			
			// Ranges and accumulators are resolved after the final PrepareSeries so they reflect
			// the redirected series.
			this.ResolveAxisRanges();
			this.ResetAccumulators();
			return iSeries;
		}
		
		/// <summary>
		/// Returns true when point attributes were applied or the dim/highlight step reports a
		/// change.
		/// </summary>
		public override bool SelectPoint(int point, int figure, bool bSeeThrough)
		{
			// The previous point's multi mask is kept so the properties it overrode are marked
			// changed and get restored for this point.
			MultiFlag previousMultiMask = 0;
			if (this.m_attributesThis != this.m_defaultAttributes)
				previousMultiMask = this.m_attributesThis.multiMask;

			int iPointSource = figure;
			// figure is remapped to a data point index; the unmapped value is kept for
			// DimOrHighlight.
			figure = this.m_scaleInfo.m_data.GetPointIndex(figure);

			bool bCellChanged;
			// One-series galleries and EachBar charts give every point its own clone filled by
			// point index.
			if ((m_dwTypeProp & GalleryProp.OneSeries) != 0)
				bCellChanged = true;
			else
				bCellChanged = IsFlag(AttributesFlags.EachBar);

			// Axis attributes set for the previous point are dropped by going back to the defaults
			// first.
			if (m_bPointAttributes)
				this.m_attributesThis = this.m_defaultAttributes;

			if (bCellChanged)
			{
				this.m_attributesThis = this.m_defaultAttributes.Clone();
				this.ApplyDefaultFill(this.m_attributesThis, figure);
			}

			bool bRet = false;
			bool bPointChanged = false;
			bool bIsSelection = false;

			if (m_pointOwner.ShouldSerializePoint())
			{
				// A clone is made so TryApply never writes into the shared default attributes;
				// ChangedAttr records whether anything applied.
				if (!bCellChanged)
					this.m_attributesThis = this.m_defaultAttributes.Clone();

				if (m_pointOwner.Points.TryApply(point, figure, this.m_attributesThis))
					m_flags |= PaintMarkFlags.ChangedAttr;
				else
					m_flags &= ~PaintMarkFlags.ChangedAttr;

				bPointChanged = true;
				if (m_modeHighlight != 0)
					bIsSelection = true;
				bRet = true;
			}
			else
			{
				if (m_modeHighlight != 0)
					bIsSelection = ((m_flags & (PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker)) != 0) || bCellChanged;

				if (bIsSelection)
				{
					if (!bCellChanged)
						this.m_attributesThis = this.m_defaultAttributes.Clone();
					bPointChanged = true;
				}
			}

			this.m_attributesThis.pointIndex = figure;
			m_bPointAttributes = false;

			if (m_bApplyAxisAttributes)
			{
				// A non-null result replaces the attributes, and m_bPointAttributes makes the next
				// SelectPoint start again from the defaults.
				AttributesBase newAttributes = this.m_axisX.ApplyAttributes(this.m_attributesThis);
				if (newAttributes != null)
				{
					m_bPointAttributes = true;
					this.m_attributesThis = newAttributes;
					bPointChanged = true;
				}
			}

			if (bIsSelection)
				bRet |= DimOrHighlight(point, iPointSource, bSeeThrough);

			this.ApplyMonochromeStyle(this.m_attributesThis);

			if (this.m_attributesThis != this.m_defaultAttributes)
				m_changedFlags |= previousMultiMask | this.m_attributesThis.multiMask;

			if (bPointChanged)
				this.ApplyPointLabelLayout(false);
			
			return bRet;
		}
		/// <summary>
		/// Marks color, pattern and border color as varying on both the painter and attr. A series
		/// pattern of -1 uses the point index as the hatch style; an empty series color takes the
		/// chart's default color for that index.
		/// </summary>
		private void  ApplyDefaultFill(AttributesBase attr, int index)
		{
			m_dwMultiMask |= MultiFlag.BorderColor | MultiFlag.Color | MultiFlag.Pattern;
			attr.multiMask |= MultiFlag.BorderColor | MultiFlag.Color | MultiFlag.Pattern;

			if (this.m_seriesAttributes.pattern == ( HatchStyle ) (- 1))
				attr.pattern = (HatchStyle) index;
			else
			{
				attr.pattern = this.m_seriesAttributes.pattern;
			}

			if (this.m_seriesAttributes.color.IsEmpty)
			{
				attr.color = this.m_chart.GetDefaultSeriesColor(index);
			}
			else
				attr.color = this.m_seriesAttributes.color;
			
			if (this.m_seriesAttributes.alternateColor.IsEmpty)
				attr.alternateColor = AdornmentPainter.GetOpposite(BorderEffect.Opposite, attr.color);
			else
				attr.alternateColor = this.m_seriesAttributes.alternateColor;
		}
		public void  ApplyMonochromeStyle(AttributesBase attr)
		{
			if (IsStyle(ChartStyles.Monochrome))
			{
				attr.alternateColor = Color.White;
				attr.color = Color.Black;
				attr.pointLabels.textColor = Color.Black;
				attr.fillMode = FillMode.Monochrome;
			}
		}
		/// <summary>
		/// bForce skips both the detection check and the label visibility check.
		/// </summary>
		void  ApplyPointLabelLayout(bool bForce)
		{
			if (m_bDetecting && !bForce)
				return;

			if (!bForce && !this.m_attributesThis.pointLabels.visible && (this.m_dwTypeProp & GalleryProp.ForcePointLabel) == 0)
				return;

			if (this.m_labelFont == null ||
				(m_changedFlags & (
				MultiFlag.PointLabelAlignment | MultiFlag.PointLabelAngle |
				MultiFlag.AxisY | MultiFlag.PointLabelTextColor |
				MultiFlag.PointLabelFont)) != 0)
			{
				Font font;
				if (this.m_attributesThis.pointLabels.font != null)
					font = this.m_attributesThis.pointLabels.font;
				else
					font = ((IAmbientDisplay)m_chart).AmbientFont;

				this.m_labelFont = font;
				this.m_labelsAlignment = this.m_attributesThis.pointLabels.alignment;
				this.m_labelsLineAlignment = this.m_attributesThis.pointLabels.lineAlignment;

				if (this.m_axisY.Inverted)
				{
					this.m_labelsAlignment = this.InvertAlignment(this.m_labelsAlignment);
					this.m_labelsLineAlignment = this.InvertAlignment(this.m_labelsLineAlignment);
				}

				this.m_cyLabel = (int) m_gx.GetFontHeight(this.m_labelFont);

				// Stacked series invert the line alignment and negate the label height.
				if (this.m_seriesAttributes.stacked != 0)
				{
					this.m_labelsLineAlignment = this.InvertAlignment(this.m_labelsLineAlignment);
					this.m_cyLabel = -this.m_cyLabel;
				}

				if (this.m_scaleInfo.m_bHorizontal)
				{
					StringAlignment labelsAlignment = this.m_labelsAlignment;
					this.m_labelsAlignment = this.InvertAlignment(this.m_labelsLineAlignment);
					this.m_labelsLineAlignment = this.InvertAlignment(labelsAlignment);
				}

				// Offsets are rotated: (3, 5) becomes (3, -5) on vertical charts and (5, -3) on
				// horizontal ones.
				if (this.m_scaleInfo.m_bHorizontal)
				{
					this.m_labelOffsetUser.X = this.m_attributesThis.pointLabels.offset.Y;
					this.m_labelOffsetUser.Y = -this.m_attributesThis.pointLabels.offset.X;
				}
				else
				{
					this.m_labelOffsetUser.X = this.m_attributesThis.pointLabels.offset.X;
					this.m_labelOffsetUser.Y = -this.m_attributesThis.pointLabels.offset.Y;
				}

				// The cached label objects are disposed so they are rebuilt with the new layout.
				if (m_udtLabels != null)
				{
					m_udtLabels.Dispose();
					m_udtLabels = null;
				}

				if (m_udtLabelsInvert != null)
				{
					m_udtLabelsInvert.Dispose();
					m_udtLabelsInvert = null;
				}
			}

			if ((m_labelBackBrush == null && !this.m_attributesThis.pointLabels.backColor.IsEmpty) ||
				(m_changedFlags & MultiFlag.PointLabelBackColor) != 0)
			{
				// The brush is disposed only when label objects are not shared; shared ones belong
				// elsewhere.
				if (m_labelBackBrush != null && m_sharedLabelObjects == null)
				{
					m_labelBackBrush.Dispose();
					m_labelBackBrush = null;
				}

				if (!this.m_attributesThis.pointLabels.backColor.IsEmpty)
				{
					this.m_labelBackBrush = new SolidBrush(this.m_attributesThis.pointLabels.backColor);
				}
			}

			if ((m_labelBorderPen == null && !this.m_attributesThis.pointLabels.borderColor.IsEmpty) ||
				(m_changedFlags & (MultiFlag.PointLabelBorderColor | MultiFlag.PointLabelBorderWidth)) != 0)
			{
				// The border pen follows the same rule: rebuilt on color or width change, disposed
				// only when not shared.
				if (m_labelBorderPen != null && m_sharedLabelObjects == null)
				{
					m_labelBorderPen.Dispose();
					m_labelBorderPen = null;
				}

				if (!this.m_attributesThis.pointLabels.borderColor.IsEmpty)
				{
					this.m_labelBorderPen = AdornmentPainter.CreatePen(this.m_attributesThis.pointLabels.borderColor, (float) this.m_attributesThis.pointLabels.borderWidth);
				}
			}
		}
	}
}
