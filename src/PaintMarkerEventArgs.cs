/*
 * Gives a marker-paint handler the Graphics, the series and point indexes and the marker position,
 * all read-only, plus a Handled flag it can set.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms {
	public sealed class PaintMarkerEventArgs : EventArgs {
		int series;
		int point;
		Graphics graphics;
		Point position;
		bool handled;

		internal PaintMarkerEventArgs( Graphics graphics, int series, int point, Point position) {
			this.graphics = graphics;
			this.series = series;
			this.point = point;
			this.position = position;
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

		public Graphics Graphics { 
			get {
				return graphics;
			}
		}

		public Point Position { 
			get {
				return position;
			}
		}

		public bool Handled {
			get {
				return handled;
			} set {
				handled = value;
			}
		}
	}
}
