/*
 * Internal bit flags that name which chart parts need updating. GalleryPaletteUpdate is
 * GalleryUpdate plus PaletteUpdate (128 + 256 = 384), and All sets the low 28 bits.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	internal enum ChartActions
	{
		DataUpdate = 1,
		BorderUpdate = 2,
		BackgroundUpdate = 4,
		LegendUpdate = 8,
		TitleUpdate = 16,
		Update32 = 32,
		ExtensionUpdate = 64,
		GalleryUpdate = 128,
		PaletteUpdate = 256,
		GalleryPaletteUpdate = 384,
		SeriesUpdate = 512,
		PointUpdate = 1024,
		ConditionalUpdate = 2048,
		Update4096 = 4096,
		AxisUpdate = 8192,
		ToolBarUpdate = 16384,
		PersonalizeUpdate = 32768,
		All = 268435455
	}
}
