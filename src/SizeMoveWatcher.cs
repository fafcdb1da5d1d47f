/*
 * A hidden helper control that asks its owning chart surface to refresh when window message 530
 * arrives.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Plugs;

namespace DravoTec.WinForms
{
	internal sealed class SizeMoveWatcher : Control
	{
		private ChartSurface surface;

		public SizeMoveWatcher(ChartSurface owner)
		{
			this.surface = owner;
		}

		protected override void WndProc(ref Message m)
		{
			// The base handler runs first, so normal message processing finishes before the
			// refresh.
			base.WndProc(ref m);
			switch (m.Msg)
			{
				case 530:
					this.surface.ForceChartRefresh();
					break;
			}
		}
	}
}
