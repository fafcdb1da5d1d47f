/*
 * Fill choices: Solid, Monochrome, Pattern, Gradient or Winding.
 */
namespace DravoTec.WinForms
{
	public enum FillMode
	{
		Solid,
		Monochrome,
		Pattern,
		Gradient,
		Winding
	}
}
