using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Arithmetic, color and persistence helpers used by the galleries.
	/// </summary>
	internal static class ChartHelpers
	{
		#region Arithmetic

		/// <summary>
		/// Computes <c>number * numerator / denominator</c> rounded to the nearest integer (-1 when the denominator is 0).
		/// </summary>
		public static int MulDiv(int number, int numerator, int denominator)
		{
			return AdornmentPainter.MulDiv(number, numerator, denominator);
		}

		/// <summary>
		/// Start offset of side-by-side element <paramref name="index"/> when <paramref name="count"/>
		/// elements share <paramref name="width"/> pixels.
		/// </summary>
		public static int GetSafeWidth(int index, int width, int count)
		{
			if (count <= 0)
				return 0;
			return MulDiv(index, width, count);
		}

		/// <summary>
		/// Half width of a pyramid (or cone) of half base <paramref name="halfWidth"/> and height
		/// <paramref name="height"/> at <paramref name="y"/> pixels below its apex.
		/// </summary>
		public static int GetEdgeOffset(int y, int halfWidth, int height)
		{
			if (height <= 0)
				return 0;
			return MulDiv(halfWidth, Math.Max(0, Math.Min(y, height)), height);
		}

		#endregion

		#region Swapping

		public static void Swap(ref int first, ref int second)
		{
			AdornmentPainter.Swap(ref first, ref second);
		}

		public static void Swap(ref double first, ref double second)
		{
			AdornmentPainter.Swap(ref first, ref second);
		}

		public static void DoSwap(ref int first, ref int second)
		{
			Swap(ref first, ref second);
		}

		public static void Swap(ref Point first, ref Point second)
		{
			LayoutHelper.Swap(ref first, ref second);
		}

		#endregion

		#region Colors

		/// <summary>
		/// Builds a color from components that may fall outside 0..255 (they are clamped).
		/// </summary>
		public static Color MakeColor(byte alpha, int red, int green, int blue)
		{
			return AdornmentPainter.MakeColor(alpha, red, green, blue);
		}

		/// <summary>
		/// The color a surface oscillates to from <paramref name="color"/>: the complementary hue,
		/// turned further by <paramref name="shift"/> (a fraction of the color wheel).
		/// </summary>
		public static Color GetOscillatePointColor(Color color, float shift)
		{
			float hue = (color.GetHue() + 180f + shift * 360f) % 360f;
			if (hue < 0)
				hue += 360f;
			float saturation = color.GetSaturation();
			float brightness = color.GetBrightness();

			float chroma = (1f - Math.Abs(2f * brightness - 1f)) * saturation;
			float x = chroma * (1f - Math.Abs((hue / 60f) % 2f - 1f));
			float m = brightness - chroma / 2f;
			float r, g, b;
			switch ((int)(hue / 60f))
			{
				case 0: r = chroma; g = x; b = 0; break;
				case 1: r = x; g = chroma; b = 0; break;
				case 2: r = 0; g = chroma; b = x; break;
				case 3: r = 0; g = x; b = chroma; break;
				case 4: r = x; g = 0; b = chroma; break;
				default: r = chroma; g = 0; b = x; break;
			}
			return AdornmentPainter.MakeColor(color.A, (int)Math.Round((r + m) * 255f), (int)Math.Round((g + m) * 255f), (int)Math.Round((b + m) * 255f));
		}

		#endregion

		#region Layout

		/// <summary>
		/// Center and radii of the ellipse that fits <paramref name="rect"/>; with <paramref name="square"/>
		/// the rectangle is first reduced to a centered square (a circle).
		/// </summary>
		public static void GetEllipse(ref Rectangle rect, out int cx, out int cy, out int rx, out int ry, bool square)
		{
			AdornmentPainter.GetInscribedEllipse(ref rect, out cx, out cy, out rx, out ry, square);
		}

		#endregion

		#region Persistence

		public static uint SerializeFlags(IPersistBase persist, string name, uint bits, uint bit, bool defaultValue, bool positive)
		{
			return AdornmentPainter.SerializeFlags(persist, name, bits, bit, defaultValue, positive);
		}

		#endregion
	}
}
