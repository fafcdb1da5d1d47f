using System;
using System.Globalization;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Helpers of the data providers.
	/// </summary>
	internal static class InternalHelpers
	{
		/// <summary>
		/// Parses a date, with <paramref name="format"/> when one is given, else with any format of <paramref name="culture"/>.
		/// </summary>
		public static bool ParseDate(string text, string format, CultureInfo culture, out DateTime date)
		{
			if (text == null)
			{
				date = DateTime.MinValue;
				return false;
			}
			if (culture == null)
				culture = CultureInfo.CurrentCulture;
			text = text.Trim();
			if (!string.IsNullOrEmpty(format) && DateTime.TryParseExact(text, format, culture, DateTimeStyles.AllowWhiteSpaces, out date))
				return true;
			return DateTime.TryParse(text, culture, DateTimeStyles.AllowWhiteSpaces, out date);
		}

		public static void Swap(ref double first, ref double second)
		{
			double temp = first;
			first = second;
			second = temp;
		}

		/// <summary>
		/// true when <paramref name="text"/> is null or empty.
		/// </summary>
		public static bool IsNullOrEmpty(string text)
		{
			return string.IsNullOrEmpty(text);
		}
	}
}
