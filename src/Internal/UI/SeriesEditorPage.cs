/*
 * Provides the Series tab of a chart settings dialog, which edits either one series or all series
 * together. Bind picks the target attributes and index, where -1 means all series. The controls
 * are built on the first time the page becomes visible. LoadValues copies the target's values into
 * fields and controls, and event handlers keep those fields, the enabled state of controls and the
 * owner-drawn previews in step. ReloadData writes the fields and control values back to the chart.
 * The gallery fields, the fill and border colours, the fill mode and the border effect hold the
 * pending edits between load and save.
 */
namespace DravoTec.WinForms.Internal.UI
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.Resources;
    using System.Windows.Forms;

    internal sealed class SeriesEditorPage : ChartTabPageBase
    {
        private GroupBox groupBorder;
        private GroupBox groupMarker;
        private CheckBox checkPointLabels;
        private Label lbMarkerShape;
        private GroupBox groupFill;
        private Label lbFillColor;
        private CheckBox checkUseBorderForLines;
        private Label lbSeries;
        private ComboBox cbBorderStyle;
        private Label lbBorderWeight;
        private ComboBox cbBorderWeight;
        private Label lbMarkerSize;
        private Label lbBorderStyle;
        private Label lbBorderColor;
        private Label lbGallery;
        private Label lbScheme;
        private Label lbPattern;
        private Label lbAlternateColor;
        private Label lbBorderEffect;
        private ComboBox cbMarkerShape;
        private ComboBox cbPattern;
        private ComboBox cbBorderEffect;
        private NumericUpDown udMarkerSize;
        private CheckBox checkBorder;
        private RadioButton radioSquare;
        private RadioButton radioCylinder;
        private RadioButton radioCone;
        private Label lbGapWidth;
        private NumericUpDown udGapWidth;
        private GroupBox groupBar;
        private CommandPickerControl cbAlternateColor;
        private CommandPickerControl cbFillColor;
        private CommandPickerControl cbBorderColor;
        private CommandComboBox cbGallery;
        private CommandComboBox cbScheme;
        private ResourceSet resources;
        private DravoTec.WinForms.Chart chart;
        private IAmbient ambient;
        private DravoTec.WinForms.SeriesAttributes seriesAttributes;
        /// <summary>
        /// Index of the edited series, or -1 when the page edits AllSeries; this one value picks
        /// the write-back target, gates the colour pickers and picks which gallery permission is
        /// checked.
        /// </summary>
        private int seriesIndex;
        /// <summary>
        /// Translucent highlight used behind selected items in the owner-drawn combo boxes; it is
        /// created lazily in InitializeControls and disposed when the handle is destroyed.
        /// </summary>
        private Brush highlightBrush;
        /// <summary>
        /// Pending gallery choice. Values up to 20 are built-in galleries, and larger values are
        /// command IDs resolved through the chart's extensions.
        /// </summary>
        private Gallery currentGallery;
        /// <summary>
        /// Set from the gallery's OneSeries property; when true, UpdateFillControls disables every
        /// colour and pattern control.
        /// </summary>
        private bool oneSeries;
        private BarShape barShape;
        /// <summary>
        /// Property flags of currentGallery, refreshed by UpdateGalleryProperties before any
        /// NeedPen, Marker, Cylinder or OneSeries test.
        /// </summary>
        private GalleryProp galleryProps;
        /// <summary>
        /// These fields hold values the user has chosen but not yet applied; the preview painters
        /// read them, so every change handler must also invalidate the combos that depend on them.
        /// </summary>
        private DravoTec.WinForms.FillMode fillMode;
        private Color fillColor;
        private Color alternateColor;
        private Color borderColor;
        private BorderEffect borderEffect;

        public SeriesEditorPage(ResourceSet resources)
        {
            this.resources = resources;
        }

        /// <summary>
        /// Chooses what the page edits. A selected point targets its series: the chart's own Series
        /// entry when multi-selection is active, otherwise a new SeriesAttributes built for that
        /// index. A SeriesAttributes object is used as given, and anything else falls back to
        /// AllSeries with index -1.
        /// </summary>
        public override void Bind(object chartObject, IUIObject uiObject, SettingsDialog dialog)
        {
            this.chart = (DravoTec.WinForms.Chart) chartObject;
            this.ambient = this.chart;
            this.Text = this.ambient.GetStringFromTable("Series");
            PointTrackObject point = uiObject as PointTrackObject;
            if (point != null)
            {
                this.seriesAttributes = this.chart.HasMultiSelection() ? this.chart.Series[point.SeriesIndex()] : new DravoTec.WinForms.SeriesAttributes(this.chart, point.SeriesIndex());
                this.seriesIndex = point.SeriesIndex();
            }
            else
            {
                DravoTec.WinForms.SeriesAttributes attributes = uiObject as DravoTec.WinForms.SeriesAttributes;
                if (attributes != null)
                {
                    this.seriesAttributes = attributes;
                    this.seriesIndex = attributes.Series;
                }
                else
                {
                    this.seriesAttributes = this.chart.AllSeries;
                    this.seriesIndex = -1;
                }
            }
        }

        public override bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Builds the controls lazily, only once the page is shown and while it still has no
        /// children, so a tab that is never opened creates no controls.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (this.Visible && (this.Controls.Count == 0))
            {
                this.InitializeControls();
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            if (this.highlightBrush != null)
            {
                this.highlightBrush.Dispose();
            }
        }

        /// <summary>
        /// Creates every child control from the resource lookup, fills the enum-driven combos,
        /// hooks the owner-draw and change handlers, and then loads the current values. The order
        /// matters: the item lists must exist before LoadValues sets SelectedIndex on them.
        /// </summary>
        private void InitializeControls()
        {
            if (this.highlightBrush == null)
            {
                // Alpha 0x40 is 64 of 255, so selected items get a faint tint of the system
                // highlight colour and stay readable.
                this.highlightBrush = new SolidBrush(Color.FromArgb(0x40, SystemColors.Highlight.R,
                    SystemColors.Highlight.G, SystemColors.Highlight.B));
            }
            base.SuspendLayout();
            ResourceLookup info = new ResourceLookup(this.resources, typeof (SeriesEditorPage));
            CommandCollection commands = this.chart.Commands;
            this.lbBorderColor = SettingsDialog.CreateLabel(info, "lbBorderColor");
            this.checkUseBorderForLines = SettingsDialog.CreateCheckBox(info, "checkUseBorderForLines");
            this.lbFillColor = SettingsDialog.CreateLabel(info, "lbFillColor");
            // The colour pickers start from the target's current ARGB values, and the change
            // handlers later read their choice back from SelectedId or ItemIndex.
            this.cbFillColor = SettingsDialog.CreateCommandPanel(info, "cbFillColor", commands, 0x13, this.seriesAttributes.Color.ToArgb());
            this.checkPointLabels = SettingsDialog.CreateCheckBox(info, "checkPointLabels");
            this.udMarkerSize = SettingsDialog.CreateNumericUpDown(info, "udMarkerSize");
            this.lbMarkerSize = SettingsDialog.CreateLabel(info, "lbMarkerSize");
            this.cbMarkerShape = SettingsDialog.CreateComboBox(info, "cbMarkerShape");
            this.lbMarkerShape = SettingsDialog.CreateLabel(info, "lbMarkerShape");
            this.lbGallery = SettingsDialog.CreateLabel(info, "lbGallery");
            this.cbGallery = SettingsDialog.CreateCommandComboBox(info, "cbGallery", commands, 0x1b, 0x29, -1);
            this.cbBorderStyle = SettingsDialog.CreateComboBox(info, "cbBorderStyle");
            this.cbBorderColor = SettingsDialog.CreateCommandPanel(info, "cbBorderColor", commands, 0x13, this.seriesAttributes.Border.Color.ToArgb());
            this.lbBorderWeight = SettingsDialog.CreateLabel(info, "lbBorderWeight");
            this.lbBorderStyle = SettingsDialog.CreateLabel(info, "lbBorderStyle");
            this.cbBorderWeight = SettingsDialog.CreateComboBox(info, "cbBorderWeight");
            this.lbSeries = SettingsDialog.CreateLabel(info, "lbSeries");
            this.lbBorderEffect = SettingsDialog.CreateLabel(info, "lbBorderEffect");
            this.cbBorderEffect = SettingsDialog.CreateComboBox(info, "cbBorderEffect");
            this.lbScheme = SettingsDialog.CreateLabel(info, "lbScheme");
            this.cbScheme = SettingsDialog.CreateCommandComboBox(info, "cbScheme", commands, -1, 0x44, -1);
            this.lbPattern = SettingsDialog.CreateLabel(info, "lbPattern");
            this.cbPattern = SettingsDialog.CreateComboBox(info, "cbPattern");
            this.lbAlternateColor = SettingsDialog.CreateLabel(info, "lbAlternateColor");
            this.cbAlternateColor = SettingsDialog.CreateCommandPanel(info, "cbAlternateColor", commands, 0x13, this.seriesAttributes.AlternateColor.ToArgb());
            this.checkBorder = SettingsDialog.CreateCheckBox(info, "checkBorder");
            this.lbGapWidth = SettingsDialog.CreateLabel(info, "lbGapWidth");
            this.udGapWidth = SettingsDialog.CreateNumericUpDown(info, "udGapWidth");
            this.radioSquare = SettingsDialog.CreateRadioButton(info, "radioSquare");
            this.radioCylinder = SettingsDialog.CreateRadioButton(info, "radioCylinder");
            this.radioCone = SettingsDialog.CreateRadioButton(info, "radioCone");
            // Sets the default minimum marker size of 1. LoadValues can lower it when a stored
            // size is smaller.
            this.udMarkerSize.Minimum = new decimal(1);
            this.udGapWidth.Increment = new decimal(10);
            this.groupFill = SettingsDialog.CreateGroupBox(info, "groupFill", new Control[] {
                this.lbFillColor, this.cbFillColor, this.lbScheme, this.cbScheme, this.lbPattern,
                this.cbPattern, this.lbAlternateColor, this.cbAlternateColor
            });
            this.groupMarker = SettingsDialog.CreateGroupBox(info, "groupMarker", new Control[] {
                this.udMarkerSize, this.lbMarkerSize, this.cbMarkerShape, this.lbMarkerShape, this.checkUseBorderForLines
            });
            this.groupBar = SettingsDialog.CreateGroupBox(info, "groupBar", new Control[] {
                this.lbGapWidth, this.udGapWidth, this.radioSquare, this.radioCylinder, this.radioCone
            });
            this.groupBorder = SettingsDialog.CreateGroupBox(info, "groupBorder", new Control[] {
                this.cbBorderStyle, this.cbBorderColor, this.lbBorderWeight, this.lbBorderStyle, this.lbBorderColor,
                this.cbBorderWeight, this.lbBorderEffect, this.cbBorderEffect, this.checkBorder
            });
            AdornmentPainter.FillWithEnumValues(this.cbMarkerShape, typeof (MarkerShape));
            AdornmentPainter.FillWithEnumValues(this.cbPattern, typeof (HatchStyle));
            AdornmentPainter.FillWithEnumValues(this.cbBorderStyle, typeof (DashStyle));
            // Drops the list's final entry. The remaining positions are cast straight to DashStyle
            // in ReloadData and DrawBorderStyleItem, so the item order must follow the enum's
            // values.
            this.cbBorderStyle.Items.RemoveAt(this.cbBorderStyle.Items.Count - 1);
            // Each weight item's index i stands for width i + 1, so index 2 means a width of 3.
            // LoadValues subtracts one and ReloadData adds it back.
            AdornmentPainter.FillWithNumbers(this.cbBorderWeight, 1, 5);
            AdornmentPainter.FillWithEnumValues(this.cbBorderEffect, typeof (BorderEffect));
            this.cbMarkerShape.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbPattern.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbBorderStyle.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbBorderWeight.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbBorderEffect.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbMarkerShape.DrawItem += new DrawItemEventHandler(this.DrawMarkerShapeItem);
            this.cbPattern.DrawItem += new DrawItemEventHandler(this.DrawPatternItem);
            this.cbBorderStyle.DrawItem += new DrawItemEventHandler(this.DrawBorderStyleItem);
            this.cbBorderWeight.DrawItem += new DrawItemEventHandler(this.DrawBorderWeightItem);
            this.cbBorderEffect.DrawItem += new DrawItemEventHandler(this.DrawBorderEffectItem);
            this.cbBorderEffect.SelectionChangeCommitted += new EventHandler(this.OnBorderEffectChanged);
            this.cbScheme.SelectionChangeCommitted += new EventHandler(this.OnSchemeSelectionChanged);
            this.cbGallery.SelectionChangeCommitted += new EventHandler(this.OnGallerySelectionChanged);
            this.cbAlternateColor.SelectionChanged += new EventHandler(this.OnAlternateColorChanged);
            this.cbFillColor.SelectionChanged += new EventHandler(this.OnFillColorChanged);
            this.cbBorderColor.SelectionChanged += new EventHandler(this.OnBorderColorChanged);
            this.checkBorder.CheckedChanged += new EventHandler(this.OnBorderCheckedChanged);
            base.Controls.AddRange(new Control[] {
                this.checkPointLabels, this.groupMarker, this.groupBar, this.groupBorder, this.groupFill, this.lbSeries, this.lbGallery,
                this.cbGallery
            });
            // checkBorder's handler is already attached here, so setting its Checked value in
            // LoadValues can run UpdateBorderControls.
            this.LoadValues();
            // This handler is attached only after LoadValues, so setting Checked during loading
            // does not run UpdateGalleryState before the rest of the state is loaded.
            this.checkUseBorderForLines.CheckedChanged += new EventHandler(this.OnUseBorderForLinesChanged);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Applies the pending edits. A single series is written through the chart's live Series
        /// entry, and all-series mode writes to the stored AllSeries object. Fill and alternate
        /// colours are written only for a single series, matching UpdateFillControls, which
        /// disables those pickers in all-series mode.
        /// </summary>
        public override void ReloadData()
        {
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            DravoTec.WinForms.SeriesAttributes series;
            if (this.seriesIndex >= 0)
            {
                series = this.chart.Series[this.seriesIndex];
            }
            else
            {
                series = this.seriesAttributes;
            }
            if (series.Gallery != this.currentGallery)
            {
                // The gallery goes through the chart rather than the attributes object, and the
                // index passed may be -1 in all-series mode.
                this.chart.SetSeriesGallery(this.seriesIndex, (int) this.currentGallery);
            }
            if (this.seriesIndex >= 0)
            {
                if (series.Color != this.fillColor)
                {
                    series.Color = this.fillColor;
                }
                if (series.AlternateColor != this.alternateColor)
                {
                    series.AlternateColor = this.alternateColor;
                }
            }
            // A negative index means no marker item is selected, and the stored shape is then left
            // unchanged.
            int selectedIndex = this.cbMarkerShape.SelectedIndex;
            if (selectedIndex >= 0)
            {
                series.MarkerShape = (MarkerShape) selectedIndex;
            }
            series.FillMode = this.fillMode;
            HatchStyle style = (HatchStyle) this.cbPattern.SelectedIndex;
            if (series.Pattern != style)
            {
                series.Pattern = style;
            }
            // Gallery properties are refreshed so the NeedPen test reflects the pending gallery
            // and not the one the series had when loaded.
            this.UpdateGalleryProperties();
            bool needsPen = (this.galleryProps & GalleryProp.NeedPen) != 0L;
            // Galleries that need a pen take width and style for their lines from the shared
            // weight and style combos. The border also gets them when there is no pen or when the
            // border doubles as the line, so with a pen and the box unchecked only the line
            // changes.
            if (needsPen)
            {
                series.Line.Width = (short) (this.cbBorderWeight.SelectedIndex + 1);
                series.Line.Style = (DashStyle) this.cbBorderStyle.SelectedIndex;
            }
            if (!needsPen || this.checkUseBorderForLines.Checked)
            {
                series.Border.Width = (short) (this.cbBorderWeight.SelectedIndex + 1);
                series.Border.Style = (DashStyle) this.cbBorderStyle.SelectedIndex;
            }
            if (series.Border.Color != this.borderColor)
            {
                series.Border.Color = this.borderColor;
            }
            series.Border.Effect = this.borderEffect;
            series.Border.Visible = this.checkBorder.Checked;
            series.Border.UseForLines = this.checkUseBorderForLines.Checked;
            series.PointLabels.Visible = this.checkPointLabels.Checked;
            series.MarkerSize = Convert.ToInt16(this.udMarkerSize.Value, currentCulture);
            // Stores the inverse of the gap width, so a gap of 30 is saved as volume 70.
            // LoadValues reverses this, so volume 80 shows as a gap of 20.
            series.Volume = (short) (100 - Convert.ToInt16(this.udGapWidth.Value, currentCulture));
            // The radio buttons map straight to bar shapes, and when neither Square nor Cylinder
            // is checked the shape is saved as Cone.
            if (this.radioSquare.Checked)
            {
                series.BarShape = DravoTec.WinForms.BarShape.Rectangle;
            }
            else if (this.radioCylinder.Checked)
            {
                series.BarShape = DravoTec.WinForms.BarShape.Cylinder;
            }
            else
            {
                series.BarShape = DravoTec.WinForms.BarShape.Cone;
            }
            // Only a specific series is pruned of values that match AllSeries; in all-series mode
            // the attributes object is AllSeries itself.
            if (this.seriesIndex != -1)
            {
                this.RemoveDefaultAttributes(series);
            }
            this.chart.ApplyRepaintFlags((RepaintFlags) 0x1F0020);
        }

        /// <summary>
        /// Makes a series inherit again any attribute that it holds with the same value as
        /// AllSeries. Attributes that are missing on either side, or that differ, are kept.
        /// </summary>
        private void RemoveDefaultAttributes(DravoTec.WinForms.SeriesAttributes attributes)
        {
            // The upper bound is the enum's member count minus one, and the loop walks codes by
            // integer value from BarShape up to that bound.
            AttributeCode lastCode = (AttributeCode) (Enum.GetValues(typeof (AttributeCode)).Length - 1);
            DravoTec.WinForms.SeriesAttributes allSeries = this.chart.AllSeries;
            for (AttributeCode code = AttributeCode.BarShape; code <= lastCode; code++)
            {
                object allSeriesValue = allSeries.GetAttribute(code, false);
                object seriesValue = attributes.GetAttribute(code, false);
                if ((seriesValue != null) && (allSeriesValue != null) && allSeriesValue.Equals(seriesValue))
                {
                    attributes.RemoveAttribute(code);
                }
            }
            this.chart.TryRemoveAttribute(AttributeCode.DelayedMultiMask);
        }

        /// <summary>
        /// Copies the target's attributes into the pending fields and the controls, then derives
        /// which controls are visible and enabled.
        /// </summary>
        private void LoadValues()
        {
            ICommandCollection commands;
            int galleryCommandIndex;
            if (this.seriesIndex >= 0)
            {
                this.lbSeries.Text = this.seriesAttributes.ToString();
            }
            else
            {
                this.lbSeries.Text = this.ambient.GetStringFromTable("AllSeries");
            }
            this.fillMode = this.seriesAttributes.FillMode;
            this.fillColor = this.seriesAttributes.Color;
            // An empty colour is replaced with the chart's first default series colour, so the
            // previews and the picker have a real colour to show.
            if (this.fillColor.IsEmpty)
            {
                this.fillColor = this.ambient.GetDefaultSeriesColor(0);
            }
            this.alternateColor = this.seriesAttributes.AlternateColor;
            this.currentGallery = this.seriesAttributes.Gallery;
            this.UpdateGalleryProperties();
            bool needsPen = (this.galleryProps & GalleryProp.NeedPen) != 0L;
            this.checkUseBorderForLines.Checked = this.seriesAttributes.Border.UseForLines;
            // The weight and style combos show the Line settings only when the gallery needs a pen
            // and the border is not used for lines. Otherwise they show the Border settings, and a
            // width of 3 selects index 2.
            if (needsPen && !this.seriesAttributes.Border.UseForLines)
            {
                this.cbBorderWeight.SelectedIndex = this.seriesAttributes.Line.Width - 1;
                this.cbBorderStyle.SelectedIndex = (int) this.seriesAttributes.Line.Style;
            }
            else
            {
                this.cbBorderWeight.SelectedIndex = this.seriesAttributes.Border.Width - 1;
                this.cbBorderStyle.SelectedIndex = (int) this.seriesAttributes.Border.Style;
            }
            this.borderEffect = this.seriesAttributes.Border.Effect;
            this.borderColor = this.seriesAttributes.Border.Color;
            this.checkBorder.Checked = this.seriesAttributes.Border.Visible;
            this.cbScheme.SelectedIndex = (int) this.fillMode;
            this.cbPattern.SelectedIndex = (int) this.seriesAttributes.Pattern;
            this.cbBorderEffect.SelectedIndex = (int) this.borderEffect;
            // Maps the gallery to its command index. Built-in galleries 1 to 20 sit at 0x29 plus
            // gallery minus one, so gallery 3 maps to 43; others are looked up by command ID.
            // OnGallerySelectionChanged applies the reverse of this mapping.
            if ((int) this.currentGallery > 20)
            {
                commands = this.chart.Commands;
                galleryCommandIndex = commands.GetCommandIndexFromID((int) this.currentGallery);
            }
            else
            {
                galleryCommandIndex = ((int) this.currentGallery - 1) + 0x29;
            }
            // The gallery combo's items are integer command indices, so IndexOf finds the position
            // of the mapped value, and no match gives -1.
            this.cbGallery.SelectedIndex = this.cbGallery.Items.IndexOf(galleryCommandIndex);
            this.checkPointLabels.Checked = this.seriesAttributes.PointLabels.Visible;
            int markerShape = (int) this.seriesAttributes.MarkerShape;
            if (markerShape >= 0)
            {
                this.cbMarkerShape.SelectedIndex = markerShape;
            }
            int markerSize = this.seriesAttributes.MarkerSize;
            // The spinner's bounds are widened to fit a stored size outside them, because
            // NumericUpDown rejects a Value outside its Minimum and Maximum.
            if (markerSize < this.udMarkerSize.Minimum)
            {
                this.udMarkerSize.Minimum = (decimal) markerSize;
            }
            if (markerSize > this.udMarkerSize.Maximum)
            {
                this.udMarkerSize.Maximum = (decimal) markerSize;
            }
            this.udMarkerSize.Value = (decimal) markerSize;
            this.udGapWidth.Value = (decimal) (100 - this.seriesAttributes.Volume);
            this.barShape = this.seriesAttributes.BarShape;
            // Any bar shape other than Rectangle or Cone is shown with the Cylinder button.
            if (this.barShape == DravoTec.WinForms.BarShape.Rectangle)
            {
                this.radioSquare.Checked = true;
            }
            else if (this.barShape == DravoTec.WinForms.BarShape.Cone)
            {
                this.radioCone.Checked = true;
            }
            else
            {
                this.radioCylinder.Checked = true;
            }
            // Editing the gallery for all series and for one series are checked as separate
            // permissions on the chart.
            AllowChanges galleryChange = 0;
            if (this.seriesIndex == -1)
            {
                galleryChange = AllowChanges.GlobalGallery;
            }
            else
            {
                galleryChange = AllowChanges.SeriesGallery;
            }
            this.cbGallery.Enabled = this.chart.IsChangeAllowed(galleryChange);
            this.UpdateGalleryState();
            this.UpdateFillControls();
            this.UpdateBorderControls();
        }

        /// <summary>
        /// Re-derives the gallery flags and sets visibility from them. The marker group appears for
        /// marker galleries, and the bar group appears only for cylinder galleries without markers.
        /// Pen galleries disable the border check box and caption the border group Border or Line,
        /// depending on whether the border is used for lines.
        /// </summary>
        private void UpdateGalleryState()
        {
            this.UpdateGalleryProperties();
            this.oneSeries = (this.galleryProps & GalleryProp.OneSeries) != 0L;
            bool hasMarker = (this.galleryProps & GalleryProp.Marker) != 0L;
            bool isCylinder = (this.galleryProps & GalleryProp.Cylinder) != 0L;
            bool needsPen = (this.galleryProps & GalleryProp.NeedPen) != 0L;
            this.groupMarker.Visible = hasMarker;
            this.groupBar.Visible = !hasMarker && isCylinder;
            this.checkUseBorderForLines.Visible = needsPen;
            if (needsPen)
            {
                this.checkBorder.Enabled = false;
                this.groupBorder.Text = this.ambient.GetStringFromTable(this.checkUseBorderForLines.Checked ? "Border" : "Line");
            }
            else
            {
                this.checkBorder.Enabled = true;
                this.groupBorder.Text = this.ambient.GetStringFromTable("Border");
            }
            this.UpdateBorderControls();
        }

        /// <summary>
        /// Built-in galleries are resolved through AllSeries, and extension galleries through the
        /// chart's extensions, which also supply the index passed to GetProperties.
        /// </summary>
        private void UpdateGalleryProperties()
        {
            IGalleryType gallery;
            IGalleryTypeEx galleryEx;
            int galleryIndex;
            if ((int) this.currentGallery <= 20)
            {
                this.chart.AllSeries.ResolveGalleryType(this.currentGallery, out gallery, out galleryEx);
                galleryIndex = (int) this.currentGallery;
            }
            else
            {
                gallery = this.chart.Extensions.FindGalleryCommand((int) this.currentGallery, out galleryIndex);
            }
            this.galleryProps = gallery.GetProperties(galleryIndex);
        }

        /// <summary>
        /// All three fill controls are off in all-series mode or for one-series galleries.
        /// Otherwise fill colour needs any mode but Monochrome, alternate colour needs Pattern or
        /// Gradient, and pattern needs Monochrome or Pattern.
        /// </summary>
        private void UpdateFillControls()
        {
            this.cbFillColor.Enabled = ((this.seriesIndex >= 0) && (this.fillMode != DravoTec.WinForms.FillMode.Monochrome)) && !this.oneSeries;
            this.cbAlternateColor.Enabled = (((this.seriesIndex >= 0) && ((this.fillMode == DravoTec.WinForms.FillMode.Pattern) || (this.fillMode == DravoTec.WinForms.FillMode.Gradient))) && !this.oneSeries);
            this.cbPattern.Enabled = ((this.seriesIndex >= 0) && ((this.fillMode == DravoTec.WinForms.FillMode.Monochrome) || (this.fillMode == DravoTec.WinForms.FillMode.Pattern))) && !this.oneSeries;
        }

        /// <summary>
        /// Weight and style follow only the border check box. Effect and colour are also disabled
        /// when the lines keep their own pen, and colour is further disabled while any border
        /// effect is chosen.
        /// </summary>
        private void UpdateBorderControls()
        {
            bool borderVisible = this.checkBorder.Checked;
            bool needsPen = (this.galleryProps & GalleryProp.NeedPen) != 0;
            bool linesHaveOwnPen = needsPen && !this.checkUseBorderForLines.Checked;
            this.cbBorderEffect.Enabled = borderVisible && !linesHaveOwnPen;
            this.cbBorderColor.Enabled = (borderVisible && !linesHaveOwnPen) && (this.borderEffect == BorderEffect.None);
            this.cbBorderWeight.Enabled = borderVisible;
            this.cbBorderStyle.Enabled = borderVisible;
        }

        /// <summary>
        /// Paints a disabled combo in the control colour, and a selected item in the translucent
        /// highlight over the window colour.
        /// </summary>
        private void DrawItemBackground(object sender, DrawItemEventArgs e)
        {
            e.Graphics.FillRectangle((!((Control) sender).Enabled ? SystemBrushes.Control :
                (((e.State & DrawItemState.Selected) != 0) ? this.highlightBrush : SystemBrushes.Window)),
                e.Bounds);
        }

        private void DrawBorderEffectItem(object sender, DrawItemEventArgs e)
        {
            this.DrawItemBackground(sender, e);
            if (e.Index < 0)
            {
                return;
            }
            StringFormat format = new StringFormat {
                LineAlignment = StringAlignment.Center
            };
            // The item text is used as a key into the chart's string table, so the effect names
            // are shown in their localized form.
            e.Graphics.DrawString(this.ambient.GetStringFromTable(this.cbBorderEffect.Items[e.Index].ToString()),
                e.Font, SystemBrushes.WindowText, e.Bounds, format);
        }

        /// <summary>
        /// Each item previews its hatch style in a rectangle inset by 3 pixels. Monochrome mode
        /// previews in black on white, and other modes use the pending fill and alternate colours.
        /// </summary>
        private void DrawPatternItem(object sender, DrawItemEventArgs e)
        {
            this.DrawItemBackground(sender, e);
            if (e.Index >= 0)
            {
                HatchStyle style = (HatchStyle) (e.Index % 0x35);
                Brush brush = new HatchBrush(style,
                    (this.fillMode == DravoTec.WinForms.FillMode.Monochrome) ? Color.Black : this.fillColor,
                    (this.fillMode == DravoTec.WinForms.FillMode.Monochrome) ? Color.White : this.alternateColor);
                Rectangle bounds = e.Bounds;
                bounds.Inflate(-3, -3);
                e.Graphics.FillRectangle(brush, bounds);
                e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, bounds);
                brush.Dispose();
            }
        }

        /// <summary>
        /// Builds the pen for the line and marker previews. With a border effect the pen colour is
        /// derived from the fill colour, with black standing in for an empty fill colour. With no
        /// effect the pending border colour is used and the fill colour has no part.
        /// </summary>
        private Pen CreateItemPen(int width, DashStyle style)
        {
            Color color = this.fillColor;
            if (color.IsEmpty)
            {
                color = Color.Black;
            }
            if (this.borderEffect != BorderEffect.None)
            {
                color = AdornmentPainter.GetEffectColor(this.borderEffect, color);
            }
            else
            {
                color = this.borderColor;
            }
            Pen pen = new Pen(color, (float) width)
            {
                DashStyle = style
            };
            return pen;
        }

        private void DrawBorderStyleItem(object sender, DrawItemEventArgs e)
        {
            this.DrawItemBackground(sender, e);
            if (e.Index < 0)
            {
                return;
            }
            // The item index is cast directly to DashStyle. Each item is drawn as a horizontal
            // line through the vertical middle, so bounds from Y 10 to Bottom 26 give y = 18.
            Pen pen = this.CreateItemPen(2, (DashStyle) e.Index);
            int y = (e.Bounds.Y + e.Bounds.Bottom) / 2;
            e.Graphics.DrawLine(pen, e.Bounds.X + 2, y, e.Bounds.Right - 2, y);
            pen.Dispose();
        }

        private void DrawBorderWeightItem(object sender, DrawItemEventArgs e)
        {
            this.DrawItemBackground(sender, e);
            // Item i is drawn with a solid line of width i + 1, matching how ReloadData turns the
            // selected index into a width.
            Pen pen = this.CreateItemPen(e.Index + 1, DashStyle.Solid);
            int y = (e.Bounds.Y + e.Bounds.Bottom) / 2;
            e.Graphics.DrawLine(pen, e.Bounds.X + 2, y, e.Bounds.Right - 2, y);
            pen.Dispose();
        }

        private void DrawMarkerShapeItem(object sender, DrawItemEventArgs e)
        {
            this.DrawItemBackground(sender, e);
            if (e.Index >= 0)
            {
                Brush brush = new SolidBrush(this.fillColor);
                Pen marker = this.CreateItemPen(1, DashStyle.Solid);
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                IGraphicsEx graphics = new GraphicsEx(e.Graphics);
                // The marker is centred in the item, with a size of half the item height minus 2,
                // so a 16-pixel item gives 6. The same pen is passed for both pen arguments.
                SeriesMarkPainter.DrawMarkerShape(graphics, (e.Bounds.X + (e.Bounds.Width / 2)),
                    (e.Bounds.Y + (e.Bounds.Height / 2)), (e.Bounds.Height / 2) - 2,
                    (DravoTec.WinForms.MarkerShape) e.Index, brush, marker, marker,
                    false, null, null, this.fillColor);
                marker.Dispose();
                brush.Dispose();
            }
        }

        private void OnGallerySelectionChanged(object sender, EventArgs e)
        {
            // Items 0x29 to 60 map back to built-in galleries 1 to 20, so item 43 gives gallery 3.
            // Any other item is resolved through its command's ID.
            int selectedItem = (int) this.cbGallery.SelectedItem;
            if ((selectedItem >= 0x29) && (selectedItem <= 60))
            {
                this.currentGallery = (Gallery) ((selectedItem - 0x29) + 1);
            }
            else
            {
                CommandCollection commands = this.chart.Commands;
                this.currentGallery = (Gallery) commands.GetCommandByIndex(selectedItem).ID;
            }
            this.UpdateGalleryState();
            this.UpdateFillControls();
        }

        private void OnSchemeSelectionChanged(object sender, EventArgs e)
        {
            // The scheme combo's positions are the FillMode values, the same mapping LoadValues
            // uses when it selects the item.
            this.fillMode = (DravoTec.WinForms.FillMode) this.cbScheme.SelectedIndex;
            this.UpdateFillControls();
        }

        private void OnBorderEffectChanged(object sender, EventArgs e)
        {
            // The effect changes the preview pen's colour, so the combos drawn with CreateItemPen
            // are repainted. The pattern combo does not use that pen.
            this.borderEffect = (BorderEffect) this.cbBorderEffect.SelectedIndex;
            this.cbMarkerShape.Invalidate();
            this.cbBorderWeight.Invalidate();
            this.cbBorderStyle.Invalidate();
            this.UpdateBorderControls();
        }

        private void OnFillColorChanged(object sender, EventArgs e)
        {
            // A negative SelectedId means a custom colour, whose full ARGB value is read from
            // ItemIndex. Otherwise the palette colour is taken with the current alpha, so a
            // translucent fill stays translucent.
            int paletteIndex = this.cbFillColor.SelectedId;
            this.fillColor = (paletteIndex < 0) ? Color.FromArgb(this.cbFillColor.ItemIndex) : Color.FromArgb(this.fillColor.A, this.ambient.GetPaletteColor(paletteIndex));
            this.cbPattern.Invalidate();
            this.cbMarkerShape.Invalidate();
            this.cbBorderWeight.Invalidate();
            this.cbBorderStyle.Invalidate();
        }

        private void OnAlternateColorChanged(object sender, EventArgs e)
        {
            int paletteIndex = this.cbAlternateColor.SelectedId;
            // Follows the same rule as the fill colour. Only the pattern preview uses the
            // alternate colour, so it is the only combo repainted.
            this.alternateColor = (paletteIndex < 0) ? Color.FromArgb(this.cbAlternateColor.ItemIndex) : Color.FromArgb(this.alternateColor.A, this.ambient.GetPaletteColor(paletteIndex));
            this.cbPattern.Invalidate();
        }

        private void OnBorderColorChanged(object sender, EventArgs e)
        {
            int paletteIndex = this.cbBorderColor.SelectedId;
            // Follows the same rule as the fill colour. The pattern preview does not use the
            // border colour, so it is not repainted.
            this.borderColor = (paletteIndex < 0) ? Color.FromArgb(this.cbBorderColor.ItemIndex) : Color.FromArgb(this.borderColor.A, this.ambient.GetPaletteColor(paletteIndex));
            this.cbMarkerShape.Invalidate();
            this.cbBorderWeight.Invalidate();
            this.cbBorderStyle.Invalidate();
        }

        private void OnBorderCheckedChanged(object sender, EventArgs e)
        {
            this.UpdateBorderControls();
        }

        /// <summary>
        /// Toggling this box changes which pen the weight and style combos describe, so the border
        /// group's caption and enabled state are worked out again.
        /// </summary>
        private void OnUseBorderForLinesChanged(object sender, EventArgs e)
        {
            this.UpdateGalleryState();
        }
    }
}
