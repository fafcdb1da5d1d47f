/*
 * Turns data points into plotted values, lays out chart panes, and builds series and percentage
 * labels for the series mark painter. DrawLabels either gives each visible series its own pane in
 * a grid, sized by CalcColumnCount and LayoutPane, or lays out one pane for all series. Each
 * PaintGallery call sits between Prepare3DEngine and Restore3DEngine, so 3D can be turned off and
 * back on around it. ComputeMarkerValue keeps running positive and negative sums in m_dAcumMax and
 * m_dAcumMin, which ResetAccumulators and LoadPaneLayout set back to zero. Percentage text is
 * built in the StringBuilder that InitPercentageLabel puts into PercLabelInfo.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Text;
using System.Windows.Forms;

using DravoTec.WinForms.Internal;


namespace DravoTec.WinForms
{
	internal sealed partial class SeriesMarkPainter: PaintMarkBase
	{
		/// <summary>
		/// Passed, cast to HitType, when a custom point-label format string is set.
		/// </summary>
		private const int GenericLabelType = 4;

		/// <summary>
		/// Sets m_dXValue and m_dValue for the current series and point; with accumulation on,
		/// m_dValue is a running total.
		/// </summary>
		private void ComputeMarkerValue()
		{
			if( 0 != ( m_flags & PaintMarkFlags.UseXData ) )
			{
				m_dXValue = m_scaleInfo.m_data.X[ m_currentSeries, m_currentPoint ];
			}

			// With no accumulation the raw Y value is plotted and the running sums are left
			// untouched.
			if( 0 == m_nAccumulate )
			{
				m_dValue = m_scaleInfo.m_data.Y[ m_currentSeries, m_currentPoint ];
				return;
			}

			m_dMarkerValue = DataValues.a( m_scaleInfo.m_data.Y[ m_currentSeries, m_currentPoint ] );

			if ( 0 != ( m_dwTypeProp & GalleryProp.Percentage ) )
			{
				m_dMarkerValue = Math.Abs( m_dMarkerValue );
			}

			// The zero check avoids dividing by a zero total; with a total of 10, a value of 3
			// becomes 0.3.
			if ( 0 != ( m_nAccumulate & ACCUMFLAG.ReplacePercentage ) && 0 != m_dTotalValue )
			{
				m_dMarkerValue /= m_dTotalValue;
			}

			// Negative and positive values build separate running sums, so Y values 3, -2, 5 give
			// m_dValue 3, -2, 8.
			if ( m_dMarkerValue < 0 )
			{
				m_dAcumMin += m_dMarkerValue;
				m_dValue = m_dAcumMin;
			}
			else
			{
				m_dAcumMax += m_dMarkerValue;
				m_dValue = m_dAcumMax;
			}
		}

		/// <summary>
		/// Must be paired with Restore3DEngine after painting, because it may change m_engine3D and
		/// the Show3D flag.
		/// </summary>
		private void Prepare3DEngine()
		{
			// Cleared first so that Restore3DEngine only puts back an engine that this call
			// actually swapped out.
			yo = null;

			// X values are used only when X data exists and the gallery has the XY property.
			if( m_scaleInfo.m_data.X.HasData && 0 != ( m_dwTypeProp & GalleryProp.XY ) )
			{
				m_flags |= PaintMarkFlags.UseXData;
			}
			else
			{
				// if there are no X values, use regular mode
				m_flags &= (~PaintMarkFlags.UseXData);
			}

			if( 0 != ( m_dwTypeProp & GalleryProp.No3D ) && IsFlag( AttributesFlags.Show3D ) )
			{
				// temporarily disable 3D
				yo = m_engine3D;
				m_engine3D = Engine3DFactory.a();
				m_attributesThis.flags &= (~AttributesFlags.Show3D);
			}
		}

		private void Restore3DEngine()
		{
			// When yo is null, no swap took place and the 3D state is left alone.
			if( null != yo )
			{
				// ReEnable 3D
				m_attributesThis.flags |= AttributesFlags.Show3D;
				m_engine3D = yo;
			}
		}

		public void DrawLabels()
		{
			// With no visible series nothing is laid out or painted.
			if( 0 == m_scaleInfo.m_visibleSeriesCount )
			{
				return;
			}

			ILabelCollection labelCollection = null;
			if( LabelInfoProvider.bl() )
			{
				labelCollection = LabelInfoProvider.Series;
			}

			Color labelColor;
			if (IsStyle(ChartStyles.Monochrome))
			{
				labelColor = Color.Black;
			}
			else
			{
				labelColor = this.a( ElementColor.Foreground, Color.Empty );
			}

			DrawText drawText = new DrawText(labelColor, StringAlignment.Center, StringAlignment.Center);

			// Each series gets its own pane only when more than one is visible and the gallery
			// either has the OneSeries property or is a multi gallery.
			if( m_scaleInfo.m_visibleSeriesCount > 1
				&& ( 0 != ( m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries ) || IsMulti( MultiFlag.Gallery ) ) )
			{
				int maxVisibleChartSeries		= CalcColumnCount();
				int currentChart				= 0;

				m_currentSeries = m_scaleInfo.m_firstSeries;
				while( m_currentSeries <= m_scaleInfo.m_lastSeries )
				{
					// Narrows the painted range to this one series before it is selected and
					// painted.
					m_firstSeries	= m_lastSeries = m_currentSeries;
					SelectSeries( m_currentSeries );

					if( !IsFlag( AttributesFlags.HideSeries ) )
					{
						// The returned margin height is the band above the pane where the series
						// label is drawn.
						int heightAxis = LayoutPane( maxVisibleChartSeries, currentChart, (int)( m_attributesThis.volume) );

						int vrow, vcol;
						Prepare3DEngine();
						PaintGallery( out vrow, out vcol );
						Restore3DEngine();

						// draw series label
						if( null != labelCollection && labelCollection.Count > 0 )
						{
							string txt = labelCollection[m_currentSeries];
							Rectangle txRect = new Rectangle(
								m_rcChart.X,
								m_rcChart.Y - heightAxis,
								m_rcChart.Width,
								heightAxis
								);
							drawText.DrawString( m_gx, m_labelFont, txt, ref txRect );
						}

						// Only shown series count here, so hidden series don't take up a grid
						// cell.
						currentChart++;
					}

					// Steps by the number of series the gallery needs, which may be more than one.
					m_currentSeries += m_attributesThis.GetReqSeries();
				}
			}
			else
			{
				m_currentSeries = m_firstSeries = m_scaleInfo.m_firstSeries;
				m_lastSeries = m_scaleInfo.m_lastSeries;

				// A currentChart of -1 makes LayoutPane use the whole chart and control
				// rectangles, with no margins.
				LayoutPane(1,-1,100);

				SelectSeries( m_currentSeries );
				int vrow,vcol;

				Prepare3DEngine();
				PaintGallery( out vrow, out vcol );
				Restore3DEngine();
			}
			m_gx.CurrentObject = null;
			drawText.Dispose();
		}

		/// <summary>
		/// Picks a column count for the pane grid that suits the chart's aspect ratio, then drops
		/// columns the rows don't need. For example, width 400 and height 200 give aspect 2; with 5
		/// series and depth 1 there are 5 panes, and ceil(sqrt(10)) gives 4 columns and 2 rows.
		/// Since 2*3 &gt;= 5, columns drop to 3, and 2*2 &lt; 5 stops the loop.
		/// </summary>
		private int CalcColumnCount()
		{
			double aspect = (double)( m_scaleInfo.m_rcChart.Width ) / m_scaleInfo.m_rcChart.Height;
			int totalSeries = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;
			int columns = ((int)Math.Ceiling(Math.Sqrt( totalSeries * aspect )));
			int rows = (totalSeries + columns - 1) / columns;
			for( ; rows * (columns-1) >= totalSeries ; ) 
			{
				columns--;
			}
			return columns;
		}

		/// <summary>
		/// Sets m_rcChart for one grid cell, or for the whole chart when currentChart is negative.
		/// It also sets the 3D depth and the Y range, and returns the vertical margin.
		/// </summary>
		private int LayoutPane( int maxVisibleChartSeries, int currentChart, int volume )
		{
			int marginHeight = 0;
			RECT f = default(RECT);

			// precalculate geometry

			int totalSeries = m_scaleInfo.m_visibleSeriesCount - m_scaleInfo.m_nDepth + 1;

			if( currentChart < 0 )
			{
				f = m_scaleInfo.m_rcControl;
				m_rcChart = (Rectangle)m_scaleInfo.m_rcChart;
			}
			else
			{
				// Row count rounded up, e.g. 5 panes in 3 columns need 2 rows.
				int maxVisibleChartRows = (int)( (totalSeries + maxVisibleChartSeries - 1) / maxVisibleChartSeries );

				// Clamps an index past the last grid cell to that last cell.
				if( currentChart >= maxVisibleChartSeries * maxVisibleChartRows )
				{
					currentChart = maxVisibleChartSeries * maxVisibleChartRows - 1;
				}

				int totalWidth, totalHeight;

				totalWidth  = m_scaleInfo.m_rcChart.Width;
				totalHeight  = m_scaleInfo.m_rcChart.Height;

				// Cell position in row-major order, e.g. chart 4 with 3 columns is column 1, row
				// 1.
				int colIndex = (int)(currentChart % maxVisibleChartSeries);
				int rowIndex = (int)(currentChart / maxVisibleChartSeries);

				// The margin grows as volume falls below 100; at volume 100 both margins are
				// computed from zero.
				int marginWidth = GeometryUtil.a( totalWidth, (100 - volume ), 200 * maxVisibleChartSeries );
				marginHeight = GeometryUtil.a( totalHeight, (100 - volume ), 200 * maxVisibleChartRows );

				f = new RECT( 
					m_scaleInfo.m_rcChart.left + (GeometryUtil.a( totalWidth, colIndex, maxVisibleChartSeries )),
					m_scaleInfo.m_rcChart.top + (GeometryUtil.a( totalHeight, (rowIndex), maxVisibleChartRows )),
					m_scaleInfo.m_rcChart.left + (GeometryUtil.a( totalWidth, colIndex+1, maxVisibleChartSeries )),
					m_scaleInfo.m_rcChart.top + (GeometryUtil.a( totalHeight, (rowIndex+1), maxVisibleChartRows ))
					);
				m_rcChart = (Rectangle)f;

				m_rcChart.Inflate( -marginWidth, -marginHeight );
			}

			m_scaleInfo.m_zDesp = 0;

			if( IsFlag( AttributesFlags.Show3D ) )
			{
				m_scaleInfo.m_zMax = GeometryUtil.a( GeometryUtil.a( m_rcChart.Width, m_nDepthVal, 100 ) );

				if( !m_engine3D.Rotated )
				{
					// Splits the depth into a smaller zMax and an offset of about 0.35 of it; 100
					// gives zMax 73 and zDesp 25.
					m_scaleInfo.m_zMax = (int)(m_scaleInfo.m_zMax / 1.35355);
					m_scaleInfo.m_zDesp = (int)(m_scaleInfo.m_zMax *  0.35355);
				}

				RECT rcView = new RECT( m_rcChart.Left, m_rcChart.Top, m_rcChart.Right, m_rcChart.Bottom );
				m_engine3D.SelectView( ref f, ref rcView, 0, m_scaleInfo.m_zMax );
			}
			else
			{
				m_scaleInfo.m_zMax = 0;
			}

			// The Y range is read after the layout so that it matches the current axis.
			m_axisY.GetRange( out m_minY, out m_maxY, true );

			return marginHeight;
		}

		/// <summary>
		/// Creates the label state and measures its size; later calls to GetPercentageLabel reuse
		/// the StringBuilder and format it holds.
		/// </summary>
		public override void InitPercentageLabel( out PercLabelInfo info ) 
		{
			info = new PercLabelInfo();

			info.m_sb = new StringBuilder( 128 );
			// Fixed-point format with the axis decimal count, e.g. 1 decimal gives "f1".
			info.m_sFormat = "f"+m_axisY.q().Decimals;
			info.m_pLabel = m_axisX.aj();
			info.m_nLabelCount = info.m_pLabel.Count;

			InitPointLabels( true );

			if( !m_attributesThis.pointLabels.visible )
			{
				return;
			}

			// A point index of -1 leaves out the point label, so this measures only the "100%"
			// sample text, e.g. "100.0%".
			SizeF axisTextSize = m_gx.MeasureString( BuildPercentageText( info, 1.0, -1 ), m_labelFont );
			info.m_szSizeLabel = axisTextSize.ToSize();

			if( this.c() )
			{
				return;
			}

			// The label width is added next to the percentage width, because BuildPercentageText
			// puts both on one line.
			Size szTmp = Size.Empty;
			if( info.m_nLabelCount == 0 )
			{
				if( m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared )
				{
					szTmp = m_axisX.MeasureLabels( m_gx, m_labelFont, true );
				}
			}
			else
			{
				bool isOrdinal;
				szTmp = info.m_pLabel.GetTextExtent( m_gx, m_labelFont, false, out isOrdinal );
			}
			info.m_szSizeLabel.Width += szTmp.Width;
		}

		private string BuildPercentageText( PercLabelInfo info, double xValue, int pointIndex )
		{
			StringBuilder txt;
			// A custom format takes precedence; the info buffer and the passed value are then not
			// used.
			if( m_attributesThis.pointLabels.format != null )
			{
				return LabelInfoProvider.a( 
					m_attributesThis.pointLabels.format,	// format string
					(HitType)GenericLabelType,				// type
					m_currentSeries,						// series index
					m_currentPoint,							// point index
					0
					);
			}

			txt = info.m_sb;
			// The buffer is shared across calls, so it is cleared before each label is built.
			txt.Length = 0;
			// A negative point index leaves out the point text; InitPercentageLabel relies on
			// this.
			if( pointIndex >= 0 && !this.c() )
			{
				if( info.m_nLabelCount == 0 )
				{
					if( m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared )
					{
						txt.Append( m_axisX.q().FormatNumber(m_scaleInfo.m_data.X[pointIndex]) );
					}
				}
				else
				{
					txt.Append( info.m_pLabel[pointIndex] );
				}
			}

			if( m_attributesThis.pointLabels.visible )
			{
				if( txt.Length > 0 )
				{
					txt.Append( ": " );
				}
				// The fraction is shown as a percentage, e.g. label "Q1", value 0.256 and format
				// "f1" give "Q1: 25.6%".
				txt.Append( (xValue*100).ToString( info.m_sFormat, m_culture ) );
				txt.Append( "%" );
			}
			return txt.ToString();
		}

		public override string GetPercentageLabel( PercLabelInfo info, double xValue ) 
		{
			return BuildPercentageText( info, xValue, m_currentPoint );
		}

		/// <summary>
		/// Without the PerSeries flag the sums carry on across series, so values keep stacking.
		/// </summary>
		private void ResetAccumulators()
		{	// restart accumulation for each series

			if( 0 != ( m_nAccumulate & ACCUMFLAG.PerSeries ) )
			{
				m_dAcumMax = m_dAcumMin = 0;
				m_dTotalSeries = m_scaleInfo.m_data.GetSeriesTotal( m_currentSeries, out m_dTotalSeriesP, out m_dTotalSeriesN );
			}
		}

		/// <summary>
		/// Reselects attributes for a point, then restarts per-series accumulation.
		/// </summary>
		private void SelectSeriesAttributes(int point)
		{
			if( LabelInfoProvider.bl() )
			{
				yv = yu.GetClone();
				if( LabelInfoProvider.Series.a( point, yv ) )
				{
					m_attributesThis = yv;
					ApplyGalleryProp( m_attributesThis.typeProp );
				}
			}

			ResetAccumulators();
		}

		private void ApplySeriesAttributes(int index)
		{
			// The previous multi mask is read before yv is replaced, and is then merged into ys.
			MultiFlag multiMask = yv.multiMask;
			bool notEachBar = !IsFlag(AttributesFlags.EachBar);

			if( LabelInfoProvider.bl() )
			{
				yv = yu.GetClone();
				if( notEachBar )
				{
					int currentPosition = index;
					SeriesAttributesCollection sc = LabelInfoProvider.Series;
					if( sc.Count > 0 )
					{
						currentPosition = LabelInfoProvider.e( index ).OriginalPosition;
					}
					ApplySeriesColors( yv, currentPosition );
				}

				LabelInfoProvider.Series.a( index, yv );
				// Marker size is stored in logical units and converted to physical units for
				// drawing.
				yv.markerSize = (short)(m_scaleInfo.LogicalToPhysical( (int)yv.markerSize ));
				// Galleries without the Stacked property always paint unstacked.
				if( (yv.typeProp & GalleryProp.Stacked) == 0 )
				{
					yv.stacked = Stacked.No;
				}
			}
			else
			{
				if( (m_flags & PaintMarkFlags.HighlightSeries) != 0 )
				{
					yv = yu.GetClone();
				}
				if( notEachBar )
				{
					ApplySeriesColors( yv, index );
				}
			}

			ApplyMonochromeDefaults( yv );
			m_attributesThis = yv;
			m_attributesThis.seriesIndex = index;

			if( (m_flags & PaintMarkFlags.HighlightSeries) != 0 )
			{
				// the hot series keeps its attributes and only alters the color, to show it's been selected
				DimOrHighlight( index, -2, false );
			}

			ApplyGalleryProp( m_attributesThis.typeProp );
			m_axisX = m_attributesThis.axisX;
			m_axisY = m_attributesThis.axisY;

			ys = multiMask | yv.multiMask;
			m_currentSeriesAttributes = index;
		}

		/// <summary>
		/// Saves the side and cluster values of the pane being left, then loads the settings of the
		/// Y axis pane. Nothing else changes when the pane stays the same.
		/// </summary>
		private void LoadPaneLayout(int pane)
		{
			if (null == yq)
				return;

			yq[pane].a		= m_nSide;
			yq[pane].b		= m_nCluster;

			int newPane = m_axisY.Pane.Index;
			if( newPane == pane )
				return;

			// Running sums are not carried from one pane into another.
			m_dAcumMax = m_dAcumMin = 0;

			m_nDepth		= Math.Max(m_scaleInfo.m_paneInfo[newPane].depth,1);
			m_nSideBySide	= Math.Max(m_scaleInfo.m_paneInfo[newPane].sideBySide,1);
			m_nSide			= yq[newPane].a;
			m_nCluster		= yq[newPane].b;
			// The pixel limits are the shared limits moved by this pane's offsets, in the Y axis
			// direction.
			m_minYPix		= m_scaleInfo.m_minYPix + m_scaleInfo.m_ySign*yp[newPane].OffsetFromMin;
			m_maxYPix		= m_scaleInfo.m_maxYPix - m_scaleInfo.m_ySign*yp[newPane].OffsetFromMax;

			m_rcThisPane = m_scaleInfo.m_paneInfo[newPane].bounds;

			SetClipRegion( m_rcThisPane );
		}

		/// <summary>
		/// This overload leaves the current graphics object unchanged.
		/// </summary>
		public override void SelectSeriesPointUIObject( int series, int point )
		{
		}

		public override void SelectSeriesPointUIObject( int series, int point, bool inBetween )
		{
			SeriesPointIndex spi = new SeriesPointIndex( series, point );
			spi.inBetween = inBetween;
			m_gx.CurrentObject = spi;
		}

		public override void SelectSeriesUIObject(int series)
		{
			object o = null;
			if( LabelInfoProvider.bl() )
			{
				o = LabelInfoProvider.Series.a( series );
			}
			// With no attributes found, the previous current object stays selected.
			if( null == o )
			{
				return;
			}
			m_gx.CurrentObject = o;
		}

		public override void SelectPointUIObject( int point )
		{
			object o = null;
			// The point index is mapped before the attribute lookup.
			point = m_scaleInfo.m_data.GetPointIndex( point );
			if( LabelInfoProvider.ShouldSerializePoint() )
			{
				o = LabelInfoProvider.Points.FindAttributes( -1, point );
			}
			if( null == o )
			{
				return;
			}
			m_gx.CurrentObject = o;
		}
	}
}
