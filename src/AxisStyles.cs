using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Provides extra control over how axes work.
	/// </summary>
	[Flags]
	public enum AxisStyles
	{
		/// <summary>
		/// Hides the labels from the Axis.
		/// </summary>
		HideText = 0x1,
		/// <summary>
		/// Causes events related to the Axis to be fired.
		/// </summary>
		Notify = 0x2,
		Show2Levels = 0x4,
		/// <summary>
		/// Causes the wrapping of labels to not occur and for labels to be shown
		/// in a single row.
		/// </summary>
		SingleLine = 0x8,
		BreakZero = 0x20,
		Hide = 0x40,
		NotClipped = 0x80,
		Centered = 0x200,
		RotateText = 0x400,
		LongTick = 0x800,
		AutoScale = 0x1000,
		ForceZero = 0x2000,
		ShowEnds = 0x4000,
		RoundStep = 0x8000,
		IgnoreLabels = 0x10000,
		GridFront = 0x20000,
		Inverted = 0x40000,
		DetectArea = 0x80000,
		ShowIntermediateLogLabels = 0x100000,
		AutoMinorStep = 0x200000,
		AutoFirstLabel = 0x400000,
		AutoCenter = 0x800000,
		FixRightAligned = 0x1000000,
		/// <summary>
		/// Labels may be automatically wrapped if they overlap each other.
		/// </summary>
		AutoLabelLayout = 0x2000000,
		AllowHalf = 0x4000000,
		HighlightValues = 0x8000000,
		LeftAligned = 0x10000000,
		DoNotReset = 0x20000000,
		/// <summary>
		/// Default 0xee8b828 = SingleLine | BreakZero | LongTick | AutoScale | ForceZero |
		/// RoundStep | DetectArea | AutoMinorStep | AutoFirstLabel | AutoCenter | AutoLabelLayout |
		/// AllowHalf | HighlightValues. No member is zero.
		/// </summary>
		Default = 0xee8b828
	}
}
