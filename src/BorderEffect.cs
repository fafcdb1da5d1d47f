/*
 * Border effect options, from None to Shadow, numbered 0 to 5.
 */
namespace DravoTec.WinForms
{
	public enum BorderEffect
	{
		None,
		Raised,
		Light,
		Dark,
		Opposite,
		Shadow
	}
}
