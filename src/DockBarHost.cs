using System;

namespace DravoTec.WinForms
{
	using System.Drawing;
	using System.Windows.Forms;
	using DravoTec.WinForms;
	using Internal;

	#region DockBarHost

	/// <summary>
	/// Inner control for DockableBar
	/// </summary>
	internal sealed class DockBarHost : Control
	{
		// parent
		private DockableBar _parent;
		// parent mouse input
		private IDockableBarMouse _mouse;
		// mouse event source
		private IChartComponent mouseCoreHelper;
		// last element
		private IHitTestElement lastElement;
		// tooltips
		private TooltipController tooltips;

		public DockBarHost(DockableBar parent)
		{
			tooltips = new TooltipController(this, parent, -1, -1);

			// modify styles
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.Selectable, false);

			// disabled by default
			Visible = false;

			// save frame
			_parent = parent;

			// reference mouse
			_mouse = parent as IDockableBarMouse;

			// attach mouse event source
			SetInteractionHandler(parent.Ambient as IChartComponent);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				tooltips.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the owning bar
		/// </summary>
		internal DockableBar GetDockableBar()
		{
			return _parent;
		}

		/// <summary>
		/// Resets mouse tracking so that hover is raised again
		/// </summary>
		internal void ResetMouseTracking()
		{
			ResetMouseEventArgs();
		}

		#region Control Overrides

		/// <summary>
		/// Processes a key message and generates the appropriate control events.
		/// </summary>
		/// <param name="e">A <see cref="KeyEventArgs"/> that contains the event data.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// generate basic event
			base.OnKeyDown(e);

			// send escape
			if ((_parent.State & SerialFlags.Create) != 0 && e.KeyCode == Keys.Escape)
			{
				// notify
				_mouse.OnCancel();

				// release
				ReleaseTrapping();
			}
		}

		/// <summary>
		/// Raises the <see cref="MouseDown"/> event.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> containing the event data.</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// generate standard event
			base.OnMouseDown(e);
			// generate new event
			var args = OnMouseBlock(e);
			lastElement = args.Object as IHitTestElement;
			// get HitTest
			if (mouseCoreHelper != null)
			{
				mouseCoreHelper.OnMouseDown(args);
				if (args.Handled)
					return;
			}
			if (_mouse != null && _mouse.OnMouseDown(e))
				return;
			if ((_parent.Flags & BarFlags.Resizeable) != 0)
				CreateResize(e);
		}

		/// <summary>
		/// Raises the <see cref="MouseMove"/> event.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> containing the event data.</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// standard event
			base.OnMouseMove(e);
			// component event
			var args = OnMouseBlock(e, null);
			// get HitTest
			if (mouseCoreHelper != null)
			{
				mouseCoreHelper.OnMouseMove(args);
				if (args.Handled)
					return;
			}
			// tooltips
			tooltips.ClearPendingTooltip();
			// normal events
			if ((_parent.Flags & BarFlags.Resizeable) != 0 && (_parent.State & SerialFlags.Create) == 0 && CheckCursor(e))
				return;
			if (_mouse != null)
			{// fire
				_mouse.OnMouseMove(e);
			}
		}

		/// <summary>
		/// Raises the <see cref="MouseUp"/> event.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> containing the event data.</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// generate standard event
			base.OnMouseUp(e);
			// generate new event
			var args = OnMouseBlock(e, lastElement);
			if (mouseCoreHelper != null)
			{
				mouseCoreHelper.OnMouseUp(args);
				if (args.Handled)
					return;
			}
			bool res = false;
			// translate
			if (_mouse != null)
			{	// fire events
				res = _mouse.OnMouseUp(e);
				ReleaseTrapping();
			}
			// execute right-button menu
			if (!res && e.Button == MouseButtons.Right)
			{
				var pt = new Point(e.X, e.Y);
				pt = PointToScreen(pt);
				_parent.Ambient.ShowContextMenu(pt, args.Object as IUIObject, true);
			}
			lastElement = null;
		}

		/// <summary>
		/// Raises the <see cref="MouseClick"/> event.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> containing the event data.</param>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (mouseCoreHelper != null)
			{
				var args = OnMouseBlock(e, lastElement);
				mouseCoreHelper.OnMouseClick(args);
			}
		}

		/// <summary>
		/// Raises the <see cref="DoubleClick"/> event.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> containing the event data.</param>
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (mouseCoreHelper != null)
			{
				var args = OnMouseBlock(e, lastElement);
				mouseCoreHelper.OnMouseDoubleClick(args);
			}
		}

		/// <summary>
		/// Handles the mouse entering the control.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnMouseEnter(EventArgs e)
		{
			if (_mouse != null)	_mouse.OnMouseEnter();
		}

		/// <summary>
		/// Raises the System.Windows.Forms.Control.MouseLeave event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnMouseLeave(EventArgs e)
		{	// generate component event
			base.OnMouseLeave(e);
			tooltips.RestartDelay();
			if (_mouse != null)
				_mouse.OnMouseLeave();
		}

		/// <summary>
		/// Raises the System.Windows.Forms.Control.MouseHover event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnMouseHover(EventArgs e)
		{	// generate component event
			base.OnMouseHover(e);
			if (_mouse != null)
				_mouse.OnMouseHover();
		}

		/// <summary>
		/// Raises the System.Windows.Forms.Control.ParentChanged event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnParentChanged(EventArgs e)
		{	// base
			base.OnParentChanged (e);
			// docking change
			_parent.RecalcFrameLayout(true);
		}

		/// <summary>
		/// Raises the <see cref="Resize"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnResize(EventArgs e)
		{	// generate component event
			base.OnResize(e);
			// call dockable
			((IDockableBar)_parent).BarEvent(BarEvent.ChangeClient, !_parent.IgnoreResize);
		}

		/// <summary>
		/// Recalculates the frame layout when visibility changes.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnVisibleChanged(EventArgs e)
		{
			if (_parent != null)
				_parent.RecalcFrameLayout(true);
		}

		/// <summary>
		/// Notifies the bar before changing visibility.
		/// </summary>
		/// <param name="value">new visibility</param>
		protected override void SetVisibleCore(bool value)
		{
			if (_parent != null)
				((IDockableBar)_parent).BarEvent(BarEvent.VisibleChanged, value);
			base.SetVisibleCore(value);
		}

		/// <summary>
		/// Releases the tooltip timer when the handle is destroyed.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			tooltips.DisposeTimer();
			base.OnHandleDestroyed(e);
		}
		#endregion

		#region Paint
		/// <summary>
		/// Raises the <see cref="Paint"/> event.
		/// </summary>
		/// <param name="e">A <see cref="PaintEventArgs"/> 
		/// </param>
		protected override void OnPaint(PaintEventArgs e)
		{
			IGraphicsEx g = new GraphicsEx(e.Graphics);
			_parent.PaintBar(g, PaintBar.Full);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		#endregion

		#region Mouse Core

		/// <summary>
		/// Adjusts double buffering
		/// </summary>
		internal void SetDoubleBuffered(bool value)
		{	// change styles
			SetStyle(ControlStyles.OptimizedDoubleBuffer, value);
		}

		/// <summary>
		/// Checks trapping state
		/// </summary>
		private void ReleaseTrapping()
		{
			// check trapping state
			if ((_parent.State & SerialFlags.Create) != 0)
			{	// release capture
				_mouse = _parent as IDockableBarMouse;
				_parent.State &= ~SerialFlags.Create;
			}
		}

		internal void SetInteractionHandler(IChartComponent mouseCoreHelper)
		{
			this.mouseCoreHelper = mouseCoreHelper;
		}

		#endregion

		#region Control Arrangement

		/// <summary>
		/// Resturns display rectangle
		/// </summary>
		public override Rectangle DisplayRectangle
		{
			get
			{	// get client
				Rectangle client = ClientRectangle;
				// validate
				if (client.Width == 0 || client.Height == 0)
					return client;
				// update for frames
				_parent.DeflateClient(ref client, false);
				// return
				return client;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Checks whether the mouse is over the resizing edge
		/// </summary>
		/// <param name="x">new X coordinate</param>
		/// <param name="y">new Y coordinate</param>
		bool CheckResize(int x, int y)
		{	// edge position and mouse position
			int near = 0, mouse;
			// check
			if (_parent.IsVertical)
			{
				if (_parent.Dock == DockArea.Left)
					near = _parent.ClientRectangle.Width;
				mouse = x;
			}
			else
			{
				if (_parent.Dock == DockArea.Top)
					near = _parent.ClientRectangle.Height;
				mouse = y;
			}
			// size check
			return (Math.Abs(mouse - near)) < 4;
		}

		/// <summary>
		/// Creates resizing slider
		/// </summary>
		/// <param name="e">mouse parameters</param>
		void CreateResize(MouseEventArgs e)
		{	// check
			if (CheckResize(e.X, e.Y))
			{	// set slider
				_mouse = new SplitterDrag(_parent, e.X, e.Y);
				// set trapping
				_parent.State |= SerialFlags.Create;
			}
		}

		/// <summary>
		/// Checks position of mouse and changes cursor if needed
		/// </summary>
		/// <param name="e">mouse event parameters</param>
		/// <returns>true if cursor has been changed</returns>
		bool CheckCursor(MouseEventArgs e)
		{	// check new cursor
			if (CheckResize(e.X, e.Y))
			{	// set new
				Cursor = _parent.IsVertical ? Cursors.VSplit : Cursors.HSplit;
				// save
				return true;
			}
			else Cursor = Cursors.Arrow;
			// failure
			return false;
		}

		/// <summary>
		/// Updates mouse args with hit test
		/// </summary>
		/// <param name="e">mouse event parameters</param>
		HitTestEventArgs OnMouseBlock(MouseEventArgs e)
		{
			IHitTestElement element = null;
			// core
			if (_parent.HitTestRectangle(e.X, e.Y))
				element = ((IHitTest)_parent).HitTest(e.X, e.Y);
			// set
			return OnMouseBlock(e, element);
		}

		/// <summary>
		/// Creates extended mouse argument parameter
		/// </summary>
		/// <param name="e">mouse event parameters</param>
		/// <param name="element">recent hit test element</param>
		private HitTestEventArgs OnMouseBlock(MouseEventArgs e, IHitTestElement element)
		{
			return new HitTestEventArgs(e, this, element);
		}
		#endregion
	}
	#endregion

}
