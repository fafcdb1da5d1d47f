namespace DravoTec.WinForms
{
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Implemented by the control that owns the adornments (the chart).
	/// </summary>
	public interface IAdornmentHost
	{
		IFrameAmbient FrameAmbient { get; }
		void DrawElement(IGraphicsEx graphics, AdornmentElement element, ref Rectangle rectangle);
		object GetElementInfo(IGraphicsEx g, AdornmentElement element);
		void SetElementInfo(AdornmentElement element, object value);
		void OnAdornmentDirty(bool flush, bool bMeasure);
		void PaintBackground(ref PaintInfo pi, ref Rectangle bounds, DockBorder inflate);
		void RecalcLayout(bool bMeasure);
	}
}
