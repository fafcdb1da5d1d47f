/*
 * Works out where the current point's marker band lies on screen. It can return that band's
 * bounding rectangle or test whether a given point falls inside it, and it also prepares a
 * one-pixel drawing surface used for hit detection. DetectMarker reads the painter's shared state:
 * the current series and point, the scale info, the axis and the 3D engine. Only a rectangle
 * request refreshes m_xyIndex, m_dXValue and the 3D depth, so a plain hit test uses m_xyIndex as
 * last stored. MarkRectangleEnumerable walks the inner rectangles of panes with a nonzero
 * proportion, or yields the chart rectangle once when there are no panes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Xsl;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesMarkPainter: PaintMarkBase
	{


        #region functions
        //-------------------------------------------------------------------
        public bool DetectMarker(int x, int y, bool bGetRect, out Rectangle rect, bool bUseControlRect)
        {
            Internal.RECT rcPoint = new Internal.RECT();
            Internal.RECT rcBounds;
            int point, index;
            int size;
            System.Drawing.Point pt;
            Point3D[] points;
            // mark is the pixel width of one point slot; with non-uniform spacing the axis
            // supplies the distance for the current point instead.
            int mark = m_scaleInfo.m_xyDist;
            if (!m_bUniformDistance)
                mark = m_axisX.GetDistance(mark, m_currentPoint);
            // In a connected gallery the last visible point (scroll position plus visible count
            // minus one) gets a one-pixel band; any other point spans its slot plus one pixel.
            // E.g. scroll 5 with 10 marks: point 14 gets size 1.
            if (m_currentPoint == m_scaleInfo.m_nScrollPos + m_scaleInfo.m_nNumMark - 1
                && (m_dwTypeProp & GalleryProp.Connected) != 0)
                size = 1;
            else
                size = mark + 1;
            if ((m_dwTypeProp & GalleryProp.Connected) != 0)
            {
                // A negative size makes the band extend the other way along the axis; the sign
                // test is inverted while m_bDetecting is set.
                if ((m_pointSign < 0 && !m_bDetecting) || (m_pointSign > 0 && m_bDetecting))
                    size = -size;
            }
            if (bUseControlRect)
                rcBounds = m_scaleInfo.m_rcControl;
            else
                rcBounds = m_scaleInfo.m_rcChart;
            // Only a rectangle request recomputes the marker position, resets depth to the front
            // (z 0) and uses the full z range as the depth width.
            if (bGetRect)
            {
                m_xyIndex = GetMarkerPos(m_currentSeries, m_currentPoint, out m_dXValue);
                m_p3DMarker.z = 0;
                m_zWidth = m_scaleInfo.m_zMax;
            }
            index = m_xyIndex;
            // Centered, unconnected galleries place the point mid-slot, so the band starts half a
            // slot back along the axis direction: index 100, mark 20, m_xSign 1 gives 90.
            if ((m_dwTypeProp & GalleryProp.Centered) != 0 && (m_dwTypeProp & GalleryProp.Connected) == 0)
                index -= m_scaleInfo.m_xSign * mark / 2;
            if (IsFlag(AttributesFlags.Show3D))
            {
                // In 3D the band is a box with eight corners: two positions along the axis, two
                // depths and the two bounds edges. Projecting every corner and keeping the min and
                // max gives the enclosing screen rectangle.
                points = new Point3D[8];
                // Starting left/top high and right/bottom at zero lets the first projected corner
                // set all four edges.
                rcPoint.left = 20000;
                rcPoint.top = 20000;
                rcPoint.right = 0;
                rcPoint.bottom = 0;
                // On horizontal charts index is a y edge and the band runs from the left bound to
                // the right bound; vertical charts swap these roles.
                if (m_scaleInfo.m_bHorizontal)
                {
                    points[0].x = rcBounds.left;
                    points[0].y = index;
                    points[0].z = m_p3DMarker.z;
                    points[1].x = points[0].x;
                    points[1].y = points[0].y - size;
                    points[1].z = points[0].z;
                    points[2].x = points[0].x;
                    points[2].y = points[0].y;
                    points[2].z = points[0].z + m_zWidth;
                    points[3].x = points[1].x;
                    points[3].y = points[1].y;
                    points[3].z = points[2].z;
                    points[4].x = rcBounds.right;
                    points[4].y = points[0].y;
                    points[4].z = points[0].z;
                    points[5].x = rcBounds.right;
                    points[5].y = points[1].y;
                    points[5].z = points[1].z;
                    points[6].x = rcBounds.right;
                    points[6].y = points[2].y;
                    points[6].z = points[2].z;
                    points[7].x = rcBounds.right;
                    points[7].y = points[3].y;
                    points[7].z = points[3].z;
                }
                else
                {
                    points[0].x = index;
                    points[0].y = rcBounds.top;
                    points[0].z = m_p3DMarker.z;
                    points[1].x = points[0].x + size;
                    points[1].y = points[0].y;
                    points[1].z = points[0].z;
                    points[2].x = points[0].x;
                    points[2].y = points[0].y;
                    points[2].z = points[0].z + m_zWidth;
                    points[3].x = points[1].x;
                    points[3].y = points[1].y;
                    points[3].z = points[2].z;
                    points[4].x = points[0].x;
                    points[4].y = rcBounds.bottom;
                    points[4].z = points[0].z;
                    points[5].x = points[1].x;
                    points[5].y = points[4].y;
                    points[5].z = points[1].z;
                    points[6].x = points[2].x;
                    points[6].y = points[4].y;
                    points[6].z = points[2].z;
                    points[7].x = points[3].x;
                    points[7].y = points[4].y;
                    points[7].z = points[3].z;
                }
                point = 0;
                while (point < 8)
                {
                    pt = m_engine3D.Project(ref points[point]);
                    if (pt.X > rcPoint.right) rcPoint.right = pt.X;
                    if (pt.X < rcPoint.left) rcPoint.left = pt.X;
                    if (pt.Y > rcPoint.bottom) rcPoint.bottom = pt.Y;
                    if (pt.Y < rcPoint.top) rcPoint.top = pt.Y;
                    point++;
                }
            }
            else if (m_scaleInfo.m_bHorizontal)
            {
                // Flat case: the band runs from index to index minus size and spans the full
                // bounds in the other direction.
                rcPoint.left = rcBounds.left;
                rcPoint.right = rcBounds.right;
                rcPoint.bottom = index;
                rcPoint.top = rcPoint.bottom - size;
            }
            else
            {
                rcPoint.left = index;
                rcPoint.right = index + size;
                rcPoint.top = rcBounds.top;
                rcPoint.bottom = rcBounds.bottom;
            }
            // When the rectangle is requested the result is always false and no hit test runs;
            // otherwise rect is empty and the result is the containment test.
            if (bGetRect)
            {
                rect = (Rectangle)rcPoint;
                return false;
            }
            rect = Rectangle.Empty;
            return rcPoint.Contains(x, y);
        }

        //-------------------------------------------------------------------
        private IGraphicsEx CreateDetectGraphics(int x, int y)
        {
            // The bitmap starts as one white pixel, and the transform maps (x, y) onto pixel
            // (0,0), so only drawing that covers that point changes the bitmap.
            m_bitmapDetect = new Bitmap(1, 1);
            m_bitmapDetect.SetPixel(0, 0, Color.White);
            Graphics g = Graphics.FromImage(m_bitmapDetect);
            g.TranslateTransform(-x, -y);
            // Both graphics fields share one wrapper with smoothing off, and the detect
            // coordinates are kept in fields.
            m_gx = m_gxUtil = new GraphicsEx(g);
            m_gx.Smooth = SmoothFlags.None;
            m_xDetect = x;
            m_yDetect = y;
            return m_gx;
        }
        #endregion

        //-------------------------------------------------------------------
        private class MarkRectangleEnumerable : IEnumerator, IEnumerable
        {
            /// <summary>
            /// Enumerates rectangles and acts as its own enumerator, so Current is always a boxed
            /// Rectangle.
            /// </summary>
            private PaneCollection m_panes;
            private ScaleInfoBase m_scale;
            private Rectangle m_rect;
            private Pane m_item;
            private int m_index;
            private int m_count;

            public MarkRectangleEnumerable(PaneCollection panes, ScaleInfoBase scale)
            {
                m_panes = panes;
                // A null pane collection counts as zero panes; scale is dereferenced at once, so
                // it must not be null.
                m_count = panes == null ? 0 : panes.Count;
                m_rect = (Rectangle)scale.m_rcChart;
                m_scale = scale;
                Reset();
            }
            #region IEnumerator Members

            /// <summary>
            /// Returns itself without resetting, so the position carries over from one enumeration
            /// to the next.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return this;
            }
            object IEnumerator.Current
            {
                get
                {
                    return m_rect;
                }
            }

            /// <summary>
            /// Skips panes whose Proportion is zero. With no panes, Reset leaves -2, so the first
            /// call moves to -1, which is still below a count of 0. The loop then yields the
            /// constructor's chart rectangle once, and the next call reaches 0 and ends.
            /// </summary>
            public bool MoveNext()
            {
                ++ m_index;
                while (m_index < m_count)
                {
                    if (m_count <= 0)
                        return true;
                    m_item = m_panes[m_index];
                    m_rect = m_item.GetInnerBounds(m_scale);
                    if (m_item.Proportion != 0)
                        return true;
                    ++ m_index;
                }
                return false;
            }

            public void Reset()
            {
                m_index = (m_count == 0) ? -2 : -1;
            }
            #endregion
            /// <summary>
            /// Stays null until a pane has been read, including throughout the no-pane case.
            /// </summary>
            public Pane CurrentPane { get { return m_item; } }
            public int Position { get { return m_index; } }
        }
	}
}
