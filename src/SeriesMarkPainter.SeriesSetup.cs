/*
 * Paints one or more series, either as a single chart or as a grid of small charts with one series
 * per cell, and prepares each series' attributes, accumulators and percentage labels.
 * DrawSeriesLabels drives the drawing: in grid mode CalcSeriesPerRow picks the column count,
 * ArrangeSeriesGrid sets m_rcChart, the 3D depth and the Y range for each cell, and each
 * PaintGallery call sits between Setup3DEngine and RestoreEngine3D. ComputeMarkerValue relies on
 * the running accumulators m_dAcumMax and m_dAcumMin, which ResetAccumulators and LoadPaneLayout
 * clear. The UI-object selectors set m_gx.CurrentObject so that later drawing is tagged with a
 * series or point.
 */
using System;
using System.Text;
using System.Drawing;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms {
	internal sealed partial class SeriesMarkPainter : PaintMarkBase {
		#region 3D

		/// <summary>
		/// Undoes Setup3DEngine. It acts only when that call swapped engines, so the pair must wrap
		/// each PaintGallery call.
		/// </summary>
		void RestoreEngine3D() {
			if(m_savedEngine3D != null) {
				m_attributesThis.flags |= AttributesFlags.Show3D;
				m_engine3D = m_savedEngine3D;
			}
		}

		void Setup3DEngine() {
			// Cleared first so a later RestoreEngine3D does nothing unless this call saved an
			// engine.
			m_savedEngine3D = null;

			if(m_scaleInfo.m_data.X.HasData && (m_dwTypeProp & GalleryProp.XY) != 0)
				m_flags |= PaintMarkFlags.UseXData;
			else
				m_flags &= ~PaintMarkFlags.UseXData;

			// A gallery type flagged No3D is painted flat. The real engine is saved, a default
			// renderer takes its place, and Show3D is cleared until RestoreEngine3D runs.
			if((m_dwTypeProp & GalleryProp.No3D) != 0 && IsFlag(AttributesFlags.Show3D)) {
				m_savedEngine3D = m_engine3D;
				m_engine3D = Renderer3D.CreateDefault();
				m_attributesThis.flags &= ~AttributesFlags.Show3D;
			}
		}
		#endregion


		#region Draw
		public void DrawSeriesLabels() {
			if(m_scaleInfo.m_visibleSeriesCount == 0)
				return;

			// Series titles are drawn only when the chart has series attributes.
			ILabelCollection seriesLabels = null;
			if(m_ownerChart.HasSeriesAttributes())
				seriesLabels = m_ownerChart.Series;

			Color textColor;
			if(IsStyle(ChartStyles.Monochrome))
				textColor = Color.Black;
			else
				textColor = ResolveColor(ElementColor.PointLabel, Color.Empty);

			DrawText drawText = new DrawText(textColor, StringAlignment.Center, StringAlignment.Center);
			int minPoint, maxPoint;

			// Grid mode is used only with more than one visible series, and only when the gallery
			// takes one series per chart or the multi-gallery flag is set.
			if(m_scaleInfo.m_visibleSeriesCount > 1 && ((m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 || IsMulti(MultiFlag.Gallery))) {
				int seriesPerRow = CalcSeriesPerRow();
				int position = 0;
				m_currentSeries = m_scaleInfo.m_firstSeries;

				while(m_currentSeries <= m_scaleInfo.m_lastSeries) {
					// Each cell paints exactly one series, so the first and last series are both
					// the current one.
					m_firstSeries = m_lastSeries = m_currentSeries;
					SelectSeries(m_currentSeries);

					// A hidden series does not advance position, so the visible cells stay packed
					// with no gaps.
					if(!IsFlag(AttributesFlags.HideSeries)) {
						// The returned vertical margin is used as the height of the title band
						// drawn above the shrunken cell.
						int labelHeight = ArrangeSeriesGrid(seriesPerRow, position, m_attributesThis.volume);
						Setup3DEngine();
						PaintGallery(out minPoint, out maxPoint);
						RestoreEngine3D();

						if(seriesLabels != null && seriesLabels.Count != 0) {
							// The font is resolved once: the point-label font if one is set, else
							// the ambient font.
							if(m_labelFont == null) {
								if(m_attributesThis.pointLabels.font != null)
									m_labelFont = m_attributesThis.pointLabels.font;
								else
									m_labelFont = ((IAmbientDisplay) m_displayOwner).AmbientFont;
							}

							string text = seriesLabels[m_currentSeries];
							Rectangle rcLabel = new Rectangle(m_rcChart.X, m_rcChart.Y - labelHeight, m_rcChart.Width, labelHeight);
							drawText.DrawString(m_gx, m_labelFont, text, ref rcLabel);
						}

						position++;
					}

					// Steps by the number of series the gallery needs per chart.
					m_currentSeries += m_attributesThis.GetReqSeries();
				}
			}
			else {
				m_currentSeries = m_firstSeries = m_scaleInfo.m_firstSeries;
				m_lastSeries = m_scaleInfo.m_lastSeries;
				// Position -1 means the whole chart area, and volume 100 leaves no margin.
				ArrangeSeriesGrid(1, -1, 100);
				SelectSeries(m_currentSeries);
				Setup3DEngine();
				PaintGallery(out minPoint, out maxPoint);
				RestoreEngine3D();
			}

			// Cleared so drawing that follows is not tagged with the last series.
			m_gx.CurrentObject = null;
			drawText.Dispose();
		}

		void ComputeMarkerValue() {
			double dValue = m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint];

			// The baseline comes from YFrom when that data exists and the gallery uses initial
			// values. Otherwise it is the positive or negative stack top, and an empty stack (0)
			// gives m_fZero in both branches.
			if(m_scaleInfo.m_data.YFrom.HasData && (m_dwTypeProp & GalleryProp.UseIniValues) != 0)
				m_iniValue = m_scaleInfo.m_data.YFrom[m_currentSeries, m_currentPoint];
			else if(dValue >= 0) {
				m_iniValue = m_dAcumMax;
				if(m_dAcumMax == 0)
					m_iniValue += m_fZero;
			}
			else {
				m_iniValue = m_dAcumMin;
				if(m_dAcumMin == 0)
					m_iniValue = m_fZero - m_iniValue;
			}

			// The baseline is clamped into the axis range [m_minY, m_maxY].
			if(m_iniValue > m_maxY)
				m_iniValue = m_maxY;
			else if(m_iniValue < m_minY)
				m_iniValue = m_minY;

			if((m_flags & PaintMarkFlags.UseXData) != 0)
				m_dXValue = m_scaleInfo.m_data.X[m_currentSeries,m_currentPoint];

			if(m_nAccumulate == 0) {
				m_dValue = dValue;
				return;
			}

			m_dMarkerValue = DataValues.ValueOrZero(dValue);

			// Percentage galleries stack magnitudes, so -5 counts as 5.
			if((m_dwTypeProp & GalleryProp.Percentage) != 0)
				m_dMarkerValue = Math.Abs(m_dMarkerValue);

			// With a nonzero total, the value becomes a fraction, for example 30 / 120 = 0.25.
			if((m_nAccumulate & ACCUMFLAG.ReplacePercentage) != 0 && m_dTotalValue != 0)
				m_dMarkerValue /= m_dTotalValue;

			// Negatives stack downward and positives upward. For the values 10, -4, 6 the tops
			// become 10, then min -4, then max 16.
			if(m_dMarkerValue < 0) {
				m_dAcumMin += m_dMarkerValue;
				m_dValue = m_dAcumMin;
			}
			else {
				m_dAcumMax += m_dMarkerValue;
				m_dValue = m_dAcumMax;
			}
		}
		#endregion

		/// <summary>
		/// Picks a column count near the square root of the series count scaled by the aspect
		/// ratio. For example, 400x200 (ratio 2) with 5 series gives ceil(sqrt(10)) = 4 columns and
		/// 2 rows. The loop then trims to 3 columns, because 2 rows x 3 columns still holds all 5
		/// series.
		/// </summary>
		int CalcSeriesPerRow() {
			double ratio = (double) m_scaleInfo.m_rcChart.Width / m_scaleInfo.m_rcChart.Height;
			int seriesCount = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;
			int columns = (int) Math.Ceiling(Math.Sqrt(seriesCount * ratio));
			int rows = (seriesCount + columns - 1) / columns;

			while(rows * (columns - 1) >= seriesCount)
				columns--;

			return columns;
		}

		/// <summary>
		/// Places cell number position in a row-major grid. Cell edges come from MulDiv on the full
		/// width and height, so rounding does not build up across cells.
		/// </summary>
		int ArrangeSeriesGrid(int columns, int position, int volume) {
			int rows = 0, marginY = 0;
			RECT rcView;
			int seriesCount = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;

			if(position >= 0) {
				rows = (seriesCount + columns - 1) / columns;
				if(position >= columns * rows)
					position = columns * rows - 1;

				int width = m_scaleInfo.m_rcChart.Width;
				int height = m_scaleInfo.m_rcChart.Height;
				int column = position % columns;
				int row = position / columns;
				// Each side loses half of the unused volume share. A cell 200 px wide at volume 80
				// gets 600*20/(200*3) = 20 px cut from each side, leaving 160 px.
				int marginX = AdornmentPainter.MulDiv(width, 100 - volume, 200 * columns);
				marginY = AdornmentPainter.MulDiv(height, 100 - volume, 200 * rows);
				rcView = new RECT(m_scaleInfo.m_rcChart.left + AdornmentPainter.MulDiv(width, column, columns),
					m_scaleInfo.m_rcChart.top + AdornmentPainter.MulDiv(height, row, rows),
					m_scaleInfo.m_rcChart.left + AdornmentPainter.MulDiv(width, column + 1, columns),
					m_scaleInfo.m_rcChart.top + AdornmentPainter.MulDiv(height, row + 1, rows));
				m_rcChart = (Rectangle) rcView;
				m_rcChart.Inflate(-marginX, -marginY);
			}
			else {
				rcView = m_scaleInfo.m_rcControl;
				m_rcChart = (Rectangle) m_scaleInfo.m_rcChart;
			}

			m_scaleInfo.m_zDesp = 0;

			if(IsFlag(AttributesFlags.Show3D)) {
				// Depth is m_nDepthVal percent of the cell width.
				m_scaleInfo.m_zMax = AdornmentPainter.MulDiv(m_rcChart.Width, m_nDepthVal, 100);
				if(!m_engine3D.Rotated) {
					// Without rotation, depth is split so that zMax plus the displacement zDesp
					// stays about equal to the original depth.
					m_scaleInfo.m_zMax = (int) (m_scaleInfo.m_zMax / 1.35355);
					m_scaleInfo.m_zDesp = (int) (m_scaleInfo.m_zMax * 0.35355);
				}

				RECT rcChart = new RECT(m_rcChart.Left, m_rcChart.Top, m_rcChart.Right, m_rcChart.Bottom);
				m_engine3D.SelectView(ref rcView, ref rcChart, 0, m_scaleInfo.m_zMax);
			}
			else
				m_scaleInfo.m_zMax = 0;

			// The Y range is reread after layout and feeds the clamping in ComputeMarkerValue.
			m_axisY.GetRange(out m_minY, out m_maxY, true);
			return marginY;
		}

		/// <summary>
		/// The label width is measured from a sample at 100% with no category prefix (i = -1). When
		/// the legend is hidden, the widest X label is added, because FormatLabelText then puts
		/// category text before the percentage.
		/// </summary>
		public override void InitPercentageLabel(out PercLabelInfo percInfo)
		{	
			percInfo = new PercLabelInfo();

			percInfo.m_sb = new StringBuilder(128);

			//numeric format

			percInfo.m_sFormat = "f"+m_axisY.GetValueFormat().Decimals;

			//X labels

			percInfo.m_pLabel = m_axisX.GetLabels();
			percInfo.m_nLabelCount = percInfo.m_pLabel.Count;

			this.ApplyPointLabelLayout(true);

			// With point labels hidden, m_szSizeLabel stays empty.
			if(!m_attributesThis.pointLabels.visible)
				return;

			SizeF szEx;

			szEx = m_gx.MeasureString(this.FormatLabelText(percInfo, 1, -1), m_labelFont);

			percInfo.m_szSizeLabel = szEx.ToSize();

			if(LegendVisible())
				return;

			Size szLabel = Size.Empty;

			if(percInfo.m_nLabelCount != 0) {
				bool lineBreak;
				    szLabel = percInfo.m_pLabel.GetTextExtent(m_gx, m_labelFont, false, out lineBreak);
			}
			else if(m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared)
				szLabel = m_axisX.MeasureLabels(m_gx, m_labelFont, true);
		
			percInfo.m_szSizeLabel.Width += szLabel.Width;
		}

		public override string GetPercentageLabel(PercLabelInfo cl, double dValue) {
			return FormatLabelText(cl, dValue, m_currentPoint);
		}

		/// <summary>
		/// A custom label format takes priority. Otherwise the shared StringBuilder is reset and
		/// reused, so a returned string must not depend on a later call.
		/// </summary>
		string FormatLabelText(PercLabelInfo cl, double dValue, int i) {
			StringBuilder stringBuilder;

			if(m_attributesThis.pointLabels.format != null)
				return m_ownerChart.GetInfoString(m_attributesThis.pointLabels.format, HitType.Point, m_currentSeries, m_currentPoint, GetInfoStringFlag.None);

			stringBuilder = cl.m_sb;  
			stringBuilder.Length = 0;

			// The category prefix is added only for a real point index and only when no legend is
			// shown.
			if(i >= 0 && !LegendVisible()) {
				if(cl.m_nLabelCount != 0) {
					stringBuilder.Append(cl.m_pLabel[i]);
				}
				else if(m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared)
					stringBuilder.Append(m_axisX.GetValueFormat().FormatNumber(m_scaleInfo.m_data.X[i]));
			}

			if(m_attributesThis.pointLabels.visible) {
				if(stringBuilder.Length != 0)
					stringBuilder.Append(": ");
				// The fraction becomes a percentage. For example, 0.256 with format "f1" gives
				// "25.6%", or "label: 25.6%" with a prefix.
				dValue *= 100;
				stringBuilder.Append(dValue.ToString(cl.m_sFormat, m_culture));
				stringBuilder.Append("%");
			}

			return stringBuilder.ToString();
		}
		
		/// <summary>
		/// Only per-series accumulation restarts here, and the series totals are reloaded for
		/// m_currentSeries.
		/// </summary>
		void ResetAccumulators() {
			if((m_nAccumulate & ACCUMFLAG.PerSeries) != 0) {
				m_dAcumMax = m_dAcumMin = 0;
				m_dTotalSeries = m_scaleInfo.m_data.GetSeriesTotal(m_currentSeries, out m_dTotalSeriesP, out m_dTotalSeriesN);
			}
		}

		void ApplySeriesAttributes(int attIndex) {
			if(m_ownerChart.HasSeriesAttributes()) {
				// Works on a clone so the base attributes stay unchanged. The clone is used only
				// if ApplyAttributes reports a change.
				m_workAttributes = m_baseAttributes.Clone();
				if(m_ownerChart.Series.ApplyAttributes(attIndex, m_workAttributes)) {
					m_attributesThis = m_workAttributes;
					ApplyGalleryProp(m_attributesThis.typeProp);
				}
			}

			ResetAccumulators();
		}

		void PrepareSeries(int attIndex) {
			// The mask is read before the work attributes are replaced, so m_combinedMultiMask
			// covers both the old and new masks.
			MultiFlag multiFlag = m_workAttributes.multiMask;
			// The default series fill is applied unless EachBar is set.
			bool bOverwrite = !IsFlag(AttributesFlags.EachBar);

			if(m_ownerChart.HasSeriesAttributes()) {
				m_workAttributes = m_baseAttributes.Clone();
				if(bOverwrite) {
					SeriesAttributesCollection series = m_ownerChart.Series;
					int seriesIndex = attIndex;
					// When the collection has items, the fill index is taken from the attributes'
					// OriginalPosition instead of attIndex.
					if(series.Count > 0)
						seriesIndex = m_ownerChart.GetSeriesAttributes(attIndex).OriginalPosition;
					ApplyDefaultFill(m_workAttributes, seriesIndex);
				}
				m_ownerChart.Series.ApplyAttributes(attIndex, m_workAttributes);
				m_workAttributes.markerSize = (short)m_scaleInfo.LogicalToPhysical(m_workAttributes.markerSize);
				// A gallery that is not stacked forces stacked to No, even if the series asked for
				// stacking.
				if((m_workAttributes.typeProp & GalleryProp.Stacked)==0)
					m_workAttributes.stacked = Stacked.No;
			}
			else {
				// Without series attributes, a fresh clone is taken only when highlighting.
				// Otherwise the current work attributes are changed in place.
				if((m_flags & PaintMarkFlags.HighlightSeries) != 0)
					m_workAttributes = m_baseAttributes.Clone();
				if(bOverwrite)
					ApplyDefaultFill(m_workAttributes, attIndex);
			}

			ApplyMonochromeStyle(m_workAttributes);
			m_attributesThis = m_workAttributes;
			m_attributesThis.seriesIndex = attIndex;

			if((m_flags & PaintMarkFlags.HighlightSeries) != 0)
				DimOrHighlight(attIndex, -2, false);

			ApplyGalleryProp(m_attributesThis.typeProp);

			m_axisX = m_attributesThis.axisX;
			m_axisY = m_attributesThis.axisY;
			m_combinedMultiMask = multiFlag|m_workAttributes.multiMask;
			m_currentSeriesAttributes = attIndex;
		}

		/// <summary>
		/// Saves the side and cluster counters into the slot of the pane being left. If the Y axis
		/// belongs to another pane, that pane's state is loaded and the accumulators restart. Depth
		/// and side-by-side count are kept at least 1.
		/// </summary>
		void LoadPaneLayout(int paneIndex) {
			if(m_paneSlots == null)
				return;

			m_paneSlots[paneIndex].villageID = m_nSide;
			m_paneSlots[paneIndex].clusterID = m_nCluster;
			int newPane = m_axisY.Pane.Index;

			if(newPane != paneIndex) {
				m_dAcumMax = m_dAcumMin = 0;
				m_nDepth = Math.Max(m_scaleInfo.m_paneInfo[newPane].depth, 1);
				m_nSideBySide = Math.Max(m_scaleInfo.m_paneInfo[newPane].sideBySide, 1);
				m_nSide = m_paneSlots[newPane].villageID;
				m_nCluster = m_paneSlots[newPane].clusterID;
				// Pixel limits are moved inward by the pane offsets, with direction set by
				// m_ySign.
				m_minYPix = m_scaleInfo.m_minYPix + m_scaleInfo.m_ySign*m_paneOffsets[newPane].OffsetFromMin;
				m_maxYPix = m_scaleInfo.m_maxYPix - m_scaleInfo.m_ySign*m_paneOffsets[newPane].OffsetFromMax;
				m_rcThisPane = m_scaleInfo.m_paneInfo[newPane].bounds;
				SetClipRegion(m_rcThisPane);
			}
		}

		public override void SelectSeriesPointUIObject(int series, int point) {
		}

		/// <summary>
		/// Tags the following drawing with this series and point, and records inBetween on the tag.
		/// </summary>
		public override void SelectSeriesPointUIObject(int series, int point, bool inBetween) {
			SeriesPointIndex seriesPointIndex = new SeriesPointIndex(series, point);
			seriesPointIndex.inBetween = inBetween;
			m_gx.CurrentObject = seriesPointIndex;
		}

		/// <summary>
		/// If no series item is found, the current object is left unchanged.
		/// </summary>
		public override void SelectSeriesUIObject(int series) {
			object selected = null;

			if(m_ownerChart.HasSeriesAttributes())
				selected = m_ownerChart.Series.GetItemOrNull(series);

			if(selected == null)
				return;

			m_gx.CurrentObject = selected;
		}

		public override void SelectPointUIObject(int index) {
			object selected = null;
			// The index is mapped through GetPointIndex before the point attributes are looked up.
			index = m_scaleInfo.m_data.GetPointIndex(index);

			if(m_ownerChart.ShouldSerializePoint()) 
				selected = m_ownerChart.Points.FindAttributes(-1, index);

			if(selected == null)
				return;

			m_gx.CurrentObject = selected;
		}
	}
}
