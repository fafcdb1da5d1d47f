/*
 * Paints bar-style chart points. Paint finds where each bar sits within its point's cell and
 * splits that cell among side-by-side series. For stacked 3D bars it also chooses which faces to
 * draw. It then hands the box to DrawBar, which turns it into two opposite 3D corners and sends
 * them to the 3D engine according to the bar shape. GetProperties reports the capability flags and
 * adds SideBySide unless Overlap is set. The Overlap setter recomputes those flags and repaints,
 * but only once SetAmbient has supplied the ambient.
 */
using System;
using System.Resources;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using DravoTec.WinForms.Internal;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms.Galleries {
[
DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.5764.29669", "System.ComponentModel.Design.Serialization.CodeDomSerializer")
]
public sealed class Bar: IGalleryType, IRequiresAmbient, IPersistable
{
	/// <summary>
	/// Null until SetAmbient is called; the Overlap setter checks for this before touching global
	/// attributes.
	/// </summary>
	IAmbient ambient = null;
	/// <summary>
	/// Set through the DesignString attribute in GetAttr; a non-string object stores null, which
	/// makes ToString fall back to "Bar".
	/// </summary>
	string m_designString = null;
	bool m_bOverlap = false;

	public Bar()
	{
	}

#region IRequiresAmbient
	void IRequiresAmbient.SetAmbient(IAmbient value)
	{
		this.ambient = value;
	}
#endregion IRequiresAmbient

#region IPersistable
	void IPersistable.Serialize(bool bSave, IPersistBase phase)
	{
		phase.Serialize("Overlap", ref m_bOverlap, false);
	}
#endregion IPersistable

#region IGalleryType
	void IGalleryType.Reset()
	{
	}

	int IGalleryType.GetNumSeries(int numSeries)
	{
		// One series is reported no matter what count is passed in.
		return 1;
	}

	GalleryProp IGalleryType.GetProperties(int numSeries)
	{
		GalleryProp props = 0;

		// The argument is the gallery value cast to int, as the Overlap setter passes it. For
		// example, 12 with Overlap off gives Horz | Cylinder | Axis | SideBySide; any unlisted
		// value gives just SideBySide, or 0 when Overlap is on.
		if (numSeries == 2) {
			props = GalleryProp.Stacked | GalleryProp.Horz | GalleryProp.Cylinder | GalleryProp.Axis | GalleryProp.UseIniValues;
		} else if (numSeries == 12) {
			props = GalleryProp.Horz | GalleryProp.Cylinder | GalleryProp.Axis;
		} else if (numSeries == 20) {
			props = GalleryProp.Stacked | GalleryProp.Horz | GalleryProp.Cylinder | GalleryProp.Axis | GalleryProp.UseIniValues | GalleryProp.AlwaysHorz;
		}

		if (m_bOverlap == false) {
			props |= GalleryProp.SideBySide;
		}

		return props;
	}

	object IGalleryType.GetAttr(int series, GalleryAttribute attr, object obj, PaintMarkBase pm)
	{	
		switch (attr) {
			case GalleryAttribute.Highlight:
				return Chart.GetPointAttributes(Gallery.Bar, obj);
			case GalleryAttribute.NumSeriesPaint:
				return null;
			case GalleryAttribute.DesignString:
				// The string is recorded and the method still returns null.
				m_designString = obj as string;
				break;
		}

		return null;
	}


	void IGalleryType.Paint(int series, PaintMarkBase pm, out int outcode, out int mouse_code)
	{
		// d is half the gap between the cell distance and the bar width, rounded up. For example,
		// m_xyDist 20 and m_xyWidth 13 give d = 4, and idx moves 4 pixels in the direction of
		// m_xSign.
		int x = pm.m_xyValue, d = (pm.m_xyDist - pm.m_xyWidth + 1) / 2;
		int idx = pm.m_xyIndex + pm.m_scaleInfo.m_xSign * d;
		int side_by_side, next;
		bool fmv;
		Face faces;

		// With several side-by-side series, this side's slot runs from its boundary to the next
		// one, and Math.Abs keeps the width positive when m_xSign is -1.
		if(pm.m_nSideBySide > 1) {
			next = idx + pm.m_scaleInfo.m_xSign * ChartHelpers.GetSafeWidth(pm.m_nSide + 1, pm.m_xyWidth, pm.m_nSideBySide);
			idx += pm.m_scaleInfo.m_xSign * ChartHelpers.GetSafeWidth(pm.m_nSide, pm.m_xyWidth, pm.m_nSideBySide);
			side_by_side = Math.Abs(next - idx);
		}
		else {
			side_by_side = Math.Max(pm.m_xyWidth / pm.m_nSideBySide, 1);
		}

		if(pm.m_bPaint) {
			// Stacked 3D segments always get their four side faces. Top and bottom caps are added
			// only outside detection or for the last series: both caps for the first segment,
			// otherwise only the cap facing the value's pixel direction.
			if(pm.m_attributesThis.stacked == Stacked.No || pm.IsFlag(AttributesFlags.Show3D) == false) {
				faces = Face.All;
			}
			else {
				faces = Face.Front | Face.Back | Face.Right | Face.Left;

				if(!pm.m_bDetecting || pm.m_currentSeries == pm.m_lastSeries) {
					if(pm.m_scaleInfo.m_multiStacked) {
						fmv = pm.m_dMarkerValue == pm.m_dValue;
					}
					else {
						fmv = pm.m_currentSeries == pm.m_firstSeries;
					}

					if(fmv) {
						faces |= Face.Top | Face.Bottom;
					}
					else if(pm.m_dValue * pm.m_axisY.PixelsPerUnit > 0) {
						faces |= Face.Top;
					}
					else {
						faces |= Face.Bottom;
					}
				}
			}

			// Border-effect bits become extra faces only when actually drawing, not while
			// detecting.
			if(!pm.m_bDetecting) {
				faces |= (Face)pm.m_attributesThis.borderEffect;
			}

			Bar.DrawBar(pm, idx, x, side_by_side, pm.m_xyZero, pm.m_p3DMarker.z, pm.m_zWidth, faces);
		}

		// Moves the index to the centre of the drawn slot so GetPointPos places the point there.
		// For example, idx 100, width 10 and m_xSign 1 give 105.
		pm.m_xyIndex = idx + pm.m_scaleInfo.m_xSign * side_by_side / 2;
		pm.GetPointPos();

		// Clustered or 2D bars that are not stacked, outside multi-stacking, return codes 0/1;
		// every other case returns 1/0.
		if((pm.IsFlag(AttributesFlags.Cluster) || pm.IsFlag(AttributesFlags.Show3D) == false) &&
			pm.m_attributesThis.stacked == Stacked.No && !pm.m_scaleInfo.m_multiStacked) {
			outcode = 0;
			mouse_code = 1;
			return;
		}

		outcode = 1;
		mouse_code = 0;
	}

	internal static void DrawBar(PaintMarkBase pm, int xVal, int yVal, int width, int yZero,
		int zVal, int depth, Face faces)
	{
		int H;
		// Depth start is clamped to at least 0 and width to at least 1 pixel.
		zVal = Math.Max(zVal, 0);
		width = Math.Max(width, 1);

		// In 2D without borders, a zero-height bar gets its baseline pushed one pixel so it still
		// has a visible edge.
		if(yVal == yZero && pm.IsFlag(AttributesFlags.Show3D) == false && !pm.m_bBorders) {
			yZero++;
		}

		bool isCube = pm.m_attributesThis.gallery == Gallery.Cube; 
		// Cubes replace the baseline with the last value shifted one width toward the value,
		// limited to at most m_minYPix and then at least m_maxYPix. If that equals the value,
		// nothing is drawn.
		int yLimit = pm.m_xyLastValue + ((yZero < yVal) ? -width : width);

		if(pm.m_scaleInfo.m_bHorizontal) {
			if(isCube) {
				yZero = Math.Min(yLimit, pm.m_minYPix);
				yZero = Math.Max(yZero, pm.m_maxYPix);
				if(yZero == yVal) {
					return;
				}
			}

			// Horizontal bars swap axes, so the value span becomes the extent along x. For
			// example, xVal 100, width 10, yVal 300, yZero 50 and m_xSign 1 end up as corners
			// (50,108) and (300,99).
			H = width - 1;
			width = yVal - yZero;
			yVal = xVal + pm.m_scaleInfo.m_xSign * H;
			ChartHelpers.DoSwap(ref xVal, ref yZero);
			yVal -= 1; yZero -= 1;
		}
		else if(isCube) {
			yZero = Math.Min(yLimit, pm.m_minYPix);
			yZero = Math.Max(yZero, pm.m_maxYPix);
			if(yZero == yVal) {
				return;
			}
		}

		Point3D ps1 = new Point3D();
		Point3D ps2 = new Point3D();
		ps1.x = xVal;
		ps1.y = yVal;
		ps1.z = zVal;
		ps2.x = xVal + width;
		ps2.y = yZero;
		ps2.z = zVal + depth;

		Brush brClipped;
		// The clipped brush is passed only when the point has clipping flags.
		if(pm.m_clippedFlags != 0) {
			brClipped = pm.m_brushClipped;
		}
		else {
			brClipped = null;
		}

		Flag3D flags = Flag3D.None;
		if(pm.m_scaleInfo.m_bHorizontal) {
			flags |= Flag3D.Horizontal;
		}
		if(pm.IsFlag(AttributesFlags.InternalBorder)) {
			flags |= Flag3D.InternalBorder;
		}

		BarShape shape = pm.m_attributesThis.barShape;
		// Shapes other than these four draw nothing.
		switch(shape) {
			case BarShape.Rectangle:
				pm.m_engine3D.Cuboid(pm.m_gx, ps1, ps2, pm.m_brushFill, pm.m_penBorder, brClipped, faces, flags);
				return;

			case BarShape.Cylinder:
				pm.m_engine3D.Cylinder(pm.m_gx, ps1, ps2, pm.m_brushFill, pm.m_penBorder, brClipped, faces, flags);
				return;

			case BarShape.Cone:
			case BarShape.Pyramid:
				int zyTop = 0;
				int zyMark = 0;

				// Stacked cones and pyramids receive the pixel height of the stack top and of this
				// segment's offset. Stacked100 uses 1 or 100 depending on the percentage format;
				// other stacks use the negative or positive total matching the value's sign.
				// Unstacked shapes pass 0 for both.
				if(pm.m_attributesThis.stacked != Stacked.No) {
					double dTop;
					if(pm.m_attributesThis.stacked == Stacked.Stacked100) {
						dTop = pm.m_axisY.LabelsFormat.IsPercentage ? 1 : 100;
					}
					else if(pm.m_dValue < 0) {
						dTop = pm.m_dTotalValueN;
					}
					else {
						dTop = pm.m_dTotalValueP;
					}

					zyTop = pm.m_axisY.DistanceToPixel(dTop);
					zyMark = pm.m_axisY.DistanceToPixel(pm.m_dValue - pm.m_dMarkerValue);
				}

				if(shape == BarShape.Cone) {
					pm.m_engine3D.Cone(pm.m_gx, ps1, ps2, pm.m_brushFill, pm.m_penBorder, brClipped, faces, flags, zyTop, zyMark);
				}
				else {
					int lambda = 4;
					pm.m_engine3D.Pyramid(pm.m_gx, ps1, ps2, pm.m_brushFill, pm.m_penBorder, brClipped, faces, flags, zyTop, zyMark, lambda);
				}
				return;
		}
	}
#endregion IGalleryType

#region Miscellaneous
	public override string ToString()
	{
		if(m_designString != null) {
			return m_designString;
		}
		return "Bar";
	}
#endregion Miscellaneous

#region Properties
	[
	DefaultValue(false),
	EldevexDescription("Bar.Overlap"),
	NotifyParentProperty(true)
	]
	public bool Overlap
	{
		get {
			return m_bOverlap;
		}

		// Recomputes the global typeProp through the current gallery type before a layout repaint,
		// because SideBySide depends on this flag.
		set {
			m_bOverlap = value;
			if(ambient != null) {
				AttributesBase attr = ambient.GlobalAttributes;
				attr.typeProp = attr.galleryType.GetProperties((int)(attr.gallery));
				ambient.Repaint(RepaintFlags.RecalcLayout);
			}
		}
	}
#endregion Properties
}
}
