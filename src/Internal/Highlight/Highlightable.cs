using System;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Describes the capability of highlighing a specific item.
	/// </summary>
	[Flags]
	public enum Highlightable
	{
		/// <summary>
		/// The item can't be highlighted.
		/// </summary>
		No = 0x0001,
		/// <summary>
		/// The item can be highlighted.
		/// </summary>
		Yes = 0x0002,
		/// <summary>
		/// Whether the item can be highlighted isn't known.
		/// </summary>
		Unknown = 0x0004
	}
}
