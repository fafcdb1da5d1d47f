/*
 * IAmbient joins IFrameAmbient and ILinkHost and adds chart-wide services: design mode, culture,
 * strings, colors, series and axis queries, legend items and repaint requests.
 */
namespace DravoTec.WinForms.Internal
{
	using System.Drawing;
	using System.Globalization;
	using System.Windows.Forms;
	using System.Resources;

	public interface IAmbient : IFrameAmbient, ILinkHost
	{
		bool DesignMode { get; }
		/// <summary>
		/// There are two color lookups by index, one for default series colors and one for the
		/// palette.
		/// </summary>
		Color GetDefaultSeriesColor(int index);
		Color GetPaletteColor(int index);
		CultureInfo Culture { get; }
		bool RightToLeft { get; }
		string GetStringFromTable(string key);
		bool HasEvent { get; }
		bool HasExtensions { get; }
		ICommand GetCommand(CommandId command);
		Internal.Highlight.IHighlightManager HighlightManager { get; }
		ScaleInfoBase ScaleInfo { get; }
		AttributesBase GlobalAttributes { get; }
		bool IsSeriesVisible(int seriesIndex);
		bool IsSeriesStacked(int seriesIndex);
		/// <summary>
		/// Both axes of a series come back at once through out parameters.
		/// </summary>
		void GetSeriesAxes(int seriesIndex, out AxisX axisX, out AxisY axisY);
		ILegendItemCollection[] LegendBoxItems { get; }
		void RemoveSeriesAttributes(int series);
		void ReplaceAxis(Axis axisOld, Axis axisNew);
		bool ShowPropertiesDialog(object context, int pageNumber);
		void PrepareGraphics(IGraphicsEx gx);
		void Repaint(RepaintFlags flags);
		void SetFocus();
		void ReloadLegendBox();
		void UpdateScaleInfo(IGraphicsEx gx, bool printing, Rectangle rectFull);
		void AfterUserChange();
	}
}
