namespace DravoTec.WinForms
{
	public enum HitType
	{
		None,
		Point,
		Between,
		PointZone,
		Axis,
		AxisBackSection,
		LabelValue,
		GridLine,
		Title,
		LegendBoxItem,
		DockableBar,
		Pane,
		Splitter,
		ScrollBar,
		Zoom,
		MouseCursor,
		Hint,
		HighlightObject,
	}
}
