namespace DravoTec.WinForms
{
	using System;

	public enum UITrackDirection
	{
		None = 0,
		Horizontal = 1,
		HorizontalOnly = Horizontal,
		Vertical = 2,
		VerticalOnly = Vertical,
		Both = 3,
		BothDirections = Both,
		Splitter = 4,
		Up = 5,
	}
}
