/*
 * Builds the text shown for a chart point from a format string of percent codes, and looks up
 * license, resource and localized strings. BuildInfoString reads the hit series' attributes and
 * axis value formats. When no format is given, it takes one from the gallery or from a localized
 * mask. It then walks the format one character at a time, expanding each code from the active data
 * values. GetLocalizedString supplies those masks, preferring messageTexts entries over the
 * resource set.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Globalization;
using System.Resources;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using System.ComponentModel.Design.Serialization;


namespace DravoTec.WinForms
{
	/// <summary>
	/// Provides a graphical representation of data.
	/// </summary>
	public partial class Chart : Control, IDeserializationCallback, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, ISerializable, ISupportInitialize, IChartComponent
	{

#region Private helpers
		private string BuildInfoString(string format, HitType hitType, int series, int point, GetInfoStringFlag flags, string lineBreak)
		{
			// Negative series or point indexes are clamped to 0, so a hit with no series or point
			// still reads the first one.
			series = Math.Max(series, 0);
			point = Math.Max(point, 0);

			IData data = activeDataValues;

			SeriesAttributes sa = GetSeriesAttributes(series);
			Axis ax = sa.AxisX;
			Axis ay = sa.AxisY;
			Gallery gal = sa.Gallery;
			GalleryProp galTypeProps = sa.TypeProp;

			CultureInfo culture = Culture;
			ValueFormat formatX = ax.GetValueFormat();
			ValueFormat formatY = ay.GetValueFormat();
			string realFormat = "N" + formatY.Decimals.ToString(CultureInfo.InvariantCulture);

			// Ini values are used only when YFrom holds data and the gallery's type properties
			// include UseIniValues.
			bool useIniValues = data.YFrom.HasData && ((galTypeProps & GalleryProp.UseIniValues) != 0);
			bool hasX = data.X.HasData;

			// Get the gallery's default format string
			if (format == null)
			{
				if ((galTypeProps & GalleryProp.InfoString) != 0)
				{
					// The hit type is reinterpreted as the base flags, then XData and IniData are
					// ORed in so the gallery can return a format matching the data shape.
					GalleryAttrFlag infoFlags = (GalleryAttrFlag)hitType;
					if (hasX)
						infoFlags |= GalleryAttrFlag.XData;
					if (useIniValues)
						infoFlags |= GalleryAttrFlag.IniData;

					format = (string)sa.GalleryType.GetAttr(
						(int)sa.Gallery,
						GalleryAttribute.InfoString,
						(int)infoFlags, null);
				}
				else
				{
					string maskName;
					// The checks run in priority order: Percentage beats ini data, which beats X
					// data, and Between is chosen only when none of these apply.
					if ((galTypeProps & GalleryProp.Percentage) != 0)
						maskName = "Mask.Percentage";
					else if (useIniValues)
						maskName = "Mask.Ini";
					else if (hasX)
						maskName = "Mask.XY";
					else if (hitType == HitType.Between)
						maskName = "Mask.Between";
					else
						maskName = "Mask.Default";

					format = GetLocalizedString(maskName);
				}
			}

			object requiredSeriesAttr = sa.GalleryType.GetAttr(
					(int)sa.Gallery,
					GalleryAttribute.NumSeriesPaint,
					null, null);

			// A NumSeriesPaint value from the gallery overrides the series' RequiredSeries and
			// sets the group size used by series digits.
			int requiredSeries = (requiredSeriesAttr != null) ? (int)requiredSeriesAttr : sa.RequiredSeries;

			// Totals stay Hidden until the first P/T or p/t code computes them, so each total is
			// fetched at most once per call.
			double seriesTotal = Hidden;
			double pointTotal = Hidden;
			double seriesAspectY, seriesAspectX, pointAspectY, pointAspectX;

			// Each counter advances every time its code is used, so "%v %v" reads point and
			// point+1, wrapping modulo the point count.
			int valueIndex = 0;
			int xIndex = 0;
			int iniIndex = 0;
			int legendIndex = 0;
			int legendValuesIndex = 0;

			int pos = 0;
			int length = format.Length;
			bool multiGallery = globalAttributes.HasMultiFlag(MultiFlag.Gallery);
			int points = data.Points;
			int firstSeries = -1;
			int originalSeries = series;

			StringBuilder result = new StringBuilder(128);

			while (pos < length)
			{
				bool skipSeparators = false;
				char ch = format[pos];

				if (ch != '%')
				{
					if (lineBreak != null && ch == '\n')
						result.Append(lineBreak);
					else
						result.Append(ch);
				}
				else
				{
					pos++;
					ch = (pos < length) ? format[pos] : '\0';

					// When the code character is itself a digit or a lowercase a–f, a following
					// digit is not taken as a series selector.
					bool isHexDigit = (ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'f');
					// The series is restored for every code, so a selector affects only the code
					// it follows.
					series = originalSeries;

					// A digit after the code selects a series relative to the first series of the group
					if (!isHexDigit && (pos + 1 < length) && char.IsDigit(format[pos + 1]))
					{
						char seriesDigit = format[pos + 1];

						if (firstSeries == -1)
						{
							if (multiGallery)
							{
								firstSeries = series;
								// In multi-gallery mode the group starts at the earliest series in
								// the unbroken run of series sharing this gallery.
								while (firstSeries > 0 && GetSeriesAttributes(firstSeries - 1).Gallery == gal)
									firstSeries--;
							}
							else
							{
								// Otherwise the group starts at the series rounded down to a
								// multiple of the group size; series 5 with requiredSeries 2 gives
								// 4.
								firstSeries = series / requiredSeries * requiredSeries;
							}
						}

						// Digit '1' means the group's first series: with firstSeries 4, "%v2"
						// reads series 5. An offset beyond the group ends the text at what was
						// built so far.
						int offset = seriesDigit - '1';
						pos++;
						if (offset >= requiredSeries)
							return result.ToString();

						series = firstSeries + offset;
						valueIndex = 0;
						xIndex = 0;
						iniIndex = 0;
						legendIndex = 0;
						legendValuesIndex = 0;
					}

					string label = null;
					double value = Hidden;
					ValueFormat valueFormat = formatY;
					bool isText = false;
					ILabelCollection labels;

					switch (ch)
					{
						case '%' :
							result.Append('%');
							break;

						case 'L' :
							if (pointAttributes != null)
							{
								PointAttributes pointAttr = pointAttributes.FindAttributes(series, point);
								if (pointAttr != null)
									label = pointAttr.Text;

								if (label == null)
								{
									pointAttr = pointAttributes.FindAttributes(-1, point);
									if (pointAttr != null)
										label = pointAttr.Text;
								}
							}
							isText = true;
							break;

						case 'N' :
							result.Append(point);
							break;

						case 'P' :
						case 'T' :
							if (DataValues.IsHiddenValue(pointTotal))
								pointTotal = data.GetPointTotal(point, out pointAspectY, out pointAspectX);

							if (ch == 'T')
							{
								value = pointTotal;
							}
							else
							{
								double percent;
								// A zero total yields 0 percent instead of a division by zero.
								if (pointTotal == 0d)
									percent = 0d;
								else
									percent = data.Y[series, point] / pointTotal * 100d;

								// The percentage is written directly and value stays Hidden, so
								// nothing more is appended. With Decimals 2 the format is "N2",
								// and 12.5 prints as "12.50" in the chart culture.
								result.Append(percent.ToString(realFormat, culture));
							}
							break;

						case 'S' :
							result.Append(series);
							break;

						case 'i' :
							if (useIniValues)
							{
								// Data values are divided by the axis ScaleUnit before formatting,
								// matching how the axis shows them.
								value = data.YFrom[series, (point + iniIndex) % points] / ay.ScaleUnit;
								iniIndex++;
							}
							break;

						case 'k' :
							isText = true;
							// 'k' and 'l' read two different legend collections, chosen by the
							// flag, each with its own wrapping counter.
							labels = data.GetValuesLegend(true);
							if (labels != null)
								label = labels[(point + legendValuesIndex) % points];
							legendValuesIndex++;
							break;

						case 'l' :
							isText = true;
							labels = data.GetValuesLegend(false);
							if (labels != null)
								label = labels[(point + legendIndex) % points];
							legendIndex++;
							break;

						case 'p' :
						case 't' :
							if (DataValues.IsHiddenValue(seriesTotal))
								seriesTotal = data.GetSeriesTotal(series, out seriesAspectY, out seriesAspectX);

							if (ch == 't')
							{
								value = seriesTotal;
							}
							else
							{
								double percent;
								if (seriesTotal == 0d)
									percent = 0d;
								else
									percent = data.Y[series, point] / seriesTotal * 100d;

								result.Append(percent.ToString(realFormat, culture));
							}
							break;

						case 's' :
							isText = true;
							labels = data.GetSeriesAttributes();
							if (labels != null)
								label = labels[series];
							break;

						case 'v' :
							value = data.Y[series, (point + valueIndex) % points] / ay.ScaleUnit;
							valueIndex++;
							break;

						case 'x' :
							if (hasX)
							{
								value = data.X[series, (point + xIndex) % points] / ax.ScaleUnit;
								valueFormat = formatX;
								xIndex++;
							}
							break;

						default:
							// Not a code: keep the percent sign and read the digit again as text
							if (ch >= '0' && ch <= '9')
							{
								result.Append('%');
								// Stepping back makes the loop's pos++ land on the digit again, so
								// "%5" is written as "%5".
								pos--;
							}
							break;
					}

					if (isText)
					{
						// An empty or missing label writes nothing and drops the separators after
						// it.
						if (!string.IsNullOrEmpty(label))
							result.Append(DravoTec.WinForms.AdornmentPainter.EncodeInfoString(culture, label, flags));
						else
							skipSeparators = true;
					}
					else if (!DataValues.IsHiddenValue(value))
					{
						// Hidden values write nothing, so 'i' without ini data or 'x' without X
						// data leaves no text.
						result.Append(valueFormat.FormatNumber(value));
					}
				}

				pos++;

				// An empty text drops the separators that follow it
				if (skipSeparators)
				{
					// With an empty series label, "%s - %v" yields only the value, because the
					// space, dash and space are skipped.
					while (pos < length)
					{
						ch = format[pos];
						if ((ch != '\n') && (ch != ' ') && (ch != '-'))
							break;
						pos++;
					}
				}
			}

			return result.ToString();
		}

		internal string CheckLicense(out string licInfo)
		{
			licInfo = null;

			// Text usage takes precedence and reports expiry without a code. Any other case
			// returns the usage flags as a hexadecimal code in licInfo.
			ResourceKind aat = this.licenseInfo.GetUsageFlags();
			int code = (int) aat;

			if ((aat & ResourceKind.Text) != 0)
				return "LicExpired";

			if ((aat & ResourceKind.Node) != 0)
			{
				licInfo = code.ToString("X", Culture);
				return "LicInvalid";
			}

			licInfo = code.ToString("X", Culture);
			return "LicError";
		}


		internal static String GetResourceString(String name)
		{
			ResourceManager rm = CreateResourceManager("CfxStrings", (Type)null);
			// A resource set is fetched for the UI culture on each call, falling back to parent
			// cultures, and closed once the string is read. A missing name gives null.
			ResourceSet rs = rm.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
			String s = rs.GetString(name);
			rs.Close();

			return s;
		}

		internal static String FormatResource(String name, params Object[] args)
		{
			String s = GetResourceString(name);
			// The resource text comes from the UI culture, but the arguments are formatted with
			// the current culture.
			return String.Format(Thread.CurrentThread.CurrentCulture, s, args);
		}

		private String GetLocalizedString(String name)
		{
			// Entries in messageTexts override the resources. A name mapped to null falls through
			// to the resource set.
			if (this.messageTexts != null)
			{
				String s = (string) this.messageTexts[name];
				if (s != null)
					return s;
			}

			// The resource set is loaded lazily on first use.
			if (stringResources == null)
				this.EnsureResourceSet();

			return stringResources.GetString(name);
		}
#endregion
	}
}
