/*
 * Supplies sample values for designer previews as a smooth wave between the range set by SetRange.
 * The wave varies with both series and point index.
 */
#region using
using System;
using DravoTec.WinForms.Internal;
#endregion

namespace DravoTec.WinForms.Galleries
{
	#region SurfaceDesign
	internal sealed class SurfaceDesign:IGalleryDesign
	{
		#region local data
		private double min = 0;
		private double max = 0;
		#endregion
		#region constructor
		public SurfaceDesign() {
		}
		#endregion
		#region IGalleryDesign Members
		void IGalleryDesign.GetRandomData(double[] values,System.Random random,int seriesIndex,int countSeries,int pointIndex,int countPoints) {
			int count = countSeries;
			// The product of sine and cosine lies in -1..1, so values stay within min..max, e.g.
			// series 0 always gives the midpoint.
			values[0] = min+(1+Math.Sin(seriesIndex*2*Math.PI/(count-1))*Math.Cos((pointIndex+5)*2*Math.PI/(count-1)))*(max-min)/2;
		}

		void IGalleryDesign.SetRange(double minValue,double maxValue) {
			min = minValue;
			max = maxValue;
		}

		int IGalleryDesign.DesiredSeries {
			get {return -1;}
		}

		int IGalleryDesign.DesiredPoints {
			get {return -1;}
		}

		String IGalleryDesign.GetLabel(int index) {
			return null;
		}
		#endregion
	}
	#endregion
}
