/*
 * Chooses calendar-aware tick steps for a date axis and turns tick values into month, quarter,
 * year or numeric labels. ComputeMajorStep rounds a raw step up to whole years or replaces it with
 * an entry of the step table. NextTickPosition then sorts that step into year, quarter, month,
 * half-month or week mode, picks label formats and aligns the first tick to a calendar boundary.
 * AdvanceDate and ResolveTickOffset use the mode flags to walk from tick to tick, and FormatValue
 * uses the chosen formats, so NextTickPosition has to run before them in each layout.
 */
namespace DravoTec.WinForms {
    using System;
    using System.Globalization;

    // Defines ability to format, convert and show values with date-time notation
    internal class DateScale : ScaleBase, AxisLabelFormatter {
        /// <summary>
        /// Set only when automatic first labels are on; it makes month steps land on the last day
        /// of each month.
        /// </summary>
        private bool snapToMonthEnd;
        
        /// <summary>
        /// Mode flags derived from the step in NextTickPosition. quarterSteps is only set together
        /// with monthSteps, and year, month, half-month and week modes never hold at the same time.
        /// </summary>
        private bool monthSteps;
        private bool yearSteps;
        private bool halfMonthSteps;
        private bool weekSteps;
        private bool quarterSteps;
        
        // year of the last label that showed the year
        private int lastYear;
        
        /// <summary>
        /// Date format for tick labels; null makes FormatValue fall back to numeric formatting.
        /// </summary>
        private string labelFormat;
        /// <summary>
        /// Suffix added to month or quarter labels on the first label of each new year.
        /// </summary>
        private string yearFormat;

        // triples of threshold, major step and minor step, in days
        private static double[] stepTable = new double[] {
            180, 365, 30,
            90, 180, 30,
            60, 90, 30,
            30, 60, 15,
            14, 30, 7,
            7, 15, 7,
            1, 7, 1,
            0.5, 1, 1,
            0.25, 0.5, 0.041666666666666664,
            0.125, 0.25, 0.041666666666666664,
            0.08333333333333333, 0.125, 0.041666666666666664,
            0.041666666666666664, 0.08333333333333333, 0.041666666666666664,
            0.020833333333333332, 0.041666666666666664, 0.010416666666666666,
            0.010416666666666666, 0.020833333333333332, 0.003472222222222222,
            0.006944444444444444, 0.010416666666666666, 0.003472222222222222,
            0.003472222222222222, 0.006944444444444444, 0.003472222222222222,
            0.0006944444444444445, 0.003472222222222222, 0.0006944444444444445,
            0.00034722222222222224, 0.0006944444444444445, 0.00017361111111111112,
            0.00017361111111111112, 0.00034722222222222224, 5.787037037037037e-05,
            0.00011574074074074075, 0.00017361111111111112, 5.787037037037037e-05,
            5.787037037037037e-05, 0.00011574074074074075, 5.787037037037037e-05,
            1.1574074074074073e-05, 5.787037037037037e-05, 1.1574074074074073e-05,
            5.787037037037037e-06, 1.1574074074074073e-05, 1.1574074074074073e-05
        };

        /// Creates axis date-time labels formatter
        /// <param name="axis">Linked axis</param>
        /// <param name="data">Linked data array</param>
        /// <param name="index">Index of linked data array</param>
        public DateScale(Axis axis, IDataArray data, int index)
            : base(axis, data, index) {
        }
        public void ClearRange(ref double min, ref double max) {
        }
        // Calculate step min,max value based on current data scale
        public void ComputeMajorStep(double value, ref double step, ref double minorStep) {
            // if data is bigger than a year, round to whole years
            if (step > 365) {
                // Example: a step of 800 days gives 3 years, so step becomes 1095 and the minor
                // step is ceil(0.3) years, which is 365. A step of exactly 365 is not caught here
                // and goes to the table instead.
                double years = Math.Ceiling(step / 365);
                step = years * 365;
                minorStep = Math.Ceiling(years / 10) * 365;
                return;
            }

            // Stays 0 when no table row applies, which keeps the step unchanged below.
            double majorStep = 0;
            double autoMinorStep = 0;
            AxisFormat format = this.axis.LabelsFormat.Format;
            // Outside the DateTime and Time formats whole days are the finest step. No table
            // lookup happens in that case, and the minor step becomes 1 through the zero-major
            // branch.
            if (format != AxisFormat.DateTime && format != AxisFormat.Time && step < 1) {
                // step below 1 are considered as 1
                step = 1;
            }
            else {
                // take the first threshold exceeded by the step
                for (int i = 0; i < stepTable.Length; i += 3) {
                    // Rows go from coarse to fine. For example, a step of 200 matches the first
                    // row and becomes 365 with minor step 30, and a step of 10 matches the row for
                    // 7 and becomes 15 with minor step 7.
                    if (step > stepTable[i]) {
                        majorStep = stepTable[i + 1];
                        autoMinorStep = stepTable[i + 2];
                        break;
                    }
                }
            }

            // Reached for the clamped step of 1 and for steps no larger than the smallest
            // threshold; both keep their step and also use it as the minor step.
            if (majorStep == 0) {
                minorStep = step;
                return;
            }

            step = majorStep;
            // Without AutoMinorStep, minor ticks are turned off by setting the minor step to 0.
            if ((this.axis.Style & AxisStyles.AutoMinorStep) == 0) {
                minorStep = 0;
                return;
            }

            minorStep = autoMinorStep;
        }
        // Adjust some scale parameters to make more comfortable layout
        public double NextTickPosition(double start, double origin, double step, ref bool center) {
            bool labelFits = false;

            this.Reset();

            this.step = Math.Abs(step);
            start = base.SeekFirstValue(start, origin);

            // Reset special cases of adjusting logic
            this.snapToMonthEnd = this.monthSteps = this.yearSteps = this.halfMonthSteps = this.weekSteps = this.quarterSteps = false;
            // FormatValue compares years against lastYear, and -1 matches no year, so the first
            // label after this call carries the year suffix.
            this.lastYear = -1; // invalidate cache

            // Steps of 365 to 729 days are one-year steps whose labels fit between ticks. Steps of
            // 730 days or more still move by whole years but are not centered.
            if (this.step >= 365) {
                this.yearSteps = true;
                labelFits = this.step < 730;
            }
            else {
                // Truncation and integer division: 90 gives 3 months (quarters), 60 gives 2 months
                // with no centering, and 45 gives 1 but fails the check because 30 is not 45.
                int months = (int)this.step / 30;
                if (months * 30 == this.step) {
                    this.monthSteps = true;
                    if (months == 3) {
                        this.quarterSteps = true;
                        labelFits = true;
                    }
                    else {
                        labelFits = months == 1;
                    }
                }
                else if (this.step == 15) {
                    this.halfMonthSteps = true;
                }
                else if (this.step == 7) {
                    this.weekSteps = true;
                }
            }

            this.labelFormat = null;
            this.yearFormat = null;
            // Without AutoFirstLabel the mode flags stay set for AdvanceDate, but no label format
            // is chosen and 0 is returned as the offset.
            if ((this.axis.Style & AxisStyles.AutoFirstLabel) == 0) {
                return 0;
            }

            // Labels are centered between ticks only for one-month, quarter and one-year steps,
            // and only when AutoCenter is on. A center flag the caller already set stays true.
            if ((this.axis.Style & AxisStyles.AutoCenter) != 0 && labelFits) {
                center = true;
            }
            this.snapToMonthEnd = true;

            // Only centered labels get a date format; otherwise labelFormat stays null and
            // FormatValue prints numbers.
            if (center) {
                // Special case. Use the custom format if available
                this.labelFormat = this.axis.LabelsFormat.CustomFormat;
                this.yearFormat = null;
                if (!string.IsNullOrEmpty(this.labelFormat)) {
                    string[] formats = this.labelFormat.Split(';');
                    if (this.monthSteps) {
                        if (this.quarterSteps) {
                            this.labelFormat = formats.Length < 4 ? null : formats[3];
                        }
                        else {
                            this.labelFormat = formats.Length < 2 ? null : formats[1];
                        }
                        this.yearFormat = formats.Length < 3 ? null : formats[2];
                    }
                    else if (this.yearSteps) {
                        this.labelFormat = formats.Length < 5 ? null : formats[4];
                    }
                    else {
                        // Split on a non-empty string yields at least one element, so index 0
                        // always exists.
                        this.labelFormat = formats[0];
                    }
                }

                if (this.yearFormat == null) {
                    this.yearFormat = " `yy";
                }

                // Missing or empty custom entries fall back to built-in formats. Steps other than
                // month, quarter and year keep a null format and therefore get numeric labels.
                if (this.labelFormat == null || this.labelFormat.Length == 0) {
                    if (this.monthSteps) {
                        if (this.quarterSteps) {
                            // FormatValue replaces the {q} placeholder with the quarter number.
                            this.labelFormat = "Q{q}";
                        }
                        else {
                            this.labelFormat = this.axis.LabelsFormat.Format != AxisFormat.LongDate ? "MMM" : "MMMM";
                        }
                    }
                    else if (this.yearSteps) {
                        this.labelFormat = "yyyy";
                    }
                    else {
                        this.labelFormat = null;
                    }
                }
            }

            // Align the first label on the calendar
            DateTime dateTime = AdornmentPainter.DoubleToDate(start);
            if (this.monthSteps) {
                if (this.quarterSteps) {
                    // Rounds the month up to the end of its quarter. For example, May (5) gives
                    // (7/3)*3 = 6, so the first tick is June 30.
                    int mon = (dateTime.Month + 2) / 3 * 3;
                    dateTime = new DateTime(dateTime.Year, mon, DateTime.DaysInMonth(dateTime.Year, mon));
                }
                else {
                    int days = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
                    if (dateTime.Day != days) {
                        dateTime = new DateTime(dateTime.Year, dateTime.Month, days);
                    }
                }
            }
            else if (this.halfMonthSteps) {
                // Days 1 to 15 go to the 15th and later days go to the last day of the month,
                // which matches the sequence AdvanceDate produces.
                if (dateTime.Day <= 15) {
                    dateTime = new DateTime(dateTime.Year, dateTime.Month, 15);
                }
                else {
                    dateTime = new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month));
                }
            }
            else if (this.weekSteps) {
                // weekly steps start on the following Sunday
                dateTime = dateTime.AddDays(7 - (int)dateTime.DayOfWeek);
            }
            else if (this.yearSteps) {
                // Year steps start on December 31 of the start year.
                dateTime = new DateTime(dateTime.Year, 12, DateTime.DaysInMonth(dateTime.Year, 12));
            }
            else {
                // Other steps round start up to a multiple of the step; for example, start 10.3
                // with step 0.5 gives 10.5.
                dateTime = AdornmentPainter.DoubleToDate(Math.Ceiling(start / this.step) * this.step);
            }

            double t = AdornmentPainter.MakeDateTime(dateTime);
            // MoveToNext receives the offset from start to the aligned tick, with t as the
            // position it may update.
            return this.MoveToNext(true, t - start, ref t);
        }

        public double ResolveTickOffset(double start, double end, out bool aligned, out bool stepFixed, ref double position) {
            stepFixed = true;
            aligned = this.IsEnabled();
            // An empty or reversed range returns an offset of 1, and the position moves to the
            // last position only when the scale is enabled.
            if (start >= end) {
                if (this.IsEnabled()) {
                    position = this.GetLastPosition(start);
                }
                return 1;
            }

            // Otherwise the next calendar step is measured from the last position, not from the
            // raw start.
            start = this.GetLastPosition(start);
            return this.MoveToNext(false, this.AdvanceDate(start) - start, ref position);
        }
        /// <summary>
        /// Advances the value by one step, aligned to calendar dates
        /// </summary>
        /// <param name="value">Value to advance, time</param>
        /// <returns>Next value, time</returns>
        protected override double AdvanceDate(double value) {
            DateTime dateTime = AdornmentPainter.DoubleToDate(value);
            if (this.monthSteps) {
                // The month count comes from step/30, so a 90-day step advances 3 calendar months
                // whatever the month lengths are.
                dateTime = dateTime.AddMonths((int)(this.step / 30));
                // AddMonths keeps the day or clamps it, so Feb 28 plus one month is Mar 28.
                // Snapping moves it to Mar 31, which keeps ticks on month ends instead of drifting
                // to the 28th.
                if (this.snapToMonthEnd) {
                    int days = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
                    if (dateTime.Day < days) {
                        dateTime = dateTime.AddDays(days - dateTime.Day);
                    }
                }
            }
            else if (this.yearSteps) {
                // For example, a 1095-day step from ComputeMajorStep advances 3 calendar years.
                dateTime = dateTime.AddYears((int)(this.step / 365));
            }
            else if (this.halfMonthSteps) {
                int daysInMonth = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
                // Cycles through the 15th, the month end and the next month's 15th: Jan 10 goes to
                // Jan 15, Jan 20 goes to Jan 31, and Jan 31 goes to Feb 15.
                if (dateTime.Day < 15) {
                    dateTime = new DateTime(dateTime.Year, dateTime.Month, 15);
                }
                else if (dateTime.Day != daysInMonth) {
                    dateTime = new DateTime(dateTime.Year, dateTime.Month, daysInMonth);
                }
                else {
                    // The day is set to 15 before AddMonths, so the next month always has that
                    // day.
                    dateTime = new DateTime(dateTime.Year, dateTime.Month, 15);
                    dateTime = dateTime.AddMonths(1);
                }
            }
            else {
                // Week and other steps are plain additions in days, so weekly ticks stay on the
                // weekday of the aligned first tick.
                return value + this.step;
            }

            return AdornmentPainter.MakeDateTime(dateTime);
        }
        /// Returns string representation of current value
        public string FormatValue(double value, ValueFormat format) {
            // labelFormat is null unless NextTickPosition chose centered date labels.
            if (this.labelFormat == null) {
                return format.FormatNumber(value);
            }

            DateTime dateTime = AdornmentPainter.DoubleToDate(value);
            int year = dateTime.Year;
            CultureInfo cultureInfo = format.Culture;
            string text;
            if (this.quarterSteps) {
                // The quarter comes from the month; for example, May gives (5-1)/3+1 = 2.
                int quarter = (dateTime.Month - 1) / 3 + 1;
                text = this.labelFormat.Replace("{q}", quarter.ToString(cultureInfo));
            }
            else {
                text = this.labelFormat;
            }

            // The year suffix is added to the first month or quarter label of each year. This
            // relies on labels being formatted one after another in tick order after
            // NextTickPosition has reset lastYear.
            if (this.monthSteps && this.lastYear != year) {
                this.lastYear = year;
                return dateTime.ToString(text + this.yearFormat, cultureInfo);
            }
            return dateTime.ToString(text, cultureInfo);
        }
    }
    
}
