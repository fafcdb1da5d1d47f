namespace DravoTec.WinForms.Internal.UI 
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Resources;

    internal class ChartTabPageBase : TabPage
    {
        public virtual void ReloadData(){}
        public virtual bool IsValid(){return true;}
        public virtual void Bind(object A_0, IUIObject A_1, SettingsDialog A_2){}
    }

    internal sealed class AxisEditorPage : ChartTabPageBase
    {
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

        private Brush selectionBrush;
        private Color gridColor;
        private ValueFormat labelsFormat;

        public AxisEditorPage(ResourceSet A_0)
        {
            resources = A_0;
        }


        public override void Bind(object A_0, IUIObject A_1, SettingsDialog A_2)
        {
            chart = (Chart)A_0;
            ambient = chart;
            axis = A_1 as Axis;
            if(axis == null) axis = chart.AxisY;
            Text = ambient.GetStringFromTable( axis.YAxis ? "YAxis" : "XAxis");
        }
        public override bool IsValid(){return true;}

        protected override void OnVisibleChanged(EventArgs ev) 
        {
            if(Visible)
            {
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
            gridStyleCombo.Items.RemoveAt(gridStyleCombo.Items.Count-1);
            AdornmentPainter.FillWithNumbers(gridWeightCombo,1,5);
            AdornmentPainter.FillWithEnumValues(tickmarkCombo,typeof(TickMark));
            AdornmentPainter.FillFromStringTable(labelAngleCombo,(IAmbient)chart,"Label{0}",3);

            gridStyleCombo.DrawMode = gridWeightCombo.DrawMode = formatCombo.DrawMode = labelAngleCombo.DrawMode = tickmarkCombo.DrawMode = DrawMode.OwnerDrawFixed;
            gridStyleCombo.DrawItem += new DrawItemEventHandler(OnDrawStyleItem);
            gridWeightCombo.DrawItem += new DrawItemEventHandler(this.OnDrawWeightItem);
            formatCombo.DrawItem += new DrawItemEventHandler(this.OnDrawFormatItem);
            formatCombo.SelectedIndexChanged += new EventHandler(this.OnFormatChanged);
            labelAngleCombo.DrawItem += new DrawItemEventHandler(this.OnDrawAngleItem);
            tickmarkCombo.DrawItem += new DrawItemEventHandler(this.OnDrawTickmarkItem);

            gridColorPicker.SelectionChanged += new EventHandler(this.OnGridColorChanged);

            interlacedCheck.CheckedChanged += new EventHandler(this.OnInterlacedChanged);
            decimalsUpDown.ValueChanged += new EventHandler(this.OnDecimalsChanged);

            if(selectionBrush == null)
            {
                Color highlight = SystemColors.Highlight;
                selectionBrush = new SolidBrush(Color.FromArgb(64,highlight.R,highlight.G,highlight.B));
            }

            Controls.AddRange(new Control[]{gridlinesGroup,scaleGroup,labelsGroup});

            LoadValues();
            ResumeLayout(false);
        }

        public override void ReloadData()
        {
            if(gridColor != axis.Grids.Major.Color) axis.Grids.Major.Color = gridColor;

            int color = interlacedColorPicker.SelectedId;
            Color c = color >= 0 ? Color.FromArgb(((Color)axis.Grids.InterlacedColor).A,ambient.GetPaletteColor (color)) : Color.FromArgb(interlacedColorPicker.ItemIndex);
            
            if(c != axis.Grids.InterlacedColor) axis.Grids.InterlacedColor = c;

            GridLine p = axis.Grids.Major;

            p.TickMark = (TickMark)tickmarkCombo.SelectedIndex;
            p.Style = (DashStyle)gridStyleCombo.SelectedIndex;
            p.Width = (short)(gridWeightCombo.SelectedIndex+1);
            p.Visible = gridlinesCheck.Checked;
            axis.Grids.Interlaced = interlacedCheck.Checked;
            axis.Staggered = twoLevelsCheck.Checked;

            ValueFormat vf = axis.LabelsFormat;
            vf.Decimals = labelsFormat.Decimals;
            vf.Format = labelsFormat.Format;

            RepaintFlags flags = AxisRepaintFlags;
            flags |= ApplyScale ();

            if(logCheck.CheckState != CheckState.Indeterminate) axis.LogBase = logCheck.CheckState == CheckState.Checked ? 10 : 0;

            int angle = labelAngleCombo.SelectedIndex;
            axis.LabelAngle = (short)(angle == 1 ? 90 : (angle == 0 ? 0 : 45));

            chart.ApplyRepaintFlags (flags);
        }

        private void LoadValues()
        {
            GridLine p = axis.Grids.Major;

            gridColor = p.Color;
            tickmarkCombo.SelectedIndex = (int)p.TickMark;
            gridStyleCombo.SelectedIndex = (int)p.Style;
            gridWeightCombo.SelectedIndex = p.Width-1;
            gridlinesCheck.Checked = p.Visible;

            interlacedCheck.Checked = axis.Grids.Interlaced;
            twoLevelsCheck.Checked = axis.Staggered;

            labelsFormat = axis.LabelsFormat.Clone ();

            ValueFormat vf = axis.LabelsFormat;
            bool isDate = vf.IsDateTime;
            if(isDate) AdornmentPainter.FillWithNumbers(formatCombo,5,8); 
            else AdornmentPainter.FillWithNumbers(formatCombo,0,4);

            formatCombo.SelectedIndexChanged -= new EventHandler(this.OnFormatChanged);

            formatCombo.SelectedIndex = (int)( isDate ? (AxisFormat)( (int)vf.Format-5 ) : vf.Format);

            formatCombo.SelectedIndexChanged += new EventHandler(this.OnFormatChanged);

            ShowScale ();

            decimalsUpDown.Enabled = !isDate;
            decimalsUpDown.Value = vf.Decimals;

            logCheck.Enabled = chart.IsChangeAllowed (AllowChanges.LogarithmicScale);
            this.logCheck.CheckState =(CheckState)(axis.LogBase == 0 ? 0 : (axis.LogBase == 10 ? 1 : 2));
            this.logCheck.ThreeState = this.logCheck.CheckState == CheckState.Indeterminate;

            int angle = axis.LabelAngle;
            labelAngleCombo.SelectedIndex = angle == 90 ? 1 : (angle == 0 ? 0 : 2);

            stepText.Enabled = chart.IsChangeAllowed (AllowChanges.AxisStep);
            bool scaleAllowed = chart.IsChangeAllowed (AllowChanges.AxisScale);
            minText.Enabled = scaleAllowed;
            maxText.Enabled = scaleAllowed;

            UpdateInterlacedState ();
        }

        private RepaintFlags ApplyScale()
        {
            double min=double.MaxValue,max=double.MinValue,step=0;

            ParseScale (ref min,ref max,ref step);
            if(step != double.MaxValue) axis.Step = step;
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
            string auto = ambient.GetStringFromTable("Auto");
            double cs = axis.ScaleUnit;

            try
            {
                string step2 = stepText.Text;
                if(step2.Length>0 && string.Compare (step2,auto,true,labelsFormat.Culture) != 0)
                {
                    if(!labelsFormat.IsDateTime) step = labelsFormat.Parse (step2)*cs;
                    else if(labelsFormat.IsTime) step = System.TimeSpan.Parse (step2).TotalDays *cs;
                    else step = int.Parse(step2, labelsFormat.Culture)*cs;
                }
                else step = 0;
            }
            catch(System.FormatException){}

            {
                try
                {
                    string min2 = minText.Text;
                    if(min2.Length>0 && string.Compare (min2,auto,true,labelsFormat.Culture) != 0)
                    {
                        min = labelsFormat.Parse (min2) * cs;
                    }
                }
                catch(System.FormatException){}
            }
            {
                try
                {
                    string max2 = maxText.Text;
                    if(max2.Length>0 && string.Compare (max2,auto,true,labelsFormat.Culture) != 0)
                    {
                        max = labelsFormat.Parse(max2)*cs;
                    }
                }
                catch(System.FormatException){}
            }
        }

        private void ShowScale()
        {
            double min,max;
            bool at = axis.AutoScale;
            min = at ? double.MaxValue : axis.Min;
            max = at ? double.MinValue : axis.Max;

            DisplayScale (min,max,axis.Step);
        }

        private void DisplayScale(double min, double max,double step)
        {
            if(labelsFormat.IsDateTime)
            {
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
                stepText.Text = FormatScaleValue(Math.Abs(step),step <= 0,labelsFormat);
            }

            minText.Text = FormatScaleValue(min,min == double.MaxValue,labelsFormat);
            maxText.Text = FormatScaleValue(max,max == double.MinValue,labelsFormat);
        }

        private void ChangeFormat(AxisFormat A_0)
        {
            double min=double.MaxValue,max=double.MinValue,step=0;

            ParseScale (ref min,ref max,ref step);
            labelsFormat.Format = A_0;
            DisplayScale (min,max,step);
        }

        private void UpdateInterlacedState()
        {
            interlacedColorPicker.Enabled = interlacedCheck.Checked;
        }

        private string FormatScaleValue(double A_0,bool A_1, ValueFormat A_2)
        {
            return A_1 ? ambient.GetStringFromTable("Auto") : A_2.FormatWithDefaultPattern (A_0/axis.ScaleUnit);
        }

        private void DrawItemBackground(object A_0,DrawItemEventArgs A_1)
        {
            A_1.Graphics.FillRectangle ( ((Control)A_0).Enabled ? ( (A_1.State & DrawItemState.Selected) > 0 ? selectionBrush : SystemBrushes.Window ) : SystemBrushes.Control,(Rectangle)A_1.Bounds);
        }

        private void OnDrawStyleItem(object A_0, DrawItemEventArgs A_1)
        {
            DrawItemBackground (A_0,A_1);
            if (A_1.Index < 0)
                return;
            Pen p = new Pen(gridColor,2);
            p.DashStyle = (DashStyle)A_1.Index;

            int y = (A_1.Bounds.Y+A_1.Bounds.Bottom)/2;
            A_1.Graphics.DrawLine(p,A_1.Bounds.X+2,y,A_1.Bounds.Right-2,y);
            p.Dispose();
        }

        private void OnDrawWeightItem(object A_0, DrawItemEventArgs A_1)
        {
            DrawItemBackground (A_0,A_1);
            Pen p = new Pen(gridColor,A_1.Index+1);

            int y = (A_1.Bounds.Y+A_1.Bounds.Bottom)/2;
            A_1.Graphics.DrawLine(p,A_1.Bounds.X+2,y,A_1.Bounds.Right-2,y);
            p.Dispose();
        }

        private void OnGridColorChanged(object A_0, EventArgs A_1)
        {
            int index = gridColorPicker.SelectedId;
            gridColor = index >= 0 ? Color.FromArgb(((Color)gridColor).A,ambient.GetPaletteColor (index)) : Color.FromArgb (gridColorPicker.ItemIndex);
            gridWeightCombo.Invalidate();
            gridStyleCombo.Invalidate();
        }

        private void OnDrawFormatItem(object A_0, DrawItemEventArgs A_1)
        {
            DrawItemBackground (A_0,A_1);
            if(A_1.Index < 0) return;

            StringFormat center = new StringFormat ();
            center.LineAlignment = StringAlignment.Center;

            AxisFormat p = (AxisFormat)formatCombo.Items[A_1.Index];
            A_1.Graphics.DrawString(ambient.GetStringFromTable(p.ToString()),A_1.Font,SystemBrushes.WindowText,(RectangleF)A_1.Bounds,center);
        }

        private void OnDrawAngleItem(object A_0, DrawItemEventArgs A_1)
        {
            DrawItemBackground (A_0,A_1);

            StringFormat center = new StringFormat ();
            center.LineAlignment = StringAlignment.Center;

            A_1.Graphics.DrawString(labelAngleCombo.Items[A_1.Index].ToString(),A_1.Font,SystemBrushes.WindowText,(RectangleF)A_1.Bounds,center);
        }

        private void OnDrawTickmarkItem(object A_0, DrawItemEventArgs A_1)
        {
            DrawItemBackground (A_0,A_1);

            StringFormat center = new StringFormat ();
            center.LineAlignment = StringAlignment.Center;

            A_1.Graphics.DrawString(ambient.GetStringFromTable(tickmarkCombo.Items[A_1.Index].ToString()),A_1.Font,SystemBrushes.WindowText,(RectangleF)A_1.Bounds,center);
        }

        private void OnInterlacedChanged(object A_0, EventArgs A_1)
        {
            UpdateInterlacedState ();
        }

        private void OnDecimalsChanged(object A_0, EventArgs A_1)
        {
            labelsFormat.Decimals = Convert.ToInt16(decimalsUpDown.Value,chart.Culture);
            ChangeFormat (labelsFormat.Format);
        }

        private void OnFormatChanged(object A_0, EventArgs A_1)
        {
            ChangeFormat ((AxisFormat)formatCombo.Items[formatCombo.SelectedIndex]);
        }
    }
}
