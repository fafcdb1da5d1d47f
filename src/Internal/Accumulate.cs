/*
 * Bit flags for accumulation, chosen per series or per value.
 */
using System;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum ACCUMFLAG
	{
		None = 0,
		Accumulate = 1,
		PerSeries = 2,
		PerValue = 4,
		ReplacePercentage = 8
	}
}
