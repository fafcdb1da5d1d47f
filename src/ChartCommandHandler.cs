/*
 * Keeps a chart's command bar in step with its state and carries out the commands the user picks
 * from it. Initialize attaches the handlers to the chart's command collection. UpdateCommandStates
 * reads chart settings and sets the checked and enabled flags, choosing which groups to refresh
 * from RepaintFlags. A command event goes through TryHandleCommand and the clicked UI object
 * before DispatchCommand or HandleStandardCommand acts on it. OnMeasureItem, OnDrawItem and their
 * helpers size and paint the palette and colour items.
 */
namespace DravoTec.WinForms
{
    using DravoTec.WinForms.Adornments.Internal;
    using DravoTec.WinForms.Internal;
    using System;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Security;
    using System.Windows.Forms;

    /// <summary>
    /// Links one Chart to its command collection: it sets command states from the chart and turns
    /// command events back into changes on the chart. Initialize must run before any other member,
    /// because every member reads the chart field it sets.
    /// </summary>
    internal class ChartCommandHandler
    {
        internal const CommandId PrimaryCommandId = (CommandId) 29951;
        internal const CommandId SecondaryCommandId = (CommandId) 29952;
        /// <summary>
        /// Initialize sets both fields to the same owner object; ambient is that object seen as
        /// IAmbient, used for global gallery attributes, palette colours and table strings.
        /// </summary>
        private Chart chart;
        private IAmbient ambient;
        /// <summary>
        /// Compaction steps, in ascending order, shared by two paths. UpdateCommandStates searches
        /// this array to pick the checked compact command, and the CompactNone case in
        /// DispatchCommand uses a sub-id as an index into it, where index 0 means undo.
        /// </summary>
        private double[] compactSteps = new double[] { 0.0, 1.0, 7.0, 30.0, 90.0, 365.0 };
        /// <summary>
        /// Degrees added to or taken from a 3D angle on each RotateX or RotateY command.
        /// </summary>
        private const int AngleStep = 15;
        /// <summary>
        /// Set outside this class; TryHandleCommand clears it, after releasing the chart highlight,
        /// when the next real command arrives.
        /// </summary>
        internal bool isCommandPending;

        /// <summary>
        /// Creates an unbound handler; Initialize must be called before it is used.
        /// </summary>
        internal ChartCommandHandler()
        {
        }

        /// <summary>
        /// Binds the handler to its owner and subscribes to the owner's command collection, so no
        /// command events reach this class until this runs.
        /// </summary>
        internal void Initialize(DravoTec.WinForms.Chart owner)
        {
            this.chart = owner;
            this.ambient = owner;
            ICommandCollection commands = this.chart.Commands;
            commands.CommandEvent += new CommandEventHandler(this.OnCommandEvent);
            commands.MeasureItem += new MeasureItemCmdEventHandler(this.OnMeasureItem);
            // The DrawItem subscription is kept in a separate helper, but it attaches to the same
            // collection as the two handlers above.
            this.AttachDrawItem(commands);
        }

        /// <summary>
        /// Sets the checked and enabled state of one axis's six commands. It relies on their ids
        /// being consecutive in this order: grid, interlaced, visible, show labels, vertical, two
        /// levels. All six are enabled only when the current gallery has axes.
        /// </summary>
        internal void UpdateAxisCommands(ICommandCollection commands, bool isAxisY)
        {
            Axis axis;
            CommandId id;
            if (isAxisY)
            {
                axis = this.chart.AxisY;
                id = CommandId.AxisGrid;
            }
            else
            {
                axis = this.chart.AxisX;
                id = CommandId.AxisXGrid;
            }
            // Every command in this block uses this flag, so axis commands are greyed out in
            // galleries that have no axes.
            bool hasAxes = (this.ambient.GlobalAttributes.typeProp & GalleryProp.Axis) != 0;
            // A command's index in the collection is its id minus 0x7300; each id++ below moves on
            // to the next command in the block.
            Command commandFromIndex = commands.GetCommandFromIndex((int) id - 0x7300);
            commandFromIndex.Checked = axis.Grids.Major.Visible;
            commandFromIndex.Enabled = hasAxes;
            id++;
            commandFromIndex = commands.GetCommandFromIndex((int) id - 0x7300);
            commandFromIndex.Checked = axis.Grids.Interlaced;
            commandFromIndex.Enabled = hasAxes;
            id++;
            commandFromIndex = commands.GetCommandFromIndex((int) id - 0x7300);
            commandFromIndex.Checked = axis.Visible;
            commandFromIndex.Enabled = hasAxes;
            id++;
            commandFromIndex = commands.GetCommandFromIndex((int) id - 0x7300);
            commandFromIndex.Checked = (axis.Style & AxisStyles.HideText) == 0;
            commandFromIndex.Enabled = hasAxes;
            id++;
            commandFromIndex = commands.GetCommandFromIndex((int) id - 0x7300);
            // Any label angle other than zero counts as vertical labels for the check mark.
            commandFromIndex.Checked = axis.LabelAngle != 0;
            commandFromIndex.Enabled = hasAxes;
            id++;
            commandFromIndex = commands.GetCommandFromIndex((int) id - 0x7300);
            commandFromIndex.Checked = (axis.Style & AxisStyles.Show2Levels) != 0;
            commandFromIndex.Enabled = hasAxes;
        }

        /// <summary>
        /// Sets the command's check mark from the bar's visibility and returns that visibility.
        /// Callers here pass null in place of a bar that is not serialized, and the result depends
        /// on how ChartCommands.IsBarVisible treats that.
        /// </summary>
        internal static bool SetDockableBarChecked(ICommandCollection commands, IDockableBar bar, CommandId id)
        {
            Command commandFromIndex = commands.GetCommandFromIndex((int) id - 0x7300);
            bool visible = ChartCommands.IsBarVisible(bar);
            commandFromIndex.Checked = visible;
            return visible;
        }

        /// <summary>
        /// Refreshes command states. Each RepaintFlags bit selects one group: gallery, specific
        /// toggles and permissions, axes and compaction, or 3D; zoom is refreshed for either View3D
        /// or Specific.
        /// </summary>
        internal void UpdateCommandStates(RepaintFlags flags)
        {
            Command command = null;
            // When the chart does not serialize its commands, nothing is updated.
            if (!this.chart.ShouldSerializeCommands())
            {
                return;
            }
            ICommandCollection commandCollection = this.chart.Commands;
            if ((flags & RepaintFlags.Galleries) != RepaintFlags.NoRepaint)
            {
                Gallery gallery = this.ambient.GlobalAttributes.gallery;
                // Gallery values up to 20 map through ChartCommands.GetGalleryCommand. Larger
                // values are treated as command ids and looked up directly, and an id not in the
                // collection (-1) leaves nothing checked.
                if ((int) gallery <= 20)
                {
                    command = ChartCommands.GetGalleryCommand(commandCollection, gallery);
                }
                else
                {
                    int commandIndexFromID = commandCollection.GetCommandIndexFromID((int) this.ambient.GlobalAttributes.gallery);
                    command = (commandIndexFromID == -1) ? null : commandCollection.GetCommandFromIndex(commandIndexFromID);
                }
                if (command != null)
                {
                    command.Checked = true;
                }
            }
            // Read once here because the Specific and zoom groups below both use it.
            bool hasAxes = (this.ambient.GlobalAttributes.typeProp & GalleryProp.Axis) != 0;
            if ((flags & RepaintFlags.Specific) != RepaintFlags.NoRepaint)
            {
                command = commandCollection.GetCommandFromIndex(0x19);
                command.Enabled = this.chart.IsChangeAllowed(AllowChanges.Fonts);
                // One Print permission controls four commands (indexes 2, 3, 0x68 and 4), so they
                // are enabled or disabled together.
                bool allowed = this.chart.IsChangeAllowed(AllowChanges.Clipboard);
                command = commandCollection.GetCommandFromIndex(0x11);
                command.Enabled = allowed;
                allowed = this.chart.IsChangeAllowed(AllowChanges.Print);
                command = commandCollection.GetCommandFromIndex(2);
                command.Enabled = allowed;
                command = commandCollection.GetCommandFromIndex(3);
                command.Enabled = allowed;
                command = commandCollection.GetCommandFromIndex(0x68);
                command.Enabled = allowed;
                command = commandCollection.GetCommandFromIndex(4);
                command.Enabled = allowed;
                // Radio-style groups: the enum value is added to the group's base index. For
                // example, Stacked value 1 checks index 0x3e. DispatchCommand sets these enums
                // from the sub-id nID2 in the same order.
                command = commandCollection.GetCommandFromIndex(0x3d + (int) this.chart.AllSeries.Stacked);
                command.Checked = true;
                command = commandCollection.GetCommandFromIndex(0x40 + (int) this.chart.AxesStyle);
                command.Checked = true;
                command = commandCollection.GetCommandFromIndex(0x44 + (int) this.ambient.GlobalAttributes.fillMode);
                command.Checked = true;
                command = commandCollection.GetCommandFromIndex(0x4d);
                command.Checked = this.chart.Antialiasing;
                command = commandCollection.GetCommandFromIndex(0x52);
                command.Enabled = hasAxes;
                command = commandCollection.GetCommandFromIndex(0x5f);
                command.Enabled = hasAxes;
                command = commandCollection.GetCommandFromIndex(0x1a);
                command.Checked = this.ambient.GlobalAttributes.pointLabels.visible;
                // Each dockable bar's check mark follows its visibility; the returned flags are
                // not used.
                SetDockableBarChecked(commandCollection, (this.chart.ShouldSerializeToolBar() ? ((IDockableBar) this.chart.ToolBar) : null), CommandId.ToolBar);
                SetDockableBarChecked(commandCollection, (this.chart.ShouldSerializeMenuBar() ? ((IDockableBar) this.chart.MenuBar) : null), CommandId.MenuBar);
                SetDockableBarChecked(commandCollection, (this.chart.ShouldSerializeDataGrid() ? this.chart.DataGrid : null), CommandId.DataGrid);
                SetDockableBarChecked(commandCollection, (this.chart.ShouldSerializeLegendBox() ? this.chart.LegendBox : null), CommandId.LegendBox);
                command = commandCollection.GetCommandFromIndex(0x4c);
                command.Enabled = this.chart.Personalize.CanRestore;
                command = commandCollection.GetCommandFromIndex(0x4b);
                command.Enabled = this.chart.Personalize.Enabled;
                command = commandCollection.GetCommandFromIndex(0x4a);
                command.Enabled = this.chart.Personalize.Enabled;
                command = commandCollection.GetCommandFromIndex(10);
                // Title editing needs the Titles permission and either no title yet or a first
                // title that is not rich text; the EditTitle command adds a title when there is
                // none.
                command.Enabled = this.chart.IsChangeAllowed(AllowChanges.Titles) && ((this.chart.Titles.Count == 0) || !this.chart.Titles[0].RichText);
                // These two commands are always forced enabled and visible, whatever the flags.
                command = commandCollection.GetCommandFromIndex(0x61);
                ((ICommand) command).State = CommandStates.Enabled | CommandStates.Visible;
                command = commandCollection.GetCommandFromIndex(0x62);
                ((ICommand) command).State = CommandStates.Enabled | CommandStates.Visible;
            }
            // Axis commands are refreshed for Y first and then X; the compaction check mark is set
            // only when X labels are dates.
            if ((flags & RepaintFlags.AxesStyle) != RepaintFlags.NoRepaint)
            {
                this.UpdateAxisCommands(commandCollection, true);
                this.UpdateAxisCommands(commandCollection, false);
                if (this.chart.AxisX.LabelsFormat.IsDate)
                {
                    double compactedBy = this.chart.Data.CompactedBy;
                    int compactIndex = 0;
                    // Picks the first step at or above CompactedBy. For example, 7 gives index 2
                    // and command 0x79, and 45 gives index 4 (step 90) and command 0x7b. A value
                    // above 365 matches no step and leaves the index at 0.
                    for (int i = 0; i < this.compactSteps.Length; i++)
                    {
                        if (this.compactSteps[i] >= compactedBy)
                        {
                            compactIndex = i;
                            break;
                        }
                    }
                    command = commandCollection.GetCommandFromIndex(0x77 + compactIndex);
                    command.Checked = true;
                }
            }
            // 3D commands: show-3D depends on the gallery allowing 3D and on the View3D
            // permission; rotation also needs 3D to be on.
            if ((flags & RepaintFlags.View3D) != RepaintFlags.NoRepaint)
            {
                bool enabled = this.chart.View3D.Enabled;
                command = commandCollection.GetCommandFromIndex(5);
                command.Checked = enabled;
                command.Enabled = ((this.ambient.GlobalAttributes.typeProp & GalleryProp.No3D) == 0) && this.chart.IsChangeAllowed(AllowChanges.View3D);
                // Rotation needs 3D on, the Rotate permission, and a gallery flagged neither No3D
                // nor No3DView.
                bool canRotate = enabled && this.chart.IsChangeAllowed(AllowChanges.Rotate) && ((this.ambient.GlobalAttributes.typeProp & (GalleryProp.No3D | GalleryProp.No3DView)) == 0);
                command = commandCollection.GetCommandFromIndex(0x51);
                command.Enabled = canRotate;
                command.Checked = this.chart.View3D.Rotated;
                // The two commands after this are enabled only when rotation is allowed and the
                // view is actually rotated.
                canRotate &= this.chart.View3D.Rotated;
                command = commandCollection.GetCommandFromIndex(80);
                command.Enabled = canRotate;
                command = commandCollection.GetCommandFromIndex(0x4f);
                command.Enabled = canRotate;
                command = commandCollection.GetCommandFromIndex(7);
                command.Checked = this.chart.View3D.Cluster;
                command.Enabled = enabled && ((this.ambient.GlobalAttributes.typeProp & (GalleryProp.MustCluster | GalleryProp.NoCluster)) == 0);
            }
            if ((flags & (RepaintFlags.View3D | RepaintFlags.Specific)) != RepaintFlags.NoRepaint)
            {
                command = commandCollection.GetCommandFromIndex(8);
                // Zoom is allowed for axis galleries or galleries flagged ForcesZoom, but never
                // while the 3D view is rotated.
                command.Enabled = (hasAxes || (this.ambient.GlobalAttributes.typeProp & GalleryProp.ForcesZoom) != 0) && !this.chart.View3D.Rotated;
                command.Checked = this.chart.Zoom;
            }
        }

        /// <summary>
        /// Returns true when the event is fully consumed and OnCommandEvent must stop. Returns
        /// false when dispatch should go on, and handled then says whether it counts as a user
        /// change.
        /// </summary>
        internal bool TryHandleCommand(CommandsEventArgs e, out bool handled)
        {
            CommandUIEventArgs args;
            handled = true;
            // Notifications other than Command (for example IsChecked or CommandSubIndex queries)
            // return false with handled false, so OnCommandEvent still dispatches them without
            // raising a user-change event.
            if (e.nNotify != CommandEventNotify.Command)
            {
                handled = false;
                return false;
            }
            // A pending highlight is released only when a real command arrives, never on query
            // notifications.
            if (this.isCommandPending)
            {
                this.chart.ReleaseHighlight(false);
                this.isCommandPending = false;
            }
            // Ids up to 0x75ff are offered to the chart's events first. Ids below 0x7300 are user
            // commands and go only to OnUserCommand.
            if (e.nID <= 0x75ff)
            {
                args = new CommandUIEventArgs(e.nID, e.nID2, (IHitTestElement) e.uiObject);
                if (e.nID < 0x7300)
                {
                    this.chart.OnUserCommand(args);
                    return true;
                }
                // An internal command a listener marks as handled stops here; otherwise it falls
                // through to built-in handling.
                this.chart.OnInternalCommand(args);
                if (args.Handled)
                {
                    return true;
                }
            }
            // Personalization is applied before built-in handling runs, and only for Command
            // notifications not already handled.
            this.chart.ApplyPersonalization();
            return false;
        }

        /// <summary>
        /// Entry point for command events. The object the command targets gets the first chance to
        /// handle it, and the chart is told of a user change only when the command stays marked
        /// handled.
        /// </summary>
        internal void OnCommandEvent(object sender, CommandsEventArgs e)
        {
            bool handled;
            IUIObject uiObject = e.uiObject;
            if (this.TryHandleCommand(e, out handled))
            {
                return;
            }
            // With no target object, or when the target is the chart's own draw window, the
            // command goes straight to the chart-level dispatcher.
            if ((uiObject == null) || ((object) uiObject == (object) this.chart.DrawWindow))
            {
                this.DispatchCommand(sender, e, ref handled);
            }
            else
            {
                // Cleared first so the target object must set bContinue itself to let the chart
                // handle the command as well.
                e.bContinue = false;
                uiObject.OnCommandEvent(sender, e, ref handled);
                if (e.bContinue)
                {
                    this.DispatchCommand(sender, e, ref handled);
                }
            }
            // Handlers that clear handled (dialogs, export, print, save) prevent the user-change
            // event.
            if (handled)
            {
                this.chart.RaiseUserChanged();
            }
        }

        /// <summary>
        /// Maps a command id to a change on the chart. Many cases toggle a property or take their
        /// value from the sub-id nID2, and ids not listed here go on to HandleStandardCommand.
        /// </summary>
        internal void DispatchCommand(object sender, CommandsEventArgs e, ref bool handled)
        {
            CommandId nID = (CommandId) e.nID;
            int nID2 = e.nID2;
            switch (nID)
            {
                case CommandId.Show3D:
                    this.chart.View3D.Enabled = !this.chart.View3D.Enabled;
                    break;

                case CommandId.View3D:
                    this.chart.View3D.Rotated = !this.chart.View3D.Rotated;
                    break;

                // AngleX steps by 15 but skips the range between 90 and 270. Going forward, 90
                // jumps to 270; going back, 270 jumps to 90. For example, 75 goes to 90, then 270,
                // then 285.
                case CommandId.RotateX:
                {
                    int angleX = this.chart.View3D.AngleX;
                    // Holding Shift reverses the direction of rotation.
                    if (this.IsShiftPressed())
                    {
                        if (angleX != 270)
                        {
                            angleX -= AngleStep;
                        }
                        else
                        {
                            angleX = 90;
                        }
                    }
                    else if (angleX != 90)
                    {
                        angleX += AngleStep;
                    }
                    else
                    {
                        angleX = 270;
                    }
                    this.chart.View3D.AngleX = angleX;
                    break;
                }
                // AngleY steps by 15 either way with no wrap here; any limits are left to the
                // View3D setter.
                case CommandId.RotateY:
                {
                    int angleY = this.chart.View3D.AngleY;
                    if (this.IsShiftPressed())
                    {
                        angleY -= AngleStep;
                    }
                    else
                    {
                        angleY += AngleStep;
                    }
                    this.chart.View3D.AngleY = angleY;
                    break;
                }
                case CommandId.Cluster:
                    this.chart.View3D.Cluster = !this.chart.View3D.Cluster;
                    break;

                case CommandId.Zoom:
                    this.chart.Zoom = !this.chart.Zoom;
                    break;

                case CommandId.Zoom100:
                    this.chart.Zoom = false;
                    break;

                case CommandId.Zoom150:
                    this.chart.ZoomToPercentage(150);
                    break;

                case CommandId.Zoom200:
                    this.chart.ZoomToPercentage(200);
                    break;

                case CommandId.Zoom400:
                    this.chart.ZoomToPercentage(400);
                    break;

                // nID2 indexes compactSteps: 0 undoes compaction, and for example 3 compacts by
                // 30. Values outside 0 to 5 are outside the array.
                case CommandId.CompactNone:
                    if (nID2 == 0)
                    {
                        this.chart.Data.UndoCompact();
                    }
                    else
                    {
                        this.chart.Data.Compact(this.compactSteps[nID2]);
                    }
                    break;

                case CommandId.PointLabels:
                    this.chart.AllSeries.PointLabels.Visible = !this.chart.AllSeries.PointLabels.Visible;
                    break;

                // Saving does not count as a user change, so handled is cleared.
                case CommandId.SavePersonalized:
                    this.chart.Personalize.Save();
                    handled = false;
                    break;

                case CommandId.LoadPersonalized:
                    this.chart.Personalize.Load();
                    break;

                case CommandId.RestoreDefaults:
                    this.chart.Personalize.RestoreDefault();
                    break;

                case CommandId.Antialiasing:
                    this.chart.Antialiasing = !this.chart.Antialiasing;
                    break;

                // The sub-id is cast straight to the enum; UpdateCommandStates checks these groups
                // with the same offsets.
                case CommandId.StackedNo:
                    this.chart.AllSeries.Stacked = (Stacked) nID2;
                    break;

                case CommandId.AxesNone:
                    this.chart.AxesStyle = (AxesStyle) nID2;
                    break;

                // Only an actual Command changes the gallery; query notifications for this id
                // change nothing. The -1 is passed as SetSeriesGallery's first argument.
                case CommandId.Gallery:
                    if (e.nNotify == CommandEventNotify.Command)
                    {
                        this.chart.SetSeriesGallery(-1, nID2);
                    }
                    break;

                // The sub-id is added to 29481 to form the gallery value passed to
                // SetSeriesGallery.
                case CommandId.Line:
                    this.chart.SetSeriesGallery(-1, 29481 + nID2);
                    break;

                case CommandId.FillModeSolid:
                    this.chart.AllSeries.FillMode = (FillMode) nID2;
                    break;

                case CommandId.Color:
                    if (e.nNotify == CommandEventNotify.Command)
                    {
                        this.chart.BackColor = this.ambient.GetPaletteColor(nID2);
                    }
                    break;

                // One id answers three kinds of notification: Command selects the palette named by
                // nID2, while the two queries report how many palette names there are.
                case CommandId.PaletteSelector:
                {
                    string[] paletteNames = ((IContainerX) this.chart).PaletteNames;
                    switch (e.nNotify)
                    {
                        case CommandEventNotify.Command:
                            this.chart.Palette = paletteNames[nID2];
                            break;

                        // The palette count is reported as a size of count by 1.
                        case CommandEventNotify.IsChecked:
                            e.size = new Size(paletteNames.Length, 1);
                            break;

                        // Here nID2 is overwritten with the number of palette names.
                        case CommandEventNotify.CommandSubIndex:
                            e.nID2 = paletteNames.Length;
                            break;
                    }
                    break;
                }
                case CommandId.AxisGrid:
                case CommandId.AxisInterlaced:
                case CommandId.AxisVisible:
                case CommandId.AxisShowLabels:
                case CommandId.AxisVertical:
                case CommandId.Axis2Levels:
                    ((IUIObject) this.chart.AxisY).OnCommandEvent(sender, e, ref handled);
                    break;

                case CommandId.AxisXGrid:
                case CommandId.AxisXInterlaced:
                case CommandId.AxisXVisible:
                case CommandId.AxisXShowLabels:
                case CommandId.AxisXVertical:
                case CommandId.AxisX2Levels:
                    // Rewrites e.nID six lower before passing the event to AxisX; for example
                    // 29529 becomes 29523. The change stays on e, so later code sees the rewritten
                    // id.
                    e.nID = (int) nID - 29529 + 29523;
                    ((IUIObject) this.chart.AxisX).OnCommandEvent(sender, e, ref handled);
                    break;

                case CommandId.ToolBar:
                    this.chart.ToolBar.Visible = !this.chart.ToolBar.Visible;
                    break;

                case CommandId.MenuBar:
                    this.chart.MenuBar.Visible = !this.chart.MenuBar.Visible;
                    break;

                case CommandId.DataGrid:
                    this.chart.DataGrid.Visible = !this.chart.DataGrid.Visible;
                    break;

                case CommandId.LegendBox:
                    this.chart.LegendBox.Visible = !this.chart.LegendBox.Visible;
                    break;

                // Ids not matched above go to HandleStandardCommand, which ignores ids it does not
                // know.
                default:
                    this.HandleStandardCommand(e, ref handled);
                    break;
            }
        }

        /// <summary>
        /// Only the palette selector gets a custom size, 90 by 20 logical units scaled to the
        /// screen; every other item keeps its default size.
        /// </summary>
        internal void OnMeasureItem(object sender, MeasureItemCmdEventArgs e)
        {
            if ((CommandId) e.Index != CommandId.PaletteSelector)
            {
                return;
            }
            e.ItemWidth = ScaleInfoBase.LogicalToScreen(90);
            e.ItemHeight = ScaleInfoBase.LogicalToScreen(20);
        }

        private void AttachDrawItem(ICommandCollection commands)
        {
            commands.DrawItem += new DrawItemCmdEventHandler(this.OnDrawItem);
        }

        /// <summary>
        /// Read from the current keyboard state, not from the event, so Shift must be held when the
        /// command runs.
        /// </summary>
        private bool IsShiftPressed()
        {
            return (Control.ModifierKeys & Keys.Shift) != 0;
        }

        /// <summary>
        /// Handles file, print, export, dialog, font and title commands. Most cases clear handled,
        /// so they do not raise the user-change event.
        /// </summary>
        private void HandleStandardCommand(CommandsEventArgs e, ref bool handled)
        {
            switch ((CommandId) e.nID)
            {
                case CommandId.FirstPredefined:
                    this.ImportFile();
                    break;

                case CommandId.PageSetup:
                    try
                    {
                        this.chart.Printer.PageSetup();
                    }
                    catch (InvalidPrinterException exception)
                    {
                        this.chart.ShowMessage(exception.Message, null);
                    }
                    break;

                // ExportFile shows its own error message and does not pass exceptions on to this
                // method.
                case CommandId.ExportFile:
                    handled = false;
                    this.ExportFile();
                    break;

                case CommandId.Print:
                    handled = false;
                    try
                    {
                        this.chart.Printer.Print();
                    }
                    catch (SecurityException exception)
                    {
                        this.ShowPermissionError(exception);
                    }
                    catch (InvalidPrinterException exception)
                    {
                        this.chart.ShowMessage(exception.Message, null);
                    }
                    break;

                case CommandId.PrintDialog:
                    handled = false;
                    try
                    {
                        this.chart.Printer.PrintDialog();
                    }
                    catch (SecurityException exception)
                    {
                        this.ShowPermissionError(exception);
                    }
                    break;

                case CommandId.PrintPreview:
                    handled = false;
                    try
                    {
                        this.chart.Printer.PrintPreview();
                    }
                    catch (InvalidPrinterException exception)
                    {
                        this.chart.ShowMessage(exception.Message, null);
                    }
                    break;

                // Both ids open the same properties dialog at page 0.
                case CommandId.Rotate:
                case CommandId.Options:
                    handled = false;
                    ((IAmbient) this.chart).ShowPropertiesDialog(null, 0);
                    break;

                // The dialog opens at page 2, and the command counts as a user change only when
                // ShowPropertiesDialog returns true.
                case CommandId.AxesOptionsDialog:
                    if (!((IAmbient) this.chart).ShowPropertiesDialog(null, 2))
                    {
                        handled = false;
                    }
                    break;

                case CommandId.ExportBitmap:
                    handled = false;
                    try
                    {
                        this.chart.Export(FileFormat.Bitmap);
                    }
                    catch (SecurityException exception)
                    {
                        this.ShowPermissionError(exception);
                    }
                    break;

                // When a metafile export throws SecurityException, a bitmap export is tried; only
                // a failure of that second attempt shows the permission message.
                case CommandId.ExportMetafile:
                    handled = false;
                    try
                    {
                        this.chart.Export(FileFormat.Metafile);
                    }
                    catch (SecurityException)
                    {
                        try
                        {
                            this.chart.Export(FileFormat.Bitmap);
                        }
                        catch (SecurityException exception)
                        {
                            this.ShowPermissionError(exception);
                        }
                    }
                    break;

                case CommandId.ExportData:
                    handled = false;
                    try
                    {
                        this.chart.Export(FileFormat.Text);
                    }
                    catch (SecurityException exception)
                    {
                        this.ShowPermissionError(exception);
                    }
                    break;

                // ChooseFont gets the current font and can clear handled through the ref argument;
                // whatever font it returns is assigned back to the chart.
                case CommandId.Font:
                    this.chart.Font = AdornmentPainter.ChooseFont(this.chart.Font, ref handled);
                    break;

                // Adds an empty title first when there is none, so Titles[0] always exists before
                // editing starts.
                case CommandId.EditTitle:
                    handled = false;
                    if (this.chart.Titles.Count == 0)
                    {
                        this.chart.Titles.Add(new TitleDockable());
                    }
                    this.chart.Titles[0].BeginEdit();
                    break;
            }
        }

        /// <summary>
        /// Shows the table string "NoPermission" for every exception passed in; the exception's own
        /// message is not displayed.
        /// </summary>
        internal void ShowPermissionError(Exception exception)
        {
            this.chart.ShowMessage(this.ambient.GetStringFromTable("NoPermission"), null);
        }

        /// <summary>
        /// Custom painting for the four colour items and the palette selector; other items are left
        /// to default drawing.
        /// </summary>
        internal void OnDrawItem(object sender, DrawItemCmdEventArgs e)
        {
            switch ((CommandId) e.Index)
            {
                case CommandId.Color:
                case CommandId.TextColor:
                case CommandId.ColorSelector:
                case CommandId.ColorCombo:
                    this.DrawColorItem(e, (CommandId) e.Index);
                    break;

                case CommandId.PaletteSelector:
                    this.DrawPaletteNameItem(e);
                    break;
            }
        }

        /// <summary>
        /// Paints a colour swatch, square except in the combo, inset by 3 logical pixels and
        /// outlined. Disabled items get a transparent fill with a system border.
        /// </summary>
        internal void DrawColorItem(DrawItemCmdEventArgs e, CommandId id)
        {
            Color color;
            Rectangle bounds = e.Bounds;
            int subIndex = e.SubIndex;
            // A negative sub-index (no list entry) falls back to palette colour 0.
            color = this.ambient.GetPaletteColor((subIndex < 0) ? 0 : subIndex);
            IUIObject uiObject = this.chart.DrawWindow.GetActiveObject();
            if (id != CommandId.ColorCombo)
            {
                // Only the colour combo keeps the full width; the other items draw a square with
                // sides equal to the item height.
                bounds.Width = bounds.Height;
            }
            // A negative inflate shrinks the rectangle by 3 scaled pixels on every side, leaving a
            // margin.
            int size = -ScaleInfoBase.LogicalToScreen(3);
            bounds.Inflate(size, size);
            // When enabled and drawing the combo's edit field, the swatch shows the active
            // object's current back or text colour. A negative sub-index instead shows the ARGB
            // value carried in e.Param.
            bool disabled = (e.State & DrawItemCmdState.Disabled) != 0;
            if (disabled)
            {
                color = Color.Transparent;
            }
            else if ((e.State & DrawItemCmdState.ComboBoxEdit) != 0)
            {
                if (id == CommandId.Color)
                {
                    color = (Color) uiObject.GetValue(UIValue.BackColor);
                }
                else if (id == CommandId.TextColor)
                {
                    color = (Color) uiObject.GetValue(UIValue.TextColor);
                }
                else if (subIndex < 0)
                {
                    color = Color.FromArgb(e.Param);
                }
            }
            Pen pen;
            // SystemPens.ControlDark is shared and must not be disposed, so only the pen created
            // here is disposed afterwards.
            if (disabled)
            {
                pen = SystemPens.ControlDark;
            }
            else
            {
                pen = new Pen(SystemColors.InactiveBorder);
            }
            Brush brush = new SolidBrush(color);
            e.Graphics.FillRectangle(brush, bounds);
            e.Graphics.DrawRectangle(pen, bounds);
            if (!disabled)
            {
                pen.Dispose();
            }
            brush.Dispose();
        }

        /// <summary>
        /// Palette names are painted only in the drop-down list, with SubIndex choosing the name
        /// and Selected controlling the highlight; the edit portion is left undrawn.
        /// </summary>
        internal void DrawPaletteNameItem(DrawItemCmdEventArgs e)
        {
            if ((e.State & DrawItemCmdState.ComboBoxEdit) == 0)
            {
                AdornmentPainter.DrawPaletteName(e.Graphics, e.Bounds, ((IContainerX) this.chart).PaletteNames[e.SubIndex], (e.State & DrawItemCmdState.Selected) != 0);
            }
        }

        /// <summary>
        /// Asks for a file and imports it in the format chosen from the dialog's filter list; a
        /// read error is shown as an ErrRead message.
        /// </summary>
        internal void ImportFile()
        {
            Stream import = null;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = this.ambient.GetStringFromTable("ImportFilter");
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // FilterIndex is 1-based, so filter 1 maps to default(FileFormat) and filter 2 to
                // Text. The filter strings in ImportFilter must list their formats in this order.
                FileFormat[] formats = new FileFormat[] { default(FileFormat), FileFormat.Text, FileFormat.Xml };
                import = dialog.OpenFile();
                try
                {
                    // Exceptions are caught so the stream is still closed after a failed import.
                    this.chart.Import(formats[dialog.FilterIndex - 1], import);
                }
                catch (Exception exception)
                {
                    this.chart.ShowMessage(this.ambient.GetStringFromTable("ErrRead"), exception.Message);
                }
                import.Close();
            }
        }

        /// <summary>
        /// Export counterpart of ImportFile: the save dialog's filter choice picks the format, and
        /// a write error shows the ErrWrite message.
        /// </summary>
        internal void ExportFile()
        {
            Stream export = null;
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = this.ambient.GetStringFromTable("ExportFilter");
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // With FilterIndex 1-based, filter 4 maps to Bitmap and filter 5 to Metafile;
                // ExportFilter must list its formats in this order.
                FileFormat[] formats = new FileFormat[] { default(FileFormat), FileFormat.Text, FileFormat.Xml, FileFormat.Bitmap, FileFormat.Metafile };
                export = dialog.OpenFile();
                try
                {
                    // Errors are caught so the stream is still closed after a failed export.
                    this.chart.Export(formats[dialog.FilterIndex - 1], export);
                }
                catch (Exception exception)
                {
                    this.chart.ShowMessage(this.ambient.GetStringFromTable("ErrWrite"), exception.Message);
                }
                export.Close();
            }
        }
    }
}
