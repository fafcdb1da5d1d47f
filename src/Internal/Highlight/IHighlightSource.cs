using System.Drawing;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Defines the structure for a type, providing a mechanism to provide highlight informations.
	/// </summary>
	public interface IHighlightSource
	{
		/// <summary>
		/// A value indicating whether a hit into the chart may lead to a highlight event.
		/// </summary>
		/// <param name="chart">The <see cref="Chart"/> that invokes the call.</param>
		/// <param name="ptMouse">The mouse position.</param>
		/// <param name="args">The <see cref="HighlightEventArgs"/> that holds the possible informations.</param>
		bool IsHighlight(Chart chart, Point ptMouse, HighlightEventArgs args);

		/// <summary>
		/// Resets the position of mouse cursor.
		/// </summary>
		void ResetMouse();
	}
}
