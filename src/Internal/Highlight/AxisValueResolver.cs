/*
 * Decides how each chart element is drawn while a value on one axis is highlighted: highlighted,
 * dimmed or left normal. The constructor captures the axis, threshold value, comparison condition
 * and whether Shift was held, and caches the axis pane. GetState dispatches on the element kind,
 * and series points go through GetStateFromSeries and then CheckDataValue. OnKey can flip the
 * inverted flag while the highlight is active, which changes later GetState results. CanHighlight
 * reports which element kinds take part and fills AxisValue items with this resolver's axis and
 * value.
 */
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.Highlight
{
	using DravoTec.WinForms;

	/// <summary>
	/// Supports cases when user highlights individual points and resolves actual highlighting.
	/// </summary>
	public class AxisValueResolver : IHighlightResolver
	{
		Axis axis;
		double value;
		Chart chart;
		protected bool inverted;
		HighlightCondition valuesTest;
		Pane pane;
		bool showAxisValue;

		public AxisValueResolver(Chart chart, Axis axis, double value, HighlightCondition valuesTest, bool showAxisValue)
		{
			this.chart = chart;
			this.axis = axis;
			this.value = value;
			this.valuesTest = valuesTest;
			this.showAxisValue = showAxisValue;

			// Holding Shift at creation swaps GreaterThan and LessThan in every later value test.
			this.inverted = (Control.ModifierKeys & Keys.Shift) != Keys.None;
			pane = axis.GetPane();
		}

		/// <summary>
		/// Only value, axis and the inverted flag are compared; chart, condition and showAxisValue
		/// are not.
		/// </summary>
		public override bool Equals(object obj)
		{
			AxisValueResolver other = obj as AxisValueResolver;
			if (other == null) return false;
			if (this.value != other.value) return false;
			if (this.axis != other.axis) return false;
			if (this.inverted != other.inverted) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// true when Shift was held as the highlight started: the test is inverted.
		/// </summary>
		protected bool ShiftPressed
		{
			get { return inverted; }
		}

		/// <summary>
		/// Only GreaterThan and LessThan have a counterpart; any other condition is returned
		/// unchanged.
		/// </summary>
		static HighlightCondition InvertCondition(HighlightCondition condition)
		{
			switch (condition)
			{
				case HighlightCondition.GreaterThan: return HighlightCondition.LessThan;
				case HighlightCondition.LessThan: return HighlightCondition.GreaterThan;
			}
			return condition;
		}

		/// <summary>
		/// GreaterThan dims values below the threshold, and every other condition dims values above
		/// it, so a value equal to the threshold is highlighted either way. For example, with
		/// threshold 10 and GreaterThan, 8 is dimmed and 12 is highlighted; with Shift inverting
		/// it, 8 is highlighted.
		/// </summary>
		protected virtual HighlightState CheckDataValue(double value)
		{
			HighlightCondition test = valuesTest;
			if (inverted) test = InvertCondition(test);
			if (test == HighlightCondition.GreaterThan)
			{
				if (value < this.value) return HighlightState.Dimmed;
			}
			else if (value > this.value) return HighlightState.Dimmed;
			// if none dimmed, highlight
			return HighlightState.Highlighted;
		}

		public virtual HighlightState GetState(
		   HighlightType itemType, object item)
		{
			switch (itemType)
			{
				case HighlightType.Series:
					return GetStateFromSeries(itemType, (SeriesPointInfo)item);
				case HighlightType.Point:
					return HighlightState.Normal;
				case HighlightType.SeriesPoint:
					return GetStateFromSeries(itemType, (SeriesPointInfo)item);
				case HighlightType.Axis:
				case HighlightType.AxisValue:
					AxisValue axisValue = (AxisValue)item;
					Axis itemAxis = axisValue.Axis;
					// On the highlighted axis, a plain Axis item is highlighted, and an AxisValue
					// item is highlighted only when it matches the exact value and value display
					// is on.
					if (axis == itemAxis)
					{
						if (itemType != HighlightType.AxisValue) return HighlightState.Highlighted;
						if (!showAxisValue) return HighlightState.Normal;
						if (value == axisValue.Value) return HighlightState.Highlighted;
						return HighlightState.Dimmed;
					}

					// Axes of the other orientation or in another pane stay normal, so only
					// parallel axes in the same pane are dimmed.
					if (axis.IsY() != itemAxis.IsY()) return HighlightState.Normal;

					if (axis.GetPane() != itemAxis.GetPane()) return HighlightState.Normal;

					return HighlightState.Dimmed;
				case HighlightType.AxisSection:
					if (showAxisValue) return HighlightState.Dimmed;
					return HighlightState.Normal;
				case HighlightType.AxisSectionText:
					AxisSectionTest sectionTest = (AxisSectionTest)item;
					if (sectionTest.Axis == axis) return HighlightState.Normal;
					return HighlightState.Dimmed;
				case HighlightType.Attributes:
					return HighlightState.Normal;
				case HighlightType.CustomGridLine:
					CustomGridLine gridLine = (CustomGridLine)item;
					if (gridLine.Axis.GetPane() == axis.GetPane()) return HighlightState.Dimmed;
					return HighlightState.Normal;
			}
			return HighlightState.Normal;
		}


		HighlightState GetStateFromSeries(HighlightType itemType, SeriesPointInfo spi)
		{
			int series = spi.Series;
			// A negative series index stays normal, and when Series selects one series, every
			// other series is dimmed.
			if (series < 0) return HighlightState.Normal;
			if (Series >= 0 && series != Series) return HighlightState.Dimmed;
			SeriesAttributes seriesAttributes = chart.Series[spi.Series];
			if (pane != null && pane != seriesAttributes.Pane) return HighlightState.Normal; // impossible to dim series from different pane

			Axis axisZ;
			IDataArray dataZ;
			// The series' Y axis and Y data are used for a Y axis, and its X axis and X data
			// otherwise.
			if (axis.IsY())
			{
				axisZ = seriesAttributes.AxisY;
				dataZ = chart.Data.Y;
			}
			else
			{
				axisZ = seriesAttributes.AxisX;
				dataZ = chart.Data.X;
			}

			// Series plotted against a different axis of the same orientation are dimmed.
			if (axis != axisZ) return HighlightState.Dimmed;
			if (!dataZ.HasData) return HighlightState.Normal;
			if (valuesTest == HighlightCondition.None) return HighlightState.Normal;
			if (itemType != HighlightType.SeriesPoint) return HighlightState.Normal;

			int point = spi.Point;
			// A negative point index means the series as a whole, which is highlighted.
			if (point < 0) return HighlightState.Highlighted;

			HighlightState state = CheckDataValue(dataZ[series, point]);
			// For a segment between two connected markers, both ends must pass. For example, with
			// GreaterThan 10 and points 12 then 8, the segment is dimmed.
			if (spi.InBetween && spi.ConnectedMarkers && state == HighlightState.Highlighted && point + 1 < chart.Data.Points)
				state = CheckDataValue(dataZ[series, point + 1]);

			return state;
		}

		/// <summary>
		/// Number of series to highlight. This method should be overriden in derived class if Series property is to be supported in AxisValue.
		/// </summary>
		protected virtual int Series
		{
			get
			{
				return -1;
			}
		}

		/// <summary>
		/// For Axis and AxisValue items, the caller's AxisValue object is overwritten with this
		/// resolver's axis and value.
		/// </summary>
		public Highlightable CanHighlight(HighlightType itemType, object item)
		{
			switch (itemType)
			{
				case HighlightType.Series:
					if (this.valuesTest == HighlightCondition.None)
						return Highlightable.Yes | Highlightable.Unknown;
					if (Series >= 0) return Highlightable.Yes | Highlightable.Unknown;
					break;
				case HighlightType.SeriesPoint:
					if (this.valuesTest != HighlightCondition.None)
						return Highlightable.Yes | Highlightable.Unknown;
					break;
				case HighlightType.Axis:
				case HighlightType.AxisValue:
					if (itemType == HighlightType.Axis || this.showAxisValue)
					{
						AxisValue axisValue = (AxisValue)item;
						axisValue.Axis = axis;
						axisValue.Value = value;
						return Highlightable.Yes;
					}
					break;
			}
			return Highlightable.No;
		}

		/// <summary>
		/// Returns true only when the Shift state changed and the condition can be inverted; with
		/// None, the flag is kept and false is returned.
		/// </summary>
		bool IHighlightResolver.OnKey(bool forced, KeyEventArgs e)
		{
			if (this.inverted != e.Shift)
			{
				HighlightCondition condition = InvertCondition(valuesTest);
				if (valuesTest == condition) return false;
				inverted = e.Shift;
				return true;
			}
			return false;
		}


		HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
		{
			return new HighlightingEventArgs(axis);
		}
	}
}
