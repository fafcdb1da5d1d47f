/*
 * Extends mouse event data with what the pointer hit: the element, its hit type, series and point
 * from a SeriesPointIndex or a double value, and the position relative to the control's parent. A
 * handler may set Handled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	public class HitTestEventArgs : System.Windows.Forms.MouseEventArgs {
		bool handled;
		Point absoluteLocation;
		HitType hitType;
		IHitTestElement element;
		object contextData;
		double value;
		DravoTec.WinForms.Internal.SeriesPointIndex seriesPoint;

		/// <summary>
		/// For calls with no real mouse event: a left single click at (0,0) and no control, so
		/// AbsoluteLocation is (0,0).
		/// </summary>
		internal HitTestEventArgs(IHitTestElement element) : this(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0), null, element) {
		}

		internal HitTestEventArgs(MouseEventArgs mouseArgs, Control control, IHitTestElement element)
			: base(mouseArgs.Button, mouseArgs.Clicks, mouseArgs.X, mouseArgs.Y, mouseArgs.Delta) {
			// Converts the point to screen space, then to the parent's client space; if that
			// throws, for example when there is no parent, AbsoluteLocation stays at (0,0).
			if( control != null ) {
				try {
					Point screenPoint = control.PointToScreen(mouseArgs.Location);
					absoluteLocation = control.Parent.PointToClient(screenPoint);
				}
				catch {}
			} else {
				absoluteLocation = mouseArgs.Location;
			}
			this.element = element;
			if (element != null) {
				hitType = element.HitType;
				ReadContextData();
			} else {
				hitType = HitType.None;
				return;
			}
		}

		public bool Handled {
			get {
				return handled;
			} set {
				handled = value;
			}
		}

		public Point AbsoluteLocation {
			get {
				return absoluteLocation;
			}
		}

		/// <summary>
		/// Value is set only when the context data is a boxed double; otherwise it stays 0.
		/// </summary>
		void ReadContextData() {
			contextData = element.ContextData;
			seriesPoint = contextData as SeriesPointIndex;
			if (contextData is double) {
				value = (double)contextData;
			}
		}

		public int Series {
			get {
				if (seriesPoint == null)
					return -1;
				return seriesPoint.series;
			}
		}

		public int Point {
			get {
				if (seriesPoint == null)
					return -1;
				return seriesPoint.point;
			}
		}

		public HitType HitType {
			get {
				return hitType;
			}
		}

		public object Object { 
			get {
				return element;
			}
		}

		public double Value {
			get {
				return value;
			}
		}
	}
}
