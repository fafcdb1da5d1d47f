namespace DravoTec.WinForms.Internal
{
	using System;

	public enum UIValue
	{
		Index,
		Series,
		SeriesIndex,
		Point,
		PointIndex,
		Color,
		BackColor,
		TextColor,
		Link,
		ILink,
		ULink,
		LinkColor,
		LinkData,
		TooltipEvent,
	}
}
