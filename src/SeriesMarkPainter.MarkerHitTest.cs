/*
 * Finds the chart object under a screen point. HitTestMarker tries axes and panes through
 * FindObjectAt, then the gallery type's own hit test, then walks the points with the detection
 * loop (BeginLoop, PaintPoints, DetectCheck, EndLoop), and falls back to HitTestElements. Within
 * that walk, TryGetMarkerBounds limits painting to the current point's band. The steps share the
 * painter's per-point fields, such as m_currentPoint, m_p3DMarker and m_bPaint.
 * CreateDetectGraphics builds a one-pixel drawing surface anchored at the point, and
 * PaneEnumerator yields pane bounds.
 */
using DravoTec.WinForms.Internal;
using System;
using System.Collections;
using System.Drawing;

namespace DravoTec.WinForms
{
internal sealed partial class SeriesMarkPainter: PaintMarkBase
{
 /// <summary>
 /// Only a deep search looks further, and then the X axes are asked before the panes; with the
 /// OnlyChart style neither is tested.
 /// </summary>
 private IUIObject    FindObjectAt(int x, int y, bool bDeepSearch)
 {
  Rectangle[] rca = m_scaleInfo.GetMarginsArray();

  if (!bDeepSearch)
   return null;

  if (IsStyle(ChartStyles.OnlyChart))
    return null;

  IUIObject
   pUIObject = m_chart.AxesX.HitTest(this, rca, x, y, true);
  if (pUIObject == null)
   pUIObject = m_chart.Panes.HitTest(this, rca, x, y, true);
  return pUIObject;
 }


 private IUIObject    HitTestMarker(bool bDetect, int x, int y)
 {
  IUIObject  pUIObject = FindObjectAt(x, y, true);
  if (pUIObject != null)
   return pUIObject;

  GlobalAttributes
   aliasAllSeries = m_chart.AllSeries;
  IGalleryTypeHitTest
   somePaintVars = aliasAllSeries.GalleryType as IGalleryTypeHitTest;
  // A gallery hit test that returns false turns off point detection below, so only HitTestElements
  // runs afterwards.
  if (somePaintVars != null)
  {
   if (somePaintVars.HitTest(aliasAllSeries.GalleryIndex, this, x, y, out pUIObject))
   {
    if (pUIObject != null)
     return pUIObject;
   } else
    bDetect = false;
  }

  m_stacked = (m_paintVars.stacked != Stacked.No) || m_scaleInfo.m_multiStacked;

  int  attributesSeries = -1,
   currentPoint = -1;
  bool  wasConnectedInter = false,
   isConnectedInter = false;

  if (bDetect)
  {
   bool  retry = false,
    found = false;

   // Galleries marked NoDetect start with zero values, so the detection loop never runs.
   if ((m_dwTypeProp & GalleryProp.NoDetect) != 0)
    m_nValues = 0;

   while (!found && m_nValues != 0)
   {
    BeginLoop();

    int  sgnMarkSize;
    // The hit tolerance is the marker size for centered markers with a visible shape, 2 pixels for
    // connected lines, and otherwise 0, which skips the marker test.
    if ((m_dwTypeProp & (GalleryProp.Marker | GalleryProp.Centered))
     == (GalleryProp.Marker | GalleryProp.Centered)
     && m_attributesThis.markerShape != MarkerShape.None)
     sgnMarkSize = m_attributesThis.markerSize;
    else if (m_bConnected)
     sgnMarkSize = 2;
    else
     sgnMarkSize = 0;

    m_bHitMarker = isConnectedInter = false;

    if (sgnMarkSize != 0
     && !m_scaleInfo.m_data.IsHidden(m_currentSeries, m_currentPoint))
    {
     GetPointPos();
     Point  ptMark = m_engine3D.Project(ref m_p3DMarker);

     // This is a square test with half-width sgnMarkSize; for example, a marker at (50,50) with
     // size 4 accepts x and y from 46 to 54.
     if (x > ptMark.X + sgnMarkSize
      || x < ptMark.X - sgnMarkSize
      || y > ptMark.Y + sgnMarkSize
      || y < ptMark.Y - sgnMarkSize)
     {
      if (!m_bConnected)
       m_bPaint = false;
     } else
      m_bHitMarker = isConnectedInter = true;
    } else
     isConnectedInter = !m_bConnected;

    int  loopSeries, loopPoint;
    while (true)
    {
     // Narrows painting to points whose band, computed by TryGetMarkerBounds, contains (x,y); it
     // is skipped when X data is used.
     if (m_bPaint && !m_scaleInfo.m_bUseXData)
     {
      Rectangle   rc;
      m_bPaint = TryGetMarkerBounds(x, y, false, out rc, false);
     }

     PaintPoints(out loopSeries, out loopPoint);

     if (!m_bHitMarker && !DetectCheck())
      break;

     // Unstacked charts stop at the first match. Stacked charts keep scanning until m_nValues is
     // zero, so a later series in the stack can replace an earlier match.
     if (!m_stacked)
     {
      attributesSeries = m_currentSeriesAttributes;
      currentPoint = m_currentPoint;
      found = true;
      break;
     }

     // In a stacked chart a point is kept when the series changes, when a marker is hit or on the
     // first pass, so retries on the same series do not overwrite it.
     if (attributesSeries != m_currentSeries
      || m_bHitMarker
      || !retry)
     {
      currentPoint = m_currentPoint;
      wasConnectedInter = isConnectedInter;
     }

     attributesSeries = m_currentSeriesAttributes;
     ResetDetect();

     if (!m_bHitMarker)
      break;

     retry = true;
    }

    if (!found)
     EndLoop(loopSeries, loopPoint);
   }
  }

  if (attributesSeries >= 0 && currentPoint >= 0)
  {
   if (m_stacked)
    isConnectedInter = wasConnectedInter;

   m_attributesThis.galleryType.Reset();

   if (m_bConnected)
   {
    // On a connected chart a hit on the line segment, not on a marker, moves to the previous point
    // when m_pointSign is positive.
    isConnectedInter = isConnectedInter || (m_currentPoint == m_firstPoint);
    if (!isConnectedInter && m_pointSign > 0)
     currentPoint = m_currentPoint - 1;
   }

   PointHitObject
    pointObject = new PointHitObject(m_chart, attributesSeries,
     currentPoint, isConnectedInter, m_context);
   Rectangle  rcOver = Rectangle.Empty;

   if (isConnectedInter)
   {
    Point  ptMove = m_engine3D.Project(ref m_p3DMarker);
    int  wid, hgt;

    if ((m_dwTypeProp & (GalleryProp.Marker | GalleryProp.Centered))
     == (GalleryProp.Marker | GalleryProp.Centered))
    {
     wid = hgt = m_attributesThis.markerSize;
    } else
    {
     // The band is half a slot wide; for example, m_xyWidth 40 with 2 series side by side gives
     // wid 10 and hgt 3, a 20×6 rectangle, swapped to 6×20 on horizontal charts.
     wid = m_xyWidth / (m_scaleInfo.m_nSideBySide *2);
     hgt = 3;
     if (m_scaleInfo.m_bHorizontal)
      MathHelper.Swap(ref wid, ref hgt);
    }

    rcOver = new
     Rectangle(ptMove.X - wid, ptMove.Y - hgt, wid *2, hgt *2);
   }

   pointObject.SetMarkerBounds(rcOver, m_dwTypeProp, m_attributesThis.markerSize);
   return pointObject;
  }

  pUIObject = HitTestElements(bDetect, x, y, true);
  if (pUIObject == null)
   return null;
  return pUIObject;
 }


 private IGraphicsEx    CreateDetectGraphics(int x, int y)
 {
  // The white fill gives a known background for the single pixel.
  m_bitmapDetect =
   new Bitmap(1, 1);
  m_bitmapDetect.SetPixel(0, 0,
   Color.White);
  Graphics   gxUtil =
   Graphics.FromImage(m_bitmapDetect);
  // The translation maps chart point (x,y) onto pixel (0,0), so only drawing that covers that
  // point reaches the bitmap.
  gxUtil.TranslateTransform(-x, -y);
  graphics =
   m_gxUtil =
   new
   GraphicsEx(gxUtil);
  // Smoothing is off, so antialiased edges do not tint the pixel for nearby shapes.
  graphics.Smooth =
   SmoothFlags.SmoothNone;

  m_xDetect = x;
  m_yDetect = y;

  return graphics;
 }


 /// <summary>
 /// With bTest it recomputes the marker position, returns the band rectangle and false; otherwise
 /// it returns whether (x,y) lies in the band.
 /// </summary>
 public bool TryGetMarkerBounds(int x, int y,
 bool bTest, out Rectangle rcRet,
  bool forTooltip)
 {
  RECT    rc = new RECT();

  int  dist = m_scaleInfo.m_xyDist;
  if (!m_fixedDistance)
   dist = m_axisX.GetDistance(dist, m_currentPoint);

  int  szMarkerGallery;
  // The last visible point of a connected chart has no following segment, so its band is 1 pixel
  // wide; any other point's band is dist+1.
  if (m_currentPoint == m_scaleInfo.m_nScrollPos + m_scaleInfo.m_nNumMark - 1
   && (m_dwTypeProp & GalleryProp.Connected) != 0)
   szMarkerGallery = 1;
  else
   szMarkerGallery = dist + 1;

  if ((m_dwTypeProp & GalleryProp.Connected) != 0)
  {
   // Connected bands are flipped to extend toward the neighbouring point, and the side depends on
   // both the point direction and whether detection is running.
   if ((m_pointSign < 0 && !m_bDetecting)
    || (m_pointSign > 0 && m_bDetecting))
    szMarkerGallery = -szMarkerGallery;
  }

  RECT  rcArea = forTooltip ?
   m_scaleInfo.m_rcControl: m_scaleInfo.m_rcChart;

  if (bTest)
  {
   m_xyIndex = GetMarkerPos(m_currentSeries, m_currentPoint, out m_dXValue);
   m_p3DMarker.z = 0;
   m_zWidth = m_scaleInfo.m_zMax;
  }

  int  pos = m_xyIndex;
  // Centered non-connected points are shifted back half a slot; for example, pos 100, dist 20 and
  // xSign 1 give a band from 90 to 111.
  if ((m_dwTypeProp & GalleryProp.Centered) != 0
   && (m_dwTypeProp & GalleryProp.Connected) == 0)
   pos -= m_scaleInfo.m_xSign * dist / 2;

  if (!IsFlag(AttributesFlags.Show3D))
  {
   // In 2D the band spans the whole chart or control area across the value axis.
   if (!m_scaleInfo.m_bHorizontal)
   {
    rc.left = pos;
    rc.right = pos + szMarkerGallery;
    rc.top = rcArea.top;
    rc.bottom = rcArea.bottom;
   } else
   {
    rc.left = rcArea.left;
    rc.right = rcArea.right;
    rc.bottom = pos;
    rc.top = rc.bottom - szMarkerGallery;
   }
  } else
  {
   // In 3D the band becomes a box from m_p3DMarker.z to m_zWidth deep, and its eight projected
   // corners give the screen rectangle.
   Point3D[]
    avector3 =
     new Point3D[8];
   // Starts min at 20000 and max at 0, so the projected corners replace them.
   rc.left = 20000;
   rc.top = 20000;
   rc.right = 0;
   rc.bottom = 0;

   if (m_scaleInfo.m_bHorizontal)
   {
    avector3[0].x = rcArea.left;
    avector3[0].y = pos;
    avector3[0].z = m_p3DMarker.z;

    avector3[1].x = avector3[0].x;
    avector3[1].y = avector3[0].y - szMarkerGallery;
    avector3[1].z = avector3[0].z;

    avector3[2].x = avector3[0].x;
    avector3[2].y = avector3[0].y;
    avector3[2].z = avector3[0].z + m_zWidth;

    avector3[3].x = avector3[1].x;
    avector3[3].y = avector3[1].y;
    avector3[3].z = avector3[2].z;

    avector3[4].x = rcArea.right;
    avector3[4].y = avector3[0].y;
    avector3[4].z = avector3[0].z;

    avector3[5].x = rcArea.right;
    avector3[5].y = avector3[1].y;
    avector3[5].z = avector3[1].z;

    avector3[6].x = rcArea.right;
    avector3[6].y = avector3[2].y;
    avector3[6].z = avector3[2].z;

    avector3[7].x = rcArea.right;
    avector3[7].y = avector3[3].y;
    avector3[7].z = avector3[3].z;
   } else
   {
    avector3[0].x = pos;
    avector3[0].y = rcArea.top;
    avector3[0].z = m_p3DMarker.z;

    avector3[1].x = avector3[0].x + szMarkerGallery;
    avector3[1].y = avector3[0].y;
    avector3[1].z = avector3[0].z;

    avector3[2].x = avector3[0].x;
    avector3[2].y = avector3[0].y;
    avector3[2].z = avector3[0].z + m_zWidth;

    avector3[3].x = avector3[1].x;
    avector3[3].y = avector3[1].y;
    avector3[3].z = avector3[2].z;

    avector3[4].x = avector3[0].x;
    avector3[4].y = rcArea.bottom;
    avector3[4].z = avector3[0].z;

    avector3[5].x = avector3[1].x;
    avector3[5].y = avector3[4].y;
    avector3[5].z = avector3[1].z;

    avector3[6].x = avector3[2].x;
    avector3[6].y = avector3[4].y;
    avector3[6].z = avector3[2].z;

    avector3[7].x = avector3[3].x;
    avector3[7].y = avector3[4].y;
    avector3[7].z = avector3[3].z;
   }

   for (int i = 0; i < 8; i++)
   {
    Point  pt = m_engine3D.Project(ref avector3[i]);
    if (pt.X > rc.right)
     rc.right = pt.X;
    if (pt.X < rc.left)
     rc.left = pt.X;
    if (pt.Y > rc.bottom)
     rc.bottom = pt.Y;
    if (pt.Y < rc.top)
     rc.top = pt.Y;
   }
  }

  if (bTest)
  {
   rcRet = (Rectangle)rc;
   return false;
  }
  rcRet = Rectangle.Empty;
  return rc.Contains(x, y);
 }


 /// <summary>
 /// Enumerates the bounds of the panes, skipping panes whose Proportion is zero. With no panes it
 /// yields the chart rectangle once, and Pane stays null.
 /// </summary>
 private class PaneEnumerator: IEnumerator, IEnumerable
 {
  int  m_index;
  Rectangle  m_bounds;
  Pane  m_pane;
  int  m_count;
  PaneCollection  m_panes;
  ScaleInfoBase  m_scaleInfo;

  public PaneEnumerator(PaneCollection panes, ScaleInfoBase scaleInfo)
  {
   m_panes = panes;
   m_count = (panes == null) ? 0 : panes.Count;
   m_bounds = (Rectangle)scaleInfo.m_rcChart;
   m_scaleInfo = scaleInfo;
   Reset();
  }

  public IEnumerator GetEnumerator()
  {
   return this;
  }

  object IEnumerator.Current
  {
   get
   {
    return m_bounds;
   }
  }

  public bool MoveNext()
  {
   while (true)
   {
    m_index++;
    if (m_index >= m_count)
     return false;

    // Reached only with zero panes: Reset set the index to -2, so the first MoveNext gets -1 and
    // returns true with the chart bounds; the next call gets 0 and ends.
    if (m_count <= 0)
     return true;

    m_pane = m_panes[m_index];
    m_bounds = m_pane.GetBounds(m_scaleInfo);
    if (m_pane.Proportion != 0d)
     return true;
   }
  }

  public void Reset()
  {
   // The -2 start lets an empty collection still produce one item.
   m_index = (m_count != 0) ? -1 : -2;
  }

  public Pane Pane
  {
   get
   {
    return m_pane;
   }
  }

  public int Index
  {
   get
   {
    return m_index;
   }
  }
 }
}
}
