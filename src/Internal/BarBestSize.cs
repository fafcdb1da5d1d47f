/*
 * Holds size and dock-area fields plus a graphics handle, passed around together as one mutable
 * bag.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	public sealed class BarBestSize
	{
		public Size size;
		public Size sizeAvail;
		public DockArea nDockPos;
		public DockArea nCurrDockPos;
		public Rectangle rTotal;
		public IGraphicsEx gx;
		public bool printing;
	}
}
