using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Docking;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// DockableFrame implements IDockableFrame.
	/// <see cref="IDockableFrame"/>
	/// </summary>
	public sealed class DockableFrame : DockableFrameCore
	{
		private System.Windows.Forms.Control container = null;
		private Control.ControlCollection controls = null;

		internal DockableFrame(IFrameClient client)
			: base(client)
		{
			container = (System.Windows.Forms.Control) client;
			controls = container.Controls;
		}

		/// <summary>
		/// Adds dockable bar to the frame.
		/// </summary>
		/// <param name="bar"></param>
		/// <param name="designMode"></param>
		public override void Add(IDockableBar bar, bool designMode)
		{
			controls.Add(bar.Control as System.Windows.Forms.Control);
			if (designMode)
				(bar.Control as Control).Enabled = false;
			base.Add(bar, designMode);
			bar.BarEvent(BarEvent.ParentVisible, container.Visible);
		}

		/// <summary>
		/// Performs notification after adding a bar.
		/// </summary>
		/// <param name="bar">Bar added.</param>
		public override void PostAdd(IDockableBar bar)
		{
			((IAmbientDisplay)this.Ambient).RecalcLayout();
		}

		/// <summary>
		/// Deletes all children from the dockable frame.
		/// </summary>
		/// <param name="disposing">Value indicating whether the method was called from Dispose method.</param>
		/// <param name="controlMain">ControlMain.</param>
		public override void DeleteAll(bool disposing, object controlMain)
		{
			//In the design mode we have to call Dispose on our controls because such behavior is not automatic in VS IDE
			//since our attached bars are not controls.
			if (disposing)
			{
				for (int i = controls.Count - 1; i >= 0; i--)
					controls[i].Dispose();
			}
			controls.Clear();

			if (disposing)
			{
				foreach (object bar in Bars)
				{
					IDisposable disposable = bar as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}
			}
			base.DeleteAll(disposing, controlMain);
		}

		/// <summary>
		/// Removes a bar from the frame.
		/// </summary>
		/// <param name='barImpl'>Bar to remove.</param>
		public override void RemoveBar(IDockableBar barImpl)
		{
			controls.Remove(barImpl.Control as System.Windows.Forms.Control);
			base.RemoveBar(barImpl);
		}

		internal Control.ControlCollection Controls
		{
			get { return this.controls; }
			set { this.controls = value; }
		}

		internal System.Windows.Forms.Control Container
		{
			get { return this.container; }
		}

		/// <summary>
		/// See <see cref='IDockableFrame.OutsideRectangle'/>
		/// </summary>
		public override Rectangle OutsideRectangle
		{
			get
			{
				return container.DisplayRectangle;
			}
			set { /* do nothing */ }
		}
	}
}
