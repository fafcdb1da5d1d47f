/*
 * Carries a point label's text, its series and point indexes and its axis to a handler, which may
 * replace the text or set Handled.
 */
using System;

namespace DravoTec.WinForms {
	public sealed class PointLabelEventArgs : EventArgs {
		int series;
		int point;
		Axis axis;
		string text;
		bool handled;
		bool textChanged;

		internal PointLabelEventArgs(string text, int series, int point, Axis axis){
			this.text = text;
			this.series = series;
			this.point = point;
			this.axis = axis;
		}

		internal bool TextChanged {
			get {
				return textChanged;
			}
		}

		public string Text {
			get {
				return text;
			} set {
				// Any assignment sets TextChanged, even to the same text.
				text = value;
				textChanged = true;
			}
		}

		public int Series {
			get {
				return series;
			}
		}

		public int Point {
			get {
				return point;
			}
		}

		public bool Handled {
			get {
				return handled;
			}
			set {
				handled = value;
			}
		}

		public Axis Axis {
			get {
				return axis;
			}
		}
	}
}
