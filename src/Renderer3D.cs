/*
 * Turns integer 3D points into screen points and draws shaded boxes, tapered boxes, cylinders,
 * cones, pyramids, spheres and pie slices through an IGraphicsEx. SelectView fixes the view
 * center, the fit scales, the translation and the Z range that Transform and ApplyPerspective then
 * read. SelectColor derives the per-face brushes and pens from one base color. Plane, Trapezoid,
 * DrawRoundSolid, Pyramid and PieSlice pick among these by the facing that IsPlaneVisible or
 * IsVisible reports. A null m_brushY is read as "no shading". DisposeResources releases the
 * materials; SelectColor, EndPaint and Dispose all call it, so SelectColor must precede each
 * shape. MoveTo3D and LineTo3D share the last projected point.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
    /// <summary>
    /// Implementation of the <see cref="IEngine3D"/> interface.
    /// </summary>
    /// <remarks>
    /// <para>Points are projected either with a fixed oblique projection or, for rotated views, through the rotation of the
    /// 3D attributes followed by an optional perspective correction along the Z axis.</para>
    /// <para>This class provides methods for drawing cuboids, trapezoids, cylinders, cones, pyramids, spheres and pie slices,
    /// including borders, raised edges and shadows.</para>
    /// </remarks>
	internal sealed class Renderer3D : IEngine3D, IDisposable
	{
        #region Constants
        /// <summary>
        /// Used only in the unrotated projection and in IsVisible: Transform moves x right and y up
        /// by depth times these factors, so z = 100 adds 35 to x and subtracts 35 from y.
        /// </summary>
        internal const double ObliqueFactorX = 0.35355;
        internal const double ObliqueFactorY = 0.35355;
        /// <summary>
        /// Size of the point buffers in Pyramid and the upper limit that GetConeSides puts on the
        /// number of sides.
        /// </summary>
        private const int MAX_CONES = 32;

        #endregion Constants

        #region Fields

        #region Private Instance Fields

        /// <summary>
        /// Source of every view setting read here: enabled and rotated state, angles, perspective,
        /// shadow mode and the RotatePoint rotation.
        /// </summary>
        private Attributes3D m_att;

        // part of the project() transformation, center of a 3D view
        private int m_xe;
        /// <summary>
        /// Transform subtracts these before rotating and adds them back after, so rotation and
        /// perspective act around the middle of the plot area that SelectView computes.
        /// </summary>
        private int m_ye;
        // part of the project() transformation, function of the depth of a 3D view
        private double m_zScale;
        /// <summary>
        /// Fit factors from SelectView, never above 1; ApplyScale multiplies x by m_zScale and y by
        /// m_yScale.
        /// </summary>
        private double m_yScale;             
        // translation
        private int m_xt;
        /// <summary>
        /// Added after scaling so that the scaled bounding box of the view is centered in the plot
        /// area; SelectView resets them to zero before measuring.
        /// </summary>
        private int m_yt;
        // extreme values of the Z coordinate in the graph
        private int m_zHighest;
        /// <summary>
        /// Depth range of the transformed view box; ApplyPerspective divides by their difference,
        /// so equal values switch perspective off.
        /// </summary>
        private int m_zLowest;

        // brushes and pens
        // draw materials
        private Color m_clr;
        /// <summary>
        /// Face materials built by SelectColor from the base color m_clr, which CreateShadeBrush,
        /// Pyramid, Sphere and PieSlice also read. Any of these may be null, and the drawing
        /// methods then fall back to the brush passed by the caller.
        /// </summary>
        private Brush m_brushZ;
        private Brush m_brushY;
        private Brush m_brushX;
        
        /// <summary>
        /// Edge pens for the raised border effect, created only when 3D is disabled; DrawFlatBox
        /// and DrawFaceWithBorders use m_ptY along the top and left and m_ptX along the right and
        /// bottom.
        /// </summary>
        private Pen m_ptX;
        private Pen m_ptY;
        /// <summary>
        /// Fallback pen, created on every SelectColor call and paired with the caller's brush
        /// whenever a face brush is missing.
        /// </summary>
        private Pen m_ptShad;
        private Pen m_ptFaceY;
        private Pen m_ptFaceX;
        /// <summary>
        /// m_ptFaceX, m_ptFaceY and m_ptInterior are made from m_brushX, m_brushY and m_brushZ and
        /// outline the faces those brushes fill.
        /// </summary>
        private Pen m_ptInterior;

        // last projected point of MoveTo3D/LineTo3D
        private Point m_lastPt;

        // blend used for the shading gradients
        private Blend m_shBlend;

        #endregion Private Instance Fields

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Builds a renderer whose attributes switch rotation and 3D off, so Project returns the
        /// input x and y unchanged. Setting the attributes after construction works because the
        /// renderer keeps the same Attributes3D reference.
        /// </summary>
        internal static Renderer3D CreateDefault()
        {
            Attributes3D attributes = new Attributes3D(null);
            Renderer3D renderer = new Renderer3D(attributes);
            attributes.AngleX = 0;
            attributes.AngleY = 0;
            attributes.Rotated = false;
            attributes.Enabled = false;
            return renderer;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Renderer3D"/> class, using the provided 3D attributes.
        /// </summary>
        /// <param name="att">The 3D attributes.</param>
        public Renderer3D(Attributes3D att)
		{
			// Scales start at 1 so ApplyScale changes nothing until SelectView runs; center,
			// translation and Z range start at zero.
			m_att = att;
			m_zScale = 1.0;
			m_yScale = 1.0;
		}
		#endregion Constructors

		#region IDisposable Implementation

		/// <summary>
		/// Releases only the pens and brushes; the renderer stays usable because the next
		/// SelectColor creates them again.
		/// </summary>
		void IDisposable.Dispose()
		{
			DisposeResources();
		}

		#endregion IDisposable Implementation

		#region IEngine3D Implementation

		/// <summary>
		/// The explicit IEngine3D properties below forward the view settings straight from the
		/// shared attributes.
		/// </summary>
		int IEngine3D.AngleX
		{
			get
			{
				return m_att.AngleX;
			}
		}

		int IEngine3D.AngleY
		{
			get
			{
				return m_att.AngleY;
			}
		}

		bool IEngine3D.Rotated
		{
			get
			{
				return m_att.Rotated;
			}
		}

		Shadow IEngine3D.Shadow
		{
			get
			{
				return m_att.Shadow;
			}
		}

		/// <summary>
		/// With 3D disabled the z value is dropped. Otherwise a copy of the struct is transformed,
		/// so the caller's point passed by ref stays unchanged.
		/// </summary>
		public Point Project(ref Point3D pt)
		{
			if (!m_att.Enabled)
				return new Point(pt.x, pt.y);
			Point3D newpt = pt;
			Transform(ref newpt);
			return new Point(newpt.x, newpt.y);
		}

		/// <summary>
		/// Projects only the first count entries; a count larger than the array makes the indexer
		/// throw.
		/// </summary>
		public Point[] ProjectPoints(Point3D[] pts, int count)
		{
			Point[] pt = new Point[count];
			for (int j = 0; j < count; j++)
				pt[j] = Project(ref pts[j]);
			return pt;
		}

		/// <summary>
		/// Rotated views move the point so the view center is the origin, with y pointing up, then
		/// rotate it and apply perspective, move it back, flip y again, scale and translate.
		/// Unrotated views use the fixed oblique shift: (100, 200, 40) becomes x 114 and y 186.
		/// </summary>
		public void Transform(ref Point3D pt)
		{
			if (m_att.Rotated)
			{
				pt.x -= m_xe;
				// Screen y grows downward, so it is mirrored around the center to give the
				// rotation an upward y axis.
				pt.y = m_ye - pt.y;

				m_att.RotatePoint(ref pt);
				ApplyPerspective(ref pt);

				pt.x += m_xe;
				pt.y = m_ye - pt.y;
				// Scaling is done about the screen origin and not about the center; the m_xt and
				// m_yt translation from SelectView makes up for the resulting shift.
				ApplyScale(ref pt);
				pt.x += m_xt;
				pt.y += m_yt;
				return;
			}
			// The depth is saved first because z is rewritten before x and y use it.
			int delta = pt.z;
			pt.z += (int)((-pt.x * ObliqueFactorX) + (pt.x * ObliqueFactorY));
			pt.x += (int)(delta * ObliqueFactorX);
			pt.y -= (int)(delta * ObliqueFactorY);
		}

		public void Resize(ref RECT pos, int cubeX, int cubeY, int cubeZ)
		{
		}

		/// <summary>
		/// Builds the eight corners of a box that spans posMax with depths cubeRotX and cubeRotY.
		/// It transforms them with identity scale and zero translation and records their screen
		/// bounds and depth range. It then derives the fit scales and the centering translation
		/// that later Transform calls use.
		/// </summary>
		public void SelectView(ref RECT area, ref RECT posMax, int cubeRotX, int cubeRotY)
		{
			Point3D[] pts = new Point3D[8];
			double cx = 0.0;
			double cy = 0.0;
			// Transform reads these fields, so they must be neutral while the corners are
			// measured.
			m_zScale = m_yScale = 1.0;
			m_xt = m_yt = 0;
			// compute the center of gravity of the plot area
			m_xe = (posMax.right + posMax.left) / 2;
			m_ye = (posMax.top + posMax.bottom) / 2;

			pts[0].x = pts[1].x = posMax.left;
			pts[0].y = pts[1].y = pts[2].y = pts[3].y = posMax.top;
			pts[0].z = pts[3].z = cubeRotX;
			pts[1].z = pts[2].z = cubeRotY;
			pts[2].x = pts[3].x = posMax.right;
			for (int j = 4; j < 8; j++)
			{
				pts[j].x = pts[j - 4].x;
				pts[j].z = pts[j - 4].z;
				pts[j].y = posMax.bottom;
			}

			// The first corner seeds all extremes so the loop below only widens them.
			Transform(ref pts[0]);
			m_zHighest = m_zLowest = pts[0].z;
			int xmin = pts[0].x;
			int xmax = xmin;
			int ymin = pts[0].y;
			int ymax = ymin;

			for (int j = 1; j < 8; j++)
			{
				Transform(ref pts[j]);
				xmin = Math.Min(pts[j].x, xmin);
				xmax = Math.Max(pts[j].x, xmax);
				ymin = Math.Min(pts[j].y, ymin);
				ymax = Math.Max(pts[j].y, ymax);
				m_zHighest = Math.Max(pts[j].z, m_zHighest);
				m_zLowest = Math.Min(pts[j].z, m_zLowest);
			}
			// A factor stays 0.0 when the projected extent in that direction is zero.
			if (xmin != xmax)
				cx = (double)posMax.Width / (double)(xmax - xmin);
			if (ymin != ymax)
				cy = (double)posMax.Height / (double)(ymax - ymin);

			// Views are only shrunk, never enlarged: a 400 pixel wide area with a 500 pixel
			// projected extent gives 0.8.
			cx = Math.Min(cx, 1.0);
			cy = Math.Min(cy, 1.0);
			xmin = (int)(cx * xmin);
			xmax = (int)(cx * xmax);
			ymin = (int)(cy * ymin);
			ymax = (int)(cy * ymax);
			// Centers the scaled extents: with left 0, right 400, scaled xmin -20 and xmax 380 the
			// shift is (20 + 20) / 2 = 20, which moves the box to 0..400.
			m_xt = (posMax.left - xmin + posMax.right - xmax) / 2;
			m_yt = (posMax.bottom - ymax + posMax.top - ymin) / 2;
			m_zScale = cx;
			m_yScale = cy;
		}

		/// <summary>
		/// Transforms a direction rather than a position, without centering, scaling or
		/// translation, and reports true when the resulting z is negative. SelectColor also uses
		/// the magnitude of z to set face brightness.
		/// </summary>
		public bool IsVisible(int x, int y, int z, out Point3D pt)
		{
			pt.x = x;
			pt.y = y;
			pt.z = z;

			if (m_att.Rotated)
			{
				m_att.RotatePoint(ref pt);
				ApplyPerspective(ref pt);
			}
			else
			{
				pt.x = (int)(x * ObliqueFactorX);
				pt.y = (int)(y * ObliqueFactorY);
				// Fixed weights for unrotated views: (50, 0, 0) gives z = -25 and true, while (0,
				// -50, 0) gives z = 37 through truncating integer division and false.
				pt.z = (-x / 2) + z - (y * 3 / 4);
			}
			return pt.z < 0;
		}

		/// <summary>
		/// Transforms copies of the first three points only and puts the components of their plane
		/// normal in rvl. The z component has the opposite sign of the usual cross product of (p1 -
		/// p0) and (p2 - p0). For example, (0,0), (10,0), (10,10) at equal depth give rvl.z = -100,
		/// so true.
		/// </summary>
		public bool IsPlaneVisible(ref Point3D[] pts, out Point3D rvl)
		{
			Point3D[] transformed = new Point3D[3];
			for (int i = 0; i < 3; i++)
			{
				transformed[i] = pts[i];
				Transform(ref transformed[i]);
			}

			rvl.x = (transformed[0].y) * (transformed[1].z - transformed[2].z) + (transformed[1].y) * (transformed[2].z - transformed[0].z) + (transformed[2].y) * (transformed[0].z - transformed[1].z);
			rvl.y = (transformed[0].z) * (transformed[1].x - transformed[2].x) + (transformed[1].z) * (transformed[2].x - transformed[0].x) + (transformed[2].z) * (transformed[0].x - transformed[1].x);
			rvl.z = (transformed[0].x) * (transformed[2].y - transformed[1].y) + (transformed[1].x) * (transformed[0].y - transformed[2].y) + (transformed[2].x) * (transformed[1].y - transformed[0].y);

			return (rvl.z < 0);
		}

		public void BeginPaint()
		{
		}

		public void EndPaint()
		{
			// Frees the materials, so any shape drawn after this needs another SelectColor call.
			DisposeResources();
		}

		/// <summary>
		/// Replaces all previous materials with ones built from the new color. The extent of what
		/// it builds depends on the mode: 3D off builds only the raised edge pens, Shadow.None
		/// builds only the X material, and otherwise it builds X and Y plus, for rotated non-fixed
		/// shadows, Z. m_ptShad is built in every case.
		/// </summary>
		public void SelectColor(IGraphicsEx g, Brush clrBrush, Color clr, BorderEffect be)
		{
			m_clr = clr;
			DisposeResources();

			if (clrBrush == null)
				m_ptShad = new Pen(clr);
			else
				m_ptShad = AdornmentPainter.CreatePen(clrBrush);

			// Face brushes stay null here, so Plane and Trapezoid fill with the caller's brush.
			if (!m_att.Enabled)
			{
				if (be == BorderEffect.Raised)
				{
					Color clra;
					Color clrb;
					Color clrc;
					Color clrd;
					AdornmentPainter.GetLighterAndDarkerColors(clr, out clra, out clrb, out clrc, out clrd);
					m_ptX = new Pen(clra);
					m_ptY = new Pen(clrc);
				}
				return;
			}

			// Leaving m_brushY null makes Plane and Sphere draw without shading.
			if (m_att.Shadow == Shadow.None)
			{
				m_brushX = new SolidBrush(clr);
				m_ptFaceX = AdornmentPainter.CreatePen(m_brushX);
				return;
			}

			// Brightness follows how much each axis faces the view: a z of -25 gives (25 + 50) /
			// 100, so every channel is multiplied by 0.75 and red 200 becomes 150.
			if ((m_att.Shadow != Shadow.Fixed) && m_att.Rotated)
			{
				int red = clr.R;
				int green = clr.G;
				int blue = clr.B;
				int alpha = clr.A;

				Point3D pt; 

				IsVisible(50, 0, 0, out pt);
				pt.z = Math.Abs(pt.z) + 50;
				m_brushX = new SolidBrush(AdornmentPainter.MakeColor(alpha, red * pt.z / 100, green * pt.z / 100, blue * pt.z / 100));
				
				IsVisible(0, -50, 0, out pt);
				pt.z = Math.Abs(pt.z) + 50;
				m_brushY = new SolidBrush(AdornmentPainter.MakeColor(alpha, red * pt.z / 100, green * pt.z / 100, blue * pt.z / 100));

				IsVisible(0, 0, -50, out pt);
				pt.z = Math.Abs(pt.z) + 50;
				m_brushZ = new SolidBrush(AdornmentPainter.MakeColor(alpha, red * pt.z / 100, green * pt.z / 100, blue * pt.z / 100));

				m_ptInterior = AdornmentPainter.CreatePen(m_brushZ);
			}
			else
			{
				// Fixed shadow or unrotated view: side faces get the second color and top faces
				// the first, while m_brushZ stays null so front faces use the caller's brush.
				Color clra;
				Color clrb;
				AdornmentPainter.GetLighterAndDarkerColors(clr, out clra, out clrb);
				m_brushX = new SolidBrush(clrb);
				m_brushY = new SolidBrush(clra);
			}
			m_ptFaceX = AdornmentPainter.CreatePen(m_brushX);
			m_ptFaceY = AdornmentPainter.CreatePen(m_brushY);
		}

		/// <summary>
		/// Picks a material from the normal of the first three points. A positive rvl.z selects the
		/// X material, a negative rvl.x selects the Z material, and anything else selects Y. A
		/// missing brush falls back to clrBrush with m_ptShad. Face 0 carries no border effect, so
		/// border outlines the whole face.
		/// </summary>
		public void Plane(IGraphicsEx g, Point3D[] pt, int count, Brush clrBrush, Pen border)
		{
			Brush brush;
			Pen pen;
			if (m_brushY != null)
			{
				Point3D rvl;
				IsPlaneVisible(ref pt, out rvl);
				if (rvl.z > 0)
				{
					brush = m_brushX;
					pen = m_ptFaceX;
				}
				else if (rvl.x < 0)
				{
					brush = m_brushZ;
					pen = m_ptInterior;
				}
				else
				{
					brush = m_brushY;
					pen = m_ptFaceY;
				}
				if (brush == null)
				{
					brush = clrBrush;
					pen = m_ptShad;
				}
			}
			else
			{
				brush = clrBrush;
				pen = m_ptShad;
			}

			DrawFaceWithBorders(g, pt, count, brush, pen, border, (Face)0);
		}

		/// <summary>
		/// Projects only when there is something to fill or outline.
		/// </summary>
		public void Polygon3D(IGraphicsEx g, Point3D[] pts, int count, Brush brush, Pen pen)
		{
			if (brush != null || pen != null)
			{
				Point[] PtAux = ProjectPoints(pts, count);
				if (brush != null)
				{
					g.FillPolygon(brush, PtAux);
				}
				if (pen != null)
				{
					g.DrawPolygonBorder(pen, PtAux);
				}
			}
		}

		/// <summary>
		/// The low 16 bits of face hold the BorderEffect. The fill is outlined with its own pen
		/// only when bit 0 of g.Smooth is set. The raised effect draws just the first edge, shifted
		/// one pixel right and down, and only when its first point is not above its second;
		/// otherwise stdPen outlines the whole polygon.
		/// </summary>
		public void DrawFaceWithBorders(IGraphicsEx g, Point3D[] pt, int count, Brush brush, Pen pen, Pen stdPen, Face face)
		{
			Point[] pts = new Point[count];
			BorderEffect borderEffect = (BorderEffect)((int)face & 0xFFFF);
			for (int j = 0; j < count; j++)
				pts[j] = Project(ref pt[j]);

			if (brush != null)
			{
				g.FillPolygon(brush, pts);
				if (pen != null && ((int)g.Smooth & 1) != 0)
				{
					g.DrawPolygonBorder(pen, pts);
				}
			}

			if (borderEffect == BorderEffect.Raised)
			{
				if (m_ptY != null)
				{
					Point[] edge = new Point[2];
					edge[0] = pts[0];
					edge[1] = pts[1];
					if (pts[0].Y >= pts[1].Y)
					{
						edge[0].Offset(1, 1);
						edge[1].Offset(1, 1);
						g.DrawPolygonBorder(m_ptY, edge);
					}
				}
			}
			else if (stdPen != null)
			{
				g.DrawPolygonBorder(stdPen, pts);
			}
		}

		/// <summary>
		/// Projects both endpoints on their own and draws a straight screen line between them.
		/// </summary>
		public void DrawLine(IGraphicsEx g, Pen pen, int xi1, int yi1, int zi1, int xi2, int yi2, int zi2)
		{
			Point3D pt1;
			pt1.x = xi1;
			pt1.y = yi1;
			pt1.z = zi1;
			Point mpt1 = Project(ref pt1);
			Point3D pt2;
			pt2.x = xi2;
			pt2.y = yi2;
			pt2.z = zi2;
			Point mpt2 = Project(ref pt2);
			g.DrawLine(pen, mpt1.X, mpt1.Y, mpt2.X, mpt2.Y);
		}

		/// <summary>
		/// Only records the projected start point; nothing is drawn until LineTo3D.
		/// </summary>
		public void MoveTo3D(IGraphicsEx g, int x, int y, int z)
		{
			Point3D point;
			point.x = x;
			point.y = y;
			point.z = z;
			m_lastPt = Project(ref point);
		}

		/// <summary>
		/// Draws from the stored point and then stores the new end, so successive calls draw a
		/// connected polyline; without a preceding MoveTo3D the line starts at the last stored
		/// point, or at (0,0) on a new renderer.
		/// </summary>
		public void LineTo3D(IGraphicsEx g, Pen pen, int x, int y, int z)
		{
			Point3D point;
			point.x = x;
			point.y = y;
			point.z = z;
			Point prevPt = Project(ref point);
			g.DrawLine(pen, m_lastPt.X, m_lastPt.Y, prevPt.X, prevPt.Y);
			m_lastPt = prevPt;
		}

		/// <summary>
		/// Draws the box as a plain screen rectangle from x and y, ignoring z, after ordering the
		/// corners so width and height are not negative.
		/// </summary>
		private void DrawFlatBox(IGraphicsEx g, ref Point3D pt1, ref Point3D pt2, Brush brush, Pen pen, Face face, Flag3D flag, BorderEffect be)
		{
			int top = pt1.y;
			int bottom = pt2.y;
			if (pt2.y < pt1.y)
				AdornmentPainter.Swap(ref top, ref bottom);
			int left = pt1.x;
			int right = pt2.x;
			if (pt2.x < pt1.x)
				AdornmentPainter.Swap(ref left, ref right);
			int wid = right - left;
			int hei = bottom - top;

			if (brush != null)
				g.FillRectangle(brush, left, top, wid, hei);
			// A hatched strip is drawn below the box for horizontal boxes and to its right
			// otherwise.
			if (be == BorderEffect.Shadow)
				DrawBoxShadow(g, left, top, wid, hei, (flag & Flag3D.Horizontal) != 0);
			// A transparent pen ends the drawing after the fill and shadow, so neither raised
			// edges nor the outline appear.
			if (pen != null && pen.Color == Color.Transparent)
				return;

			// Raised edges are drawn one pixel inside the top and left and along the right and
			// bottom; the left edge is drawn only when face includes Face.Left.
			if (be == BorderEffect.Raised)
			{
				if (wid != 0 && hei != 0 && m_ptY != null && pt1.x != pt2.x)
				{
					if ((face & Face.Left) != 0)
						g.DrawLine(m_ptY, left + 1, top + 1, left + 1, bottom);
					g.DrawLine(m_ptY, left + 1, top + 1, right, top + 1);
				}
				if (wid != 0 && hei != 0 && m_ptX != null)
				{
					g.DrawLine(m_ptX, right, top + 1, right, bottom);
					g.DrawLine(m_ptX, left, bottom, right, bottom);
				}
				return;
			}

			// CubeExactBorder trims one pixel off the height for horizontal boxes and off the
			// width otherwise.
			if ((flag & Flag3D.Horizontal) != 0)
			{
				if ((flag & Flag3D.CubeExactBorder) != 0 && hei != 0)
					hei--;
			}
			else
			{
				if ((flag & Flag3D.CubeExactBorder) != 0 && wid != 0)
					wid--;
			}

			if (pen == null)
				return;
			// A zero height or width becomes a single line, because a rectangle outline would
			// collapse.
			if (hei == 0)
				g.DrawLine(pen, left, top, left + wid, top);
			else if (wid != 0)
				g.DrawRectangle(pen, left, top, wid, hei);
			else
				g.DrawLine(pen, left, top, left, top + hei);
		}

		public void Cuboid(IGraphicsEx g, Point3D pt1, Point3D pt2, Brush brush, Pen pen, Brush stdBrush, Face face, Flag3D flag)
		{
			// A cuboid is a trapezoid with no taper offsets.
			Trapezoid(g, pt1, pt2, brush, pen, stdBrush, face, flag, 0, 0);
		}

		public void Trapezoid(IGraphicsEx g, Point3D pt1, Point3D pt2, Brush brush, Pen pen, Brush stdBrush, Face face, Flag3D flag, int dxh, int dyh)
		{
			Point3D[] pts = new Point3D[4];
			// The low 16 bits of face carry the border effect; the higher bits are face and border
			// flags.
			BorderEffect borderEffect = (BorderEffect)((int)face & 0xFFFF);
			bool raisedBorders = false;

			// Horizontal boxes exchange the two flag pairs at 0x0C0000 and 0x300000, so a bit at
			// 0x100000 moves to 0x040000 and the other way around.
			if ((flag & Flag3D.Horizontal) != 0)
				face = (Face)((int)(face & ~(Face)0x3C0000) | ((int)face >> 2) & 0xC0000 | ((int)face << 2) & 0x300000);
			// Orders x and z so that pt1 holds the smaller values; the code below relies on this
			// order.
			if (pt1.x > pt2.x)
				AdornmentPainter.Swap(ref pt1.x, ref pt2.x);
			if (pt1.z > pt2.z)
				AdornmentPainter.Swap(ref pt1.z, ref pt2.z);
			// Ordering y also swaps and negates the taper offsets. With pt1.y 0, pt2.y 100, dxh 10
			// and dyh 20 nothing changes: the left edge runs from 0 to 110 and the right edge from
			// 20 to 100.
			if (pt1.y > pt2.y + dxh || pt1.y + dyh > pt2.y)
			{
				int tmp = pt1.y;
				pt1.y = pt2.y + dxh;
				pt2.y = tmp + dyh;
				tmp = dxh;
				dxh = -dyh;
				dyh = -tmp;
			}

			// The flat fast path needs 3D off, no taper and side borders allowed.
			if (!m_att.Enabled && (dxh | dyh) == 0 && (face & Face.NoSideBorders) == 0)
			{
				DrawFlatBox(g, ref pt1, ref pt2, brush, pen, face, flag, borderEffect);
				return;
			}

			// leftBottom ends the left edge at x = pt1.x and rightTop starts the right edge at x =
			// pt2.x.
			int leftBottom = pt2.y + dxh;
			int rightTop = pt1.y + dyh;
			Pen penLeft = pen;
			Pen penRight = pen;
			// In 2D the border flags are cleared and a raised effect swaps in the edge pens from
			// SelectColor.
			if (!m_att.Enabled)
			{
				face &= ~(Face)0x3E0000;	// remove borders
				if (borderEffect == BorderEffect.Raised)
				{
					penLeft = m_ptY;
					penRight = m_ptX;
				}
			}

			// topVisible and bottomVisible later decide whether back edges are drawn. A stdBrush
			// replaces the top material of vertical boxes or the side material of horizontal ones;
			// its pen is made here and disposed at the end.
			bool topVisible = false;
			bool bottomVisible = false;
			Brush brushSide = m_brushX;
			Pen penSide = m_ptFaceX;
			Brush brushTop = m_brushY;
			Pen penTop = m_ptFaceY;
			Pen stdPen = null;
			if (stdBrush != null)
			{
				stdPen = AdornmentPainter.CreatePen(stdBrush);
				if ((flag & Flag3D.Horizontal) == 0)
				{
					brushTop = stdBrush;
					penTop = stdPen;
				}
				else
				{
					brushSide = stdBrush;
					penSide = stdPen;
				}
			}

			// Transparent face borders when side borders are suppressed; the edge pass below then
			// draws the edges.
			Pen penBorder = ((face & Face.NoSideBorders) != 0) ? Pens.Transparent : penRight;
			// Tracks which z plane faces the viewer, so edges go to the visible front; the values
			// are swapped when the back face is drawn.
			int zFront = pt1.z;
			int zBack = pt2.z;
			Brush faceBrush = null;
			Pen facePen = null;
			Point3D rvl;

			// front and back faces
			if (pt1.x != pt2.x)
			{
				// Front and back faces need a width. Without a Z material they use the caller's
				// brush with m_ptShad.
				if (m_brushZ == null)
				{
					faceBrush = brush;
					facePen = m_ptShad;
				}
				else
				{
					faceBrush = m_brushZ;
					facePen = m_ptInterior;
				}
				pts[0].x = pts[3].x = pt1.x;
				pts[1].x = pts[2].x = pt2.x;
				pts[0].y = pt1.y;
				pts[1].y = rightTop;
				pts[2].y = pt2.y;
				pts[3].y = leftBottom;
				// The front is drawn when rvl.z is zero or negative. The back has the same corner
				// order at the other depth and is drawn when rvl.z is positive, so at most one of
				// the two is drawn.
				if ((face & Face.Front) != 0)
				{
					for (int i = 0; i < 4; i++)
						pts[i].z = pt1.z;
					IsPlaneVisible(ref pts, out rvl);
					if (rvl.z <= 0)
						DrawFaceWithBorders(g, pts, 4, faceBrush, facePen, penBorder, face);
				}
				if ((face & Face.Back) != 0)
				{
					for (int i = 0; i < 4; i++)
						pts[i].z = pt2.z;
					IsPlaneVisible(ref pts, out rvl);
					if (rvl.z > 0)
					{
						DrawFaceWithBorders(g, pts, 4, faceBrush, facePen, penBorder, face);
						zFront = pt2.z;
						zBack = pt1.z;
					}
				}
			}

			// top and bottom faces
			if (m_att.Enabled && pt1.z != pt2.z && (pt1.x != pt2.x || pt1.y != rightTop || pt2.y != leftBottom))
			{
				// Top and bottom need 3D, depth, and a face that is not collapsed to zero width
				// with no taper.
				if (brushTop == null)
				{
					faceBrush = brush;
					facePen = m_ptShad;
				}
				else
				{
					faceBrush = brushTop;
					facePen = penTop;
				}
				pts[0].x = pts[1].x = pt1.x;
				pts[2].x = pts[3].x = pt2.x;
				// The visibility results are kept for the edge pass, which draws back edges only
				// where the top or bottom is visible.
				if ((face & Face.Top) != 0)
				{
					pts[0].z = pts[3].z = pt1.z;
					pts[1].z = pts[2].z = pt2.z;
					pts[0].y = pts[1].y = pt1.y;
					pts[2].y = pts[3].y = rightTop;
					if (IsPlaneVisible(ref pts, out rvl))
					{
						topVisible = true;
						DrawFaceWithBorders(g, pts, 4, faceBrush, facePen, penBorder, face);
					}
				}
				if ((face & Face.Bottom) != 0)
				{
					pts[0].z = pts[3].z = pt2.z;
					pts[1].z = pts[2].z = pt1.z;
					pts[0].y = pts[1].y = leftBottom;
					pts[2].y = pts[3].y = pt2.y;
					if (IsPlaneVisible(ref pts, out rvl))
					{
						bottomVisible = true;
						DrawFaceWithBorders(g, pts, 4, faceBrush, facePen, penBorder, face);
					}
				}
			}

			// right and left faces
			penBorder = penRight;
			// Side faces need 3D and depth; the right and left faces use the same material.
			if (m_att.Enabled && pt1.z != pt2.z)
			{
				if (brushSide == null)
				{
					faceBrush = brush;
					facePen = m_ptShad;
				}
				else
				{
					faceBrush = brushSide;
					facePen = penSide;
				}
				pts[0].z = pts[3].z = pt1.z;
				pts[1].z = pts[2].z = pt2.z;
				if ((face & Face.Right) != 0)
				{
					for (int i = 0; i < 4; i++)
						pts[i].x = pt2.x;
					pts[0].y = pts[1].y = rightTop;
					pts[2].y = pts[3].y = pt2.y;
					if (IsPlaneVisible(ref pts, out rvl))
					{
						DrawFaceWithBorders(g, pts, 4, faceBrush, facePen, penBorder, face);
						// Once the right face is drawn with its border, the right border flag is
						// cleared so the edge pass does not draw it again.
						face &= ~Face.RightBorder;
					}
				}
				if ((face & Face.Left) != 0)
				{
					for (int i = 0; i < 4; i++)
						pts[i].x = pt1.x;
					pts[0].y = pts[1].y = pt1.y;
					pts[2].y = pts[3].y = leftBottom;
					// The left face lists its corners in the same order as the right face but lies
					// on the opposite side, so it is drawn when rvl.z is positive.
					IsPlaneVisible(ref pts, out rvl);
					if (rvl.z > 0)
					{
						DrawFaceWithBorders(g, pts, 4, faceBrush, facePen, penBorder, face);
						face &= ~Face.LeftBorder;
					}
				}
			}

			// In 2D a raised effect is drawn entirely by the edge pass, with the pixel offsets
			// computed below.
			if (!m_att.Enabled && borderEffect == BorderEffect.Raised)
			{
				face |= Face.NoSideBorders;
				raisedBorders = true;
			}

			// Draws the horizontal edges at the front depth, and at the back depth only where the
			// top or bottom face showed.
			if ((face & Face.NoSideBorders) != 0)
			{
				if (penRight != null)
				{
					if (topVisible)
					{
						MoveTo3D(g, pt2.x, rightTop, zBack);
						LineTo3D(g, penRight, pt1.x, pt1.y, zBack);
					}
					MoveTo3D(g, pt2.x, rightTop, zFront);
					LineTo3D(g, penRight, pt1.x, pt1.y, zFront);
					if (bottomVisible)
					{
						MoveTo3D(g, pt2.x, pt2.y, zBack);
						LineTo3D(g, penRight, pt1.x, leftBottom, zBack);
					}
					MoveTo3D(g, pt2.x, pt2.y, zFront);
					LineTo3D(g, penRight, pt1.x, leftBottom, zFront);
				}
				// Raised offsets come from the integer slope of each sloped edge: a top rising 20
				// pixels over a width of 40 gives a slope of 0, so the top offset is -1.
				if ((face & Face.LeftBorder) != 0 && penLeft != null)
				{
					int offsetX;
					int offsetTop;
					int offsetBottom;
					if (raisedBorders && pt2.x != pt1.x)
					{
						offsetX = 1;
						int slope = (pt1.y - rightTop) / (pt2.x - pt1.x);
						if (slope >= 0)
							offsetTop = slope - 1;
						else
							offsetTop = -3 + slope;
						slope = (pt2.y - leftBottom) / (pt2.x - pt1.x);
						if (slope < 0)
							offsetBottom = slope / 2;
						else if (slope == 0)
							offsetBottom = -1;
						else
							offsetBottom = slope - 1;
					}
					else
					{
						offsetX = offsetBottom = offsetTop = 0;
					}
					// Runs from the back of the bottom edge to the front, up the front, then back
					// along the top if it is visible, so LineTo3D keeps one connected path.
					if (bottomVisible)
					{
						MoveTo3D(g, pt1.x, leftBottom, zBack);
						LineTo3D(g, penLeft, pt1.x, leftBottom, zFront);
					}
					else
					{
						MoveTo3D(g, pt1.x + offsetX, leftBottom + offsetBottom, zFront);
					}
					LineTo3D(g, penLeft, pt1.x + offsetX, pt1.y - offsetTop, zFront);
					if (topVisible)
						LineTo3D(g, penLeft, pt1.x, pt1.y - offsetTop, zBack);
				}
				// Same path on the right side, using the pt2 edge from pt2.y up to rightTop.
				if ((face & Face.RightBorder) != 0 && penRight != null)
				{
					if (bottomVisible)
					{
						MoveTo3D(g, pt2.x, pt2.y, zBack);
						LineTo3D(g, penRight, pt2.x, pt2.y, zFront);
					}
					else
					{
						MoveTo3D(g, pt2.x, pt2.y, zFront);
					}
					LineTo3D(g, penRight, pt2.x, rightTop, zFront);
					if (topVisible)
						LineTo3D(g, penRight, pt2.x, rightTop, zBack);
				}
			}

			// Only the pen made from stdBrush belongs to this method; the caller's pens and
			// brushes are left alone.
			if (stdBrush != null)
				stdPen.Dispose();
		}

		public void EraseBkgnd(IGraphicsEx g, Color clr)
		{
		}

		#endregion IEngine3D Implementation

		/// <summary>
		/// Turns the point a quarter turn in the x-y plane about the center and leaves z unchanged.
		/// About (0,0), (10,0) goes to (0,10) and (0,10) goes to (-10,0). Pyramid uses this to
		/// build horizontal pyramids as vertical ones.
		/// </summary>
		private static void RotateQuarterTurn(ref Point3D p, int centerX, int centerY)
		{
			int x = p.x;
			int y = p.y;
			p.x = centerX + (centerY - y);
			p.y = centerY - (centerX - x);
		}

		private static void RotateQuarterTurn(ref Point p, int centerX, int centerY)
		{
			int x = p.X;
			int y = p.Y;
			p.X = centerX + (centerY - y);
			p.Y = centerY - (centerX - x);
		}

		/// <summary>
		/// Shrinks x and y by 1 - (z - zLowest) * Perspective / 200 / (zHighest - zLowest). With
		/// Perspective 100 and a Z range of 0..400, z = 400 is scaled by 0.5 and z = 0 is
		/// unchanged. It does nothing before SelectView, because the Z range is still zero.
		/// </summary>
		internal void ApplyPerspective(ref Point3D pt)
		{
			double perspective;

			if ((m_att.Perspective != 0) && (m_zHighest - m_zLowest != 0))
			{
				double percent = m_att.Perspective / 200.0;
				perspective = 1.0 - ((pt.z - m_zLowest) * percent) / (m_zHighest - m_zLowest);
				pt.x = (int)(pt.x * perspective);
				pt.y = (int)(pt.y * perspective);
			}
		}

		/// <summary>
		/// Uses the fit factors from SelectView, which are 1 until it runs.
		/// </summary>
		internal void ApplyScale(ref Point3D pt)
		{
			pt.x = (int)(pt.x * m_zScale);
			pt.y = (int)(pt.y * m_yScale);
		}

		/// <summary>
		/// Nulls each field after disposing it, so repeated calls are harmless and the null checks
		/// elsewhere read as "material not available". The shared Blend is not touched.
		/// </summary>
		internal void DisposeResources()
		{
			if (m_ptShad != null)
			{
				m_ptShad.Dispose();
				m_ptShad = null;
			}
			if (m_ptFaceX != null)
			{
				m_ptFaceX.Dispose();
				m_ptFaceX = null;
			}
			if (m_ptFaceY != null)
			{
				m_ptFaceY.Dispose();
				m_ptFaceY = null;
			}
			if (m_ptInterior != null)
			{
				m_ptInterior.Dispose();
				m_ptInterior = null;
			}
			if (m_ptX != null)
			{
				m_ptX.Dispose();
				m_ptX = null;
			}
			if (m_ptY != null)
			{
				m_ptY.Dispose();
				m_ptY = null;
			}
			if (m_brushY != null)
			{
				m_brushY.Dispose();
				m_brushY = null;
			}
			if (m_brushZ != null)
			{
				m_brushZ.Dispose();
				m_brushZ = null;
			}
			if (m_brushX != null)
			{
				m_brushX.Dispose();
				m_brushX = null;
			}
		}

		/// <summary>
		/// Inclusive test that accepts the bounds in either order.
		/// </summary>
		private static bool InRange(int value, int first, int second)
		{
			return value >= Math.Min(first, second) && value <= Math.Max(first, second);
		}

		/// <summary>
		/// Clips a closed polygon to the band minY..maxY in y and returns the number of points
		/// written to dst, which needs room for twice count. Vertices inside the band are copied.
		/// Each outside vertex is replaced by up to two points where its edges to the previous and
		/// next vertex cross the nearer limit, with x and z interpolated. For example, an edge from
		/// (0,0,0) to (10,20,0) clipped at 10 gives x = 5.
		/// </summary>
		internal static int ClipPolygonToBand(Point3D[] src, Point3D[] dst, int minY, int maxY, int count)
		{
			bool allBelow = true;
			bool allAbove = true;
			int i;
			for (i = 0; i < count; i++)
			{
				if (src[i].y >= minY)
					allBelow = false;
				if (src[i].y <= maxY)
					allAbove = false;
			}
			// Returns 0 when every y is below minY or every y is above maxY.
			if (allBelow || allAbove)
				return 0;

			int n = 0;
			for (i = 0; i < count; i++)
			{
				if (src[i].y <= maxY && src[i].y >= minY)
				{
					dst[n].x = src[i].x;
					dst[n].y = src[i].y;
					dst[n].z = src[i].z;
					n++;
					continue;
				}

				int limit = (src[i].y > maxY) ? maxY : minY;
				int prev = i - 1;
				if (prev < 0)
					prev = count - 1;
				int next = (i + 1) % count;

				// Horizontal edges are skipped to avoid dividing by zero; a crossing is kept only
				// if it lies within the edge's x and z range.
				if (src[i].y - src[prev].y != 0)
				{
					dst[n].x = (limit - src[prev].y) * (src[i].x - src[prev].x) / (src[i].y - src[prev].y) + src[prev].x;
					dst[n].y = limit;
					dst[n].z = (limit - src[prev].y) * (src[i].z - src[prev].z) / (src[i].y - src[prev].y) + src[prev].z;
					if (InRange(dst[n].x, src[prev].x, src[i].x) && InRange(dst[n].z, src[prev].z, src[i].z))
						n++;
				}
				if (src[i].y - src[next].y != 0)
				{
					dst[n].x = (limit - src[next].y) * (src[i].x - src[next].x) / (src[i].y - src[next].y) + src[next].x;
					dst[n].y = limit;
					dst[n].z = (limit - src[next].y) * (src[i].z - src[next].z) / (src[i].y - src[next].y) + src[next].z;
					if (InRange(dst[n].x, src[next].x, src[i].x) && InRange(dst[n].z, src[next].z, src[i].z))
						n++;
				}
			}
			return n;
		}

		/// <summary>
		/// Fills a 3 pixel wide strip with a half-and-half hatch of two semi-transparent blacks,
		/// below the box when hor is set and to its right otherwise, and disposes the brush at
		/// once.
		/// </summary>
		private static void DrawBoxShadow(IGraphicsEx g, int x, int y, int wid, int hei, bool hor)
		{
			HatchBrush hatch = new HatchBrush(HatchStyle.Percent50, Color.FromArgb(64, 0, 0, 0), Color.FromArgb(128, 0, 0, 0));
			if (hor)
				g.FillRectangle(hatch, x, y + hei, wid - 3, 3);
			else
				g.FillRectangle(hatch, x + wid, y + 3, 3, hei - 3);
			hatch.Dispose();
		}

		public void Cylinder(IGraphicsEx g, Point3D pt1, Point3D pt2, Brush brush, Pen pen, Brush stdBrush, Face face, Flag3D flag)
		{
			// A cylinder is the round solid with no cone taper.
			DrawRoundSolid(g, pt1, pt2, brush, pen, stdBrush, false, face, flag, 0, 0);
		}

		public void Cone(IGraphicsEx g, Point3D pt1, Point3D pt2, Brush brush, Pen pen, Brush stdBrush, Face face, Flag3D flag, int dxh, int dyh)
		{
			DrawRoundSolid(g, pt1, pt2, brush, pen, stdBrush, true, face, flag, dxh, dyh);
		}

		/// <summary>
		/// Builds the side silhouette of a cylinder or cone as one path. The path is a half ellipse
		/// arc at one end, mapped onto its projected cap, joined to the reversed arc at the other
		/// end or to the apex. The side is filled with a gradient and the visible cap is drawn with
		/// the same mapping.
		/// </summary>
		private void DrawRoundSolid(IGraphicsEx g, Point3D pt1, Point3D pt2, Brush brush, Pen pen, Brush stdBrush, bool cone, Face face, Flag3D flag, int dxh, int dyh)
		{
			bool hor = (flag & Flag3D.Horizontal) != 0;
			Point3D[] inner = CalcInnerPolyPoints(ref pt1, ref pt2, dxh, dyh, hor, cone);
			if (!m_att.Enabled)
			{
				DrawFlatRound(g, ref pt1, ref pt2, brush, pen, hor, cone, inner);
				return;
			}

			// The cone closes in an apex when no taper is given or when dxh - dyh equals the full
			// length along the axis.
			bool closedTop;
			if (!cone)
				closedTop = false;
			else if (dxh == 0)
				closedTop = true;
			else if (hor)
				closedTop = dxh - dyh == pt2.x - pt1.x;
			else
				closedTop = dxh - dyh == pt2.y - pt1.y;

			// Shading needs the Y material from SelectColor and no NoShadows flag.
			bool shaded = m_brushY != null && (face & Face.NoShadows) == 0;

			GraphicsPath path = new GraphicsPath();
			Rectangle rectBottom;
			Rectangle rectTop;
			Point[] ptsBottom = GetSidePolygon(inner, hor, out rectBottom);
			Point[] ptsTop = GetAltSidePolygon(inner, hor, out rectTop);

			float startAngle;
			if (m_att.Rotated)
				startAngle = hor ? (float)m_att.CombinedAngle : -m_att.AngleY;
			else
				startAngle = hor ? 112.5f : -22.5f;
			// The ellipse half sizes are taken with integer division before the conversion, so a
			// width of 7 gives 3.
			startAngle = (float)GeometryHelper.AdjustAngleForEllipse((double)startAngle, (double)(rectBottom.Width / 2), (double)(rectBottom.Height / 2), hor);
			float sweepAngle = 180f;
			// For rotated cones the arc is widened so the silhouette reaches the tangent lines
			// from the apex.
			if (cone)
				AdjustConeArc(pt1, pt2, dxh, dyh, ptsBottom, hor, ref startAngle, ref sweepAngle);

			Point gradStart;
			Point gradEnd;
			Point topStart;
			Point topEnd;
			// The bounds returned here cover only the first arc and set the gradient span; the
			// matrices are kept to draw the caps.
			Matrix matrixBottom = AddTransformedArc(path, rectBottom, ptsBottom, startAngle, sweepAngle, out gradStart, out gradEnd);
			Matrix matrixTop = null;
			// A zero-length line to the apex makes CloseFigure join the arc's end to that point.
			if (closedTop)
				path.AddLine(ptsTop[0], ptsTop[0]);
			else
				matrixTop = AddTransformedArc(path, rectTop, ptsTop, startAngle + sweepAngle, -sweepAngle, out topStart, out topEnd);
			path.CloseFigure();

			// Vertical solids shade across the width, and unrotated horizontal ones across the
			// height.
			if (!hor)
			{
				gradEnd.Y = gradStart.Y;
			}
			else if (!m_att.Rotated)
			{
				gradEnd.X = gradStart.X;
			}
			else
			{
				Point3D p0 = new Point3D(pt1.x, pt1.y, pt1.z);
				Point3D p1 = new Point3D(pt2.x, pt1.y, pt1.z);
				Point s0 = Project(ref p0);
				Point s1 = Project(ref p1);
				// For rotated horizontal solids the gradient runs perpendicular to the projected x
				// axis, with the same length as the diagonal of the first arc's bounds.
				float direction = (float)Math.Atan2((double)(-(s1.Y - s0.Y)), (double)(s1.X - s0.X));
				double length = Math.Sqrt((double)((gradEnd.Y - gradStart.Y) * (gradEnd.Y - gradStart.Y) + (gradEnd.X - gradStart.X) * (gradEnd.X - gradStart.X)));
				gradStart.X = (int)(gradEnd.X + length * Math.Sin((double)(-direction)));
				gradStart.Y = (int)(gradEnd.Y - length * Math.Cos((double)(-direction)));
			}

			// The side is filled only when at least one side face flag is set; the caps are
			// handled afterwards.
			if ((face & (Face.Front | Face.Back | Face.Right | Face.Left)) != 0)
			{
				Brush shadeBrush = CreateShadeBrush(gradStart, gradEnd, brush);
				g.FillPath(shadeBrush, path);
				if (pen != null)
					g.DrawPath(pen, path);
				if (shadeBrush != brush)
					shadeBrush.Dispose();
			}
			path.Dispose();

			// An inverted solid runs toward negative coordinates, so the roles of top and bottom
			// are swapped.
			bool inverted = hor ? pt1.x > pt2.x : pt1.y > pt2.y;
			Point3D rvl;
			bool topVisible;
			if (hor)
				topVisible = IsVisible(inverted ? -100 : 100, 0, 0, out rvl);
			else
				topVisible = IsVisible(0, inverted ? -100 : 100, 0, out rvl);
			Face topFace = inverted ? Face.Bottom : Face.Top;
			Face bottomFace = inverted ? Face.Top : Face.Bottom;

			// A z of zero means the axis is edge-on to the view and no cap is drawn.
			if (rvl.z != 0)
			{
				Brush capBrush;
				if (shaded)
					capBrush = (stdBrush != null) ? stdBrush : m_brushY;
				else
					capBrush = brush;

				if (topVisible)
				{
					if ((face & topFace) != 0 && !closedTop)
						DrawEllipseCap(g, matrixTop, capBrush, pen, rectTop);
				}
				else if ((face & bottomFace) != 0)
				{
					DrawEllipseCap(g, matrixBottom, capBrush, pen, rectBottom);
				}
			}

			if (matrixBottom != null)
				matrixBottom.Dispose();
			if (matrixTop != null)
				matrixTop.Dispose();
		}

		/// <summary>
		/// Returns the four corners of the solid's outline, each end with its own depth. A cylinder
		/// keeps the box corners. A cone pulls each end inward by its share of the half width and
		/// half depth, scaled from the taper values with MulDiv. With no taper, on a vertical cone
		/// from x 0 to 100, the first end collapses to x 50 and the other spans 0 to 100.
		/// </summary>
		private static Point3D[] CalcInnerPolyPoints(ref Point3D p0, ref Point3D p1, int dxh, int dyh, bool hor, bool cone)
		{
			Point3D[] rval;
			int outerHalf = 0;
			int innerHalf = 0;
			int outerDepth = 0;
			int innerDepth = 0;
			if (cone)
			{
				int half = hor ? (p1.y - p0.y) / 2 : (p1.x - p0.x) / 2;
				int halfDepth = (p1.z - p0.z) / 2;
				if (dxh != 0)
				{
					int size = hor ? p1.x - p0.x : p1.y - p0.y;
					outerDepth = AdornmentPainter.MulDiv(dyh + size, halfDepth, dxh);
					innerDepth = AdornmentPainter.MulDiv(dyh, halfDepth, dxh);
					outerHalf = AdornmentPainter.MulDiv(dyh + size, half, dxh);
					innerHalf = AdornmentPainter.MulDiv(dyh, half, dxh);
				}
				else
				{
					outerDepth = halfDepth;
					outerHalf = half;
				}
			}

			if (hor)
			{
				rval = new Point3D[4];
				rval[0] = new Point3D(p0.x, p0.y + innerHalf, p0.z + innerDepth);
				rval[1] = new Point3D(p1.x, p0.y + outerHalf, p1.z - outerDepth);
				rval[2] = new Point3D(p1.x, p1.y - outerHalf, p0.z + outerDepth);
				rval[3] = new Point3D(p0.x, p1.y - innerHalf, p1.z - innerDepth);
			}
			else
			{
				rval = new Point3D[4];
				rval[0] = new Point3D(p0.x + outerHalf, p0.y, p0.z + outerDepth);
				rval[1] = new Point3D(p1.x - outerHalf, p0.y, p1.z - outerDepth);
				rval[2] = new Point3D(p1.x - innerHalf, p1.y, p0.z + innerDepth);
				rval[3] = new Point3D(p0.x + innerHalf, p1.y, p1.z - innerDepth);
			}
			return rval;
		}

		/// <summary>
		/// 2D version: a cone is filled as its projected outline and a cylinder as a rectangle,
		/// with a gradient across the width or, for horizontal solids, across the height.
		/// </summary>
		private void DrawFlatRound(IGraphicsEx g, ref Point3D pt1, ref Point3D pt2, Brush brush, Pen pen, bool hor, bool cone, Point3D[] pts)
		{
			Point p0;
			Point p1;
			if (hor)
			{
				p0 = new Point(pt1.x, pt1.y);
				p1 = new Point(pt1.x, pt2.y);
			}
			else
			{
				p0 = new Point(pt1.x, pt1.y);
				p1 = new Point(pt2.x, pt1.y);
			}
			Brush shadeBrush = CreateShadeBrush(p0, p1, brush);
			if (cone)
			{
				Polygon3D(g, pts, pts.Length, shadeBrush, pen);
			}
			else
			{
				Rectangle rect = new Rectangle(Math.Min(pt1.x, pt2.x), Math.Min(pt1.y, pt2.y), Math.Abs(pt2.x - pt1.x), Math.Abs(pt2.y - pt1.y));
				g.FillRectangle(shadeBrush, rect);
				if (pen != null)
					g.DrawRectangle(pen, rect);
			}
			if (shadeBrush != brush)
				shadeBrush.Dispose();
		}

		/// <summary>
		/// Returns three projected points (origin, x direction and y direction) of the cap at one
		/// end, in the form Matrix(Rectangle, Point[]) needs. rect is the cap in its own plane, z
		/// by y for horizontal solids and x by z for vertical ones.
		/// </summary>
		public Point[] GetSidePolygon(Point3D[] pts, bool hor, out Rectangle rect)
		{
			Point3D[] side;
			if (hor)
			{
				side = new Point3D[3];
				side[0] = new Point3D(pts[0].x, pts[0].y, pts[0].z);
				side[1] = new Point3D(pts[0].x, pts[0].y, pts[3].z);
				side[2] = new Point3D(pts[0].x, pts[3].y, pts[0].z);
				rect = new Rectangle(pts[0].z, pts[0].y, pts[3].z - pts[0].z, pts[3].y - pts[0].y);
			}
			else
			{
				side = new Point3D[3];
				side[0] = new Point3D(pts[3].x, pts[2].y, pts[3].z);
				side[1] = new Point3D(pts[2].x, pts[2].y, pts[3].z);
				side[2] = new Point3D(pts[3].x, pts[2].y, pts[2].z);
				rect = new Rectangle(pts[3].x, pts[2].z, pts[2].x - pts[3].x, pts[3].z - pts[2].z);
			}
			return ProjectPoints(side, 3);
		}

		/// <summary>
		/// Same for the opposite end; the vertical rectangle gets one extra pixel in each direction
		/// and an absolute depth.
		/// </summary>
		public Point[] GetAltSidePolygon(Point3D[] pts, bool hor, out Rectangle rect)
		{
			Point3D[] side;
			if (hor)
			{
				side = new Point3D[3];
				side[0] = new Point3D(pts[1].x, pts[1].y, pts[2].z);
				side[1] = new Point3D(pts[1].x, pts[1].y, pts[1].z);
				side[2] = new Point3D(pts[1].x, pts[2].y, pts[2].z);
				rect = new Rectangle(pts[2].z, pts[1].y, pts[1].z - pts[2].z, pts[2].y - pts[1].y);
			}
			else
			{
				side = new Point3D[3];
				side[0] = new Point3D(pts[0].x, pts[0].y, pts[1].z);
				side[1] = new Point3D(pts[1].x, pts[0].y, pts[1].z);
				side[2] = new Point3D(pts[0].x, pts[0].y, pts[0].z);
				rect = new Rectangle(pts[0].x, pts[0].z, pts[1].x - pts[0].x + 1, Math.Abs(pts[1].z - pts[0].z) + 1);
			}
			return ProjectPoints(side, 3);
		}

		/// <summary>
		/// Works on rotated views only. The ellipse radii are taken with integer division, so a
		/// width of 15 gives 7. An apex inside the ellipse's extent makes the arc a full 360
		/// degrees, and dx = 0 counts as inside. Otherwise the tangent point is found, and the
		/// start moves back by its angle while the sweep grows by twice that angle.
		/// </summary>
		private void AdjustConeArc(Point3D pt1, Point3D pt2, int dxh, int dyh, Point[] pts, bool hor, ref float startAngle, ref float sweepAngle)
		{
			if (!m_att.Rotated || pts[2].Y == pts[0].Y)
				return;

			double radiusX = Math.Abs(pts[1].X - pts[2].X) / 2;
			double radiusY = Math.Abs(pts[0].Y - pts[2].Y) / 2;
			if (radiusX == 0.0 || radiusY == 0.0)
				return;

			double centerX = (pts[0].X + pts[1].X) / 2;
			double centerY = (pts[0].Y + pts[2].Y) / 2;
			double dx;
			double dy;
			bool inside;
			if (hor)
			{
				Point3D apex = new Point3D(dxh != 0 ? pt1.x + dxh - dyh : pt2.x, (pt1.y + pt2.y) / 2, (pt1.z + pt2.z) / 2);
				Point projected = Project(ref apex);
				dx = projected.X - centerX;
				dy = centerY - projected.Y;
				inside = radiusX * radiusX / (dx * dx) >= 1.0;
			}
			else
			{
				Point3D apex = new Point3D((pt1.x + pt2.x) / 2, dxh != 0 ? pt2.y - dxh + dyh : pt1.y, (pt1.z + pt2.z) / 2);
				Point projected = Project(ref apex);
				dx = projected.X - centerY;
				dy = centerY - projected.Y;
				inside = radiusY * radiusY / (dy * dy) >= 1.0;
			}

			if (inside)
			{
				startAngle = 0f;
				sweepAngle = 360f;
				return;
			}

			double tx;
			double ty;
			if (hor)
			{
				// For radiusX 20, radiusY 10 and dx 40 this gives ty = 10 * sqrt(1200/1600), about
				// 8.66, and tx = 400 / 40 * 2 = 20.
				ty = radiusY * Math.Sqrt((dx * dx - radiusX * radiusX) / (dx * dx));
				tx = radiusX * radiusX / dx;
				tx *= radiusX / radiusY;
			}
			else
			{
				ty = radiusX * Math.Sqrt((dy * dy - radiusY * radiusY) / (dy * dy));
				tx = radiusY * radiusY / dy;
				ty *= radiusY / radiusX;
			}

			double angle = GeometryHelper.RadiansToDegrees(Math.Atan2(tx, ty));
			angle = GeometryHelper.AdjustAngleForEllipse(angle, radiusX, radiusY, hor);
			// Views turned past 90 degrees about x mirror the tangent, so the angle changes sign.
			if (m_att.AngleX > 90)
				angle = -angle;
			startAngle -= (float)angle;
			sweepAngle += (float)(angle * 2.0);
		}

		/// <summary>
		/// Adds an arc of rect mapped onto the parallelogram of pts and returns that matrix, which
		/// the caller disposes and reuses for the cap. A rectangle of 2 pixels or less in either
		/// direction becomes a straight line whose direction follows the sign of startAngle, and no
		/// matrix is returned, so no cap is drawn. The returned bounds cover the whole path so far.
		/// </summary>
		private static Matrix AddTransformedArc(GraphicsPath path, Rectangle rect, Point[] pts, float startAngle, float sweepAngle, out Point boundsMin, out Point boundsMax)
		{
			Matrix matrix = null;
			if (rect.Width > 2 && rect.Height > 2)
			{
				GraphicsPath arc = new GraphicsPath();
				arc.AddArc(rect, startAngle, sweepAngle);
				matrix = new Matrix(rect, pts);
				arc.Transform(matrix);
				path.AddPath(arc, true);
				arc.Dispose();
			}
			else if (startAngle > 0f)
			{
				path.AddLine(pts[0].X, pts[0].Y, pts[1].X, pts[1].Y);
			}
			else
			{
				path.AddLine(pts[1].X, pts[1].Y, pts[0].X, pts[0].Y);
			}
			RectangleF bounds = path.GetBounds();
			boundsMin = new Point((int)bounds.X, (int)bounds.Y);
			boundsMax = new Point((int)bounds.Right, (int)bounds.Bottom);
			return matrix;
		}

		/// <summary>
		/// Returns the caller's brush unchanged when there is no shadow or the points are at most 2
		/// pixels apart, so callers dispose only a different result. The gradient runs from the
		/// darker color to the base color. Its blend factors 0, 1, 0 at 0, 0.5 and 1 make it dark
		/// at both ends and full color in the middle.
		/// </summary>
		private Brush CreateShadeBrush(Point p0, Point p1, Brush brush)
		{
			if (m_att.Shadow == Shadow.None)
				return brush;
			if (GeometryHelper.DistanceBetweenPoints(p0, p1) <= 2.0)
				return brush;

			Color lighter, darker, darkest, lightest;
			AdornmentPainter.GetLighterAndDarkerColors(m_clr, out lighter, out darker, out darkest, out lightest);
			if (m_shBlend == null)
			{
				m_shBlend = new Blend(3);
				m_shBlend.Factors[0] = 0f;
				m_shBlend.Factors[1] = 1f;
				m_shBlend.Factors[2] = 0f;
				m_shBlend.Positions[0] = 0f;
				m_shBlend.Positions[1] = 0.5f;
				m_shBlend.Positions[2] = 1f;
			}
			LinearGradientBrush lgb = new LinearGradientBrush(p0, p1, darker, m_clr);
			lgb.Blend = m_shBlend;
			return lgb;
		}

		/// <summary>
		/// Draws the cap in the rectangle's own plane by making the matrix the graphics transform,
		/// then restores the previous one. A null matrix, or a transform that cannot be set, draws
		/// nothing.
		/// </summary>
		private static void DrawEllipseCap(IGraphicsEx g, Matrix matrix, Brush brush, Pen pen, Rectangle rect)
		{
			if (matrix == null)
				return;

			Matrix oldTransform = g.Transform;
			try
			{
				g.Transform = matrix;
			}
			catch
			{
				return;
			}
			if (brush != null)
				g.FillEllipse(brush, rect.X, rect.Y, rect.Width, rect.Height);
			if (pen != null)
				g.DrawEllipse(pen, rect.X, rect.Y, rect.Width, rect.Height);
			g.Transform = oldTransform;
		}

		/// <summary>
		/// Builds the pyramid upright: horizontal input is turned a quarter turn first, and each
		/// face is turned back before drawing. With dxh 0 the sides meet at the center of the pt1.y
		/// end. A taper shrinks the base and top rings and keeps an apex only when dxh - dyh equals
		/// the extent. Visible faces get colors that darken with their distance from the start
		/// index; the outline and the visible cap follow.
		/// </summary>
		public void Pyramid(IGraphicsEx g, Point3D pt1, Point3D pt2, Brush brush, Pen pen, Brush stdBrush, Face face, Flag3D flag, int dxh, int dyh, int sides)
		{
			BorderEffect borderEffect = (BorderEffect)((int)face & 0xFFFF);
			Point3D orgPt1 = pt1;
			Point3D orgPt2 = pt2;
			Pen internalPen = ((flag & Flag3D.InternalBorder) == 0) ? null : pen;

			Point3D[] ptsBase = new Point3D[MAX_CONES];
			Point3D[] ptsTopBuffer = new Point3D[MAX_CONES];
			Point3D[] facePts = new Point3D[4];
			int xc = (pt1.x + pt2.x) / 2;
			int yc = (pt1.y + pt2.y) / 2;
			int zc = (pt1.z + pt2.z) / 2;
			bool hor = (flag & Flag3D.Horizontal) != 0;
			bool pointsOdd = ((pt1.x + pt2.x) & 1) != 0;
			if (hor)
			{
				RotateQuarterTurn(ref pt1, xc, yc);
				RotateQuarterTurn(ref pt2, xc, yc);
				if (pt1.x > pt2.x)
					AdornmentPainter.Swap(ref pt1.x, ref pt2.x);
				if (pointsOdd)
					pt2.y -= 1;
			}

			bool inverted = pt1.y > pt2.y;
			int hei = pt2.y - pt1.y;
			int wid = pt2.x - pt1.x;
			int dep = pt2.z - pt1.z;
			int halfWidth = wid / 2;
			int halfDepth = dep / 2;
			bool apex = true;
			Point3D[] bottom = ptsBase;
			Point3D[] top = ptsTopBuffer;
			int count;
			double step;
			int i;

			// The base ring gets its rightmost vertices set to pt2.x; the top ring is a copy
			// raised to pt1.y.
			if (dxh == 0)
			{
				count = GetConeSides(sides, xc, pt2.y, zc, halfWidth, halfDepth, bottom, out step, pt2.x);
				for (i = 0; i < count; i++)
					top[i] = bottom[i];
				for (i = 0; i < count; i++)
					top[i].y = pt1.y;
			}
			else
			{
				// Both rings are reduced by their share of the taper: the base at offset dyh and
				// the far end at dyh + hei.
				int dx = AdornmentPainter.MulDiv(dyh, halfWidth, dxh);
				int dz = AdornmentPainter.MulDiv(dyh, halfDepth, dxh);
				count = GetConeSides(sides, xc, pt2.y, zc, halfWidth - dx, halfDepth - dz, bottom, out step, -1);
				dx = AdornmentPainter.MulDiv(dyh + hei, halfWidth, dxh);
				dz = AdornmentPainter.MulDiv(dyh + hei, halfDepth, dxh);
				if (hor)
					apex = dxh - dyh == pt2.x - pt1.x;
				else
					apex = dxh - dyh == pt2.y - pt1.y;
				if (!apex)
					GetConeSides(sides, xc, pt1.y, zc, halfWidth - dx, halfDepth - dz, top, out step, -1);
			}

			// Rotated views move the start by whole steps of AngleY: four sides and AngleY 90 add
			// one step, so start 1 becomes 2.
			int start = (count - 1) / 2;
			if (m_att.Rotated)
			{
				start += (int)Math.Floor(GeometryHelper.DegreesToRadians(m_att.AngleY) / step + 0.5);
				start %= count;
			}
			int index = start;

			// With eight sides and an apex the divisor is 24, so red 240 drops by 40 per step from
			// the start: 160 two faces away and 80 four faces away.
			bool shaded = m_att.Enabled && m_att.Shadow != Shadow.None && (flag & Flag3D.NoShadow) == 0;
			Color color = m_clr;
			int red, green, blue, alpha, divisor;
			if (shaded)
			{
				red = color.R;
				green = color.G;
				blue = color.B;
				alpha = color.A;
				divisor = count * ((apex || dxh != 0) ? 3 : 2);
			}
			else
			{
				blue = green = red = 0;
				alpha = 255;
				divisor = 1;
			}
			int half = count / 2;
			int outlineCount = apex ? 3 : 4;
			Point[] outline = null;

			// The 2D silhouette is taken from base vertices 1 and 3 and from the apex or top
			// vertices 3 and 1.
			if (!m_att.Enabled && (dxh != 0 || apex))
			{
				outline = new Point[outlineCount];
				outline[0].X = bottom[1].x;
				outline[0].Y = pt2.y;
				outline[1].X = bottom[3].x;
				outline[1].Y = pt2.y;
				outline[2].Y = pt1.y;
				if (apex)
				{
					outline[2].X = (pt1.x + pt2.x) / 2;
				}
				else
				{
					outline[2].X = top[3].x;
					outline[3].X = top[1].x;
					outline[3].Y = pt1.y;
				}
				if (hor)
				{
					for (i = 0; i < outlineCount; i++)
						RotateQuarterTurn(ref outline[i], xc, yc);
				}
			}

			Point3D rvl;
			if (pt2.y != pt1.y)
			{
				for (int n = 0; n < count; n++)
				{
					// When inverted, swapping index and next reverses the face winding for
					// IsPlaneVisible, and the swap also moves index forward because it is then not
					// reassigned.
					int next = (index + 1) % count;
					if (inverted)
						AdornmentPainter.Swap(ref index, ref next);
					ConvertPoints(apex, facePts, ref pt1, ref pt2, bottom, top, index, next);
					if (hor)
					{
						for (i = 0; i < outlineCount; i++)
							RotateQuarterTurn(ref facePts[i], xc, yc);
					}
					if (IsPlaneVisible(ref facePts, out rvl))
					{
						if (shaded)
						{
							color = GetGradientColor(n, alpha, red, green, blue, count, half, divisor);
							SolidBrush faceBrush = new SolidBrush(color);
							Pen facePen = new Pen(color);
							DrawFaceWithBorders(g, facePts, outlineCount, faceBrush, facePen, internalPen, (Face)0);
							facePen.Dispose();
							faceBrush.Dispose();
						}
						else
						{
							Pen borderPen = (internalPen != null) ? internalPen : new Pen(brush);
							Polygon3D(g, facePts, outlineCount, brush, borderPen);
							if (internalPen == null)
								borderPen.Dispose();
						}
					}
					if (!inverted)
						index = next;
				}
			}

			// 2D outline: without a silhouette the bounding box border is drawn instead. The
			// raised effect gets an edge pen colored from the gradient a quarter of the way round.
			if (!m_att.Enabled && (flag & Flag3D.InternalBorder) == 0 && (borderEffect != BorderEffect.None || (pen != null && pen.Color != Color.Transparent)))
			{
				if (outline == null)
				{
					DrawFlatBox(g, ref orgPt1, ref orgPt2, null, pen, face, flag, borderEffect);
				}
				else
				{
					Pen edgePen;
					if (borderEffect == BorderEffect.Raised)
					{
						color = GetGradientColor(count / 4, alpha, red, green, blue, count, half, divisor);
						edgePen = AdornmentPainter.CreateBorderPen(pen, color, borderEffect);
					}
					else
					{
						edgePen = pen;
					}
					g.DrawLine(pen, outline[0].X, outline[0].Y, outline[outlineCount - 1].X, outline[outlineCount - 1].Y);
					if ((face & Face.Top) != 0 && !apex)
						g.DrawLine(pen, outline[2].X, outline[2].Y, outline[3].X, outline[3].Y);
					g.DrawLine(edgePen, outline[1].X, outline[1].Y, outline[2].X, outline[2].Y);
					if ((face & Face.Bottom) != 0)
						g.DrawLine(edgePen, outline[0].X, outline[0].Y, outline[1].X, outline[1].Y);
					if (borderEffect == BorderEffect.Raised)
						edgePen.Dispose();
				}
			}

			// Caps exist only in 3D; in 2D the silhouette above stands in for them.
			if (!m_att.Enabled)
				return;

			Brush capBrush;
			if (shaded)
				capBrush = (stdBrush != null) ? stdBrush : m_brushY;
			else
				capBrush = brush;
			Face topFace = inverted ? Face.Bottom : Face.Top;
			Face bottomFace = inverted ? Face.Top : Face.Bottom;

			bool topVisible;
			// Only the ring that will be drawn as the cap is turned back into the horizontal
			// orientation.
			if (hor)
			{
				topVisible = IsVisible(inverted ? -100 : 100, 0, 0, out rvl);
				Point3D[] cap = topVisible ? top : bottom;
				for (i = 0; i < count; i++)
					RotateQuarterTurn(ref cap[i], xc, yc);
			}
			else
			{
				topVisible = IsVisible(0, inverted ? -100 : 100, 0, out rvl);
			}

			// The top cap is skipped when the sides meet at an apex.
			if (topVisible)
			{
				if ((face & topFace) != 0 && !apex)
					Polygon3D(g, top, count, capBrush, internalPen);
			}
			else if ((face & bottomFace) != 0)
			{
				Polygon3D(g, bottom, count, capBrush, internalPen);
			}
		}

		/// <summary>
		/// Places 2 to 32 vertices (the absolute value of sides) on an ellipse at height y. It
		/// starts at center x and centerZ + radiusZ and steps the angle down by 2 pi / sides with a
		/// sine and cosine recurrence, rounding each coordinate to the nearest integer. Four sides
		/// with radius 10 give offsets (0,10), (-10,0), (0,-10), (10,0) in x and z.
		/// </summary>
		private static int GetConeSides(int sides, int centerX, int y, int centerZ, int radiusX, int radiusZ, Point3D[] pts, out double step, int maxX)
		{
			sides = Math.Max(Math.Abs(sides), 2);
			sides = Math.Min(sides, MAX_CONES);
			double angle = 2 * Math.PI / sides;
			double ss = Math.Sin(angle);
			double cs = Math.Cos(angle);
			double cosValue = 1.0;
			double sinValue = 0.0;
			int i;
			for (i = 0; i < sides; i++)
			{
				pts[i].y = y;
				pts[i].x = centerX + (int)Math.Floor(radiusX * sinValue + 0.5);
				pts[i].z = centerZ + (int)Math.Floor(radiusZ * cosValue + 0.5);
				double nextCos = cosValue * cs + sinValue * ss;
				sinValue = sinValue * cs - cosValue * ss;
				cosValue = nextCos;
			}
			step = angle;
			// -1 skips the snapping; otherwise every vertex that shares the largest x is set to
			// maxX.
			if (maxX == -1)
				return sides;

			int xMax = int.MinValue;
			int ind = -1;
			for (i = 0; i < sides; i++)
			{
				if (pts[i].x > xMax)
				{
					ind = i;
					xMax = pts[i].x;
				}
			}
			if (ind == -1)
				return sides;
			for (i = 0; i < sides; i++)
			{
				if (pts[i].x == xMax)
					pts[i].x = maxX;
			}
			return sides;
		}

		/// <summary>
		/// An apex face is the triangle of the apex, base vertex next and base vertex index.
		/// Otherwise the quad runs top next, bottom next, bottom index, top index, which gives all
		/// faces the same winding.
		/// </summary>
		private static void ConvertPoints(bool apex, Point3D[] facePts, ref Point3D pt1, ref Point3D pt2, Point3D[] bottom, Point3D[] top, int index, int next)
		{
			if (apex)
			{
				facePts[0].y = pt1.y;
				facePts[0].x = (pt1.x + pt2.x) / 2;
				facePts[0].z = (pt1.z + pt2.z) / 2;
				facePts[1].y = facePts[2].y = pt2.y;
				facePts[1].x = bottom[next].x;
				facePts[1].z = bottom[next].z;
				facePts[2].x = bottom[index].x;
				facePts[2].z = bottom[index].z;
				return;
			}
			facePts[0].y = pt1.y;
			facePts[1].y = pt2.y;
			facePts[2].y = pt2.y;
			facePts[3].y = pt1.y;
			facePts[0].x = top[next].x;
			facePts[1].x = bottom[next].x;
			facePts[2].x = bottom[index].x;
			facePts[3].x = top[index].x;
			facePts[0].z = top[next].z;
			facePts[1].z = bottom[next].z;
			facePts[2].z = bottom[index].z;
			facePts[3].z = top[index].z;
		}

		/// <summary>
		/// Darkens by the distance from the start face, counted backward past half: with count 8,
		/// indices 3 and 5 are both 3 away. Each channel loses offset * channel * 4 / divisor.
		/// </summary>
		static Color GetGradientColor(int index, int alpha, int red, int green, int blue, int count, int half, int divisor)
		{
			int offset = (index < half) ? index : (count - index);
			return AdornmentPainter.MakeColor(alpha, red - (offset * red * 4) / divisor, green - (offset * green * 4) / divisor, blue - (offset * blue * 4) / divisor);
		}

		/// <summary>
		/// dia is used as the radius: the ellipse box is 2 * dia wide, centered on the projected
		/// point. Shading depends on the Y material from SelectColor.
		/// </summary>
		public void Sphere(IGraphicsEx g, Point3D pt, int dia, Brush brush, Pen pen)
		{
			if (dia == 0)
				return;

			Point mpt = Project(ref pt);
			bool shaded = (m_brushY != null);

			DrawSphereShaded(g, mpt.X - dia, mpt.Y - dia, dia * 2, dia * 2, brush, pen, shaded, m_clr);
		}

		/// <summary>
		/// The gradient goes from the lightest color at a highlight point, centered across and a
		/// third of the way down, to the darker color at the rim.
		/// </summary>
		public static void DrawSphereShaded(IGraphicsEx g, int x, int y, int dx, int dy, Brush brush, Pen pen, bool draw3D, Color color)
		{
			if (!draw3D)
			{
				g.FillEllipse(brush, x, y, dx, dy);
				g.DrawEllipse(pen, x, y, dx, dy);
				return;
			}

			GraphicsPath path = new GraphicsPath();
			path.AddEllipse(x, y, dx, dy);
			PathGradientBrush gradient = new PathGradientBrush(path);
			path.Dispose();
			Color lighter, darker, darkest, lightest;
			AdornmentPainter.GetLighterAndDarkerColors(color, out lighter, out darker, out darkest, out lightest);

			gradient.CenterColor = lightest;
			gradient.CenterPoint = new Point(x + dx / 2, y + dy / 3);
			gradient.SurroundColors = new Color[] { darker };
			g.FillEllipse(gradient, x, y, dx, dy);
			g.DrawEllipse(pen, x, y, dx, dy);
			gradient.Dispose();
		}

		/// <summary>
		/// Fills the flat top of the slice: a pie without a hole, or else a ring segment made of
		/// the outer arc forward and the inner arc backward. InternalBorder outlines the whole
		/// shape; otherwise only the arcs. Drawing errors raised as OutOfMemoryException are
		/// ignored so the fill remains. The caller disposes the returned path.
		/// </summary>
		private static GraphicsPath Draw3DPieAux(IGraphicsEx g, ref Rectangle area, double angle1, double angle2, Pen pen, Brush brush, Flag3D flag, ref Rectangle area2)
		{
			GraphicsPath path = new GraphicsPath();
			if ((flag & Flag3D.PieHole) == 0)
			{
				path.AddPie(area, (float)angle1, (float)angle2);
				g.FillPath(brush, path);
				try
				{
					if ((flag & Flag3D.InternalBorder) != 0)
						g.DrawPath(pen, path);
					else
						g.DrawArc(pen, area.Left, area.Top, area.Width, area.Height, angle1, angle2);
				}
				catch (OutOfMemoryException)
				{
				}
			}
			else
			{
				path.AddArc(area, (float)angle1, (float)angle2);
				path.AddArc(area2, (float)(angle1 + angle2), (float)(-angle2));
				path.CloseFigure();
				g.FillPath(brush, path);
				try
				{
					if ((flag & Flag3D.InternalBorder) != 0)
					{
						g.DrawPath(pen, path);
					}
					else
					{
						g.DrawArc(pen, area.Left, area.Top, area.Width, area.Height, angle1, angle2);
						g.DrawArc(pen, area2.Left, area2.Top, area2.Width, area2.Height, angle1 + angle2, -angle2);
					}
				}
				catch (OutOfMemoryException)
				{
				}
			}
			return path;
		}

		/// <summary>
		/// In 2D it draws only the top face, flat or with a radial gradient. In 3D it draws the
		/// visible inner wall of the hole, then the visible outer wall below the rim, then the top
		/// face over them, and with contour the two cut walls. The caller's pen is set to inset
		/// alignment and keeps it after the call.
		/// </summary>
		public void PieSlice(IGraphicsEx g, ref Rectangle area, double angle1, double angle2, Brush brush, Pen pen, Flag3D flag, int heightPie, ref Rectangle area2, bool contour, bool flat)
		{
			GraphicsPath path;
			Blend blend;
			Color lighter, darker, darkest, lightest;
			AdornmentPainter.GetLighterAndDarkerColors(m_clr, out lighter, out darker, out darkest, out lightest);
			pen.Alignment = PenAlignment.Inset;

			if (!m_att.Enabled)
			{
				if (!flat)
				{
					path = Draw3DPieAux(g, ref area, angle1, angle2, pen, brush, flag, ref area2);
					path.Dispose();
					return;
				}

				// Flat 2D look: the ring variant places its blend positions relative to the hole
				// fraction, so an outer width of 200 and an inner width of 100 give 0, 0.2, about
				// 0.30, 0.5 and 1.
				path = new GraphicsPath();
				path.AddEllipse(area);
				PathGradientBrush pgb = new PathGradientBrush(path);
				path.Dispose();
				if ((flag & Flag3D.PieHole) == 0)
				{
					blend = new Blend(3);
					blend.Factors[0] = 1f;
					blend.Factors[1] = 0f;
					blend.Factors[2] = 0f;
					blend.Positions[0] = 0f;
					blend.Positions[1] = 0.2f;
					blend.Positions[2] = 1f;
				}
				else
				{
					blend = new Blend(5);
					float hole = ((float)area.Width - (float)area2.Width) / area.Width;
					blend.Factors[0] = 1f;
					blend.Factors[1] = 0f;
					blend.Factors[2] = 0f;
					blend.Factors[3] = 1f;
					blend.Factors[4] = 1f;
					blend.Positions[0] = 0f;
					blend.Positions[1] = hole / 2.5f;
					blend.Positions[2] = hole / 1.66f;
					blend.Positions[3] = hole;
					blend.Positions[4] = 1f;
				}
				pgb.Blend = blend;
				pgb.CenterColor = darker;
				pgb.SurroundColors = new Color[] { m_clr };
				path = Draw3DPieAux(g, ref area, angle1, angle2, pen, pgb, flag, ref area2);
				pgb.Dispose();
				path.Dispose();
				return;
			}

			// Angles follow the GDI+ convention, clockwise from the positive x axis, so 0 to 180
			// is the lower, front half of the ellipse.
			double startAngle = angle1;
			double endAngle = angle1 + angle2;
			GeometryHelper.NormalizeAngleDouble(ref startAngle);
			GeometryHelper.NormalizeAngleDouble(ref endAngle);
			LinearGradientBrush lgb = null;
			Brush sideBrush;
			if (m_att.Shadow == Shadow.None)
			{
				sideBrush = m_brushX;
			}
			else
			{
				lgb = new LinearGradientBrush(area, darker, m_clr, LinearGradientMode.Horizontal);
				sideBrush = lgb;
			}

			// inner side of the hole
			if ((flag & Flag3D.PieHole) != 0 && (startAngle > 180 || endAngle > 180 || Math.Abs(angle2) > 180))
			{
				// The inner wall of the hole shows only in the upper half, so it is drawn when the
				// slice reaches past 180 degrees; its arcs are one pixel larger all round.
				if (lgb != null)
				{
					blend = new Blend(3);
					blend.Factors[0] = 1f;
					blend.Factors[1] = 0f;
					blend.Factors[2] = 1f;
					blend.Positions[0] = 0f;
					blend.Positions[1] = 0.5f;
					blend.Positions[2] = 1f;
					lgb.Blend = blend;
				}
				Rectangle areaT = new Rectangle(new Point(area2.Left, area2.Top + heightPie), area2.Size);
				path = new GraphicsPath();
				path.AddArc(area2.Left - 1, area2.Top - 1, area2.Width + 2, area2.Height + 2, (float)angle1, (float)angle2);
				path.AddArc(areaT.Left - 1, areaT.Top - 1, areaT.Width + 2, areaT.Height + 2, (float)(angle1 + angle2), (float)(-angle2));
				path.CloseFigure();
				if ((flag & Flag3D.InternalBorder) != 0)
				{
					g.DrawPath(pen, path);
				}
				else
				{
					g.DrawArc(pen, area.Left, area.Top, area.Width, area.Height, angle1, angle2);
					g.DrawArc(pen, area2.Left, area2.Top, area2.Width, area2.Height, angle1 + angle2, -angle2);
				}
				g.FillPath(sideBrush, path);
				path.Dispose();
			}

			// outer side
			if (startAngle < 180 || endAngle < 180 || Math.Abs(angle2) > 180)
			{
				// The outer wall shows only in the lower half. A slice that sweeps over 180
				// degrees with both ends in the lower half is drawn in two pieces.
				if (lgb != null)
				{
					blend = new Blend(3);
					blend.Factors[0] = 0f;
					blend.Factors[1] = 1f;
					blend.Factors[2] = 0f;
					blend.Positions[0] = 0f;
					blend.Positions[1] = 0.5f;
					blend.Positions[2] = 1f;
					lgb.Blend = blend;
				}
				Rectangle areaBottom = new Rectangle(new Point(area.Left, area.Top + heightPie), area.Size);
				int parts = 1;
				bool split = false;
				if (Math.Abs(angle2) > 180 && startAngle < 180 && endAngle < 180)
				{
					parts = 2;
					split = true;
				}
				int yMid = 0;
				while (parts-- != 0)
				{
					float start = (float)startAngle;
					float end = (float)endAngle;
					// With a positive sweep the first piece ends at 0 and the second starts at
					// 180; with a negative sweep the roles swap. Ends in the upper half are then
					// clamped to 0 or 180.
					if (split)
					{
						if (parts == 1 && angle2 > 0)
							end = 0f;
						else if (parts == 0 && angle2 < 0)
							end = 0f;
						else
							start = 180f;
					}
					if (start > 180f)
						start = (angle2 < 0) ? 180f : 0f;
					if (end > 180f)
						end = (angle2 < 0) ? 0f : 180f;
					if (start == 180f && end == 180f)
					{
						if (angle2 < 0)
							end = 0f;
						else
							start = 0f;
					}

					path = new GraphicsPath();
					path.AddArc(area.Left, area.Top, area.Width, area.Height, start, end - start);
					path.AddArc(areaBottom.Left, areaBottom.Top, areaBottom.Width, areaBottom.Height, end, start - end);
					path.CloseFigure();
					// The wall is the rim arc forward and the same arc lowered by heightPie
					// backward; vertical lines close it where a piece touches 0 or 180 degrees.
					path.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
					g.FillPath(sideBrush, path);
					if ((flag & Flag3D.InternalBorder) != 0)
					{
						g.DrawPath(pen, path);
					}
					else
					{
						g.DrawArc(pen, area.Left, area.Top, area.Width, area.Height, (double)start, (double)(end - start));
						g.DrawArc(pen, areaBottom.Left, areaBottom.Top, area.Width, area.Height, (double)end, (double)(start - end));
						yMid = (area.Y + area.Bottom) / 2;
						if (end == 0f || start == 0f)
							g.DrawLine(pen, area.Right, yMid, area.Right, yMid + heightPie + 1);
						if (end == 180f || start == 180f)
							g.DrawLine(pen, area.X, yMid, area.X, yMid + heightPie + 1);
					}
					path.Dispose();
				}
			}

			if (lgb != null)
				lgb.Dispose();

			// The top face is drawn last so it covers the upper edges of the walls.
			path = Draw3DPieAux(g, ref area, angle1, angle2, pen, brush, flag, ref area2);
			if (contour)
			{
				// Collects the first four points from the top path's type list: the start, both
				// ends of each line and the closing point. These give the two radial edges from
				// the center to the rim.
				int typeIndex = 0;
				int k = 0;
				Point[] pointsI = new Point[4];
				PointF[] pointsF = path.PathPoints;
				for (int cnt = 0; cnt < pointsF.Length; cnt++)
				{
					PointF ptF = pointsF[cnt];
					if (path.PathTypes[typeIndex] == (byte)PathPointType.Start)
					{
						pointsI[k].X = (int)ptF.X;
						pointsI[k++].Y = (int)ptF.Y;
					}
					else if (path.PathTypes[typeIndex] == (byte)PathPointType.Line)
					{
						pointsI[k].X = (int)path.PathPoints[typeIndex - 1].X;
						pointsI[k++].Y = (int)path.PathPoints[typeIndex - 1].Y;
						pointsI[k].X = (int)ptF.X;
						pointsI[k++].Y = (int)ptF.Y;
					}
					else if ((path.PathTypes[typeIndex] & (byte)PathPointType.CloseSubpath) != 0)
					{
						pointsI[k].X = (int)ptF.X;
						pointsI[k++].Y = (int)ptF.Y;
					}
					typeIndex++;
				}

				Point[] ptsD = new Point[4];
				// Each cut wall is drawn as the radial edge lowered by heightPie, only when the
				// edge spans more than one pixel in the direction that faces the view for the
				// sweep's sign.
				if ((angle2 > 0 && pointsI[0].X + 1 < pointsI[3].X) || (angle2 < 0 && pointsI[0].X > pointsI[3].X + 1))
				{
					ptsD[0] = pointsI[0];
					ptsD[1] = pointsI[3];
					ptsD[2] = pointsI[3];
					ptsD[2].Y += heightPie;
					ptsD[3] = pointsI[0];
					ptsD[3].Y += heightPie;
					g.FillPolygon(m_brushX, ptsD);
					g.DrawPolygon(pen, ptsD);
				}
				if ((angle2 > 0 && pointsI[2].X + 1 < pointsI[1].X) || (angle2 < 0 && pointsI[2].X > pointsI[1].X + 1))
				{
					ptsD[0] = pointsI[1];
					ptsD[1] = pointsI[2];
					ptsD[2] = pointsI[2];
					ptsD[2].Y += heightPie;
					ptsD[3] = pointsI[1];
					ptsD[3].Y += heightPie;
					g.FillPolygon(m_brushX, ptsD);
					g.DrawPolygon(pen, ptsD);
				}
			}
			path.Dispose();
		}
	}
}
