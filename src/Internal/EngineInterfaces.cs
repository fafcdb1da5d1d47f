/*
 * Contract for the 3D engine. SelectView and Resize set up the view, Project and Transform map
 * Point3D values, and the drawing methods render planes, lines and solids through an IGraphicsEx.
 */
namespace DravoTec.WinForms.Internal
{
	using System.Drawing;

	
	public interface IEngine3D
	{
		void SelectView( ref RECT rWorld, ref RECT rScene, int z, int zf );
		Point Project ( ref Point3D p3D );
		/// <summary>
		/// Project returns a 2D point from the ref Point3D, while Transform returns nothing, so its
		/// result lands in the point passed by ref.
		/// </summary>
		void Transform(ref Point3D p3D);
		void Resize ( ref RECT r, int z, int zf, int nViews);
		bool IsVisible(int x, int y, int z, out Point3D p3DNormal);
		bool IsPlaneVisible(ref Point3D[] pPlane, out Point3D p3DNormal);
		void BeginPaint ();
		void EndPaint ();
		void SelectColor(IGraphicsEx gx, Brush brush, System.Drawing.Color clr, BorderEffect borderEffect);
		void Plane (IGraphicsEx gx, Point3D[] p, int n,  Brush brush, Pen pen );
		void DrawLine(IGraphicsEx gx, Pen pen, int x1, int y1, int z1, int x2, int y2, int z2);
		void MoveTo3D(IGraphicsEx gx, int x1, int y1, int z1);
		/// <summary>
		/// Only the end point is passed here; the start is the position that MoveTo3D sets.
		/// </summary>
		void LineTo3D(IGraphicsEx gx, Pen pen, int x2, int y2, int z2);
		void Cuboid(IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D);
		void Trapezoid(IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D, int cyLeftBottom , int cyRightTop );
		void Cylinder(IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D);
		void Cone(IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D, int nVirtualHeight, int cyVirtualOffset );
		void Pyramid(IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D, int nVirtualHeight, int cyVirtualOffset, int faceCount );
		/// <summary>
		/// Unlike the other solids, a pie slice is given as a 2D rectangle with start and sweep
		/// angles, a thickness and a hole rectangle.
		/// </summary>
		void PieSlice(IGraphicsEx gx, ref Rectangle r, double dStartAngle, double dSweepAngle, Brush brush, Pen pen, Flag3D flag3D, int nThick, ref Rectangle rHole, bool bSides, bool b2DShadows);
		void EraseBkgnd(IGraphicsEx gx, System.Drawing.Color clr);
		void Sphere ( IGraphicsEx gx, Point3D p3DCenter, int nRadius, Brush brush, Pen pen);
		void Polygon3D ( IGraphicsEx gx, Point3D[] p3D, int nPoints, Brush brush, Pen pen );

		int AngleX { get; }
		int AngleY { get; }
		bool Rotated {get;}
		Shadow Shadow { get; }
	}
}
