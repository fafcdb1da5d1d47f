/*
 * Computes numeric axis scaling. ClearRange widens a min/max pair to round bounds, and
 * ComputeMajorStep turns a rough step into a round major step with a matching minor step.
 * NextTickPosition and ResolveTickOffset then walk tick positions using the inherited step, index
 * and position fields. Because NextTickPosition resets that state, it must run before any
 * ResolveTickOffset call. When the data array has values, ticks follow those values through the
 * base MoveToNext; otherwise ticks are spaced by step, and a nonzero LogBase makes the step grow
 * by powers of that base.
 */
using System;
namespace DravoTec.WinForms
{
    internal class LabelScale : ScaleBase, AxisLabelFormatter
    {
        public LabelScale(Axis axis, IDataArray data, int count) : base(axis, data, count)
        {
        }
        public virtual void ClearRange(ref double min, ref double max)
        {
            bool forceZero = (this.axis.Style & AxisStyles.ForceZero) != 0;
            double logBase = this.axis.LogBase;
            // On a log axis the bounds become LogBase raised to the rounded-down and rounded-up
            // ToLogScale values, and the linear rounding below is skipped; ForceZero sets min to 0
            // instead.
            if (logBase != 0.0)
            {
                if (forceZero)
                {
                    min = 0.0;
                }
                else
                {
                    min = Math.Pow(logBase, GeometryHelper.FloorWithTolerance(this.axis.ToLogScale(min)));
                }
                max = Math.Pow(logBase, GeometryHelper.CeilingWithTolerance(this.axis.ToLogScale(max)));
                return;
            }
            // ForceZero stretches the range to include zero, so only the bound on the side away
            // from zero moves.
            if (forceZero && min > 0.0)
            {
                min = 0.0;
            }
            if (forceZero && max < 0.0)
            {
                max = 0.0;
            }
            double range = Math.Abs(max - min);
            // A zero span has no magnitude to round to, so equal bounds are returned unchanged.
            if (range == 0.0)
            {
                return;
            }
            // Rounding starts at the span's own power of ten and refines one power at a time until
            // the rounded span is at most 10% wider than the original. For min 0.5, max 9.5 (range
            // 9), unit 1 gives 0..10, which is too wide since 10 > 9.9, so unit 0.1 gives
            // 0.5..9.5. With ForceZero, low keeps min and only max is rounded.
            int exponent = (int)GeometryHelper.FloorWithTolerance(Math.Log10(range));
            double low = min;
            double high = max;
            do
            {
                double unit = Math.Pow(10.0, (double)exponent);
                high = GeometryHelper.CeilingWithTolerance(max / unit) * unit;
                if (!forceZero)
                {
                    low = GeometryHelper.FloorWithTolerance(min / unit) * unit;
                }
                exponent--;
            }
            while (Math.Abs(high - low) > 1.1 * range);
            min = low;
            max = high;
        }
        public virtual void ComputeMajorStep(double range, ref double step, ref double minorStep)
        {
            AxisFormat format = this.axis.LabelsFormat.Format;
            int dec = this.AdjustDecimals(format, this.axis.LabelsFormat.Decimals);
            // Subtracting 0.5 before flooring picks a unit near a tenth of the range: range 100
            // gives exponent 1 and unit 10, so a step of 13 is rounded up to 20.
            int exponent = (int)GeometryHelper.FloorWithTolerance(Math.Log10(range) - 0.5);
            double unit = Math.Pow(10.0, (double)exponent);
            double factor = Math.Pow(10.0, (double)dec);
            double value = GeometryHelper.CeilingWithTolerance(step / unit) * unit;
            // If rounding overshoots by more than 10% of the range, a unit ten times finer is
            // tried, but only while it stays above the smallest value the label decimals can show.
            if (value - step > 0.1 * range)
            {
                unit /= 10.0;
                if (unit > Math.Pow(10.0, (double)(-dec)))
                {
                    value = GeometryHelper.CeilingWithTolerance(step / unit) * unit;
                }
            }
            if ((this.axis.Style & AxisStyles.AutoMinorStep) == 0)
            {
                minorStep = 0.0;
            }
            else if (value >= 2.0 * step)
            {
                // When rounding at least doubled the requested step, the minor step is a tenth of
                // the major one.
                minorStep = value / 10.0;
            }
            else
            {
                // The leading digit of the major step sets the minor step: digit 1 is read as 10
                // of the next smaller unit, digits up to 5 get one unit, 6, 8 and 10 get two, 7
                // gets seven and 9 gets three. For example, major 20 with unit 10 gives minor 10.
                int digit = (int)GeometryHelper.FloorWithTolerance(value / unit);
                if (digit == 1)
                {
                    digit = 10;
                    unit /= 10.0;
                }
                if (digit <= 5)
                {
                    minorStep = 1.0;
                }
                else if (digit == 6 || digit == 8 || digit == 10)
                {
                    minorStep = 2.0;
                }
                else if (digit == 7)
                {
                    minorStep = 7.0;
                }
                else if (digit == 9)
                {
                    minorStep = 3.0;
                }
                minorStep = minorStep * unit;
            }
            // AllowHalf halves a major step that rounding doubled, provided the half still exceeds
            // one unit of the last label decimal.
            if ((this.axis.Style & AxisStyles.AllowHalf) != 0 && value >= step * 2.0 && value > 2.0 / factor)
            {
                value /= 2.0;
            }
            // Both steps are rounded up to the number of decimals the labels use.
            step = GeometryHelper.CeilingWithTolerance(value * factor) / factor;
            minorStep = GeometryHelper.CeilingWithTolerance(minorStep * factor) / factor;
        }
        public virtual double NextTickPosition(double start, double origin, double increment, ref bool visible)
        {
            // Reset must run first: it rewinds the data index and decides whether ticks follow
            // data values.
            this.Reset();
            this.step = Math.Abs(increment);
            start = base.SeekFirstValue(start, origin);
            if ((this.axis.Style & AxisStyles.AutoFirstLabel) == 0)
            {
                return 0.0;
            }
            // On a log axis the step is scaled by LogBase raised to start - origin, and the first
            // offset is 0.
            if (this.axis.LogBase != 0.0)
            {
                this.step *= Math.Pow(this.axis.LogBase, start - origin);
                return 0.0;
            }
            // Without data, the result is the distance from start to the first multiple of step at
            // or above it; start 3.2 with step 2 gives position 4 and offset 0.8. With data,
            // MoveToNext returns the number of values in the first interval minus one.
            double position = Math.Ceiling(start / this.step) * this.step;
            return this.MoveToNext(true, position - start, ref position);
        }
        public virtual double ResolveTickOffset(double value, double origin, out bool fromData, out bool showLabel, ref double position)
        {
            showLabel = true;
            fromData = this.UsesData;
            value = this.GetLastPosition(value);
            double logBase = this.axis.LogBase;
            // On a log axis the step grows by LogBase once value exceeds step*(LogBase +
            // 1/LogBase) - step. With base 10 and step 1 that means above 9.1, so the step becomes
            // 10 and the label shows. Otherwise a label shows only on the step value itself or
            // when ShowIntermediateLogLabels is set.
            if (logBase == 0.0)
            {
                showLabel = true;
            }
            else if (value + this.step > this.step * logBase + this.step / logBase)
            {
                this.step *= logBase;
                showLabel = true;
            }
            else
            {
                showLabel = (value == this.step || (this.axis.Style & AxisStyles.ShowIntermediateLogLabels) != 0);
            }
            // The offset to the next tick is the step, or a count of data entries in data mode.
            return this.MoveToNext(false, this.step, ref position);
        }
        /// <summary>
        /// The base class calls this to push a tick position forward past data values it has fallen
        /// behind.
        /// </summary>
        protected override double AdvanceDate(double value)
        {
            return value + this.step;
        }
        public virtual string FormatValue(double value, ValueFormat format)
        {
            return format.FormatNumber(value);
        }
        private int AdjustDecimals(AxisFormat format, int decimals)
        {
            if (format == AxisFormat.Percentage)
            {
                // Percentage labels get two extra decimals.
                decimals += 2;
                return decimals;
            }
            if (format == AxisFormat.Scientific)
            {
                // Scientific format removes as many decimals as the power of ten of the larger
                // absolute axis bound. With bound 5000, exponent is 3 and 2 decimals become -1, so
                // steps round to multiples of 10.
                double magnitude = Math.Max(Math.Abs(this.axis.Min), Math.Abs(this.axis.Max));
                int exponent = (int)(Math.Ceiling(Math.Log10(magnitude)) - 1.0);
                decimals -= exponent;
            }
            return decimals;
        }
    }
}
