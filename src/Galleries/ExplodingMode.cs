/*
 * Exploding choices: None, All, the First item or the Last.
 */
using System.Windows.Forms;

namespace DravoTec.WinForms.Galleries
{
	public enum ExplodingMode
	{
		None,
		All,
		First,
		Last
	}
}
