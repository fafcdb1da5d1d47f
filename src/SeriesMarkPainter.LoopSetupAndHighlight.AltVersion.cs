/*
 * Sets up and drives the per-mark paint loop for a chart series painter. PrepareScale clones the
 * global attributes into a working set, works out the series and point range to walk (allowing for
 * scrolling, an inverted X axis and reversed order while detecting) and resets the loop cursors.
 * BeginLoop then runs for each current series and point: it selects attributes when the series
 * changes, decides marker visibility from the marker step and converts the value and position to
 * pixels. The highlight methods resolve a state for each series or point and either apply
 * highlight attributes or dim the working colours. DisposeResources frees the drawing objects
 * created along the way and ends the 3D paint.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	///<exclude/>
	sealed internal partial class SeriesMarkPainter : PaintMarkBase
	{
		///<exclude/>
		public bool PrepareScale( bool bAxis )
		{
			// The 3D engine's BeginPaint here is paired with the EndPaint call in
			// DisposeResources.
			if( m_engine3D!=null ) m_engine3D.BeginPaint( );
			// Later per-mark edits, such as dimmed colours and a cleared marker shape, are made on
			// this cloned working set, which also becomes the active attributes.
			m_attributesThis = (AttributesBase)m_globalAttributes.Clone();
			m_activeAttributes=m_attributesThis;
			// When any highlight mode is on, the Color bit is added to uh, and BeginLoop copies uh
			// into m_dwMultiMask on every call.
			if( m_modeHighlight!=Highlight.HighlightModes.None){ uh|=MultiFlag.Color;}
			ApplyGalleryProp( m_globalAttributes.typeProp );
			m_bAxis = bAxis;
			m_rcChart = (System.Drawing.Rectangle)m_scaleInfo.m_rcChart;
			m_rcThisPane = m_rcChart;
			m_bFirst = true;
			m_previousSeries = m_previousPoint = -1;
			// Without an axis, the loop covers all marks and the full series range in forward
			// order, and returns true without checking any counts.
			if(!bAxis)
			{
				m_firstSeries=m_scaleInfo.m_firstSeries;
				m_lastSeries=m_scaleInfo.m_lastSeries;
				m_firstPoint=0;
				m_lastPoint=m_scaleInfo.m_nNumMark-1;
				m_pointSign=1;
				m_seriesSign=1;
				return true;
			}
			if( m_scaleInfo.m_nNumMark==0 ) return false; // no data available

			if( m_scaleInfo.m_visibleSeriesCount==0 ) return false;
			// count is the number of points left after scrolling, capped by m_nNumMark: with 100
			// points, scroll 30 and no inversion that gives 70, and with m_nNumMark 50 it becomes
			// 50.
			int count=Math.Min(m_scaleInfo.m_nNumMark,
				(m_paintedChart.AxisX.Inverted ? m_scaleInfo.m_pointCount+m_scaleInfo.m_nScrollPos : m_scaleInfo.m_pointCount-m_scaleInfo.m_nScrollPos));
			m_firstSeries=m_scaleInfo.m_firstSeries;
			m_lastSeries=m_scaleInfo.m_lastSeries;
			// Both ends are clamped to count-1 and then shifted by the scroll: first 0, last 60,
			// count 50 and scroll 30 give a range of 30 to 79.
			m_firstPoint=Math.Min(m_scaleInfo.m_firstPoint,count-1)+m_scaleInfo.m_nScrollPos;
			m_lastPoint=Math.Min(m_scaleInfo.m_lastPoint,count-1)+m_scaleInfo.m_nScrollPos;
			if(m_paintedChart.AxisX.Inverted)
			{
				// On an inverted axis the range moves by pointCount-count, so with 100 points and
				// count 50 both ends move up by 50.
				m_firstPoint+=m_scaleInfo.m_pointCount-count;
				m_lastPoint+=m_scaleInfo.m_pointCount-count;
			}
			m_pointSign=m_scaleInfo.m_pointSign;
			m_seriesSign=m_scaleInfo.m_seriesSign;
			// While detecting, points are walked in reverse. Series are reversed too, but only for
			// unstacked charts that are not multi-stacked.
			if( m_bDetecting)
			{
				MathHelper.Swap(ref m_firstPoint,ref m_lastPoint);
				m_pointSign=-m_pointSign;
				if(m_attributesThis.stacked==Stacked.No && !m_scaleInfo.m_multiStacked)
				{
					m_seriesSign=-m_seriesSign;
					MathHelper.Swap(ref m_firstSeries,ref m_lastSeries);
				}
			}

			// The cluster and side indices start at the first or the last slot, matching the
			// direction the series are walked.
			m_nCluster=m_seriesSign>0?0:m_nDepth-1;
			m_nSide=m_seriesSign>0?0:m_nSideBySide-1;
			m_nThisCluster=GetReqSeries( m_firstSeries );

			// The per-pane counters follow the same rule, using each pane's own depth and
			// side-by-side count.
			if(ug!=null)
				for(int i=0;i<ug.Length;i++)
			{
				ug[i].b = m_seriesSign>0 ? 0 : m_scaleInfo.m_paneInfo[i].depth-1;
				ug[i].a = m_seriesSign>0 ? 0 : m_scaleInfo.m_paneInfo[i].sideBySide-1;
			}

			m_currentSeries=m_firstSeries;
			m_currentPoint=m_firstPoint;
			m_xyIndex=m_xyValue=-1;
			m_brushClipped=new System.Drawing.SolidBrush(System.Drawing.Color.Gray);
			// PrepareScale reports success only when count times the visible series count is
			// positive.
			m_nValues = count*m_scaleInfo.m_visibleSeriesCount;

			m_minYPix=m_scaleInfo.m_minYPix;
			m_maxYPix=m_scaleInfo.m_maxYPix;
			m_minXPix=m_scaleInfo.m_minXPix;
			m_maxXPix=m_scaleInfo.m_maxXPix;

			// The organizer is stored only when point labels are visible; if it is not enabled,
			// the field is cleared to null.
			if(m_paintedChart.AllSeries.PointLabels.Visible)
			{
				m_labelOrganizer=m_paintedChart.AllSeries.PointLabelOrganizer;
				if(m_labelOrganizer.Enabled)
				{
					m_labelOrganizer.e();
				}
				else
				{
					m_labelOrganizer = null;
				}
			}

			us = new LineInfo();
			up=System.Drawing.Color.Empty;
			ur=System.Drawing.Color.Empty;
			ut=System.Drawing.Drawing2D.HatchStyle.Horizontal;

			return m_nValues>0;
		}

		///<exclude/>
		public override void BeginLoop()
		{
			// The multi-mask is reset from uh at the start of every iteration.
			m_dwMultiMask = uh;
			ui = 0;
			int serIndex = m_currentSeries;
			// A series change resets the clipped flags and the hidden counter, then selects the
			// series and applies its pane's layout.
			if( m_currentSeries != m_previousSeries )
			{
				m_clippedFlags = m_clippedFlagsLast = 0;
				m_hiddenCount=0;
				int iPane = m_axisY.Pane.Index;
				serIndex = SelectSeries( m_currentSeries );
				ApplyPaneLayout(iPane);
			}
			// For connected series walked forward, the previous point is selected. On the first
			// point of a connected series, a point is selected only when the On highlight bit is
			// set.
			if( !m_bConnected || m_currentPoint != m_firstPoint )
			{
				SelectPoint( serIndex, m_bConnected && m_pointSign>0 ? m_currentPoint-1 : m_currentPoint, true );
			}
			else if( (m_modeHighlight & Highlight.HighlightModes.On)!=0 )
			{
				SelectPoint( serIndex, m_currentPoint, true );
			}

			// The shape is saved because the step test below may set it to None.
			m_nOriginalMarkerShape=m_attributesThis.markerShape;
			int max = m_currentPoint;
			int md=0;
			// A positive step shows a marker every md points; with a step of 3 on an unconnected
			// series, (max+1)%3 passes at points 2, 5 and 8. A step of -3 adds 2 to max, so
			// markers fall at 0, 3 and 6. A step of 0 becomes 1, so every point gets a marker.
			if( m_attributesThis.markerStep >= 0 )
			{
				md = Math.Max(m_attributesThis.markerStep,(System.Int16)1);
			}
			else
			{
				md = -m_attributesThis.markerStep;
				max += md-1;
			}
			if( m_bConnected )
			{
				// Connected series test max%md instead (a step of 3 gives points 0, 3 and 6), and
				// any clipped flag also hides the marker.
				if( m_clippedFlags!=0 || max%md!=0 )
				{
					m_attributesThis.markerShape=MarkerShape.None;
				}
			}
			else
			if( (max+1)%md!=0 )
			{
				m_attributesThis.markerShape=MarkerShape.None;
			}

			m_bPaint=true;

			if( m_bAxis )
			{
				m_xyDist=m_scaleInfo.m_xyDist;
				// When uu is set and the pixel ratio leaves a remainder, one pixel is added if
				// integer positions drift. For example, at 10.4 pixels per unit, point 2 gives 20
				// + 10 = 30 against (int)31.7 = 31, so the distance becomes 11.
				if( !uu )
				{
					m_xyDist=m_axisX.GetDistance( m_xyDist, m_currentPoint );
				}
				else if( m_scaleInfo.m_nRemainder!=0 &&
					(int)(m_currentPoint*m_paintedChart.AxisX.PixelsPerUnit) + m_xyDist !=
					(int)((m_currentPoint+1)*m_paintedChart.AxisX.PixelsPerUnit + 0.5) )
				{
					m_xyDist++;
				}

				// volume is a percentage of the distance, so a distance of 40 at volume 75 gives a
				// width of 30.
				m_xyWidth = (m_xyDist*m_attributesThis.volume)/100;

				// Totals are computed once per point rather than per series. ReplacePercentage
				// divides them by 100 unless the Y labels are already formatted as percentages.
				if( m_currentPoint != m_previousPoint )
				{
					m_dAcumMin=m_dAcumMax=0.0;
					if( ( m_nAccumulate & ACCUMFLAG.PerValue )!=0 )
					{
						m_dTotalValue = m_scaleInfo.m_data.GetPointTotal(m_currentPoint, out m_dTotalValueP, out m_dTotalValueN);
						if( ( m_nAccumulate & ACCUMFLAG.ReplacePercentage )!=0 && !m_globalAttributes.axisY.LabelsFormat.IsPercentage )
							m_dTotalValue /= 100;
					}
				}
				ComputePointValue();
				m_xyZero = m_axisY.ValueToPixel(m_scaleInfo,m_iniValue);
				m_xyIndex = GetMarkerPos( m_currentSeries, m_currentPoint, out m_dXValue );
				// The hidden counter drops by one per call. A hidden point starts a run of 1 or 2
				// for connected series, depending on InterpolateHidden, and otherwise adds one.
				// Painting is suppressed while the counter is nonzero.
				if(m_hiddenCount!=0)
				{ --m_hiddenCount; }
				if(m_scaleInfo.m_data.IsHidden(m_currentSeries, m_currentPoint))
				{
					m_hidden = true;
					m_xyValue = m_minYPix;
					if(m_bConnected && m_hiddenCount==0)
					{
						m_hiddenCount = m_scaleInfo.m_data.InterpolateHidden ? 1 : 2;
					} else {
						m_hiddenCount++;
					}
				} else {
					m_xyValue = m_axisY.ValueToPixel(m_scaleInfo, m_dValue);
					m_hidden = false;
				}
			}
			else
			{
				ComputePointValue();
				return;
			}
			m_bPaint=m_bPaint && m_hiddenCount == 0;
			// The marker depth is centred within its cluster: cluster 2, zDist 20 and zWidth 12
			// give 40 + 4 = 44.
			m_p3DMarker.z=m_nCluster*m_zDist + (m_zDist - m_zWidth)/2;
		}

		///<exclude/>
		public void DisposeResources()
		{
			// The clipped brush is always freed, but fills, fonts, pens and label objects are
			// freed only outside detection.
			if( m_brushClipped!=null) m_brushClipped.Dispose(); m_brushClipped=null;
			if( !m_bDetecting )
			{
				if( m_brushFill!=null) m_brushFill.Dispose(); m_brushFill=null;
				if( m_markerFont!=null) m_markerFont.Dispose(); m_markerFont=null;
				if( m_penBorder!=null) m_penBorder.Dispose(); m_penBorder=null;
				if( m_penMarker!=null) m_penMarker.Dispose(); m_penMarker=null;
				if(m_udtLabels!=null) m_udtLabels.Dispose(); m_udtLabels=null;
				if( m_udtLabelsInvert!=null) m_udtLabelsInvert.Dispose(); m_udtLabelsInvert=null;
			}
			if(m_bitmapDetect!=null) m_bitmapDetect.Dispose(); m_bitmapDetect=null;
			if(m_gxUtil!=null) ((IDisposable)m_gxUtil).Dispose(); m_gxUtil=null;
			if( m_engine3D!=null ) m_engine3D.EndPaint();
			if( m_labelBackground!=null) m_labelBackground.Dispose(); m_labelBackground=null;
			if( m_labelBorder!=null) m_labelBorder.Dispose(); m_labelBorder=null;
			if(m_labelOrganizer!=null) { m_labelOrganizer.d(); m_labelOrganizer = null; }
		}

		///<exclude/>
		public override System.Drawing.Color DimmedColor( System.Drawing.Color color )
		{
			// An empty colour is returned unchanged.
			if( color.IsEmpty )
				return color;
			GalleryProp typeProp = m_globalAttributes.typeProp;
			// One-series galleries are darkened by 96, others by 32.
			System.Drawing.Color dimmed = MathHelper.DarkerColor( ( typeProp & GalleryProp.OneSeries )!=0 ? 96 : 32, color );
			// The dimmed colour is painted over a white pixel and read back, which flattens any
			// alpha into an opaque colour. The bitmap and its GraphicsEx are created once and
			// freed in DisposeResources.
			if( (typeProp & GalleryProp.NoTransparency)!=0 )
			{
				if( m_bitmapDetect==null )
				{
					m_bitmapDetect = new System.Drawing.Bitmap(1,1);
					System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(m_bitmapDetect);
					m_gxUtil = new GraphicsEx(g);
				}
				m_bitmapDetect.SetPixel(0,0,System.Drawing.Color.White);
				System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(dimmed);
				m_gxUtil.FillRectangle(brush,0,0,4,4);
				brush.Dispose();
				dimmed = m_bitmapDetect.GetPixel(0,0);
			}
			return dimmed;
		}

		///<exclude/>
		public override bool DimOrHighlight( int series, int point, bool inBetween )
		{
			HighlightState state = ResolveHighlightState( series, point, inBetween );
			ApplyHighlight( state );
			// Any state other than Normal counts as dimmed or highlighted.
			return state != HighlightState.Normal;
		}

		///<exclude/>
		private HighlightState ResolveHighlightState( int series, int point, bool inBetween )
		{
			Highlight.HighlightType type;
			// Series -3 and -2 give fixed states. Series -1 queries a point across series, and a
			// negative point queries a whole series. Only the fields for the chosen type are
			// written to uw.
			if( series == -3 ) return HighlightState.Normal;
			if( series == -2 ) return HighlightState.Highlighted;
			if(series == -1)
			{
				type=Highlight.HighlightType.Point;
				uw.Point=point;
			}
			else if(point<0)
			{
				type=Highlight.HighlightType.Series;
				uw.Series=series;
			}
			else
			{
				type = Highlight.HighlightType.SeriesPoint;
				uw.Series = series;
				uw.Point = point;
				uw.InBetween = inBetween;
			}
			return m_highlightManager.GetState( type, uw );
		}

		///<exclude/>
		public override void ApplyHighlight(HighlightState state)
		{
			// The Highlighted state applies the manager's attributes unless NoHighlightAttr is
			// set. Colours change only in the Dimmed state and only when the Dimmed mode bit is
			// on, and the changed colours are then flagged in multiMask.
			m_highlightState = state;
			if(state==HighlightState.Highlighted)
			{
				if( (m_flags & PaintMarkFlags.NoHighlightAttr)==0 )
					m_highlightManager.ApplyHighlight(m_attributesThis);
				return;
			}
			if( (m_modeHighlight & Highlight.HighlightModes.Dimmed)==0 ) return;
			if(state==HighlightState.Dimmed)
			{
				m_attributesThis.color = DimmedColor(m_attributesThis.color);
				m_attributesThis.alternateColor = DimmedColor(m_attributesThis.alternateColor);
				m_attributesThis.pointLabels.textColor = DimmedColor(m_attributesThis.pointLabels.textColor);
				m_attributesThis.pointLabels.backColor = DimmedColor(m_attributesThis.pointLabels.backColor);
				m_attributesThis.pointLabels.borderColor = DimmedColor(m_attributesThis.pointLabels.borderColor);
				m_attributesThis.multiMask |= MultiFlag.BorderColor | MultiFlag.Color | MultiFlag.PointLabelTextColor | MultiFlag.PointLabelBackColor | MultiFlag.PointLabelBorderColor;
			}
		}

		#region Helpers
		///<exclude/>
		public System.Drawing.Color GetHighlightColor( System.Drawing.Color color, HighlightState state)
		{
			// Unlike ApplyHighlight, this dims for the Never state as well as for Dimmed.
			if( (m_modeHighlight & Highlight.HighlightModes.Dimmed)==0 )
				return color;
			if(state!=HighlightState.Dimmed && state!=HighlightState.Never)
				return color;
			color = DimmedColor(color);
			return color;
		}

		///<exclude/>
		public bool IsHighlightActive
		{
			get
			{
				return m_modeHighlight != DravoTec.WinForms.Internal.Highlight.HighlightModes.None;
			}
		}
		#endregion Helpers

		#region "glue" functions to make this class work as a derivative of the virtual base class PaintMarkBase
		///<exclude/>
		override public AttributesBase CurrentAttributes { get { return m_globalAttributes; }}
		#endregion // "glue" functions to make this class work as a derivative of the virtual base class PaintMarkBase
	}
}
