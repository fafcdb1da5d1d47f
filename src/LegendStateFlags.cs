/*
 * Two legend state bits, each with a role alias.
 */
namespace DravoTec.WinForms
{
	internal enum LegendStateFlags
	{
		Flag1 = 1,
		Flag2 = 2,
		NeedsLayout = Flag1,
		DockChanged = Flag2
	}
}
