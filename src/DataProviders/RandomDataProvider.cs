/*
 * Generates synthetic chart data, presenting itself as both the data source and the single row
 * object that is reused for every point. The constructor fixes the value and x-value ranges from
 * the chart axes and lets an optional gallery design object override series and point counts.
 * TransformFieldMap then derives the field layout from the random-data style flags, the source
 * properties or a caller's map. GetItemProperties builds matching RandomPropertyDescriptor
 * columns. The caller then loops MoveNext, sets CurrentFieldUsage and reads each descriptor, whose
 * GetValue calls back into NextRandomValue, GetPointLabel or AdvanceDate using the shared
 * position.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Globalization;
 
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Adornments;


#endregion

namespace DravoTec.WinForms.DataProviders 
{
	internal partial class RandomDataProvider : IDataProviderEx
	{
		/// <summary>
		/// Value generator for one axis: bounds taken from the axis, plus either an unsorted random
		/// walk or a cached, sorted sample set indexed by point position.
		/// </summary>
		struct AxisRange
		{
			double minimum;
			double maximum;
			double span;
			private bool sorted;
			int count;

			/// <summary>
			/// Sorted samples, built lazily on the first sorted request and discarded by SetCount
			/// when the point count changes.
			/// </summary>
			double[] samples;

			[System.Runtime.CompilerServices.SpecialName]
			public double GetMinimum()
			{
				return minimum;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public double GetMaximum()
			{
				return maximum;
			}

			public void Initialize(Axis axis, int points, bool sortValues, bool negativeValues)
			{
				double min = axis.Min;
				double max = axis.Max;
				// Autoscaled axes, or axes left at a double.MaxValue extreme, fall back to 0..100,
				// or -100..100 when negative values are requested.
				if (axis.AutoScale || min == double.MaxValue || max == double.MaxValue || min == -double.MaxValue || max == -double.MaxValue)
				{
					max = 100;
					min = negativeValues ? -100 : 0;
				}

				if (max < min)
				{
					InternalHelpers.Swap(ref min, ref max);
				}

				span = max - min;
				maximum = max;
				minimum = min;
				count = points;
				sorted = sortValues;
			}

			/// <summary>
			/// Leaves the sample cache alone when the count is unchanged, so repeated calls with
			/// the same count keep the same sorted series.
			/// </summary>
			public void SetCount(int points)
			{
				if (points != count)
				{
					count = points;
					samples = null;
				}
			}

			/// <summary>
			/// For sorted ranges, the whole series is generated on first use and samples[index] is
			/// returned afterwards, so index must lie within 0..count-1; unsorted ranges just take
			/// one walk step.
			/// </summary>
			public double GetSampleValue(Random random, double previous, int index, bool hasFromValues, bool isFromValue)
			{
				if (sorted)
				{
					if (samples == null)
					{
						samples = new double[count];
						for (int i = 0; i < count; i++)
						{
							previous = NextWalkValue(random, previous, hasFromValues, isFromValue);
							samples[i] = previous;
						}
						// Pins the ends one percent inside the range before sorting, so the series
						// spans nearly the full axis; on 0..100 the first sample becomes 1 and,
						// unless this is a from-value, the last becomes 99.
						samples[0] = minimum + span / 100;
						if (!isFromValue)
						{
							samples[count - 1] = maximum - span / 100;
						}
						Array.Sort<double>(samples);
					}
					return samples[index];
				}
				return NextWalkValue(random, previous, hasFromValues, isFromValue);
			}

			/// <summary>
			/// With no previous value (NaN) the result is uniform in the range; otherwise it steps
			/// from the previous value.
			/// </summary>
			public double NextWalkValue(Random random, double previous, bool hasFromValues, bool isFromValue)
			{
				double range = span;
				double offset = minimum;
				if (hasFromValues)
				{
					// With from-values the range is split into thirds: from-values start in the
					// bottom third and values in the top third, e.g. on 0..100 from-values in [0,
					// 33.3) and values in [66.7, 100).
					range /= 3;
					if (!isFromValue)
					{
						offset = minimum + range * 2;
					}
				}
				if (!double.IsNaN(previous))
				{
					// Up and down steps are each below a fifth of the span, so on 0..100 one step
					// moves the value by less than 20 either way.
					double up = span / 5 * random.NextDouble();
					double down = span / 5 * random.NextDouble();
					double value = previous + up - down;
					// When the step crosses a bound, the downward part is undone, or subtracted
					// again, rather than clamping to the bound.
					if (value < minimum)
					{
						value += down;
					}
					else if (value > maximum)
					{
						value -= down;
					}
					return value;
				}
				return random.NextDouble() * range + offset;
			}
		}

		private const string CrossTabFieldPrefix = "CrossTabField";

		private int seriesCount;
		private int pointCount;
		private int position;
		/// <summary>
		/// The y range walks freely; the x range is sorted so x-values rise with the point
		/// position.
		/// </summary>
		private AxisRange valueRange, xValueRange;
		private IGalleryDesign galleryDesign;

		private FieldMapCollection fieldMap;
		private PropertyDescriptorCollection sourceProperties;
		private FieldUsage currentUsage;

		/// <summary>
		/// Per-row buffer filled by the gallery design and consumed one value field at a time;
		/// designIndex is reset to 0 each time Current is read.
		/// </summary>
		private double[] designValues;
		private int designIndex;

		private string columnHeading = String.Empty;
		private RandomDataStyles styles;
		private bool fromValues;
		private bool dateXValues;
		private bool HasColumnHeading
		{
			get
			{
				return !InternalHelpers.IsNullOrEmpty(columnHeading);
			}
		}


		#region Constructor

		/// <summary>
		/// The provider settings come from the ambient cast to Chart; the axes come from its global
		/// attributes.
		/// </summary>
		public RandomDataProvider(IAmbient ambient, int series, int points, PropertyDescriptorCollection properties)
		{
			seriesCount = series;
			pointCount = points;
			sourceProperties = properties;

			styles = ((Chart)ambient).RandomData.Style;
			fromValues = (styles & RandomDataStyles.FromValues) != 0;

			AttributesBase attributes = ambient.GlobalAttributes;
			valueRange = new AxisRange();
			valueRange.Initialize((Axis)attributes.axisY, points, false, (styles & RandomDataStyles.NegativeValues) != 0);
			xValueRange = new AxisRange();
			xValueRange.Initialize((Axis)attributes.axisX, points, true, (styles & RandomDataStyles.NegativeValues) != 0);

			galleryDesign = (IGalleryDesign)attributes.galleryType.GetAttr(attributes.galleryIndex, GalleryAttribute.DesignObject, 0, null);
			if (galleryDesign != null)
			{
				int desiredSeries = galleryDesign.DesiredSeries;
				if (desiredSeries == -1)
				{
					int numSeries = attributes.galleryType.GetNumSeries(attributes.galleryIndex);
					// Rounds the series count up to a whole multiple of the gallery's series per
					// group, e.g. 5 series with 2 per group gives (5+1)/2*2 = 6.
					seriesCount = (seriesCount + numSeries - 1) / numSeries * numSeries;
				}
				else
				{
					seriesCount = desiredSeries;
				}

				galleryDesign.SetRange(valueRange.GetMinimum(), valueRange.GetMaximum());

				int desiredPoints = galleryDesign.DesiredPoints;
				if (desiredPoints != -1)
				{
					pointCount = desiredPoints;
				}
			}
			// Keeps the x sample count in line with any point count the gallery design chose.
			xValueRange.SetCount(pointCount);
			// Starts before the first row, so the first MoveNext lands on position 0.
			position = -1;
		}
		#endregion

		#region IDataProviderEx Members

		/// <summary>
		/// Also records the passed map, which GetItemProperties later reads, so this is expected to
		/// run before columns are requested.
		/// </summary>
		FieldMapCollection IDataProviderEx.TransformFieldMap(FieldMapCollection fields)
		{
			fieldMap = fields;

			if (FieldMapCollection.IsNullOrEmpty(fieldMap))
			{
				// With no map and no style flags there is nothing to generate, and null is
				// returned.
				if (styles == 0)
					return null;

				fields = new FieldMapCollection();
				int fieldIndex = 0;
				if (sourceProperties != null)
				{
					foreach (PropertyDescriptor property in sourceProperties)
					{
						if (IsPlottableType(property.PropertyType))
						{
							// Under FromValues, numeric properties alternate from-value then
							// value, pairing each even-indexed numeric column with the next one.
							if ((styles & RandomDataStyles.FromValues) != 0 && (fieldIndex % 2) == 0)
								fields.Add(new FieldMap(property.Name, FieldUsage.FromValue));
							else 
								fields.Add(new FieldMap(property.Name, FieldUsage.Value));
							fieldIndex++;
						}
						else if (property.PropertyType == typeof(string))
						{
							// String and DateTime properties are mapped only when the XValues
							// style is off.
							if ((styles & RandomDataStyles.XValues) == 0)
								fields.Add(new FieldMap(property.Name, FieldUsage.Label));
						}
						else if (property.PropertyType == typeof(DateTime))
						{
							if ((styles & RandomDataStyles.XValues) == 0)
								fields.Add(new FieldMap(property.Name, FieldUsage.XValue));
						}
					}
				}
				else
				{
					// the label is the first column, as GetItemProperties names them
					if ((styles & RandomDataStyles.Labels) != 0)
					{
						fields.Add(new FieldMap("Label", FieldUsage.Label));
						fieldIndex++;
					}

					if ((styles & RandomDataStyles.XValues) != 0)
					{
						fields.Add(new FieldMap(GetFieldName(fieldIndex++), FieldUsage.XValue));
					}

					// Names come from GetFieldName with the running index, so they line up with
					// the "Field n" descriptors produced by GetItemProperties for the same styles.
					for (int series = 0; series < seriesCount; series++)
					{
						if ((styles & RandomDataStyles.FromValues) != 0)
							fields.Add(new FieldMap(GetFieldName(fieldIndex++), FieldUsage.FromValue));
						fields.Add(new FieldMap(GetFieldName(fieldIndex++), FieldUsage.Value));
					}
				}
				return fields;
			}

			FieldMapCollection result = new FieldMapCollection();
			foreach (FieldMap field in fieldMap)
			{
				FieldMap mapped = field;
				switch (field.Usage)
				{
					// A column heading becomes an ordinary value field, and its display name is
					// kept for naming the cross-tab columns.
					case FieldUsage.ColumnHeading:
						mapped = new FieldMap();
						columnHeading = field.DisplayName;
						mapped.Usage = FieldUsage.Value;
						mapped.DisplayName = field.DisplayName;
						mapped.Name = field.Name;
						break;

					// A row heading becomes x-values when its source property is a DateTime, and
					// labels otherwise; with no source properties it is always a label.
					case FieldUsage.RowHeading:
						mapped = new FieldMap();
						if (sourceProperties == null)
						{
							mapped.Usage = FieldUsage.Label;
						}
						else
						{
							foreach (PropertyDescriptor property in sourceProperties)
							{
								if (property.Name != field.Name)
									continue;

								if (property.PropertyType == typeof(DateTime))
								{
									mapped.Usage = FieldUsage.XValue;
									dateXValues = true;
								}
								else
								{
									mapped.Usage = FieldUsage.Label;
								}
								break;
							}
						}
						mapped.DisplayName = field.DisplayName;
						mapped.Name = field.Name;
						break;

					// An explicit from-value field turns on the thirds split in NextRandomValue
					// even if the style flag was off.
					case FieldUsage.FromValue:
						fromValues = true;
						break;
				}
				result.Add(mapped);
			}

			// In cross-tab mode the source properties are dropped and value fields are appended
			// until there is one per series plus the heading, e.g. 3 series and 2 mapped fields
			// add CrossTabField2 and CrossTabField3.
			if (HasColumnHeading)
			{
				sourceProperties = null;
				while (result.Count < seriesCount + 1)
				{
					result.Add(new FieldMap(String.Format(CultureInfo.CurrentCulture, "{0}{1}", CrossTabFieldPrefix, result.Count), FieldUsage.Value));
				}
			}
			return result;
		}

		/// <summary>
		/// Supplies one column per series, named after the column heading plus its index, only in
		/// cross-tab mode.
		/// </summary>
		PropertyDescriptorCollection IDataProviderEx.PostColumnItems()
		{
 			if (HasColumnHeading)
			{
				PropertyDescriptor[] descriptors = new PropertyDescriptor[seriesCount];
				for (int i = 0; i < seriesCount; i++)
				{
					descriptors[i] = new RandomPropertyDescriptor(columnHeading + " " + i, null, i);
				}
				return new PropertyDescriptorCollection(descriptors);
			}
			return null;
		}

		bool IDataProviderEx.DynamicSeriesIndex
		{
			get
			{
				return true;
			}
		}

		IDataProvider IDataProviderEx.DataProvider { get { return null; } }

		FieldUsage IDataProviderEx.CurrentFieldUsage
		{
			get
			{
				return currentUsage;
			}
			set
			{
				currentUsage = value;
			}
		}

		bool IDataProviderEx.ForceRandomData
		{
			get
			{
				return false;
			}
			set
			{
			}
		}


		object IDataProviderEx.GetDataSource(Chart chart)
		{
			return null;
		}

		void IDataProviderEx.SetDataSource(object dataSource)
		{
		}

		int IDataProviderEx.Series
		{
			get
			{
				return seriesCount;
			}
			set
			{
				seriesCount = value;
				// A smaller series count keeps the existing buffer; a larger one drops it so
				// NextRandomValue reallocates it at the new size.
				if (designValues == null || designValues.Length < seriesCount)
				{
					designValues = null;
				}
			}
		}

		int IDataProviderEx.Points
		{
			get
			{
				return pointCount;
			}
			set
			{
				pointCount = value;
				// A changed point count discards the cached sorted x samples.
				xValueRange.SetCount(pointCount);
			}
		}
		#endregion

		#region IDataProvider Members

		/// <summary>
		/// The column count follows the same precedence as the generated layout: source properties
		/// first, then style flags when there is no map, then cross-tab width, then the map size.
		/// </summary>
		PropertyDescriptorCollection IDataProvider.GetItemProperties()
		{
			int count;
			if (sourceProperties != null)
			{
				count = sourceProperties.Count;
			}
			else if (FieldMapCollection.IsNullOrEmpty(fieldMap))
			{
				// E.g. 3 series with FromValues, XValues and Labels gives 3*2+1+1 = 8 columns.
				count = seriesCount;
				if ((styles & RandomDataStyles.FromValues) != 0)
					count *= 2;
				if ((styles & RandomDataStyles.XValues) != 0)
					count++;
				if ((styles & RandomDataStyles.Labels) != 0)
					count++;
			}
			else if (HasColumnHeading)
			{
				count = seriesCount + 1;
			}
			else
			{
				count = fieldMap.Count;
			}

			PropertyDescriptor[] descriptors = new PropertyDescriptor[count];
			for (int i = 0; i < count; i++)
			{
				if (sourceProperties != null)
				{
					PropertyDescriptor property = sourceProperties[i];
					descriptors[i] = new RandomPropertyDescriptor(property.Name, property.PropertyType, i);
				}
				else if (!FieldMapCollection.IsNullOrEmpty(fieldMap) && i < fieldMap.Count)
				{
					FieldMap field = fieldMap[i];
					Type type = typeof(double);
					switch (field.Usage)
					{
						case FieldUsage.KeyLabel:
						case FieldUsage.Label:
							type = typeof(string);
							break;

						case FieldUsage.RowHeading:
							// The row heading's declared type follows what TransformFieldMap found
							// in the source property.
							type = dateXValues ? typeof(DateTime) : typeof(string);
							break;
					}
					descriptors[i] = new RandomPropertyDescriptor(field.Name, type, i);
				}
				else if (!FieldMapCollection.IsNullOrEmpty(fieldMap) && HasColumnHeading)
				{
					// Names the padding columns exactly as TransformFieldMap named them, since
					// both use the current index.
					descriptors[i] = new RandomPropertyDescriptor(String.Format(CultureInfo.CurrentCulture, "{0}{1}", CrossTabFieldPrefix, i), typeof(double), i);
				}
				else if (i == 0 && (styles & RandomDataStyles.Labels) != 0)
				{
					descriptors[i] = new RandomPropertyDescriptor("Label", typeof(string), i);
				}
				else
				{
					descriptors[i] = new RandomPropertyDescriptor(GetFieldName(i), typeof(double), i);
				}
			}

			return new PropertyDescriptorCollection(descriptors);
		}

		object IDataProvider.Current
		{
			get
			{
				// Resetting here makes the first value field read for a row request a fresh
				// gallery-design fill.
				designIndex = 0;
				return this;
			}
		}

		int IDataProvider.Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}

		int IDataProvider.Count
		{
			get
			{
				return pointCount;
			}
		}

		bool IDataProvider.MoveNext()
		{
			position++;
			// Cleared each row, so the caller must set the usage again before reading a field.
			currentUsage = FieldUsage.Default;
			if (position >= pointCount)
				return false;
			return true;
		}

		DataProviderFlags IDataProvider.Flags
		{
			get
			{
				// HasData is reported only when real fields are bound, through source properties
				// or a field map.
				return DataProviderFlags.Simplified | (this.HasBoundFields ? DataProviderFlags.HasData : 0);
			}
		}

		event DataChangedEventHandler IDataProvider.DataChanged
		{
			add { }
			remove { }
		}
		#endregion

		private static string GetFieldName(int index)
		{
			return string.Format(CultureInfo.InvariantCulture, "Field {0}", index + 1);
		}

		/// <summary>
		/// Doubles are added here; IsNumericType alone covers float and decimal but not double.
		/// </summary>
		public static bool IsPlottableType(Type type)
		{
			return IsNumericType(type) || type.Equals(typeof(double)) || type.Equals(typeof(float));
		}

		public static bool IsNumericType(Type type)
		{
			return type.Equals(typeof(short))
				|| type.Equals(typeof(int))
				|| type.Equals(typeof(long))
				|| type.Equals(typeof(ushort))
				|| type.Equals(typeof(uint))
				|| type.Equals(typeof(ulong))
				|| type.Equals(typeof(byte))
				|| type.Equals(typeof(sbyte))
				|| type.Equals(typeof(float))
				|| type.Equals(typeof(decimal));
		}

		[System.Runtime.CompilerServices.SpecialName]
		private bool HasBoundFields
		{
			get
			{
				return (sourceProperties != null || !FieldMapCollection.IsNullOrEmpty(fieldMap));
			}
		}

		/// <summary>
		/// Both generators index the sorted samples by position, so this must run only after
		/// MoveNext has moved position to 0 or beyond.
		/// </summary>
		internal double NextRandomValue(int series, double previous, Random random)
		{
			double value = 0;

			if (currentUsage == FieldUsage.XValue)
			{
				value = xValueRange.GetSampleValue(random, previous, position, false, false);
			}
			else
			{
				value = valueRange.GetSampleValue(random, previous, position, fromValues, currentUsage == FieldUsage.FromValue);
			}

			// With a gallery design, the value generated for the first value field of a row seeds
			// designValues[0]; the design fills the rest, and later value fields in that row
			// return designValues[1], [2] and so on instead of their own generated value.
			if (galleryDesign != null && currentUsage == FieldUsage.Value)
			{
				if (designValues == null)
					designValues = new double[seriesCount];
				if (designIndex == 0 || designIndex == designValues.Length)
				{
					designValues[0] = value;
					galleryDesign.GetRandomData(designValues, random, series, seriesCount, position, pointCount);
					designIndex = 0;
				}
				return designValues[designIndex++];
			}
			else
			{
				return value;
			}
		}

		/// <summary>
		/// Falls back to the given name plus the 1-based position, e.g. "Label" at position 0 gives
		/// "Label 1".
		/// </summary>
		internal string GetPointLabel(string name)
		{
			string label = string.Empty;

			if (galleryDesign != null)
			{
				label = galleryDesign.GetLabel(position);
			}

			if (string.IsNullOrEmpty(label))
				label = name + " " + (position+1).ToString(CultureInfo.CurrentCulture);
			return label;
		}

		/// <summary>
		/// At the first point the date is moved back by the point count, so with 10 points and one
		/// call per point the dates run from 9 days ago up to today.
		/// </summary>
		internal DateTime AdvanceDate(DateTime date)
		{
			if (position == 0)
			{
				date = date.AddDays(-pointCount);
			}
			return date.AddDays(1);
		}

		/// <summary>
		/// Column descriptor whose GetValue reads the provider's current state; each instance keeps
		/// its own walk value, date and random generator.
		/// </summary>
		private class RandomPropertyDescriptor : TypedDescriptor
		{
			DateTime currentDate = DateTime.Today;
			int index;
			double lastValue;
			Random random;
			TypeCode typeCode;

			public RandomPropertyDescriptor(string name, Type type, int index)
				: base(name, type)
			{
				this.index = index;
				lastValue = double.NaN;
				// Seeding with the column index makes each column produce the same sequence every
				// time its descriptor is recreated.
				random = new Random(index);
				typeCode = Type.GetTypeCode(ReportedType);
			}

			public override object GetValue(object component)
			{
				RandomDataProvider provider = (RandomDataProvider)component;
				TypeCode code = typeCode;
				// Any non-date column read while the usage is Label returns a point label instead
				// of a number.
				if (((IDataProviderEx)provider).CurrentFieldUsage == FieldUsage.Label && code != TypeCode.DateTime)
					code = TypeCode.String;

				// Numeric columns advance their walk before the switch, including type codes the
				// switch does not handle, which then return null.
				if (code != TypeCode.String && code != TypeCode.DateTime)
					lastValue = provider.NextRandomValue(index, lastValue, random);

				switch (code)
				{
					case TypeCode.SByte:
						return (sbyte)lastValue;
					case TypeCode.Byte:
						return (byte)lastValue;
					case TypeCode.Int16:
						return (short)lastValue;
					case TypeCode.UInt16:
						return (ushort)lastValue;
					case TypeCode.Int32:
						return (int)lastValue;
					case TypeCode.UInt32:
						return (uint)lastValue;
					case TypeCode.Int64:
						return (long)lastValue;
					case TypeCode.UInt64:
						return (ulong)lastValue;
					case TypeCode.Single:
						return (float)lastValue;
					case TypeCode.Double:
						return lastValue;
					case TypeCode.Decimal:
						return (decimal)lastValue;
					case TypeCode.DateTime:
						currentDate = provider.AdvanceDate(currentDate);
						return currentDate;
					case TypeCode.String:
						return provider.GetPointLabel(base.Name);
				}
				return null;
			}
		}
	}
}
