/*
 * Bit flags that choose which parts of a chart a file holds. All is DataBind * 2 - 1 = 0xFFFFF,
 * which covers every bit up to DataBind. ReuseExtensions, TitlesText and CustomGridlinesText sit
 * above All, and WorkSpaceMask combines the two text bits.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum FileContents
	{
		General = 1,
		Fonts = 2,
		Scale = 4,
		Titles = 8,
		ColorsAndStyles = 0x10,
		SeriesAttributes = 0x20,
		PerPointAttributes = 0x40,
		Text = 0x80,
		Data = 0x200,
		DockableBars = 0x400,
		Extensions = 0x800,
		PrinterInfo = 0x1000,
		Pictures = 0x2000,
		AxisSections = 0x4000,
		CustomGridlines = 0x8000,
		License = 0x10000,
		Internet = 0x20000,
		ScrollZoomInfo = 0x40000,
		DataBind = 0x80000,
		All = DataBind * 2 - 1,
		ReuseExtensions = 0x100000,
		TitlesText = 0x200000,
		CustomGridlinesText = 0x400000,
		Template = 0x10EC3B,
		Default = 0x1CFFFF,
		None = 0,
		WorkSpaceMask = TitlesText | CustomGridlinesText
	}
}
