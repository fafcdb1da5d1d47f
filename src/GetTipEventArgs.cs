/*
 * Passes a hit-test element and its proposed tip text to a handler, which may overwrite Text.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	public sealed class GetTipEventArgs : EventArgs {
		HitType hitType;
		IHitTestElement element;
		string text;
		DravoTec.WinForms.Internal.SeriesPointIndex seriesPoint;

		/// <summary>
		/// Series and Point fall back to -1 when the element is null or its context data is not a
		/// SeriesPointIndex; HitType falls back to None.
		/// </summary>
		internal GetTipEventArgs(IHitTestElement element, string text){
			this.element = element;
			if (this.element != null) {
				seriesPoint = this.element.ContextData as SeriesPointIndex;
			}
			hitType = (element != null) ? element.HitType : HitType.None;
			this.text = text;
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

		public string Text {
			get {
				return text;
			} set {
				text = value;
			}
		}
	}
}
