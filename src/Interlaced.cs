/*
 * Interlacing direction: None, Horizontal or Vertical.
 */
namespace DravoTec.WinForms
{
	public enum Interlaced
	{
		None,
		Horizontal,
		Vertical
	}
}
