/*
 * Draws a chart's grid lines and fills value bands on its back wall, side wall and floor, in flat
 * 2D or through the 3D engine. DrawGrid picks which axes get a grid line in a pass, and
 * DrawGridLine turns an axis value into a pixel and hands it to DrawBackWallLines or
 * DrawSideWallLines. FillAxisRange turns a pair of axis values into a pixel band and sends it to
 * FillSideWall or FillBackWall. Each of these walks the pane rectangles from PaneEnumerator, and
 * each pen or brush comes from the caller or from the element colors below.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using System.Windows.Forms;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesMarkPainter:PaintMarkBase
	{
		private void DrawGrid(bool A_0, bool A_1)
		{
			// A Y grid line is drawn when A_0 is set or when this axis's GridFront style differs
			// from A_1, and never for a category axis.
			bool l_bFrontY = (m_axisY.Style & AxisStyles.GridFront) != 0;

			if( (A_0 || (l_bFrontY != A_1)) && (!m_axisY.IsCategory) )
				DrawGridLine(A_1, 0d, m_axisY, m_scaleInfo.m_bHorizontal, m_axisX.Line, true, HighlightState.Always);

			// The X axis gets grid lines only when the scale uses X data.
			if( m_scaleInfo.m_bUseXData )
			{
				bool l_bFrontX = (m_axisX.Style & AxisStyles.GridFront) != 0;

				if( (A_0 || (l_bFrontX != A_1)) && (!m_axisX.IsCategory) )
					FrontGridLinesX(A_1);
			}
		}

		private void FrontGridLinesX(bool A_1)
		{
			// The X axis is drawn with the opposite orientation flag and the Y axis's line style,
			// mirroring the Y case in DrawGrid.
			DrawGridLine(A_1, 0d, m_axisX, !m_scaleInfo.m_bHorizontal, m_axisY.Line, true, HighlightState.Always);
		}

        public int DrawGridLine(bool A_0, double A_1, Axis A_2, bool A_3, Line A_4, bool A_5, HighlightState A_6)
		{
			// Returns the pixel of A_1 on A_2, or -1 when it falls outside the chart rectangle on
			// the checked side; A_3 picks whether left/right or top/bottom bounds apply.
			Pen l_pen = this.CreatePenWithDimming(A_4, A_6);
			
			int tmpInt = A_2.ValueToPixel(A_1);

			if(A_3)
			{
				if( tmpInt >= m_scaleInfo.m_rcChart.left && tmpInt <= m_scaleInfo.m_rcChart.right )
				{
					if( A_5 )//drawgridlinesflag
						DrawSideWallLines(l_pen, tmpInt, A_0);
				}
				else
					tmpInt = -1;
			}
			else
			{
				if( tmpInt >= m_scaleInfo.m_rcChart.top   
					&& tmpInt <= m_scaleInfo.m_rcChart.bottom)
				{
					if( A_5 )//drawgridlinesflag
						DrawBackWallLines(l_pen, tmpInt, A_0);
				}
				else
					tmpInt = -1;
			}

			l_pen.Dispose();
			
			return tmpInt;
		}

		public void DrawBackWallLines(Pen A_0, int A_1, bool A_2)
		{			
			// A negative m_x3DSig flips which pane edge gets the depth line.
			bool l_bTmp = m_scaleInfo.m_x3DSig >= 0 ? A_2 : !A_2;
			// Panes are passed only for horizontal charts; otherwise PaneEnumerator gets null.
			PaneCollection l_panes = m_scaleInfo.m_bHorizontal ? m_cPaneC : null;

			foreach(Rectangle rc in new PaneEnumerator(l_panes, m_scaleInfo))
			{
				if(!IsFlag(AttributesFlags.Show3D))
				{
					graphics.DrawLine(A_0, rc.Left, A_1, rc.Right, A_1);
					continue;
				}

				// Depth of the line: the wall depth when A_2 is set; otherwise 0, or m_zMax if
				// m_zWall is 0 (zWall 0, A_2 false gives m_zMax).
				int Z1 = A_2 ? m_scaleInfo.m_zWall : (m_scaleInfo.m_zWall != 0 ? 0 : m_scaleInfo.m_zMax);

				m_engine3D.DrawLine(graphics, A_0, rc.Left, A_1, Z1, rc.Right - 1, A_1, Z1);

				// A second line runs from depth 0 to m_zMax along the chosen pane edge.
				int X = l_bTmp ? rc.Right - 1 : rc.Left;

				m_engine3D.DrawLine(graphics, A_0, X, A_1, 0, X, A_1, m_scaleInfo.m_zMax);
			}
		}

		//from the left to right
		public void DrawSideWallLines(Pen A_0, int A_1, bool A_2)
		{
			// With no floor the choice between bottom and top edge is flipped.
			bool l_bTmp = m_scaleInfo.HasFloor ? A_2 : !A_2;
			PaneCollection l_panes = m_scaleInfo.m_bHorizontal ? null : m_cPaneC;

			foreach(Rectangle rc in new PaneEnumerator(l_panes, m_scaleInfo))
			{
				if(!IsFlag(AttributesFlags.Show3D))
				{
					graphics.DrawLine(A_0, A_1, rc.Top, A_1, rc.Bottom);
					continue;
				}

				int Z1 = A_2 ? m_scaleInfo.m_zWall : (m_scaleInfo.m_zWall != 0 ? 0 : m_scaleInfo.m_zMax);

				m_engine3D.DrawLine(graphics, A_0, A_1, rc.Bottom, Z1, A_1, rc.Top, Z1);

				int Y = l_bTmp ? rc.Bottom : rc.Top;

				m_engine3D.DrawLine(graphics, A_0, A_1, Y, 0, A_1, Y, m_scaleInfo.m_zMax);
			}
		}

		public void FillAxisRange(Brush A_0, Color A_1, double A_2, double A_3, Axis A_4)
		{			
			double l_dMin;
			double l_dMax;

			A_4.GetFixedMinMax( out l_dMin, out l_dMax, true);				
			// Both values go through MathHelper.Map with the axis's fixed min and max; an empty
			// band after that draws nothing.
			A_2 = MathHelper.Map( A_2, l_dMin, l_dMax);
			A_3 = MathHelper.Map( A_3, l_dMin, l_dMax);

			if(A_2 == A_3)
				return;

			m_engine3D.SelectColor(graphics, A_0, A_1, BorderEffect.None);
			int l_iMin = A_4.ValueToPixel(A_3);
			// The higher value's pixel is pulled in by one, so a band of pixels 40 to 100 becomes
			// 40 to 99.
			int l_iMax = A_4.ValueToPixel(A_2) - 1;

			if(A_4.IsHorizontal(m_scaleInfo) == true)
				FillSideWall(A_0, l_iMin, l_iMax);			
			else
				FillBackWall(A_0, l_iMin, l_iMax);
		}

		//draws vertical area, from the left to right
		private void FillBackWall(Brush A_0, int A_1, int A_2)
		{
			Point3D[] rhs = new Point3D[4];
			Point3D[] lhs = new Point3D[4];
			
			// rhs is the band on the wall at depth m_zWall; lhs is the same band on the plane at
			// m_xWall, running from depth 0 to m_zMax.
			rhs[3].z = rhs[2].z = rhs[1].z = rhs[0].z = m_scaleInfo.m_zWall;
			lhs[3].x = lhs[2].x = lhs[1].x = lhs[0].x = m_scaleInfo.m_xWall;
			lhs[2].z = lhs[1].z = 0;
			lhs[3].z = lhs[0].z = m_scaleInfo.m_zMax;
			lhs[0].y = lhs[1].y = rhs[0].y = rhs[1].y = A_1;
			lhs[2].y = lhs[3].y = rhs[2].y = rhs[3].y = A_2;

			Pen l_penBrd = new Pen(A_0);
			
			try
			{
				PaneCollection l_panes = m_scaleInfo.m_bHorizontal ? m_cPaneC : null;

				foreach( Rectangle l_rc in new PaneEnumerator( l_panes, m_scaleInfo ) )
				{	
					// Each pane's quad is inset by one pixel on both sides.
					rhs[0].x = rhs[3].x = l_rc.Left + 1; 
					rhs[1].x = rhs[2].x = l_rc.Right - 1;
					
					m_engine3D.Polygon3D(graphics, rhs, 4, A_0, l_penBrd);										
				}
			}
			finally
			{
				l_penBrd.Dispose();
			}

			// The lhs plane is drawn only in 3D.
			if(IsFlag(AttributesFlags.Show3D))
				m_engine3D.Plane(graphics, lhs, 4, A_0, null);						
		}

		//draws horizontal area, from the up to down
		private void FillSideWall(Brush A_0, int A_1, int A_2)
		{
			Point3D[] rhs = new Point3D[4];
			Point3D[] lhs = new Point3D[4];
			
			rhs[3].z = rhs[2].z = rhs[1].z = rhs[0].z = m_scaleInfo.m_zWall;
			// lhs lies on the floor at the chart's bottom edge, from depth 0 to m_zMax.
			lhs[3].y = lhs[2].y = lhs[1].y = lhs[0].y = m_rcChart.Bottom;
			lhs[1].z = lhs[0].z = 0;
			lhs[3].z = lhs[2].z = m_scaleInfo.m_zMax;
			lhs[0].x = lhs[3].x = rhs[0].x = rhs[3].x = A_1;
			lhs[1].x = lhs[2].x = rhs[1].x = rhs[2].x = A_2;

			Pen l_penBrd = new Pen(A_0);

			try
			{
				PaneCollection l_panes = m_scaleInfo.m_bHorizontal ? null : m_cPaneC;

				foreach( Rectangle l_rc in new PaneEnumerator( l_panes, m_scaleInfo ) )
				{	
					rhs[0].y = rhs[1].y = l_rc.Top + 1;
					rhs[3].y = rhs[2].y = l_rc.Bottom - 1;
				
					m_engine3D.Polygon3D(graphics, rhs, 4, A_0, l_penBrd);										
				}
			}
			finally
			{
				l_penBrd.Dispose();
			}
			
			// The floor band needs both 3D and a floor.
			if(IsFlag(AttributesFlags.Show3D) && m_scaleInfo.HasFloor)
				m_engine3D.Plane(graphics, lhs, 4, A_0, null);		
		}		
		#region IPaint Members

        override public int GetReqSeries(int A_0)
		{
			return m_cPaneC[A_0].RequiredSeries;
		}
	
		#endregion

		public void DrawCenteredText(Font font, string message)
		{
			Rectangle l_rc = (Rectangle)m_scaleInfo.m_rcControl;

			// Shrinks the control rectangle by 10 on left and right but grows it by 10 at top and
			// bottom.
			l_rc.Inflate(-10, 10);
			DrawText l_tdt = new DrawText(
				ResolveColor(ElementColor.TitleText, m_attributesThis.pointLabels.textColor),
				StringAlignment.Center, StringAlignment.Center, DrawTextStyles.WordBreak);

			l_tdt.DrawString(graphics, font, message, ref l_rc);

			l_tdt.Dispose();
		}
		
		[SpecialName]
		public override Color LineColor()
		{
			// Monochrome charts use white for both border and background.
			return IsStyle( ChartStyles.Monochrome ) ? Color.White : GetElementColor(ElementColor.DataPanelBorder);
		}

		[SpecialName]
		public override Color FillColor()
		{
			return IsStyle( ChartStyles.Monochrome ) ? Color.White : GetElementColor(ElementColor.DataPanelBackground);
		}
	}
}
