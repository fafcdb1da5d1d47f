/*
 * Lets a handler choose an attributes value for a series and point; the series and point can be
 * reassigned too.
 */
using System;

namespace DravoTec.WinForms {
	public sealed class ConditionalAttributesEventArgs : EventArgs {
		int series;
		int point;
		int attributes;

		internal ConditionalAttributesEventArgs(int series, int point){
			// -1 is what the caller reads back when no handler assigns Attributes.
			attributes = -1;
			this.series = series;
			this.point = point;
		}

		public int Series {
			get {
				return series;
			} 
			set {
				series = value;
			}
		}

		public int Point {
			get {
				return point;
			} set {
				point = value;
			}
		}

		public int Attributes {
			get {
				return attributes;
			} set {
				attributes = value;
			}
		}
	}
}
