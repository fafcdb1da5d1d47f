/*
 * Implements a scatter chart gallery that reports one series, fixed horizontal XY properties with
 * centered markers and axes, and draws one marker at each point's 3D position.
 */
using DravoTec.WinForms.Internal;
using System.CodeDom;
namespace DravoTec.WinForms.Galleries {
	public sealed class Scatter : IGalleryType {
		void IGalleryType.Reset() {
		}

		int IGalleryType.GetNumSeries( int series ) {
			return 1;
		}

		GalleryProp IGalleryType.GetProperties( int series ) {
			return GalleryProp.Horz|GalleryProp.Marker|GalleryProp.XY|GalleryProp.Centered|GalleryProp.Axis;
		}

		object IGalleryType.GetAttr( int series, GalleryAttribute attribute, object value, PaintMarkBase paintMark ) {
			// Only highlight requests get an answer, taken from the Lines gallery's point
			// attributes; any other attribute returns null.
			if (attribute == GalleryAttribute.Highlight) {
				return Chart.GetPointAttributes( Gallery.Lines, value );
			}
			return null;
		}

		void IGalleryType.Paint( int series, PaintMarkBase paintMark, out int result, out int step ) {
			if (paintMark.m_bPaint) {
				// A marker is drawn only when no clipping flag is set.
				if (paintMark.m_clippedFlags == 0) {
					paintMark.DrawMarker( paintMark.m_p3DMarker.x, paintMark.m_p3DMarker.y, paintMark.m_p3DMarker.z );
				}
			}
			// Result and step are set the same way whether or not a marker was drawn.
			result = 0;
			step = 1;
		}

		public override string ToString() {
			return "Scatter";
		}
	}
}
