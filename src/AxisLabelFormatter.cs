/*
 * Internal contract for axis label logic. It adjusts a min–max range by reference and steps
 * through tick positions until the done flag is set. It resolves a tick offset, formats values and
 * reports whether it is enabled.
 */
using DravoTec.WinForms;

namespace DravoTec.WinForms
{
	internal interface AxisLabelFormatter
	{
		void ClearRange(ref double min, ref double max);

		void ComputeMajorStep(double step, ref double min, ref double max);

		double NextTickPosition(double value, double step, double max, ref bool done);

		double ResolveTickOffset(double min, double step, out bool adjustMin, out bool adjustMax, ref double offset);

		string FormatValue(double value, ValueFormat format);

		bool IsEnabled();
	}
}
