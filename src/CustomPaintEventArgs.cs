/*
 * Gives a custom-paint handler the Graphics to draw on and the width and height of the area, all
 * read-only, plus a Handled flag the handler can set.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms {
	public sealed class CustomPaintEventArgs : EventArgs {
		bool handled;
		int width;
		int height;
		Graphics graphics;

		internal CustomPaintEventArgs(Graphics graphics, int width, int height){
			this.width = width;
			this.height = height;
			this.graphics = graphics;
		}

		public bool Handled {
			get {
				return handled;
			} set {
				handled = value;
			}
		}

		public int Width {
			get {
				return width;
			}
		}

		public int Height {
			get {
				return height;
			}
		}

		public Graphics Graphics { 
			get {
				return graphics;
			}
		}
	}
}
