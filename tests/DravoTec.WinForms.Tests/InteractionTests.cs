using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.WinForms.Galleries;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class InteractionTests
	{
		// The command table as the chart loads it (ChartCommands.SetupCommandsBar).
		internal static CommandCollection LoadCommands()
		{
			var resources = Chart.CreateResourceManager("Tools.Commands", null).GetResourceSet(CultureInfo.InvariantCulture, true, true);
			var commands = new CommandCollection();
			((ICommandCollection)commands).Init(resources, 16, (int)CommandId.FirstPredefined, (int)CommandId.LastPredefined, 29952, null);
			return commands;
		}

		// The commands run, as the chart's handler takes them (queries for selector states are left out)
		static List<CommandsEventArgs> Record(CommandCollection commands)
		{
			var events = new List<CommandsEventArgs>();
			((ICommandCollection)commands).CommandEvent += (sender, e) =>
			{
				if (e.nNotify == CommandEventNotify.Command)
					events.Add(e);
			};
			return events;
		}

		[Fact]
		public void CommandTableLoadsPredefinedAndAcceptsUserCommands()
		{
			CommandCollection commands = LoadCommands();
			Assert.Equal(125, commands.Count);
			Command gallery = commands[CommandId.Gallery];
			Assert.Equal("&Gallery", gallery.Text);
			Assert.True(gallery.Predefined);
			Assert.Equal(20, gallery.SubCommands.Count);
			Assert.Equal((int)CommandId.Line, gallery.SubCommands[0]);
			Assert.Equal(16, commands.Image.Height);
			Assert.True(commands.Image.Width / 16 > commands[CommandId.CompactYear].ImageIndex);

			var custom = new Command(1000);
			commands.Add(custom);
			custom.Text = "Mine";
			Assert.Same(custom, commands[1000]);
			Assert.False(custom.Predefined);
			Assert.Null(commands[1001]);
			using (var strip = new Bitmap(32, 16))
				Assert.Equal(commands.Image.Width / 16, commands.AppendImage(strip));
		}

		[Fact]
		public void DefaultToolBarAndMenuBarHoldTheirCommands()
		{
			CommandCollection commands = LoadCommands();
			var toolBar = new ToolBar();
			ChartCommands.PopulateToolBar(commands, toolBar, false, false);
			Assert.Same(commands, toolBar.Commands);
			Assert.Equal(21, toolBar.Length);
			Assert.Equal(4, toolBar.FindCommand(CommandId.Gallery));
			Assert.Equal(-1, toolBar.FindCommand(CommandId.ZoomMenu));
			var zoomBar = new ToolBar();
			ChartCommands.PopulateToolBar(commands, zoomBar, false, true);
			Assert.Equal(zoomBar.Length - 1, zoomBar.FindCommand(CommandId.ZoomMenu));

			var menuBar = new ToolBar();
			ChartCommands.PopulateToolBar(commands, menuBar, true, false);
			Assert.Equal(5, menuBar.Length);
			Assert.Equal(0, menuBar.FindCommand(CommandId.File));
			Assert.Equal(4, menuBar.FindCommand(CommandId.Help));
			menuBar.RemoveAt(0);
			Assert.Equal(-1, menuBar.FindCommand(CommandId.File));
			Assert.Equal(3, menuBar.FindCommand(CommandId.Help));
		}

		[Fact]
		public void ToolBarButtonUnderTheMouseGivesItsTipAndRunsItsCommand()
		{
			CommandCollection commands = LoadCommands();
			List<CommandsEventArgs> events = Record(commands);
			var toolBar = new ToolBar(new AxisTests.TestAmbient(new Rectangle(0, 0, 700, 300)));
			toolBar.Control.Size = new Size(700, 28);
			ChartCommands.PopulateToolBar(commands, toolBar, false, false);
			IDockableBarMouse mouse = toolBar;
			IContentProvider tips = toolBar;

			Point show3D = Center(toolBar[toolBar.FindCommand(CommandId.Show3D)].bounds);
			mouse.OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, show3D.X, show3D.Y, 0));
			Assert.Equal("&3D", tips.GetContent(show3D));
			mouse.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, show3D.X, show3D.Y, 0));
			mouse.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, show3D.X, show3D.Y, 0));
			Assert.Equal((int)CommandId.Show3D, events[0].nID);
			Assert.True(commands[CommandId.Show3D].Checked);

			commands[CommandId.Cluster].Enabled = false;
			Point cluster = Center(toolBar[toolBar.FindCommand(CommandId.Cluster)].bounds);
			mouse.OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, cluster.X, cluster.Y, 0));
			Assert.False(mouse.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, cluster.X, cluster.Y, 0)));
			Assert.Single(events);

			Point separator = Center(toolBar[3].bounds);
			mouse.OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, separator.X, separator.Y, 0));
			Assert.Null(tips.GetContent(separator));
		}

		static Point Center(Rectangle r)
		{
			return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		[Fact]
		public void CheckingAGroupMemberUnchecksItsSiblingAndReportsTheHead()
		{
			CommandCollection commands = LoadCommands();
			List<CommandsEventArgs> events = Record(commands);
			commands[CommandId.FillModePattern].Checked = true;
			commands[CommandId.FillModeGradient].Checked = true;
			Assert.False(commands[CommandId.FillModePattern].Checked);
			Assert.True(commands[CommandId.FillModeGradient].Checked);

			// a click reports the group head with the offset of the member
			Command monochrome = commands[CommandId.FillModeMonochrome];
			((ICommandCollection)commands).PushCommand(null, ((ICommand)monochrome).Position, monochrome, false, null);
			Assert.Equal((int)CommandId.FillModeSolid, events[0].nID);
			Assert.Equal(1, events[0].nID2);
			Assert.False(commands[CommandId.FillModeGradient].Checked);

			// a two-state command toggles
			commands[CommandId.Show3D].Checked = true;
			Assert.True(commands[CommandId.Show3D].Checked);
			commands[CommandId.Show3D].Checked = false;
			Assert.False(commands[CommandId.Show3D].Checked);

			// a selector child moves its parent's selection and image
			Command pie = commands[CommandId.Pie];
			pie.Checked = true;
			Command gallery = commands[CommandId.Gallery];
			Assert.Equal(4, gallery.SubCommands.SelectedIndex);
			Assert.Equal(pie.ImageIndex, gallery.ImageIndex);
		}

		[Fact]
		public void ContextMenuIsBuiltFromTheMenuCommandAndClicksRaiseTheCommand()
		{
			CommandCollection commands = LoadCommands();
			List<CommandsEventArgs> events = Record(commands);
			commands[CommandId.AxisVisible].Enabled = false;
			var menu = new ContextMenu();
			MenuCommandItem.BuildMenuItems(commands, commands[CommandId.ContextMenuAxis], menu, null, false, null, null);
			Assert.Equal(10, menu.MenuItems.Count);
			Assert.False(menu.MenuItems[2].Enabled);
			Assert.False(menu.MenuItems[8].Enabled);	// separator
			Assert.True(menu.MenuItems[0].Enabled);
			menu.MenuItems[0].PerformClick();
			Assert.Equal((int)CommandId.AxisGrid, events[0].nID);
			Assert.True(commands[CommandId.AxisGrid].Checked);

			var fileMenu = new ContextMenu();
			MenuCommandItem.BuildMenuItems(commands, commands[CommandId.ExportClipboard], fileMenu, null, false, null, null);
			Assert.Equal(3, fileMenu.MenuItems.Count);
		}

		[Fact]
		public void HighlightedAxisDimsItsSiblingsUntilCleared()
		{
			var highlight = new HighlightAttributes();
			IHighlightManager manager = highlight;
			var modes = new List<HighlightModes>();
			highlight.Highlighted += (sender, e) => modes.Add(e.Mode);
			var axisY = new AxisY();
			var axisY2 = new AxisY();
			var axisX = new AxisX();
			var e1 = new HighlightEventArgs();
			e1.Resolver = new AxisResolver(axisY);
			manager.HighlightItem(null, e1);
			Assert.Equal(HighlightState.Highlighted, manager.GetState(HighlightType.Axis, new AxisValue(axisY)));
			Assert.Equal(HighlightState.Dimmed, manager.GetState(HighlightType.Axis, new AxisValue(axisY2)));
			Assert.Equal(HighlightState.Normal, manager.GetState(HighlightType.Axis, new AxisValue(axisX)));
			Assert.True((modes[0] & HighlightModes.On) != 0);
			Assert.True((modes[0] & HighlightModes.Dimmed) != 0);

			highlight.ClearHighlight(null);
			Assert.Equal(HighlightState.Normal, manager.GetState(HighlightType.Axis, new AxisValue(axisY)));
			Assert.Equal(HighlightModes.None, modes[modes.Count - 1]);
		}

		[Fact]
		public void LinkExpandsMacrosOnlyWhenItsUrlHasThem()
		{
			var host = new AxisTests.TestAmbient(new Rectangle(0, 0, 100, 100));
			var title = new Title();
			title.Text = "Sales";
			title.Link.Url = "http://example.com/a%20b";
			AmbientUtils.SetAmbient(title, host);
			Assert.True(host.HasUrls);
			Assert.Equal("http://example.com/a%20b", ((ILink)title.Link).FinalUrl);
			title.Link.Url = "http://example.com/?item=%s";
			Assert.Equal("http://example.com/?item=" + title, ((ILink)title.Link).FinalUrl);
			// the chart surface asks the element it clicks for its link, ProcessUrl reads the url from the same element
			Assert.Same(title.Link, ((IUIObject)title).GetValue(UIValue.LinkData));
			Assert.Equal(((ILink)title.Link).FinalUrl, new ProcessUrlEventArgs(title).Url);
			var section = new AxisSection(0, 10, Color.Red);
			Assert.Same(section.Link, ((IUIObject)section).GetValue(UIValue.LinkData));
			var loose = new Link();
			loose.Url = "http://example.com/?item=%s";
			Assert.Equal("http://example.com/?item=%s", ((ILink)loose).FinalUrl);
		}

		// Runs the message loop (the WinForms timers tick in it) until the condition holds or the time is up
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

		// J18: the chart finds the title under the mouse by drawing the titles in black into a one pixel bitmap at that point
		[Fact]
		public void HitTestFindsTheTitleDrawnUnderThePoint()
		{
			var ambient = new AxisTests.TestAmbient(new Rectangle(0, 0, 300, 200));
			var titles = new TitleCollection(ambient);
			var header = new TitleDockable("Sales");
			var footer = new TitleDockable("Source: ledger");
			footer.Dock = DockArea.Bottom;
			titles.Add(header);
			titles.Add(footer);
			ambient.ScaleInfo.SetBounds(new Rectangle(0, 0, 300, 200), new Rectangle(40, 40, 220, 120));

			Func<int, int, IUIObject> hitAt = (x, y) =>
			{
				var painter = new SeriesMarkPainter((IGraphicsEx)null);
				typeof(SeriesMarkPainter).GetMethod("CreateDetectGraphics", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(painter, new object[] { x, y });
				painter.m_bDetecting = true;
				painter.m_brushFill = Brushes.Black;
				return titles.a(painter, ambient.ScaleInfo.GetMarginsArray());
			};
			Assert.Same(header, hitAt(150, 10));
			// a bottom title is drawn just under the plot
			Assert.Same(footer, hitAt(150, 165));
			Assert.Null(hitAt(150, 100));
			// outside the plot width the titles (PlotAreaOnly by default) are not there
			Assert.Null(hitAt(10, 10));

			var e = new HitTestEventArgs((IHitTestElement)hitAt(150, 10));
			Assert.Equal(HitType.Title, e.HitType);
			Assert.Same(header, e.Object);
			Assert.Equal(-1, e.Series);
		}

		// J19: the tooltip helper asks the element under the mouse for its text once the delay has passed, and shows
		// a tip only when there is text (the tool bar stands for the plot area, the chart's own content provider)
		[Fact]
		public void TooltipShowsTheTextOfTheElementAfterTheDelay()
		{
			CommandCollection commands = InteractionTests.LoadCommands();
			var toolBar = new ToolBar(new AxisTests.TestAmbient(new Rectangle(0, 0, 700, 300)));
			toolBar.Control.Size = new Size(700, 28);
			ChartCommands.PopulateToolBar(commands, toolBar, false, false);
			IDockableBarMouse mouse = toolBar;
			using (var owner = new Control { Size = new Size(700, 28) })
			using (var tooltip = new TooltipController(owner, toolBar, 10, -1))
			{
				Rectangle button = toolBar[toolBar.FindCommand(CommandId.Show3D)].bounds;
				mouse.OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, button.X + 2, button.Y + 2, 0));
				// the first move only starts the delay
				Assert.False(tooltip.ClearPendingTooltip());
				Assert.True(PumpUntil(() => tooltip.ClearPendingTooltip(), 3000));

				Rectangle separator = toolBar[3].bounds;
				mouse.OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, separator.X + 1, separator.Y + 2, 0));
				Assert.False(PumpUntil(() => tooltip.ClearPendingTooltip(), 300));
			}
		}

		// J21: the crosshair readout reads the pixel as an axis value and writes it in the data format of the axis,
		// or in its label format when it has none
		[Fact]
		public void CrosshairReadoutWritesThePixelInTheFormatOfTheAxis()
		{
			var ambient = new AxisTests.TestAmbient(new Rectangle(0, 0, 200, 100));
			var axisX = new AxisX();
			AmbientUtils.SetAmbient(axisX, ambient);
			axisX.Min = 0;
			axisX.Max = 50;
			axisX.Step = 10;
			axisX.LabelsFormat.Decimals = 0;
			axisX.LayoutAxis(ambient.ScaleInfo, null, 200, 100, 0, 0);
			Assert.Equal("13", axisX.GetValueFormat().FormatNumber(axisX.PixelToValue(52)));
			axisX.DataFormat.Decimals = 2;
			axisX.DataFormat.Culture = CultureInfo.InvariantCulture;
			Assert.Equal("13.00", axisX.GetValueFormat().FormatNumber(axisX.PixelToValue(52)));
			Assert.Equal("0", axisX.LabelsFormat.FormatNumber(axisX.PixelToValue(0)));
		}

		// J35: the credits ball rolls in from the left on the banner's timer and is drawn where it has got to
		[Fact]
		public void CreditsBallRollsIntoViewOnItsTimer()
		{
			var ambient = new AxisTests.TestAmbient(new Rectangle(0, 0, 200, 200));
			using (var control = new Control { Size = new Size(200, 200) })
			using (var banner = new CreditsBanner(control, ambient, 0, 1))
			using (var bitmap = new Bitmap(200, 200))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				Func<int> inked = () =>
				{
					graphics.Clear(Color.White);
					banner.Draw(graphics);
					int count = 0;
					for (int x = 0; x < 200; x += 2)
						for (int y = 0; y < 200; y += 2)
							if (bitmap.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
								count++;
					return count;
				};
				Assert.Equal(0, inked());
				Assert.True(PumpUntil(() => inked() > 100, 5000));
			}
		}
	}
}
