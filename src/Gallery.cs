/*
 * Chart gallery types. Radar and Polar share the value 0xB, so the two names are interchangeable.
 * Pareto, Pyramid and CurveArea take 7, 14 and 19 from the names before them.
 */
namespace DravoTec.WinForms
{
	public enum Gallery
	{
		None,
		Lines,
		Bar,
		Area,
		Scatter,
		Pie,
		Curve = 6,
		Pareto,
		Step = 8,
		HighLowClose,
		Surface = 10,
		Radar = 0xB,
		Polar = 0xB,
		Cube = 0xC,
		Doughnut = 13,
		Pyramid,
		Bubble = 0xF,
		OpenHighLowClose = 0x10,
		Candlestick = 0x11,
		Contour = 0x12,
		CurveArea,
		Gantt = 20
	}
}
