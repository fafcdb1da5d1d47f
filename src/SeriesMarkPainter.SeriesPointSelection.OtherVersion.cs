/*
 * Sets up painting state for a series and for each of its points. SelectSeries applies the series
 * attributes and may switch to a dynamic series; ComputeLayout then derives the axis ranges, the
 * zero baseline, the depth widths and the marker shape. SelectPoint picks either the shared
 * attribute object or a clone for each point, and ORs the flags that change into ys.
 * InitPointLabels and CreateGDIObjects read those flags to rebuild only the fonts, brushes and
 * pens affected, and both do nothing while m_bDetecting is set unless forced.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	internal sealed partial class SeriesMarkPainter: PaintMarkBase {
		private void ComputeLayout(int series) {
			if (m_bAxis) {
				m_axisY.GetRange(out m_minY, out m_maxY, true);
				m_axisX.GetRange(out m_minX, out m_maxX, true);
				var min = m_axisY.Min;
				var max = m_axisY.Max;
				if (min > max) {
					GeometryUtil.a(ref min, ref max);
				}
				// Without BreakZero the baseline is the axis minimum; with it, the baseline is 0
				// when the range spans zero, otherwise the end nearest zero. For -5..10 that gives
				// 0, for -20..-3 it gives -3, and for 4..9 it gives 4.
				if ((m_axisY.Style & AxisStyles.BreakZero) == 0) {
					m_fZero = m_minY;
				} else if (m_minY <= 0 && m_maxY >= 0) {
					m_fZero = 0;
				} else if (m_maxY < 0) {
					m_fZero = m_maxY;
				} else {
					m_fZero = m_minY;
				}
			}
			// Galleries without the Marker property draw no marker; otherwise the shape is copied
			// from yu unless it varies per series.
			if ((m_dwTypeProp & GalleryProp.Marker) == 0) {
				m_attributesThis.markerShape = MarkerShape.None;
			} else if (!IsMulti(MultiFlag.MarkerShape)) {
				m_attributesThis.markerShape = yu.markerShape;
			}
			if (IsMulti(MultiFlag.Gallery)) {
				m_bFirst = true;
			}
			// For example, zMax 100 and depth 4 give zDist 25, and volume 60 then gives zWidth 15;
			// at depth 1 the whole slot is used.
			m_zDist = m_scaleInfo.m_zMax / m_nDepth;
			if (m_nDepth > 1) {
				m_zWidth = m_zDist * m_attributesThis.volume / 100;
			} else {
				m_zWidth = m_zDist;
			}
			// When points carry their own settings, labels are initialised per point in
			// SelectPoint instead.
			if (!yn.ShouldSerializePoint()) {
				InitPointLabels(false);
			}
		}

		/// <summary>
		/// Returns the index actually selected, which differs from the argument when a
		/// dynamic-series attribute names another series while a point is current. Attributes are
		/// reapplied for that series before layout.
		/// </summary>
		public override int	SelectSeries(int series) {
			ApplySeriesAttributes(series);
			if (m_currentPoint != -1) {
				var dynamicSeries = m_attributesThis.galleryType.GetAttr(m_attributesThis.galleryIndex, GalleryAttribute.DynamicSeries, 0, this);
				if (dynamicSeries == null && m_attributesThis.galleryType != yu.galleryType &&
						m_attributesThis.galleryIndex != yu.galleryIndex) {
					dynamicSeries = yu.galleryType.GetAttr(yu.galleryIndex, GalleryAttribute.DynamicSeriesOnMainGallery, 0, this);
				}
				if (dynamicSeries != null && (int)dynamicSeries != series) {
					series = (int)dynamicSeries;
					ApplySeriesAttributes(series);
				}
			}
			ComputeLayout(series);
			ResetAccumulators();
			return series;
		}

		public override bool SelectPoint(int seriesIndex, int pointIndex, bool attrPnt) {
			// The old mask is captured before m_attributesThis is replaced, so the flags of both
			// the old and new attribute sets reach ys.
			MultiFlag previousMask = 0;
			if (m_attributesThis != yv) {
				previousMask = m_attributesThis.multiMask;
			}
			pointIndex = m_scaleInfo.m_data.GetPointIndex(pointIndex);
			// In one-series galleries or with EachBar, each point gets a clone of yv coloured by
			// m_currentPoint.
			var eachPoint = (m_dwTypeProp & GalleryProp.OneSeries) != 0 || IsFlag(AttributesFlags.EachBar);

			if (yw) {
				m_attributesThis = yv;
			}
			if (eachPoint) {
				m_attributesThis = yv.GetClone();
				ApplySeriesColors(m_attributesThis, m_currentPoint);
			}

			var result = false;
			var changed = false;
			var highlight = false;
			// Per-point attributes are written into a clone, so yv itself stays unmodified.
			if (yn.ShouldSerializePoint()) {
				if (!eachPoint) {
					m_attributesThis = yv.GetClone();
				}
				yn.Points.a(seriesIndex, pointIndex, m_attributesThis);
				changed = true;
				if (m_modeHighlight != 0) {
					highlight = true;
				}
				result = true;
			} else {
				if (m_modeHighlight != 0) {
					highlight = (m_flags & (PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker)) != 0 || eachPoint;
				}
				if (highlight) {
					if (!eachPoint) {
						m_attributesThis = yv.GetClone();
					}
					changed = true;
				}
			}

			m_attributesThis.pointIndex = pointIndex;
			// yw is set again only when the axis supplies replacement attributes, and the next
			// call then restarts from yv.
			yw = false;
			if (ze) {
				var axisAttributes = m_axisX.ApplyAttributes(m_attributesThis);
				if (axisAttributes != null) {
					yw = true;
					m_attributesThis = axisAttributes;
					changed = true;
				}
			}
			if (highlight) {
				result |= DimOrHighlight(seriesIndex, pointIndex, attrPnt);
			}

			ApplyMonochromeDefaults(m_attributesThis);

			if (m_attributesThis != yv) {
				ys |= previousMask | m_attributesThis.multiMask;
			}
			if (changed) {
				InitPointLabels(false);
			}

			return result;
		}


		/// <summary>
		/// Rebuilds font, alignment and offset when no font exists yet or a layout flag is in ys;
		/// disposing the cached m_udtLabels objects makes them be rebuilt.
		/// </summary>
		private void InitPointLabels(bool force) {
			if (m_bDetecting && !force) {
				return;
			}
			var pointLabels = m_attributesThis.pointLabels;
			if (!force && !pointLabels.visible && (m_dwTypeProp & GalleryProp.ForcePointLabel) == 0) {
				return;
			}

			if (m_labelFont == null || (ys & (MultiFlag.PointLabelAlignment | MultiFlag.PointLabelAngle | MultiFlag.AxisY | MultiFlag.PointLabelTextColor | MultiFlag.PointLabelFont)) != 0) {
				m_labelFont = pointLabels.font != null ? pointLabels.font : ((IAmbientDisplay)ym).AmbientFont;
				m_labelsAlignment = pointLabels.alignment;
				m_labelsLineAlignment = pointLabels.lineAlignment;
				if (m_axisY.Inverted) {
					m_labelsAlignment = MirrorAlignment(m_labelsAlignment);
					m_labelsLineAlignment = MirrorAlignment(m_labelsLineAlignment);
				}
				// Stacked charts mirror the line alignment and negate the label height. Horizontal
				// charts swap the alignments and rotate the offset, so an offset of (3,5) becomes
				// (5,-3) instead of (3,-5).
				m_cyLabel = (int)m_gx.GetFontHeight(m_labelFont);
				if (yu.stacked != 0) {
					m_labelsLineAlignment = MirrorAlignment(m_labelsLineAlignment);
					m_cyLabel = -m_cyLabel;
				}
				if (m_scaleInfo.m_bHorizontal) {
					var alignment = m_labelsAlignment;
					m_labelsAlignment = MirrorAlignment(m_labelsLineAlignment);
					m_labelsLineAlignment = MirrorAlignment(alignment);
					m_labelOffsetUser.X = pointLabels.offset.Y;
					m_labelOffsetUser.Y = -pointLabels.offset.X;
				} else {
					m_labelOffsetUser.X = pointLabels.offset.X;
					m_labelOffsetUser.Y = -pointLabels.offset.Y;
				}
				if (m_udtLabels != null) {
					m_udtLabels.Dispose();
					m_udtLabels = null;
				}
				if (m_udtLabelsInvert != null) {
					m_udtLabelsInvert.Dispose();
					m_udtLabelsInvert = null;
				}
			}

			// The back brush is rebuilt when none exists and a colour is set, or when the back
			// colour varies; a new brush is created only for a non-empty colour.
			if ((yx == null && !pointLabels.backColor.IsEmpty) || (ys & MultiFlag.PointLabelBackColor) != 0) {
				if (yx != null && zi == null) {
					yx.Dispose();
					yx = null;
				}
				if (!pointLabels.backColor.IsEmpty) {
					yx = new SolidBrush(pointLabels.backColor);
				}
			}

			if ((yy == null && !pointLabels.borderColor.IsEmpty) || (ys & (MultiFlag.PointLabelBorderColor | MultiFlag.PointLabelBorderWidth)) != 0) {
				if (yy != null && zi == null) {
					yy.Dispose();
					yy = null;
				}
				if (!pointLabels.borderColor.IsEmpty) {
					yy = GeometryUtil.a(pointLabels.borderColor, pointLabels.borderWidth);
				}
			}
		}

		private void ApplySeriesColors(AttributesBase attrs, int pointIndex) {
			// A pattern of -1 uses the point index as the hatch style, and an empty colour takes
			// the default series colour for that index. The flags are set on both masks so that
			// later ys accumulation and GDI rebuilds see them.
			attrs.pattern = yu.pattern == (HatchStyle)(-1) ? (HatchStyle)pointIndex : yu.pattern;
			attrs.color = yu.color.IsEmpty ? ym.GetDefaultSeriesColor(pointIndex) : yu.color;
			attrs.alternateColor = yu.alternateColor.IsEmpty ? GeometryUtil.a(BorderEffect.Opposite, attrs.color) : yu.alternateColor;
			m_dwMultiMask |= MultiFlag.Pattern | MultiFlag.Color | MultiFlag.BorderColor;
			attrs.multiMask |= MultiFlag.Pattern | MultiFlag.Color | MultiFlag.BorderColor;
		}

		public void ApplyMonochromeDefaults(AttributesBase attrs) {
			if (IsStyle(ChartStyles.Monochrome)) {
				attrs.alternateColor = Color.White;
				attrs.color = Color.Black;
				attrs.pointLabels.textColor = Color.Black;
				attrs.fillMode = FillMode.Monochrome;
			}
		}

		/// <summary>
		/// With changesOnly set, only the groups whose flags appear in ys are rebuilt.
		/// </summary>
		public override void CreateGDIObjects(bool changesOnly) {
			if (m_bDetecting) {
				return;
			}
			m_flags &= ~(PaintMarkFlags.HighlightMarker | PaintMarkFlags.HighlightPoint);
			var multiMask = (MultiFlag.Picture | MultiFlag.FillMode | MultiFlag.Color | MultiFlag.BkColor
							| MultiFlag.Pattern);
			if (!changesOnly || (ys & multiMask) != 0) {
				Rectangle bounds = m_scaleInfo.m_paneInfo != null
					? m_scaleInfo.m_paneInfo[m_axisY.Pane.Index].bounds
					: m_rcChart;
				a(ref bounds, true);
			}
			var multiMask2 = (MultiFlag.BorderWidth
							| MultiFlag.BorderStyle
							| MultiFlag.BorderColor
							| MultiFlag.BorderEffect
							| MultiFlag.Color
							| MultiFlag.LineCap);
			if (!changesOnly || (ys & multiMask2) != 0) {
				f();
			}
			// A negative marker shape needs a font, whose size is markerSize*2+1, so size 4 gives
			// 9. The old font is disposed first.
			if ((m_dwTypeProp & GalleryProp.Marker) != 0 && m_attributesThis.markerShape < 0 && (((ys & (MultiFlag.MarkerSize | MultiFlag.MarkerFont)) != 0) || m_markerFont == null)) {
				var family = m_attributesThis.markerFont.Name;
				var style = m_attributesThis.markerFont.Style;
				int size = m_attributesThis.markerSize*2 + 1;
				if (m_markerFont != null) {
					m_markerFont.Dispose();
				}
				m_markerFont = new Font(family, size, style);
			}
		}

	}
}
