/*
 * Shadow choices: None, Fixed or Realistic.
 */
namespace DravoTec.WinForms
{
	public enum Shadow
	{
		None,
		Fixed,
		Realistic
	}
}
