/*
 * Builds and caches the fill brush and the border and marker pens from the current attribute set,
 * and draws point markers with them. Each update compares the new settings with cached copies and
 * replaces a GDI object only when something changed, disposing the old one and raising NewBrush or
 * NewPen in m_flags. While m_bDetecting is set, brush and pen refreshes are skipped and marker
 * drawing returns early. DrawMarker projects a point and calls the static DrawMarkerShape, while
 * DrawSeriesMarker goes through DrawMarkerSymbol. Both first pass the shape through
 * ResolveMarkerShape.
 */
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms
{
    internal sealed partial class SeriesMarkPainter : PaintMarkBase
    {
        /// <summary>
        /// Builds a new fill brush only when the fill mode, colors or pattern differ from the
        /// cached values. Otherwise m_brushFill is kept as it is. bounds and isPoint are read only
        /// when a new gradient brush is built; they are not part of the gradient cache check.
        /// </summary>
        private void UpdateFillBrush(ref Rectangle bounds, bool isPoint)
        {
            if (this.m_bDetecting)
            {
                return;
            }
            Color color = this.m_attributesThis.color;
            Color alternateColor = this.m_attributesThis.alternateColor;
            // selectColor goes to the 3D engine with the brush. It equals the series color except
            // in Monochrome mode, where it becomes white.
            Color selectColor = color;
            Brush brush = null;
            FillMode fillMode = this.m_attributesThis.fillMode;
            switch (fillMode)
            {
                case FillMode.Solid:
                    if (this.m_cachedFillMode != FillMode.Solid || color != this.m_cachedColor)
                    {
                        brush = new SolidBrush(color);
                    }
                    break;
                case FillMode.Monochrome:
                case FillMode.Pattern:
                    // Monochrome shares the pattern path but forces black on white, whatever
                    // colors the attributes hold.
                    if (fillMode == FillMode.Monochrome)
                    {
                        color = Color.Black;
                        selectColor = (alternateColor = Color.White);
                    }
                    if (this.m_cachedFillMode != FillMode.Pattern || color != this.m_cachedColor || alternateColor != this.m_cachedAlternateColor || this.m_attributesThis.pattern != this.m_cachedPattern)
                    {
                        brush = this.CreatePatternBrush(color, alternateColor);
                    }
                    break;
                case FillMode.Gradient:
                    if (this.m_cachedFillMode != FillMode.Gradient || color != this.m_cachedColor || alternateColor != this.m_cachedAlternateColor)
                    {
                        brush = this.CreateGradientBrush(color, alternateColor, bounds, isPoint);
                    }
                    break;
                // Any other fill mode yields no brush, so the previous brush stays in use.
                default:
                    brush = null;
                    break;
            }
            // A null brush means the cached brush is still valid, so nothing is disposed or
            // flagged.
            if (brush == null)
            {
                return;
            }
            // The 3D engine gets the new brush before the old one is disposed and replaced below.
            if (this.m_engine3D != null)
            {
                this.m_engine3D.SelectColor(this.m_gx, brush, selectColor, this.m_attributesThis.borderEffect);
            }
            if (this.m_brushFill != null)
            {
                this.m_brushFill.Dispose();
            }
            this.m_brushFill = brush;
            this.m_cachedColor = color;
            this.m_cachedAlternateColor = alternateColor;
            this.m_cachedFillMode = fillMode;
            this.m_cachedPattern = this.m_attributesThis.pattern;
            this.m_flags |= PaintMarkFlags.NewBrush;
        }

        /// <summary>
        /// UpdateBorderPen must run first because it sets m_bBorders, which UpdateMarkerPen reads.
        /// </summary>
        private void RefreshPens()
        {
            if (this.m_bDetecting)
            {
                return;
            }
            this.UpdateBorderPen();
            this.UpdateMarkerPen();
        }

        private void UpdateBorderPen()
        {
            // Galleries flagged NeedPen draw with the line attributes; the others draw with the
            // border attributes, if borders are enabled.
            bool needPen = (this.m_dwTypeProp & GalleryProp.NeedPen) != 0;
            this.m_bBorders = !this.IsFlag(AttributesFlags.NoBorders);
            Pen pen = null;
            if (needPen || this.m_bBorders)
            {
                LineInfo lineInfo;
                if (needPen)
                {
                    lineInfo = this.m_attributesThis.line;
                }
                else
                {
                    lineInfo = this.m_attributesThis.border;
                }
                // The series color replaces the line color when the gallery needs a pen and
                // UseBorderForLines is off; see GetBorderColor.
                lineInfo.color = this.GetBorderColor(needPen && !this.IsFlag(AttributesFlags.UseBorderForLines));
                // Only a change in the line settings, or a missing pen, produces a new pen. The
                // Right alignment is set on each newly created pen.
                if (!lineInfo.Equals(ref this.m_cachedLine) || this.m_penBorder == null)
                {
                    pen = lineInfo.CreatePen();
                    pen.Alignment = PenAlignment.Right;
                    this.m_cachedLine = lineInfo;
                }
            }
            else if (this.m_penBorder == null || this.m_penBorder.Color.A != 0)
            {
                pen = new Pen(Color.Transparent);
                this.m_cachedLine = default(LineInfo);
            }
            if (pen == null)
            {
                return;
            }
            // The old pen is disposed before the new one takes its place.
            if (this.m_penBorder != null)
            {
                this.m_penBorder.Dispose();
            }
            this.m_penBorder = pen;
            this.m_flags |= PaintMarkFlags.NewPen;
        }

        /// <summary>
        /// Marker pens are kept only for galleries flagged Marker.
        /// </summary>
        private void UpdateMarkerPen()
        {
            if ((this.m_dwTypeProp & GalleryProp.Marker) == 0)
            {
                return;
            }
            // An existing pen is reused when no per-point color or border color varies, there is
            // no border effect and borders are on. Any other case rebuilds it.
            if (this.m_penMarker != null && (this.m_dwMultiMask & (MultiFlag.BorderColor | MultiFlag.Color)) == 0 && this.m_attributesThis.borderEffect == BorderEffect.None && this.m_bBorders)
            {
                return;
            }
            if (this.m_penMarker != null && !this.m_bDetecting)
            {
                this.m_penMarker.Dispose();
            }
            // With borders off, the marker outline takes the series color.
            Color elementBorderColor = this.GetBorderColor(!this.m_bBorders);
            this.m_penMarker = AdornmentPainter.CreatePen(elementBorderColor, (float)this.m_attributesThis.border.width);
            // For a Raised effect, the left and top edges use the shared white pen; it is not
            // disposed here. Otherwise both fields point to the same pen. DrawMarkerShape checks
            // that reference equality to decide whether to draw two-tone edges.
            if (this.m_attributesThis.borderEffect == BorderEffect.Raised)
            {
                this.m_penMarkerLeft = Pens.White;
                return;
            }
            this.m_penMarkerLeft = this.m_penMarker;
        }

        /// <summary>
        /// Precedence: monochrome gives black, then defaultBC gives the series color, then a border
        /// effect derives a color from the series color, and otherwise the border color is used.
        /// For example, non-monochrome with defaultBC false and effect None returns border.color.
        /// </summary>
        private Color GetBorderColor(bool defaultBC)
        {
            if (this.m_attributesThis.fillMode == FillMode.Monochrome || this.IsStyle(ChartStyles.Monochrome))
            {
                return Color.Black;
            }
            Color color = this.m_attributesThis.border.color;
            if (defaultBC)
            {
                color = this.m_attributesThis.color;
            }
            else if (this.m_attributesThis.borderEffect != BorderEffect.None)
            {
                color = AdornmentPainter.GetEffectColor(this.m_attributesThis.borderEffect, this.m_attributesThis.color);
            }
            return color;
        }

        public override Pen CreatePen(Line line, ElementColor color)
        {
            // While detecting, a copy of the border pen is returned, so the caller gets a pen
            // distinct from m_penBorder.
            if (this.m_bDetecting)
            {
                return AdornmentPainter.CopyPen(this.m_penBorder);
            }
            Color monochromeColor = Color.Empty;
            if (this.IsStyle(ChartStyles.Monochrome))
            {
                monochromeColor = Color.Black;
            }
            // Without a Line, the pen's color comes from ResolveColor on the element color, and
            // the monochrome override is not applied.
            if (line == null)
            {
                return new Pen(this.ResolveColor(color, Color.Empty));
            }
            return line.CreatePen(monochromeColor);
        }

        /// <summary>
        /// line must not be null; its color is read directly. A highlighted state widens the pen by
        /// one, so width 2 becomes 3.
        /// </summary>
        public override Pen CreatePenWithDimming(Line line, HighlightState highlighting)
        {
            if (this.m_bDetecting)
            {
                return AdornmentPainter.CopyPen(this.m_penBorder);
            }
            Color color = line.Color;
            if (this.IsStyle(ChartStyles.Monochrome))
            {
                color = Color.Black;
            }
            color = this.GetHighlightedColor(color, highlighting);
            Pen pen = line.CreatePen(color);
            if (highlighting == HighlightState.Highlighted)
            {
                pen.Width += 1f;
            }
            return pen;
        }

        /// <summary>
        /// ownPen tells the caller whether to dispose the result. The shared Pens.Transparent is
        /// returned with ownPen false.
        /// </summary>
        public override Pen CreateBorderPen(Color color, BorderEffect borderEffect, out bool ownPen)
        {
            Pen pen;
            if (this.IsFlag(AttributesFlags.NoBorders))
            {
                pen = System.Drawing.Pens.Transparent;
                ownPen = false;
            }
            else
            {
                pen = new Pen(AdornmentPainter.GetEffectColor(borderEffect, color));
                ownPen = true;
            }
            return pen;
        }

        /// <summary>
        /// The marker box is 2n+1 wide, starting n+1 pixels left of and above the center. For
        /// example, n=3 and ptCX=10 give extent 7, left 6 and right 13. Monochrome forces a black
        /// fill. A Picture shape with no image falls back to Rect.
        /// </summary>
        public static void DrawMarkerShape(IGraphicsEx gx, int ptCX, int ptCY, int nMarkerSize, MarkerShape markerShape, Brush brush, Pen pen, Pen penLeft, bool bIsMonochrome, Font markerFont, Image image, Color currentMarkerColor)
        {
            int extent = 2 * nMarkerSize + 1;
            if (bIsMonochrome)
            {
                brush = Brushes.Black;
            }
            int left = ptCX - nMarkerSize - 1;
            int top = ptCY - nMarkerSize - 1;
            int right = left + extent;
            int bottom = top + extent;
            Point[] points;
            MarkerShape shape = markerShape;
            if (shape == MarkerShape.Picture && image == null)
            {
                shape = MarkerShape.Rect;
            }
            switch (shape)
            {
                case MarkerShape.None:
                    return;
                case MarkerShape.Rect:
                    gx.FillRectangle(brush, left, top, extent, extent);
                    // When distinct left and right pens are passed, the inner top and left edges
                    // use penLeft and the bottom and right edges use pen, for a raised look.
                    if (pen != penLeft)
                    {
                        gx.DrawLine(penLeft, left + 1, top + 1, left + 1, bottom);
                        gx.DrawLine(penLeft, left + 1, top + 1, right, top + 1);
                        gx.DrawLine(pen, left, bottom, right, bottom);
                        gx.DrawLine(pen, right, top, right, bottom);
                    }
                    else
                    {
                        gx.DrawRectangle(pen, left, top, extent, extent);
                    }
                    return;
                case MarkerShape.Circle:
                    gx.FillEllipse(brush, left, top, extent, extent);
                    gx.DrawEllipse(pen, left, top, extent, extent);
                    return;
                // The apex points up at ptCY-n and the base lies at ptCY+n. With two pens, the
                // left edge is redrawn with penLeft.
                case MarkerShape.Triangle:
                    points = new Point[3];
                    points[0].X = ptCX;
                    points[0].Y = ptCY - nMarkerSize;
                    points[1].X = ptCX - nMarkerSize;
                    points[1].Y = ptCY + nMarkerSize;
                    points[2].X = ptCX + nMarkerSize;
                    points[2].Y = ptCY + nMarkerSize;
                    gx.FillPolygon(brush, points);
                    gx.DrawPolygon(pen, points);
                    if (pen != penLeft)
                    {
                        gx.DrawLine(penLeft, points[0].X, points[0].Y, points[1].X, points[1].Y);
                    }
                    return;
                case MarkerShape.Diamond:
                    points = new Point[4];
                    points[0].X = ptCX;
                    points[0].Y = ptCY - nMarkerSize;
                    points[1].X = ptCX + nMarkerSize;
                    points[1].Y = ptCY;
                    points[2].X = ptCX;
                    points[2].Y = ptCY + nMarkerSize;
                    points[3].X = ptCX - nMarkerSize;
                    points[3].Y = ptCY;
                    gx.FillPolygon(brush, points);
                    gx.DrawPolygon(pen, points);
                    if (pen != penLeft)
                    {
                        // The upper-left edge is redrawn one pixel inside the outline.
                        gx.DrawLine(penLeft, points[0].X, points[0].Y + 1, points[3].X + 1, points[3].Y);
                    }
                    return;
                case MarkerShape.Marble:
                    Renderer3D.DrawSphereShaded(gx, left, top, extent, extent, brush, pen, true, currentMarkerColor);
                    return;
                // A one-pixel fill row sits inside a three-pixel-tall outline.
                case MarkerShape.HorizontalLine:
                    gx.FillRectangle(brush, left, ptCY, extent + 1, 1);
                    gx.DrawRectangle(pen, left - 1, ptCY - 1, extent + 2, 2);
                    return;
                case MarkerShape.VerticalLine:
                    gx.FillRectangle(brush, ptCX, top, 1, extent + 1);
                    gx.DrawRectangle(pen, ptCX - 1, top - 1, 2, extent + 2);
                    return;
                // The outlines are drawn first so the fills then cover where the two outlines
                // overlap at the center.
                case MarkerShape.Cross:
                    gx.DrawRectangle(pen, left - 1, ptCY - 1, extent + 2, 2);
                    gx.DrawRectangle(pen, ptCX - 1, top - 1, 2, extent + 2);
                    gx.FillRectangle(brush, left, ptCY, extent + 1, 1);
                    gx.FillRectangle(brush, ptCX, top, 1, extent + 1);
                    return;
                // The apex points down to ptCY+n, and the top edge lies on the box top. The left
                // corner uses left, which is one pixel further out than ptCX-n.
                case MarkerShape.InvertedTriangle:
                    points = new Point[3];
                    points[0].X = ptCX;
                    points[0].Y = ptCY + nMarkerSize;
                    points[1].X = left;
                    points[1].Y = top;
                    points[2].X = ptCX + nMarkerSize;
                    points[2].Y = top;
                    gx.FillPolygon(brush, points);
                    gx.DrawPolygon(pen, points);
                    if (pen != penLeft)
                    {
                        gx.DrawLine(penLeft, left + 1, top + 1, points[2].X - 1, top + 1);
                    }
                    return;
                // Each diagonal is three parallel lines: the middle one in the fill color, the
                // outer two in the outline pen. Short horizontal caps close the ends. penCenter is
                // created here, so it is disposed here.
                case MarkerShape.X:
                {
                    Pen penCenter = AdornmentPainter.CreatePen(brush);
                    gx.DrawLine(pen, left - 1, top, right - 1, bottom);
                    gx.DrawLine(penCenter, left, top, right, bottom);
                    gx.DrawLine(pen, left + 1, top, right + 1, bottom);
                    gx.DrawLine(pen, right - 1, top, left - 1, bottom);
                    gx.DrawLine(penCenter, right, top, left, bottom);
                    gx.DrawLine(pen, right + 1, top, left + 1, bottom);
                    gx.DrawLine(pen, left - 1, top, left + 1, top);
                    gx.DrawLine(pen, left - 1, bottom, left + 1, bottom);
                    gx.DrawLine(pen, right - 1, top, right + 1, top);
                    gx.DrawLine(pen, right - 1, bottom, right + 1, bottom);
                    penCenter.Dispose();
                    return;
                }
                case MarkerShape.Picture:
                {
                    // The image fills a (2n+1)-pixel square centered on the point, one pixel
                    // inside the Rect box.
                    RectangleF rect = new Rectangle(ptCX - nMarkerSize, ptCY - nMarkerSize, nMarkerSize * 2 + 1, nMarkerSize * 2 + 1);
                    gx.DrawImage(image, rect);
                    return;
                }
                // Three shapes, each one size smaller and offset, are drawn by recursion with
                // fixed shapes, so the recursion ends after one level. Only the triangle uses the
                // caller's brush and pen.
                case MarkerShape.Many:
                    DrawMarkerShape(gx, ptCX - 1, ptCY - 1, nMarkerSize - 1, MarkerShape.Rect, Brushes.Gray, Pens.Black, penLeft, bIsMonochrome, markerFont, image, currentMarkerColor);
                    DrawMarkerShape(gx, ptCX + 1, ptCY + 1, nMarkerSize - 1, MarkerShape.Circle, Brushes.Gray, Pens.Black, penLeft, bIsMonochrome, markerFont, image, currentMarkerColor);
                    DrawMarkerShape(gx, ptCX, ptCY + 2, nMarkerSize - 1, MarkerShape.Triangle, brush, pen, penLeft, bIsMonochrome, markerFont, image, currentMarkerColor);
                    return;
                default:
                    // A negative shape value draws a single character: shape -n uses the character
                    // with code n, centered on the point in markerFont.
                    if ((int)markerShape < 0)
                    {
                        string s = new string((char)Math.Abs((int)markerShape), 1);
                        StringFormat stringFormat = new StringFormat();
                        stringFormat.Alignment = StringAlignment.Center;
                        stringFormat.LineAlignment = StringAlignment.Center;
                        gx.DrawString(s, markerFont, brush, (float)ptCX, (float)ptCY, stringFormat);
                        stringFormat.Dispose();
                    }
                    return;
            }
        }

        /// <summary>
        /// Uses the marker size from the current attributes.
        /// </summary>
        public override void DrawMarker(int ptCX, int ptCY, int ptCZ)
        {
            this.DrawMarker(ptCX, ptCY, ptCZ, (int)this.m_attributesThis.markerSize);
        }

        public override void DrawMarker(int ptCX, int ptCY, int ptCZ, int nMarkerSize)
        {
            if (this.m_attributesThis.markerShape == MarkerShape.None || this.m_bDetecting)
            {
                return;
            }
            bool show3D = this.IsFlag(AttributesFlags.Show3D);
            Point3D visiblePoint;
            // When the engine reports this probe point as visible, the marker is moved forward by
            // m_zWidth before any projection.
            if (this.m_engine3D.IsVisible(0, 0, 100, out visiblePoint))
            {
                ptCZ += this.m_zWidth;
            }
            // Only Show3D projects the point; otherwise ptCX and ptCY are used as given.
            if (show3D)
            {
                Point3D point3D = new Point3D();
                point3D.x = ptCX;
                point3D.y = ptCY;
                point3D.z = ptCZ;
                System.Drawing.Point point = this.m_engine3D.Project(ref point3D);
                ptCX = point.X;
                ptCY = point.Y;
            }
            MarkerShape markerShape = ResolveMarkerShape(this.m_currentSeries, this.m_attributesThis.markerShape, this.m_attributesThis.fillMode);
            DrawMarkerShape(this.m_gx, ptCX, ptCY, nMarkerSize, markerShape, this.m_brushFill, this.m_penMarker, this.m_penMarkerLeft, this.IsStyle(ChartStyles.Monochrome), this.m_markerFont, this.m_attributesThis.image, this.m_attributesThis.color);
        }

        public void DrawSeriesMarker(int ptCX, int ptCY, int dx, int dy, bool drawArea)
        {
            MarkerShape markerShape = ResolveMarkerShape(this.m_currentSeries, this.m_attributesThis.markerShape, this.m_attributesThis.fillMode);
            // Marker galleries draw with the marker pens and may be monochrome. Other galleries
            // use the border pen for outline and edges. Without a fill brush, a transparent brush
            // is used.
            bool isMarker = (this.m_dwTypeProp & GalleryProp.Marker) != 0;
            Brush brush;
            if (this.m_brushFill == null)
            {
                brush = Brushes.Transparent;
            }
            else
            {
                brush = this.m_brushFill;
            }
            // drawArea passes the border pen as the line pen, so DrawMarkerSymbol draws a line
            // through the marker.
            DrawMarkerSymbol(this.m_gx, markerShape, ptCX, ptCY, dx, dy, drawArea ? this.m_penBorder : null, brush, (isMarker ? this.m_penMarker : this.m_penBorder), (isMarker ? this.m_penMarkerLeft : this.m_penBorder), this.m_markerFont, isMarker && this.IsStyle(ChartStyles.Monochrome), this.m_attributesThis.image, this.m_attributesThis.color);
        }

        /// <summary>
        /// A nonzero h fills a 2w by h rectangle centered on the point; for example, x=50, w=8, h=6
        /// covers x 42 to 58. Otherwise, a line pen draws a 3w-wide horizontal line (w=8 spans 38
        /// to 62) and halves the marker size to 4. Picture and character markers get no line.
        /// </summary>
        public static void DrawMarkerSymbol(IGraphicsEx gx, MarkerShape markerShape, int x, int y, int w, int h, Pen pen, Brush brush, Pen markerPen, Pen markerPenLeft, Font markerFont, bool bIsMonochrome, Image image, Color currentMarkerColor)
        {
            if (h != 0)
            {
                gx.FillRectangle(brush, x - w, y - h / 2, w * 2, h);
                return;
            }
            if (markerShape != MarkerShape.Picture && pen != null && (int)markerShape >= 0)
            {
                gx.DrawLine(pen, x - w * 3 / 2, y, x + w * 3 / 2, y);
                w /= 2;
            }
            // A None shape still gets the line above but no symbol.
            if (markerShape == MarkerShape.None)
            {
                return;
            }
            DrawMarkerShape(gx, x, y, w, markerShape, brush, markerPen, markerPenLeft, bIsMonochrome, markerFont, image, currentMarkerColor);
        }

        /// <summary>
        /// Many picks shape value 1 + nSeries % 11, so series 13 gets value 3 and the shapes cycle
        /// every 11 series. Marble is kept only for a solid fill; any other fill mode turns it into
        /// a Circle.
        /// </summary>
        public static MarkerShape ResolveMarkerShape(int nSeries, MarkerShape markerShape, FillMode fillMode)
        {
            if (markerShape == MarkerShape.Many)
            {
                markerShape = (MarkerShape)(1 + nSeries % 11);
            }
            if (markerShape == MarkerShape.Marble && fillMode != FillMode.Solid)
            {
                markerShape = MarkerShape.Circle;
            }
            return markerShape;
        }
    }
}
