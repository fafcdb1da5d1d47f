/*
 * Stacking choices: No, Normal or Stacked100.
 */
namespace DravoTec.WinForms
{
	public enum Stacked
	{
		No,
		Normal,
		Stacked100
	}
}
