/*
 * An axis-settings tab for a chart settings dialog. Bind chooses the axis to edit and titles the
 * tab, the controls are built the first time the page becomes visible, and LoadValues copies the
 * axis state into them. While the user edits, the grid color and the label format are held in
 * fields (the format as a clone), so combo previews and scale text can be reformatted without
 * touching the axis. ReloadData writes the edits back onto the axis, parses the scale text boxes,
 * and asks the chart to repaint with flags gathered along the way. ReloadData reads the controls
 * and the cloned format directly, so CreateControls must have run first.
 */
namespace DravoTec.WinForms.Internal.UI 
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Resources;

    /// <summary>
    /// Default hooks for settings pages: Bind attaches the chart object, IsValid reports validity
    /// (true by default) and ReloadData applies edits; each does nothing unless overridden.
    /// </summary>
    internal class ChartTabPageBase : TabPage
    {
        public virtual void ReloadData(){}
        public virtual bool IsValid(){return true;}
        public virtual void Bind(object chartObject, IUIObject uiObject, SettingsDialog dialog){}
    }

    internal sealed class AxisEditorPage : ChartTabPageBase
    {
        /// <summary>
        /// Repaint flags passed to the chart on every apply; ClearScaleFlag is ORed in when the
        /// scale reverts to automatic, and NoRepaint adds nothing.
        /// </summary>
        private const RepaintFlags AxisRepaintFlags = (RepaintFlags)0x1F1020;
        private const RepaintFlags ClearScaleFlag = (RepaintFlags)0x200000;
        private const RepaintFlags NoRepaint = 0;

        private ResourceSet resources;
        private Chart chart;
        private IAmbient ambient;
        private Axis axis;

        private GroupBox gridlinesGroup;
        private Label tickmarkLabel, gridColorLabel, gridStyleLabel, gridWeightLabel;
        private CommandPickerControl gridColorPicker;
        private ComboBox tickmarkCombo, gridStyleCombo, gridWeightCombo;
        private CheckBox gridlinesCheck;

        private TextBox stepText;
        private Label stepLabel, minLabel;
        private TextBox minText;
        private Label maxLabel;
        private TextBox maxText;
        private Label decimalsLabel;
        private NumericUpDown decimalsUpDown;
        private Label formatLabel;
        private ComboBox formatCombo;
        private CheckBox interlacedCheck;
        private CheckBox twoLevelsCheck;
        private ComboBox labelAngleCombo;
        private Label labelAngleLabel;
        private CheckBox logCheck;
        private CommandPickerControl interlacedColorPicker;
        private GroupBox labelsGroup;
        private Label interlacedColorLabel;
        private GroupBox scaleGroup;

        /// <summary>
        /// Translucent highlight brush for selected owner-drawn combo items, created once in
        /// CreateControls and disposed with the handle.
        /// </summary>
        private Brush selectionBrush;
        /// <summary>
        /// Pending major-grid color; it drives the style and weight previews and is written to the
        /// axis only in ReloadData.
        /// </summary>
        private Color gridColor;
        /// <summary>
        /// Working copy of the axis label format, so format and decimals changes only reformat the
        /// text boxes until ReloadData copies them back.
        /// </summary>
        private ValueFormat labelsFormat;

        public AxisEditorPage(ResourceSet resourceSet)
        {
            resources = resourceSet;
        }


        /// <summary>
        /// Any uiObject that is not an Axis, null included, falls back to the chart's Y axis; the
        /// tab title comes from the string table under "YAxis" or "XAxis".
        /// </summary>
        public override void Bind(object chartObject, IUIObject uiObject, SettingsDialog dialog)
        {
            chart = (Chart)chartObject;
            ambient = chart;
            axis = uiObject as Axis;
            if(axis == null) axis = chart.AxisY;
            Text = ambient.GetStringFromTable( axis.YAxis ? "YAxis" : "XAxis");
        }
        public override bool IsValid(){return true;}

        protected override void OnVisibleChanged(EventArgs ev) 
        {
            if(Visible)
            {
                // Controls.Count is the guard, so later visibility changes neither rebuild the
                // controls nor reload values over the user's edits.
                if(Controls.Count == 0) CreateControls();
            }
        }

        protected override void OnHandleDestroyed(EventArgs e) 
        {
            base.OnHandleDestroyed (e);
			if( selectionBrush != null ) selectionBrush.Dispose();
        }

        private void CreateControls()
        {
            // Each control is created from resources by its name; the two color pickers are seeded
            // with the ARGB value of the axis's current major-grid and interlaced colors.
            ResourceLookup lookup = new ResourceLookup (resources,typeof (AxisEditorPage));
            CommandCollection commands = chart.Commands;
            SuspendLayout();

            tickmarkLabel = SettingsDialog.CreateLabel (lookup,"lbTickmark");
            gridColorLabel = SettingsDialog.CreateLabel (lookup,"lbGridColor");
            this.gridStyleLabel = SettingsDialog.CreateLabel (lookup,"lbGridStyle");
            this.gridWeightLabel = SettingsDialog.CreateLabel (lookup,"lbGridWeight");

            this.tickmarkCombo = SettingsDialog.CreateComboBox (lookup,"cbTickmark");
            gridColorPicker = SettingsDialog.CreateCommandPanel (lookup,"cbGridColor",commands,19,axis.Grids.Major.Color.ToArgb());
            this.gridStyleCombo = SettingsDialog.CreateComboBox (lookup,"cbGridStyle");
            this.gridWeightCombo = SettingsDialog.CreateComboBox (lookup,"cbGridWeight");
            this.gridlinesCheck = SettingsDialog.CreateCheckBox (lookup,"checkGridlines");
            this.interlacedCheck = SettingsDialog.CreateCheckBox (lookup,"checkInterlaced");
            this.interlacedColorLabel = SettingsDialog.CreateLabel (lookup,"lbInterlacedColor");
            this.interlacedColorPicker = SettingsDialog.CreateCommandPanel (lookup,"cbInterlacedColor",commands,19,axis.Grids.InterlacedColor.ToArgb());

            this.gridlinesGroup = SettingsDialog.CreateGroupBox (lookup,"groupGridlines",new Control[]{gridlinesCheck,tickmarkLabel,tickmarkCombo,gridColorLabel,gridColorPicker,gridStyleLabel,gridStyleCombo,gridWeightLabel,gridWeightCombo,interlacedCheck,interlacedColorLabel,interlacedColorPicker});

            this.stepLabel = SettingsDialog.CreateLabel (lookup,"lbStep");
            minLabel = SettingsDialog.CreateLabel (lookup,"lbMin");
            this.maxLabel = SettingsDialog.CreateLabel (lookup,"lbMax");
            formatLabel = SettingsDialog.CreateLabel (lookup,"lbFormat");
            decimalsLabel = SettingsDialog.CreateLabel (lookup,"lbDecimals");

            stepText = SettingsDialog.CreateTextBox (lookup,"textStep");
            minText = SettingsDialog.CreateTextBox (lookup,"textMin");
            this.maxText = SettingsDialog.CreateTextBox (lookup,"textMax");
            this.decimalsUpDown = SettingsDialog.CreateNumericUpDown (lookup,"udDecimals");

            this.formatCombo = SettingsDialog.CreateComboBox (lookup,"cbFormat");
            this.logCheck = SettingsDialog.CreateCheckBox (lookup,"checkLog");

            this.scaleGroup = SettingsDialog.CreateGroupBox (lookup,"groupScale",new Control[]{stepLabel,stepText,minLabel,minText,maxLabel,maxText,decimalsLabel,decimalsUpDown,formatLabel,formatCombo,logCheck});
            
            this.twoLevelsCheck = SettingsDialog.CreateCheckBox (lookup,"check2Levels");
            this.labelAngleCombo = SettingsDialog.CreateComboBox (lookup,"cbLabelAngle");
            this.labelAngleLabel = SettingsDialog.CreateLabel (lookup,"lbLabelAngle");
            
            this.labelsGroup = SettingsDialog.CreateGroupBox (lookup,"groupLabels",new Control[]{twoLevelsCheck,labelAngleLabel,labelAngleCombo});

            AdornmentPainter.FillWithEnumValues(gridStyleCombo,typeof(DashStyle));
            // The last DashStyle (Custom, which needs a user dash pattern) is dropped so list
            // indexes equal the remaining DashStyle values, as ReloadData and the style preview
            // cast indexes directly.
            gridStyleCombo.Items.RemoveAt(gridStyleCombo.Items.Count-1);
            // Weights 1 to 5 put width w at index w-1: LoadValues subtracts 1 and ReloadData adds
            // 1, so width 3 sits at index 2.
            AdornmentPainter.FillWithNumbers(gridWeightCombo,1,5);
            AdornmentPainter.FillWithEnumValues(tickmarkCombo,typeof(TickMark));
            // Three angle entries; indexes 0, 1 and 2 stand for 0, 90 and 45 degrees in LoadValues
            // and ReloadData.
            AdornmentPainter.FillFromStringTable(labelAngleCombo,(IAmbient)chart,"Label{0}",3);

            gridStyleCombo.DrawMode = gridWeightCombo.DrawMode = formatCombo.DrawMode = labelAngleCombo.DrawMode = tickmarkCombo.DrawMode = DrawMode.OwnerDrawFixed;
            gridStyleCombo.DrawItem += new DrawItemEventHandler(OnDrawStyleItem);
            gridWeightCombo.DrawItem += new DrawItemEventHandler(this.OnDrawWeightItem);
            formatCombo.DrawItem += new DrawItemEventHandler(this.OnDrawFormatItem);
            // LoadValues unhooks this handler while it sets the initial index, so loading does not
            // trigger ChangeFormat.
            formatCombo.SelectedIndexChanged += new EventHandler(this.OnFormatChanged);
            labelAngleCombo.DrawItem += new DrawItemEventHandler(this.OnDrawAngleItem);
            tickmarkCombo.DrawItem += new DrawItemEventHandler(this.OnDrawTickmarkItem);

            gridColorPicker.SelectionChanged += new EventHandler(this.OnGridColorChanged);

            interlacedCheck.CheckedChanged += new EventHandler(this.OnInterlacedChanged);
            decimalsUpDown.ValueChanged += new EventHandler(this.OnDecimalsChanged);

            if(selectionBrush == null)
            {
                Color highlight = SystemColors.Highlight;
                // Alpha 64 of 255 gives the highlight color at about a quarter opacity.
                selectionBrush = new SolidBrush(Color.FromArgb(64,highlight.R,highlight.G,highlight.B));
            }

            Controls.AddRange(new Control[]{gridlinesGroup,scaleGroup,labelsGroup});

            // Runs after the handlers are attached, so setting the interlaced check and the
            // decimals value fires their handlers during loading.
            LoadValues();
            ResumeLayout(false);
        }

        public override void ReloadData()
        {
            // Colors are assigned only when they differ from the axis's current values.
            if(gridColor != axis.Grids.Major.Color) axis.Grids.Major.Color = gridColor;

            int color = interlacedColorPicker.SelectedId;
            // A SelectedId of 0 or more is a palette entry: its RGB is combined with the existing
            // interlaced alpha; otherwise ItemIndex is read as a full ARGB value.
            Color interlacedColor = color >= 0 ? Color.FromArgb(axis.Grids.InterlacedColor.A,ambient.GetPaletteColor (color)) : Color.FromArgb(interlacedColorPicker.ItemIndex);
            
            if(interlacedColor != axis.Grids.InterlacedColor) axis.Grids.InterlacedColor = interlacedColor;

            GridLine gridLine = axis.Grids.Major;

            // Combo indexes are cast straight to enum values and back, which depends on the lists
            // being filled in enum order.
            gridLine.TickMark = (TickMark)tickmarkCombo.SelectedIndex;
            gridLine.Style = (DashStyle)gridStyleCombo.SelectedIndex;
            gridLine.Width = (short)(gridWeightCombo.SelectedIndex+1);
            gridLine.Visible = gridlinesCheck.Checked;
            axis.Grids.Interlaced = interlacedCheck.Checked;
            axis.Staggered = twoLevelsCheck.Checked;

            // The decimals and format are copied into the axis's own ValueFormat instead of
            // replacing that object.
            ValueFormat vf = axis.LabelsFormat;
            vf.Decimals = labelsFormat.Decimals;
            vf.Format = labelsFormat.Format;

            RepaintFlags flags = AxisRepaintFlags;
            // ApplyScale adds ClearScaleFlag when it switches the axis back to automatic scaling.
            flags |= ApplyScale ();

            // Indeterminate means a log base other than 0 or 10 was loaded; it leaves LogBase
            // untouched, while checked sets 10 and unchecked sets 0.
            if(logCheck.CheckState != CheckState.Indeterminate) axis.LogBase = logCheck.CheckState == CheckState.Checked ? 10 : 0;

            int angle = labelAngleCombo.SelectedIndex;
            // Inverse of LoadValues: a loaded angle of 30 shows as index 2 and is saved back as
            // 45.
            axis.LabelAngle = (short)(angle == 1 ? 90 : (angle == 0 ? 0 : 45));

            chart.ApplyRepaintFlags (flags);
        }

        private void LoadValues()
        {
            GridLine gridLine = axis.Grids.Major;

            gridColor = gridLine.Color;
            tickmarkCombo.SelectedIndex = (int)gridLine.TickMark;
            gridStyleCombo.SelectedIndex = (int)gridLine.Style;
            gridWeightCombo.SelectedIndex = gridLine.Width-1;
            gridlinesCheck.Checked = gridLine.Visible;

            interlacedCheck.Checked = axis.Grids.Interlaced;
            twoLevelsCheck.Checked = axis.Staggered;

            // Taken before the decimals control is set, because OnDecimalsChanged reads and
            // reformats with this clone.
            labelsFormat = axis.LabelsFormat.Clone ();

            ValueFormat vf = axis.LabelsFormat;
            bool isDate = vf.IsDateTime;
            // Date formats list the values 5 to 8 and other formats 0 to 4, so a date format f
            // sits at index f-5; format 7, for example, is index 2.
            if(isDate) AdornmentPainter.FillWithNumbers(formatCombo,5,8); 
            else AdornmentPainter.FillWithNumbers(formatCombo,0,4);

            formatCombo.SelectedIndexChanged -= new EventHandler(this.OnFormatChanged);

            formatCombo.SelectedIndex = (int)( isDate ? (AxisFormat)( (int)vf.Format-5 ) : vf.Format);

            formatCombo.SelectedIndexChanged += new EventHandler(this.OnFormatChanged);

            ShowScale ();

            // Decimals apply only to non-date formats.
            decimalsUpDown.Enabled = !isDate;
            decimalsUpDown.Value = vf.Decimals;

            logCheck.Enabled = chart.IsChangeAllowed (AllowChanges.LogarithmicScale);
            // LogBase 0 shows unchecked, 10 checked, anything else indeterminate; three-state
            // cycling is enabled only in that last case so the odd base can be kept.
            this.logCheck.CheckState =(CheckState)(axis.LogBase == 0 ? 0 : (axis.LogBase == 10 ? 1 : 2));
            this.logCheck.ThreeState = this.logCheck.CheckState == CheckState.Indeterminate;

            int angle = axis.LabelAngle;
            labelAngleCombo.SelectedIndex = angle == 90 ? 1 : (angle == 0 ? 0 : 2);

            // Step, min and max boxes are enabled only when the chart allows the matching change.
            stepText.Enabled = chart.IsChangeAllowed (AllowChanges.AxisStep);
            bool scaleAllowed = chart.IsChangeAllowed (AllowChanges.AxisScale);
            minText.Enabled = scaleAllowed;
            maxText.Enabled = scaleAllowed;

            UpdateInterlacedState ();
        }

        private RepaintFlags ApplyScale()
        {
            // MaxValue and MinValue mark min and max as not entered; ParseScale leaves them
            // unchanged for empty, "Auto" or unparsable text.
            double min=double.MaxValue,max=double.MinValue,step=0;

            ParseScale (ref min,ref max,ref step);
            if(step != double.MaxValue) axis.Step = step;
            // An explicit range needs both ends; otherwise an axis that is not yet automatic is
            // switched to AutoScale, and one that already is stays unchanged.
            if(min != double.MaxValue && max != double.MinValue)
            {
                axis.Min = min;
                axis.Max = max;
            }
            else if(!axis.AutoScale)
            {
                axis.AutoScale = true;
                return ClearScaleFlag;
            }

            return NoRepaint;
        }

        private void ParseScale(ref double min, ref double max, ref double step)
        {
            // Empty text or the localized "Auto" word, compared case-insensitively in the label
            // culture, means automatic; such a step becomes 0.
            string auto = ambient.GetStringFromTable("Auto");
            double scaleUnit = axis.ScaleUnit;

            try
            {
                string stepString = stepText.Text;
                if(stepString.Length>0 && string.Compare (stepString,auto,true,labelsFormat.Culture) != 0)
                {
                    // Entered values are multiplied by ScaleUnit, the inverse of FormatScaleValue:
                    // with ScaleUnit 1000, "5" gives 5000. Time steps parse as a TimeSpan in days
                    // ("06:00:00" gives 0.25) and date steps as an integer.
                    if(!labelsFormat.IsDateTime) step = labelsFormat.Parse (stepString)*scaleUnit;
                    else if(labelsFormat.IsTime) step = System.TimeSpan.Parse (stepString).TotalDays *scaleUnit;
                    else step = int.Parse(stepString, labelsFormat.Culture)*scaleUnit;
                }
                else step = 0;
            }
            catch(System.FormatException){}

            {
                try
                {
                    string minString = minText.Text;
                    if(minString.Length>0 && string.Compare (minString,auto,true,labelsFormat.Culture) != 0)
                    {
                        min = labelsFormat.Parse (minString) * scaleUnit;
                    }
                }
                catch(System.FormatException){}
            }
            {
                try
                {
                    string maxString = maxText.Text;
                    if(maxString.Length>0 && string.Compare (maxString,auto,true,labelsFormat.Culture) != 0)
                    {
                        max = labelsFormat.Parse(maxString)*scaleUnit;
                    }
                }
                catch(System.FormatException){}
            }
        }

        private void ShowScale()
        {
            double min,max;
            bool autoScale = axis.AutoScale;
            // An automatic axis passes the sentinels, so both boxes show "Auto".
            min = autoScale ? double.MaxValue : axis.Min;
            max = autoScale ? double.MinValue : axis.Max;

            DisplayScale (min,max,axis.Step);
        }

        private void DisplayScale(double min, double max,double step)
        {
            if(labelsFormat.IsDateTime)
            {
                // A step of 0 or less shows "Auto"; the null format is never used because the auto
                // branch returns first.
                if(step <= 0) stepText.Text = FormatScaleValue(0,true,null);
                else if(labelsFormat.IsTime) stepText.Text = new TimeSpan((long)(step*24*3600*1000*10000)).ToString ();
                else
                {
                    int istep = (int)step;
                    stepText.Text = istep.ToString(chart.Culture);
                }
            }
            else
            {
                // A non-positive step shows "Auto"; otherwise the absolute value is formatted.
                stepText.Text = FormatScaleValue(Math.Abs(step),step <= 0,labelsFormat);
            }

            minText.Text = FormatScaleValue(min,min == double.MaxValue,labelsFormat);
            maxText.Text = FormatScaleValue(max,max == double.MinValue,labelsFormat);
        }

        private void ChangeFormat(AxisFormat format)
        {
            double min=double.MaxValue,max=double.MinValue,step=0;

            // Text is parsed with the old format before the new one is set, so entered values
            // survive the change and are redisplayed in the new format.
            ParseScale (ref min,ref max,ref step);
            labelsFormat.Format = format;
            DisplayScale (min,max,step);
        }

        private void UpdateInterlacedState()
        {
            interlacedColorPicker.Enabled = interlacedCheck.Checked;
        }

        private string FormatScaleValue(double value,bool isAuto, ValueFormat format)
        {
            // Values are divided by ScaleUnit for display; format is not used when isAuto is true.
            return isAuto ? ambient.GetStringFromTable("Auto") : format.FormatWithDefaultPattern (value/axis.ScaleUnit);
        }

        private void DrawItemBackground(object sender,DrawItemEventArgs e)
        {
            // Disabled combos get the control color, selected items the translucent highlight, and
            // other items the window color.
            e.Graphics.FillRectangle ( ((Control)sender).Enabled ? ( (e.State & DrawItemState.Selected) > 0 ? selectionBrush : SystemBrushes.Window ) : SystemBrushes.Control,e.Bounds);
        }

        private void OnDrawStyleItem(object sender, DrawItemEventArgs e)
        {
            DrawItemBackground (sender,e);
            if (e.Index < 0)
                return;
            // Previews use the pending grid color; the item index is the DashStyle, drawn as a
            // 2-pixel line across the item's vertical middle.
            Pen pen = new Pen(gridColor,2);
            pen.DashStyle = (DashStyle)e.Index;

            int y = (e.Bounds.Y+e.Bounds.Bottom)/2;
            e.Graphics.DrawLine(pen,e.Bounds.X+2,y,e.Bounds.Right-2,y);
            pen.Dispose();
        }

        private void OnDrawWeightItem(object sender, DrawItemEventArgs e)
        {
            DrawItemBackground (sender,e);
            // Item index i previews a line i+1 pixels wide, matching the weight list.
            Pen pen = new Pen(gridColor,e.Index+1);

            int y = (e.Bounds.Y+e.Bounds.Bottom)/2;
            e.Graphics.DrawLine(pen,e.Bounds.X+2,y,e.Bounds.Right-2,y);
            pen.Dispose();
        }

        private void OnGridColorChanged(object sender, EventArgs e)
        {
            int index = gridColorPicker.SelectedId;
            // Same palette-or-ARGB rule as the interlaced color in ReloadData, keeping the current
            // alpha; both preview combos are then redrawn in the new color.
            gridColor = index >= 0 ? Color.FromArgb(gridColor.A,ambient.GetPaletteColor (index)) : Color.FromArgb (gridColorPicker.ItemIndex);
            gridWeightCombo.Invalidate();
            gridStyleCombo.Invalidate();
        }

        private void OnDrawFormatItem(object sender, DrawItemEventArgs e)
        {
            DrawItemBackground (sender,e);
            if(e.Index < 0) return;

            StringFormat center = new StringFormat ();
            center.LineAlignment = StringAlignment.Center;

            // The item's format name is the string table key for the displayed text.
            AxisFormat format = (AxisFormat)formatCombo.Items[e.Index];
            e.Graphics.DrawString(ambient.GetStringFromTable(format.ToString()),e.Font,SystemBrushes.WindowText,(RectangleF)e.Bounds,center);
        }

        private void OnDrawAngleItem(object sender, DrawItemEventArgs e)
        {
            DrawItemBackground (sender,e);

            StringFormat center = new StringFormat ();
            center.LineAlignment = StringAlignment.Center;

            e.Graphics.DrawString(labelAngleCombo.Items[e.Index].ToString(),e.Font,SystemBrushes.WindowText,(RectangleF)e.Bounds,center);
        }

        private void OnDrawTickmarkItem(object sender, DrawItemEventArgs e)
        {
            DrawItemBackground (sender,e);

            StringFormat center = new StringFormat ();
            center.LineAlignment = StringAlignment.Center;

            // The item text, an enum name, is looked up in the string table for display.
            e.Graphics.DrawString(ambient.GetStringFromTable(tickmarkCombo.Items[e.Index].ToString()),e.Font,SystemBrushes.WindowText,(RectangleF)e.Bounds,center);
        }

        private void OnInterlacedChanged(object sender, EventArgs e)
        {
            UpdateInterlacedState ();
        }

        private void OnDecimalsChanged(object sender, EventArgs e)
        {
            // The new decimals go into the working format, then the scale text is reparsed and
            // redisplayed with them.
            labelsFormat.Decimals = Convert.ToInt16(decimalsUpDown.Value,chart.Culture);
            ChangeFormat (labelsFormat.Format);
        }

        private void OnFormatChanged(object sender, EventArgs e)
        {
            // Passes the selected item's format value, so ChangeFormat reformats the scale boxes.
            ChangeFormat ((AxisFormat)formatCombo.Items[formatCombo.SelectedIndex]);
        }
    }
}
