using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Static helpers shared by the painters, adornments and editors: colour rules, pens, geometry, persistence of
	/// flags, dates, fonts, resources and a few drawing routines.
	/// </summary>
	/// <remarks>
	/// The one-letter members are the short forms some callers use; where a named member does the same, the short form calls it.
	/// </remarks>
	internal static class AdornmentPainter
	{
		#region Types
		/// <summary>
		/// How an image is laid out in a rectangle (<see cref="a(IGraphicsEx, ref Rectangle, Image, de, Color, float)"/>).
		/// </summary>
		internal enum de
		{
			/// <summary>Stretched over the whole rectangle.</summary>
			a,
			/// <summary>Repeated from the top left corner.</summary>
			b,
			/// <summary>Natural size, centered.</summary>
			c,
			/// <summary>Natural size, at the top left corner.</summary>
			d,
			/// <summary>Centered, shrunk (keeping its proportions) when it does not fit.</summary>
			e
		}
		#endregion

		#region Constants
		// Share of white or black mixed into a colour by the colour rules, in percent
		const int LighterPercent = 40;
		const int DarkerPercent = 30;
		const int LightestPercent = 70;
		const int DarkestPercent = 55;

		// Clipboard formats of the Win32 clipboard (CF_BITMAP, CF_ENHMETAFILE)
		const int ClipboardBitmap = 2;
		const int ClipboardEnhancedMetafile = 14;

		// Swatches drawn by DrawPalette / DrawPaletteName
		const int PaletteSwatches = 16;
		const int PaletteNameSwatches = 4;

		static readonly bool runningOnMono = Type.GetType("Mono.Runtime") != null;
		#endregion

		#region Colors
		/// <summary>
		/// Returns <paramref name="color"/> with the alpha component <paramref name="alpha"/>.
		/// </summary>
		public static Color ApplyAlpha(byte alpha, Color color)
		{
			return Color.FromArgb(alpha, color);
		}

		public static Color a(int alpha, Color color)
		{
			return ApplyAlpha((byte)Clamp(alpha), color);
		}

		/// <summary>
		/// Builds a colour from components computed by the caller; components out of 0..255 are clamped.
		/// </summary>
		public static Color MakeColor(int alpha, int red, int green, int blue)
		{
			return Color.FromArgb(Clamp(alpha), Clamp(red), Clamp(green), Clamp(blue));
		}

		public static Color a(int alpha, int red, int green, int blue)
		{
			return MakeColor(alpha, red, green, blue);
		}

		static int Clamp(int value)
		{
			return Math.Max(0, Math.Min(255, value));
		}

		/// <summary>
		/// Mixes <paramref name="percent"/> percent of <paramref name="target"/> into <paramref name="color"/>, keeping its alpha.
		/// </summary>
		static Color Mix(Color color, Color target, int percent)
		{
			return Color.FromArgb(color.A,
				color.R + (target.R - color.R) * percent / 100,
				color.G + (target.G - color.G) * percent / 100,
				color.B + (target.B - color.B) * percent / 100);
		}

		static bool IsDark(Color color)
		{
			return (color.R * 299 + color.G * 587 + color.B * 114) / 1000 < 128;
		}

		/// <summary>
		/// Returns a lighter and a darker shade of <paramref name="color"/> (faces lit and in shadow).
		/// </summary>
		public static void GetLighterAndDarkerColors(Color color, out Color lighter, out Color darker)
		{
			lighter = Mix(color, Color.White, LighterPercent);
			darker = Mix(color, Color.Black, DarkerPercent);
		}

		/// <summary>
		/// Returns the lighter and darker shades of <paramref name="color"/>, then a deeper shadow and a highlight.
		/// </summary>
		public static void GetLighterAndDarkerColors(Color color, out Color lighter, out Color darker, out Color darkest, out Color lightest)
		{
			GetLighterAndDarkerColors(color, out lighter, out darker);
			darkest = Mix(color, Color.Black, DarkestPercent);
			lightest = Mix(color, Color.White, LightestPercent);
		}

		/// <summary>
		/// Returns the light and the dark shade used for the 3D edges of an area of colour <paramref name="color"/>.
		/// </summary>
		public static void GetShadeColors(Color color, out Color light, out Color dark)
		{
			GetLighterAndDarkerColors(color, out light, out dark);
		}

		/// <summary>
		/// Colour of a border or of an alternate colour, drawn with <paramref name="effect"/> for an element of colour <paramref name="color"/>.
		/// </summary>
		/// <remarks>
		/// <see cref="BorderEffect.None"/> keeps the colour; <see cref="BorderEffect.Light"/> lightens it;
		/// <see cref="BorderEffect.Dark"/> and <see cref="BorderEffect.Raised"/> darken it; <see cref="BorderEffect.Shadow"/>
		/// darkens it more; <see cref="BorderEffect.Opposite"/> lightens a dark colour and darkens a light one.
		/// </remarks>
		public static Color GetEffectColor(BorderEffect effect, Color color)
		{
			switch (effect)
			{
				case BorderEffect.Light:
					return Mix(color, Color.White, LighterPercent);
				case BorderEffect.Dark:
				case BorderEffect.Raised:
					return Mix(color, Color.Black, DarkerPercent);
				case BorderEffect.Shadow:
					return Mix(color, Color.Black, DarkestPercent);
				case BorderEffect.Opposite:
					return IsDark(color) ? Mix(color, Color.White, LighterPercent) : Mix(color, Color.Black, DarkerPercent);
			}
			return color;
		}

		public static Color ModifyColor(BorderEffect effect, Color color)
		{
			return GetEffectColor(effect, color);
		}

		/// <summary>
		/// Colour given by the effect opposite to <paramref name="effect"/> (light for dark and dark for light;
		/// the other effects are their own opposite).
		/// </summary>
		public static Color GetOpposite(BorderEffect effect, Color color)
		{
			if (effect == BorderEffect.Light)
				effect = BorderEffect.Dark;
			else if (effect == BorderEffect.Dark)
				effect = BorderEffect.Light;
			return GetEffectColor(effect, color);
		}

		/// <summary>
		/// Parses a colour written as a name ("Red", "Control"), as "#RRGGBB" / "#AARRGGBB" or as bare hexadecimal digits.
		/// </summary>
		/// <returns>The colour, or <see cref="Color.Empty"/> when the text is none of these.</returns>
		public static Color RGBColor(string text)
		{
			if (text == null)
				return Color.Empty;
			text = text.Trim();
			if (text.Length == 0)
				return Color.Empty;

			string hex;
			if (text[0] == '#')
				hex = text.Substring(1);
			else if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				hex = text.Substring(2);
			else
			{
				Color named = Color.FromName(text);
				if (named.IsKnownColor)
					return named;
				hex = text;
			}

			int value;
			if ((hex.Length == 6 || hex.Length == 8) && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
				return (hex.Length == 6) ? Color.FromArgb(255, Color.FromArgb(value)) : Color.FromArgb(value);
			return Color.Empty;
		}
		#endregion

		#region Pens
		/// <summary>
		/// Creates a one pixel pen that paints like <paramref name="brush"/>.
		/// </summary>
		public static Pen CreatePen(Brush brush)
		{
			SolidBrush solid = brush as SolidBrush;
			if (solid != null)
				return new Pen(solid.Color);
			return new Pen(brush);
		}

		public static Pen CreatePen(Color color, float width)
		{
			return new Pen(color, width);
		}

		/// <summary>
		/// Returns a copy of <paramref name="pen"/> the caller owns (<see langword="null"/> for <see langword="null"/>).
		/// </summary>
		public static Pen CopyPen(Pen pen)
		{
			return (pen == null) ? null : (Pen)pen.Clone();
		}

		/// <summary>
		/// Copy of <paramref name="pen"/> (width, dashes, caps) in the border colour <paramref name="effect"/> gives to <paramref name="color"/>.
		/// </summary>
		public static Pen CreateBorderPen(Pen pen, Color color, BorderEffect effect)
		{
			Pen border = (Pen)pen.Clone();
			border.Color = GetEffectColor(effect, color);
			return border;
		}

		public static bool IsSolidPen(Pen pen)
		{
			return pen.DashStyle == DashStyle.Solid;
		}
		#endregion

		#region Numbers and geometry
		public static void Swap(ref int a, ref int b)
		{
			int t = a;
			a = b;
			b = t;
		}

		public static void Swap(ref double a, ref double b)
		{
			double t = a;
			a = b;
			b = t;
		}

		/// <summary>
		/// <paramref name="number"/> * <paramref name="numerator"/> / <paramref name="denominator"/> with a 64 bit product,
		/// rounded half away from zero; -1 when <paramref name="denominator"/> is 0 (as the Win32 MulDiv).
		/// </summary>
		public static int MulDiv(int number, int numerator, int denominator)
		{
			if (denominator == 0)
				return -1;
			long product = (long)number * numerator;
			long divisor = Math.Abs((long)denominator);
			long quotient = (Math.Abs(product) + divisor / 2) / divisor;
			return (int)(((product < 0) != (denominator < 0)) ? -quotient : quotient);
		}

		/// <summary>
		/// Logarithm of <paramref name="value"/> in base <paramref name="logBase"/>.
		/// </summary>
		public static double Log(double value, double logBase)
		{
			return Math.Log(value, logBase);
		}

		/// <summary>
		/// <paramref name="value"/> brought into [<paramref name="min"/>, <paramref name="max"/>].
		/// </summary>
		public static double Range(double value, double min, double max)
		{
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		/// <summary>
		/// Turns <paramref name="rect"/> a quarter of a turn around its center (width and height are exchanged).
		/// </summary>
		public static void RotateRect(ref Rectangle rect)
		{
			int x = rect.X + (rect.Width - rect.Height) / 2;
			int y = rect.Y + (rect.Height - rect.Width) / 2;
			rect = new Rectangle(x, y, rect.Height, rect.Width);
		}

		public static void Transpose(ref Rectangle rect)
		{
			RotateRect(ref rect);
		}

		public static void RotateSize(ref Size size)
		{
			size = new Size(size.Height, size.Width);
		}

		public static void Transpose(ref Size size)
		{
			RotateSize(ref size);
		}

		/// <summary>
		/// Places a box of <paramref name="size"/> in <paramref name="rect"/> as text aligned with <paramref name="alignment"/>
		/// (horizontally) and <paramref name="lineAlignment"/> (vertically) is placed.
		/// </summary>
		/// <param name="vertical">The text runs from bottom to top, so the vertical alignment starts at the bottom.</param>
		/// <param name="clip">The box is cut to <paramref name="rect"/>.</param>
		public static Rectangle RectTranslate(ref Rectangle rect, ref Size size, StringAlignment alignment, StringAlignment lineAlignment, bool vertical, bool clip)
		{
			if (vertical)
				lineAlignment = Mirror(lineAlignment);
			Rectangle box = new Rectangle(AlignedStart(rect.X, rect.Width, size.Width, alignment),
				AlignedStart(rect.Y, rect.Height, size.Height, lineAlignment), size.Width, size.Height);
			if (clip)
				box.Intersect(rect);
			return box;
		}

		static StringAlignment Mirror(StringAlignment alignment)
		{
			if (alignment == StringAlignment.Near)
				return StringAlignment.Far;
			if (alignment == StringAlignment.Far)
				return StringAlignment.Near;
			return alignment;
		}

		static int AlignedStart(int start, int length, int size, StringAlignment alignment)
		{
			switch (alignment)
			{
				case StringAlignment.Center:
					return start + (length - size) / 2;
				case StringAlignment.Far:
					return start + length - size;
			}
			return start;
		}

		/// <summary>
		/// Center and radii of the ellipse inscribed in <paramref name="rect"/>; with <paramref name="circle"/>
		/// both radii are the smaller one and <paramref name="rect"/> becomes the square around the circle.
		/// </summary>
		public static void GetInscribedEllipse(ref Rectangle rect, out int centerX, out int centerY, out int radiusX, out int radiusY, bool circle)
		{
			centerX = rect.X + rect.Width / 2;
			centerY = rect.Y + rect.Height / 2;
			radiusX = rect.Width / 2;
			radiusY = rect.Height / 2;
			if (circle)
			{
				radiusX = radiusY = Math.Min(radiusX, radiusY);
				rect = new Rectangle(centerX - radiusX, centerY - radiusY, radiusX * 2, radiusY * 2);
			}
		}

		/// <summary>
		/// The area left inside <paramref name="rect"/> once the axes took their margins (never of negative size).
		/// </summary>
		public static void CalcInnerRect(out Rectangle inner, ref Rectangle rect)
		{
			inner = new Rectangle(rect.X, rect.Y, Math.Max(0, rect.Width), Math.Max(0, rect.Height));
		}

		/// <summary>
		/// Takes a margin of <paramref name="size"/> pixels off the sides of <paramref name="rect"/> named by
		/// <paramref name="sides"/> (<see cref="RepaintFlags.LeftMargin"/>, <see cref="RepaintFlags.TopMargin"/>,
		/// <see cref="RepaintFlags.RightMargin"/>, <see cref="RepaintFlags.BottomMargin"/>).
		/// </summary>
		public static void RemoveMargin(ref Rectangle rect, RepaintFlags sides, int size)
		{
			if ((sides & RepaintFlags.LeftMargin) != 0)
			{
				rect.X += size;
				rect.Width -= size;
			}
			if ((sides & RepaintFlags.TopMargin) != 0)
			{
				rect.Y += size;
				rect.Height -= size;
			}
			if ((sides & RepaintFlags.RightMargin) != 0)
				rect.Width -= size;
			if ((sides & RepaintFlags.BottomMargin) != 0)
				rect.Height -= size;
		}

		/// <summary>
		/// Splits the band between <paramref name="outer"/> and <paramref name="inner"/> into the areas of the titles,
		/// one per <see cref="DockArea"/> (indexed by its value).
		/// </summary>
		/// <param name="outer">Area of the bar.</param>
		/// <param name="inner">Area left to the contents; it is brought inside <paramref name="outer"/>.</param>
		/// <param name="flags">1: the left and right titles take the whole height (the top and bottom ones then end at the
		/// sides of <paramref name="inner"/>); 0: the top and bottom titles take the whole width.</param>
		public static Rectangle[] LayoutTitles(ref Rectangle outer, ref Rectangle inner, int flags)
		{
			inner.Intersect(outer);
			int count = 1 + Math.Max(Math.Max((int)DockArea.Left, (int)DockArea.Right), Math.Max((int)DockArea.Top, (int)DockArea.Bottom));
			Rectangle[] rects = new Rectangle[count];
			bool fullSides = (flags & 1) != 0;
			int left = fullSides ? inner.Left : outer.Left;
			int right = fullSides ? inner.Right : outer.Right;
			int top = fullSides ? outer.Top : inner.Top;
			int bottom = fullSides ? outer.Bottom : inner.Bottom;
			rects[(int)DockArea.Top] = Rectangle.FromLTRB(left, outer.Top, right, inner.Top);
			rects[(int)DockArea.Bottom] = Rectangle.FromLTRB(left, inner.Bottom, right, outer.Bottom);
			rects[(int)DockArea.Left] = Rectangle.FromLTRB(outer.Left, top, inner.Left, bottom);
			rects[(int)DockArea.Right] = Rectangle.FromLTRB(inner.Right, top, outer.Right, bottom);
			return rects;
		}

		public static bool IsVertical(DockArea dock)
		{
			return dock == DockArea.Left || dock == DockArea.Right;
		}

		public static bool IsHorizontalDock(DockArea dock)
		{
			return dock == DockArea.Top || dock == DockArea.Bottom;
		}
		#endregion

		#region Persistence
		/// <summary>
		/// Reads or writes the bit <paramref name="mask"/> of <paramref name="flags"/> as the boolean property <paramref name="name"/>.
		/// </summary>
		/// <param name="defaultValue">Value of the property when it is not written.</param>
		/// <param name="setMeansTrue"><see langword="true"/> when the property is true with the bit set,
		/// <see langword="false"/> when the bit says the contrary (HideText for ShowText).</param>
		/// <returns><paramref name="flags"/> with the bit as read.</returns>
		public static uint SerializeFlags(IPersistBase persist, string name, uint flags, uint mask, bool defaultValue, bool setMeansTrue)
		{
			bool value = ((flags & mask) != 0) == setMeansTrue;
			persist.Serialize(name, ref value, defaultValue);
			if (value == setMeansTrue)
				return flags | mask;
			return flags & ~mask;
		}

		public static uint SerializeFlag(IPersistBase persist, string name, uint flags, uint mask, bool defaultValue, bool setMeansTrue)
		{
			return SerializeFlags(persist, name, flags, mask, defaultValue, setMeansTrue);
		}

		public static uint ApplyStyle(IPersistBase persist, string name, uint flags, uint mask, bool defaultValue, bool setMeansTrue)
		{
			return SerializeFlags(persist, name, flags, mask, defaultValue, setMeansTrue);
		}

		/// <summary>
		/// Reads a persisted boolean: "true"/"false" (any case), "yes"/"on", or a number (true when not 0).
		/// </summary>
		public static void ParseBoolean(string text, out bool value)
		{
			text = text.Trim();
			if (bool.TryParse(text, out value))
				return;
			int number;
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				value = number != 0;
			else
				value = string.Compare(text, "yes", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(text, "on", StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>
		/// Reads a persisted point: the first two integers of the text ("{X=10,Y=-4}", "10, -4").
		/// </summary>
		public static Point ParsePoint(string text)
		{
			int[] values = new int[2];
			int count = 0;
			int i = 0;
			while (i < text.Length && count < 2)
			{
				if (char.IsDigit(text[i]) || (text[i] == '-' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
				{
					int start = i++;
					while (i < text.Length && char.IsDigit(text[i]))
						i++;
					values[count++] = int.Parse(text.Substring(start, i - start), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
				}
				else
					i++;
			}
			if (count < 2)
				throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a point.", text));
			return new Point(values[0], values[1]);
		}

		/// <summary>
		/// Encodes a text put in a tooltip, an HTML fragment or a URL, as <paramref name="flags"/> ask.
		/// </summary>
		/// <remarks>
		/// <see cref="GetInfoStringFlag.Url"/> escapes the text as URL data; otherwise <see cref="GetInfoStringFlag.EncodeTag"/>
		/// escapes &lt; and &gt;, <see cref="GetInfoStringFlag.EncodeChar"/> escapes &amp;, quotes and characters out of ASCII,
		/// <see cref="GetInfoStringFlag.EncodeWhite"/> turns spaces into &amp;nbsp; and <see cref="GetInfoStringFlag.EncodeNewLine"/>
		/// turns line breaks into &lt;br&gt; (into &amp;#10; with <see cref="GetInfoStringFlag.Title"/>).
		/// </remarks>
		public static string EncodeInfoString(CultureInfo culture, string text, GetInfoStringFlag flags)
		{
			if ((flags & GetInfoStringFlag.Url) != 0)
				return Uri.EscapeDataString(text);

			bool newLines = (flags & GetInfoStringFlag.EncodeNewLine) != 0;
			bool white = (flags & GetInfoStringFlag.EncodeWhite) != 0;
			bool chars = (flags & GetInfoStringFlag.EncodeChar) != 0;
			bool tags = (flags & GetInfoStringFlag.EncodeTag) != 0;
			StringBuilder sb = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (newLines && (c == '\r' || c == '\n'))
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
						i++;
					sb.Append(((flags & GetInfoStringFlag.Title) != 0) ? "&#10;" : "<br>");
				}
				else if (white && c == ' ')
					sb.Append("&nbsp;");
				else if (tags && c == '<')
					sb.Append("&lt;");
				else if (tags && c == '>')
					sb.Append("&gt;");
				else if (chars && c == '&')
					sb.Append("&amp;");
				else if (chars && c == '"')
					sb.Append("&quot;");
				else if (chars && c == '\'')
					sb.Append("&#39;");
				else if (chars && c > 127)
					sb.AppendFormat(culture, "&#{0};", (int)c);
				else
					sb.Append(c);
			}
			return sb.ToString();
		}
		#endregion

		#region Dates
		/// <summary>
		/// OLE automation date (days since 30 December 1899) of <paramref name="date"/>: the value the axes use for dates.
		/// </summary>
		public static double MakeDateTime(DateTime date)
		{
			return date.ToOADate();
		}

		/// <summary>
		/// Date of the OLE automation date <paramref name="value"/>.
		/// </summary>
		public static DateTime DoubleToDate(double value)
		{
			return DateTime.FromOADate(value);
		}
		#endregion

		#region Fonts
		/// <summary>
		/// Lets the user pick a font, starting from <paramref name="font"/>.
		/// </summary>
		/// <param name="changed">Set to <see langword="true"/> when a font was picked, to <see langword="false"/> when the
		/// dialog is cancelled (nothing to repaint).</param>
		/// <returns>The picked font, or <paramref name="font"/> when the dialog is cancelled.</returns>
		public static Font ShowFontDialog(Font font, ref bool changed)
		{
			using (FontDialog dialog = new FontDialog())
			{
				dialog.Font = font;
				changed = dialog.ShowDialog() == DialogResult.OK;
				return changed ? dialog.Font : font;
			}
		}

		public static Font ChooseFont(Font font, ref bool changed)
		{
			return ShowFontDialog(font, ref changed);
		}

		public static Font EditFont(Font font, ref bool changed)
		{
			return ShowFontDialog(font, ref changed);
		}

		public static Font SelectFont(Font font, ref bool changed)
		{
			return ShowFontDialog(font, ref changed);
		}

		/// <summary>
		/// Font used when no font is set (shared: callers never dispose it).
		/// </summary>
		public static Font GetDefaultFont()
		{
			return Control.DefaultFont;
		}
		#endregion

		#region Disposing
		/// <summary>
		/// Lets go of <paramref name="font"/>: it is disposed when <paramref name="owned"/> (the caller created it)
		/// and the reference is cleared.
		/// </summary>
		public static void Dispose(ref Font font, bool owned)
		{
			if (owned && font != null)
				font.Dispose();
			font = null;
		}

		public static void DisposeObject(ref Font font, bool owned)
		{
			Dispose(ref font, owned);
		}

		/// <summary>
		/// Disposes <paramref name="obj"/> when it is disposable.
		/// </summary>
		public static void DisposeObject(object obj)
		{
			IDisposable disposable = obj as IDisposable;
			if (disposable != null)
				disposable.Dispose();
		}

		public static void a(ContainerControl container)
		{
			DisposeObject(container);
		}
		#endregion

		#region Environment and resources
		/// <summary>
		/// <see langword="true"/> when running under Mono.
		/// </summary>
		public static bool IsMono()
		{
			return runningOnMono;
		}

		public static bool IsNullOrEmpty(string text)
		{
			return string.IsNullOrEmpty(text);
		}

		public static bool c(string text)
		{
			return IsNullOrEmpty(text);
		}

		/// <summary>
		/// Version of this assembly.
		/// </summary>
		public static Version a()
		{
			return typeof(AdornmentPainter).Assembly.GetName().Version;
		}

		/// <summary>
		/// Resource <paramref name="name"/> of <paramref name="resources"/>; a stream is returned as its bytes.
		/// </summary>
		public static object LoadFromResources(ResourceSet resources, string name, bool ignoreCase)
		{
			object value = resources.GetObject(name, ignoreCase);
			Stream stream = value as Stream;
			if (stream == null)
				return value;
			if (stream.CanSeek)
				stream.Position = 0;
			MemoryStream bytes = new MemoryStream();
			byte[] buffer = new byte[4096];
			int read;
			while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
				bytes.Write(buffer, 0, read);
			return bytes.ToArray();
		}

		/// <summary>
		/// Puts the data behind a Win32 clipboard handle on the clipboard: an enhanced metafile (format 14, the handle is
		/// then owned by the clipboard data) or a bitmap (format 2).
		/// </summary>
		public static void SetClipboardData(Chart chart, int format, IntPtr handle)
		{
			if (chart.InvokeRequired)
			{
				chart.Invoke(new MethodInvoker(delegate { SetClipboardData(chart, format, handle); }));
				return;
			}
			DataObject data;
			switch (format)
			{
				case ClipboardEnhancedMetafile:
					data = new DataObject(DataFormats.EnhancedMetafile, new System.Drawing.Imaging.Metafile(handle, true));
					break;
				case ClipboardBitmap:
					data = new DataObject(DataFormats.Bitmap, Image.FromHbitmap(handle));
					break;
				default:
					throw new ArgumentOutOfRangeException("format", format, "Clipboard format not supported");
			}
			Clipboard.SetDataObject(data, true);
		}
		#endregion

		#region Combo boxes and owner drawn items
		/// <summary>
		/// Fills <paramref name="combo"/> with the values of the enumeration <paramref name="enumType"/>.
		/// </summary>
		public static void FillWithEnumValues(ComboBox combo, Type enumType)
		{
			combo.Items.Clear();
			foreach (object value in Enum.GetValues(enumType))
				combo.Items.Add(value);
		}

		/// <summary>
		/// Fills <paramref name="combo"/> with the integers <paramref name="first"/> to <paramref name="last"/>.
		/// </summary>
		public static void FillWithNumbers(ComboBox combo, int first, int last)
		{
			combo.Items.Clear();
			for (int i = first; i <= last; i++)
				combo.Items.Add(i);
		}

		/// <summary>
		/// Fills <paramref name="combo"/> with the <paramref name="count"/> strings of the chart string table whose keys are
		/// <paramref name="keyFormat"/> formatted with 0, 1, ...
		/// </summary>
		public static void FillFromStringTable(ComboBox combo, IAmbient ambient, string keyFormat, int count)
		{
			combo.Items.Clear();
			for (int i = 0; i < count; i++)
				combo.Items.Add(ambient.GetStringFromTable(string.Format(CultureInfo.InvariantCulture, keyFormat, i)));
		}

		/// <summary>
		/// Arguments to paint command <paramref name="index"/> in the list item of <paramref name="e"/> (its index is the sub-index).
		/// </summary>
		public static DrawItemCmdEventArgs CreateDrawItemArgs(DrawItemEventArgs e, Font font, int index)
		{
			DrawItemCmdState state = DrawItemCmdState.None;
			DrawItemState itemState = e.State;
			if ((itemState & DrawItemState.Selected) != 0)
				state |= DrawItemCmdState.Selected;
			if ((itemState & DrawItemState.Grayed) != 0)
				state |= DrawItemCmdState.Grayed;
			if ((itemState & DrawItemState.Disabled) != 0)
				state |= DrawItemCmdState.Disabled;
			if ((itemState & DrawItemState.Checked) != 0)
				state |= DrawItemCmdState.Checked;
			if ((itemState & DrawItemState.Focus) != 0)
				state |= DrawItemCmdState.Focus;
			if ((itemState & DrawItemState.Default) != 0)
				state |= DrawItemCmdState.Default;
			if ((itemState & DrawItemState.ComboBoxEdit) != 0)
				state |= DrawItemCmdState.ComboBoxEdit;
			return new DrawItemCmdEventArgs(e.Graphics, (font != null) ? font : e.Font, e.Bounds, index, state, e.Index, 0);
		}

		/// <summary>
		/// Arguments to measure command <paramref name="index"/> for the list item of <paramref name="e"/>.
		/// </summary>
		public static MeasureItemCmdEventArgs CreateMeasureItemArgs(MeasureItemEventArgs e, Font font, int index, int subIndex)
		{
			MeasureItemCmdEventArgs args = new MeasureItemCmdEventArgs(e.Graphics, (font != null) ? font : GetDefaultFont(), index, subIndex);
			args.ItemWidth = e.ItemWidth;
			args.ItemHeight = e.ItemHeight;
			return args;
		}
		#endregion

		#region Painting
		/// <summary>
		/// Paints the background <paramref name="rect"/>: with <paramref name="adornment"/> when there is one,
		/// else filled with <paramref name="color"/> (nothing for a transparent colour).
		/// </summary>
		public static void FillRectangle(ref PaintInfo paintInfo, ref Rectangle rect, IAdornment adornment, Color color)
		{
			if (adornment != null)
			{
				paintInfo.adornmentInfo.clrBack = color;
				adornment.Draw(AdornmentItem.Background, paintInfo.gx, ref rect, ref paintInfo.adornmentInfo, ref paintInfo);
				return;
			}
			if (color.A == 0)
				return;
			using (SolidBrush brush = new SolidBrush(color))
				paintInfo.gx.FillRectangle(brush, rect);
		}

		/// <summary>
		/// Paints the background <paramref name="rect"/> of an element drawn straight on <paramref name="gx"/>.
		/// </summary>
		public static void PaintBackground(IGraphicsEx gx, ref Rectangle rect, IAdornment adornment, Color color)
		{
			PaintInfo paintInfo = new PaintInfo();
			paintInfo.gx = gx;
			paintInfo.r = rect;
			paintInfo.paintBar = PaintBar.Background;
			FillRectangle(ref paintInfo, ref rect, adornment, color);
		}

		/// <summary>
		/// Draws <paramref name="image"/> in <paramref name="rect"/> laid out as <paramref name="layout"/> says, with the
		/// given <paramref name="opacity"/> (0 to 1) over the background colour <paramref name="back"/>.
		/// </summary>
		/// <remarks>
		/// On an opaque background the image is mixed with <paramref name="back"/>; otherwise it is drawn with an alpha of
		/// <paramref name="opacity"/>. <paramref name="rect"/> receives the area the image covers.
		/// </remarks>
		public static void a(IGraphicsEx gx, ref Rectangle rect, Image image, de layout, Color back, float opacity)
		{
			if (image == null || opacity <= 0 || rect.Width <= 0 || rect.Height <= 0)
				return;
			opacity = Math.Min(opacity, 1f);

			Size size = image.Size;
			Rectangle dest = rect;
			switch (layout)
			{
				case de.c:
					dest = new Rectangle(rect.X + (rect.Width - size.Width) / 2, rect.Y + (rect.Height - size.Height) / 2, size.Width, size.Height);
					break;
				case de.d:
					dest = new Rectangle(rect.Location, size);
					break;
				case de.e:
					float scale = Math.Min(1f, Math.Min((float)rect.Width / size.Width, (float)rect.Height / size.Height));
					int width = (int)(size.Width * scale);
					int height = (int)(size.Height * scale);
					dest = new Rectangle(rect.X + (rect.Width - width) / 2, rect.Y + (rect.Height - height) / 2, width, height);
					break;
			}

			ColorMatrix matrix = new ColorMatrix();
			if (back.A == 255)
			{
				float rest = 1f - opacity;
				matrix.Matrix00 = matrix.Matrix11 = matrix.Matrix22 = opacity;
				matrix.Matrix40 = back.R / 255f * rest;
				matrix.Matrix41 = back.G / 255f * rest;
				matrix.Matrix42 = back.B / 255f * rest;
			}
			else
				matrix.Matrix33 = opacity;

			using (ImageAttributes attributes = new ImageAttributes())
			{
				attributes.SetColorMatrix(matrix);
				if (layout == de.b)
				{
					attributes.SetWrapMode(WrapMode.Tile);
					gx.DrawImage(image, dest, 0, 0, dest.Width, dest.Height, GraphicsUnit.Pixel, attributes);
				}
				else
					gx.DrawImage(image, dest, 0, 0, size.Width, size.Height, GraphicsUnit.Pixel, attributes);
			}
			rect = dest;
		}

		/// <summary>
		/// Draws the frame of an edit box over <paramref name="client"/> (window background when enabled, control
		/// background when not) and returns the area inside the frame.
		/// </summary>
		public static Rectangle DrawEditFrame(Graphics graphics, Rectangle client, bool enabled)
		{
			graphics.FillRectangle(enabled ? SystemBrushes.Window : SystemBrushes.Control, client);
			ControlPaint.DrawBorder3D(graphics, client, Border3DStyle.Sunken);
			Rectangle inner = client;
			inner.Inflate(-SystemInformation.Border3DSize.Width, -SystemInformation.Border3DSize.Height);
			return inner;
		}

		/// <summary>
		/// Draws the series colours of palette <paramref name="paletteName"/> as a row of swatches (palette list items).
		/// </summary>
		public static void DrawPalette(Graphics graphics, Rectangle bounds, string paletteName, bool selected)
		{
			graphics.FillRectangle(selected ? SystemBrushes.Highlight : SystemBrushes.Window, bounds);
			Rectangle swatches = bounds;
			swatches.Inflate(-2, -2);
			DrawSwatches(graphics, swatches, new Palette(paletteName), PaletteSwatches);
		}

		/// <summary>
		/// Draws a palette list item: a few of its colours followed by its name.
		/// </summary>
		public static void DrawPaletteName(Graphics graphics, Rectangle bounds, string paletteName, bool selected)
		{
			graphics.FillRectangle(selected ? SystemBrushes.Highlight : SystemBrushes.Window, bounds);
			Rectangle swatches = bounds;
			swatches.Inflate(-2, -2);
			swatches.Width = Math.Min(swatches.Width, swatches.Height * PaletteNameSwatches);
			DrawSwatches(graphics, swatches, new Palette(paletteName), PaletteNameSwatches);

			string[] parts = paletteName.Split('|');
			string name = parts[parts.Length - 1];
			Rectangle text = Rectangle.FromLTRB(swatches.Right + 4, bounds.Top, bounds.Right, bounds.Bottom);
			using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
			{
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				graphics.DrawString(name, Control.DefaultFont, selected ? SystemBrushes.HighlightText : SystemBrushes.WindowText, text, format);
			}
		}

		static void DrawSwatches(Graphics graphics, Rectangle bounds, Palette palette, int count)
		{
			if (palette.Colors == null || bounds.Width < count || bounds.Height <= 0)
				return;
			for (int i = 0; i < count; i++)
			{
				int left = bounds.X + bounds.Width * i / count;
				int right = bounds.X + bounds.Width * (i + 1) / count;
				Rectangle swatch = new Rectangle(left, bounds.Y, right - left - 1, bounds.Height - 1);
				using (SolidBrush brush = new SolidBrush(palette.GetSeriesColor(i)))
					graphics.FillRectangle(brush, swatch);
				graphics.DrawRectangle(SystemPens.WindowFrame, swatch);
			}
		}
		#endregion
	}
}
