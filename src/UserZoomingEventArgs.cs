/*
 * Gives a handler the two corners X1,Y1 and X2,Y2 of a zoom request, read-only, and a Handled flag
 * it can set.
 */
using System;

namespace DravoTec.WinForms {
	public sealed class UserZoomingEventArgs : EventArgs {
		int x1;
		int x2;
		int y1;
		int y2;
		bool handled;

		internal UserZoomingEventArgs(int x1, int y1, int x2, int y2) {
			this.x1 = x1;
			this.x2 = x2;
			this.y1 = y1;
			this.y2 = y2;
		}

		public bool Handled {
			get {
				return handled;
			}  set {
				handled = value;
			}
		}

		public int X1 {
			get {
				return x1;
			}
		}

		public int Y1 {
			get {
				return y1;
			}
		}

		public int X2 {
			get {
				return x2;
			}
		}

		public int Y2 {
			get {
				return y2;
			}
		}
	}
}
