/*
 * Public bit flags for chart behaviour and painting, with each named style on its own bit.
 */
using System;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms
{
	[Flags]
	public enum ChartStyles
	{
		TrackMouse = 1,
		DoubleBuffer = 2,
		GetTipDrag = 4,
		NoLegInvalidate = 8,
		PaintMarker = 0x20,
		OnlyChart = 64,
		SideBySide = 0x100,
		Monochrome = 0x200,
		CacheImage = 0x400,
		ExportXValues = 0x4000,
		FastLegends = 0x8000,
		Crosshairs = 0x10000,
		ToolTips = 0x20000,
		MenusOnDemand = 0x40000,
		ScrollBars = 0x80000,
		AllowScroll = 0x100000,
		ForceDataDriven = 0x200000,
		AssemblyNameOnly = 0x8000000,
		NoTextSmoothing = 0x10000000,
		PaintNoChart = 0x20000000,
		HideZLabels = 0x40000000,
		Custom = 0x1000,
		/// <summary>
		/// 0x1e4402 turns on DoubleBuffer, CacheImage, ExportXValues, ToolTips, MenusOnDemand,
		/// ScrollBars and AllowScroll.
		/// </summary>
		Default = 0x1e4402
	}
}
