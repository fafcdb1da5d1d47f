using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Routes the label requests of the painter to the chart being painted:
	/// the GetAxisLabel and GetPointLabel events and the point label format (%v, %s, %l, ...).
	/// </summary>
	internal static class LabelEventDispatcher
	{
		[System.ThreadStatic]
		static Chart current;

		/// <summary>
		/// The chart whose labels are being produced on this thread; the painter sets it when it starts painting a chart.
		/// </summary>
		internal static Chart Current
		{
			get { return current; }
			set { current = value; }
		}

		static Chart ChartOf(Axis axis)
		{
			Chart chart = axis != null ? axis.Ambient as Chart : null;
			if (chart != null)
				current = chart;
			return current;
		}

		/// <summary>
		/// Raises the chart's GetAxisLabel event.
		/// </summary>
		public static void OnGetAxisLabel(AxisLabelEventArgs args)
		{
			Chart chart = ChartOf(args.Axis);
			if (chart != null)
				chart.OnGetAxisLabel(args);
		}

		/// <summary>
		/// Raises the chart's GetPointLabel event.
		/// </summary>
		public static void OnGetPointLabel(PointLabelEventArgs args)
		{
			Chart chart = ChartOf(args.Axis);
			if (chart != null)
				chart.OnGetPointLabel(args);
		}

		/// <summary>
		/// Expands the macros of a label format for a series and point of the current chart.
		/// </summary>
		public static string ExpandMacros(string format, HitType hitType, int series, int point, GetInfoStringFlag flags)
		{
			if (current == null || format == null)
				return format;
			return current.GetInfoString(format, hitType, series, point, flags);
		}
	}
}
