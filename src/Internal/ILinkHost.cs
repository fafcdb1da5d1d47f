namespace DravoTec.WinForms.Internal
{
	using System;

	public interface ILinkHost
	{
		bool HasUrls { get; set; }
		string ResolveUrl(string url);
		string GetCrossPostUrl(string url, string target);
		string GetPostBackUrl(string argument, bool validate);
		string ExpandMacros(string text, IUIObject owner);
		int GetExtensionIndex(object extension);
	}
}
