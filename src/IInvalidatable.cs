/*
 * Internal contract for objects that can be told to invalidate themselves.
 */
namespace DravoTec.WinForms
{
	internal interface IInvalidatable
	{
		void Invalidate();
	}
}
