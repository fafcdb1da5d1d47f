using System;
using System.Collections;
using System.Drawing;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Hit-testing and detection support for the marks of the current chart.
	/// </summary>
	internal sealed partial class SeriesMarkPainter : DravoTec.WinForms.Internal.PaintMarkBase
	{
		/// <summary>
		/// Computes the area covered by the current mark, or tests whether a point lies within it.
		/// </summary>
		/// <param name="pt">The point to test.</param>
		/// <param name="bGetRect">true to compute the mark rectangle instead of testing the point.</param>
		/// <param name="rcMark">The mark rectangle, or an empty rectangle when the point is tested.</param>
		/// <param name="bUseControl">true to use the control area instead of the chart area.</param>
		/// <returns>true if the point lies within the mark.</returns>
		public bool HitTest(Point pt, bool bGetRect, out Rectangle rcMark, bool bUseControl)
		{
			Internal.RECT zArea=new Internal.RECT();
			Internal.RECT zAreaTmp;
			int nSize=m_scaleInfo.m_xyDist;
			int nMove;
			int xyPos;
			Internal.Point3D[] p3DArea;
			Point ptPos;
			int		i;

			if (!zd)
				nSize=m_axisX.GetDistance(nSize,m_currentPoint);

			if ((m_currentPoint==m_scaleInfo.m_nScrollPos+m_scaleInfo.m_nNumMark-1) && ((m_dwTypeProp&Internal.GalleryProp.Connected)!=0))
				nMove = 1;
			else
				nMove = nSize+1;

			if ((m_dwTypeProp&Internal.GalleryProp.Connected)!=0)
			{
				if (((m_pointSign<0) && !m_bDetecting) || ((m_pointSign>0) && m_bDetecting))
					nMove = -nMove;
			}

			if (bUseControl)
				zAreaTmp=m_scaleInfo.m_rcControl;
			else
				zAreaTmp=m_scaleInfo.m_rcChart;

			if (bGetRect)
			{
				m_xyIndex = GetMarkerPos(m_currentSeries,m_currentPoint,out m_dXValue);
				m_p3DMarker.z = 0;
				m_zWidth = m_scaleInfo.m_zMax;
			}

			xyPos=m_xyIndex;
			if (((m_dwTypeProp&Internal.GalleryProp.Centered)!=0) && ((m_dwTypeProp&Internal.GalleryProp.Connected)==0))
				xyPos-=(m_scaleInfo.m_xSign*nSize)/2;

			if (IsFlag(Internal.AttributesFlags.Show3D))
			{
				p3DArea = new Internal.Point3D[8];

				zArea.left=20000;
				zArea.top=20000;
				zArea.right=0;
				zArea.bottom=0;

				if (m_scaleInfo.m_bHorizontal)
				{
					p3DArea[0].x = zAreaTmp.left;
					p3DArea[0].y = xyPos;
					p3DArea[0].z = m_p3DMarker.z;
					p3DArea[1].x = p3DArea[0].x;
					p3DArea[1].y = p3DArea[0].y-nMove;
					p3DArea[1].z = p3DArea[0].z;
					p3DArea[2].x = p3DArea[0].x;
					p3DArea[2].y = p3DArea[0].y;
					p3DArea[2].z = p3DArea[0].z+m_zWidth;
					p3DArea[3].x = p3DArea[1].x;
					p3DArea[3].y = p3DArea[1].y;
					p3DArea[3].z = p3DArea[2].z;
					p3DArea[4].x = zAreaTmp.right;
					p3DArea[4].y = p3DArea[0].y;
					p3DArea[4].z = p3DArea[0].z;
					p3DArea[5].x = zAreaTmp.right;
					p3DArea[5].y = p3DArea[1].y;
					p3DArea[5].z = p3DArea[1].z;
					p3DArea[6].x = zAreaTmp.right;
					p3DArea[6].y = p3DArea[2].y;
					p3DArea[6].z = p3DArea[2].z;
					p3DArea[7].x = zAreaTmp.right;
					p3DArea[7].y = p3DArea[3].y;
					p3DArea[7].z = p3DArea[3].z;
				}
				else
				{
					p3DArea[0].x = xyPos;
					p3DArea[0].y = zAreaTmp.top;
					p3DArea[0].z = m_p3DMarker.z;
					p3DArea[1].x = p3DArea[0].x+nMove;
					p3DArea[1].y = p3DArea[0].y;
					p3DArea[1].z = p3DArea[0].z;
					p3DArea[2].x = p3DArea[0].x;
					p3DArea[2].y = p3DArea[0].y;
					p3DArea[2].z = p3DArea[0].z+m_zWidth;
					p3DArea[3].x = p3DArea[1].x;
					p3DArea[3].y = p3DArea[1].y;
					p3DArea[3].z = p3DArea[2].z;
					p3DArea[4].x = p3DArea[0].x;
					p3DArea[4].y = zAreaTmp.bottom;
					p3DArea[4].z = p3DArea[0].z;
					p3DArea[5].x = p3DArea[1].x;
					p3DArea[5].y = p3DArea[4].y;
					p3DArea[5].z = p3DArea[1].z;
					p3DArea[6].x = p3DArea[2].x;
					p3DArea[6].y = p3DArea[4].y;
					p3DArea[6].z = p3DArea[2].z;
					p3DArea[7].x = p3DArea[3].x;
					p3DArea[7].y = p3DArea[4].y;
					p3DArea[7].z = p3DArea[3].z;
				}

				for (i=0; i<8; i++) {
					ptPos = m_engine3D.Project(ref p3DArea[i]);
					if (ptPos.X>zArea.right)
						zArea.right = ptPos.X;
					if (ptPos.X<zArea.left)
						zArea.left = ptPos.X;
					if (ptPos.Y>zArea.bottom)
						zArea.bottom = ptPos.Y;
					if (ptPos.Y<zArea.top)
						zArea.top = ptPos.Y;
				}
			}
			else if (m_scaleInfo.m_bHorizontal)
			{
				zArea.left=zAreaTmp.left;
				zArea.right=zAreaTmp.right;
				zArea.bottom=Math.Max(xyPos,xyPos-nMove);
				zArea.top=Math.Min(xyPos,xyPos-nMove);
			}
			else
			{
				zArea.left=Math.Min(xyPos,xyPos+nMove);
				zArea.right=Math.Max(xyPos,xyPos+nMove);
				zArea.top=zAreaTmp.top;
				zArea.bottom=zAreaTmp.bottom;
			}

			if (bGetRect)
			{
				rcMark=(Rectangle)zArea;
				return false;
			}

			rcMark=Rectangle.Empty;
			return zArea.Contains(pt);
		}

		
		private Internal.IGraphicsEx CreateDetectGraphics(int x, int y)
		{
			m_bitmapDetect=new Bitmap(1,1);
			m_bitmapDetect.SetPixel(0,0,Color.White);
			Graphics zGraphics=Graphics.FromImage(m_bitmapDetect);
			
			zGraphics.TranslateTransform(-x,-y);
			m_gx = m_gxUtil = new Internal.GraphicsEx(zGraphics);
			m_gx.Smooth = Internal.SmoothFlags.None;
			m_xDetect = x;
			m_yDetect = y;

			return m_gx;
		}

		/// <summary>
		/// Enumerates the rectangles of the visible panes of a chart.
		/// </summary>
		private class PaneEnumerator : IEnumerator, IEnumerable
		{
			private PaneCollection m_Panes;
			private int m_nCount;
			private Rectangle m_rc;
			private Internal.ScaleInfoBase m_ScaleInfo;
			private int m_nIndex;
			private Pane m_currentPane;

			/// <summary>
			/// Initializes a new instance of the <see cref="PaneEnumerator"/> class.
			/// </summary>
			/// <param name="panes">The panes.</param>
			/// <param name="scaleInfo">The scale info.</param>
			public PaneEnumerator(PaneCollection panes, Internal.ScaleInfoBase scaleInfo)
			{
				m_Panes=panes;
				m_nCount=(panes!=null)?panes.Count:0;
				m_rc=(Rectangle)scaleInfo.m_rcChart;
				m_ScaleInfo=scaleInfo;
				Reset();
			}

			/// <summary>
			/// Returns an enumerator that iterates through the collection.
			/// </summary>
			/// <returns></returns>
			public IEnumerator GetEnumerator()
			{
				return ((IEnumerator)this);
			}

			/// <summary>
			/// Gets the current element in the collection (the pane rectangle).
			/// </summary>
			/// <value>
			/// The current element in the collection.
			/// </value>
			object IEnumerator.Current
			{
				get
				{
					return (object)m_rc;
				}
			}

			/// <summary>
			/// Advances the enumerator to the next element of the collection.
			/// </summary>
			/// <returns>
			/// true if the enumerator was successfully set to next element; false if we reached the end.
			/// </returns>
			public bool MoveNext()
			{
				for (;;) {
					if (++m_nIndex>=m_nCount)
						return false;

					if (m_nCount<=0)
						return true;

					m_currentPane=m_Panes[m_nIndex];
					m_rc=m_currentPane.b(m_ScaleInfo);
					if (m_currentPane.Proportion!=0.0)
						return true;
				}
			}

			/// <summary>
			/// Sets the enumerator to its initial position, which is before the first element in the collection.
			/// </summary>
			public void Reset()
			{
				m_nIndex=(m_nCount!=0)?-1:-2;
			}

			/// <summary>
			/// Gets the pane.
			/// </summary>
			/// <returns></returns>
			public Pane GetCurrentPane()
			{
				return m_currentPane;
			}

			/// <summary>
			/// Gets the index of the current element in the collection.
			/// </summary>
			/// <returns></returns>
			public int GetIndex()
			{
				return m_nIndex;
			}
		}
	}
}
