/*
 * Number, currency, percentage and date or time formats for axis values.
 */
using System;

namespace DravoTec.WinForms
{
	public enum AxisFormat
	{
		None,
		Number,
		Currency,
		Scientific,
		Percentage,
		Date,
		LongDate,
		Time,
		DateTime
	}
}
