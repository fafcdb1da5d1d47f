/*
 * Internal two-value marker: None (0) or Changed (1).
 */
using System.Windows.Forms;

namespace DravoTec.WinForms
{
	internal enum ConditionalExtensionChanged
	{
		None,
		Changed
	}
}
