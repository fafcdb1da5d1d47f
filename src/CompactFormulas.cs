/*
 * Reduces one series over an inclusive point range first..last of an IDataArray to a single
 * double: minimum, maximum, mean, first value or last value. Each public property wraps one
 * private compute method in a new CompactFormulaHandler on every get. The two combined formulas
 * choose the reduction from the series index, so one handler can serve several series at once.
 */
namespace DravoTec.WinForms
{
	public sealed class CompactFormulas
	{
		/// <summary>
		/// Private, so the class is used only through its static handler properties.
		/// </summary>
		private CompactFormulas()
		{
		}

		/// <summary>
		/// Both bounds are inclusive, e.g. values 4, 2, 7 give 2. When last &lt; first the loop
		/// never runs and positive infinity is returned. A NaN value never replaces the running
		/// minimum, since comparisons with NaN are false.
		/// </summary>
		private static double ComputeMin(IDataArray data, int series, int first, int last)
		{
			int i;
			double min;
			double value;
			for (min = double.PositiveInfinity, i = first; i <= last; i++)
			{
				value = data[series, i];
				if (value < min)
				{
					min = value;
				}
			}
			return min;
		}

		private static double ComputeMax(IDataArray data, int series, int first, int last)
		{
			int i;
			double max;
			double value;
			for (max = double.NegativeInfinity, i = first; i <= last; i++)
			{
				value = data[series, i];
				if (value > max)
				{
					max = value;
				}
			}
			return max;
		}

		/// <summary>
		/// Divides by the inclusive count, so first 3 and last 5 average three values.
		/// </summary>
		private static double ComputeAverage(IDataArray data, int series, int first, int last)
		{
			int i;
			double sum;
			for (sum = 0.0, i = first; i <= last; i++)
			{
				sum += data[series, i];
			}
			return sum / (double)(last - first + 1);
		}

		/// <summary>
		/// Ignores last; ComputeLast below likewise ignores first.
		/// </summary>
		private static double ComputeFirst(IDataArray data, int series, int first, int last)
		{
			return data[series, first];
		}

		private static double ComputeLast(IDataArray data, int series, int first, int last)
		{
			return data[series, last];
		}

		/// <summary>
		/// Series 0 takes the range minimum, series 2 the maximum, and any other series its last
		/// value.
		/// </summary>
		private static double ComputeHiLowClose(IDataArray data, int series, int first, int last)
		{
			if (series == 0)
			{
				return CompactFormulas.ComputeMin(data, series, first, last);
			}
			if (series == 2)
			{
				return CompactFormulas.ComputeMax(data, series, first, last);
			}
			return CompactFormulas.ComputeLast(data, series, first, last);
		}

		/// <summary>
		/// Series 0 takes the minimum, 3 the maximum, 1 the first value, and any other series the
		/// last value.
		/// </summary>
		private static double ComputeOpenHiLowClose(IDataArray data, int series, int first, int last)
		{
			if (series == 0)
			{
				return CompactFormulas.ComputeMin(data, series, first, last);
			}
			if (series == 3)
			{
				return CompactFormulas.ComputeMax(data, series, first, last);
			}
			if (series == 1)
			{
				return CompactFormulas.ComputeFirst(data, series, first, last);
			}
			return CompactFormulas.ComputeLast(data, series, first, last);
		}

		public static CompactFormulaHandler Min
		{
			get
			{
				return new CompactFormulaHandler(CompactFormulas.ComputeMin);
			}
		}

		public static CompactFormulaHandler Max
		{
			get
			{
				return new CompactFormulaHandler(CompactFormulas.ComputeMax);
			}
		}

		public static CompactFormulaHandler Average
		{
			get
			{
				return new CompactFormulaHandler(CompactFormulas.ComputeAverage);
			}
		}

		public static CompactFormulaHandler First
		{
			get
			{
				return new CompactFormulaHandler(CompactFormulas.ComputeFirst);
			}
		}

		public static CompactFormulaHandler Last
		{
			get
			{
				return new CompactFormulaHandler(CompactFormulas.ComputeLast);
			}
		}

		public static CompactFormulaHandler HiLowClose
		{
			get
			{
				return new CompactFormulaHandler(CompactFormulas.ComputeHiLowClose);
			}
		}

		public static CompactFormulaHandler OpenHiLowClose
		{
			get
			{
				return new CompactFormulaHandler(CompactFormulas.ComputeOpenHiLowClose);
			}
		}
	}
}
