/*
 * Event codes sent to bars, from Init (0) to VisibleChanged (11).
 */
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	public enum BarEvent
	{
		Init,
		ChangeDock,
		ChangeClient,
		SizeChanged,
		BestSize,
		SetDoubleBuffer,
		ShowContextMenu,
		ParentVisible,
		PrepareGraphics,
		ChangeColors,
		Repaint,
		VisibleChanged
	}
}
