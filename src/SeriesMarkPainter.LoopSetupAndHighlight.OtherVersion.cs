/*
 * Sets up and steps through the painting of chart series marks, and dims or highlights their
 * attributes. InitializePaintRange must run first: it clones the attributes into a working copy,
 * works out the series and point range and the direction of travel, and returns false when there
 * is nothing to draw. BeginLoop then prepares one series/point step from the current series and
 * point fields. ReleaseResources closes the pass by disposing drawing objects and ending the 3D
 * paint begun at setup. The highlight methods change only the working copy.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesMarkPainter : PaintMarkBase 
	{
		//-----------------------------------------------------------------------------
		#region ** I n i t i a l i z e P a i n t R a n g e **
		public bool InitializePaintRange(bool bAxis)
		{
			// Paired with EndPaint in ReleaseResources; both are skipped when there is no 3D
			// engine.
			if (m_engine3D != null)
				m_engine3D.BeginPaint();
			// Per-point changes such as dimming and hidden markers go to this clone, so
			// m_attributes keeps the series values; m_ptrAttributes refers to the same clone.
			m_attributesThis = (AttributesBase)m_attributes.Clone();
            m_ptrAttributes= m_attributesThis;
			// Adds Color to the mask that BeginLoop copies into m_dwMultiMask on every step while
			// any highlight mode is set.
			if (m_modeHighlight != HighlightModes.None)
				m_paintMultiMask |= MultiFlag.Color;

			SetAttributes(m_attributesThis.typeProp);
			m_bAxis = bAxis;

			m_rcChart = (Rectangle) m_scaleInfo.m_rcChart;
			m_rcThisPane = m_rcChart;

			m_bFirst = true;
			m_previousSeries = m_previousPoint = -1;
			if(bAxis)
			{
				// An empty range returns false before the brush is created.
				if(m_scaleInfo.m_nNumMark == 0 || m_scaleInfo.m_visibleSeriesCount == 0)
					return false;

				// Points available from the scroll position: 10 marks, 25 points and scroll 20 on
				// a normal axis give min(10, 5) = 5; an inverted axis adds the scroll position
				// instead.
				int nPointCount = Math.Min(m_scaleInfo.m_nNumMark, 
					m_chart.AxisX.Inverted ? (m_scaleInfo.m_pointCount + m_scaleInfo.m_nScrollPos) :
					(m_scaleInfo.m_pointCount - m_scaleInfo.m_nScrollPos));

				m_firstSeries = m_scaleInfo.m_firstSeries;
				m_lastSeries = m_scaleInfo.m_lastSeries;

				// Clamp to the available count, then offset by the scroll: with 5 points and
				// scroll 20, a first point of 7 becomes 4 + 20 = 24.
				m_firstPoint = Math.Min(m_scaleInfo.m_firstPoint, nPointCount - 1) + m_scaleInfo.m_nScrollPos;
				m_lastPoint = Math.Min(m_scaleInfo.m_lastPoint, nPointCount - 1) + m_scaleInfo.m_nScrollPos;
				if(m_fullPaint)
				{
					nPointCount = m_scaleInfo.m_pointCount;
					m_firstPoint = 0;
					m_lastPoint = nPointCount - 1;
				}
				// Shift by the points left out: 25 points with 5 shown adds 20.
				if(m_chart.AxisX.Inverted)
				{
					m_firstPoint += m_scaleInfo.m_pointCount-nPointCount;
					m_lastPoint += m_scaleInfo.m_pointCount-nPointCount;
				}
				m_pointSign = m_scaleInfo.m_pointSign; 
				m_seriesSign = m_scaleInfo.m_seriesSign;
				// Detection walks the points in reverse; series are reversed too unless the chart
				// is stacked or multi-stacked.
				if(m_bDetecting)
				{
					LayoutHelper.Swap(ref m_firstPoint, ref m_lastPoint);
					m_pointSign = -m_pointSign;

					if(m_attributesThis.stacked == StackType.None && !m_scaleInfo.m_multiStacked)
					{
						m_seriesSign = -m_seriesSign;
						LayoutHelper.Swap(ref m_firstSeries, ref m_lastSeries);
					}
				}

				// Cluster and side-by-side slots start at 0 when going forward and at the last
				// index, e.g. 2 for depth 3, when going backward.
				m_nCluster = (m_seriesSign > 0) ? 0 : m_nDepth-1;
				m_nSide = (m_seriesSign > 0) ? 0 : m_nSideBySide-1;
				m_nThisCluster = GetReqSeries(m_firstSeries);
				if(m_paneSlots != null)
				{
					for(int n = 0; n < m_paneSlots.Length; ++n)
					{
						m_paneSlots[n].clusterID = (m_seriesSign > 0) ? 0 : m_scaleInfo.m_paneInfo[n].depth-1;
						m_paneSlots[n].villageID = (m_seriesSign > 0) ? 0 : m_scaleInfo.m_paneInfo[n].sideBySide-1;
					}
				}

				m_currentSeries = m_firstSeries;
				m_currentPoint = m_firstPoint;

				m_xyIndex = m_xyValue = -1;
				m_brushClipped = new SolidBrush(Color.Gray);

				// Marks to paint, e.g. 5 points times 3 visible series is 15; a result of 0 makes
				// the method return false.
				m_nValues = nPointCount * m_scaleInfo.m_visibleSeriesCount;

				m_minYPix = m_scaleInfo.m_minYPix;
				m_maxYPix = m_scaleInfo.m_maxYPix;
				m_minXPix = m_scaleInfo.m_minXPix;
				m_maxXPix = m_scaleInfo.m_maxXPix;
			}
			else
			{
				// Without an axis all marks are walked forward from 0, and the method returns
				// before the label organizer, line info and remembered colors are reset.
				m_firstSeries = m_scaleInfo.m_firstSeries;
				m_lastSeries = m_scaleInfo.m_lastSeries;
				m_firstPoint = 0;
				m_lastPoint = m_scaleInfo.m_nNumMark - 1;
				m_pointSign = 1;
				m_seriesSign = 1;
				return true;
			}
			// The organizer is kept only when point labels are visible and it is enabled; it is
			// cleared again in ReleaseResources.
			if(m_chart.AllSeries.PointLabels.Visible)
				if((m_ptrLabelOrganizer = m_chart.AllSeries.PointLabelOrganizer).Enabled == false)
				{
					m_ptrLabelOrganizer = null;
				}
				else
					m_ptrLabelOrganizer.Initialize();
			m_lineInfo = new LineInfo();
			// Reset values remembered from the previous mark.
			m_ptLast = Color.Empty;
			m_ptrLast = Color.Empty;
			m_ptLastHatch = HatchStyle.Horizontal;
			return m_nValues > 0;
		}
		#endregion
		#region ** R e l e a s e R e s o u r c e s **
		/// <summary>
		/// Each object is nulled after disposal, so a repeated call skips it.
		/// </summary>
		public void ReleaseResources()
		{
			if(m_brushClipped != null)
			{
				m_brushClipped.Dispose();
				m_brushClipped = null;
			}
			// Fill brush, font, pens and label objects are disposed only when the pass was not a
			// detection pass.
			if(!m_bDetecting)
			{
				if(m_brushFill != null)
				{
					m_brushFill.Dispose();
					m_brushFill = null;
				}

				if(m_markerFont != null)
				{
					m_markerFont.Dispose();
					m_markerFont = null;
				}

				if(m_penBorder != null)
				{
					m_penBorder.Dispose();
					m_penBorder = null;
				}

				if(m_penMarker != null)
				{
					m_penMarker.Dispose();
					m_penMarker = null;
				}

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
			// Created lazily by DimmedColor.
			if(m_bitmapDetect != null)
			{
				m_bitmapDetect.Dispose();
				m_bitmapDetect = null;
			}
			if(m_gxUtil != null)
			{
				((IDisposable)m_gxUtil).Dispose();
				m_gxUtil = null;
			}
			if (m_engine3D != null)
				m_engine3D.EndPaint();
			if(m_auxResource != null)
			{
				m_auxResource.Dispose();
				m_auxResource = null;
			}
			if(m_auxResourceAlt != null)
			{
				m_auxResourceAlt.Dispose();
				m_auxResourceAlt = null;
			}
			if(m_ptrLabelOrganizer!=null)
			{
				m_ptrLabelOrganizer.Clear();
				m_ptrLabelOrganizer = null;
			}
		}
		#endregion
		#region ** H i g h l i g h t **
		public bool IsHighlightActive
		{
			get { return m_modeHighlight != HighlightModes.None; }
		}

		/// <summary>
		/// Highlighted marks get the manager's highlight attributes unless NoHighlightAttr is set;
		/// dimmed marks get faded colors only in Dimmed mode; any other state only updates
		/// m_highlightState.
		/// </summary>
		public override void ApplyHighlight(HighlightState state)
		{
			m_highlightState = state;
			if(state == HighlightState.Highlighted)
			{
				if ((m_flags & PaintMarkFlags.NoHighlightAttr) == 0)
					m_highlightManager.ApplyHighlight(m_attributesThis);
			}
			else if ((m_modeHighlight & HighlightModes.Dimmed) != 0 && state == HighlightState.Dimmed)
			{
				m_attributesThis.color = DimmedColor(m_attributesThis.color);
				m_attributesThis.alternateColor = DimmedColor(m_attributesThis.alternateColor);
				m_attributesThis.pointLabels.textColor = DimmedColor(m_attributesThis.pointLabels.textColor);
				m_attributesThis.pointLabels.backColor = DimmedColor(m_attributesThis.pointLabels.backColor);
				m_attributesThis.pointLabels.borderColor = DimmedColor(m_attributesThis.pointLabels.borderColor);
				m_attributesThis.multiMask |= MultiFlag.BorderColor | MultiFlag.Color | MultiFlag.PointLabelTextColor | MultiFlag.PointLabelBackColor | MultiFlag.PointLabelBorderColor;
			}
		}

		/// <summary>
		/// True for any state but Normal.
		/// </summary>
		public override bool DimOrHighlight(int nSeriesIndex, int nMarkIndex, bool bInBetween)
		{
			HighlightState state = GetHighlightState(nSeriesIndex, nMarkIndex, bInBetween);
			ApplyHighlight(state);
			return state != HighlightState.Normal;
		}

		/// <summary>
		/// Negative series indexes are sentinels: -3 gives Normal, -2 gives Highlighted without
		/// asking the manager, -1 checks the point alone. Otherwise a mark index of 0 or more
		/// checks the series-point pair and a negative one the whole series; only the fields for
		/// the chosen type are set on m_checker.
		/// </summary>
		HighlightState GetHighlightState(int nSeriesIndex, int nMarkIndex, bool bInBetween)
		{
			HighlightType type;
			if (nSeriesIndex == -3)
				return HighlightState.Normal;
			if (nSeriesIndex == -2)
				return HighlightState.Highlighted;
			if (nSeriesIndex == -1)
			{
				type = HighlightType.Point;
				m_checker.Point = nMarkIndex;
			}
			else if (nMarkIndex >= 0)
			{
				type = HighlightType.SeriesPoint;
				m_checker.Series = nSeriesIndex;
				m_checker.Point = nMarkIndex;
				m_checker.InBetween = bInBetween;
			}
            else
            {
                type = HighlightType.Series;
                m_checker.Series = nSeriesIndex;
			}

			return m_highlightManager.GetState(type, m_checker);
		}

		public Color GetHighlightedColor(Color color, HighlightState highlight)
		{
			// Dims both Dimmed and Never states, but only in Dimmed mode.
			if (((m_modeHighlight & HighlightModes.Dimmed) != 0) && ((highlight == HighlightState.Dimmed) || (highlight == HighlightState.Never)))
				return DimmedColor(color);
			return color;
		}

		/// <summary>
		/// Fades with alpha 32, or 96 for single-series galleries; Color.Empty is returned
		/// unchanged.
		/// </summary>
		public override Color DimmedColor(Color color)
		{
			if (color == Color.Empty)
				return color;
			GalleryProp prop = m_attributes.typeProp;
			int alpha = 32;
			if ((prop & GalleryProp.OneSeries) != 0)
				alpha = 96;
			color = LayoutHelper.GetAlphaColor(alpha, color);
			// Without transparency, the faded color is painted over white on a 1x1 bitmap and the
			// opaque pixel read back, so the look is kept with no alpha.
			if ((prop & GalleryProp.NoTransparency) != 0)
			{
				if (m_bitmapDetect == null)
				{
					m_bitmapDetect=new Bitmap(1,1);
					Graphics ptrGraphics=Graphics.FromImage(m_bitmapDetect);
					m_gxUtil = new GraphicsEx(ptrGraphics);
				}
				// Reset to white on each call so the previous result does not blend in.
				m_bitmapDetect.SetPixel(0, 0, Color.White);
				Brush brush = new SolidBrush(color);
				m_gxUtil.FillRectangle(brush, 0, 0, 4, 4);
				brush.Dispose();
				color = m_bitmapDetect.GetPixel(0, 0);
			}
			return color;
		}
        #endregion
		#region ** CurrentAttributes **
		/// <summary>
		/// The original attributes, not the working copy changed by highlighting and marker steps.
		/// </summary>
		public override AttributesBase CurrentAttributes
		{
			get { return m_attributes; }
		}
		#endregion
		#region ** BeginLoop **
		/// <summary>
		/// Work tied to a new series or a new point runs only when m_currentSeries or
		/// m_currentPoint differs from the previous one.
		/// </summary>
		public override void BeginLoop()
		{
			m_dwMultiMask = m_paintMultiMask;
			m_pointMultiMask = 0;
			int nSerieType = m_currentSeries;
			if(m_currentSeries != m_previousSeries) 
			{
				m_clippedFlags = m_clippedFlagsLast = 0;
				m_hiddenCount = 0;
				int nPane = m_axisY.Pane.Index;
				nSerieType = SelectSeries(m_currentSeries);
				LoadPaneLayout(nPane);

				// Clears the stack flags
				m_flags &= ~(PaintMarkFlags.FirstStack | PaintMarkFlags.LastStack | PaintMarkFlags.MiddleStack);

				// Sets first, middle or last flags as needed
				if(IsMulti(MultiFlag.Stacked | MultiFlag.Gallery))
					m_flags |= (PaintMarkFlags)m_scaleInfo.m_paintFlags[m_currentSeries];
				else if(m_attributesThis.stacked != StackType.None)
				{
					// Without per-series stack flags, position comes from the range ends: series
					// 0, 1, 2 get First, Middle, Last; a lone series gets both First and Last.
					if(m_currentSeries == m_firstSeries)
						m_flags |= PaintMarkFlags.FirstStack;
					if(m_currentSeries == m_lastSeries)
						m_flags |= PaintMarkFlags.LastStack;
					if(m_currentSeries != m_firstSeries && m_currentSeries != m_lastSeries)
						m_flags |= PaintMarkFlags.MiddleStack;
				}
			}

			// For connected series the first point is selected only with highlighting on; later
			// points going forward select the point before.
			if(m_bConnected && m_currentPoint == m_firstPoint) 
			{
				if((m_modeHighlight & HighlightModes.On) != 0)
					SelectPoint(nSerieType, m_currentPoint, true);
			} 
			else
				SelectPoint(
					nSerieType, 
					(m_bConnected && m_pointSign > 0) ? m_currentPoint-1 : m_currentPoint, 
					true);

			m_nOriginalMarkerShape = m_attributesThis.markerShape;
			int nPoint = m_currentPoint, nStep=0;
			// Markers show every nStep points: connected with step 3 keeps 0, 3, 6 and step -3
			// keeps 1, 4, 7; unconnected, step 3 keeps 2, 5, 8 and -3 keeps 0, 3, 6. Step 0 or 1
			// keeps all; a clipped connected series keeps none.
			if(m_attributesThis.markerStep < 0)
			{
				nStep=-m_attributesThis.markerStep;
				nPoint += nStep-1;
			}
			else
				nStep = Math.Max(m_attributesThis.markerStep, (short)1);
			if(m_bConnected ? (m_clippedFlags != 0 || nPoint % nStep != 0) : ((nPoint+1) % nStep != 0)) 
				m_attributesThis.markerShape = MarkerShape.None;
			m_bPaint=true;

			if(!m_bAxis) 
			{
				ComputeMarkerValue();
				return;
			}
			m_xyDist = m_scaleInfo.m_xyDist;
			if(m_uniformDistance) 
			{
				// With a pixel remainder, a point whose rounded start plus the width misses the
				// next rounded start gets one more pixel: at 10.5 pixels per unit and width 10,
				// point 0 gets 11 and point 1 gets 10.
				bool bMultiPlace = m_scaleInfo.m_nRemainder != 0 ? ((((int)(m_currentPoint*m_chart.AxisX.PixelsPerUnit + 0.5) + m_xyDist) != (int)((m_currentPoint+1)*m_chart.AxisX.PixelsPerUnit + 0.5))) : false;
				if(bMultiPlace) 
				{
					m_xyDist++;
				}
			}
			else 
				m_xyDist = m_axisX.GetDistance(m_xyDist, m_currentPoint);
			// Mark width as a percentage of spacing, e.g. 10 at volume 80 gives 8.
			m_xyWidth = m_xyDist * m_attributesThis.volume / 100;


			if(m_currentPoint != m_previousPoint) 
			{
				m_dAcumMax = m_dAcumMin = 0.0;
				if((m_nAccumulate & ACCUMFLAG.PerValue) != 0) 
				{
					// Totals are read once per point; with ReplacePercentage on a non-percentage
					// axis, 250 becomes 2.5.
					m_dTotalValue = m_scaleInfo.m_data.GetPointTotal(
						m_currentPoint, out m_dTotalValueP, out m_dTotalValueN);
					if((m_nAccumulate & ACCUMFLAG.ReplacePercentage)!=0 && !m_attributes.axisY.LabelsFormat.IsPercentage)
						m_dTotalValue /= 100.0;
				}
			}

			ComputeMarkerValue();
			m_xyZero = m_axisY.ValueToPixel(m_scaleInfo, m_iniValue);
			m_xyIndex = GetMarkerPos(m_currentSeries, m_currentPoint, out m_dXValue);

			// The counter drops by one per step and blocks painting while nonzero. A hidden point
			// in a connected series sets it to 1 when interpolating, else 2, so without
			// interpolation the next visible point is also skipped.
			if(m_hiddenCount != 0) 
				m_hiddenCount--;
			if(m_scaleInfo.m_data.IsHidden(m_currentSeries, m_currentPoint)) 
			{
				m_hidden = true;
				m_xyValue = m_minYPix;
				if(m_bConnected && m_hiddenCount == 0) 
					m_hiddenCount = m_scaleInfo.m_data.InterpolateHidden ? 1 : 2;
				else
					m_hiddenCount++;
			} 
			else 
			{
				m_xyValue = m_axisY.ValueToPixel(m_scaleInfo, m_dValue);
				m_hidden = false;
			}
			m_bPaint = m_bPaint && m_hiddenCount == 0;
			// Centers depth in the cluster slot: zDist 20, zWidth 12, cluster 2 gives 40 + 4 = 44.
			m_p3DMarker.z = m_nCluster * m_zDist + (m_zDist-m_zWidth)/2;
		}
		#endregion

    }
}
