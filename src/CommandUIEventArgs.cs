/*
 * Describes a command run on a chart element: the command and sub-command ids, the element, its
 * hit type, and the series and point when the element's context data is a SeriesPointIndex. A
 * handler may set Handled.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	public sealed class CommandUIEventArgs : EventArgs {
		int commandId;
		int subCommandId;
		bool handled;
		IHitTestElement element;
		HitType hitType;
		DravoTec.WinForms.Internal.SeriesPointIndex seriesPoint;

		/// <summary>
		/// Hit type and series/point are read once from the element here; a null element leaves
		/// HitType as None and both Series and Point at -1.
		/// </summary>
		internal CommandUIEventArgs(int commandId, int subCommandId, IHitTestElement element){
			this.commandId = commandId;
			this.subCommandId = subCommandId;
			this.element = element;
			if( this.element != null ){
				hitType = this.element.HitType;
				seriesPoint = this.element.ContextData as SeriesPointIndex;
			} else {
				hitType = HitType.None;
			}
		}

		/// <summary>
		/// With no sub-command, SubCommandId is -1.
		/// </summary>
		internal CommandUIEventArgs(int commandId, IHitTestElement element) : this( commandId, -1, element) {}

		public bool Handled {
			get {
				return handled;
			}  set {
				handled = value;
			}
		}

		public int CommandId { 
			get{
				return commandId;
			}
		}

		public int SubCommandId {
			get {
				return subCommandId;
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
	}
}
