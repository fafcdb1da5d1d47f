namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Colors of the chart elements taken from the palette (Palette.GetElementColor indexes its element map,
	/// 28 entries, with these values).
	/// </summary>
	public enum ElementColor
	{
		Background = 0,
		Border = 1,
		PlotAreaColor = 2,
		Axes = 3,
		Grid = 4,
		AxisSectionBack = 5,		// interlaced grid
		Text = 6,
		TitleBackground = 7,
		TitleForeground = 8,
		LegendBackground = 9,
		LegendText = 10,
		DataGrid = 11,
		DataGridBackColorData = 12,
		DataGridBackColorDataAlternate = 13,
		DataGridBackColorHeader = 14,
		DataGridGridColor = 15,
		DataGridTextColorData = 16,
		DataGridTextColorDataAlternate = 17,
		DataGridTextColorHeader = 18,
		PointLabel = 19,
		ScrollBar = 20,
		ActiveBorder = 21,
		ActiveAnchor = 22,
		Favorite = 23,
		FavMonoColor = 24,
		NeutralGray = 25,
		Dark = 26,
		LoopMarker = 27,

		// Same palette entries under the names some elements use
		AxisLine = Axes,
		Clear = Axes,
		GridLine = Grid,
		GridText = Text,
		ImageText = Text,
		Ink = Text,
		SeriesTitle = Text,
		DataLabels = PointLabel,
		LabelContent = PointLabel
	}
}
