namespace DravoTec.WinForms.Internal
{
	using System;

	public interface IHitTest
	{
		IHitTestElement HitTest(int x, int y);
	}
}
