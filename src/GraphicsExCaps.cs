using System;

namespace DravoTec.WinForms {
	/// <summary>
	/// Capabilities of an <see cref="DravoTec.WinForms.Internal.IGraphicsEx"/> surface.
	/// </summary>
	[Flags]
	public enum GraphicsExCaps {
		/// <summary>No optional capability.</summary>
		None = 0,
		/// <summary>Lines are currently antialiased by the surface.</summary>
		AntiAliasing = 0x01,
		/// <summary>Pens draw start and end caps (round, arrow...).</summary>
		LineCap = 0x02
	}
}
