/*
 * Draws text through an IGraphicsEx either as plain strings or as a small markup of nested i, b,
 * u, s and font tags, honouring a configured StringFormat, brush colour and rotation angle. The
 * public DrawString overloads may swap the brush or line alignment for one call, then reach either
 * DrawPlainString or the rich path. The rich path builds RichTextFragments, lays the measured
 * fragments out left to right from the aligned start, and releases the fragment fonts after
 * drawing. GetTextBounds places the measured text box around an anchor point by the format's
 * alignments and, when rotated, returns its four corners turned about that point.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Drawing.Text;
using System.Collections;
using System.IO;
using System.Globalization;
using System.Text;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
namespace DravoTec.WinForms.Internal {
	/// <summary>
	/// Owns one StringFormat and one SolidBrush, both disposed in Dispose, so an instance must not
	/// be used after disposal.
	/// </summary>
	public class DrawText: IDisposable {
		StringFormat format;
		System.Drawing.SolidBrush brush;
		float angle;
		bool rotateCenter;
		bool isRichText;
		/// <summary>
		/// Cached parse of the last rich text; EnsureChunks rebuilds it only when the source text
		/// differs.
		/// </summary>
		RichTextFragments richChunks;
		public DrawText(DrawText reference, System.Drawing.Color clr) {
			angle= reference.angle;
			rotateCenter= reference.rotateCenter;
			// The format is cloned so later changes here leave the reference instance untouched;
			// the rich-text cache is not copied and is built anew on first use.
			format= (StringFormat)reference.format.Clone();
			brush= new SolidBrush(clr);
			isRichText = reference.isRichText;
		}
		public DrawText(System.Drawing.Color color, StringAlignment alignment, StringAlignment lineAlignment, DrawTextStyles styles, int angle)
		{
			// The angle argument is in tenths of a degree with the opposite sign, so 900 becomes
			// -90 degrees.
			this.angle = (float)(-angle/10d);
			isRichText = ((styles & DrawTextStyles.RichText) != 0);

			// For far-aligned, unrotated text with the RightAlignBug style, a typographic format
			// is used with its NoClip, LineLimit and FitBlackBox flags cleared.
			if ((alignment == StringAlignment.Far) && ((styles & DrawTextStyles.RightAlignBug)!=0) && this.angle==0) {
				format= new System.Drawing.StringFormat(StringFormat.GenericTypographic);
				format.FormatFlags &= ~(StringFormatFlags.NoClip | StringFormatFlags.LineLimit | StringFormatFlags.FitBlackBox);
			}
			else format= new System.Drawing.StringFormat();
			format.Alignment= alignment;
			format.Trimming=System.Drawing.StringTrimming.None;

			if ((styles & DrawTextStyles.NoClipping)!=0) format.FormatFlags|=StringFormatFlags.NoClip;
			// Wrapping is allowed only when WordBreak is set and SingleLine is not; every other
			// combination sets NoWrap.
			if ((styles & DrawTextStyles.SingleLine)!=0) format.FormatFlags|=StringFormatFlags.NoWrap;
			else if ((styles & DrawTextStyles.WordBreak)==0) format.FormatFlags|=StringFormatFlags.NoWrap;
			format.LineAlignment= lineAlignment;
			brush= new System.Drawing.SolidBrush(color);
		}
		public DrawText(System.Drawing.Color color,StringAlignment alignment,StringAlignment lineAlignment): this(color, alignment, lineAlignment, DrawTextStyles.SingleLine, 0) {}
		public DrawText(System.Drawing.Color color,StringAlignment alignment,StringAlignment lineAlignment, DrawTextStyles styles): this(color, alignment, lineAlignment, styles, 0) {}
		public DrawText(System.Drawing.Color color,StringAlignment alignment,StringAlignment lineAlignment, DrawTextStyles style, int angle, bool rotateCenter): this(color, alignment, lineAlignment, style, angle) {
			this.rotateCenter = rotateCenter;
		}
		public void Dispose() {
			if (brush!=null) brush.Dispose();
			if (format!=null) format.Dispose();
			if (richChunks!=null) richChunks.ReleaseFonts();
		}
		/// <summary>
		/// An empty clrText draws with the current brush; otherwise a temporary brush is swapped in
		/// for this one call, then disposed and the original restored.
		/// </summary>
		public void DrawString(IGraphicsEx gx, System.Drawing.Font font, string s, ref System.Drawing.Rectangle r, System.Drawing.Color clrText) {
			SolidBrush brushCopy=null;
			if (!clrText.IsEmpty) {
				brushCopy = brush;
				brush = new SolidBrush(clrText);
				DrawString(gx, font, s, ref r);
				if (brushCopy!=null) {
					brush.Dispose();
					brush = brushCopy;
				}
			}
			else {
				brushCopy=null;
				DrawString(gx, font, s, ref r);
			}
		}

		/// <summary>
		/// Overrides the vertical alignment for one call and restores the previous value
		/// afterwards.
		/// </summary>
		public void DrawString(IGraphicsEx gx, System.Drawing.Font font, string s, ref System.Drawing.Rectangle r, System.Drawing.StringAlignment newlineAlignment) {
			StringAlignment oldLineAlignment=format.LineAlignment;
			format.LineAlignment = newlineAlignment;
			DrawString(gx, font, s, ref r);
			format.LineAlignment = oldLineAlignment;
		}
		public void DrawString(IGraphicsEx gx, System.Drawing.Font font, string s, System.Drawing.Point p, System.Drawing.StringAlignment newlineAlignment) {
			StringAlignment oldLineAlignment=format.LineAlignment;
			format.LineAlignment = newlineAlignment;
			DrawString(gx, font, s, p);
			format.LineAlignment = oldLineAlignment;
		}
		public void DrawString(IGraphicsEx gx, System.Drawing.Font font, string text, System.Drawing.Point pt) {
			if (isRichText && text.Length>0) {
				EnsureChunks(text, font, gx);
				System.Drawing.Rectangle bb;
				// The box starts at the anchor shifted by the alignments, and each fragment is
				// drawn rotated about pt.
				this.GetTextBounds(pt, richChunks.GetSize(), out bb);

				StringAlignment oldAlign=format.Alignment;
				// Alignment is forced to Near because every fragment is positioned explicitly by
				// its own left edge; the caller's alignment is restored after the loop.
				format.Alignment=StringAlignment.Near;
				foreach (RichTextFragments.TextFragment tf in richChunks) {
					bb.Width=tf.width;
					gx.DrawStringAngle(tf.text, tf.font, tf.brush, bb, format, angle, pt);
					bb.X += tf.width;
				}
				format.Alignment=oldAlign;
				// Fragment fonts are released and the cache dropped after each draw, so the next
				// rich draw parses again.
				richChunks.ReleaseFonts();
				richChunks=null;
			}
			else DrawPlainString(gx, font, brush, text, pt);
		}
		private void DrawPlainString(IGraphicsEx gx, Font font, Brush br, string text, Point pt) {
			if (angle!=0) {
				gx.DrawStringAngle(text, font, br, pt, format, angle);
				return;
			}
			gx.DrawString(text, font, br, pt.X, pt.Y, format);
		}
		public void DrawString(IGraphicsEx gx, System.Drawing.Font font, string text, ref Rectangle r)
		{
			// Empty text or non-rich mode takes the plain path.
			if (!isRichText || text.Length<=0)
			{
				DrawPlainString(gx, font, brush, text, r);
				return;
			}

			EnsureChunks(text, font, gx);
			Rectangle bb=r;
			Size size = richChunks.GetSize();
			bb.Width = size.Width;
			StringAlignment oldAlignment=format.Alignment;

			// Horizontal alignment is applied to the whole fragment run; for Center with r.X 10,
			// r.Right 110 and width 40, bb.X is (120-40)/2 = 40.
			switch(oldAlignment) {
				case StringAlignment.Center:
					bb.X=((r.X+r.Right) - bb.Width)/2;
					break;
				case StringAlignment.Far:
					bb.X=r.Right - bb.Width;
					break;
			}
			format.Alignment=StringAlignment.Near;
			Point rotatePoint = Point.Empty;
			// A rotation centre is used only when rotated with rotateCenter set; an empty point
			// sends fragments through DrawPlainString instead.
			if (this.angle!=0 && this.rotateCenter)
				rotatePoint = new System.Drawing.Point((r.X+r.Right)/2, (r.Y+r.Bottom)/2);
			foreach (RichTextFragments.TextFragment tf in richChunks) {
				bb.Width=tf.width;
				if (rotatePoint.IsEmpty) DrawPlainString(gx, tf.font, tf.brush, tf.text, bb);
				else gx.DrawStringAngle(tf.text, tf.font, tf.brush, bb, format, angle, rotatePoint);
				bb.X += tf.width;
			}
			format.Alignment=oldAlignment;
			richChunks.ReleaseFonts();
			richChunks=null;
		}
		private void DrawPlainString(IGraphicsEx gx, Font font, Brush br, string text, Rectangle r) {
			if (angle==0) {
				gx.DrawString(text, font, br, r, format);
				return;
			}
			if (rotateCenter) {
				Point rotatePoint = new System.Drawing.Point((r.X+r.Right)/2, (r.Y+r.Bottom)/2);
				gx.DrawStringAngle(text, font, br, r, format, angle, rotatePoint);
				return;
			}
			gx.DrawStringAngle(text, font, br, r, format, angle);
		}
		private void EnsureChunks(string text, Font font, IGraphicsEx gx) {
			if (richChunks==null) richChunks = new RichTextFragments(text, this.brush, font, gx);
			else {
				// Compared by string value; any change of text disposes the old fragment fonts
				// before reparsing with the current brush and the given font.
				if (richChunks.GetSourceText()!= text) {
					richChunks.ReleaseFonts();
					richChunks = new RichTextFragments(text, this.brush, font, gx);
				}
			}
		}
		/// <summary>
		/// Returns null when the angle is 0, leaving only boundingRectangle; otherwise returns the
		/// rectangle's four corners in order top-left, top-right, bottom-right, bottom-left,
		/// rotated by angle about pt.
		/// </summary>
		public System.Drawing.Point[] GetTextBounds(IGraphicsEx gx, System.Drawing.Font font, string text, System.Drawing.Point pt, out System.Drawing.Rectangle boundingRectangle) {
			Size szMeasured;
			if (isRichText)
			{
				EnsureChunks(text, font, gx);
				szMeasured = richChunks.GetSize();
			}
			else
			{
				szMeasured = gx.MeasureString(text, font).ToSize();
			}
		
			// Now calculate boundary rectangle
			this.GetTextBounds(pt, szMeasured, out boundingRectangle);

			if (angle==0)
				return null;

			// Rotate bounding rectangle
			Point[] boundingPolygon = new Point[]{
				new Point(boundingRectangle.Left, boundingRectangle.Top),
				new Point(boundingRectangle.Right, boundingRectangle.Top),
				new Point(boundingRectangle.Right, boundingRectangle.Bottom),
				new Point(boundingRectangle.Left, boundingRectangle.Bottom)
			};

			// Translating to pt, rotating and translating back makes the rotation pivot on the
			// anchor point rather than the origin.
			System.Drawing.Drawing2D.Matrix rot = new System.Drawing.Drawing2D.Matrix();
			rot.Translate((float)pt.X, (float)pt.Y);
			rot.Rotate(this.angle);
			rot.Translate((float)-pt.X, (float)-pt.Y);
			rot.TransformPoints(boundingPolygon);
			rot.Dispose();
			return boundingPolygon;
		}
		private void GetTextBounds(System.Drawing.Point pt, Size szMeasured, out Rectangle boundingRectangle) {
			boundingRectangle = new Rectangle(0, 0, szMeasured.Width, szMeasured.Height);
			StringAlignment lineDir = this.format.Alignment;
			switch (lineDir) {
				case StringAlignment.Near:
					boundingRectangle.X = pt.X;
					break;
				case StringAlignment.Center:
					// Integer division rounds the half-width up, so a width of 51 moves X left by
					// 26.
					boundingRectangle.X = pt.X - (szMeasured.Width+1)/2;
					break;
				case StringAlignment.Far:
					boundingRectangle.X = pt.X - szMeasured.Width;
					break;
			}
			StringAlignment lineAlign = this.format.LineAlignment;
			switch (lineAlign) {
				case StringAlignment.Far:
					boundingRectangle.Y = pt.Y - szMeasured.Height;
					break;
				case StringAlignment.Near:
					boundingRectangle.Y = pt.Y;
					break;
				case StringAlignment.Center:
					boundingRectangle.Y = pt.Y - (szMeasured.Height+1)/2;
					break;
			}
		}
		public System.Drawing.Color Color {
			get { return brush.Color; }
			// The brush is replaced only when the colour actually changes.
			set { if (brush.Color != value) { brush.Dispose(); brush = new SolidBrush(value); } }

		}
		public StringAlignment Alignment { get { return format.Alignment; } }
		public StringAlignment LineAlignment { get { return format.LineAlignment; } }
		public StringFormatFlags FormatFlags { get { return format.FormatFlags; } }
		/// <summary>
		/// Removes every tag between a '&lt;' and the next '&gt;'; if a '&lt;' has no later '&gt;',
		/// it and everything after it are dropped.
		/// </summary>
		public static string RichTextToPlainText(string text) {
			int len = text.Length;
			StringBuilder sb = new StringBuilder(len);
			for (int i=0; i<len; i++) {
				char c = text[i];
				if (c=='<') {
					int gt = text.IndexOf('>', i+1);
					if (gt<0) break;
					i = gt;
					continue;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
		public StringTrimming Trimming {
			get {
				return format.Trimming;
			}
			set {
				format.Trimming = value;
			}
		}
		/// <summary>
		/// Parses the markup into runs of text, each with the font and brush in effect at that
		/// point, along with the run's measured width and the total size.
		/// </summary>
		private class RichTextFragments: IEnumerable {
			public class TextFragment {
				public string text;
				public Brush brush;
				public Font font;
				public int width;
			}
			ArrayList rchunks;
			Size itemsSize;
			string text;
			Font startFont;
			public RichTextFragments(string xml, Brush br, Font startFont, IGraphicsEx gx) {
				// Wrapping in a root element lets a fragment with several top-level nodes or bare
				// text parse as one XML document.
				string tmp = "<a>"+xml+"</a>";
				XmlTextReader r = new XmlTextReader(new System.IO.StringReader(tmp));
				Stack brushStack = new Stack(), fontStack = new Stack();
				this.startFont = startFont;
				text = xml;
				rchunks = new ArrayList();
				itemsSize = new Size(0,0);
				CultureInfo ci = CultureInfo.InvariantCulture;
				try {
					while (r.Read()) {
						r.MoveToContent();
						string nm = r.Name.ToLower(ci);
						// Element nodes have non-empty names; this loop consumes start and end
						// tags, adjusting font and brush, until the reader reaches a text node.
						while (nm.Length != 0) {
							if (!r.IsEmptyElement) {
								switch (nm) {
									case "i":
										DoFont(r, fontStack, ref startFont, FontStyle.Italic);
										break;
									case "b":
										DoFont(r, fontStack, ref startFont, FontStyle.Bold);
										break;
									case "u":
										DoFont(r, fontStack, ref startFont, FontStyle.Underline);
										break;
									case "s":
										DoFont(r, fontStack, ref startFont, FontStyle.Strikeout);
										break;
									case "font":
										if (!r.IsStartElement()) {
											// A closing font tag restores the font and brush saved
											// when its opening tag was read.
											startFont = (Font)fontStack.Pop();
											br = (Brush)brushStack.Pop();
											break;
										}
										string c = r.GetAttribute("color");
										brushStack.Push(br);
										fontStack.Push(startFont);
										if (c != null) try {
											Color color = AdornmentPainter.RGBColor(c);
											br = new SolidBrush(color);
										} catch (XmlException) { }
										string face = r.GetAttribute("face");
										// A face keeps the current point size and style.
										if (face != null) startFont = new Font(face, startFont.SizeInPoints, startFont.Style);
										break;
								}
							}
							r.Read();
							r.MoveToContent();
							nm = r.Name.ToLower(ci);
						}
						TextFragment tc = new TextFragment();
						tc.text = r.Value;
						tc.font = startFont;
						tc.brush = br;
						Size sz = MeasureString(gx.Graphics, tc.text, startFont);
						tc.width = sz.Width;
						rchunks.Add(tc);
						itemsSize.Width += tc.width;
						if (sz.Height > itemsSize.Height) itemsSize.Height = sz.Height;
					}
				} catch (XmlException) { }
				finally {
					r.Close();
				}
			}
			public void ReleaseFonts() {
				if (rchunks==null) return;
				foreach (TextFragment tc in rchunks) {
					// The caller's original font is kept; every font created for a nested style or
					// face is disposed.
					if (tc.font!=startFont) tc.font.Dispose();
				}
				rchunks = null;
			}
			/// <summary>
			/// On a start tag the current font is pushed and replaced by one adding the style; on
			/// an end tag the saved font is popped back.
			/// </summary>
			static void DoFont(XmlTextReader r, Stack fontStack, ref Font startFont, FontStyle fontstyle) {
				if (r.IsStartElement()) {
					fontStack.Push(startFont);
					startFont = new Font(startFont, startFont.Style | fontstyle);
				}
				else startFont = (Font)fontStack.Pop();
			}
			static System.Drawing.Size MeasureString(Graphics g, String s, Font font) {
				if (s.Length==0) return System.Drawing.Size.Empty;
				System.Drawing.StringFormat stringFormat = new System.Drawing.StringFormat();
				stringFormat.Trimming = System.Drawing.StringTrimming.None;
				System.Drawing.RectangleF layoutRect = new System.Drawing.RectangleF(0, 0, 1000, 1000);
				System.Drawing.CharacterRange[] charRange = new System.Drawing.CharacterRange[] { new System.Drawing.CharacterRange(0, s.Length) };
				System.Drawing.Region[] region = new System.Drawing.Region[1];
				stringFormat.SetMeasurableCharacterRanges(charRange);
				region = g.MeasureCharacterRanges(s, font, layoutRect, stringFormat);
				layoutRect = region[0].GetBounds(g);
				// Bounds are measured in a 1000 by 1000 layout box; adding 1 and truncating turns
				// a right edge of 42.3 into a width of 43.
				return new System.Drawing.Size((int) (layoutRect.Right + 1.0f), (int) (layoutRect.Bottom + 1.0f));
			}
			public Size GetSize() { return itemsSize; }
			public string GetSourceText() { return text; }
			IEnumerator IEnumerable.GetEnumerator() { return rchunks.GetEnumerator(); }
		}
	}
}
