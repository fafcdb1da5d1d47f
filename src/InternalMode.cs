/*
 * Three internal mode values, numbered 0 to 2.
 */
namespace DravoTec.WinForms
{
	internal enum InternalMode
	{
		Mode0,
		Mode1,
		Mode2
	}
}
