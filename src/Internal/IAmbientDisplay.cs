namespace DravoTec.WinForms.Internal
{
	using System.Drawing;

	/// <summary>
	/// Display services an ambient (the chart, or a bar that forwards to it) offers to the objects it hosts.
	/// </summary>
	public interface IAmbientDisplay
	{
		Font AmbientFont { get; }
		Color GetElementColor(ElementColor index);
		int LogicalToPhysical(int value);
		void RecalcLayout();
		void Repaint();
		void ShowContextMenu(Point point, IUIObject uiel, bool constructOnly);
	}
}
