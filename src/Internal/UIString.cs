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
		// the chart surface asks for the tool tip of the object under the mouse under this name
		ToolTipText = ToolTip,
		DataHint,
		FinalUrl,
	}
}
