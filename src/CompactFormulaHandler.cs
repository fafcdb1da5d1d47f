/*
 * Delegate that computes one double from a series' point range in an IDataArray.
 */
namespace DravoTec.WinForms
{
	public delegate double CompactFormulaHandler(IDataArray dataArray, int seriesIndex, int pointFrom, int pointTo);
}
