/*
 * Event data that hands a handler the read-only Axis the event concerns.
 */
using System;

namespace DravoTec.WinForms {
	public sealed class AxisEventArgs : EventArgs {
		Axis axis;

		internal AxisEventArgs(Axis axis) {
			this.axis = axis;
		}

		public Axis Axis {
			get {
				return axis;
			}
		}
	}
}
