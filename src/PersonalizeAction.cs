/*
 * Whether personalization is being saved (0) or loaded (1).
 */
namespace DravoTec.WinForms
{
	public enum PersonalizeAction
	{
		Save,
		Load
	}
}
