namespace DravoTec.WinForms.Internal
{
	using System;

	public enum UIValue
	{
		Index,
		Series,
		// the parts of the chart ask for the same value under these names too
		SeriesIndex = Series,
		Point,
		PointIndex = Point,
		Color,
		BackColor,
		TextColor,
		LinkColor,
		Link,
		ILink = Link,
		ULink = Link,
		LinkData = Link,
		TooltipEvent,
	}
}
