using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class InteractionTests
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		// Three series of bars in red, green and blue; value of (s, p) = 10 + 5 s + 3 p
		static Chart Bars(ChartForm host, int points = 6)
		{
			Chart chart = host.Chart;
			ChartForm.Fill(chart, 3, points, (s, p) => 10 + 5 * s + 3 * p);
			chart.Gallery = Gallery.Bar;
			chart.Series[0].Color = Color.Red;
			chart.Series[1].Color = Color.Lime;
			chart.Series[2].Color = Color.Blue;
			Application.DoEvents();
			return chart;
		}

		// Sends a mouse event through the control's protected On* method, as the message loop would
		static void Mouse(Control control, string what, MouseButtons button, Point p, int clicks = 1)
		{
			MethodInfo method = typeof(Control).GetMethod("On" + what, Any, null, new[] { typeof(MouseEventArgs) }, null);
			try
			{
				method.Invoke(control, new object[] { new MouseEventArgs(button, clicks, p.X, p.Y, 0) });
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		// A click in the order Mono raises it: move, press, click, release
		static void Click(Control control, Point p, MouseButtons button = MouseButtons.Left)
		{
			Mouse(control, "MouseMove", MouseButtons.None, p, 0);
			Mouse(control, "MouseDown", button, p);
			Mouse(control, "MouseClick", button, p);
			Mouse(control, "MouseUp", button, p);
			Application.DoEvents();
		}

		static void Drag(Control control, Point from, Point to)
		{
			Mouse(control, "MouseMove", MouseButtons.None, from, 0);
			Mouse(control, "MouseDown", MouseButtons.Left, from);
			Mouse(control, "MouseMove", MouseButtons.Left, new Point((from.X + to.X) / 2, (from.Y + to.Y) / 2), 0);
			Mouse(control, "MouseMove", MouseButtons.Left, to, 0);
		}

		static Control HostOf(Chart chart, object bar)
		{
			return chart.Controls.OfType<DockBarHost>().First(h => h.GetDockableBar() == bar);
		}

		static void ClickCommand(Chart chart, ToolBar bar, CommandId id)
		{
			Rectangle r = bar[bar.FindCommand(id)].bounds;
			Click(HostOf(chart, bar), new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
		}

		// Surface point in the middle of the bar of (series, point)
		static Point BarCentre(Chart chart, int series, int point)
		{
			int y = (chart.AxisY.ValueToPixel(0) + chart.AxisY.ValueToPixel(chart.Data[series, point])) / 2;
			int cx = chart.AxisX.ValueToPixel(point + 1), first = -1, last = -1;
			for (int x = cx - 60; x < cx + 60; x++)
			{
				HitTestEventArgs h = chart.HitTest(x, y);
				if (h.HitType == HitType.Point && h.Series == series && h.Point == point)
				{
					if (first < 0)
						first = x;
					last = x;
				}
			}
			Assert.True(first >= 0);
			return new Point((first + last) / 2, y);
		}

		static bool PumpUntil(Func<bool> condition, int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (!condition())
			{
				if (DateTime.Now > end)
					return false;
				Application.DoEvents();
				System.Threading.Thread.Sleep(5);
			}
			return true;
		}

		// What is on screen over the chart now, without painting it again (the crosshairs are drawn on the screen)
		static Bitmap Screen(Chart chart)
		{
			Application.DoEvents();
			var bitmap = new Bitmap(chart.Width, chart.Height);
			using (Graphics graphics = Graphics.FromImage(bitmap))
				graphics.CopyFromScreen(chart.PointToScreen(Point.Empty), Point.Empty, chart.Size);
			return bitmap;
		}

		// Pixels that differ in the rows from top to bottom (the last one included)
		static int Diff(Bitmap a, Bitmap b, int top, int bottom)
		{
			int count = 0;
			for (int y = Math.Max(0, top); y <= Math.Min(a.Height - 1, bottom); y++)
				for (int x = 0; x < a.Width; x++)
					if (a.GetPixel(x, y) != b.GetPixel(x, y))
						count++;
			return count;
		}

		// The owner drawn items of the chart's menus: the text of their command
		static string ItemText(MenuItem item)
		{
			var command = typeof(MenuCommandItem).GetField("command", Any).GetValue(item) as Command;
			return command == null ? "-" : command.Text.Replace("&", "");
		}

		// Runs show (which opens a popup menu and stays in its loop); from inside that loop the menu's items are read,
		// the menu is closed and the item pick chooses is clicked. Errors thrown while the menu is painted are collected.
		static string PickFromMenu(ChartForm host, Action show, Func<Menu, MenuItem> pick, List<Exception> errors)
		{
			string seen = null;
			System.Threading.ThreadExceptionEventHandler record = (sender, e) => errors.Add(e.Exception);
			Application.ThreadException += record;
			System.Threading.Timer timer = null;
			timer = new System.Threading.Timer(state =>
			{
				timer.Dispose();
				host.Form.BeginInvoke((Action)(() =>
				{
					object tracker = typeof(Control).GetProperty("ActiveTracker", Any).GetValue(host.Form, null);
					if (tracker == null)
					{
						seen = "";
						return;
					}
					var menu = (Menu)tracker.GetType().GetField("TopMenu", Any).GetValue(tracker);
					seen = string.Join("|", menu.MenuItems.Cast<MenuItem>().Select(ItemText));
					MenuItem item = pick(menu);
					tracker.GetType().GetMethod("Deactivate", Any).Invoke(tracker, null);
					if (item != null)
						item.PerformClick();
				}));
			}, null, 300, System.Threading.Timeout.Infinite);
			try
			{
				show();
				PumpUntil(() => seen != null, 3000);
				Application.DoEvents();
			}
			finally
			{
				timer.Dispose();
				Application.ThreadException -= record;
			}
			return seen;
		}

		static MenuItem Item(Menu menu, string text)
		{
			return menu.MenuItems.Cast<MenuItem>().First(i => ItemText(i) == text);
		}

		// the toolbar and the menu bar are docked with the default commands; a click on a button runs the
		// predefined command (InternalCommand, Handled cancels it) or an added one (UserCommand); a disabled one none
		[Fact]
		public void ToolBarButtonsRunPredefinedAndUserCommands()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host);
				ToolBar toolBar = chart.ToolBar;
				toolBar.Visible = true;
				chart.MenuBar.Visible = true;
				Application.DoEvents();
				Assert.Equal(21, toolBar.Length);
				Assert.Equal(4, toolBar.FindCommand(CommandId.Gallery));
				Assert.Equal(5, chart.MenuBar.Length);
				Assert.Equal(4, chart.MenuBar.FindCommand(CommandId.Help));
				Rectangle button = toolBar[toolBar.FindCommand(CommandId.Show3D)].bounds;
				Mouse(HostOf(chart, toolBar), "MouseMove", MouseButtons.None, button.Location, 0);
				Assert.Equal("&3D", ((IContentProvider)toolBar).GetContent(button.Location));

				var commands = new List<int>();
				bool cancel = false;
				chart.InternalCommand += (sender, e) =>
				{
					commands.Add(e.CommandId);
					e.Handled = cancel;
				};
				chart.UserCommand += (sender, e) => commands.Add(e.CommandId);
				ClickCommand(chart, toolBar, CommandId.Show3D);
				Assert.True(chart.View3D.Enabled);
				cancel = true;
				ClickCommand(chart, toolBar, CommandId.Show3D);
				Assert.True(chart.View3D.Enabled);
				chart.Commands[CommandId.Cluster].Enabled = false;
				ClickCommand(chart, toolBar, CommandId.Cluster);

				var mine = new Command(1000);
				chart.Commands.Add(mine);
				mine.Text = "Mark";
				mine.Checked = true;
				Assert.True(mine.Checked);
				toolBar.Insert(0, new ToolBarItem(1000));
				Application.DoEvents();
				ClickCommand(chart, toolBar, (CommandId)1000);
				Assert.Equal(new[] { (int)CommandId.Show3D, (int)CommandId.Show3D, 1000 }, commands);
				// a bound item moved to the menu bar keeps its command
				chart.MenuBar.Insert(0, toolBar[0]);
				Assert.Equal(1000, chart.MenuBar[0].CommandId);
			}
		}

		// the two-state buttons show the state of the chart, whether a click or the code changed it;
		// a cleared toolbar has no items
		[Fact]
		public void ToolBarButtonsFollowTheChartAndClearLeavesNoItems()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host);
				ToolBar toolBar = chart.ToolBar;
				toolBar.Visible = true;
				Application.DoEvents();
				Command show3D = chart.Commands[CommandId.Show3D];
				Command smooth = chart.Commands[CommandId.Antialiasing];
				for (int click = 0; click < 3; click++)
				{
					ClickCommand(chart, toolBar, CommandId.Show3D);
					Assert.Equal(chart.View3D.Enabled, show3D.Checked);
				}
				chart.View3D.Enabled = false;
				Assert.False(show3D.Checked);
				chart.Antialiasing = false;
				Assert.False(smooth.Checked);
				chart.Antialiasing = true;
				Assert.True(smooth.Checked);

				toolBar.Clear();
				Assert.Equal(0, toolBar.Length);
				Assert.Equal(-1, toolBar.FindCommand(CommandId.Gallery));
				// an item inserted into the empty bar is laid out
				toolBar.Insert(0, new ToolBarItem((int)CommandId.Show3D));
				Assert.False(toolBar[0].bounds.IsEmpty);
			}
		}

		// Rotate enables Rotate X, which turns the view; Cluster set from code shows on its button
		[Fact]
		public void ToolBarRotateEnablesRotateXAndClusterShowsItsState()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host);
				ToolBar toolBar = chart.ToolBar;
				toolBar.Visible = true;
				Application.DoEvents();
				ClickCommand(chart, toolBar, CommandId.Show3D);
				ClickCommand(chart, toolBar, CommandId.View3D);
				Assert.True(chart.Commands[CommandId.View3D].Checked);
				int angleX = chart.View3D.AngleX;
				ClickCommand(chart, toolBar, CommandId.RotateX);
				Assert.NotEqual(angleX, chart.View3D.AngleX);
				chart.View3D.Cluster = !chart.View3D.Cluster;
				Assert.Equal(chart.View3D.Cluster, chart.Commands[CommandId.Cluster].Checked);
			}
		}

		// The command groups of the toolbar: checking a member of a group unchecks its sibling; a pushed member runs the command of the group head
		// with its offset; a selector child moves its parent's selection and image
		[Fact]
		public void CommandGroupsCheckOneMemberAndReportTheHead()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				CommandCollection commands = chart.Commands;
				commands[CommandId.FillModePattern].Checked = true;
				commands[CommandId.FillModeGradient].Checked = true;
				Assert.False(commands[CommandId.FillModePattern].Checked);
				Assert.True(commands[CommandId.FillModeGradient].Checked);

				var events = new List<CommandUIEventArgs>();
				chart.InternalCommand += (sender, e) => events.Add(e);
				Command monochrome = commands[CommandId.FillModeMonochrome];
				((ICommandCollection)commands).PushCommand(null, ((ICommand)monochrome).Position, monochrome, false, null);
				Assert.Equal((int)CommandId.FillModeSolid, events[0].CommandId);
				Assert.Equal(1, events[0].SubCommandId);
				Assert.Equal((FillMode)1, chart.AllSeries.FillMode);
				Assert.False(commands[CommandId.FillModeGradient].Checked);

				Command pie = commands[CommandId.Pie];
				pie.Checked = true;
				Command gallery = commands[CommandId.Gallery];
				Assert.Equal(4, gallery.SubCommands.SelectedIndex);
				Assert.Equal(pie.ImageIndex, gallery.ImageIndex);
			}
		}

		// a right click on a bar opens the series menu; its items act on that series only; without
		// ContextMenus no menu opens
		[Fact]
		public void RightClickOnABarOpensTheMenuOfItsSeries()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host);
				var errors = new List<Exception>();
				var events = new List<CommandUIEventArgs>();
				chart.InternalCommand += (sender, e) => events.Add(e);
				Control surface = chart.DrawWindow;
				Point bar = BarCentre(chart, 2, 4);
				string menu = PickFromMenu(host, () => Click(surface, bar, MouseButtons.Right), m => Item(m, "Point Labels"), errors);
				Assert.StartsWith("Gallery|Color|Point Labels", menu);
				Assert.True(chart.Series[2].PointLabels.Visible);
				Assert.False(chart.Series[0].PointLabels.Visible);
				Assert.Equal(HitType.Point, events[0].HitType);
				Assert.Equal(2, events[0].Series);

				chart.ContextMenus = false;
				Assert.Equal("", PickFromMenu(host, () => Click(surface, bar, MouseButtons.Right), m => null, errors));
				Assert.Empty(errors);
			}
		}

		// the Color item of the series menu draws the colour of the series; a custom grid line opens
		// its own menu, whose Color item colours the line
		[Fact]
		public void SeriesAndGridLineMenusShowAndApplyTheirColour()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host);
				var errors = new List<Exception>();
				Control surface = chart.DrawWindow;
				PickFromMenu(host, () => Click(surface, BarCentre(chart, 1, 2), MouseButtons.Right), m => Item(m, "Color").MenuItems[3], errors);
				Assert.Empty(errors);
				Assert.Equal(((IAmbient)chart).GetPaletteColor(3).ToArgb(), chart.Series[1].Color.ToArgb());

				var line = new CustomGridLine(30, "Limit");
				chart.AxisY.CustomGridLines.Add(line);
				Application.DoEvents();
				Color before = line.Color;
				int y = chart.AxisY.ValueToPixel(30);
				Point onLine = Enumerable.Range(0, surface.Width * 7).Select(i => new Point(i / 7, y - 3 + i % 7)).First(p => chart.HitTest(p.X, p.Y).Object == line);
				string menu = PickFromMenu(host, () => Click(surface, onLine, MouseButtons.Right), m => Item(m, "Color").MenuItems[2], errors);
				Assert.Contains("Text Color|Color", menu);
				Assert.Empty(errors);
				Assert.Equal(((IAmbient)chart).GetPaletteColor(2).ToArgb(), line.Color.ToArgb());
				Assert.NotEqual(before, line.Color);
			}
		}

		// HitTest finds the bar, the axis and the title under a point; the mouse events carry the same hit
		[Fact]
		public void HitTestAndMouseEventsFindTheElementUnderTheMouse()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host);
				chart.Titles.Add(new TitleDockable("Sales"));
				Application.DoEvents();
				Point bar = BarCentre(chart, 1, 3);
				HitTestEventArgs hit = chart.HitTest(bar.X, bar.Y);
				Assert.Equal(HitType.Point, hit.HitType);
				Assert.Equal(1, hit.Series);
				Assert.Equal(3, hit.Point);
				HitTestEventArgs axis = chart.HitTest(chart.AxisX.ValueToPixel(3), chart.AxisY.ValueToPixel(0) + 12);
				Assert.Same(chart.AxisX, axis.Object);
				int x = chart.DrawWindow.Width / 2;
				Assert.Contains(Enumerable.Range(0, 40), y => chart.HitTest(x, y).HitType == HitType.Title);
				Assert.Equal(HitType.None, chart.HitTest(-50, 5000).HitType);

				var seen = new List<string>();
				chart.MouseDown += (sender, e) => seen.Add("Down " + e.HitType + e.Series + e.Point);
				chart.MouseClick += (sender, e) => seen.Add("Click " + e.HitType + e.Series + e.Point);
				chart.MouseUp += (sender, e) => seen.Add("Up " + e.HitType + e.Series + e.Point);
				Click(chart.DrawWindow, bar);
				Assert.Equal(new[] { "Down Point13", "Click Point13", "Up Point13" }, seen);
			}
		}

		// over a bar the plot area gives the tooltip in ToolTipFormat, which GetTip may replace; the tooltip
		// helper shows it when its delay has passed; without ToolTips there is none
		[Fact]
		public void TooltipOverABarShowsItsFormattedValue()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host);
				chart.Series[1].Text = "Beta";
				chart.ToolTipFormat = "%s=%v #%N";
				Control surface = chart.DrawWindow;
				Point bar = BarCentre(chart, 1, 3);
				string replace = null;
				chart.GetTip += (sender, e) =>
				{
					if (replace != null)
						e.Text = replace;
				};
				Cursor.Position = surface.PointToScreen(bar);
				Mouse(surface, "MouseMove", MouseButtons.None, bar, 0);
				object controller = typeof(ChartSurface).GetField("tooltip", Any).GetValue(surface);
				typeof(TooltipController).GetMethod("CheckToolTips", Any).Invoke(controller, new object[] { null, EventArgs.Empty });
				var tip = (ToolTip)typeof(TooltipController).GetField("toolTip", Any).GetValue(controller);
				Assert.Equal("Beta=24 #3", tip.GetToolTip(surface));

				IContentProvider content = (IContentProvider)surface;
				replace = "custom";
				Assert.Equal("custom", content.GetContent(bar));
				chart.ToolTips = false;
				Assert.False(content.HasContent());
			}
		}

		// a drag with Zoom on zooms the axes to the box and raises UserZooming and UserZoom;
		// a click on the arrow of the scroll bar scrolls one step; Zoom off shows the whole scale again
		[Fact]
		public void RubberBandDragZoomsAndTheScrollBarArrowScrollsOneStep()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host, 12);
				Control surface = chart.DrawWindow;
				var zooming = new List<UserZoomingEventArgs>();
				int zoomed = 0;
				chart.UserZooming += (sender, e) => zooming.Add(e);
				chart.UserZoom += (sender, e) => zoomed++;
				chart.Zoom = true;
				Application.DoEvents();
				var centre = new Point(chart.AxisX.ValueToPixel(5), chart.AxisY.ValueToPixel(25));
				Point corner = new Point(chart.AxisX.ValueToPixel(7), centre.Y + 60);
				Drag(surface, centre, corner);
				Mouse(surface, "MouseUp", MouseButtons.Left, corner);
				Application.DoEvents();
				double min, max;
				chart.AxisX.GetScrollView(out min, out max);
				Assert.Single(zooming);
				Assert.Equal(corner.X, zooming[0].X2);
				Assert.Equal(1, zoomed);
				Assert.InRange(min, 2.5, 3.5);
				Assert.InRange(max, 6.5, 7.5);

				int position = chart.AxisX.ScrollPosition;
				object scrollBar = typeof(Axis).GetField("embeddedScrollBar", Any).GetValue(chart.AxisX);
				var box = (Rectangle)scrollBar.GetType().GetField("box", Any).GetValue(scrollBar);
				Click(surface, new Point(box.Right - 4, box.Y + box.Height / 2));
				PumpUntil(() => false, 300);
				Assert.Equal(position + 1, chart.AxisX.ScrollPosition);

				chart.Zoom = false;
				Application.DoEvents();
				chart.AxisX.GetScrollView(out min, out max);
				Assert.Equal(1, min, 0);
				Assert.Equal(12, max, 0);
			}
		}

		// a drag with Crosshairs on draws lines through the mouse and a tip with the values of
		// the axes there, in their formats; the release erases both
		[Fact]
		public void CrosshairDragShowsTheValuesUnderTheMouseUntilTheRelease()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host);
				chart.Crosshairs = true;
				// the data format of an axis goes before its label format
				chart.AxisX.LabelsFormat.Decimals = 2;
				chart.AxisX.DataFormat.Decimals = 3;
				chart.AxisY.LabelsFormat.Decimals = 1;
				Control surface = chart.DrawWindow;
				object controller = typeof(ChartSurface).GetField("tooltip", Any).GetValue(surface);
				FieldInfo tipText = typeof(TooltipController).GetField("text", Any);
				var to = new Point(chart.AxisX.ValueToPixel(4) + 7, chart.AxisY.ValueToPixel(12) + 3);
				int row = to.Y + surface.Top;
				chart.Refresh();
				using (Bitmap before = Screen(chart))
				{
					Drag(surface, new Point(chart.AxisX.ValueToPixel(2), chart.AxisY.ValueToPixel(30)), to);
					string expected = chart.AxisX.PixelToValue(to.X).ToString("0.000") + ", " + chart.AxisY.PixelToValue(to.Y).ToString("0.0");
					Assert.Equal(expected, tipText.GetValue(controller));
					using (Bitmap during = Screen(chart))
						Assert.True(Diff(before, during, row, row) > 300);
					Mouse(surface, "MouseUp", MouseButtons.Left, to);
					Assert.Null(tipText.GetValue(controller));
					using (Bitmap after = Screen(chart))
						Assert.True(Diff(before, after, row, row) < 20);
				}
			}
		}

		// HighlightItem of a hit element, a series or a point raises Highlighting and dims the
		// other series; ClearHighlight gives them their colours back
		[Fact]
		public void HighlightingASeriesDimsTheOthers()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host);
				var events = new List<object>();
				chart.Highlighting += (sender, e) => events.Add(e.HitType == HitType.Axis ? e.Object : e.Series);
				Point red = BarCentre(chart, 0, 2), blue = BarCentre(chart, 2, 2);
				Func<Point, Color> colour = p =>
				{
					using (Bitmap picture = host.Picture())
						return picture.GetPixel(p.X + chart.DrawWindow.Left, p.Y + chart.DrawWindow.Top);
				};
				Color plainRed = colour(red), plainBlue = colour(blue);
				// a point with attributes of its own is highlighted through them (the event then tells no series)
				var items = new Func<object>[] { () => chart.HitTest(blue.X, blue.Y).Object, () => chart.Series[2], () => chart.Points[2, 2] };
				for (int i = 0; i < items.Length; i++)
				{
					int count = events.Count;
					chart.Highlight.HighlightItem(items[i]());
					Assert.Equal(i < 2 ? 2 : -1, events.Last());
					Assert.Equal(count + 1, events.Count);
					Assert.NotEqual(plainRed, colour(red));
					Assert.Equal(plainBlue, colour(blue));
					chart.Highlight.ClearHighlight(null);
					Assert.Equal(plainRed, colour(red));
				}
				chart.Highlight.HighlightItem(chart.AxisY);
				Assert.Same(chart.AxisY, events.Last());
			}
		}

		// a click on a title, a bar of all series or of one series with a link raises
		// ProcessUrl with the url and its macros expanded for the element clicked
		[Fact]
		public void ClickOnALinkedElementRaisesProcessUrlWithItsMacrosExpanded()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host);
				chart.Series[1].Text = "Beta";
				var title = new TitleDockable("Sales");
				chart.Titles.Add(title);
				title.Link.Url = "http://example.com/title";
				title.Link.Target = "_blank";
				chart.AllSeries.Link.Url = "http://example.com/all?s=%s&v=%v&n=%N";
				chart.Series[2].Link.Url = "http://example.com/blue?v=%v";
				Application.DoEvents();
				var urls = new List<string>();
				chart.ProcessUrl += (sender, e) => urls.Add(e.Url + "|" + e.Target);
				Control surface = chart.DrawWindow;
				int x = surface.Width / 2;
				Click(surface, new Point(x, Enumerable.Range(0, 40).First(y => chart.HitTest(x, y).HitType == HitType.Title)));
				Click(surface, BarCentre(chart, 1, 3));
				Click(surface, BarCentre(chart, 2, 4));
				Assert.Equal(new[] { "http://example.com/title|_blank", "http://example.com/all?s=Beta&v=24&n=3|", "http://example.com/blue?v=32|" }, urls);

				// a link that belongs to no element keeps its macros
				var loose = new Link();
				loose.Url = "http://example.com/?item=%s";
				Assert.Equal("http://example.com/?item=%s", ((ILink)loose).FinalUrl);
			}
		}

		[DllImport("libX11.so.6")]
		static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")]
		static extern int XFlush(IntPtr display);
		[DllImport("libX11.so.6")]
		static extern byte XKeysymToKeycode(IntPtr display, UIntPtr keysym);
		[DllImport("libXtst.so.6")]
		static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, int isPress, UIntPtr delay);

		// Holds or releases Ctrl, Shift and Alt on the X server, as a keyboard would
		static void HoldControlShiftAlt(IntPtr display, bool press)
		{
			foreach (uint keysym in new uint[] { 0xffe3, 0xffe1, 0xffe9 })
				XTestFakeKeyEvent(display, XKeysymToKeycode(display, (UIntPtr)keysym), press ? 1 : 0, UIntPtr.Zero);
			XFlush(display);
			Assert.True(PumpUntil(() => (Control.ModifierKeys == (Keys.Control | Keys.Shift | Keys.Alt)) == press, 1000));
		}

		// a right press with Ctrl, Shift and Alt held shows the credits over a watermark; the balls roll in on
		// the banner's timer; the next press hides them
		[Fact]
		public void ControlShiftAltRightPressShowsTheCredits()
		{
			using (var host = new ChartForm())
			{
				Chart chart = Bars(host);
				chart.ContextMenus = false;
				Control surface = chart.DrawWindow;
				FieldInfo credits = typeof(ChartSurface).GetField("credits", Any);
				var middle = new Point(surface.Width / 2, surface.Height / 2);
				chart.Refresh();
				using (Bitmap plain = Screen(chart))
				{
					Click(surface, middle, MouseButtons.Right);
					Assert.Null(credits.GetValue(surface));
					// the keys go to the window under the pointer
					Cursor.Position = surface.PointToScreen(middle);
					host.Form.Activate();
					IntPtr display = XOpenDisplay(IntPtr.Zero);
					HoldControlShiftAlt(display, true);
					try
					{
						Mouse(surface, "MouseDown", MouseButtons.Right, middle);
					}
					finally
					{
						HoldControlShiftAlt(display, false);
					}
					Mouse(surface, "MouseUp", MouseButtons.Right, middle);
					object banner = credits.GetValue(surface);
					Assert.NotNull(banner);
					surface.Refresh();
					using (Bitmap watermark = Screen(chart))
					{
						Assert.True(Diff(plain, watermark, 0, chart.Height) > 1000);
						FieldInfo bounds = typeof(CreditsBanner).GetField("bounds", Any);
						Func<Rectangle> ball = () => (Rectangle)bounds.GetValue(banner);
						Assert.False(surface.ClientRectangle.IntersectsWith(ball()));
						var timer = (AnimationTimer)typeof(CreditsBanner).GetField("timer", Any).GetValue(banner);
						timer.Reset(1, false);
						timer.Start();
						Assert.True(PumpUntil(() => Rectangle.Intersect(surface.ClientRectangle, ball()).Width > 10, 3000));
						surface.Refresh();
						using (Bitmap rolled = Screen(chart))
							Assert.True(Diff(watermark, rolled, ball().Y + surface.Top, ball().Bottom + surface.Top) > 200);
					}
					Mouse(surface, "MouseDown", MouseButtons.Left, middle);
					Mouse(surface, "MouseUp", MouseButtons.Left, middle);
					Assert.Null(credits.GetValue(surface));
				}
			}
		}
	}
}
