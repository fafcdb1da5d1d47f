/*
 * Paints a Pareto chart: each call draws one point's bar and extends a cumulative line that
 * reaches the top of the scale when the running sum equals the series total. A running sum and the
 * previous line x persist between calls and reset at the first point. Line.PaintPlane and
 * Line.PaintMarkerLabel draw the line pieces and markers.
 */
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries
{
	public sealed class Pareto : IGalleryType
	{
		#region IGalleryType Members

		void IGalleryType.Reset()
		{
		}

		int IGalleryType.GetNumSeries(int serieCount)
		{
			return 1;
		}
		GalleryProp IGalleryType.GetProperties(int serieCount)
		{
			return GalleryProp.NeedPen|
				GalleryProp.MustCluster |
				GalleryProp.Marker |
				GalleryProp.Axis |
				GalleryProp.No3DView |
				GalleryProp.Percentage |
				GalleryProp.AcumScale |
				GalleryProp.AcumSeries |
				GalleryProp.NoCrossTab;
		}
		object IGalleryType.GetAttr(int serieCount,GalleryAttribute mode,object value,PaintMarkBase pMark)
		{
			return null;
		}
		void IGalleryType.Paint(int index,PaintMarkBase pMark,out int maxYIndex,out int minYIndex)
		{
			int y=pMark.m_xyValue;
			// Centres the bar in its slot: a slot of 40 with bar width 20 gives m_xyIndex plus 10.
			int x=pMark.m_xyIndex + (pMark.m_xyDist-pMark.m_xyWidth)/2;

			if (pMark.m_currentPoint==pMark.m_firstPoint)
			{
				curHeight=0;
			}
			if (pMark.m_bPaint)
			{
				Bar.DrawBar(pMark,x,y,pMark.m_xyWidth,pMark.m_minYPix,pMark.m_p3DMarker.z,pMark.m_zWidth, Face.All);
				if (pMark.IsFlag(AttributesFlags.Show3D) == false)
					x += pMark.m_xyWidth;
				// The first point starts the line without a segment, and a total of zero or less
				// skips it, avoiding division by zero.
				if (!pMark.m_bDetecting && pMark.m_currentPoint != pMark.m_firstPoint && pMark.m_dTotalSeries > 0)
				{
					// With m_minYPix 300, m_maxYPix 100, total 50, 20 summed before and value 10,
					// yLast is 220 and yCurrent 180.
					int yLast = pMark.m_minYPix -
						(int)(curHeight * (pMark.m_minYPix - pMark.m_maxYPix) / pMark.m_dTotalSeries);
					int yCurrent = pMark.m_minYPix -
						(int)((curHeight + pMark.m_dMarkerValue) * (pMark.m_minYPix - pMark.m_maxYPix) / pMark.m_dTotalSeries);
					Line.PaintPlane(pMark,x,yCurrent,lastX,yLast);
					Line.PaintMarkerLabel(pMark,lastX,yLast,x,yCurrent,
						pMark.IsFlag(AttributesFlags.Show3D) == false
						);
				}
			}

			// Advances even when not painting, so later heights stay correct.
			curHeight += pMark.m_dMarkerValue;
			lastX=x;

			// Moves the index half a slot in the axis direction before GetPointPos runs.
			pMark.m_xyIndex=pMark.m_xyIndex+pMark.m_scaleInfo.m_xSign*pMark.m_xyDist/2;
			pMark.GetPointPos ();
			maxYIndex=0;
			minYIndex=1;
		}
		#endregion IGalleryType Members

		public override string ToString()
		{
			return "Pareto";
		}

		#region variables
		
		// to hold the point of the previous call of the paint function
		private int lastX;
		// to hold the sum of the previous points
		private double curHeight;

		#endregion variables		
	}

}
