/*
 * Internal redraw bits. Invalidate and Erase are aliases of Mode2 and Mode4.
 */
using System.Windows.Forms;

namespace DravoTec.WinForms
{
	internal enum RedrawMode
	{
		Mode1 = 1,
		Mode2 = 2,
		Mode4 = 4,
		Mode16 = 16,
		Invalidate = Mode2,
		Erase = Mode4
	}
}
