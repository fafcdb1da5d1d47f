/*
 * Reads and writes the chart's persisted sections through one IPersistBase, and in most sections
 * the same Serialize calls serve both directions, with `saving` deciding only whether loaded
 * values are applied afterwards. A second format, chosen by bVBPersist, stores some settings as
 * separate named flags or as a palette name instead of whole objects. Style flags, the string
 * table, the palette, extensions and layout each have their own method. After loading, the layout
 * pass reattaches dockable bars and reconfigures the toolbars. Two helpers remove an attribute
 * from every attribute set and gather the axes of all panes.
 */
namespace DravoTec.WinForms {
    using DravoTec.WinForms.Internal;
    using System;
    using System.Collections;

    public partial class Chart {
        /// <summary>
        /// Without bVBPersist the two enums are written whole with Default as the fallback; with
        /// it, each listed bit is stored under its own name through
        /// AdornmentPainter.SerializeFlags.
        /// </summary>
        private void SerializeStyles(bool saving, IPersistBase persist, bool bVBPersist) {
            ChartStyles extraStyle = this.chartStyles;
            if (!bVBPersist) {
                this.allowChangeFlags = (AllowChanges)persist.Serialize("AllowChanges", this.allowChangeFlags, AllowChanges.Default);
                extraStyle = (ChartStyles)persist.Serialize("ExtraStyle", extraStyle, ChartStyles.Default);
            }
            else {
                uint flags = (uint)this.allowChangeFlags;
                flags = AdornmentPainter.SerializeFlags(persist, "AllowDrag", flags, (uint)AllowChanges.AllowDrag, false, true);
                this.allowChangeFlags = (AllowChanges)flags;
                // Starting from the current style value keeps bits that have no named entry, such
                // as anything besides the four listed styles.
                flags = (uint)extraStyle;
                flags = AdornmentPainter.SerializeFlags(persist, "CrossHairs", flags, (uint)ChartStyles.Crosshairs, false, true);
                flags = AdornmentPainter.SerializeFlags(persist, "ContextMenus", flags, (uint)ChartStyles.MenusOnDemand, true, true);
                flags = AdornmentPainter.SerializeFlags(persist, "ToolTips", flags, (uint)ChartStyles.ToolTips, true, true);
                flags = AdornmentPainter.SerializeFlags(persist, "Monochrome", flags, (uint)ChartStyles.Monochrome, false, true);
                extraStyle = (ChartStyles)flags;
            }
            // allowChangeFlags is assigned directly in both branches, but styles are applied
            // through SetChartStyles only when loading.
            if (!saving) {
                this.SetChartStyles(extraStyle);
            }
        }

        /// <summary>
        /// The table is stored as Key/Value pairs closed by an empty Key, behind a leading
        /// StringTable flag, so a null messageTexts writes only that flag as false.
        /// </summary>
        private void SerializeStringTable(bool saving, IPersistBase persist) {
            string text;
            bool hasTable = this.messageTexts != null;
            persist.Serialize("StringTable", ref hasTable, false);
            if (!hasTable) {
                return;
            }
            if (saving == true) {
                IEnumerator enumerator = this.messageTexts.Keys.GetEnumerator();
                while (enumerator.MoveNext()) {
                    string key = (string)enumerator.Current;
                    text = key;
                    persist.Serialize("Key", ref text);
                    text = (string)this.messageTexts[key];
                    persist.Serialize("Value", ref text);
                }
                // The empty key written here is the terminator the loading loop below waits for.
                text = string.Empty;
                persist.Serialize("Key", ref text);
            }
            else {
                text = string.Empty;
                string key = string.Empty;
                persist.Serialize("Key", ref key);
                // For pairs ("A","x") and ("B","y") the stream holds Key A, Value x, Key B, Value
                // y, Key empty, and loading calls SetMessageText twice before the empty key ends
                // the loop; a null key also ends it.
                while (key != null && key.Length != 0) {
                    persist.Serialize("Value", ref text);
                    this.SetMessageText(key, text);
                    persist.Serialize("Key", ref key);
                }
            }
        }

        /// <summary>
        /// With bVBPersist only the palette name is stored, and loading rebuilds a Palette from
        /// that name.
        /// </summary>
        private void SerializePalette(bool saving, IPersistBase persist, bool bVBPersist) {
            string text = null;
            if (bVBPersist == true) {
                if (saving == true) {
                    text = this.activePalette.Name;
                    persist.Serialize("Palette", ref text);
                }
                else {
                    persist.Serialize("Palette", ref text);
                    if (text == null) {
                        // A missing name falls back to "Default".
                        text = "Default";
                    }
                    this.activePalette = new DravoTec.WinForms.Internal.Palette(text);
                }
                return;
            }
            // When loading, a new Palette is passed to Serialize instead of the active one.
            if (!saving) {
                this.activePalette = new DravoTec.WinForms.Internal.Palette();
            }
            this.activePalette = (DravoTec.WinForms.Internal.Palette)persist.Serialize("Palette", this.activePalette, null, ObjFlags.None);
        }

        private void SerializeExtensions(bool saving, IPersistBase persist, bool bVBPersist) {
            if (saving) {
                persist.Serialize("Extensions", this.extensions, "ExtensionCollection", ObjFlags.None);
                return;
            }
            // When loading in the VB format with an existing collection,
            // persist.CreateObjectDelegate is temporarily routed through the collection's
            // CreateObjectHandler, and the collection is handed the original delegate.
            EventHandler savedDelegate = null;
            bool delegateReplaced = false;
            if (bVBPersist && this.extensions != null) {
                savedDelegate = persist.CreateObjectDelegate;
                delegateReplaced = true;
                this.extensions.CreateObjectDelegate = savedDelegate;
                persist.CreateObjectDelegate = new EventHandler(this.extensions.CreateObjectHandler);
            }
            else {
                // In other load cases ReleaseState(ChartActions.PointUpdate) runs before the
                // collection is replaced.
                this.ReleaseState(ChartActions.PointUpdate);
            }
            this.extensions = (ExtensionCollection)persist.Serialize("Extensions", this.extensions, "ExtensionCollection", ObjFlags.None);
            // The original delegate is restored only if it was swapped out above.
            if (delegateReplaced) {
                persist.CreateObjectDelegate = savedDelegate;
            }
        }

        private void SerializeLayout(bool saving, IPersistBase persist, bool bVBPersist) {
            CommandCollection commandCollection = null;
            IAdornment adornment;
            if (!bVBPersist) {
                // The previous collection is kept so EnsureCommandCollection can be told whether
                // loading produced a different object.
                commandCollection = this.commands;
                this.commands = (CommandCollection)persist.Serialize(null, this.commands, "CommandCollection", ObjFlags.None);
                if (!saving && this.commands != null) {
                    this.EnsureCommandCollection(true, commandCollection != this.commands, true);
                }
            }
            this.toolBar = (ToolBar)persist.Serialize("ToolBar", this.toolBar, "ToolBar", ObjFlags.None);
            this.menuBar = (ToolBar)persist.Serialize("MenuBar", this.menuBar, "ToolBar", ObjFlags.None);
            this.legendBox = (LegendBox)persist.Serialize("LegendBox", this.legendBox, "LegendBox", ObjFlags.None);
            // The data grid is serialized only when none of the WorkSpaceMask bits are set in
            // FileContents.
            if (((FileContents)persist.FileContents & FileContents.WorkSpaceMask) == 0) {
                this.dataGrid = (DataGrid)persist.Serialize("DataGrid", this.dataGrid, "DataGrid", ObjFlags.None);
            }
            if (!bVBPersist) {
                if (!saving) {
                    // SyncDrawWindow(false) runs before the frame is read.
                    this.SyncDrawWindow(false);
                }
                this.frame = (DockableFrame)persist.Serialize(null, this.frame, null, ObjFlags.None);
            }
            else if (saving) {
                persist.Serialize("Border", this.frame.Border, null, ObjFlags.Shared);
                persist.Serialize("Background", this.frame.Background, null, ObjFlags.Shared);
            }
            else {
                adornment = (IAdornment)persist.Serialize("Border", this.frame.Border, null, ObjFlags.Shared);
                // While reading, a null result leaves the current border unchanged, so an absent
                // entry does not clear it.
                if (adornment != null || (persist.Flags & PersFlags.Reading) == 0) {
                    this.frame.Border = adornment;
                }
                adornment = (IAdornment)persist.Serialize("Background", this.frame.Background, null, ObjFlags.Shared);
                if (adornment != null || (persist.Flags & PersFlags.Reading) == 0) {
                    this.frame.Background = adornment;
                }
                // Loaded bars may not be attached yet, so each one goes through
                // RefreshDockableBar.
                this.RefreshDockableBar(this.toolBar);
                this.RefreshDockableBar(this.menuBar);
                this.RefreshDockableBar(this.legendBox);
                this.RefreshDockableBar(this.dataGrid);
            }
            // After any load the command collection is ensured and then both bars are configured
            // from it; the menu bar call passes true.
            if (!saving) {
                this.EnsureCommandCollection(false, false, false);
                ChartCommands.ConfigureToolBar(this.commands, this.toolBar, false, this.InteractiveImage);
                ChartCommands.ConfigureToolBar(this.commands, this.menuBar, true, this.InteractiveImage);
            }
        }

        /// <summary>
        /// A bar that already has a frame gets its Visible value reassigned to itself, a bar
        /// without one is added through AddDockableBar, and null is ignored.
        /// </summary>
        private void RefreshDockableBar(IDockableBar bar) {
            if (bar != null) {
                if (bar.Frame != null) {
                    bar.Visible = bar.Visible;
                }
                else {
                    this.AddDockableBar(bar);
                }
            }
        }

        /// <summary>
        /// Clears the attribute from the series and point sets and its multi flag from the global
        /// mask, then returns true only when neither set exists and the conditional attributes are
        /// null or empty.
        /// </summary>
        internal bool TryRemoveAttribute(AttributeCode attrib) {
            if (this.seriesAttributes != null) {
                this.seriesAttributes.RemoveAttributeFromAll(attrib);
            }
            if (this.pointAttributes != null) {
                this.pointAttributes.RemoveAttributeFromAll(attrib);
            }
            this.globalAttributes.MultiMask &= ~AttributesBase.AttributeCodeToMultiFlag(attrib);
            if (this.pointAttributes != null || this.seriesAttributes != null) {
                return false;
            }
            if (this.conditionalAttributes == null) {
                return true;
            }
            return this.conditionalAttributes.Count == 0;
        }

        /// <summary>
        /// Returns the axes of each pane in pane order, followed by the X axes when includeX is
        /// set, as a new array.
        /// </summary>
        internal Axis[] GetAllAxes(bool includeX) {
            ArrayList arrayList = new ArrayList();
            IEnumerator enumerator = this.panes.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    Pane pane = (Pane)enumerator.Current;
                    arrayList.AddRange(pane.Axes);
                }
            } finally {
                // The enumerator is disposed only if it implements IDisposable.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
            if (includeX) {
                arrayList.AddRange(this.axisXCollection);
            }
            Axis[] array = new Axis[arrayList.Count];
            arrayList.CopyTo(array);
            return array;
        }
    }
}
