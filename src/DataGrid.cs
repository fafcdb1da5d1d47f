/*
 * Shows the host chart's data as a scrollable table docked beside the chart: series labels in a
 * left column, point or X-value headers in a top row, and formatted values in the cells, which the
 * user can edit in place when editing is allowed. Layout is lazy: property setters, bar events and
 * ambient changes set needsRefresh, and the next size query or paint runs UpdateLayoutWithBounds.
 * That method pulls data and scale info from the ambient, measures labels, swaps the axes for
 * vertical charts and fits the visible window, creating scroll bars when the window is too small.
 * Painting, hit testing, highlighting and editing all share the two CellMetrics fields. A pixel
 * position becomes a grid row and column, and GetVisibleRange turns that into a series and point,
 * skipping hidden series. While a cell is edited, the hoverIndex fields hold its row and column;
 * -1 means no edit, and the mouse-highlight handlers only run then.
 */
namespace DravoTec.WinForms {

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using DravoTec.WinForms.Internal;
    using DravoTec.WinForms.Internal.Highlight;

    /// <summary>
    /// Represents a data grid.
    /// </summary>
    [ToolboxItem(false)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed partial class DataGrid : DockableBar,
        IRequiresAmbient,
        IPersistable,
        IUIObject,
        IScrollBarContainer,
        IDockableBarMouse,
        IHitTest,
        IHighlightSource,
        HighlightTarget {

        private const int ReservedValueTwo = 2;
        private const int ReservedValueOne = 1;
        /// <summary>
        /// Share of the total bar area, in percent, that BestSize lets the grid take along its
        /// docked dimension when maxSizePercentage is non-zero.
        /// </summary>
        private const int DefaultMaxSizePercentage = 25;
        /// <summary>
        /// Written into X or Y data when a cell's text is cleared during editing, in CommitEdit and
        /// in AxisLabelCollection's setter.
        /// </summary>
        private const double NullValue = 1e108;

        /// <summary>
        /// Host that supplies scale info, data, colors, fonts, commands and focus. It is null after
        /// the public constructor until IRequiresAmbient.SetAmbient runs, and most methods use it
        /// without a null check.
        /// </summary>
        IAmbient ambient;
        /// <summary>
        /// Raw or processed data chosen on each layout pass according to useRawData. Edits are
        /// written here, and Dispose clears it, which makes OnEditorLostFocus return early.
        /// </summary>
        IDataEx data;

        /// <summary>
        /// Set by property setters, bar events and SetAmbient; cleared at the start of
        /// UpdateLayoutWithBounds. Paint and size queries re-measure only while it is true.
        /// </summary>
        bool needsRefresh;

        /// <summary>
        /// Metrics of the horizontal axis: offset is the first visible grid column, visibleCount
        /// and totalCount count columns, and hoverIndex is the edited column, where 0 is the label
        /// column. The horizontal embedded scroll bar drives offset.
        /// </summary>
        CellMetrics rowScroll;
        /// <summary>
        /// Metrics of the vertical axis: offset is the first visible row, headerSize is the pixel
        /// width of the left label column, and hoverIndex is the edited row, where 0 is the header
        /// row when showHeader is set.
        /// </summary>
        CellMetrics columnScroll;

        /// <summary>
        /// True when the column label items report a non-empty label size. The label painters then
        /// take the primary label instead of the alternate one on the axis that holds points.
        /// </summary>
        bool hasLabelSize;
        /// <summary>
        /// True when data is the same object as the scale info's raw data. OnMouseDown refuses to
        /// start editing otherwise.
        /// </summary>
        bool usingRawDataSource;
        /// <summary>
        /// True when data columns line up with the chart's axis marks: cell width and the visible
        /// window then come from the scale info instead of being fitted to the bar.
        /// </summary>
        bool chartSizeUsed;
        /// <summary>
        /// Spare pixels left after dividing the width among visible columns. GetCellBounds shifts
        /// each cell right by remainder * relative column / visibleCount; with remainder 6 and 3
        /// visible columns, the third column moves 4 pixels.
        /// </summary>
        int remainder;
        /// <summary>
        /// Cached IsVertical. When true, series run across columns and points down rows, so
        /// GetValueAtIndices and GetVisibleRange swap series and point.
        /// </summary>
        bool isVertical;
        /// <summary>
        /// True when X values exist, are not hidden and are not shared. Each series then takes two
        /// rows: X values on the even row and Y values on the odd row.
        /// </summary>
        bool showSeriesLabels;
        /// <summary>
        /// True when every series uses one shared set of X values and xValuesAsHeaders is set.
        /// GetLabels then shows those X values as editable header labels.
        /// </summary>
        bool sharedXValues;
        int cellWidth;
        int rowHeight;
        /// <summary>
        /// Cell width before Spread layout or chart alignment widens it; GetContentSize uses it for
        /// the preferred width.
        /// </summary>
        int basePointWidth;
        /// <summary>
        /// Rectangle of the data cells only, below the header row and right of the label column.
        /// contentBounds is the whole grid including headers.
        /// </summary>
        Rectangle plotArea;
        Rectangle contentBounds;
        private AmbientFont ambientFont;

        /// <summary>
        /// Each color falls back to the ambient's color for its ElementColor until a value is set;
        /// the ShouldSerialize methods report whether one was.
        /// </summary>
        AmbientColor
            backColorDataAmbient,
            textColorDataAmbient,
            backColorDataAlternateAmbient,
            textColorDataAlternateAmbient,
            backColorHeaderAmbient,
            textColorHeaderAmbient,
            verticalGridColorAmbient,
            horizontalGridColorAmbient;

        bool showMarkers;
        Interlaced interlaced;
        bool showHeader;
        ContentLayout contentLayout;
        bool showHiddenSeries;
        /// <summary>
        /// Zero disables the size limit in BestSize.
        /// </summary>
        short maxSizePercentage;
        bool hideXValues;
        bool useRawData;
        bool xValuesAsHeaders;
        private bool readOnly;

        /// <summary>
        /// Per-cell attribute overrides, created lazily by the Cells property and restored by
        /// Serialize.
        /// </summary>
        CellAttributesCollection cells;

        /// <summary>
        /// Series/point pair found by the last IHitTest.HitTest; null until the first hit test.
        /// </summary>
        SeriesPointIndex hitIndex;

        HighlightDataGridAttributes highlightAttributes;

        /// <summary>
        /// Text the editor showed when the current cell was entered. CommitEdit writes nothing when
        /// the box still holds it, and the Tab key-up handler restores it.
        /// </summary>
        string editedText;

        /// <summary>
        /// Scroll bar being dragged between mouse down and mouse up or cancel; while set, highlight
        /// hit testing is suppressed.
        /// </summary>
        EmbeddedScrollBar activeScrollBar;
        /// <summary>
        /// Delegates are kept in fields so OnEditorLostFocus can detach the same instances it
        /// attached in BeginEdit.
        /// </summary>
        EventHandler lostFocusHandler;
        KeyEventHandler keyDownHandler;
        KeyEventHandler keyUpHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGrid"/> class.
        /// </summary>
        public DataGrid() : this(null) {
        }

        /// <summary>
        /// Sets defaults that match the defaults passed to Serialize, so unsaved values round-trip.
        /// Highlight attributes are created here only when an ambient is given; otherwise
        /// SetAmbient creates them.
        /// </summary>
        internal DataGrid(IAmbient ambient) : base(ElementColor.DataGrid) {
            this.ambient = ambient;
            this.showMarkers = true;
            this.showHeader = true;
            this.interlaced = Interlaced.None;
            // -1 marks the window as not yet laid out; ApplyScrollLayout later forces both counts
            // to at least 1.
            columnScroll.visibleCount = rowScroll.visibleCount = -1;
            this.xValuesAsHeaders = true;
            // -1 means no cell is being edited; the mouse handlers only forward events to the
            // highlight code in that state.
            columnScroll.hoverIndex = rowScroll.hoverIndex = -1;

            maxSizePercentage = DefaultMaxSizePercentage;

            backColorDataAmbient = new AmbientColor(ElementColor.DataGridBackColorData);
            textColorDataAmbient = new AmbientColor(ElementColor.DataGridTextColorData);
            backColorDataAlternateAmbient = new AmbientColor(ElementColor.DataGridBackColorDataAlternate);
            textColorDataAlternateAmbient = new AmbientColor(ElementColor.DataGridTextColorDataAlternate);
            backColorHeaderAmbient = new AmbientColor(ElementColor.DataGridBackColorHeader);
            textColorHeaderAmbient = new AmbientColor(ElementColor.DataGridTextColorHeader);
            verticalGridColorAmbient = new AmbientColor(ElementColor.DataGridGridColor);
            horizontalGridColorAmbient = new AmbientColor(ElementColor.DataGridGridColor);
            ambientFont = new AmbientFont();
            readOnly = true;
            contentLayout = ContentLayout.Spread;
            needsRefresh = true;

            // Docked at the bottom with a flat border, sized automatically, with a 5-pixel outer
            // gap and a z-order of 20 among the bars.
            base.AutoSize = true;
            base.Dock = DockArea.Bottom;
            base.Flags |= BarFlags.PaintBackground;
            base.Border = DockBorder.Flat;
            base.ExternalGap = 5;
            base.ZOrder = 20;

            if (this.ambient != null) {
                EnsureHighlightAttributes();
            }
        }

        /// <summary>
        /// Runs on BarEvent.Init so the bar's Compact flag matches contentLayout before the first
        /// layout.
        /// </summary>
        void OnBarInit() {
            UpdateCompact();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="DataGrid"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><b>True</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing) {
            // The font wrapper is disposed after the base bar. Clearing data makes a late
            // lost-focus event from an open editor return without committing.
            base.Dispose(disposing);
            ambientFont.Dispose();
            data = null;
        }

        /// <summary>
        /// Pushes the new host to the cell attributes and highlight attributes and forces a
        /// re-layout, since sizes and data come from the host.
        /// </summary>
        void IRequiresAmbient.SetAmbient(IAmbient ambient) {
            this.ambient = ambient;
            AmbientUtils.SetAmbient(cells, ambient);
            EnsureHighlightAttributes();
            needsRefresh = true;
        }

        /// <summary>
        /// One routine both saves and loads, depending on save; each call writes the field or reads
        /// it back, using the given default when the value is absent.
        /// </summary>
        void IPersistable.Serialize(bool save, IPersistBase pb) {
            Serialize(save, pb);
            ambientFont.Serialize("Font", pb);
            contentLayout = (ContentLayout)pb.Serialize("ContentLayout", (Enum)contentLayout, (Enum)ContentLayout.Spread);
            interlaced = (Interlaced)pb.Serialize("Interlaced", (Enum)interlaced, (Enum)Interlaced.None);
            backColorDataAmbient.Serialize("BackColorData", pb);
            textColorDataAmbient.Serialize("TextColorData", pb);
            backColorDataAlternateAmbient.Serialize("BackColorDataAlternate", pb);
            textColorDataAlternateAmbient.Serialize("TextColorDataAlternate", pb);
            verticalGridColorAmbient.Serialize("VerticalGridColor", pb);
            horizontalGridColorAmbient.Serialize("HorizontalGridColor", pb);
            backColorHeaderAmbient.Serialize("BackColorHeader", pb);
            textColorHeaderAmbient.Serialize("TextColorHeader", pb);
            pb.Serialize("ShowMarkers", ref showMarkers, true);
            pb.Serialize("ShowHeader", ref showHeader, true);
            pb.Serialize("ShowHiddenSeries", ref showHiddenSeries, false);
            pb.Serialize("MaxSizePercentage", ref maxSizePercentage, (short)DefaultMaxSizePercentage);
            pb.Serialize("ReadOnly", ref readOnly, true);
            pb.Serialize("UseRawData", ref useRawData, false);
            pb.Serialize("XValuesAsHeaders", ref xValuesAsHeaders, true);
            cells = (CellAttributesCollection)pb.Serialize("Cells", cells, "CellAttributesCollection", ObjFlags.WarnEmpty);
            highlightAttributes = (HighlightDataGridAttributes)pb.Serialize("Highlight", highlightAttributes, "HighlightDataGridAttributes", ObjFlags.None);
            // view
            pb.Serialize("FirstColumn", ref rowScroll.offset, 0);
            // FirstColumn persists rowScroll.offset and FirstRow persists columnScroll.offset,
            // because rowScroll scrolls columns. HideXValues is read only from files of format
            // version 8 or later.
            pb.Serialize("FirstRow", ref columnScroll.offset, 0);
            if (pb.FileVersion >= 8) {
                pb.Serialize("HideXValues", ref hideXValues, false);
            }
            // After loading, the orientation cache and the Compact flag are re-derived from the
            // restored settings.
            isVertical = IsVertical;
            UpdateCompact();
        }

        /// <summary>
        /// Does nothing while no ambient is attached.
        /// </summary>
        private void RepaintWith(RepaintFlags flags) {
            if (ambient != null) {
                ambient.Repaint(flags);
            }
        }

        /// <summary>
        /// Creates the highlight attributes on first use, or points existing ones loaded by
        /// Serialize back at this grid, then hands them the ambient and the hosting control.
        /// </summary>
        void EnsureHighlightAttributes() {
            HighlightTarget target = this;
            if (highlightAttributes == null) {
                highlightAttributes = new HighlightDataGridAttributes(target);
            } else {
                ((HighlightLegendAttributes)highlightAttributes).Target = target;
            }
            AmbientUtils.SetAmbient(highlightAttributes, ambient);
            highlightAttributes.Control = Control;
        }

        /// <summary>
        /// The horizontal bar sets the first visible column and the vertical bar the first visible
        /// row; only a repaint follows, since the window size is unchanged.
        /// </summary>
        void IScrollBarContainer.UpdateScrollPosition(EmbeddedScrollBar bar) {
            if (bar.Horizontal) {
                rowScroll.offset = bar.Position;
            } else {
                columnScroll.offset = bar.Position;
            }
            Repaint();
        }

        /// <summary>
        /// Answers whether the point under the mouse should highlight. It returns false while a
        /// scroll bar is dragged, outside any cell, and for data cells asked in immediate mode.
        /// Header and label cells resolve to a whole point or series, because GetVisibleRange
        /// reports -1 for the other index.
        /// </summary>
        bool IHighlightSource.IsHighlight(Chart chart, Point pt, HighlightEventArgs args) {
            int row;
            int column;
            int series;
            int point;

            if (activeScrollBar != null) {
                return false;
            }
            if (!HitTestCell(pt.X, pt.Y, out row, out column)) {
                return false;
            }
            GetVisibleRange(row, column, out series, out point);
            // Data cell: DataCells style None disables highlighting, Series widens it to the whole
            // series, and Auto does so unless the chart type shows one series.
            if (series != -1 && point != -1) {
                if ((args.Mode & HighlightModes.Immediate) != 0) {
                    return false;
                }
                switch (highlightAttributes.DataCells) {
                    case DataGridHighlightStyle.None: {
                        return false;
                    }
                    case DataGridHighlightStyle.Auto: {
                        if ((ambient.ScaleInfo.m_dwTypeProp & GalleryProp.OneSeries) == 0) {
                            point = -1;
                        }
                        break;
                    }
                    case DataGridHighlightStyle.Series: {
                        point = -1;
                        break;
                    }
                }
            }
            if (highlightAttributes.Immediate) {
                args.Mode |= HighlightModes.Immediate;
            }
            // Label cells with series -1 take the connected flag from the global chart type
            // instead of a series type.
            GalleryProp type = series >= 0 ? chart.Series[series].TypeProp : ambient.GlobalAttributes.typeProp;
            bool connected = (type & GalleryProp.Connected) != 0;
            Pane pane = null;
            args.Resolver = new SeriesPointResolver(chart, series, point, pane, false, connected);
            return true;
        }

        void IHighlightSource.ResetMouse() {
            ResetMouseEventArgs();
        }

        /// <summary>
        /// Converts a client point into an absolute grid row and column that include the scroll
        /// offsets; row 0 is the header row when shown and column 0 is the label column. With
        /// headerSize 60, cellWidth 40 and x 130, column = 70/40 + 1 = 2, then 5 if three columns
        /// are scrolled off.
        /// </summary>
        private bool HitTestCell(int x, int y, out int row, out int column) {
            x -= contentBounds.X;
            y -= contentBounds.Y;

            if (x < columnScroll.headerSize) {
                column = 0;
            } else {
                column = (x - columnScroll.headerSize) / cellWidth + 1;
            }
            row = y / rowHeight;

            // Row and column are still assigned before this early return on an empty grid.
            if (columnScroll.totalCount == 0 || rowScroll.totalCount == 0) {
                return false;
            }
            // Positions beyond the visible window give -1, -1.
            int rowLimit = showHeader ? columnScroll.visibleCount + 1 : columnScroll.visibleCount;
            if (column > rowScroll.visibleCount || row >= rowLimit) {
                if (column + row > 0 || !showHeader) {
                    column = row = -1;
                    return false;
                }
            }
            // The header row keeps index 0 under vertical scrolling, and the label column keeps 0
            // under horizontal scrolling.
            if (!showHeader || row > 0) {
                row += columnScroll.offset;
            }
            if (column > 0) {
                column += rowScroll.offset;
            }
            // The top-left corner is a cell only without a header, where row 0 is the first data
            // row.
            return row != 0 || column != 0 || !showHeader;
        }

        /// <summary>
        /// Inverse of HitTestCell: turns absolute row and column back into a client rectangle inset
        /// by one pixel so the grid lines stay visible. The scroll offsets are subtracted and the
        /// remainder shift is added.
        /// </summary>
        private Rectangle GetCellBounds(int row, int column) {
            Rectangle rc = contentBounds;
            if (column == 0) {
                rc.Width = columnScroll.headerSize - 1;
            } else {
                rc.X += columnScroll.headerSize + (column - 1 - rowScroll.offset) * cellWidth + 1;
                rc.Width = cellWidth - 1;
            }
            if (row != 0) {
                rc.Y += (row - columnScroll.offset) * rowHeight + 1;
            }
            rc.Height = rowHeight - 1;
            rc.Offset(remainder * (column - rowScroll.offset) / rowScroll.visibleCount, 0);
            return rc;
        }

        /// <summary>
        /// Builds the editor text for the cell in the hoverIndex fields. In the label column it is
        /// the row's label, in the header row the column's label, and otherwise the formatted
        /// value. Hidden values and null labels become an empty string.
        /// </summary>
        private string GetLabelText(out Axis axis) {
            string value;

            axis = null;

            if (rowScroll.hoverIndex == 0) {
                // With paired X/Y rows, two rows share one series label, so the physical row index
                // is halved.
                int step = (showSeriesLabels && !isVertical) ? 2 : 1;
                ILabelCollection labels = GetLabels(!isVertical);
                value = labels[ToPhysicalIndex(showHeader ? columnScroll.hoverIndex - 1 : columnScroll.hoverIndex, true) / step];
            } else if (columnScroll.hoverIndex == 0 && showHeader) {
                int step = (showSeriesLabels && isVertical) ? 2 : 1;
                ILabelCollection labels = GetLabels(isVertical);
                value = labels[ToPhysicalIndex(rowScroll.hoverIndex - 1, false) / step];
            } else {
                double number = GetValueAt(showHeader ? columnScroll.hoverIndex - 1 : columnScroll.hoverIndex, rowScroll.hoverIndex - 1, out axis, true);
                if (DataValues.IsHiddenValue(number)) {
                    value = null;
                } else {
                    // Values are divided by the axis scale unit before formatting, so the text
                    // matches the axis labels.
                    value = axis.GetValueFormat().FormatWithDefaultPattern(number / axis.ScaleUnit);
                }
            }
            return value ?? string.Empty;
        }

        /// <summary>
        /// Picks the label collection for the series labels or the point labels in the current
        /// orientation. Shared X values are wrapped in AxisLabelCollection so reading and editing a
        /// header goes through the X data instead of the axis labels.
        /// </summary>
        private ILabelCollection GetLabels(bool seriesLabels) {
            ILegendItemCollection legendItemCollection = (seriesLabels != isVertical) ? columnScroll.labelItems : rowScroll.labelItems;
            if (sharedXValues && legendItemCollection is AxisX) {
                return new AxisLabelCollection(legendItemCollection as Axis, data);
            }
            return legendItemCollection.Labels;
        }

        /// <summary>
        /// Escape clears the hoverIndex fields before moving focus, so the lost-focus handler's
        /// CommitEdit returns early and the edit is dropped. Return only moves focus, so that
        /// handler commits. Tab and the arrows go to NavigateCell, which decides whether the key
        /// was consumed.
        /// </summary>
        private void OnEditorKeyDown(object sender, KeyEventArgs e) {
            TextBox editBox = (TextBox)sender;
            Keys key = e.KeyCode;

            switch (key) {
                case Keys.Escape: {
                    e.Handled = true;
                    if (columnScroll.hoverIndex != -1) {
                        highlightAttributes.LockHighlight(-1);
                    }
                    columnScroll.hoverIndex = rowScroll.hoverIndex = -1;
                    ambient.SetFocus();
                    break;
                }
                case Keys.Return: {
                    e.Handled = true;
                    ambient.SetFocus();
                    break;
                }
                case Keys.Tab:
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down: {
                    e.Handled = NavigateCell(editBox, e.KeyCode, e.Modifiers);
                    break;
                }
            }
        }

        /// <summary>
        /// Runs on key-up. After a Tab it puts back editedText, which NavigateCell has just set for
        /// the new cell, and selects it.
        /// </summary>
        private void OnEditorTabKey(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Tab) {
                TextBox box = (TextBox)sender;
                box.Text = editedText;
                box.SelectAll();
                e.Handled = true;
            }
            else
                e.Handled = false;
        }

        /// <summary>
        /// Moves the editor to a neighbouring cell. Row and column are in grid coordinates, and
        /// without a header the row is shifted up by one so the first data row is 1 in both
        /// layouts. Left and Right need Ctrl, so plain arrows keep moving the caret inside the box.
        /// Tab is treated as Ctrl+Right, and Shift+Tab as Ctrl+Left.
        /// </summary>
        private bool NavigateCell(TextBox editBox, Keys keyCode, Keys modifiers) {
            int row = columnScroll.hoverIndex;
            int column = rowScroll.hoverIndex;
            if (!showHeader) {
                row++;
            }
            int startRow = row;
            int startColumn = column;
            int columnStep = 0;
            int rowStep = 0;

            if (keyCode == Keys.Tab) {
                modifiers |= Keys.Control;
                keyCode = (modifiers & Keys.Shift) != 0 ? Keys.Left : Keys.Right;
            }
            switch (keyCode) {
                case Keys.Left: {
                    if ((modifiers & Keys.Control) == 0) {
                        return false;
                    }
                    columnStep = -1;
                    // Ctrl+Left on the first data column wraps to the last column of the previous
                    // row.
                    if (column == 1) {
                        columnStep = rowScroll.totalCount - 1;
                        rowStep = -1;
                    }
                    break;
                }
                case Keys.Up: {
                    rowStep = -1;
                    break;
                }
                case Keys.Right: {
                    if ((modifiers & Keys.Control) == 0) {
                        return false;
                    }
                    // Ctrl+Right does nothing in the label column. On the last column it wraps to
                    // column 1 of the next row: with 5 columns the step is -4 and the row step is
                    // +1.
                    if (rowScroll.hoverIndex > 0) {
                        columnStep = 1;
                        if (column == rowScroll.totalCount) {
                            columnStep = -(rowScroll.totalCount - 1);
                            rowStep = 1;
                        }
                    }
                    break;
                }
                case Keys.Down: {
                    // Down from the header row is ignored while a header is shown.
                    if (columnScroll.hoverIndex > 0 || !showHeader) {
                        rowStep = 1;
                    }
                    break;
                }
                default:
                    return false;
            }

            row += rowStep;
            column += columnStep;
            // A target outside the grid consumes the key without moving. Staying below 1 is
            // allowed only when that index did not change, which keeps horizontal moves along the
            // header row or the label column possible.
            if ((row < 1 && row != startRow) || row > columnScroll.totalCount) {
                return true;
            }
            if ((column < 1 && column != startColumn) || column > rowScroll.totalCount) {
                return true;
            }

            // The current text is committed before hoverIndex moves; the steps are added to
            // hoverIndex rather than assigning row and column, so the header shift made above is
            // not carried over.
            CommitEdit(editBox.Text);
            columnScroll.hoverIndex += rowStep;
            rowScroll.hoverIndex += columnStep;

            // If the new row falls outside the window, the view scrolls by one step, kept between
            // 0 and totalCount - visibleCount. The scroll bar is resynced before the repaint.
            if (rowStep != 0 && (row <= columnScroll.offset || row > columnScroll.offset + columnScroll.visibleCount)) {
                columnScroll.offset += rowStep;
                columnScroll.offset = Math.Max(columnScroll.offset, 0);
                columnScroll.offset = Math.Min(columnScroll.offset, columnScroll.totalCount - columnScroll.visibleCount);
                columnScroll.SyncScrollBar();
                Repaint();
            }
            if (columnStep != 0 && (column <= rowScroll.offset || column > rowScroll.offset + rowScroll.visibleCount)) {
                rowScroll.offset += columnStep;
                rowScroll.offset = Math.Max(rowScroll.offset, 0);
                rowScroll.offset = Math.Min(rowScroll.offset, rowScroll.totalCount - rowScroll.visibleCount);
                rowScroll.SyncScrollBar();
                Repaint();
            }

            // The editor is reloaded with the new cell's text, repositioned and re-highlighted.
            Axis axis;
            editedText = GetLabelText(out axis);
            editBox.Text = editedText;
            PositionEditor(editBox);
            editBox.SelectAll();
            RefreshEditHighlight(true);
            return true;
        }

        /// <summary>
        /// Leaves the editor where it is when either hoverIndex is outside 0..totalCount.
        /// </summary>
        private void PositionEditor(TextBox editBox) {
            if (columnScroll.hoverIndex < 0 || columnScroll.hoverIndex > columnScroll.totalCount) {
                return;
            }
            if (rowScroll.hoverIndex < 0 || rowScroll.hoverIndex > rowScroll.totalCount) {
                return;
            }
            Rectangle rc = GetCellBounds(columnScroll.hoverIndex, rowScroll.hoverIndex);
            editBox.Location = rc.Location;
            editBox.Size = rc.Size;
        }

        /// <summary>
        /// Ends editing when the box loses focus. It commits the text, drops the highlight,
        /// releases the lock BeginEdit took, resets hoverIndex to -1, detaches the handlers and
        /// removes the box from its parent. A SecurityException from either step is swallowed so
        /// the grid still leaves edit mode.
        /// </summary>
        private void OnEditorLostFocus(object sender, EventArgs e) {
            if (data == null) {
                return;
            }
            TextBox box = (TextBox)sender;
            CommitEdit(box.Text);
            RefreshEditHighlight(false);
            highlightAttributes.HighlightManager.Ignore(this);
            if (columnScroll.hoverIndex != -1) {
                highlightAttributes.LockHighlight(-1);
            }
            columnScroll.hoverIndex = rowScroll.hoverIndex = -1;
            try {
                box.LostFocus -= lostFocusHandler;
                box.KeyDown -= keyDownHandler;
                box.KeyUp -= keyUpHandler;
            } catch (System.Security.SecurityException) {
            }
            ambient.SetFocus();
            try {
                box.Hide();
                box.Parent.Controls.Remove(box);
            } catch (System.Security.SecurityException) {
            }
        }

        /// <summary>
        /// Does nothing while the host's highlight manager is disabled. Otherwise it highlights the
        /// series and point behind the edited cell, or clears the highlight.
        /// </summary>
        private void RefreshEditHighlight(bool highlight) {
            if (!ambient.HighlightManager.Enabled) {
                return;
            }
            if (highlight) {
                int series;
                int point;
                GetVisibleRange(columnScroll.hoverIndex, rowScroll.hoverIndex, out series, out point);
                highlightAttributes.HighlightPoint(ambient as Chart, series, point);
                return;
            }
            highlightAttributes.ClearHighlight();
        }

        /// <summary>
        /// Opens a borderless, multiline TextBox over the cell that HitTestCell stored in the
        /// hoverIndex fields, colored like the header row or the data cells. The highlight is
        /// locked with 1, and OnEditorLostFocus or Escape releases it with -1.
        /// </summary>
        private bool BeginEdit() {
            if (columnScroll.hoverIndex < 0 || rowScroll.hoverIndex < 0) {
                return false;
            }
            highlightAttributes.LockHighlight(1);
            TextBox box = new TextBox();
            Axis axis;
            editedText = GetLabelText(out axis);
            box.Text = editedText;
            box.BorderStyle = System.Windows.Forms.BorderStyle.None;

            Color backColor;
            Color textColor;
            if (columnScroll.hoverIndex == 0 && showHeader) {
                backColor = BackColorHeader;
                textColor = TextColorHeader;
            } else {
                textColor = TextColorData;
                backColor = BackColorData;
            }
            Color editBackColor;
            Color unused;
            LayoutHelper.GetEditColors(backColor, out editBackColor, out unused);
            box.CausesValidation = false;
            box.ForeColor = textColor;
            // The edit background is applied only when fully opaque; otherwise the TextBox keeps
            // its default back color.
            if (editBackColor.A == 255) {
                box.BackColor = editBackColor;
            }
            box.Multiline = true;
            box.WordWrap = false;
            box.Font = Font;
            PositionEditor(box);
            box.Parent = Control;
            box.Show();

            lostFocusHandler = new EventHandler(OnEditorLostFocus);
            keyDownHandler = new KeyEventHandler(OnEditorKeyDown);
            keyUpHandler = new KeyEventHandler(OnEditorTabKey);
            try {
                box.LostFocus += lostFocusHandler;
                box.KeyDown += keyDownHandler;
                box.KeyUp += keyUpHandler;
                box.AcceptsTab = true;
                box.Focus();
                box.SelectAll();
            } catch (System.Security.SecurityException) {
                box.Dispose();
                return false;
            }
            RefreshEditHighlight(true);
            return true;
        }

        /// <summary>
        /// Inverse of GetVisibleRange, used to find the cells of a highlighted item. Hidden series
        /// before the given one are subtracted, paired rows are doubled, the axes are swapped for
        /// vertical charts, and the label column and header row are added back. Series 3 with
        /// series 1 hidden and paired rows gives 2, then 4, and row 5 with a header.
        /// </summary>
        private void GetSeriesPointIndex(int series, int point, out int row, out int column) {
            if (HasHiddenSeries) {
                int count = series;
                for (int i = 0; i < count; i++) {
                    if (!IsSeriesShown(i)) {
                        series--;
                    }
                }
            }
            if (showSeriesLabels) {
                series *= 2;
            }
            if (isVertical) {
                LayoutHelper.SwapInts(ref point, ref series);
            }
            column = point + 1;
            row = showHeader ? series + 1 : series;
        }

        /// <summary>
        /// Turns a grid row and column into a series and point. The header row and label column are
        /// removed, visible indices are mapped to physical ones past hidden series, the axes are
        /// swapped when vertical, and paired rows are halved. The header row yields series -1 and
        /// the label column point -1.
        /// </summary>
        private void GetVisibleRange(int row, int column, out int series, out int point) {
            int index = showHeader ? row - 1 : row;
            series = ToPhysicalIndex(index, true);
            point = ToPhysicalIndex(column - 1, false);
            if (isVertical) {
                LayoutHelper.SwapInts(ref point, ref series);
            }
            // The check keeps -1 at -1, since -1 / 2 is 0 in C#.
            if (showSeriesLabels && series > 0) {
                series = series / 2;
            }
        }

        /// <summary>
        /// Writes the editor text back. It does nothing when no cell is selected or the text is
        /// unchanged. Label cells raise the user-change event first and, unless handled, store the
        /// text in the matching label collection and re-layout. Data cells store NullValue for
        /// empty text, skip unparsable or unchanged values, then write the X or Y array chosen by
        /// the cell's axis and commit the data.
        /// </summary>
        private void CommitEdit(string text) {
            int series;
            int point;
            Axis axis;

            if (columnScroll.hoverIndex < 0 || rowScroll.hoverIndex < 0) {
                return;
            }
            if (editedText.Equals(text)) {
                return;
            }
            GetVisibleRange(columnScroll.hoverIndex, rowScroll.hoverIndex, out series, out point);
            if (series == -1 || point == -1) {
                if (TryRaiseLabelChanged(ref text, series, point, null)) {
                    return;
                }
                ILabelCollection labels = GetLabels(point == -1);
                // One of series and point is -1 here, so the larger is the label's index.
                int index = Math.Max(series, point);
                labels[index] = text;
                needsRefresh = true;
                Repaint();
                return;
            }
            // Re-read with index mapping, which also returns the physical series and point and the
            // axis to parse with.
            double current = GetValueAtIndices(showHeader ? columnScroll.hoverIndex - 1 : columnScroll.hoverIndex, rowScroll.hoverIndex - 1, out axis, out series, out point, true);
            if (TryRaiseLabelChanged(ref text, series, point, axis)) {
                return;
            }
            double value;
            if (text.Length == 0) {
                value = NullValue;
            } else {
                try {
                    value = axis.GetValueFormat().Parse(text);
                    if (value == current) {
                        return;
                    }
                } catch (FormatException) {
                    return;
                }
            }
            if (axis.YAxis) {
                data.Y[series, point] = value;
            } else {
                data.X[series, point] = value;
            }
            data.CommitChanges();
        }

        /// <summary>
        /// Raises the chart's data-changed-by-user event, but only when the host is a Chart.
        /// Returns true when a handler marked it handled so the caller stops, and otherwise passes
        /// on any replacement text.
        /// </summary>
        private bool TryRaiseLabelChanged(ref string text, int series, int point, Axis axis) {
            Chart chart = ambient as Chart;
            if (chart == null) {
                return false;
            }
            PointLabelEventArgs args = new PointLabelEventArgs(text, series, point, axis);
            chart.OnDataChangedByUser(args);
            if (args.Handled) {
                return true;
            }
            if (args.TextChanged) {
                text = args.Text;
            }
            return false;
        }

        /// <summary>
        /// Takes focus on any button, but only the left button acts. A single click starts dragging
        /// whichever embedded scroll bar was hit and is always reported as handled. A double click
        /// opens the editor, but only when the grid is not read-only, the data is the raw source
        /// and a cell is hit. HitTestCell writes straight into the hoverIndex fields.
        /// </summary>
        bool IDockableBarMouse.OnMouseDown(MouseEventArgs e) {
            ambient.SetFocus();
            int x = e.X;
            int y = e.Y;
            if (e.Button != MouseButtons.Left) {
                return false;
            }
            int clicks = LayoutHelper.ClickCount(e);

            if (clicks == 1) {
                if (rowScroll.scrollBar != null && rowScroll.scrollBar.IsHit(x, y)) {
                    activeScrollBar = rowScroll.scrollBar;
                    activeScrollBar.BeginTrack(x, y);
                    return true;
                }
                if (columnScroll.scrollBar != null && columnScroll.scrollBar.IsHit(x, y)) {
                    activeScrollBar = columnScroll.scrollBar;
                    activeScrollBar.BeginTrack(x, y);
                }
                return true;
            }
            if (clicks != 2 || readOnly || !usingRawDataSource) {
                return false;
            }
            if (!HitTestCell(x, y, out columnScroll.hoverIndex, out rowScroll.hoverIndex)) {
                return false;
            }
            return BeginEdit();
        }

        /// <summary>
        /// Drags the active scroll bar; otherwise forwards to the highlight handler unless a cell
        /// is being edited. The event is never reported as handled.
        /// </summary>
        bool IDockableBarMouse.OnMouseMove(MouseEventArgs e) {
            if (activeScrollBar != null) {
                activeScrollBar.Track(e.X, e.Y);
            } else if (columnScroll.hoverIndex == -1) {
                highlightAttributes.HandleMouseMove(e, this);
            }
            return false;
        }

        /// <summary>
        /// Ends any scroll-bar drag before the click goes to the highlight handler, so the same
        /// release does not also start a highlight.
        /// </summary>
        bool IDockableBarMouse.OnMouseUp(MouseEventArgs e) {
            if (e.Button != MouseButtons.Left) {
                return false;
            }
            if (activeScrollBar != null) {
                activeScrollBar.EndTrack();
                activeScrollBar = null;
            }
            if (columnScroll.hoverIndex == -1) {
                highlightAttributes.HandleMouseClick(e, this);
            }
            return false;
        }

        void IDockableBarMouse.OnMouseLeave() {
            if (activeScrollBar != null && columnScroll.hoverIndex == -1) {
                highlightAttributes.HandleMouseLeave(this);
            }
        }

        void IDockableBarMouse.OnMouseEnter() {
            if (columnScroll.hoverIndex == -1) {
                ((HighlightLegendAttributes)highlightAttributes).HandleMouseEnter(this);
            }
        }

        void IDockableBarMouse.OnMouseHover() {
            if (columnScroll.hoverIndex == -1) {
                highlightAttributes.HandleMouseHover(this);
            }
        }

        /// <summary>
        /// Ends a drag that was interrupted without a mouse-up.
        /// </summary>
        void IDockableBarMouse.OnCancel() {
            if (null != activeScrollBar) {
                activeScrollBar.EndTrack();
                activeScrollBar = null;
            }
        }

        /// <summary>
        /// Dispatches bar events; every path returns 0.
        /// </summary>
        protected override int OnBarEvent(BarEvent barEvent, object param) {
            switch (barEvent) {
                case BarEvent.Init: {
                    OnBarInit();
                    break;
                }
                // Only a true parameter marks the layout dirty.
                case BarEvent.ChangeClient: {
                    if ((bool)param) {
                        needsRefresh = true;
                    }
                    break;
                }
                // The layout is always marked dirty, but the repaint happens only when the
                // parameter is non-zero.
                case BarEvent.SizeChanged: {
                    needsRefresh = true;
                    if ((int)param != 0) {
                        Repaint();
                    }
                    break;
                }
                // Reports the preferred size. When docked top or bottom the height is capped at
                // maxSizePercentage of the total, 400 * 25 / 100 = 100, and the full available
                // width is used; left or right docking caps the width instead. Each needed scroll
                // bar adds 8 pixels. The layout is marked dirty afterwards so the next paint
                // re-measures in the real bounds.
                case BarEvent.BestSize: {
                    BarBestSize best = (BarBestSize)param;
                    bool dockedTopOrBottom = LayoutHelper.IsHorizontalDock(best.nDockPos);
                    bool dockedLeftOrRight = LayoutHelper.IsVertical(best.nDockPos);
                    int w = best.rTotal.Width;
                    int h = best.rTotal.Height;

                    if (maxSizePercentage != 0) {
                        w = w * maxSizePercentage / 100;
                        h = h * maxSizePercentage / 100;
                    }
                    Rectangle bounds;
                    if (dockedTopOrBottom) {
                        bounds = new Rectangle(0, 0, best.sizeAvail.Width, h);
                    } else if (dockedLeftOrRight) {
                        bounds = new Rectangle(0, 0, w, best.sizeAvail.Height);
                    } else {
                        bounds = new Rectangle(0, 0, best.sizeAvail.Width, best.sizeAvail.Height);
                    }
                    UpdateLayout(best.gx, ref bounds, best.printing);
                    best.size = GetContentSize();
                    if (CanScrollRows()) {
                        best.size.Height += 8;
                    }
                    if (CanScrollColumns()) {
                        best.size.Width += 8;
                    }
                    needsRefresh = true;
                    break;
                }
                case BarEvent.PrepareGraphics: {
                    if (ambient != null) {
                        ambient.PrepareGraphics(param as IGraphicsEx);
                    }
                    break;
                }
                case BarEvent.VisibleChanged: {
                    if (highlightAttributes != null) {
                        highlightAttributes.SetControlVisible((bool)param);
                    }
                    RepaintWith(RepaintFlags.Invalidate);
                    break;
                }
            }
            return 0;
        }

        /// <summary>
        /// Used for compact layout: re-measures in the given bounds only when dirty, then adds 8
        /// pixels for each needed scroll bar.
        /// </summary>
        protected override Size GetCompactDisplaySizeAndLayout(IGraphicsEx gx, Rectangle r, out ContentLayout layout) {
            if (needsRefresh) {
                UpdateLayout(gx, ref r, false);
            }
            Size size = GetContentSize();
            if (CanScrollColumns()) {
                size.Width += 8;
            }
            if (CanScrollRows()) {
                size.Height += 8;
            }
            layout = contentLayout;
            return size;
        }

        /// <summary>
        /// A mark painter is built for each paint to draw markers and highlight styles, and its
        /// resources are released afterwards. The layout is recomputed here when dirty, passing the
        /// main rectangle.
        /// </summary>
        protected override bool PaintClient(PaintBar paint, ref PaintInfo paintInfo) {
            bool bMonochrome = (paint & Internal.PaintBar.Monochrome) != 0;
            SeriesMarkPainter painter = new SeriesMarkPainter(ambient as Chart, paintInfo.gx);
            painter.InitializePaintRange(false);
            if (needsRefresh) {
                UpdateLayoutWithBounds(paintInfo.gx, ref paintInfo.rClient, bMonochrome, ref paintInfo.rMain);
            }
            PaintContent(painter, paintInfo.rClient, bMonochrome);
            painter.ReleaseResources();
            return true;
        }

        /// <summary>
        /// Width is the label column, plus the visible columns at their unstretched width, plus one
        /// border pixel: 80 + 50 * 4 + 1 = 281. Height counts the header row when shown, then adds
        /// one pixel: 20 * (6 + 1) + 1 = 141.
        /// </summary>
        private Size GetContentSize() {
            int width = columnScroll.headerSize + basePointWidth * rowScroll.visibleCount + 1;
            int height;
            if (showHeader) {
                height = rowHeight * (columnScroll.visibleCount + 1);
            } else {
                height = rowHeight * columnScroll.visibleCount;
            }
            return new Size(width, height + 1);
        }

        /// <summary>
        /// Stores the series and point under the pixel and returns the grid itself as the hit
        /// element, which the HitType and ContextData members below read.
        /// </summary>
        IHitTestElement IHitTest.HitTest(int x, int y) {
            int row;
            int column;
            HitTestCell(x, y, out row, out column);
            int series;
            int point;
            GetVisibleRange(row, column, out series, out point);
            hitIndex = new SeriesPointIndex(series, point);
            return this;
        }

        HitType IHitTestElement.HitType {
            get {
                return (hitIndex == null) ? HitType.None : HitType.HighlightObject;
            }
        }

        object IHitTestElement.ContextData {
            get {
                return hitIndex;
            }
        }

        /// <summary>
        /// The command id is the dock area added to a fixed base; that command is marked checked
        /// before the menu position is returned.
        /// </summary>
        int IUIObject.GetCommandMenu() {
            CommandId cmd = (CommandId)(29540 + (int)Dock);
            ICommand command = ambient.GetCommand(cmd);
            command.Checked = true;
            return 99;  // 99 specifies at which position in the menu we should insert our submenu
        }

        /// <summary>
        /// The font command opens a font dialog seeded with the current font; the dock command
        /// docks the bar where the command's second id says.
        /// </summary>
        void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled) {
            CommandId cmdId = (CommandId)e.nID;
            if (cmdId == CommandId.Font) {
                Font = LayoutHelper.ShowFontDialog(Font, ref handled);
            } else if (cmdId == CommandId.ToolLeft) {
                Dock = (DockArea)e.nID2;
            }
        }

        string IUIObject.GetString(UIString which) {
            if (which == UIString.Name) {
                return GetId();
            }
            return null;
        }

        object IUIObject.GetValue(UIValue which) {
            return null;
        }

        bool IUIObject.MouseTrack(int x, int y) {
            return false;
        }

        /// <summary>
        /// Paints in layers: background, horizontal then vertical grid, row labels, header labels,
        /// then values, with smoothing turned off and restored after. A monochrome pass skips the
        /// scroll bars and marks the layout dirty, since it was measured for monochrome output.
        /// </summary>
        private void PaintContent(SeriesMarkPainter painter, Rectangle rect, bool bMono) {
            SetContentBounds(rect);
            IGraphicsEx gx = painter.m_gx;
            painter.m_flags |= PaintMarkFlags.NoHighlightAttr;
            PaintBackground(painter);
            CellPaintState state = new CellPaintState(this, painter, gx);
            SmoothFlags smooth = gx.Smooth;
            gx.Smooth = smooth & ~SmoothFlags.SmoothFlag;
            PaintHorizontalGrid(painter.m_gx, ref state);
            PaintVerticalGrid(painter.m_gx, ref state);
            PaintSeriesLabels(painter, ref state);
            if (showHeader) {
                PaintHeaderLabels(painter, ref state);
            }
            PaintDataPoints(ref state);
            gx.Smooth = smooth;
            state.Release();
            if (bMono) {
                needsRefresh = true;
                return;
            }
            PaintScrollBars(gx);
        }

        /// <summary>
        /// Monochrome output gets only a black line at the top. Otherwise the header row band and
        /// then the data area, label column included, are filled.
        /// </summary>
        private void PaintBackground(SeriesMarkPainter painter) {
            IGraphicsEx gx = painter.m_gx;
            if (painter.IsStyle(ChartStyles.Monochrome)) {
                gx.DrawLine(Pens.Black, plotArea.X, contentBounds.Y, plotArea.Right, contentBounds.Y);
                return;
            }
            if (showHeader) {
                using (Brush brush = new SolidBrush(BackColorHeader)) {
                    Rectangle r = new Rectangle(plotArea.X, contentBounds.Y, plotArea.Width, rowHeight);
                    gx.FillRectangle(brush, r);
                }
            }
            using (Brush brush = new SolidBrush(BackColorData)) {
                gx.FillRectangle(brush, contentBounds.X, plotArea.Y, plotArea.Width + columnScroll.headerSize, plotArea.Height);
            }
        }

        /// <summary>
        /// Draws a line above each visible row and one at the bottom. Each row boundary is measured
        /// from the top of the plot area rather than by adding heights, so rounding does not build
        /// up. With Horizontal interlacing, rows whose absolute index is odd are filled first, so
        /// stripes stay with their rows while scrolling.
        /// </summary>
        private void PaintHorizontalGrid(IGraphicsEx gx, ref CellPaintState state) {
            Color gridColor = state.isMonochrome ? Color.Black : HorizontalGridColor;
            Brush gridBrush = new SolidBrush(gridColor);
            Brush fillBrush = null;
            if (interlaced == Interlaced.Horizontal) {
                fillBrush = new SolidBrush(state.isMonochrome ? Color.LightGray : BackColorDataAlternate);
            }
            Rectangle line = new Rectangle(contentBounds.X, 0, plotArea.Width + (plotArea.X - contentBounds.X), 1);
            Rectangle cell = new Rectangle(contentBounds.X, plotArea.Y, columnScroll.headerSize, rowHeight);
            if (showHeader) {
                gx.FillRectangle(gridBrush, plotArea.X, contentBounds.Y, plotArea.Width, 1);
            }
            for (int i = 0; i < columnScroll.visibleCount; i++) {
                cell.Height = plotArea.Y + LayoutHelper.MulDiv(i + 1, plotArea.Height, columnScroll.visibleCount) - cell.Y;
                line.Y = cell.Y;
                bool alternate = interlaced == Interlaced.Horizontal && (i + columnScroll.offset) % 2 == 1;
                if (alternate) {
                    gx.FillRectangle(fillBrush, line.X + 1, line.Y + 1, line.Width - 1, rowHeight);
                }
                gx.FillRectangle(gridBrush, line);
                cell.Y = cell.Bottom;
            }
            line.Y = plotArea.Bottom;
            gx.FillRectangle(gridBrush, line);
            gridBrush.Dispose();
            if (fillBrush != null) {
                fillBrush.Dispose();
            }
        }

        /// <summary>
        /// Draws the left border of the label column and then a line before each visible data
        /// column, reaching up through the header row. With Vertical interlacing, columns whose
        /// absolute index is even are filled. A closing line is added after the last real column
        /// when the window runs past the data, and a final line at the right edge.
        /// </summary>
        private void PaintVerticalGrid(IGraphicsEx gx, ref CellPaintState state) {
            Color gridColor = state.isMonochrome ? Color.Black : VerticalGridColor;
            Brush gridBrush = new SolidBrush(gridColor);
            Brush fillBrush = null;
            if (interlaced == Interlaced.Vertical) {
                fillBrush = new SolidBrush(state.isMonochrome ? Color.LightGray : BackColorDataAlternate);
            }
            Rectangle line = new Rectangle(contentBounds.X, plotArea.Y, 1, plotArea.Height + 1);
            gx.FillRectangle(gridBrush, line);
            line.Y = contentBounds.Y;
            line.Height = plotArea.Height + (plotArea.Y - contentBounds.Y);
            Rectangle cell = new Rectangle(plotArea.X, contentBounds.Y, cellWidth, rowHeight);
            for (int i = 0; i < rowScroll.visibleCount; i++) {
                cell.Width = plotArea.X + LayoutHelper.MulDiv(i + 1, plotArea.Width, rowScroll.visibleCount) - cell.X;
                line.X = cell.X;
                if (interlaced == Interlaced.Vertical && (i + rowScroll.offset) % 2 == 0) {
                    gx.FillRectangle(fillBrush, line.X + 1, plotArea.Y + 1, cellWidth, plotArea.Height - 1);
                }
                gx.FillRectangle(gridBrush, line);
                cell.X = cell.Right;
            }
            if (rowScroll.offset + rowScroll.visibleCount > rowScroll.totalCount) {
                line.X = cell.X;
                gx.FillRectangle(gridBrush, line);
            }
            line.X = plotArea.Right;
            line.Height += 1;
            gx.FillRectangle(gridBrush, line);
            gridBrush.Dispose();
            if (fillBrush != null) {
                fillBrush.Dispose();
            }
        }

        /// <summary>
        /// Paints the label column for the visible rows. The painter's current series or point is
        /// advanced to the first visible item so markers and colors match. With paired rows, only
        /// even rows draw a label, and the first label index is (first + 1) / 2. The loop stops
        /// early when the label collection runs out.
        /// </summary>
        private void PaintSeriesLabels(SeriesMarkPainter painter, ref CellPaintState state) {
            bool paired = showSeriesLabels && !isVertical;
            int end = columnScroll.offset + columnScroll.visibleCount;
            end = Math.Min(end, columnScroll.totalCount);
            int first = ToPhysicalIndex(columnScroll.offset, true);
            if (paired) {
                first = (first + 1) / 2;
            }
            bool cancel = false;
            columnScroll.labelItems.BeforeLoop(painter, false, false, ref cancel);
            bool drawLine = columnScroll.labelItems.DrawLine(painter);
            StringAlignment alignment = ambient.RightToLeft ? StringAlignment.Far : StringAlignment.Near;
            Color alternateColor = interlaced == Interlaced.Horizontal ? TextColorDataAlternate : Color.Empty;
            state.SetTextStyle(isVertical ? HighlightType.Point : HighlightType.Series, TextColorData, alternateColor, alignment);
            if (isVertical) {
                painter.m_currentPoint += painter.m_pointSign * first;
            } else {
                painter.m_currentSeries += painter.m_seriesSign * first;
            }
            int row = columnScroll.offset;
            Rectangle cell = new Rectangle(contentBounds.X, plotArea.Y, columnScroll.headerSize, rowHeight);
            while (row < end) {
                cell.Height = plotArea.Y + LayoutHelper.MulDiv(row - columnScroll.offset + 1, plotArea.Height, columnScroll.visibleCount) - cell.Y;
                if (!paired || (row & 1) == 0) {
                    string label;
                    string alternateLabel;
                    ILegendBoxItem item;
                    int index;
                    // Hidden items are skipped unless showHiddenSeries is set or the rows hold
                    // points.
                    if (!columnScroll.labelItems.NextItem(painter, showHiddenSeries || isVertical, out label, out alternateLabel, out item, out index)) {
                        break;
                    }
                    string text = (hasLabelSize && isVertical) ? label : alternateLabel;
                    bool alternate = interlaced == Interlaced.Horizontal && row % 2 == 1;
                    state.PaintHighlight(true, index, index, row, -1, ref cell, text, ref columnScroll, alternate, drawLine);
                }
                row++;
                cell.Y = cell.Bottom;
            }
            columnScroll.labelItems.AfterLoop(painter);
        }

        /// <summary>
        /// Paints the header row for the visible columns in the header text color, centered,
        /// mirroring PaintSeriesLabels with the two axes exchanged; paired columns only occur for
        /// vertical charts.
        /// </summary>
        private void PaintHeaderLabels(SeriesMarkPainter painter, ref CellPaintState state) {
            bool paired = showSeriesLabels && isVertical;
            int end = rowScroll.offset + rowScroll.visibleCount;
            end = Math.Min(end, rowScroll.totalCount);
            int first = ToPhysicalIndex(rowScroll.offset, false);
            if (paired) {
                first = (first + 1) / 2;
            }
            bool cancel = false;
            rowScroll.labelItems.BeforeLoop(painter, false, false, ref cancel);
            bool drawLine = rowScroll.labelItems.DrawLine(painter);
            int column = rowScroll.offset;
            state.SetTextStyle(isVertical ? HighlightType.Series : HighlightType.Point, TextColorHeader, Color.Empty, StringAlignment.Center);
            if (isVertical) {
                painter.m_currentSeries += painter.m_seriesSign * first;
            } else {
                painter.m_currentPoint += painter.m_pointSign * first;
            }
            Rectangle cell = new Rectangle(plotArea.X, contentBounds.Y, cellWidth, rowHeight);
            while (column < end) {
                cell.Width = plotArea.X + LayoutHelper.MulDiv(column - rowScroll.offset + 1, plotArea.Width, rowScroll.visibleCount) - cell.X;
                if (!paired || (column & 1) == 0) {
                    string label;
                    string alternateLabel;
                    ILegendBoxItem item;
                    int index;
                    if (!rowScroll.labelItems.NextItem(painter, showHiddenSeries || !isVertical, out label, out alternateLabel, out item, out index)) {
                        break;
                    }
                    string text = (hasLabelSize && !isVertical) ? label : alternateLabel;
                    state.PaintHighlight(true, index, index, -1, column, ref cell, text, ref rowScroll, false, drawLine);
                }
                column++;
                cell.X = cell.Right;
            }
            columnScroll.labelItems.AfterLoop(painter);
        }

        /// <summary>
        /// Walks the visible rows and columns while tracking physical series and point indices,
        /// which step past hidden series on the series axis. Each value is formatted after dividing
        /// by its axis scale unit, and hidden values paint blank. Horizontal interlacing tints odd
        /// rows and vertical interlacing odd columns. Rows above the content are skipped, a row
        /// below it ends painting, and a column past the right edge ends its row.
        /// </summary>
        private void PaintDataPoints(ref CellPaintState state) {
            int width = plotArea.Width;
            int height = plotArea.Height;
            int columnEnd = rowScroll.offset + rowScroll.visibleCount;
            columnEnd = Math.Min(columnEnd, rowScroll.totalCount);
            int firstColumn = ToPhysicalIndex(rowScroll.offset, false);
            int rowEnd = columnScroll.offset + columnScroll.visibleCount;
            rowEnd = Math.Min(rowEnd, columnScroll.totalCount);
            int firstRow = ToPhysicalIndex(columnScroll.offset, true);
            Color alternateColor = interlaced != Interlaced.None ? TextColorDataAlternate : Color.Empty;
            state.SetTextStyle(HighlightType.SeriesPoint, TextColorData, alternateColor, StringAlignment.Far);
            int seriesIndex = firstRow;
            Rectangle cell = plotArea;
            int row = columnScroll.offset;
            while (row < rowEnd) {
                cell.Height = plotArea.Y + LayoutHelper.MulDiv(row - columnScroll.offset + 1, height, columnScroll.visibleCount) - cell.Y;
                if (cell.Bottom >= contentBounds.Y) {
                    if (cell.Y > contentBounds.Bottom) {
                        return;
                    }
                    if (!isVertical && HasHiddenSeries) {
                        int step = showSeriesLabels ? 2 : 1;
                        // With paired rows, the skip moves two rows at a time so the X/Y pair
                        // stays aligned.
                        while (!IsSeriesShown(seriesIndex / step)) {
                            seriesIndex += step;
                        }
                    }
                    int pointIndex = firstColumn;
                    cell.X = plotArea.X;
                    int column = rowScroll.offset;
                    while (column < columnEnd) {
                        cell.Width = plotArea.X + LayoutHelper.MulDiv(column - rowScroll.offset + 1, width, rowScroll.visibleCount) - cell.X;
                        if (cell.Right >= contentBounds.X) {
                            if (cell.X > contentBounds.Right) {
                                break;
                            }
                            if (isVertical && HasHiddenSeries) {
                                int step = showSeriesLabels ? 2 : 1;
                                while (!IsSeriesShown(pointIndex / step)) {
                                    pointIndex += step;
                                }
                            }
                            Axis axis;
                            int series;
                            int point;
                            double value = GetValueAtIndices(seriesIndex, pointIndex, out axis, out series, out point, false);
                            string text;
                            if (DataValues.IsHiddenValue(value)) {
                                text = null;
                            } else {
                                text = axis.GetValueFormat().FormatNumber(value / axis.ScaleUnit);
                            }
                            bool alternate;
                            if (interlaced == Interlaced.Horizontal && row % 2 != 0) {
                                alternate = true;
                            } else {
                                alternate = interlaced == Interlaced.Vertical && column % 2 != 0;
                            }
                            state.PaintHighlight(false, series, point, row, column, ref cell, text, ref rowScroll, alternate, false);
                        }
                        column++;
                        pointIndex++;
                        cell.X = cell.Right;
                    }
                }
                row++;
                seriesIndex++;
                cell.Y = cell.Bottom;
            }
        }

        /// <summary>
        /// True when series are filtered out, that is when showHiddenSeries is off and the host
        /// reports fewer visible series than series.
        /// </summary>
        private bool HasHiddenSeries {
            get {
                if (!showHiddenSeries) {
                    return ambient.ScaleInfo.m_seriesCount != ambient.ScaleInfo.m_visibleSeriesCount;
                }
                return false;
            }
        }

        /// <summary>
        /// Maps a visible index on the series axis to its physical index; point indices and
        /// unfiltered data pass through. With step 1 and series 1 hidden, index 1 becomes 2. With
        /// paired rows, index 3 becomes 2 * 2 + 3 % 2 = 5, the Y row of series 2.
        /// </summary>
        private int ToPhysicalIndex(int index, bool seriesAxis) {
            if (seriesAxis == isVertical || !HasHiddenSeries) {
                return index;
            }
            int visible = 0;
            int series = -1;
            int step = showSeriesLabels ? 2 : 1;
            while (visible <= index) {
                series++;
                if (IsSeriesShown(series)) {
                    visible += step;
                }
            }
            return series * step + index % step;
        }

        /// <summary>
        /// A bar that is not needed is dropped, so OnMouseDown cannot start dragging it.
        /// </summary>
        private void PaintScrollBars(IGraphicsEx gx) {
            gx.CurrentObject = this;
            if (CanScrollRows()) {
                PaintHorizontalScroll(gx);
            } else {
                rowScroll.scrollBar = null;
            }
            if (CanScrollColumns()) {
                PaintVerticalScroll(gx);
            } else {
                columnScroll.scrollBar = null;
            }
            gx.CurrentObject = null;
        }

        /// <summary>
        /// Horizontal scrolling is needed when not all columns fit, except for a horizontal chart
        /// aligned to the chart size, where the chart's own scroll position drives the columns.
        /// </summary>
        private bool CanScrollRows() {
            if (rowScroll.visibleCount >= rowScroll.totalCount) {
                return false;
            }
            if (isVertical) {
                return true;
            }
            return !chartSizeUsed;
        }

        /// <summary>
        /// Vertical counterpart: not all rows fit, and when vertical the chart alignment takes over
        /// scrolling.
        /// </summary>
        private bool CanScrollColumns() {
            if (columnScroll.visibleCount >= columnScroll.totalCount) {
                return false;
            }
            if (!isVertical) {
                return true;
            }
            return !chartSizeUsed;
        }

        /// <summary>
        /// The horizontal bar is 8 pixels high, directly below the data area.
        /// </summary>
        private void PaintHorizontalScroll(IGraphicsEx gx) {
            Rectangle rect = new Rectangle(plotArea.X, plotArea.Bottom, plotArea.Width, 8);
            rowScroll.scrollBar.Paint(gx, BackColorData, HorizontalGridColor, ref rect);
        }

        private void PaintVerticalScroll(IGraphicsEx gx) {
            Rectangle rect = new Rectangle(plotArea.Right, plotArea.Y, 8, plotArea.Height);
            columnScroll.scrollBar.Paint(gx, BackColorData, VerticalGridColor, ref rect);
        }

        /// <summary>
        /// Applies custom attributes of one cell. It starts from a one-pixel border in the
        /// horizontal grid color and returns false when no attributes merge for the cell. Otherwise
        /// it fills and outlines the cell and passes back any text color or font style override.
        /// </summary>
        private bool PaintCell(IGraphicsEx gx, int row, int column, Rectangle rect, ref Font font, ref Color textColor) {
            CellAttributes cell = new CellAttributes();
            cell.BorderWidth = 1;
            cell.BorderColor = HorizontalGridColor;
            if (cells == null || !cells.MergeInto(cell, row, column)) {
                return false;
            }
            Pen pen = null;
            Brush brush = null;
            if (cell.BorderColor != Color.Empty || cell.BorderWidth != 1) {
                pen = new Pen(cell.BorderColor, cell.BorderWidth);
            }
            if (cell.BackColor != Color.Empty) {
                brush = new SolidBrush(cell.BackColor);
            }
            PaintRectangle2(gx, rect, brush, pen);
            if (brush != null) {
                brush.Dispose();
            }
            if (pen != null) {
                pen.Dispose();
            }
            if (cell.TextColor != Color.Empty) {
                textColor = cell.TextColor;
            }
            if (cell.FontStyle != FontStyle.Regular) {
                font = new Font(font, cell.FontStyle);
            }
            return true;
        }

        private static void PaintCellStyle(IGraphicsEx gx, Rectangle rect, ref Font font, ref Color textColor, HighlightPaintContext context) {
            font = context.Font;
            textColor = context.TextColor;
            PaintRectangle2(gx, rect, context.Brush, context.Pen);
        }

        /// <summary>
        /// The fill is inset by one pixel at the top and left so the grid line there survives; the
        /// border, when given, is drawn on the full rectangle.
        /// </summary>
        private static void PaintRectangle2(IGraphicsEx gx, Rectangle rect, Brush brush, Pen pen) {
            Rectangle outer = rect;
            rect.X += 1;
            rect.Y += 1;
            rect.Height -= 1;
            rect.Width -= 1;
            if (brush != null) {
                gx.FillRectangle(brush, rect);
            }
            if (pen != null) {
                gx.DrawRectangle(pen, outer);
            }
        }

        /// <summary>
        /// The marker is a third of the row height and centered vertically; with rowHeight 21 it is
        /// 7 pixels wide, centered 14 pixels right of the left edge plus offset.
        /// </summary>
        private void PaintMarker(SeriesMarkPainter painter, Rectangle rect, int offset, bool bMono) {
            int markerSize = rowHeight / 3;
            painter.m_attributesThis.markerSize = (short)markerSize;
            painter.DrawSeriesMarker(rect.Left + offset + (rowHeight + markerSize) / 2, (rect.Top + rect.Bottom) / 2, markerSize, 0, bMono);
        }

        private double GetValueAt(int row, int column, out Axis axis, bool mapIndices) {
            int series;
            int point;
            return GetValueAtIndices(row, column, out axis, out series, out point, mapIndices);
        }

        /// <summary>
        /// mapIndices is true when row and column are visible indices, as during editing; the
        /// painter passes indices already mapped. With paired rows an even row reads the series' X
        /// value and an odd row its Y value, so row 5 reads Y of series 2. The axis returned
        /// formats and parses the value.
        /// </summary>
        private double GetValueAtIndices(int row, int column, out Axis axis, out int series, out int point, bool mapIndices) {
            if (mapIndices) {
                row = ToPhysicalIndex(row, true);
                column = ToPhysicalIndex(column, false);
            }
            series = row;
            point = column;
            if (isVertical) {
                LayoutHelper.SwapInts(ref series, ref point);
            }
            bool isX;
            if (showSeriesLabels) {
                isX = (series & 1) == 0;
                series = series / 2;
            } else {
                isX = false;
            }
            AxisX axisX;
            AxisY axisY;
            ambient.GetSeriesAxes(series, out axisX, out axisY);
            if (showSeriesLabels && isX) {
                axis = axisX;
                return data.X[series, point];
            }
            axis = axisY;
            return data.Y[series, point];
        }

        private void UpdateLayout(IGraphicsEx gx, ref Rectangle rect, bool bMono) {
            Rectangle rSize = Rectangle.Empty;
            UpdateLayoutWithBounds(gx, ref rect, bMono, ref rSize);
        }

        /// <summary>
        /// Rebuilds the whole layout in a fixed order. Counts and marker gaps are measured in
        /// series/point terms, the axes are swapped for vertical charts, then labels are measured,
        /// chart alignment is applied and the visible window is fitted. A temporary graphics object
        /// is created when none is supplied and disposed before the window is fitted.
        /// </summary>
        private void UpdateLayoutWithBounds(IGraphicsEx gx, ref Rectangle rect, bool bMono, ref Rectangle rSize) {
            if (ambient == null) {
                return;
            }
            ambient.UpdateScaleInfo(gx, bMono, rSize);
            ScaleInfoBase scaleInfo = ambient.ScaleInfo;
            data = (IDataEx)(useRawData ? scaleInfo.m_dataRaw : scaleInfo.m_data);
            usingRawDataSource = ReferenceEquals(data, scaleInfo.m_dataRaw);
            // Cleared before measuring, so a layout that throws is not retried until something
            // marks it dirty again.
            needsRefresh = false;
            Font font = Font;
            bool bCreatedGx = false;
            if (gx == null) {
                gx = CreateGraphics();
                bCreatedGx = true;
            }
            isVertical = IsVertical;
            bool hasXValues = data.X.HasData && !hideXValues;
            sharedXValues = xValuesAsHeaders && hasXValues && data.X.Shared;
            showSeriesLabels = hasXValues && !sharedXValues;
            int cSeries = showHiddenSeries ? data.Series : scaleInfo.m_visibleSeriesCount;
            int cPoints = data.Points;
            columnScroll.totalCount = cSeries;
            // Paired rows double the row count: 3 visible series with their own X values give 6
            // rows.
            if (showSeriesLabels) {
                columnScroll.totalCount = columnScroll.totalCount * 2;
            }
            rowScroll.totalCount = cPoints;
            MeasureLayout(gx, font, scaleInfo, cSeries);
            columnScroll.labelItems = GetLegendItems(true);
            rowScroll.labelItems = GetLegendItems(false);
            if (isVertical) {
                SwapScrollStates();
            }
            MeasureLabels(gx, scaleInfo, font);
            ApplyScale(scaleInfo);
            if (bCreatedGx) {
                ((IDisposable)gx).Dispose();
            }
            ApplyScrollLayout(scaleInfo, ref rect);
        }

        /// <summary>
        /// Sets cellWidth from the widest value label over the Y axes of the shown series, and
        /// their X axes when rows are paired, and rowHeight from the font height plus padding. When
        /// markers are shown, a gap for them is reserved beside the point labels when each bar has
        /// its own color, otherwise beside the series labels.
        /// </summary>
        private void MeasureLayout(IGraphicsEx gx, Font font, ScaleInfoBase scaleInfo, int seriesCount) {
            Size maxSize = new Size(0, 0);
            int series = 0;
            int count = 0;
            while (count < seriesCount) {
                if (!IsSeriesShown(series)) {
                    series++;
                    continue;
                }
                AxisX axisX;
                AxisY axisY;
                ambient.GetSeriesAxes(series, out axisX, out axisY);
                Size size = axisY.MeasureLabels(gx, font, true);
                LayoutHelper.GrowToFit(size, ref maxSize);
                if (showSeriesLabels) {
                    size = axisX.MeasureLabels(gx, font, true);
                    LayoutHelper.GrowToFit(size, ref maxSize);
                }
                series++;
                count++;
            }
            int paddingY = scaleInfo.LogicalToPhysical(2);
            int paddingX = scaleInfo.LogicalToPhysical(1);
            int fontHeight = (int)gx.GetFontHeight(font);
            cellWidth = maxSize.Width + paddingX * 2 + 1;
            rowHeight = fontHeight + paddingY * 2 + 1;
            if (!showMarkers) {
                rowScroll.gap = columnScroll.gap = 0;
                return;
            }
            bool eachBar;
            if ((scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != 0) {
                eachBar = true;
            } else {
                eachBar = scaleInfo.IsFlag(AttributesFlags.EachBar);
            }
            // With rowHeight 21 and paddingX 1 the gap is 21 + 1 + 7 = 29 pixels.
            int markerGap = rowHeight + paddingX + rowHeight / 3;
            columnScroll.gap = !eachBar ? markerGap : 0;
            rowScroll.gap = eachBar ? markerGap : 0;
        }

        /// <summary>
        /// Runs after the axes are swapped. The label column width comes from the row label items,
        /// and the header labels can widen every cell when a header is shown; both get the marker
        /// gap and four padding units.
        /// </summary>
        private void MeasureLabels(IGraphicsEx gx, ScaleInfoBase scaleInfo, Font font) {
            int padding = scaleInfo.LogicalToPhysical(1);
            bool freshSize;
            Size labelSize;
            Size size = rowScroll.labelItems.GetTextExtent(gx, font, out freshSize, out labelSize);
            hasLabelSize = !labelSize.IsEmpty;
            if (hasLabelSize) {
                size = labelSize;
            }
            int headerWidth = size.Width;
            size = columnScroll.labelItems.GetTextExtent(gx, font, out freshSize, out labelSize);
            columnScroll.headerSize = size.Width;
            headerWidth += rowScroll.gap + padding * 4;
            columnScroll.headerSize += columnScroll.gap + padding * 4;
            if (showHeader) {
                cellWidth = Math.Max(headerWidth, cellWidth);
            }
        }

        /// <summary>
        /// Uses the chart's mark spacing as cell width only when the data is the processed data,
        /// the layout is Spread, the chart type has axes and no XY data, the chart is neither
        /// vertical nor horizontal, and the label column fits left of the chart area. The label
        /// column then stretches to the chart's left edge. If the mark spacing is narrower than the
        /// measured cells, alignment is dropped.
        /// </summary>
        private void ApplyScale(ScaleInfoBase scaleInfo) {
            basePointWidth = cellWidth;
            remainder = 0;
            if (!ReferenceEquals(data, scaleInfo.m_data)) {
                chartSizeUsed = false;
            } else if (contentLayout != ContentLayout.Spread || (scaleInfo.m_dwTypeProp & GalleryProp.Axis) == 0 || scaleInfo.m_bUseXData) {
                chartSizeUsed = false;
            } else if (isVertical || scaleInfo.m_bHorizontal) {
                chartSizeUsed = false;
            } else {
                chartSizeUsed = columnScroll.headerSize <= scaleInfo.m_rcChart.left - scaleInfo.m_rcControl.left;
            }
            if (!chartSizeUsed) {
                return;
            }
            if (scaleInfo.m_xyDist >= cellWidth) {
                remainder = scaleInfo.m_nRemainder;
                columnScroll.headerSize = scaleInfo.m_rcChart.left - scaleInfo.m_rcControl.left + 1;
                cellWidth = scaleInfo.m_xyDist;
                return;
            }
            chartSizeUsed = false;
        }

        /// <summary>
        /// Fits the visible window: 20 columns of 40 plus an 80-pixel label column in 500 pixels
        /// leave (880 - 500) / 40 = 9.5, so 10 columns are hidden and 10 shown. Offsets are kept
        /// within the new range. A second pass subtracts 8 pixels for each needed scroll bar; chart
        /// alignment instead takes the count and offset from the chart.
        /// </summary>
        private void ApplyScrollLayout(ScaleInfoBase scaleInfo, ref Rectangle rScale) {
            bool adjusted = false;
            int width = rScale.Width;
            int height = rScale.Height;
            while (true) {
                int rows = showHeader ? columnScroll.totalCount + 1 : columnScroll.totalCount;
                double hiddenColumns = ((double)(rowScroll.totalCount * cellWidth + columnScroll.headerSize) - (double)width) / cellWidth;
                double hiddenRows = ((double)(rows * rowHeight) - (double)height) / rowHeight;
                hiddenColumns = Math.Max(hiddenColumns, 0d);
                hiddenRows = Math.Max(hiddenRows, 0d);
                int hiddenColumnCount = (int)Math.Ceiling(hiddenColumns);
                rowScroll.offset = Math.Min(hiddenColumnCount, rowScroll.offset);
                rowScroll.visibleCount = rowScroll.totalCount - hiddenColumnCount;
                int hiddenRowCount = (int)Math.Ceiling(hiddenRows);
                columnScroll.offset = Math.Min(hiddenRowCount, columnScroll.offset);
                columnScroll.visibleCount = columnScroll.totalCount - hiddenRowCount;
                if (chartSizeUsed) {
                    if (isVertical) {
                        columnScroll.visibleCount = scaleInfo.m_nNumMark;
                        columnScroll.offset = scaleInfo.m_nScrollPos;
                    } else {
                        rowScroll.visibleCount = scaleInfo.m_nNumMark;
                        rowScroll.offset = scaleInfo.m_nScrollPos;
                    }
                    break;
                }
                if (adjusted) {
                    break;
                }
                adjusted = true;
                if (CanScrollRows()) {
                    height -= 8;
                }
                if (CanScrollColumns()) {
                    width -= 8;
                }
            }
            columnScroll.visibleCount = Math.Max(1, columnScroll.visibleCount);
            rowScroll.visibleCount = Math.Max(1, rowScroll.visibleCount);
            // Spread layout widens cells to fill the width: (500 - 80 - 1) / 10 = 41 pixels per
            // cell, with 9 pixels left in remainder.
            if (!chartSizeUsed && contentLayout == ContentLayout.Spread) {
                cellWidth = Math.Max(cellWidth, (width - columnScroll.headerSize - 1) / rowScroll.visibleCount);
                remainder = (width - columnScroll.headerSize - 1) % rowScroll.visibleCount;
            }
            SetContentBounds(rScale);
            if (CanScrollRows()) {
                rowScroll.CreateScrollBar(this, plotArea.Width, EmbeddedScrollBar.Flags.Horz | EmbeddedScrollBar.Flags.DrawBox);
            }
            if (CanScrollColumns()) {
                columnScroll.CreateScrollBar(this, plotArea.Height, EmbeddedScrollBar.Flags.DrawBox | EmbeddedScrollBar.Flags.Top2Bottom);
            }
        }

        /// <summary>
        /// Also called at every paint with the actual client rectangle, so plotArea follows the
        /// current window size.
        /// </summary>
        private void SetContentBounds(Rectangle bounds) {
            contentBounds = plotArea = bounds;
            if (showHeader) {
                plotArea.Y += rowHeight;
            }
            plotArea.Height = columnScroll.visibleCount * rowHeight;
            plotArea.X += columnScroll.headerSize;
            plotArea.Width = rowScroll.visibleCount * cellWidth + remainder;
        }

        /// <summary>
        /// Series items always come from the processed data, even when the grid shows raw data;
        /// point items come from the global X axis.
        /// </summary>
        private ILegendItemCollection GetLegendItems(bool series) {
            if (series) {
                return ambient.ScaleInfo.m_data.GetSeriesAttributes();
            }
            return ambient.GlobalAttributes.axisX;
        }

        private bool IsSeriesShown(int index) {
            return showHiddenSeries || ambient.IsSeriesVisible(index);
        }

        /// <summary>
        /// Exchanges only gaps, total counts and label items; offsets, visible counts, hover
        /// indices and scroll bars stay with the screen axis they belong to.
        /// </summary>
        private void SwapScrollStates() {
            LayoutHelper.SwapInts(ref rowScroll.gap, ref columnScroll.gap);
            LayoutHelper.SwapInts(ref rowScroll.totalCount, ref columnScroll.totalCount);
            ILegendItemCollection items = columnScroll.labelItems;
            columnScroll.labelItems = rowScroll.labelItems;
            rowScroll.labelItems = items;
        }

        internal bool UseChartSize {
            get {
                return chartSizeUsed;
            }
        }

        private void UpdateCompact() {
            Compact = contentLayout != ContentLayout.Spread;
        }

        protected override DockBorder DefaultDockBorder {
            get {
                return DockBorder.Flat;
            }
        }

        protected override DockArea DefaultDock {
            get {
                return DockArea.Bottom;
            }
        }

        public override string ToString() {
            return "Data Grid";
        }

        /// <summary>
        /// Setting the font recalculates the frame layout, because row height and cell widths
        /// depend on it.
        /// </summary>
        [Browsable(false)]
        public Font Font {
            get {
                return ambientFont.Get(ambient);
            }
            set {
                ambientFont.Set(value);
                RecalcFrameLayout(true);
            }
        }

        /// <summary>
        /// Color setters only repaint, since colors do not change sizes.
        /// </summary>
        [EldevexDescription("DataGrid.BackColorData")]
        [NotifyParentProperty(true)]
        public Color BackColorData {
            get {
                return backColorDataAmbient.Get(ambient);
            }
            set {
                backColorDataAmbient.Set(value);
                Repaint();
            }
        }

        [NotifyParentProperty(true)]
        [EldevexDescription("DataGrid.TextColorData")]
        public Color TextColorData {
            get {
                return textColorDataAmbient.Get(ambient);
            }
            set {
                textColorDataAmbient.Set(value);
                Repaint();
            }
        }

        [NotifyParentProperty(true)]
        [EldevexDescription("DataGrid.BackColorDataAlternate")]
        public Color BackColorDataAlternate {
            get {
                return backColorDataAlternateAmbient.Get(ambient);
            }
            set {
                backColorDataAlternateAmbient.Set(value);
                Repaint();
            }
        }

        [NotifyParentProperty(true)]
        [EldevexDescription("DataGrid.TextColorDataAlternate")]
        public Color TextColorDataAlternate {
            get {
                return textColorDataAlternateAmbient.Get(ambient);
            }
            set {
                textColorDataAlternateAmbient.Set(value);
                Repaint();
            }
        }

        [NotifyParentProperty(true)]
        [EldevexDescription("DataGrid.BackColorHeader")]
        public Color BackColorHeader {
            get {
                return backColorHeaderAmbient.Get(ambient);
            }
            set {
                backColorHeaderAmbient.Set(value);
                Repaint();
            }
        }

        [NotifyParentProperty(true)]
        [EldevexDescription("DataGrid.TextColorHeader")]
        public Color TextColorHeader {
            get {
                return textColorHeaderAmbient.Get(ambient);
            }
            set {
                textColorHeaderAmbient.Set(value);
                Repaint();
            }
        }

        [NotifyParentProperty(true)]
        [EldevexDescription("DataGrid.VerticalGridColor")]
        public Color VerticalGridColor {
            get {
                return verticalGridColorAmbient.Get(ambient);
            }
            set {
                verticalGridColorAmbient.Set(value);
                Repaint();
            }
        }

        [NotifyParentProperty(true)]
        [EldevexDescription("DataGrid.HorizontalGridColor")]
        public Color HorizontalGridColor {
            get {
                return horizontalGridColorAmbient.Get(ambient);
            }
            set {
                horizontalGridColorAmbient.Set(value);
                Repaint();
            }
        }

        /// <summary>
        /// Also toggles the Compact flag and forces a re-layout, since Spread stretches cells to
        /// the available width.
        /// </summary>
        [NotifyParentProperty(true)]
        [DefaultValue(ContentLayout.Spread)]
        [EldevexDescription("DataGrid.ContentLayout")]
        public ContentLayout ContentLayout {
            get {
                return contentLayout;
            }
            set {
                contentLayout = value;
                UpdateCompact();
                needsRefresh = true;
                Repaint();
            }
        }

        [NotifyParentProperty(true)]
        [EldevexDescription("DataGrid.Interlaced")]
        [DefaultValue(Interlaced.None)]
        public Interlaced Interlaced {
            get {
                return interlaced;
            }
            set {
                interlaced = value;
                Repaint();
            }
        }

        [DefaultValue(true)]
        [EldevexDescription("DataGrid.ShowMarkers")]
        [NotifyParentProperty(true)]
        public bool ShowMarkers {
            get {
                return showMarkers;
            }
            set {
                showMarkers = value;
                needsRefresh = true;
                Repaint();
            }
        }

        [DefaultValue(true)]
        [NotifyParentProperty(true)]
        [EldevexDescription("DataGrid.ShowHeader")]
        public bool ShowHeader {
            get {
                return showHeader;
            }
            set {
                showHeader = value;
                RecalcFrameLayout(true);
            }
        }

        [EldevexDescription("DataGrid.ShowHiddenSeries")]
        [NotifyParentProperty(true)]
        [DefaultValue(false)]
        public bool ShowHiddenSeries {
            get {
                return showHiddenSeries;
            }
            set {
                showHiddenSeries = value;
                RecalcFrameLayout(true);
            }
        }

        /// <summary>
        /// Scroll offset of the axis that holds points: the first visible column, or the first row
        /// for vertical charts. Setting it resyncs that axis' scroll bar and repaints.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EldevexDescription("DataGrid.ScrollPosition")]
        [Browsable(false)]
        public int ScrollPosition {
            get {
                if (!isVertical) {
                    return rowScroll.offset;
                }
                return columnScroll.offset;
            }
            set {
                if (isVertical) {
                    columnScroll.offset = value;
                    columnScroll.SyncScrollBar();
                } else {
                    rowScroll.offset = value;
                    rowScroll.SyncScrollBar();
                }
                Repaint();
            }
        }

        /// <summary>
        /// Refreshes the host's scale info before reporting how many point positions lie outside
        /// the window on the scrolling axis.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EldevexDescription("DataGrid.ScrollSize")]
        public int ScrollSize {
            get {
                ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
                if (!isVertical) {
                    return rowScroll.totalCount - rowScroll.visibleCount;
                }
                return columnScroll.totalCount - columnScroll.visibleCount;
            }
        }

        /// <summary>
        /// Setting it only repaints; the new limit applies at the next BestSize query.
        /// </summary>
        [EldevexDescription("DataGrid.MaxSizePercentage")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public short MaxSizePercentage {
            get {
                return maxSizePercentage;
            }
            set {
                maxSizePercentage = value;
                Repaint();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EldevexDescription("DataGrid.HideXValues")]
        [Browsable(false)]
        public bool HideXValues {
            get {
                return hideXValues;
            }
            set {
                hideXValues = value;
                RecalcFrameLayout(true);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EldevexDescription("DataGrid.XValuesAsHeaders")]
        public bool XValuesAsHeaders {
            get {
                return xValuesAsHeaders;
            }
            set {
                xValuesAsHeaders = value;
                RecalcFrameLayout(true);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HighlightDataGridAttributes Highlight {
            get {
                return highlightAttributes;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool UseRawData {
            get {
                return useRawData;
            }
            set {
                useRawData = value;
                RecalcFrameLayout(true);
            }
        }

        /// <summary>
        /// Only checked when a double click would start editing; an editor already open stays open.
        /// </summary>
        [NotifyParentProperty(true)]
        [EldevexDescription("DataGrid.ReadOnly")]
        [DefaultValue(true)]
        public bool ReadOnly {
            get {
                return readOnly;
            }
            set {
                readOnly = value;
            }
        }

        /// <summary>
        /// Created on first access, bound to the current ambient.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CellAttributesCollection Cells {
            get {
                if (cells == null) {
                    cells = new CellAttributesCollection(ambient);
                }
                return cells;
            }
        }

        /// <summary>
        /// These WinForms designer hooks report a value for serialization only when it was set on
        /// the grid rather than inherited from the ambient.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFont() {
            return !ambientFont.IsFromAmbient;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBackColorData() {
            return !backColorDataAmbient.IsFromAmbient;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeTextColorData() {
            return !textColorDataAmbient.IsFromAmbient;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBackColorDataAlternate() {
            return !backColorDataAlternateAmbient.IsFromAmbient;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeTextColorDataAlternate() {
            return !textColorDataAlternateAmbient.IsFromAmbient;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBackColorHeader() {
            return !backColorHeaderAmbient.IsFromAmbient;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeTextColorHeader() {
            return !textColorHeaderAmbient.IsFromAmbient;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVerticalGridColor() {
            return !verticalGridColorAmbient.IsFromAmbient;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeHorizontalGridColor() {
            return !horizontalGridColorAmbient.IsFromAmbient;
        }

        /// <summary>
        /// Reacts to highlight changes. A global change only updates the mode; otherwise the
        /// resolver is asked which series and point to show. If none can be highlighted, the whole
        /// grid repaints. If the target lies outside the window, the view scrolls to it and
        /// repaints. Otherwise only its cell is invalidated, widened to the rest of the row or
        /// column for a whole series or point.
        /// </summary>
        void HighlightTarget.OnHighlight(object sender, HighlightEventArgs args) {
            HighlightModes mode = args.Mode;
            if ((mode & HighlightModes.GlobalChange) != 0) {
                highlightAttributes.SetMode(mode);
                return;
            }
            IHighlightResolver resolver = highlightAttributes.HighlightManager.Resolver;
            // During a transition, the resolver in the event args is used instead of the manager's
            // current one.
            if ((args.Mode & HighlightModes.Transition) != 0) {
                resolver = args.Resolver;
            }
            SeriesPointInfo info = new SeriesPointInfo();
            info.Series = -1;
            info.Point = -1;
            info.ForcePoint = true;
            Highlightable highlightable = resolver.CanHighlight(HighlightType.SeriesPoint, info);
            bool canHighlight;
            if (highlightable == Highlightable.No) {
                bool seriesOk = (resolver.CanHighlight(HighlightType.Series, info) & Highlightable.Unknown) == 0;
                bool pointOk = (resolver.CanHighlight(HighlightType.Point, info) & Highlightable.Unknown) == 0;
                canHighlight = pointOk || seriesOk;
            } else {
                canHighlight = (highlightable & Highlightable.Unknown) == 0;
            }

            bool updated = false;
            if (!canHighlight) {
                Repaint();
            } else {
                int row;
                int column;
                GetSeriesPointIndex(info.Series, info.Point, out row, out column);
                if (info.Series != -1 || info.Point != -1) {
                    int columnDelta = 0;
                    if (column != 0) {
                        columnDelta = ComputeScrollDelta(rowScroll.offset, rowScroll.visibleCount, rowScroll.totalCount, column);
                    }
                    int rowDelta = 0;
                    if (row != 0 || !showHeader) {
                        rowDelta = ComputeScrollDelta(columnScroll.offset, columnScroll.visibleCount, columnScroll.totalCount, row);
                    }
                    if (columnDelta != 0 || rowDelta != 0) {
                        rowScroll.offset += columnDelta;
                        rowScroll.SyncScrollBar();
                        columnScroll.offset += rowDelta;
                        columnScroll.SyncScrollBar();
                        Repaint();
                        return;
                    }
                }
                Rectangle rect = GetCellBounds(row, column);
                // A whole point or series spans the grid from its cell to the bar edge, and that
                // larger area is painted right away with Control.Update.
                if (info.Series == -1) {
                    if (isVertical) {
                        rect.Width = Width - rect.Left;
                    } else {
                        rect.Height = Height - rect.Top;
                    }
                    updated = true;
                } else if (info.Point == -1) {
                    if (isVertical) {
                        rect.Height = Height - rect.Top;
                    } else {
                        rect.Width = Width - rect.Left;
                    }
                    updated = true;
                }
                rect.X -= 1;
                rect.Width += 1;
                rect.Inflate(1, 1);
                // Paired rows double the area so both the X and Y rows of a series repaint.
                if (showSeriesLabels) {
                    if (isVertical) {
                        rect.Width *= 2;
                    } else {
                        rect.Height *= 2;
                    }
                }
                Repaint(rect);
            }
            if (updated) {
                Control.Update();
            }
        }

        /// <summary>
        /// Returns how far to move offset so a 1-based index becomes visible; an index counts as
        /// visible when offset &lt; index &lt;= offset + visible. Offset 0, visible 5, total 20,
        /// index 12: 12 - 5 = 7, plus 5 / 2 = 9, giving window 9..14. Offset 10, index 4: 4 - 10 -
        /// 1 = -7, minus 2 = -9, giving window 1..6. The result is kept within 0..total - visible.
        /// </summary>
        private static int ComputeScrollDelta(int offset, int visible, int total, int index) {
            int end = offset + visible;
            if ((index > offset || offset <= 0) && index <= end) {
                return 0;
            }
            int delta = index <= offset ? index - offset - 1 : index - end;
            if (index <= end) {
                delta -= visible / 2;
                if (delta + offset < 0) {
                    delta = -offset;
                }
            } else {
                delta += visible / 2;
                if (delta + offset + visible > total) {
                    delta = total - offset - visible;
                }
            }
            return delta;
        }

        /// <summary>
        /// Scroll, measurement and edit state of one screen axis. Being a mutable struct, it is
        /// only changed through the DataGrid fields or by reference; a local copy would not change
        /// the grid.
        /// </summary>
        internal struct CellMetrics {
            public int totalCount;
            public int offset;
            public int visibleCount;
            public int headerSize;
            public ILegendItemCollection labelItems;
            public int gap;
            public EmbeddedScrollBar scrollBar;
            public int hoverIndex;

            /// <summary>
            /// Reuses an existing bar, sets its position to the offset, and sizes the thumb to
            /// visibleCount / totalCount over a range of totalCount - visibleCount.
            /// </summary>
            public void CreateScrollBar(IScrollBarContainer container, int length, EmbeddedScrollBar.Flags flags) {
                if (scrollBar == null) {
                    scrollBar = new EmbeddedScrollBar(container);
                }
                scrollBar.Position = offset;
                scrollBar.Initialize(length, (double)visibleCount / (double)totalCount, totalCount - visibleCount, flags);
            }

            public void SyncScrollBar() {
                if (scrollBar != null) {
                    scrollBar.Position = offset;
                }
            }
        }

        /// <summary>
        /// Presents shared X values as labels, so header cells show and edit data.X directly.
        /// Reading formats the value or gives an empty string for hidden values; writing parses it,
        /// with empty text stored as NullValue. Unchanged or unparsable text is ignored, and a
        /// negative index is mapped to -(index + 1), so -1 becomes 0.
        /// </summary>
        [DefaultMember("Item")]
        private class AxisLabelCollection : ILabelCollection {
            private IData data;
            private ValueFormat valueFormat;

            public AxisLabelCollection(Axis axis, IData data) {
                valueFormat = axis.GetValueFormat();
                this.data = data;
            }

            string ILabelCollection.this[int index] {
                get {
                    double value = data.X[index];
                    if (!DataValues.IsHiddenValue(value)) {
                        return valueFormat.FormatNumber(value);
                    }
                    return string.Empty;
                }
                set {
                    if (index < 0) {
                        index = -(index + 1);
                    }
                    double newValue;
                    try {
                        double current = data.X[index];
                        if (string.IsNullOrEmpty(value)) {
                            newValue = NullValue;
                        } else {
                            newValue = valueFormat.Parse(value);
                        }
                        if (newValue == current) {
                            return;
                        }
                    } catch (FormatException) {
                        return;
                    }
                    data.X[index] = newValue;
                }
            }

            /// <summary>
            /// Every point counts as a label, so both counts equal the point count.
            /// </summary>
            int ILabelCollection.CountNotEmpty {
                get {
                    return data.Points;
                }
            }

            int ILabelCollection.Count {
                get {
                    return data.Points;
                }
            }

            bool ILabelCollection.IsEmpty {
                get {
                    return false;
                }
            }

            /// <summary>
            /// Reports no text size.
            /// </summary>
            public Size GetTextExtent(IGraphicsEx gx, Font font, bool multiline, out bool wrapped) {
                wrapped = false;
                return Size.Empty;
            }

            public void Clear() {
            }
        }
    }
}
