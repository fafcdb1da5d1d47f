/*
 * Internal contract for chart parts that take mouse input. Every callback for moves, presses,
 * releases, clicks, double clicks and leaving receives HitTestEventArgs.
 */
namespace DravoTec.WinForms
{
	internal interface IChartComponent
	{
		void OnMouseMove(HitTestEventArgs e);

		void OnMouseDown(HitTestEventArgs e);

		void OnMouseUp(HitTestEventArgs e);

		void OnMouseClick(HitTestEventArgs e);

		void OnMouseDoubleClick(HitTestEventArgs e);

		void OnDoubleClick(HitTestEventArgs e);

		void OnMouseLeave(HitTestEventArgs e);
	}
}
