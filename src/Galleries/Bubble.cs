/*
 * Paints bubble charts in which series come in pairs: the first series of each pair gives the
 * position and the next gives the bubble size. An odd flag, cleared by Reset, alternates between
 * drawing and skipping on successive Paint calls, so Reset must come before each pass. Sizes scale
 * linearly across the size series' Y range up to MaximumBubbleSize percent of half the pane's
 * shorter side. RandomDataDesign supplies the design-time sample values.
 */
namespace DravoTec.WinForms.Galleries {
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using System.Drawing.Drawing2D;

public sealed class Bubble : IGalleryType, IRequiresAmbient, IPersistable
{
	internal const int DEFAULT_MAX_BUBBLE_SIZE = 20;
	IAmbient ambient = null;
	int m_maxsize = DEFAULT_MAX_BUBBLE_SIZE;
	/// <summary>
	/// Flips on every Paint call and decides which member of a series pair is drawn.
	/// </summary>
	bool odd = false;

	public Bubble()
	{
	}

#region IRequiresAmbient
	void IRequiresAmbient.SetAmbient(IAmbient value)
	{
		ambient = value;
	}
#endregion IRequiresAmbient

#region IPersistable
	void IPersistable.Serialize(bool bSave, IPersistBase phase)
	{
		phase.Serialize("MaximumBubbleSize", ref m_maxsize, DEFAULT_MAX_BUBBLE_SIZE);
	}
#endregion IPersistable

#region IGalleryType
	void IGalleryType.Reset()
	{
		odd = false;
	}

	int IGalleryType.GetNumSeries(int numSeries)
	{
		return 2;
	}

	GalleryProp IGalleryType.GetProperties(int numSeries)
	{
		return GalleryProp.Horz | GalleryProp.Marker | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis;
	}

	object IGalleryType.GetAttr(int series, GalleryAttribute attr, object obj, PaintMarkBase pm)
	{
		switch (attr) {
			
			case GalleryAttribute.DesignObject:
				return new RandomDataDesign();
		}
		return null;
	}

	void IGalleryType.Paint(int series, PaintMarkBase pm, out int outcode, out int mouse_code)
	{
		int xRef, yRef;
		AxisX axisX;
		AxisY axisY;
		double minGlobal, maxGlobal, bubbleValue;
		int size;
		bool skip;

		// In ascending series order the second call of each pair is skipped. In descending order
		// the first call is skipped. When first equals last, nothing is skipped.
		if (pm.m_firstSeries < pm.m_lastSeries) {
			skip = this.odd;
		}
		else {
			skip = pm.m_firstSeries > pm.m_lastSeries && !this.odd;
		}

		if (skip) {
			pm.m_bPaint = false;

			outcode = 1;
			mouse_code = 0;
			this.odd = !this.odd;
			
			return;
		}

		this.odd = !this.odd;
		xRef = pm.m_p3DMarker.x;
		yRef = pm.m_p3DMarker.y;
		// The range comes from the axes of the next series, the one holding the sizes.
		ambient.GetSeriesAxes(pm.m_currentSeries+1, out axisX, out axisY);

		// The last series has no partner, so its bubbles get size value 0.
		if (pm.m_currentSeries+1 < pm.m_scaleInfo.m_seriesCount) {
			bubbleValue = DataValues.ValueOrZero(pm.m_scaleInfo.m_data.Y[pm.m_currentSeries+1, pm.m_currentPoint]);
		}
		else {
			bubbleValue = 0;
		}

		int side = Math.Min(pm.m_rcThisPane.Width, pm.m_rcThisPane.Height);
		axisY.GetOrderedRange(out minGlobal, out maxGlobal, true);
		// For example, size value 30 on a 10..50 range, MaximumBubbleSize 20 and a 400-pixel side
		// give 0.5 × 40 = 20 pixels.
		size = (int)((bubbleValue - minGlobal) / (maxGlobal - minGlobal) * (m_maxsize * side / 200.0));

		if (pm.m_bPaint && pm.m_clippedFlags == 0) {
			Point3D p3dPoint;
			p3dPoint.x = xRef;
			p3dPoint.y = yRef;
			// Centres the bubble in the depth of the series slot.
			p3dPoint.z = pm.m_p3DMarker.z + pm.m_zDist / 2;

			// The clip region is applied only while the marker is drawn, then reset to the full
			// region.
			if (pm.m_regionClip != null) {
				pm.m_gx.Clip = pm.m_regionClip;
			}

			pm.DrawMarker(p3dPoint.x, p3dPoint.y, p3dPoint.z, size);

			if (pm.m_regionClip != null) {
				pm.m_gx.Clip = pm.m_regionFull; 
			}
		}

		outcode = 1;
		mouse_code = 0;
	}
#endregion IGalleryType

#region Miscellaneous
	private void Redraw()
	{
		if (ambient != null) {
			ambient.Repaint(RepaintFlags.InvalidateNoErase);
		}
	}
	
	public override string ToString()
	{
		return "Bubble";
	}
#endregion Miscellaneous

#region Properties
	[
	DefaultValue(DEFAULT_MAX_BUBBLE_SIZE),
	EldevexDescription("Bubble.MaximumBubbleSize")
	]
	public int MaximumBubbleSize
	{
		get {
			return m_maxsize;
		}
		
		set {
			// A new size only needs a no-erase invalidate, not a layout recalculation.
			m_maxsize = value;
			Redraw();
		}
	}
#endregion Properties
}

#region Design Support
/// <summary>
/// A new instance is created each time GetAttr receives the DesignObject attribute.
/// </summary>
internal sealed class RandomDataDesign : IGalleryDesign
{
	double maxMinRange;
	double maxMinValue;
	
	public RandomDataDesign()
	{
	}

#region IGalleryDesign
	void IGalleryDesign.GetRandomData(double[] table, Random rand, int numSerie,
		int index, int maxSerie, int maxIndex)
	{
		// Writes only the second table entry, between the range midpoint and max − min. For
		// example, min 0 and max 100 give values from 50 to 100.
		double value = maxMinValue + (rand.NextDouble() * (maxMinRange - maxMinValue));
		table[1] = value;
	}

	void IGalleryDesign.SetRange(double min, double max)
	{
		double mid = max - min;
		mid /= 2.0;
		maxMinValue = min + mid;
		maxMinRange = max - min;
	}

	int IGalleryDesign.DesiredSeries 
	{
		get {
			return -1;
		}
	}

	int IGalleryDesign.DesiredPoints
	{
		get {
			return -1;
		}
	}

	string IGalleryDesign.GetLabel(int p)
	{
		return null;
	}
#endregion IGalleryDesign
}
#endregion Design Support
}
