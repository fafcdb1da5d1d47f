/*
 * Sequential, packed four-int rectangle stored as edges rather than origin and size; it converts
 * to Rectangle and can also serve as a set of per-side margins.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace DravoTec.WinForms.Internal
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
		public RECT(int l, int t, int r, int b)
		{
			this.left = l;
			this.top = t;
			this.right = r;
			this.bottom = b;
		}
		/// <summary>
		/// True only when both width and height are zero; a 0x5 rectangle is not empty.
		/// </summary>
		public bool IsEmpty()
		{
			return this.left == this.right && this.top == this.bottom;
		}
		public int X
		{
			get
			{
				return this.left;
			}
		}
		public int Y
		{
			get
			{
				return this.top;
			}
		}
		public int Width
		{
			get
			{
				return this.right - this.left;
			}
		}
		public int Height
		{
			get
			{
				return this.bottom - this.top;
			}
		}
		public void Inflate(int nx, int ny)
		{
			this.left -= nx;
			this.right += nx;
			this.top -= ny;
			this.bottom += ny;
		}
		/// <summary>
		/// Converts edges to origin and size: edges (10,20,30,50) become X 10, Y 20, Width 20,
		/// Height 30.
		/// </summary>
		public static implicit operator Rectangle(RECT r)
		{
			return new Rectangle(r.left, r.top, r.right - r.left, r.bottom - r.top);
		}
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0},{1},{2},{3}", new object[]
			{
				this.left,
				this.top,
				this.right,
				this.bottom
			});
		}
		public void SetEmpty()
		{
			this.left = (this.top = (this.right = (this.bottom = 0)));
		}
		public void SetRect(int l, int t, int r, int b)
		{
			this.left = l;
			this.top = t;
			this.right = r;
			this.bottom = b;
		}
		/// <summary>
		/// Both edges are inclusive, so the point (right, bottom) itself counts as inside.
		/// </summary>
		public bool Contains(int x, int y)
		{
			return x >= this.left && x <= this.right && y >= this.top && y <= this.bottom;
		}
		/// <summary>
		/// Here the fields act as margins, not edges: each side grows r outward by its own amount.
		/// </summary>
		public void InflateRectangle(ref Rectangle r)
		{
			r.X -= this.left;
			r.Y -= this.top;
			r.Width += this.left + this.right;
			r.Height += this.top + this.bottom;
		}
		/// <summary>
		/// Margins (2,3,4,5) applied to Rectangle(10,10,100,50) give (12,13,94,42).
		/// </summary>
		public void DeflateRectangle(ref Rectangle r)
		{
			r.X += this.left;
			r.Y += this.top;
			r.Width -= this.left + this.right;
			r.Height -= this.top + this.bottom;
		}
		/// <summary>
		/// Works like the other overload, but each axis is applied only when its flag is true.
		/// </summary>
		public void DeflateRectangle(ref Rectangle r, bool bHorz, bool bVert)
		{
			if (bHorz)
			{
				r.X += this.left;
				r.Width -= this.left + this.right;
			}
			if (bVert)
			{
				r.Y += this.top;
				r.Height -= this.top + this.bottom;
			}
		}
		/// <summary>
		/// Sums the four fields, so equal rectangles share a hash, and (1,0,0,0) and (0,1,0,0) also
		/// collide.
		/// </summary>
		public override int GetHashCode()
		{
			return this.left + this.top + this.right + this.bottom;
		}
		public override bool Equals(object obj)
		{
			if (obj == null || this.GetType() != obj.GetType())
			{
				return false;
			}
			RECT rect = (RECT)obj;
			return this.Equals(ref rect);
		}
		public bool Equals(ref RECT r)
		{
			return this.left == r.left && this.top == r.top && this.right == r.right && this.bottom == r.bottom;
		}
		public static bool operator ==(RECT a, RECT b)
		{
			return a.Equals(ref b);
		}
		public static bool operator !=(RECT a, RECT b)
		{
			return !a.Equals(ref b);
		}
	}
}
