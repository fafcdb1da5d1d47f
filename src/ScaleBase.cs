/*
 * Holds the shared cursor used to place ticks on data values: index points into the data array,
 * position is the current tick value and lastPosition the last one reached. Reset clears the index
 * and enables data mode only when data reports values. SeekFirstValue then finds the first visible
 * value, and MoveToNext advances across the data, calling the subclass's AdvanceDate to step
 * forward. Outside data mode these methods return their input unchanged.
 */
using System;
namespace DravoTec.WinForms
{
    internal abstract class ScaleBase
    {
        protected double step;
        protected Axis axis;
        private IDataArray data;
        private double lastPosition;
        private int index;
        private double position;
        private bool useData;
        /// <summary>
        /// Entries at or past count end the walk.
        /// </summary>
        private int count;
        protected abstract double AdvanceDate(double value);
        public ScaleBase(Axis axis, IDataArray data, int count)
        {
            this.data = data;
            this.axis = axis;
            this.count = count;
            this.Reset();
        }
        public bool UsesData
        {
            get
            {
                return this.useData;
            }
        }
        protected double MoveToNext(bool skipFirst, double increment, ref double current)
        {
            if (!this.useData)
            {
                return increment;
            }
            // Past the last entry the tick stays at the current position and the increment is
            // returned as is.
            int limit = this.count;
            if (this.index >= limit)
            {
                current = this.position;
                this.lastPosition = this.position;
                return increment;
            }
            double previous = this.position;
            int steps = 0;
            current = this.position;
            this.position += increment;
            // Values within a millionth of the increment count as equal to the position.
            double tolerance = increment / 1000000.0;
            bool reachedEnd = false;
            // The scan starts at index and skips hidden values. A visible value beyond the
            // advanced position ends the interval, unless it is the first entry scanned, in which
            // case AdvanceDate moves position forward until it catches up.
            for (; ; )
            {
                double value = this.data[this.index + steps];
                if (!DataValues.IsHiddenValue(value))
                {
                    previous = value;
                    if (previous > this.position + tolerance)
                    {
                        if (steps != 0)
                        {
                            break;
                        }
                        while (previous > this.position + tolerance)
                        {
                            this.position = this.AdvanceDate(this.position);
                        }
                    }
                }
                steps++;
                if (this.index + steps >= limit)
                {
                    reachedEnd = true;
                    break;
                }
            }
            // At the end, position moves to the last visible value, and the extra increment leaves
            // index past count so later calls take the early exit.
            if (reachedEnd)
            {
                if (Math.Abs(previous - this.position) > tolerance)
                {
                    steps++;
                }
                else
                {
                    this.index++;
                }
                this.position = previous;
            }
            this.index += steps;
            this.lastPosition = this.position;
            // The result is the number of entries consumed; skipFirst drops one for the opening
            // tick.
            if (skipFirst)
            {
                return steps - 1;
            }
            return steps;
        }
        protected void Reset()
        {
            this.index = 0;
            // Null data counts as no data.
            this.useData = (this.data?.HasData ?? false);
        }
        protected double SeekFirstValue(double start, double origin)
        {
            if (!this.useData)
            {
                return start;
            }
            // The truncated distance from origin selects the starting entry, and hidden entries
            // after it are skipped.
            this.index = (int)(start - origin);
            this.position = this.data[this.index];
            int limit = this.count;
            while (DataValues.IsHiddenValue(this.position))
            {
                this.index++;
                // If only hidden values remain, data mode is switched off with step 1, and the
                // axis minimum becomes the start.
                if (this.index >= limit)
                {
                    this.useData = false;
                    this.step = 1.0;
                    return this.axis.Min;
                }
                this.position = this.data[this.index];
            }
            return this.position;
        }
        protected double GetLastPosition(double fallback)
        {
            if (!this.useData)
            {
                return fallback;
            }
            return this.lastPosition;
        }
        // true when the ticks follow the values of the data (AxisLabelFormatter)
        public bool IsEnabled()
        {
            return this.useData;
        }
    }
}
