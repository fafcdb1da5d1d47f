/*
 * Bit flags for data provider behaviour, one bit per option. None is zero.
 */
using System;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum DataProviderFlags
	{
		None = 0,
		ColumnNames = 1,
		DelayReadToBind = 2,
		AllocHidden = 4,
		ChangedEvent = 8,
		RequiredDataSize = 16,
		HasData = 32,
		Simplified = 64
	}
}
