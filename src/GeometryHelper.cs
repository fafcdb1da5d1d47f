/*
 * Static geometry helpers for placing things on ellipses in a WinForms drawing: degree and radian
 * conversion, angle wrapping, points on an ellipse at a given angle, and clearance tests of a
 * rectangle against the ellipse inscribed in its bounds. EllipseRadiusOffset is the core test.
 * TryNudgeRectangle calls it for each label corner. ComputeArcAngle chains GetPointAtAngle and
 * Atan2Degrees. Everything is stateless.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms
{
	#region GeometryHelper

	internal class GeometryHelper
	{
		#region Constants

		/// <summary>
		/// Tolerance used by FloorWithTolerance and CeilingWithTolerance so values a tiny rounding
		/// error away from an integer land on that integer.
		/// </summary>
		public	const	double	Epsilon	=	1e-13;

		#endregion // Constants

		#region Constructor

		/// <summary>
		/// Private so the class cannot be instantiated; every member is static.
		/// </summary>
		private	GeometryHelper()
		{
		}

		#endregion // Constructor
		#region Methods

		public	static	double	FloorWithTolerance(double d_)
		{
			// For example, 2.99999999999999 (1e-14 below 3) floors to 3 rather than 2.
			return	Math.Floor(d_ + Epsilon);
		}

		public	static	double	CeilingWithTolerance(double d_)
		{
			return	Math.Ceiling(d_ - Epsilon);
		}

		public	static	double DegreesToRadians(double int_)
		{
			return	int_ * Math.PI / 180;
		}

		public	static	double	RadiansToDegrees(double int_)
		{
			return	int_ * 180.0 / Math.PI;
		}

		/// <summary>
		/// Calculates the distance from a point to the edge of an ellipse, along the ray from the ellipse center through the point
		/// </summary>
		/// <param name="ptx_">X coord of the point</param>
		/// <param name="pty_">Y coord of the point</param>
		/// <param name="x_">X of the ellipse center</param>
		/// <param name="y_">Y of the ellipse center</param>
		/// <param name="rx_">horizontal semi-axis</param>
		/// <param name="ry_">vertical semi-axis</param>
		public	static	double	EllipseRadiusOffset(int ptx_, int pty_, int x_, int y_, int rx_, int ry_)
		{
			// Returns e - l, the radial clearance: positive when the point is inside the ellipse,
			// negative when outside. For example, with rx=ry=10 and offset (3,4), l=5 and e=10, so
			// the result is 5.
			double	d = 0;
			ptx_ -= x_;
			pty_ -= y_;
			if (ptx_ != 0)
			{
				if (pty_ != 0)
				{
					// Atan of the ratio loses the quadrant, but the radius formula uses only sin²
					// and cos², so opposite quadrants give the same e.
					double	delta = System.Convert.ToDouble(pty_) / System.Convert.ToDouble(ptx_);
					d = System.Math.Atan(delta);
					double	sind = System.Math.Sin(d);
					double	cosd = System.Math.Cos(d);
					double	rx2	= (double)rx_ * rx_;
					double	ry2	= (double)ry_ * ry_;
					double	e = System.Math.Sqrt(rx2 * ry2 / (rx2 * sind * sind + ry2 * cosd * cosd));
					double	l = System.Math.Sqrt((double)ptx_ * ptx_ + (double)pty_ * pty_);
					return	e - l;
				}			
			}
			// A point level with or directly above or below the center falls through to here and
			// gets the larger semi-axis, not a distance.
			return Math.Max(rx_,ry_);
		}

		public	static	bool	TryNudgeRectangle(ref Rectangle rcLabel_, ref Rectangle rcBounds_, double d_)
		{
			// Tests the label's four corners against the ellipse inscribed in rcBounds_ and keeps
			// the smallest clearance. The first corner outside returns false and leaves the label
			// unmoved.
			int	nHalfWidth	=	rcBounds_.Width / 2;
			int nHalfHeight	=	rcBounds_.Height / 2;
			int	center_x	=	(rcBounds_.Left + rcBounds_.Right) / 2;
			int	center_y	=	(rcBounds_.Top + rcBounds_.Bottom) / 2;
			double	empty = GeometryHelper.EllipseRadiusOffset(rcLabel_.Right, rcLabel_.Top, center_x, center_y, nHalfWidth, nHalfHeight);
			if (empty < 0)
				return false;
			double	empty2 = empty;
			empty = GeometryHelper.EllipseRadiusOffset(rcLabel_.Right, rcLabel_.Bottom, center_x, center_y, nHalfWidth, nHalfHeight);
			if (empty < 0)
				return false;
			if (empty < empty2)
				empty2 = empty;
			empty = GeometryHelper.EllipseRadiusOffset(rcLabel_.Left, rcLabel_.Bottom, center_x, center_y, nHalfWidth, nHalfHeight);
			if (empty < 0)
				return false;
			if (empty < empty2)
				empty2 = empty;
			empty = GeometryHelper.EllipseRadiusOffset(rcLabel_.Left, rcLabel_.Top, center_x, center_y, nHalfWidth, nHalfHeight);
			if (empty < 0)
				return false;
			if (empty < empty2)
				empty2 = empty;
			// Moves the label half the smallest clearance along direction d_, which is in radians.
			// The int cast truncates toward zero.
			rcLabel_.X += (int)((empty2 * System.Math.Cos(d_)) / 2);
			rcLabel_.Y += (int)((empty2 * System.Math.Sin(d_)) / 2);
			return true;
		}

		public	static	void	NormalizeAngleDouble(ref double d_)
		{
			// Wraps the angle into [0, 360) by whole turns, e.g. -30 becomes 330 and 725 becomes
			// 5.
			while (d_ >= 360)
				d_ -= 360;
			while (d_ < 0)
				d_ += 360;
		}

		public	static	void	NormalizeAngleShort(ref short s_)
		{
			while (s_ >= 360)
				s_ -= 360;
			while (s_ < 0)
				s_ += 360;
		}

		public	static	void	NormalizeAngleInt(ref int i_)
		{
			while (i_ >= 360)
				i_ -= 360;
			while (i_ < 0)
				i_ += 360;
		}

		public	static	double	ComputeArcAngle(double a_, int x_, int y_)
		{
			// Semi-axes within 2 of each other are treated as a circle, where the angle needs no
			// correction.
			if (System.Math.Abs(x_ - y_) <= 2)
				return a_;
			double	y2;
			double	x2;
			GeometryHelper.GetPointAtAngle(a_, x_, y_, 0, 0, out x2, out y2);
			// Angle of the point on an ellipse with semi-axes x_ and y_. With a_=45, x_=20, y_=10
			// the point is (14.14, 7.07), giving about 26.57 degrees.
			double	d = Atan2Degrees(x2, y2);
			// Atan2 yields (-180, 180]; this keeps a positive input from turning into a negative
			// result.
			if (d < 0 && a_ > 0)
				d += 360;
			return d;
		}

		public	static	double	Atan2Degrees(double x_, double y_)
		{
			// Takes x before y, the reverse of Math.Atan2's argument order.
			return RadiansToDegrees(Math.Atan2(y_, x_));
		}

		public	static	void	GetPointAtAngle(double d_, int rx_, int ry_, int x_, int y_, out double dx_, out double dy_)
		{
			double	cos;
			double	sin;
			double	r = GeometryHelper.DegreesToRadians(d_);
			sin = System.Math.Sin(r);
			cos = System.Math.Cos(r);
			if (sin == 0 && cos == 0)
			{
				sin = 0;
				cos = 1;
			}
			dy_ = y_ + ry_ * sin;
			dx_ = x_ + rx_ * cos;
			return;
		}

		public	static	void	GetRoundedPointAtAngle(double d_, int rx_, int ry_, int x_, int y_, out int dx_, out int dy_)
		{
			double	dx;
			double	dy;
			GetPointAtAngle(d_, rx_, ry_, x_, y_, out dx, out dy);
			// Rounds half up, so -2.5 becomes -2.
			dy_ = (int)System.Math.Floor(dy + 0.5);
			dx_ = (int)System.Math.Floor(dx + 0.5);
			return;
		}

		public	static	double	AdjustAngleForEllipse(double a_, double x_, double y_, bool angle_direction_)
		{
			double	x;
			double	y;
			// Nearly circular ellipses return the angle unchanged, as in ComputeArcAngle.
			if ((System.Math.Abs(x_ - y_)) <= 2)
					return a_;
			var	r	=	DegreesToRadians(a_);
			var	angle	=	Math.Atan2((-(y_ * y_) * Math.Tan(r)), (x_ * x_));
			var	sin	=	Math.Sin(angle);
			var	cos	=	Math.Cos(angle);
			x = x_ * y_ * Math.Cos(angle + r) / Math.Sqrt((x_ * x_) * sin * sin + (y_ * y_) * cos * cos);
			y = x_ * y_ * Math.Sin(angle + r) / Math.Sqrt((x_ * x_) * sin * sin + (y_ * y_) * cos * cos);
			if (angle_direction_ || (a_ < -90 && a_ >= -270))
				a_ -= 180;
			return a_ - Atan2Degrees(x, y);
		}

		public	static	void	IntegerSqrtBounds(int iMax_, out int i1_, out int i2_)
		{
			// Gives i1_ = floor(sqrt) and the smallest i2_ with i1_ * i2_ >= iMax_. For example,
			// 10 gives 3 and 4, and 9 gives 3 and 3.
			var	d	=	Math.Sqrt(iMax_);
			i1_ = (int)Math.Floor(d);
			i2_ = (int)Math.Ceiling(d);
			while (i1_ * i2_ < iMax_)
				i2_++;
		}

		public	static	double	DistanceBetweenPoints(Point p_, Point pp_)
		{
			// The squared differences are computed in int arithmetic before the square root.
			return	Math.Sqrt((p_.X - pp_.X) * (p_.X - pp_.X) + (p_.Y - pp_.Y) * (p_.Y - pp_.Y));
		}

		#endregion // Methods
	} // GeometryHelper

	#endregion // GeometryHelper
} // DravoTec.WinForms
