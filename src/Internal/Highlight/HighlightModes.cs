using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Describes all possible highlighting mode values.
	/// </summary>
	[Flags]
	public enum HighlightModes
	{
		/// <summary>
		/// No highlighting.
		/// </summary>
		None = 0,
		/// <summary>
		/// Highlighting is off (same as <see cref="None"/>).
		/// </summary>
		Off = None,
		/// <summary>
		/// Highlighted.
		/// </summary>
		On = 1,
		/// <summary>
		/// Highlight target.
		/// </summary>
		Dimmed = 2,
		/// <summary>
		/// Highlight URL.
		/// </summary>
		Url = 4,
		/// <summary>
		/// State mask.
		/// </summary>
		StateMask = On | Dimmed | Url,
		/// <summary>
		/// Transition highlight.
		/// </summary>
		Transition = 0x100,
		/// <summary>
		/// Global changes.
		/// </summary>
		GlobalChange = 0x200,
		/// <summary>
		/// Immediate.
		/// </summary>
		Immediate = 0x00010000,
		/// <summary>
		/// URL check.
		/// </summary>
		UrlCheck = Immediate
	}
}
