/*
 * Internal indices for extension hook points, numbered zero through eight.
 */
namespace DravoTec.WinForms
{
	internal enum ExtensionHook
	{
		Hook0,
		Hook1,
		Hook2,
		Hook3,
		Hook4,
		Hook5,
		XMethod,
		Control,
		Mouse
	}
}
