/*
 * Paints a chart's series and works out the values, labels and hit-test objects used while doing
 * so. PaintSeriesNames drives the painting: it gives each visible series its own grid cell or the
 * whole chart, lays out that area with LayoutSeriesBounds, and wraps each PaintGallery call in
 * Prepare3DEngine and Restore3DEngine. ComputePointValue turns each data point into a start and
 * end value, using the m_dAcumMin and m_dAcumMax running totals that ResetAccumulators and
 * ApplyPaneLayout set back to zero. Percentage labels are built through one shared StringBuilder
 * that InitPercentageLabel creates.
 */
using System;
using System.Text;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesMarkPainter : PaintMarkBase
	{
		/// <summary>
		/// Sets m_iniValue (where the mark starts) and m_dValue (where it ends). With accumulation,
		/// each value is added to the running total for its sign. For example, with m_dAcumMax 10
		/// and a value of 5, the mark starts at 10 and ends at 15.
		/// </summary>
		void ComputePointValue()
		{
			double val=m_scaleInfo.m_data.Y[m_currentSeries,m_currentPoint];
			// YFrom data gives an explicit start only when the gallery allows initial values;
			// otherwise the start is the running total for the value's sign.
			if(m_scaleInfo.m_data.YFrom.HasData && (m_dwTypeProp & GalleryProp.UseIniValues)!=0) m_iniValue = m_scaleInfo.m_data.YFrom[m_currentSeries,m_currentPoint];
			else if(val>=0)
			{//Positive value
				m_iniValue=m_dAcumMax;
				if(m_dAcumMax==0) m_iniValue+=m_fZero;
			}
			else
			{//Negative value
				m_iniValue=m_dAcumMin;
				if(m_dAcumMin==0) m_iniValue=m_fZero-m_iniValue;
			}
			// Clamps the start to the current Y axis range, which LayoutSeriesBounds reads.
			if(m_iniValue>m_maxY) m_iniValue=m_maxY;
			else if(m_iniValue<m_minY) m_iniValue=m_minY;
			if((m_flags & PaintMarkFlags.UseXData)!=0) m_dXValue=m_scaleInfo.m_data.X[m_currentSeries,m_currentPoint];
			// Without accumulation the raw value is used and the running totals stay as they are.
			if((int)m_nAccumulate == 0)
			{
				m_dValue=val;
				return;
			}
			m_dMarkerValue=DataValues.a(val);
			if ((m_dwTypeProp & GalleryProp.Percentage) != 0) m_dMarkerValue=Math.Abs(m_dMarkerValue);
			// With ReplacePercentage the value becomes a share of m_dTotalValue; a total of zero
			// leaves it unscaled.
			if ((m_nAccumulate & ACCUMFLAG.ReplacePercentage)!=0 && m_dTotalValue!=0) m_dMarkerValue /= m_dTotalValue;
			if(m_dMarkerValue<0)
			{
				m_dAcumMin+=m_dMarkerValue;
				m_dValue=m_dAcumMin;
			}
			else
			{
				m_dAcumMax+=m_dMarkerValue;
				m_dValue=m_dAcumMax;
			}
		}
		/// <summary>
		/// Must be paired with Restore3DEngine. The saved engine is kept in ue so Restore3DEngine
		/// can tell whether a swap happened.
		/// </summary>
		void Prepare3DEngine()
		{
			ue = null;
			if (m_scaleInfo.m_data.X.HasData && (m_dwTypeProp & GalleryProp.XY)!=0)
				m_flags|=PaintMarkFlags.UseXData;
			else
				m_flags &= ~PaintMarkFlags.UseXData;
			// Galleries that cannot draw in 3D get a fresh engine, and Show3D is cleared while
			// they paint.
			if((m_dwTypeProp & GalleryProp.No3D) != 0 && IsFlag(AttributesFlags.Show3D))
			{
				ue = m_engine3D;
				m_engine3D = Engine3D.a();
				m_attributesThis.flags &= ~AttributesFlags.Show3D;
			}
		}
		void Restore3DEngine()
		{
			if(ue != null)
			{
				m_attributesThis.flags |= AttributesFlags.Show3D;
				m_engine3D=ue;
			}
		}
		//PaintElement functions
		public void PaintSeriesNames()
		{//Draw All
			// No visible series means nothing is laid out or painted.
			if (m_scaleInfo.m_visibleSeriesCount == 0)
				return;
			ILabelCollection m_pLabelSeries=null;
			if(m_paintedChart.au()) m_pLabelSeries=m_paintedChart.Series;
			Color m_colorText;
			if (IsStyle(ChartStyles.Monochrome)) m_colorText = Color.Black;
			else m_colorText = ResolveColor(ElementColor.ChartFill, Color.Empty);
			DrawText m_helper = new DrawText(m_colorText, StringAlignment.Center, StringAlignment.Center);
			int nDepth, nSideBySides;
			// Several visible series in a one-series gallery, or a multi-type gallery, are painted
			// one per grid cell, each with its name above it.
			if (m_scaleInfo.m_visibleSeriesCount > 1 &&
				((m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0 || IsMulti(MultiFlag.Gallery)))
			{
				int nWidthT = CalcGridColumns();
				int nOrderT = 0;
				m_currentSeries = m_scaleInfo.m_firstSeries;
				while(m_currentSeries <= m_scaleInfo.m_lastSeries)
				{
					m_lastSeries = m_firstSeries = m_currentSeries;
					SelectSeries(m_currentSeries);
					// Hidden series take no cell, because nOrderT only advances for painted
					// series.
					if(!IsFlag(AttributesFlags.HideSeries))
					{
						int nTitleHeight = LayoutSeriesBounds(nWidthT,nOrderT,(int)m_attributesThis.volume);
						Prepare3DEngine();
						PaintGallery(out nDepth, out nSideBySides);
						Restore3DEngine();
						if(m_pLabelSeries != null && m_pLabelSeries.Count != 0)
						{
							string pszText=m_pLabelSeries[m_currentSeries];
							// The title band sits in the vertical margin that LayoutSeriesBounds
							// returned.
							Rectangle rcText=new Rectangle(m_rcChart.X,m_rcChart.Y-nTitleHeight,m_rcChart.Width,nTitleHeight);
							m_helper.DrawString(graphics, m_labelFont, pszText, ref rcText);
						}
						nOrderT++;
					}
					// The loop moves ahead by the number of series the current gallery uses.
					m_currentSeries+=m_attributesThis.GetReqSeries();
				}
			}
			else
			{// One dimension
				m_firstSeries = m_currentSeries = m_scaleInfo.m_firstSeries;
				m_lastSeries = m_scaleInfo.m_lastSeries;
				LayoutSeriesBounds(1, -1, 100);
				SelectSeries(m_currentSeries);
				Prepare3DEngine();
				PaintGallery(out nDepth, out nSideBySides);
				Restore3DEngine();
			}
			graphics.CurrentObject=null;
			m_helper.Dispose();
		}

		//Private interface
		int CalcGridColumns()
		{
			// Picks a column count that suits the chart's width-to-height ratio and then drops any
			// column that is not needed. For example, a 400x200 chart with 5 groups starts at
			// ceil(sqrt(10)) = 4 columns and 2 rows, which is reduced to 3 columns because 2x2 <
			// 5.
			double dReferenceRatio=(double)(m_scaleInfo.m_rcChart).Width/(double)(m_scaleInfo.m_rcChart).Height;
			int m_nGroupsT = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;
			int nWidth =(int)Math.Ceiling(Math.Sqrt(m_nGroupsT * dReferenceRatio));
			int nHeight = (m_nGroupsT + nWidth - 1)/nWidth;
			do
			{
				if (nHeight * (nWidth - 1) < m_nGroupsT) break;
				nWidth--;
			}
			while (true);
			return nWidth;
		}
		int LayoutSeriesBounds(int nCount, // Total Items in Row or column
			int nPosition,// Current position
			int nExtra//%  extra size
			)
		{
			int nMarginV = 0;
			RECT rcSave = default(RECT);
			int m_nGroupsT = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;
			// A negative position means the whole chart area with no margin, as in the single-area
			// path.
			if (nPosition < 0)
			{
				rcSave=m_scaleInfo.m_rcControl;
				m_rcChart = (Rectangle)m_scaleInfo.m_rcChart;
				nMarginV=0;
			}
			else
			{
				int nRows = (m_nGroupsT + nCount - 1)/nCount;
				// Clamps the position to the last cell of the grid.
				if (nPosition >= nCount * nRows)
					nPosition = nCount * nRows - 1;
				int nWidth = m_scaleInfo.m_rcChart.Width, nHeight = m_scaleInfo.m_rcChart.Height;
				// For example, position 4 in 3 columns falls in column 1, row 1.
				int nColumn = nPosition % nCount, nRow = nPosition / nCount;
				int nMarginR = MathHelper.a(nWidth, 100-nExtra, 200*nCount);
				nMarginV = MathHelper.a(nHeight, 100-nExtra, 200*nRows);
				rcSave = new RECT(m_scaleInfo.m_rcChart.left + MathHelper.a(nWidth,nColumn, nCount),
					m_scaleInfo.m_rcChart.top + MathHelper.a(nHeight,nRow, nRows),
					m_scaleInfo.m_rcChart.left + MathHelper.a(nWidth,nColumn + 1, nCount),
					m_scaleInfo.m_rcChart.top + MathHelper.a(nHeight,nRow +1, nRows) );
				m_rcChart=(Rectangle)rcSave;
				m_rcChart.Inflate(-nMarginR, -nMarginV);
			}
			// m_zDesp is reset on each call so a non-3D layout never keeps an old offset.
			m_scaleInfo.m_zDesp = 0;
			if (IsFlag(AttributesFlags.Show3D))
			{
				m_scaleInfo.m_zMax = MathHelper.a( MathHelper.a(m_rcChart.Width, m_nDepthVal, 100) );
				if (!m_engine3D.Rotated)
				{
					// For example, a depth of 135 becomes an m_zMax of 99 and an m_zDesp of 35.
					m_scaleInfo.m_zMax = (int)(m_scaleInfo.m_zMax / 1.35355);
					m_scaleInfo.m_zDesp = (int)(m_scaleInfo.m_zMax * 0.35355);
				}
				RECT rcT = new RECT(m_rcChart.Left, m_rcChart.Top, m_rcChart.Right, m_rcChart.Bottom);
				m_engine3D.SelectView(ref rcSave, ref rcT, 0, m_scaleInfo.m_zMax);
			}
			else
			{
				m_scaleInfo.m_zMax = 0;
			}
			// Reloads the Y range that ComputePointValue clamps against.
			m_axisY.GetRange(out m_minY, out m_maxY, true);
			return nMarginV;
		}
		//
		//Do label info
		public override void InitPercentageLabel(out PercLabelInfo m_labelInfo)
		{
			// Creates the StringBuilder that BuildLabelText reuses. The format string comes from
			// the Y axis decimals, so 1 gives "f1".
			m_labelInfo = new PercLabelInfo();
			m_labelInfo.m_sb = new StringBuilder(128);
			m_labelInfo.m_sFormat = "f" + m_axisY.al().Decimals;
			m_labelInfo.m_pLabel = m_axisX.v();
			m_labelInfo.m_nLabelCount = m_labelInfo.m_pLabel.Count;
			InitPointLabels(true);
			// When point labels are hidden, m_szSizeLabel stays empty.
			if (!m_attributesThis.pointLabels.visible)
				return;
			// Measures a sample label for 100% with no point index, so no category text is
			// included.
			Size extent = graphics.MeasureString(BuildLabelText(m_labelInfo, 1.0, -1), m_labelFont).ToSize();
			m_labelInfo.m_szSizeLabel = extent;
			// When no legend box is shown, labels carry the category or X text, so the widest axis
			// label is added to the width.
			if (IsLegendBoxVisible())
				return;
			Size justT = Size.Empty;
			if(m_labelInfo.m_nLabelCount != 0)
			{
				bool nIrrelevantVar;
				justT=m_labelInfo.m_pLabel.GetTextExtent(graphics,m_labelFont, false, out nIrrelevantVar);
			}
			else if(m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared)
				justT= m_axisX.MeasureLabels(graphics,m_labelFont,true);
			m_labelInfo.m_szSizeLabel.Width+=justT.Width;
		}
		public override string GetPercentageLabel(PercLabelInfo labelInfo,double value)
		{
			return BuildLabelText(labelInfo, value, m_currentPoint);
		}
		/// <summary>
		/// A custom format takes priority and ignores both value and pointIndex, using
		/// m_currentPoint instead. Otherwise, for example, category "Q1" with a value of 0.25 and
		/// format "f1" gives "Q1: 25.0%".
		/// </summary>
		string BuildLabelText(PercLabelInfo labelInfo,double value,int pointIndex)
		{
			if (m_attributesThis.pointLabels.format != null)
				return m_paintedChart.GetInfoString(m_attributesThis.pointLabels.format, HitType.Point, m_currentSeries, m_currentPoint, GetInfoStringFlag.Default);
			StringBuilder m_pSb=labelInfo.m_sb;
			m_pSb.Length=0;
			// Category text is left out when a legend box is visible.
			if(pointIndex>=0 && !IsLegendBoxVisible())
			{
				if(labelInfo.m_nLabelCount!=0) m_pSb.Append(labelInfo.m_pLabel[pointIndex]);
				else if(m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared) m_pSb.Append(m_axisX.al().FormatNumber(m_scaleInfo.m_data.X[pointIndex]));
			}
			if(m_attributesThis.pointLabels.visible)
			{
				if(m_pSb.Length!=0) m_pSb.Append(": ");
				value *= 100.0;
				m_pSb.Append(value.ToString(labelInfo.m_sFormat, m_culture));
				m_pSb.Append("%");
			}
			return m_pSb.ToString();
		}
		// percentages
		void ResetAccumulators()
		{//Each time we dimension per Serie
			// Totals restart only when accumulation is per series; otherwise they carry on across
			// series.
			if((m_nAccumulate & ACCUMFLAG.PerSeries)!=0)
			{
				m_dAcumMin=m_dAcumMax=0.0;
				m_dTotalSeries=m_scaleInfo.m_data.GetSeriesTotal(m_currentSeries,out m_dTotalSeriesP,out m_dTotalSeriesN);
			}
		}
		void LoadSeriesAttributes(int series)
		{
			if(m_paintedChart.au())
			{
				// Works on a clone of the global attributes; m_attributesThis changes only when
				// the series has attributes of its own.
				m_activeAttributes = m_globalAttributes.Clone();
				if(m_paintedChart.Series.a(series, m_activeAttributes))
				{
					m_attributesThis=m_activeAttributes;
					ApplyGalleryProp(m_attributesThis.typeProp);
				}
			}
			ResetAccumulators();
		}
		void ApplySeriesAttributes(int series)
		{
			// The previous multiMask is kept so that ui combines the old and the new masks.
			MultiFlag multiMaskPrevious = m_activeAttributes.multiMask;
			// Default colors per series are applied unless EachBar colors every point separately.
			bool bEachBar = !IsFlag(AttributesFlags.EachBar);
			if(m_paintedChart.au())
			{
				m_activeAttributes=m_globalAttributes.Clone();
				if(bEachBar)
				{
					int seriesIndex = series;
					if(m_paintedChart.Series.Count > 0) seriesIndex = m_paintedChart.GetSeriesAttributes(series).OriginalPosition;
					ApplyColorDefaults(m_activeAttributes, seriesIndex);
				}
				m_paintedChart.Series.a(series, m_activeAttributes);
				// Marker size is stored in logical units and converted to physical units here.
				m_activeAttributes.markerSize = (short)m_scaleInfo.LogicalToPhysical(m_activeAttributes.markerSize);
				if((m_activeAttributes.typeProp & GalleryProp.Stacked) == 0) m_activeAttributes.stacked = Stacked.No;
			}
			else
			{
				if((m_flags & PaintMarkFlags.HighlightSeries) != 0) m_activeAttributes=m_globalAttributes.Clone();
				if(bEachBar) ApplyColorDefaults(m_activeAttributes, series);
			}
			ApplyMonochromeStyle(m_activeAttributes);
			m_attributesThis=m_activeAttributes;
			m_attributesThis.seriesIndex=series;
			if((m_flags & PaintMarkFlags.HighlightSeries) != 0)
				DimOrHighlight(series,-2,false);
			ApplyGalleryProp(m_attributesThis.typeProp);
			m_axisX=m_attributesThis.axisX;
			m_axisY=m_attributesThis.axisY;
			ui = multiMaskPrevious | m_activeAttributes.multiMask;
			m_currentSeriesAttributes=series;
		}
		/// <summary>
		/// Stores the current side and cluster counts for this pane. If the Y axis belongs to
		/// another pane, that pane's layout, pixel range and clip are loaded, and the stacking
		/// totals restart.
		/// </summary>
		void ApplyPaneLayout(int pane)
		{
			if(ug==null) return;
			ug[pane].a=m_nSide; ug[pane].b=m_nCluster;
			int axisPane = m_axisY.Pane.Index;
			if(axisPane == pane) return;
			m_dAcumMax = m_dAcumMin=0.0;
			m_nDepth = Math.Max(m_scaleInfo.m_paneInfo[axisPane].depth, 1);
			m_nSideBySide = Math.Max(m_scaleInfo.m_paneInfo[axisPane].sideBySide, 1);
			m_nSide = ug[axisPane].a;
			m_nCluster = ug[axisPane].b;
			// Pane offsets are applied along m_ySign, so the pixel range narrows from both ends
			// whichever way Y runs.
			m_minYPix=m_scaleInfo.m_minYPix+m_scaleInfo.m_ySign * m_panes[axisPane].OffsetFromMin;
			m_maxYPix=m_scaleInfo.m_maxYPix-m_scaleInfo.m_ySign * m_panes[axisPane].OffsetFromMax;
			m_rcThisPane = m_scaleInfo.m_paneInfo[axisPane].bounds;
			SetClipRegion(m_rcThisPane);
		}

		public override void SelectSeriesPointUIObject(int seriesIndex,int pointIndex)
		{
		}		
		public override void SelectSeriesPointUIObject(int seriesIndex,int pointIndex, bool inBetween)
		{
			SeriesPointIndex sData = new SeriesPointIndex(seriesIndex, pointIndex);
			sData.inBetween = inBetween;
			graphics.CurrentObject = sData;
		}
		/// <summary>
		/// When a series has no attribute object, the current object stays unchanged.
		/// </summary>
		public override void SelectSeriesUIObject(int seriesIndex)
		{
			object serieAttr;
			if(m_paintedChart.au()) serieAttr = m_paintedChart.Series.a(seriesIndex);
			else serieAttr = null;
			if(serieAttr != null)graphics.CurrentObject=serieAttr;
		}
		public override void SelectPointUIObject(int pointIndex)
		{
			object serieAttr;
			// The displayed index is mapped to a data point index before its attributes are looked
			// up.
			pointIndex=m_scaleInfo.m_data.GetPointIndex(pointIndex);
			if(m_paintedChart.ShouldSerializePoint()) serieAttr = m_paintedChart.Points.FindAttributes(-1, pointIndex);
			else serieAttr = null;
			if(serieAttr != null)graphics.CurrentObject=serieAttr;
		}
	}
}
