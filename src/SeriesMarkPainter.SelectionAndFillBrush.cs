/*
 * Selects the attributes for each series and point of a chart painter and keeps the drawing state
 * built from them in step: zero baseline, depth spacing, point-label layout, label brushes and
 * pens, fill brush and marker font. SelectSeries applies a series' attributes, may redirect to
 * another series given by the gallery, then recomputes baseline and depth. SelectPoint decides
 * whether the point needs its own copy of the active attributes and ORs the flags that differ into
 * ui. CreateGDIObjects then rebuilds only the objects whose flags are set in ui when updating, or
 * all of them otherwise. Most steps return at once while m_bDetecting is set.
 */
using Diag = System.Diagnostics;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Internal = DravoTec.WinForms.Internal;
namespace DravoTec.WinForms
{
	internal sealed partial class SeriesMarkPainter : Internal.PaintMarkBase
	{
		/// <summary>
		/// Computes the baseline m_fZero and the depth spacing. With BreakZero the baseline is 0
		/// when the Y range spans zero, otherwise the range end nearest zero: 5..20 gives 5 and
		/// -20..-5 gives -5. Without BreakZero it is always the range minimum.
		/// </summary>
		private void UpdateZeroAndDepth()
		{
			if(m_bAxis)
			{
				m_axisY.GetRange(out m_minY, out m_maxY, true);
				m_axisX.GetRange(out m_minX, out m_maxX, true);

				double d1 = m_axisY.Min;
				double d2 = m_axisY.Max;
				if(d1 > d2)
					MathHelper.a(ref d1, ref d2);

				if((m_axisY.Style&AxisStyles.BreakZero)!=0)
				{
					if(m_minY <= 0 && m_maxY >= 0)
						m_fZero = 0;
					else if(m_maxY < 0)
						m_fZero = m_maxY;
					else
						m_fZero = m_minY;
				}
				else
					m_fZero = m_minY;
			}

			// Galleries without the Marker property get no marker; the others take the global
			// shape unless the shape varies per series.
			if((m_dwTypeProp&Internal.GalleryProp.Marker)!=0)
			{
				if(!IsMulti(Internal.MultiFlag.MarkerShape))
					m_attributesThis.markerShape = m_globalAttributes.markerShape;
			}
			else
				m_attributesThis.markerShape = MarkerShape.None;

			if(IsMulti(Internal.MultiFlag.Gallery))
				m_bFirst = true;

			// For example, a z range of 100 over 4 series gives a slot of 25, and with volume 80 a
			// width of 20; a single series fills its whole slot.
			m_zDist = m_scaleInfo.m_zMax / m_nDepth;
			if(m_nDepth > 1)
				m_zWidth = m_zDist*m_attributesThis.volume/100;
			else
				m_zWidth = m_zDist;

			// Without stored per-point attributes SelectPoint may never reach InitPointLabels, so
			// labels are set up here once per series.
			if(!m_paintedChart.ShouldSerializePoint())
			{
				this.InitPointLabels(false);
			}
		}

		/// <summary>
		/// Returns the series actually selected, which can differ from the argument when the
		/// gallery names a dynamic series.
		/// </summary>
		public override int SelectSeries(int series)
		{
			object value = null;

			this.ApplySeriesAttributes(series);

			// Redirection is only looked up while a point is current.
			if(m_currentPoint!=-1)
			{
				value = m_attributesThis.galleryType.GetAttr(m_attributesThis.galleryIndex, Internal.GalleryAttribute.DynamicSeries, 0, this);

				// The main gallery is asked only when both the gallery type and index differ from
				// the global ones.
				if(value==null && (object) m_attributesThis.galleryType!=(object) m_globalAttributes.galleryType && m_attributesThis.galleryIndex!=m_globalAttributes.galleryIndex)
					value = m_globalAttributes.galleryType.GetAttr(m_globalAttributes.galleryIndex, Internal.GalleryAttribute.DynamicSeriesOnMainGallery, 0, this);

				if(value!=null && (int) value!=series)
				{
					series = (int) value;
					this.ApplySeriesAttributes(series);
				}
			}

			// Must follow ApplySeriesAttributes, since marker shape and depth read the attributes
			// just applied.
			this.UpdateZeroAndDepth();
			this.ResetAccumulators();
			return series;
		}

		public override bool SelectPoint(int series, int point, bool highlight)
		{
			bool bRetVal;
			bool bLabels;
			bool bDimOrHighlight;
			bool bEachBar;
			Internal.AttributesBase attr;
			Internal.MultiFlag marks;
			int dwPointIndex;

			// Remembers what the previous point's own copy changed, so those flags reach ui below
			// and the shared objects are rebuilt back for this point.
			if(m_attributesThis!=m_activeAttributes)
				marks = m_attributesThis.multiMask;
			else
				marks = 0;

			// The raw index is kept for DimOrHighlight; the rest uses the index mapped by
			// GetPointIndex.
			dwPointIndex = point;
			point = m_scaleInfo.m_data.GetPointIndex(point);

			if((m_dwTypeProp&Internal.GalleryProp.OneSeries)!=0)
				bEachBar = true;
			else
				bEachBar = IsFlag(Internal.AttributesFlags.EachBar);

			// um is set below when axis X replaced the attributes, so the next point starts again
			// from the active attributes.
			if(um)
				m_attributesThis = m_activeAttributes;

			if(bEachBar)
			{
				// Per-point colors are written to a clone so the shared active attributes stay
				// unchanged.
				m_attributesThis = m_activeAttributes.Clone();
				this.ApplyColorDefaults(m_attributesThis, point);
			}

			bRetVal = false;
			bLabels = false;
			bDimOrHighlight = false;

			if(m_paintedChart.ShouldSerializePoint())
			{
				// Stored per-point values are written into a clone for the same reason.
				if(!bEachBar)
					m_attributesThis = m_activeAttributes.Clone();

				m_paintedChart.Points.a(series, point, m_attributesThis);
				bLabels = true;
				if(m_modeHighlight!=0)
					bDimOrHighlight = true;
				bRetVal = true;
			}
			else
			{
				// Highlighting needs its own copy when highlight flags are set or every bar has
				// its own colors.
				if(m_modeHighlight!=0)
					bDimOrHighlight = ((m_flags&(Internal.PaintMarkFlags.HighlightPoint|Internal.PaintMarkFlags.HighlightMarker))!=0) | bEachBar;

				if(bDimOrHighlight)
				{
					if(!bEachBar)
						m_attributesThis = m_activeAttributes.Clone();
					bLabels = true;
				}
			}

			m_attributesThis.pointIndex = point;
			um = false;

			if(uv)
			{
				attr = m_axisX.ApplyAttributes(m_attributesThis);
				if(attr!=null)
				{
					um = true;
					m_attributesThis = attr;
					bLabels = true;
				}
			}

			if(bDimOrHighlight)
				bRetVal |= DimOrHighlight(series, dwPointIndex, highlight);

			// Applied last so monochrome overrides every color chosen above.
			this.ApplyMonochromeStyle(m_attributesThis);

			// Flags of the per-point copy and of the previous copy mark what CreateGDIObjects must
			// rebuild.
			if(m_attributesThis!=m_activeAttributes)
				ui |= marks | m_attributesThis.multiMask;

			if(bLabels)
				this.InitPointLabels(false);

			return bRetVal;
		}

		/// <summary>
		/// force skips both the detecting check and the visibility check.
		/// </summary>
		private void InitPointLabels(bool force)
		{
			StringAlignment stringAlignment;
			System.Drawing.Font font;

			if(m_bDetecting && !force)
				return;

			if(!force && !m_attributesThis.pointLabels.visible && (m_dwTypeProp&Internal.GalleryProp.ForcePointLabel)==0)
				return;

			// Font, alignment and offset are recomputed on first use or when a flag that affects
			// them is set in ui.
			if(m_labelFont == null || (ui&(Internal.MultiFlag.PointLabelAlignment|Internal.MultiFlag.PointLabelAngle|Internal.MultiFlag.AxisY|Internal.MultiFlag.PointLabelTextColor|Internal.MultiFlag.PointLabelFont))!=0)
			{
				if(m_attributesThis.pointLabels.font != null)
					font = m_attributesThis.pointLabels.font;
				else
					font = ((Internal.IAmbientDisplay) m_ambient).AmbientFont;

				m_labelFont = font;
				m_labelsAlignment = m_attributesThis.pointLabels.alignment;
				m_labelsLineAlignment = m_attributesThis.pointLabels.lineAlignment;

				if(m_axisY.Inverted)
				{
					m_labelsAlignment = MirrorAlignment(m_labelsAlignment);
					m_labelsLineAlignment = MirrorAlignment(m_labelsLineAlignment);
				}

				m_cyLabel = (int) (m_gx.GetFontHeight(m_labelFont));

				// Stacked charts mirror the line alignment once more and negate the label height.
				if(m_globalAttributes.stacked != 0)
				{
					m_labelsLineAlignment = MirrorAlignment(m_labelsLineAlignment);
					m_cyLabel = -m_cyLabel;
				}

				// Horizontal charts swap alignment and line alignment, mirroring each.
				if(m_scaleInfo.m_bHorizontal)
				{
					stringAlignment = m_labelsAlignment;
					m_labelsAlignment = MirrorAlignment(m_labelsLineAlignment);
					m_labelsLineAlignment = MirrorAlignment(stringAlignment);
				}

				// Offset (3,5) becomes (5,-3) on horizontal charts and (3,-5) otherwise.
				if(m_scaleInfo.m_bHorizontal)
				{
					m_labelOffsetUser.X = m_attributesThis.pointLabels.offset.Y;
					m_labelOffsetUser.Y = -m_attributesThis.pointLabels.offset.X;
				}
				else
				{
					m_labelOffsetUser.X = m_attributesThis.pointLabels.offset.X;
					m_labelOffsetUser.Y = -m_attributesThis.pointLabels.offset.Y;
				}

				// Both cached objects are dropped so they are built again from the new settings.
				if(m_udtLabels != null)
				{
					m_udtLabels.Dispose();
					m_udtLabels = null;
				}

				if(m_udtLabelsInvert != null)
				{
					m_udtLabelsInvert.Dispose();
					m_udtLabelsInvert = null;
				}
			}

			if((m_labelBackground == null && !m_attributesThis.pointLabels.backColor.IsEmpty) || (ui&Internal.MultiFlag.PointLabelBackColor)!=0)
			{
				// The old brush is disposed only when m_labelOrganizer is null; otherwise the
				// reference is just replaced. An empty back color leaves no brush.
				if(m_labelBackground != null && m_labelOrganizer == null)
				{
					m_labelBackground.Dispose();
					m_labelBackground = null;
				}

				if(!m_attributesThis.pointLabels.backColor.IsEmpty)
					m_labelBackground = new SolidBrush(m_attributesThis.pointLabels.backColor);
			}

			if((m_labelBorder == null && !m_attributesThis.pointLabels.borderColor.IsEmpty) || (ui&(Internal.MultiFlag.PointLabelBorderColor|Internal.MultiFlag.PointLabelBorderWidth))!=0)
			{
				if(m_labelBorder != null && m_labelOrganizer == null)
				{
					m_labelBorder.Dispose();
					m_labelBorder = null;
				}

				if(!m_attributesThis.pointLabels.borderColor.IsEmpty)
					m_labelBorder = MathHelper.a(m_attributesThis.pointLabels.borderColor, (float) m_attributesThis.pointLabels.borderWidth);
			}
		}

		/// <summary>
		/// Marks color, border color and pattern as varying on both the painter and the attributes.
		/// </summary>
		private void ApplyColorDefaults(Internal.AttributesBase attributes, int point)
		{
			m_dwMultiMask |= Internal.MultiFlag.BorderColor|Internal.MultiFlag.Color|Internal.MultiFlag.Pattern;
			attributes.multiMask |= Internal.MultiFlag.BorderColor|Internal.MultiFlag.Color|Internal.MultiFlag.Pattern;

			// A global pattern of -1 gives each point its own pattern taken from its index, so
			// point 3 gets HatchStyle value 3.
			attributes.pattern = m_globalAttributes.pattern == (HatchStyle) (-1) ? (HatchStyle) point : m_globalAttributes.pattern;
			attributes.color = m_globalAttributes.color.IsEmpty ? m_ambient.GetDefaultSeriesColor(point) : m_globalAttributes.color;
			attributes.alternateColor = m_globalAttributes.alternateColor.IsEmpty ? MathHelper.a(BorderEffect.Opposite, attributes.color) : m_globalAttributes.alternateColor;
		}

		public void ApplyMonochromeStyle(Internal.AttributesBase attributes)
		{
			if(this.IsStyle(ChartStyles.Monochrome))
			{
				attributes.alternateColor = Color.White;
				attributes.color = Color.Black;
				attributes.pointLabels.textColor = Color.Black;
				attributes.fillMode = FillMode.Monochrome;
			}
		}

		/// <summary>
		/// bUpdate false rebuilds every object; true rebuilds only those whose flags are set in ui.
		/// </summary>
		public override void CreateGDIObjects(bool bUpdate)
		{
			Rectangle r;
			Internal.MultiFlag dwW;
			Internal.MultiFlag dwBorder;
			bool bMarkerFont;

			if(m_bDetecting)
				return;

			m_flags &= ~(Internal.PaintMarkFlags.HighlightPoint|Internal.PaintMarkFlags.HighlightMarker);

			dwW = Internal.MultiFlag.Picture | Internal.MultiFlag.FillMode | Internal.MultiFlag.Color |
				Internal.MultiFlag.BkColor | Internal.MultiFlag.Pattern;

			if(!bUpdate || (ui&dwW) != 0)
			{
				// The brush area is the Y axis pane when panes exist, else the whole chart.
				if(m_scaleInfo.m_paneInfo != null)
					r = m_scaleInfo.m_paneInfo[m_axisY.Pane.Index].bounds;
				else
					r = m_rcChart;

				this.UpdateFillBrush(ref r, true);
			}

			dwBorder = Internal.MultiFlag.BorderWidth | Internal.MultiFlag.BorderStyle | Internal.MultiFlag.BorderColor | 
				Internal.MultiFlag.BorderEffect | Internal.MultiFlag.Color | Internal.MultiFlag.LineCap;

			if(!bUpdate || (ui&dwBorder) != 0)
				this.RefreshLayout();

			bMarkerFont = (ui&(Internal.MultiFlag.MarkerSize|Internal.MultiFlag.MarkerFont)) != 0;

			// While updating, the marker font is rebuilt only for marker galleries, and only when
			// size or font changed or no font exists yet.
			if(!bUpdate || ((m_dwTypeProp&Internal.GalleryProp.Marker)!=0 && (bMarkerFont || m_markerFont==null)))
				this.UpdateMarkerFont();
		}

		public void UpdateMarkerFont()
		{
			string familyName;
			FontStyle fs;
			int fontSize;

			// Only negative marker shapes are drawn with a font.
			if(m_attributesThis.markerShape >= 0)
				return;

			familyName = m_attributesThis.markerFont.Name;
			fs = m_attributesThis.markerFont.Style;
			// For example, marker size 4 gives a 9-point font.
			fontSize = m_attributesThis.markerSize*2+1;

			if(m_markerFont!=null)
				m_markerFont.Dispose();

			m_markerFont = new System.Drawing.Font(familyName, fontSize, fs);
		}

		/// <summary>
		/// Builds a brush only when fill mode, colors or pattern differ from the values stored
		/// after the previous build; otherwise the current brush stays.
		/// </summary>
		private void UpdateFillBrush(ref Rectangle rc, bool bVertical)
		{
			Color rgb1;
			Color rgb2;
			Color rgbX;
			Brush brush;
			FillMode fillMode;
			FillMode fillReal;

			if(m_bDetecting)
				return;

			rgb1 = m_attributesThis.color;
			rgb2 = m_attributesThis.alternateColor;
			rgbX = rgb1;
			brush = null;
			fillMode = m_attributesThis.fillMode;
			fillReal = fillMode;

			switch(fillReal)
			{
				case FillMode.Solid:
					if(uq != FillMode.Solid || rgb1 != up)
						brush = new SolidBrush(rgb1);
					break;
				case FillMode.Gradient:
					if(uq != FillMode.Gradient || rgb1 != up || rgb2 != ur)
						brush = this.CreateGradientBrush(rgb1, rgb2, rc, bVertical);
					break;
				case FillMode.Monochrome:
				case FillMode.Pattern:
					// Monochrome draws as a black-on-white pattern.
					if(fillReal == FillMode.Monochrome)
					{
						rgb1 = Color.Black;
						rgbX = rgb2 = Color.White;
					}
					if(uq != FillMode.Pattern || rgb1 != up || rgb2 != ur || m_attributesThis.pattern != ut)
						brush = this.CreatePatternBrush(rgb1, rgb2);
					break;
			}

			if(brush == null)
				return;

			// The 3D engine receives the new brush and base color before the old brush is
			// replaced.
			if(m_engine3D != null)
				m_engine3D.SelectColor(m_gx, brush, rgbX, m_attributesThis.borderEffect);

			if(m_brushFill!=null)
				m_brushFill.Dispose();

			m_brushFill = brush;
			up = rgb1;
			ur = rgb2;
			uq = fillMode;
			ut = m_attributesThis.pattern;
			// NewBrush tells the painting code that the fill brush was replaced.
			m_flags |= Internal.PaintMarkFlags.NewBrush;
		}

		/// <summary>
		/// Rebuilds the border and marker pens from the current attributes.
		/// </summary>
		private void RefreshLayout()
		{
			if(m_bDetecting)
				return;
			this.UpdateBorderPen();
			this.UpdateMarkerPen();
		}
	}
}
