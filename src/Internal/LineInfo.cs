/*
 * Describes a pen stroke by width, color, dash style and caps. It builds a GDI+ Pen from these and
 * persists or compares them field by field.
 */
namespace DravoTec.WinForms.Internal
{
    using DravoTec.WinForms;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    public struct LineInfo : IPersistable
    {
        public short width;
        public Color color;
        public DashStyle dashStyle;
        public LineCap startCap;
        public LineCap endCap;
        /// <summary>
        /// The caller owns the returned Pen and must dispose it. A Custom dash style is not
        /// applied, so the pen keeps its default solid dash.
        /// </summary>
        public Pen CreatePen()
        {
            Pen pen = new Pen(this.color, (float) this.width);
            if (this.dashStyle != DashStyle.Custom)
            {
                pen.DashStyle = this.dashStyle;
            }
            pen.StartCap = this.startCap;
            pen.EndCap = this.endCap;
            return pen;
        }

        /// <summary>
        /// Width and Color use ref overloads, while the enum fields use overloads that return the
        /// value to assign back. The defaults are 1, Solid and Flat.
        /// </summary>
        public void Serialize(bool saving, IPersistBase pers)
        {
            pers.Serialize("Width", ref this.width, (short) 1);
            pers.Serialize("Color", ref this.color);
            this.dashStyle = (DashStyle) pers.Serialize("Style", this.dashStyle, DashStyle.Solid);
            this.startCap = (LineCap) pers.Serialize("StartCap", this.startCap, LineCap.Flat);
            this.endCap = (LineCap) pers.Serialize("EndCap", this.endCap, LineCap.Flat);
        }

        public override bool Equals(object obj)
        {
            // Uses an exact type check, so only a boxed LineInfo can match; any other object gives
            // false.
            if ((obj != null) && (obj.GetType() == typeof(LineInfo)))
            {
                LineInfo other = (LineInfo) obj;
                return this.Equals(ref other);
            }
            return false;
        }

        /// <summary>
        /// Uses only width and color, which is enough because Equals requires both to match.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.width + this.color.GetHashCode());
        }

        public bool Equals(ref LineInfo line)
        {
            return ((((this.width == line.width) && (this.color == line.color)) && (this.dashStyle == line.dashStyle)) && ((this.startCap == line.startCap) && (this.endCap == line.endCap)));
        }

        public static bool operator ==(LineInfo a, LineInfo b)
        {
            return a.Equals(ref b);
        }

        public static bool operator !=(LineInfo a, LineInfo b)
        {
            return !a.Equals(ref b);
        }
    }
}
