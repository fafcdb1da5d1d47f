namespace DravoTec.WinForms.Internal
{
	using System;

	public interface ILink
	{
		string FinalUrl { get; }
		string Target { get; }
		bool IsEmpty { get; }
		bool PostBack { get; }
	}
}
