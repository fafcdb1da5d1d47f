using System;

namespace DravoTec.WinForms.Internal {
	/// <summary>
	/// Selects which drawing operations of an <see cref="IGraphicsEx"/> are antialiased and with which quality.
	/// </summary>
	[Flags]
	public enum SmoothFlags {
		/// <summary>No smoothing: lines, fills and text are drawn aliased.</summary>
		None = 0,
		/// <summary>Plain aliased drawing, used for dashed lines (same as <see cref="None"/>).</summary>
		AliasNormal = None,
		/// <summary>Lines, outlines, arcs and curves are antialiased.</summary>
		Graphics = 0x01,
		/// <summary>Filled shapes are antialiased.</summary>
		Fill = 0x02,
		/// <summary>Lines and fills are antialiased.</summary>
		Smooth = Graphics | Fill,
		/// <summary>The bits that smooth shapes (lines and fills), without the text and quality bits.</summary>
		SmoothFlag = Smooth,
		/// <summary>Smoothed shapes use the high quality smoothing mode.</summary>
		SmoothingMode = 0x04,
		/// <summary>Pixels are offset by half a pixel for higher quality antialiasing.</summary>
		PixelOffsetMode = 0x08,
		/// <summary>Favour speed over quality (fast pixel offset, compositing and image interpolation).</summary>
		LowQuality = 0x10,
		/// <summary>Text is antialiased.</summary>
		Text = 0x20,
		/// <summary>Every shape smoothing option (text is controlled apart by <see cref="Text"/>).</summary>
		All = Smooth | SmoothingMode | PixelOffsetMode
	}
}
