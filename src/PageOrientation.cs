/*
 * Page orientation: Default, Portrait or Landscape.
 */
namespace DravoTec.WinForms
{
	public enum PageOrientation
	{
		Default,
		Portrait,
		Landscape
	}
}
