namespace DravoTec.WinForms.Internal
{
	using System;

	public interface IHitTestElement
	{
		HitType HitType { get; }
		object ContextData { get; }
	}
}
