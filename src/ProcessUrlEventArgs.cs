/*
 * Exposes a UI object's link URL and target, its hit type and its series and point indexes; all
 * except the link are read from the object on each access.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	public sealed class ProcessUrlEventArgs : EventArgs {
		ILink link;
		IUIObject uiObject;

		internal ProcessUrlEventArgs(IUIObject uiObject) {
			this.uiObject = uiObject;
			// The link is looked up once; Url and Target return null when the object has no ILink.
			link = uiObject.GetValue(UIValue.Link) as ILink;
		}

		/// <summary>
		/// Url
		/// </summary>
		public string Url {
			get { 
				if( link != null )
					return link.FinalUrl;
				return null;
			}
		}

		public string Target {
			get {
				if( link != null )
					return link.Target;
				return null;
			}
		}

		public HitType HitType {
			get {
				// The object must also implement IHitTestElement; otherwise the cast throws
				// InvalidCastException.
				return ((IHitTestElement)uiObject).HitType;
			}
		}

		public int Point {
			get {
				// Returns 0, not -1, when the value is missing or not an int.
				object value = uiObject.GetValue(UIValue.Point);
				if (!(value is int))
					return 0;
				return (int)value;
			}
		}

		public int Series {
			get {
				object value = uiObject.GetValue(UIValue.Series);
				if (!(value is int))
					return 0;
				return (int)value;
			}
		}
	}
}
