/*
 * Bit flags for reading a data source. Default is RewindBeforeReading alone, and no member uses a
 * bit below 8.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum DataSourceStyles
	{
		KeepScale = 8,
		Transpose = 0x10,
		UseBlobText = 0x20,
		KeepSeriesLegend = 0x40,
		KeepLabels = 0x80,
		ReadXValues = 0x200,
		ReadYFromValues = 0x400,
		DatesAsLabels = 0x800,
		RewindBeforeReading = 0x1000,
		None = 0,
		Default = (int)RewindBeforeReading
	}
}
