/*
 * Places ticks at uneven intervals taken from a repeating list of step sizes, and falls back to
 * the base label scale when no list is given. NextTickPosition walks the list from the origin to
 * find the first tick and leaves stepIndex on the next step, which AdvanceDate then uses in a
 * cycle.
 */
namespace DravoTec.WinForms {
    internal class SteppedScale : LabelScale {
        private double[] steps;
        private int stepIndex;
        public SteppedScale(Axis axis, double[] steps)
            : base(axis, null, 0) {
            this.steps = steps;
        }
        public override double NextTickPosition(double start, double origin, double step, ref bool center) {
            if (this.steps == null) {
                return base.NextTickPosition(start, origin, step, ref center);
            }

            double value;
            this.stepIndex = 0;
            // Example: with steps {1, 2}, origin 0 and start 2.5, the values run 0, 1, 3, so the
            // offset is 0.5 and stepIndex is 0.
            for (value = origin; value < start; value += this.steps[this.stepIndex], this.stepIndex = (this.stepIndex + 1) % this.steps.Length) {
            }
            return value - start;
        }

        public override double ResolveTickOffset(double start, double end, out bool aligned, out bool stepFixed, ref double position) {
            stepFixed = true;
            aligned = true;
            if (this.steps != null) {
                return this.AdvanceDate(start) - start;
            }
            return base.ResolveTickOffset(start, end, out aligned, out stepFixed, ref position);
        }

        protected override double AdvanceDate(double value) {
            if (this.steps != null) {
                // The sign of the previous step is kept, so a negative step walks the list
                // downward.
                this.step = this.step < 0 ? -this.steps[this.stepIndex] : this.steps[this.stepIndex];
                this.stepIndex = (this.stepIndex + 1) % this.steps.Length;
            }
            return value + this.step;
        }
    }
}
