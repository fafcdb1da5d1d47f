using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/*
		Helper that shows tooltips after the 'Initial' delay and re-shows them after the 'Reshow' delay,
		instead of relying on the timing of the standard tooltip class.
	*/
	#region TooltipController

	internal sealed class TooltipController : IDisposable
	{
		private ToolTip toolTip;
		private AnimationTimer toolTipTimer;
		private string text;
		private bool toolTipShown;
		private Control _owner;
		private IContentProvider _text;

		public TooltipController(Control owner, IContentProvider text, int initial, int autoPop)
		{
			_owner = owner;
			_text = text;
			toolTip = new ToolTip();
			toolTip.Active = true;
			toolTip.ShowAlways = true;
			if (autoPop > 0)
				toolTip.AutoPopDelay = autoPop;
			if (initial < 0)
				initial = toolTip.InitialDelay;
			// setup
			toolTipTimer = new DelayTimer(new EventHandler(CheckToolTips), initial);
		}

		public void Dispose()
		{	// clean tooltip
			toolTip.Dispose();
			// clean outer
			if (toolTipTimer != null)
			{
				toolTipTimer.Dispose();	
				toolTipTimer = null;
			}
		}

		public void SetTooltipText(string resource)
		{	// set
			toolTipShown = true;
			text = resource;
			// ok
			toolTip.SetToolTip(_owner, resource);
		}

		public void ShowTooltip(string resource)
		{	// set
			toolTipShown = true;
			text = resource;
			// show
			Point pt;
			// core
			pt = _owner.PointToClient(Control.MousePosition);
			pt.Offset(1, 21);
			toolTip.Show(resource, _owner, pt);
		}

		public void HideTooltip()
		{	// text
			text = null;
			// better hide
			try
			{	// hide tooltip
				toolTip.Hide(_owner);
			}
			catch
			{
			}
		}

		private void CheckToolTips(object sender, EventArgs e)
		{
			Point loc;
			string resource;
			int delay;
			// resolve and check whether action is required
			loc = _owner.PointToClient(Control.MousePosition);
			resource = _text.GetContent(loc);
			// check
			if (!String.IsNullOrEmpty(resource))
			{
				if (text != resource)
					SetTooltipText(resource);
				// update reshow time
				delay = toolTip.ReshowDelay;
			}
			else
			{	// reset tooltip
				HideTooltip();
				// reset timer
				delay = toolTip.InitialDelay;
			}
			// reschedule timer
			if (toolTipTimer != null)
				toolTipTimer.Reset(delay, false);
		}

		public void DisposeTimer()
		{
			if (toolTipTimer != null)
			{
				toolTipTimer.Reset(-1, true);
				toolTipTimer = null;
			}
		}

		public bool ClearPendingTooltip()
		{
			if (toolTipShown)
			{
				toolTipShown = false;
				return true;
			}
			if (_text.HasContent())
			{
				if (toolTipTimer != null)
					toolTipTimer.Start();
			}
			else
			{
				toolTip.RemoveAll();
			}
			return false;
		}

		public void Attach(Control owner, object text)
		{
			_owner = owner;
			_text = text as IContentProvider;
		}

		public void RestartDelay()
		{
			// check
			if (toolTipTimer != null)
			{	// reschedule
				toolTipTimer.Reset(toolTip.InitialDelay, false);
			}
			// hide existing tooltip
			HideTooltip();
		}
	}

	#endregion

	#region DelayTimer

	/// <summary>
	/// Class defines system timer
	/// </summary>
	internal sealed class DelayTimer : Timer, AnimationTimer
	{
		/// <summary>
		/// Intializes <see cref="DelayTimer"/> class instance
		/// </summary>
		/// <param name="handler">tick handler</param>
		/// <param name="initial">initial timeout in milliseconds</param>
		public DelayTimer(EventHandler handler, int initial)
		{	// setup timer
			Interval = initial;
			Tick += handler;
		}

		// false when the timer must stop after the next tick
		private bool _repeat = true;

		/// <summary>
		/// Stops a one-shot timer before its tick is delivered
		/// </summary>
		protected override void OnTick(EventArgs e)
		{
			if (!_repeat)
				Stop();
			base.OnTick(e);
		}

		#region AnimationTimer Members

		/// <summary>
		/// Sets/returns interval property
		/// </summary>
		int AnimationTimer.Interval
		{
			get
			{	// get
				return Interval;
			}
			set
			{
				Interval = value;
			}
		}

		/// <summary>
		/// Resets timer
		/// </summary>
		/// <param name="period">new interval, or -1 to keep the current one</param>
		/// <param name="kill">true to dispose the timer</param>
		void AnimationTimer.Reset(int period, bool kill)
		{	// stop
			Stop();
			// period changed ?
			if (period != -1)
			{	// reset
				Interval = period;
			}
			if (kill)
			{	// dispose
				base.Dispose();
			}
		}

		/// <summary>
		/// Starts timer
		/// </summary>
		void AnimationTimer.Start()
		{	// start timer
			Start();
		}

		/// <summary>
		/// Starts timer with the given interval
		/// </summary>
		/// <param name="interval">interval in milliseconds</param>
		/// <param name="repeat">false to stop after the first tick</param>
		void AnimationTimer.Start(int interval, bool repeat)
		{	// setup
			Interval = interval;
			_repeat = repeat;
			Start();
		}

		#endregion
	}

	#endregion

	#region SplitterDrag

	/// <summary>
	/// Encapsulates object that drags bar positioning slider
	/// </summary>
	internal sealed class SplitterDrag : IDockableBarMouse
	{
		private const int MIN_BAR_SIZE = 10;
		// owning docking panel
		private DockableBar _frame;
		// drag rectangle
		private Rectangle _drag;
		// current and initial mouse position
		private int _current, _down;

		/// <summary>
		/// Initializes support class to resize docking panel
		/// </summary>
		/// <param name="frame">panel object to resize</param>
		public SplitterDrag(DockableBar frame, int down_x, int down_y)
		{	// save
			_frame = frame;
			_drag = _frame.Control.RectangleToScreen(_frame.Control.ClientRectangle);
			// setup size
			if (_frame.IsVertical)
			{	// left/right
				if (_frame.Dock == DockArea.Left)
					_drag.X = _drag.Right - 4;
				_drag.Width = 4;
				_current = down_x;
			}
			else
			{	// top/bottom
				if (_frame.Dock == DockArea.Top)
					_drag.Y = _drag.Bottom - 4;
				_drag.Height = 4;
				_current = down_y;
			}
			// initial position
			_down = _current;
			// draw slider
			ControlPaint.FillReversibleRectangle(_drag, Color.Gray);
			// focus
			try
			{
				frame.Control.Focus();
			}
			catch (System.Security.SecurityException) {}
		}

		/// <summary>
		/// Implementation of IDockableBarMouse interface.
		/// Handles "MouseDown" event.
		/// </summary>
		/// <param name="e">event parameters</param>
		/// <returns>true if handled</returns>
		bool IDockableBarMouse.OnMouseDown(MouseEventArgs e)
		{	// not handled
			return false;
		}

		/// <summary>
		/// Implementation of IDockableBarMouse interface.
		/// Handles "MouseMove" event.
		/// </summary>
		/// <param name="e">event parameters</param>
		/// <returns>true if handled</returns>
		bool IDockableBarMouse.OnMouseMove(MouseEventArgs e)
		{
			// take delta
			Point pt = new Point (0, 0);
			int x = e.X, y = e.Y;
			// move calculation
			if (_frame.IsVertical)
			{	// horizontal delta
				pt.X = x - _current;
				_current = x;
				_frame.Control.Cursor = Cursors.VSplit;
			}
			else
			{	// vertical delta
				pt.Y = y - _current;
				_current = y;
				_frame.Control.Cursor = Cursors.HSplit;
			}
			// check delta
			if (!pt.IsEmpty)
			{	// update
				ControlPaint.FillReversibleRectangle(_drag, Color.Gray);
				_drag.Offset(pt);
				ControlPaint.FillReversibleRectangle(_drag, Color.Gray);
			}
			// not handled
			return false;
		}

		/// <summary>
		/// Implementation of IDockableBarMouse interface.
		/// Handles "MouseUp" event.
		/// </summary>
		/// <param name="e">event parameters</param>
		/// <returns>true if handled</returns>
		bool IDockableBarMouse.OnMouseUp(MouseEventArgs e)
		{	// finalize
			ControlPaint.FillReversibleRectangle(_drag, Color.Gray);
			// calc
			int x = e.X, y = e.Y, dx, dy;
			// entire client rectangle
			Rectangle rect = _frame.DisplayRectangleWithBorders;
			// modify by delta
			if (_frame.IsVertical)
			{	// check
				if (x == _down)
					return false;
				dx = x - _down;
				// check docking rule
				if (_frame.Dock == DockArea.Right)
					dx = -dx;
				// get current rect
				int width = rect.Width + dx;
				// set
				rect.Width = Math.Max(width, MIN_BAR_SIZE);
			}
			else
			{	// check
				if (y == _down)
					return false;
				dy = y - _down;
				// check docking rule
				if (_frame.Dock == DockArea.Bottom)
					dy = -dy;
				// get current rect
				int height = rect.Height + dy;
				// set
				rect.Height = Math.Max(height, MIN_BAR_SIZE);
			}
			// changed manually
			_frame.DisplayRectangleWithBorders = rect;
			// change it to fixed
			_frame.AutoSize = false;
			// resize
			_frame.RecalcFrameLayout(false);
			// not handled
			return false;
		}

		/// <summary>
		/// Implementation of IDockableBarMouse interface.
		/// Handles "MouseLeave" event.
		/// </summary>
		void IDockableBarMouse.OnMouseLeave()
		{	// not handled
		}

		/// <summary>
		/// Implementation of IDockableBarMouse interface.
		/// Handles "MouseHover" event.
		/// </summary>
		void IDockableBarMouse.OnMouseHover() 
		{	// not handled
		}

		/// <summary>
		/// Implementation of IDockableBarMouse interface.
		/// Handles "MouseEnter" event.
		/// </summary>
		void IDockableBarMouse.OnMouseEnter() 
		{	// not handled
		}

		/// <summary>
		/// Implementation of IDockableBarMouse interface.
		/// Handles "Cancel" remote event.
		/// </summary>
		void IDockableBarMouse.OnCancel()
		{	// finalize
			ControlPaint.FillReversibleRectangle(_drag, Color.Gray);
		}
	}

	#endregion
}
