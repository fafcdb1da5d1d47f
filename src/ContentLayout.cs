/*
 * Content placement choices: Spread, Near, Center or Far.
 */
namespace DravoTec.WinForms
{
	public enum ContentLayout
	{
		Spread,
		Near,
		Center,
		Far
	}
}
