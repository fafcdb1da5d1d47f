/*
 * Carries an axis label's text to a handler, which may replace it.
 */
using System;

namespace DravoTec.WinForms {
	public sealed class AxisLabelEventArgs : EventArgs {
		Axis axis;
		string text;
		bool textChanged;

		internal AxisLabelEventArgs(Axis axis, string text){
			this.axis = axis;
			this.text = text;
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
				// Any assignment, even of the same text, sets TextChanged, so the caller can tell
				// that a handler wrote Text.
				text = value;
				textChanged = true;
			}
		}

		public Axis Axis {
			get {
				return axis;
			}
		}
	}
}
