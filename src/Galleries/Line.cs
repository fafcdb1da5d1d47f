/*
 * Paints a line or step series one point per call, joining each point to the last visible point
 * painted before it. Paint keeps the previous position and a has-previous flag in fields. It draws
 * the joining segment through PaintBorders and PaintPlane, then calls PaintMarkerLabel, which
 * draws the previous point's marker and label after that segment, plus the final point's own on
 * the last call. Calls must run in point order from the first point so this state resets; Pareto
 * reuses the two static helpers.
 */
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries
{
	public sealed class Line: IGalleryType 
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
			// Every series count gets the same flags except 8, which also adds ClipStraight.
			switch (serieCount) 
			{
				case 1:
					return	GalleryProp.NeedPen |
						GalleryProp.Connected |
						GalleryProp.Horz |
						GalleryProp.Marker |
						GalleryProp.XY |
						GalleryProp.Centered |
						GalleryProp.Axis;
				case 8:
					return	GalleryProp.NeedPen |
						GalleryProp.Connected |
						GalleryProp.Horz |
						GalleryProp.Marker |
						GalleryProp.XY |
						GalleryProp.Centered |
						GalleryProp.Axis |
						GalleryProp.ClipStraight;
				default:
					return	GalleryProp.NeedPen |
						GalleryProp.Connected |
						GalleryProp.Horz |
						GalleryProp.Marker |
						GalleryProp.XY |
						GalleryProp.Centered |
						GalleryProp.Axis;
			}

		}

		object IGalleryType.GetAttr(int serieCount,GalleryAttribute mode,object value,PaintMarkBase pMark) 
		{
			// Highlight returns the point attributes for Lines, DesignString stores the text that
			// ToString then returns, and every other mode returns null.
			switch (mode) 
			{
				case GalleryAttribute.Highlight:
					return Chart.GetPointAttributes(Gallery.Lines , value);
				case GalleryAttribute.DesignString:
					m_designString= value as string ;
					return null;
			}
			return null;
		}

		void IGalleryType.Paint(int index,PaintMarkBase pMark,out int maxYIndex,out int minYIndex) 
		{
			int x,y;
			x=pMark.m_p3DMarker.x;
			y=pMark.m_p3DMarker.y;
			// Restarting at the first point clears the flag, so no segment is drawn back to a
			// position left over from an earlier pass.
			if (pMark.m_currentPoint==pMark.m_firstPoint)
			{
				m_bFirstPoint=false;
			}
			if (pMark.m_bPaint)
			{
				// A clipped point still gets its segment when the gallery is not plain Lines, such
				// as Step.
				if (pMark.m_clippedFlags == 0 || pMark.m_attributesThis.gallery != Gallery.Lines)
				{
					PaintBorders(pMark,x,y,m_lastX,m_lastY);
				}
			}
			// Runs after the segment so the previous point's marker lands on top of it; markers
			// are requested only in 2D.
			PaintMarkerLabel(pMark,m_lastX,m_lastY,x,y,pMark.IsFlag(AttributesFlags.Show3D) == false);
			// Hidden points leave the stored position alone, so the next visible point connects
			// back to the last visible one.
			if (!pMark.m_hidden)
			{
				m_lastX=x;
				m_lastY=y;
				m_bFirstPoint=true;
			}
			maxYIndex=0;
			minYIndex=1;
		}

		private void PaintBorders(PaintMarkBase pMark,int x0,int y0,int x1,int y1) 
		{
			if (!m_bFirstPoint) 
				return;
			// Non-step galleries draw one straight segment between the current and previous
			// points.
			if (pMark.m_attributesThis.gallery != Gallery.Step)
			{
				PaintPlane(pMark,x0,y0,x1,y1);
				return;
			}
			// Step draws two pieces: with previous (10,50) and current (30,20) it draws the
			// horizontal (10,50)-(30,50) at the previous height, then the vertical (30,50)-(30,20)
			// at the current x. Each piece is skipped when it has zero length or its end is
			// clipped on that side.
			if (x0 >= x1)
			{
				if (x1 != x0 && (pMark.m_clippedFlagsLast & Outside.Vertical) == 0) 
					PaintPlane(pMark,x0,y1,x1,y1);
				if (y1 != y0 && (pMark.m_clippedFlags & Outside.Left) == 0) 
					PaintPlane(pMark,x0,y0,x0,y1);
			}
			else
			{
				// With the current point to the left, the vertical comes first at the previous x,
				// then the horizontal at the current height.
				if (y1 != y0 && (pMark.m_clippedFlagsLast & Outside.Right) == 0) 
					PaintPlane(pMark,x1,y0,x1,y1);
				if (x1 != x0 && (pMark.m_clippedFlags & Outside.Vertical) == 0) 
					PaintPlane(pMark,x0,y0,x1,y0);
			}
		}

		internal static void PaintPlane(PaintMarkBase pMark,int x0,int y0,int x1,int y1) 
		{
			if (pMark.IsFlag(AttributesFlags.Show3D)) 
			{
				// After the swap x1 is never greater than x0, so the quad always runs left end at
				// depth z, left end at z plus m_zWidth, right end deeper, right end at z, whatever
				// the segment's direction.
				if (x1 > x0) 
				{
					ChartHelpers.Swap(ref x1,ref x0);
					ChartHelpers.Swap(ref y1,ref y0);
				}
				Point3D[] points=new Point3D[4];
				points[0].x=x1;
				points[0].y=y1;
				points[0].z=pMark.m_p3DMarker.z;
				points[1].x=x1;
				points[1].y=y1;
				points[1].z=pMark.m_p3DMarker.z + pMark.m_zWidth;
				points[2].x=x0;
				points[2].y=y0;
				points[2].z=pMark.m_p3DMarker.z + pMark.m_zWidth;
				points[3].x=x0;
				points[3].y=y0;
				points[3].z=pMark.m_p3DMarker.z;
				// The outline uses the marker pen only when m_bBorders is set.
				pMark.m_engine3D.Plane(pMark.m_gx,points,4,pMark.m_brushFill,pMark.m_bBorders ? pMark.m_penMarker : null);
				return;
			}
			// In 2D a zero-length segment is skipped.
			if (x0 == x1 && y0 == y1) 
				return;
			pMark.m_gx.DrawLine(pMark.m_penBorder,x1,y1,x0,y0);
		}

		internal static void PaintMarkerLabel(PaintMarkBase pMark,int x0,int y0,int x1,int y1,bool bCheck) 
		{
			// Nothing is drawn while m_bDetecting is set.
			if (pMark.m_bDetecting) 
				return;
			// Each call after the first draws the previous point's marker and label at x0,y0,
			// since the segment into that point has now been painted.
			if (pMark.m_currentPoint != pMark.m_firstPoint)
			{
				// When a highlight flag is set and selecting the previous point returns true, GDI
				// objects are rebuilt before drawing.
				if ((pMark.m_flags & (PaintMarkFlags.HighlightPoint|PaintMarkFlags.HighlightMarker)) != 0 && 
					pMark.SelectPoint(pMark.m_currentSeries,pMark.m_previousPoint,false))
				{
					pMark.CreateGDIObjects(false);
				}
				if (!pMark.m_hiddenLast && pMark.m_clippedFlagsLast == 0)
				{
					if (bCheck && pMark.m_nOriginalMarkerShape != 0)
						pMark.DrawMarker(x0,y0,pMark.m_p3DMarker.z);
					Point3D pointLast = new Point3D();
					pointLast.x=x0;
					pointLast.y=y0;
					pointLast.z=pMark.m_p3DMarker.z;
					Point p0 = pMark.m_engine3D.Project(ref pointLast);
					pMark.PaintCurrentPointLabel(p0,true);
				}
			}
			// The last point has no later call, so its own marker and label are drawn here after
			// restoring the original marker shape and selecting it.
			if (pMark.m_currentPoint == pMark.m_lastPoint) 
			{
				pMark.m_attributesThis.markerShape=pMark.m_nOriginalMarkerShape;
				if (pMark.SelectPoint(pMark.m_currentSeries,pMark.m_currentPoint,false))
					pMark.CreateGDIObjects(true);
				if (!pMark.m_hidden && pMark.m_clippedFlags == 0)
				{
					if (bCheck && pMark.m_attributesThis.markerShape != 0)
						pMark.DrawMarker(x1,y1,pMark.m_p3DMarker.z);
					Point p1 = pMark.m_engine3D.Project(ref pMark.m_p3DMarker);
					pMark.PaintCurrentPointLabel(p1,false);
				}
			}
		}

		public override string  ToString()
		{
			if (this.m_designString != null)
				return m_designString;
			return "Line";
		}

		#endregion

		#region variables

		// to hold the point of the previous call of the paint function
		private int m_lastX, m_lastY;

		// is this not the first point ?
		private bool m_bFirstPoint=false;
				
		// the name returned by ToString when set at design time
		private string m_designString;
		
		#endregion variables		
	}
}
