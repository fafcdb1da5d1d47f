/*
 * Builds and caches the pens a chart painter uses for series borders, connecting lines and
 * markers, and draws marker shapes with them. UpdateBorderPen and UpdateMarkerPen rebuild the
 * shared pen fields from the current series attributes and gallery properties, and both take their
 * colors from GetBorderColor. The static DrawMarkerShape does the pixel-level drawing, and
 * DrawMarkerAt and the DrawMarker overloads choose its position, size and pens. ApplyGalleryProp
 * stores the gallery properties that the pen updates read and derives the accumulation flags from
 * them and from the stacking settings.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Adornments;

using Drawing = System.Drawing;

namespace DravoTec.WinForms
{
    internal sealed partial class SeriesMarkPainter : PaintMarkBase
    {
        void UpdateBorderPen()
        {
            // Line-type galleries need a pen even when borders are off, so either condition leads
            // to a real pen; m_bBorders is refreshed here and later read by UpdateMarkerPen.
            bool needPen = (m_dwTypeProp & GalleryProp.NeedPen) != 0;
            m_bBorders = !IsFlag(AttributesFlags.NoBorders);
            Pen pen = null;

            if (needPen || m_bBorders)
            {
                // A gallery that needs a pen uses the line settings, otherwise the border
                // settings. Its color is the fill color only for line galleries without
                // UseBorderForLines.
                LineInfo item = needPen ? m_attributesThis.line : m_attributesThis.border;
                item.color = GetBorderColor(needPen && !IsFlag(AttributesFlags.UseBorderForLines));

                // A new pen is made only when the settings differ from the cached _sUsedLineInfo
                // or no pen exists yet, so repeated calls with unchanged attributes keep the
                // current pen.
                if (!item.Equals(ref _sUsedLineInfo) || (m_penBorder == null))
                {
                    pen = item.CreatePen();
                    pen.Alignment = PenAlignment.Right;
                    _sUsedLineInfo = item;
                }
            }
            else if ((m_penBorder == null) || (m_penBorder.Color.A != 0))
            {
                pen = new Pen(Color.Transparent);
            }

            // Replacing the pen disposes the previous one and raises NewPen; if nothing changed,
            // the flag stays as it was.
            if (pen != null)
            {
                if (m_penBorder != null) m_penBorder.Dispose();
                m_penBorder = pen;
                m_flags |= PaintMarkFlags.NewPen;
            }
        }

        void UpdateMarkerPen()
        {
            // Only galleries with markers keep marker pens.
            if ((m_dwTypeProp & GalleryProp.Marker) == 0)
                return;

            // The existing pen is reused when no per-point color variation is flagged, there is no
            // border effect and borders are shown, because then its color cannot have changed.
            if ((m_penMarker != null) &&
                ((m_dwMultiMask & (MultiFlag.BorderColor | MultiFlag.Color)) == 0) &&
                (m_attributesThis.borderEffect == 0) &&
                m_bBorders)
                return;

            // While detecting, the old pen is not disposed before it is replaced.
            if ((m_penMarker != null) && !m_bDetecting)
                m_penMarker.Dispose();

            // With borders hidden, the marker outline takes the fill color so it blends into the
            // marker.
            Color color = GetBorderColor(!m_bBorders);
            m_penMarker = PenFactory.CreatePen(color, (float)m_attributesThis.border.width);

            // The Raised effect gives DrawMarkerShape a white inner pen for the top and left
            // edges, which produces a bevel. In every other case the inner pen is the outline pen
            // itself, and DrawMarkerShape then skips the separate edge strokes.
            if (m_attributesThis.borderEffect == BorderEffect.Raised)
                m_penMarkerLeft = Pens.White;
            else
                m_penMarkerLeft = m_penMarker;
        }

        Color GetBorderColor(bool useFillColor)
        {
            // Monochrome, whether from the fill mode or the chart style, overrides every other
            // color choice.
            if (m_attributesThis.fillMode == FillMode.Monochrome || IsStyle(ChartStyles.Monochrome))
                return Color.Black;

            // default color is either border color or solid color
            Color color = m_attributesThis.border.color;
            // Precedence is fill color if requested, else the fill color embossed by the border
            // effect, else the plain border color.
            if (useFillColor)
                color = m_attributesThis.color;
            else if (m_attributesThis.borderEffect != 0)
                color = PenFactory.Emboss(m_attributesThis.borderEffect, m_attributesThis.color);

            return color;
        }

        public override Pen CreatePen(Line line, ElementColor fill)
        {
            // During detection, each caller gets its own copy of the border pen rather than a pen
            // built from the line.
            if (m_bDetecting)
                return PenFactory.CopyPen(m_penBorder);

            Color color = Color.Empty;
            if (IsStyle(ChartStyles.Monochrome))
                color = Color.Black;

            // Without a line, the pen is a 1-wide pen in the resolved fill color, and the
            // monochrome black is not applied to it.
            if (line == null)
                return new Pen(ResolveColor(fill, Color.Empty));

            return line.CreatePen(color);
        }

        public override Pen CreatePenWithDimming(Line line, HighlightState mode)
        {
            if (m_bDetecting)
                return PenFactory.CopyPen(m_penBorder);

            // line is dereferenced without a check, so a line is required here.
            Color penColor = line.Color;
            if (IsStyle(ChartStyles.Monochrome))
                penColor = Color.Black;

            penColor = GetHighlightColor(penColor, mode);
            Pen pen = line.CreatePen(penColor);
            // Highlighted lines are drawn one unit wider than their normal width.
            if (mode == HighlightState.Highlighted)
                pen.Width += 1f;

            return pen;
        }

        public override Pen CreateBorderPen(Color color, BorderEffect effect, out bool visible)
        {
            Pen pen;

            // Pens.Transparent is a shared stock pen, while the other branch returns a new Pen. A
            // caller that disposes the result has to tell the two apart.
            if (IsFlag(AttributesFlags.NoBorders))
            {
                pen = Pens.Transparent;
                visible = false;
                return pen;
            }

            pen = new Pen(PenFactory.Emboss(effect, color));
            visible = true;

            return pen;
        }

        public static void DrawMarkerShape(IGraphicsEx gx, int x, int y, int halfSize, MarkerShape shape, Brush brush, Pen borderPen, Pen innerBorderPen, bool mono, Font font, Drawing.Image image, Color markerColor)
        {
            // The odd size centers the marker on (x, y). For halfSize 3 and x 10, size is 7, left
            // 6 and right 13, which equals x + halfSize.
            int size = 2 * halfSize + 1;
            Brush actualBrush = mono ? Brushes.Black : brush;

            int left = x - halfSize - 1;
            int top = y - halfSize - 1;
            int right = left + size;
            int bottom = top + size;
            Point[] ps;
            string str;
            StringFormat stringF;

            // A Picture marker with no image falls back to a rectangle.
            if ((shape == MarkerShape.Picture) && (image == null))
                shape = MarkerShape.Rect;

            switch (shape)
            {
                case MarkerShape.None:
                    break;

                case MarkerShape.Rect:
                    gx.FillRectangle(actualBrush, left, top, size, size);
                    // Identical pens draw a plain outline. Otherwise the top and left edges are
                    // stroked one pixel inside with the inner pen, and the bottom and right edges
                    // with the outline pen.
                    if (innerBorderPen == borderPen)
                    {
                        gx.DrawRectangle(borderPen, left, top, size, size);
                    }
                    else
                    {
                        gx.DrawLine(innerBorderPen, left+1, top+1, left+1, bottom);
                        gx.DrawLine(innerBorderPen, left+1, top+1, right, top+1);
                        gx.DrawLine(borderPen, left, bottom, right, bottom);
                        gx.DrawLine(borderPen, right, top, right, bottom);
                    }
                    break;

                case MarkerShape.Triangle:
                    ps = new Point[3];
                    ps[0].X = x;
                    ps[0].Y = y-halfSize; //top vertex
                    ps[1].X = x-halfSize;
                    ps[1].Y = y+halfSize; //left vertex
                    ps[2].X = x+halfSize;
                    ps[2].Y = y+halfSize; //right vertex
                    gx.FillPolygon(actualBrush, ps);
                    gx.DrawPolygon(borderPen, ps);
                    if (innerBorderPen != borderPen)
                        gx.DrawLine(innerBorderPen, ps[0].X, ps[0].Y, ps[1].X, ps[1].Y);
                    break;

                case MarkerShape.InvertedTriangle:
                    ps = new Point[3];
                    ps[0].X = x;
                    ps[0].Y = y+halfSize; //bottom vertex
                    // The left vertex uses left and top, which lie one pixel beyond x - halfSize
                    // and y - halfSize.
                    ps[1].X = left;
                    ps[1].Y = top; //left vertex
                    ps[2].X = x+halfSize;
                    ps[2].Y = top; //right vertex
                    gx.FillPolygon(actualBrush, ps);
                    gx.DrawPolygon(borderPen, ps);
                    if (innerBorderPen != borderPen)
                        gx.DrawLine(innerBorderPen, left+1, top+1, ps[2].X-1, top+1);
                    break;

                case MarkerShape.Diamond:
                    ps = new Point[4];
                    ps[0].X = x;
                    ps[0].Y = y-halfSize; //top vertex
                    ps[1].X = x+halfSize;
                    ps[1].Y = y; //right vertex
                    ps[2].X = x;
                    ps[2].Y = y+halfSize; //bottom vertex
                    ps[3].X = x-halfSize;
                    ps[3].Y = y; //left vertex
                    gx.FillPolygon(actualBrush, ps);
                    gx.DrawPolygon(borderPen, ps);
                    if (innerBorderPen != borderPen)
                        gx.DrawLine(innerBorderPen, ps[0].X, ps[0].Y+1, ps[3].X+1, ps[3].Y);
                    break;

                case MarkerShape.Circle:
                    gx.FillEllipse(actualBrush, left, top, size, size);
                    gx.DrawEllipse(borderPen, left, top, size, size);
                    break;

                case MarkerShape.Marble:
                    Engine3D.DrawMarble(gx, left, top, size, size, actualBrush, borderPen, true, markerColor);
                    break;

                case MarkerShape.X:
                {
                    // The center stroke of each diagonal uses a pen made from the fill brush, and
                    // the outline pen draws the two flanking strokes. The pen is disposed at the
                    // end because it is created here.
                    Pen penLight = PenFactory.CreatePen(actualBrush);
                    gx.DrawLine(borderPen, left-1, top, right-1, bottom);
                    gx.DrawLine(penLight,  left, top, right, bottom);
                    gx.DrawLine(borderPen, left+1, top, right+1, bottom);

                    gx.DrawLine(borderPen, right-1, top, left-1, bottom);
                    gx.DrawLine(penLight, right, top, left, bottom);
                    gx.DrawLine(borderPen, right+1, top, left+1, bottom);

                    // Short horizontal caps close the ends of the three-pixel-wide diagonals at
                    // all four corners.
                    gx.DrawLine(borderPen, left-1, top, left+1, top);
                    gx.DrawLine(borderPen, left-1, bottom, left+1, bottom);
                    gx.DrawLine(borderPen, right-1, top, right+1, top);
                    gx.DrawLine(borderPen, right-1, bottom, right+1, bottom);
                    penLight.Dispose();
                }
                break;

                case MarkerShape.HorizontalLine: 
                    // Draws a one-pixel row of fill, size + 1 long, inside a border rectangle two
                    // pixels tall that encloses it.
                    gx.FillRectangle(actualBrush, left, y, size+1, 1);
                    gx.DrawRectangle(borderPen, left-1, y-1, size+2, 2);
                    break;

                case MarkerShape.VerticalLine:
                    gx.FillRectangle(actualBrush, x, top, 1, size+1);
                    gx.DrawRectangle(borderPen, x-1, top-1, 2, size+2);
                    break;

                case MarkerShape.Cross:
                    // Both border rectangles are drawn before the fills, so the fill covers the
                    // border where the bars cross.
                    gx.DrawRectangle(borderPen, left-1, y-1, size+2, 2);
                    gx.DrawRectangle(borderPen, x-1, top-1, 2, size+2);
                    gx.FillRectangle(actualBrush, left, y, size+1, 1);
                    gx.FillRectangle(actualBrush, x, top, 1, size+1);
                    break;

                case MarkerShape.Picture:
                {
                    // The image is scaled into a square starting at x - halfSize, which is one
                    // pixel right of and below the left and top used by the other shapes.
                    RectangleF r = new RectangleF(x-halfSize, y-halfSize, halfSize*2+1, halfSize*2+1);
                    gx.DrawImage(image, r);
                }
                break;

                case MarkerShape.Many:
                    // Draws a small composite of three shapes each with halfSize - 1. Only the
                    // triangle, drawn last and on top, uses the caller's brush and pen.
                    DrawMarkerShape(gx, x-1, y-1, halfSize-1, MarkerShape.Rect, Brushes.Gray, Pens.Black, innerBorderPen, mono, font, image, markerColor);
                    DrawMarkerShape(gx, x+1, y+1, halfSize-1, MarkerShape.Circle, Brushes.Gray, Pens.Black, innerBorderPen, mono, font, image, markerColor);
                    DrawMarkerShape(gx, x, y+2, halfSize-1, MarkerShape.Triangle, brush, borderPen, innerBorderPen, mono, font, image, markerColor);
                    break;

                default:
                    // A negative shape value draws a glyph. Its absolute value is the character
                    // code, drawn with the given font and centered on (x, y).
                    if ((int)shape < 0)
                    {
                        str = new String((char)Math.Abs((int)shape), 1);
                        stringF = new StringFormat();

                        stringF.Alignment = StringAlignment.Center;
                        stringF.LineAlignment = StringAlignment.Center;

                        gx.DrawString(str, font, actualBrush, x, y, stringF);

                        stringF.Dispose();
                    }
                    break;
            }
        }

        public static void DrawMarkerAt(IGraphicsEx gx, MarkerShape shape, int x, int y, int halfSize, int height, Pen pen, Brush fill, Pen border, Pen borderLeft, Font font, bool mono, Drawing.Image image, Color color)
        {
            // A nonzero height turns the marker into a filled bar halfSize * 2 wide, centered
            // vertically on y. No outline or shape is drawn.
            if (height != 0)
            {
                gx.FillRectangle(fill, x-halfSize, y-height/2, halfSize*2, height);
                return;
            }

            // When a line pen is given, the marker is drawn over a horizontal line segment, as in
            // a legend sample, and then at half size. For halfSize 6, the line runs from x - 9 to
            // x + 9 and the shape is drawn with halfSize 3.
            if ((shape != MarkerShape.Picture) && (pen != null) && ((int)shape >= 0))
            {
                gx.DrawLine(pen, x-halfSize*3/2, y, x+halfSize*3/2, y);
                halfSize /= 2;
            }

            // Checked after the line, so a None shape still gets its line segment.
            if (shape == MarkerShape.None)
                return;

            DrawMarkerShape(gx, x, y, halfSize, shape, fill, border, borderLeft, mono, font, image, color);
        }

        public static MarkerShape GetMarkerShape (int type, MarkerShape shape, FillMode fillMode)
        {
            // Many cycles through shape values 1 to 11 by series index. For example, series 12
            // gets value 2.
            if (shape == MarkerShape.Many)
                shape = (MarkerShape)(1 + type%11);

            // Marble is drawn only with fill mode 0; any other fill mode substitutes a circle.
            if ((shape == MarkerShape.Marble) && (fillMode != 0))
                shape = MarkerShape.Circle;

            return shape;
        }

        public override void DrawMarker(int xx, int yy, int zz)
        {
            // The marker size attribute is passed on as a half size, so the drawn marker is 2 *
            // size + 1 pixels across.
            DrawMarker(xx, yy, zz, (int)m_attributesThis.markerSize);
        }

        public override void DrawMarker(int xx, int yy, int zz, int size)
        {
            if (m_attributesThis.markerShape == 0)
                return;

            // Markers are not drawn while detecting.
            if (m_bDetecting)
                return;

            bool b = IsFlag(AttributesFlags.Show3D);
            Point3D p;
            // When this test point is visible, the depth is moved by m_zWidth, though zz is only
            // used when Show3D projects the point.
            if (m_engine3D.IsVisible(0, 0, 100, out p))
                zz += m_zWidth;

            // Without Show3D, xx and yy are used directly as screen coordinates.
            if (b)
            {
                Point3D position = new Point3D();
                position.x = xx;
                position.y = yy;
                position.z = zz;
                Point point = m_engine3D.Project(ref position);
                xx = point.X;
                yy = point.Y;
            }

            MarkerShape shape = GetMarkerShape(m_currentSeries, m_attributesThis.markerShape, m_attributesThis.fillMode);
            DrawMarkerShape(graphics, xx, yy, size, shape, m_brushFill, m_penMarker, m_penMarkerLeft, IsStyle(ChartStyles.Monochrome), m_markerFont, m_attributesThis.image, m_attributesThis.color);
        }

        public void DrawSeriesMarker(int xx, int yy, int halfSize, int height, bool drawPen)
        {
            MarkerShape shape = GetMarkerShape(m_currentSeries, m_attributesThis.markerShape, m_attributesThis.fillMode);
            // Despite its name, detect is true when the gallery has markers. Only then are the
            // marker pens and the monochrome style used; otherwise the border pen stands in for
            // both outline pens.
            bool detect = (m_dwTypeProp & GalleryProp.Marker) != 0;

            // The border pen is passed as the line pen only when drawPen is set, so legend-style
            // line segments are drawn only on request.
            DrawMarkerAt(graphics, shape, xx, yy, halfSize, height,
                drawPen ? m_penBorder : null,
                m_brushFill != null ? m_brushFill : Brushes.Transparent,
                detect ? m_penMarker : m_penBorder,
                detect ? m_penMarkerLeft : m_penBorder,
                m_markerFont, detect ? IsStyle(ChartStyles.Monochrome) : false, m_attributesThis.image, m_attributesThis.color);
        }

        void ApplyGalleryProp(GalleryProp dwProp)
        {
            // The pen updates read m_dwTypeProp, so it has to be set before they run.
            m_dwTypeProp = dwProp;

            m_bConnected = (m_dwTypeProp & GalleryProp.Connected) != 0;
            m_connectedMarkers = m_bConnected && ((m_dwTypeProp & GalleryProp.Marker) != 0);

            // m_nAccumulate is reset here before the flags below are added, so flags from an
            // earlier call do not carry over.
            if ((m_dwTypeProp & (GalleryProp.Stacked | GalleryProp.Percentage)) != 0)
                m_nAccumulate = ACCUMFLAG.Accumulate;
            else
                m_nAccumulate = 0;

            // A 100% stacking on either this series or all series adds replacement by percentages
            // per value. m_attributesAll is dereferenced without a null check.
            if (((m_attributesThis != null) && (m_attributesThis.stacked == Stacked.Stacked100)) ||
                (m_attributesAll.stacked == Stacked.Stacked100))
            {
                m_nAccumulate |= ACCUMFLAG.ReplacePercentage|ACCUMFLAG.PerValue;
            }
            if ((m_dwTypeProp & GalleryProp.AcumSeries) != 0)
            {
                m_nAccumulate |= ACCUMFLAG.PerSeries|ACCUMFLAG.Accumulate;
            }
            if ((m_attributesThis != null) && (m_attributesThis.stacked == Stacked.Normal))
            {
                // With normal stacking, pyramid and cone bars also accumulate per value.
                if (m_attributesThis.barShape == BarShape.Pyramid || m_attributesThis.barShape == BarShape.Cone)
                    m_nAccumulate |= ACCUMFLAG.PerValue;
            }
            // The highlighter's copy of ConnectedMarkers is kept in step only while a highlight
            // mode is active.
            if (m_modeHighlight != 0)
                m_highlight.ConnectedMarkers = m_connectedMarkers;
        }
    }
}
