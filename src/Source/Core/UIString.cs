namespace DravoTec.WinForms.Internal
{
	using System;

	public enum UIString
	{
		Name,
		Id,
		Text,
		Description,
		Location,
		ToolTip,
		ToolTipText,
		DataHint,
		FinalUrl,
	}
}
