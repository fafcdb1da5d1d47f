/*
 * Builds and runs the chart's general settings page, which covers axes style, stacking, smoothing,
 * palette, back and plot-area colors, and 3D view options. Bind must run first because it stores
 * the chart that every later step reads. The controls are built once, the first time the page
 * becomes visible, and are then filled from the chart by UpdateControls. While the page is open,
 * angleX and angleY hold the 3D angles, and both the up-down boxes and dragging a ball over a
 * sphere picture update them. ReloadData then copies every control value and both angles back to
 * the chart and repaints it.
 */
namespace DravoTec.WinForms.Internal.UI
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;
    using System.Windows.Forms;
    using DravoTec.WinForms;

    /// <summary>
	/// General settings page of the chart.
	/// </summary>
	internal sealed class ChartSettingsPanel : ChartTabPageBase
    {
        /// <summary>
        /// Resource set that LocalizeStrings reads the control texts from.
        /// </summary>
        private System.Resources.ResourceSet resources;
        private Chart chart;
        private IAmbient MyAmbient;
        private GroupBox groupEffects;
        private GroupBox groupColors;
        private Label lbAxes;
        private CommandComboBox cbAxes;
        private Label lbStacked;
        private CommandComboBox cbStacked;
        private CheckBox checkCluster;
        private CheckBox check3D;
        private CheckBox checkRotated;
        private Label lbInsideColor;
        private Label lbBackColor;
        private Label lbPalette;
        private DravoTec.WinForms.CommandPickerControl cbInsideColor;
        private ComboBox cbPalette;
        private DravoTec.WinForms.CommandPickerControl cbBackColor;
        private PictureBox pictureRotate;
        private GroupBox group3D;
        private Label lbXAngle;
        private NumericUpDown udXAngle;
        private Label lbYAngle;
        private NumericUpDown udYAngle;
        private CheckBox checkSmooth;
        /// <summary>
        /// Radius in screen pixels of the sphere the ball moves over, used by both the drag mapping
        /// and SetAngles.
        /// </summary>
        private int widthRot;
        /// <summary>
        /// Current 3D angles in degrees, kept in step with the up-down boxes and written to View3D
        /// by ReloadData.
        /// </summary>
        private int angleX;
        private int angleY;
        private Bitmap imgRotBalls;
        /// <summary>
        /// Centre of the ball in picture coordinates, computed by SetAngles and used for hit
        /// testing and painting.
        /// </summary>
        private Point rotBallsPoint = new Point();
        /// <summary>
        /// Ball diameter, taken from the sprite's height; the sprite holds two square frames side
        /// by side.
        /// </summary>
        private int diaBall;
        /// <summary>
        /// True while a drag that started on the ball is in progress.
        /// </summary>
        private bool mouseTrue = false;

        public ChartSettingsPanel(ResourceSet resources)
        {
            this.resources = resources;
        }

        #region Override methods

        public override void Bind(object obj, IUIObject main, SettingsDialog addedPages)
        {
            // Throws if obj is not a Chart; the same object is also kept as IAmbient for looking
            // up strings and palette colors.
            chart = (Chart)obj;
            MyAmbient = chart;
            Text = MyAmbient.GetStringFromTable("General");
        }

        public override bool IsValid()
        {
            // Returns true unconditionally, because the page has no validation step.
            return true;
        }

        protected override void OnVisibleChanged(EventArgs ev)
        {
            // Checking for an empty Controls collection means the controls are built only on the
            // first showing; later visibility changes leave them untouched.
            if (Visible && Controls.Count == 0)
                LocalizeStrings();
        }
		#endregion

        #region Helper methods

        private void LocalizeStrings()
        {
            SuspendLayout();
            
            // Get localized strings
            ResourceLookup resHelper = new ResourceLookup(resources, typeof(ChartSettingsPanel));

            // Get localized info for each control
            CommandCollection commands = chart.Commands;
            // Each control is built by SettingsDialog from the resource entries keyed by its name.
            cbAxes = SettingsDialog.CreateCommandComboBox(resHelper, "cbAxes", commands, -1, 64, -1);
            lbAxes = SettingsDialog.CreateLabel(resHelper, "lbAxes");
            cbStacked = SettingsDialog.CreateCommandComboBox(resHelper, "cbStacked", commands, -1, 61, -1);
            lbStacked = SettingsDialog.CreateLabel(resHelper, "lbStacked");
            checkCluster = SettingsDialog.CreateCheckBox(resHelper, "checkCluster");
            check3D = SettingsDialog.CreateCheckBox(resHelper, "check3D");
            checkRotated = SettingsDialog.CreateCheckBox(resHelper, "checkRotated");
            lbInsideColor = SettingsDialog.CreateLabel(resHelper, "lbInsideColor");
            // Both color pickers start on the chart's current colors, passed as ARGB integers.
            cbBackColor = SettingsDialog.CreateCommandPanel(resHelper, "cbBackColor", commands, 19, chart.BackColor.ToArgb());
            lbBackColor = SettingsDialog.CreateLabel(resHelper, "lbBackColor");
            cbInsideColor = SettingsDialog.CreateCommandPanel(resHelper, "cbInsideColor", commands, 19, chart.PlotAreaColor.ToArgb());
            lbPalette = SettingsDialog.CreateLabel(resHelper, "lbPalette");
            cbPalette = SettingsDialog.CreateComboBox(resHelper, "cbPalette");
            lbXAngle = SettingsDialog.CreateLabel(resHelper, "lbXAngle");
            udXAngle = SettingsDialog.CreateNumericUpDown(resHelper, "udXAngle");
            lbYAngle = SettingsDialog.CreateLabel(resHelper, "lbYAngle");
            udYAngle = SettingsDialog.CreateNumericUpDown(resHelper, "udYAngle");
            pictureRotate = SettingsDialog.CreatePictureBox(resHelper, "pictureRotate");
            checkSmooth = SettingsDialog.CreateCheckBox(resHelper, "checkSmooth");
            // The angle ranges match the normalised angles: X is limited to -90..90 and Y to
            // -180..180.
            udXAngle.Increment = 5;
            udXAngle.Maximum = 90;
            udXAngle.Minimum = -90;
            udYAngle.Increment = 5;
            udYAngle.Maximum = 180;
            udYAngle.Minimum = -180;
            // Load the images in the pictures.
            // Set background color as transparent
            this.pictureRotate.Image = (Image)Chart.GetResourceObject("Rotate.png", true);
            ((Bitmap)pictureRotate.Image).MakeTransparent(Color.Magenta);
            // Magenta pixels become transparent, so only the ball shapes are drawn over the sphere
            // picture.
            imgRotBalls = (Bitmap)Chart.GetResourceObject("RotateBalls.png", true);
            imgRotBalls.MakeTransparent(Color.Magenta);
            diaBall = imgRotBalls.Height;
            // Set the picture size
            pictureRotate.SizeMode = PictureBoxSizeMode.StretchImage;
            // Scales the 55 logical units to screen pixels, which keeps the sphere radius in step
            // with the display scaling.
            widthRot = ScaleInfoBase.LogicalToScreen(55);

            groupEffects = SettingsDialog.CreateGroupBox(resHelper, "groupEffects", new Control[] { cbAxes, lbAxes, cbStacked, lbStacked, checkSmooth });
            groupColors = SettingsDialog.CreateGroupBox(resHelper, "groupColors", new Control[] { lbBackColor, cbBackColor, lbInsideColor, cbInsideColor, lbPalette, cbPalette });
            group3D = SettingsDialog.CreateGroupBox(resHelper, "group3D", new Control[] { checkCluster, check3D, checkRotated, lbXAngle, udXAngle, lbYAngle, udYAngle, pictureRotate });

            // With owner drawing, each palette entry is painted as color swatches by
            // cbPalette_DrawItem instead of as text.
            cbPalette.DrawMode = DrawMode.OwnerDrawFixed;
            cbPalette.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cbPalette_DrawItem);

            // Add event handlers
            udXAngle.ValueChanged += new EventHandler(udXAngle_ValueChanged);
            // Handling LostFocus as well reads the box's Value again when focus leaves it, which
            // refreshes the angle and the ball after typed input.
            udXAngle.LostFocus += new EventHandler(udXAngle_ValueChanged);
            udYAngle.ValueChanged += new EventHandler(udYAngle_ValueChanged);
            udYAngle.LostFocus += new EventHandler(udYAngle_ValueChanged);
            pictureRotate.MouseDown += new MouseEventHandler(pictureRotate_MouseDown);
            pictureRotate.MouseUp += new MouseEventHandler(pictureRotate_MouseUp);
            pictureRotate.MouseMove += new MouseEventHandler(pictureRotate_MouseMove);
            pictureRotate.Paint += new PaintEventHandler(pictureRotate_Paint);
            // Both check boxes share one handler, because whether the rotation controls are
            // enabled depends on both of them.
            check3D.CheckedChanged += new EventHandler(Check3D_CheckedChanged);
            checkRotated.CheckedChanged += new EventHandler(Check3D_CheckedChanged);

            Controls.AddRange(new Control[] { groupColors, groupEffects, group3D });
            Size = new System.Drawing.Size(376, 222);
            TabIndex = 0;

            // The handlers are already attached at this point, so setting values here also fires
            // them; for example, setting udXAngle.Value re-runs SetAngles.
            UpdateControls();

            ResumeLayout(false);
        }

        public override void ReloadData()
        {
            bool check3DValue = check3D.Checked;
            // Casting the selected index to Stacked requires the combo items to be in the same
            // order as the enum values.
            Stacked stackedState = (Stacked)cbStacked.SelectedIndex;

            // Stacked
            if (stackedState != chart.AllSeries.Stacked)
                chart.AllSeries.Stacked = stackedState;

            // 3D
            chart.AxesStyle = (AxesStyle)cbAxes.SelectedIndex;
            Attributes3D atts = chart.View3D;
            atts.Cluster = checkCluster.Checked;
            atts.AngleX = angleX;
            atts.AngleY = angleY;
            atts.Rotated = checkRotated.Checked;
            atts.Enabled = check3DValue;

            // Smooth
            if (checkSmooth.CheckState != CheckState.Indeterminate)
                chart.Antialiasing = checkSmooth.Checked;

            // Palette
            if (cbPalette.SelectedIndex != -1)
                chart.Palette = ((IContainerX)chart).PaletteNames[cbPalette.SelectedIndex];

            // Back color
            int selColor = cbBackColor.SelectedId;
            // An id of -1 means no color was picked, and the chart's color is then kept.
            if (selColor != -1)
                chart.BackColor = MyAmbient.GetPaletteColor(selColor);

            // Inside color
            selColor = cbInsideColor.SelectedId;
            if (selColor != -1)
                chart.PlotAreaColor = MyAmbient.GetPaletteColor(selColor);

            // Requests a full repaint so that all the changes above become visible together.
            chart.ApplyRepaintFlags(RepaintFlags.All);
        }

        private void UpdateControls()
        {
            // Clustering can be edited only when the gallery type neither forces clustering nor
            // forbids it.
            checkCluster.Enabled = ((chart.AllSeries.TypeProp & (GalleryProp.MustCluster|GalleryProp.NoCluster)) == 0);

            //Assign values to the controls that affect 3D properties
            Attributes3D attributes3D = chart.View3D;
            check3D.Checked = attributes3D.Enabled;
			checkCluster.Checked = attributes3D.Cluster;
			checkRotated.Checked  = attributes3D.Rotated;
            angleX = attributes3D.AngleX; angleY = attributes3D.AngleY;
            cbStacked.SelectedIndex = (int)chart.AllSeries.Stacked;
            cbAxes.SelectedIndex = (int)chart.AxesStyle;
			checkSmooth.Checked = chart.Antialiasing;
            // Stored angles above 180 are folded into the negative range so they fit the up-down
            // limits; for example, 350 becomes -10.
            if (angleX > 180)
                angleX -= 360;
            if (angleY > 180)
                angleY -= 360;

            udXAngle.Value = angleX;
            udYAngle.Value = angleY;
            SetAngles();
            ComboBox.ObjectCollection cbPaletteItems = this.cbPalette.Items;
            string[] cbPaletteNames = ((IContainerX)chart).PaletteNames;
            string cbPaletteSelected = chart.Palette;
            if (cbPaletteNames != null) 
            {
                for(int i = 0, n = cbPaletteNames.Length; i < n; i++) 
                {
                    string name = cbPaletteNames[i];
                    // Only the text after the last dot is shown, so "A.B.C" is listed as "C"; a
                    // name without a dot is shown whole.
                    int ind = name.LastIndexOf('.');

                    string text = (ind != -1) ? name.Substring(ind + 1) : name;
                    int itemIndex = cbPaletteItems.Add(text);

                    // Only an exact match on the full name selects an item; with no match the
                    // index stays -1, and ReloadData then leaves the palette unchanged.
                    if (name == cbPaletteSelected)
                        cbPalette.SelectedIndex = itemIndex;
                }
            } 
            else 
            {
                // Without any palette names there is nothing to list, so the palette choice is
                // disabled.
                cbPalette.Enabled = false;
            }
            EnableControls();
        }

        private void EnableControls()
        {
            bool checked3D = check3D.Checked;
            // 3D can be toggled only when the chart allows 3D changes and the gallery type
            // supports 3D.
            check3D.Enabled = chart.IsChangeAllowed(AllowChanges.View3D) && (chart.AllSeries.TypeProp & GalleryProp.No3D) == 0;

            bool enabledRot = chart.IsChangeAllowed(AllowChanges.Rotate) && (chart.AllSeries.TypeProp & (GalleryProp.No3D | GalleryProp.No3DView)) == 0;
            checkRotated.Enabled = checked3D && enabledRot;

            // The picture and both angle boxes are enabled only when rotation is allowed, 3D is on
            // and rotation is checked.
            bool enabledFields = enabledRot && checked3D && checkRotated.Checked;
            pictureRotate.Enabled = enabledFields;
            udXAngle.Enabled = enabledFields;
            udYAngle.Enabled = enabledFields;

        }

        private void cbPalette_DrawItem(object sender, DrawItemEventArgs e)
        {
            string paletteArray;
            // A negative index is the combo's edit area when nothing is selected, so the chart's
            // current palette is drawn there.
            if (e.Index<0) // box not selected
                paletteArray = chart.Palette;
            else 
	            paletteArray = ((IContainerX)chart).PaletteNames[e.Index];

            if (paletteArray != null)
                AdornmentPainter.DrawPalette(e.Graphics, e.Bounds, paletteArray, (e.State & DrawItemState.Selected) != 0);
        }

        private void udXAngle_ValueChanged(object sender, EventArgs e)
        {
            // The value always lies within the up-down range, so it fits Int16; repainting moves
            // the ball to the position that SetAngles has just computed.
            angleX = System.Convert.ToInt16(udXAngle.Value, CultureInfo.CurrentCulture);
            SetAngles();
            pictureRotate.Invalidate();
        }

        private void udYAngle_ValueChanged(object sender, EventArgs e)
        {
            angleY = System.Convert.ToInt16(udYAngle.Value, CultureInfo.CurrentCulture);
            SetAngles();
            pictureRotate.Invalidate();
        }

        private void Check3D_CheckedChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        private void pictureRotate_MouseDown(object sender, MouseEventArgs e)
        {
            // Hit box of the ball, centred on rotBallsPoint; a drag starts only when the press
            // lands inside it.
            Rectangle rect = new Rectangle(rotBallsPoint.X - diaBall/2, rotBallsPoint.Y - diaBall/2, diaBall, diaBall);
            if (rect.Contains(e.X, e.Y)) {
                mouseTrue = true;
                try {
                    // Mouse capture keeps move events coming while the pointer is outside the
                    // picture; if capture throws a SecurityException, the drag goes on without it.
                    pictureRotate.Capture = true;
                }
                catch (System.Security.SecurityException) {
                }
            }
        }

        private void pictureRotate_MouseUp(object sender, MouseEventArgs e)
        {
            // Every mouse release ends the drag, wherever the pointer is.
            mouseTrue = false;
            try {
                pictureRotate.Capture = false;
            }
            catch (System.Security.SecurityException) {
            }
        }

        private void pictureRotate_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseTrue) {
                int width2 = pictureRotate.Width / 2;
                int height2 = pictureRotate.Height / 2;
                int dX = e.X - width2;
                // The offsets are measured from the picture's centre, with dY positive upward.
                int dY = height2 - e.Y;
                double dX2 = dX * dX;
                double dY2 = dY * dY;
                double radX2 = widthRot * widthRot;
                // Positions outside the sphere's outline are ignored, so the angles keep their
                // last values.
                if (dX2 + dY2 > radX2)
                    return;

                // m2 is the sphere's depth toward the viewer at this point; at the centre with a
                // radius of 55, m2 = 55 and both angles come out as 0.
                double m2 = System.Math.Sqrt(radX2 - dX2 - dY2);
                double m2sq = m2 * m2;
                double HsHypY = System.Math.Sqrt(m2sq + dY2);
                double HsHypX = System.Math.Sqrt(m2sq + dX2);
                if (HsHypY == 0) {
                    angleX = 0;
                } else {
                    // At the right edge (dX = 55, dY = 0), m2 = 0, so HsHypY = 0 and angleX = 0,
                    // while asin(0) = 0 gives angleY = 90 - 0 = 90.
                    double angX = System.Math.Acos(m2 / HsHypY);
                    angleX = (int)System.Math.Round(DravoTec.WinForms.GeometryHelper.RadiansToDegrees(angX));
                }

                if (HsHypX == 0) {
                    angleY = 0;
                } else {
                    double angY = System.Math.Asin(m2 / HsHypX);
                    angleY = 90 - (int)System.Math.Round(DravoTec.WinForms.GeometryHelper.RadiansToDegrees(angY));
                }

                // Holding Shift picks the back half of the sphere by mirroring Y; for example, 30
                // becomes 150.
                if ((ModifierKeys & Keys.Shift) != 0)
                    angleY = 180 - angleY;
                // The sqrt and acos steps yield only non-negative angles, so the pointer's
                // quadrant supplies the sign.
                if (dY < 0)
                    angleX = -angleX;
                if (dX < 0)
                    angleY = -angleY;
                if (angleX > 180)
                    angleX -= 360;
                if (angleY > 180)
                    angleY -= 360;
            // Setting the boxes fires their ValueChanged handlers, which recompute rotBallsPoint
            // and repaint; that is how the ball follows the pointer.
            udXAngle.Value = angleX;
            udYAngle.Value = angleY;
            }
        }

        private void pictureRotate_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rect;
            // Nothing is drawn while the picture is disabled.
            if (pictureRotate.Enabled) {
                // The left frame of the sprite is used when Y is within -90..90 (front half), and
                // the right frame otherwise.
                if (angleY <= 90 && angleY >= -90)
                    rect = new Rectangle(0, 0, diaBall, diaBall);
                else
                    rect = new Rectangle(diaBall, 0, diaBall, diaBall);
            } else {
                return;
            }
            e.Graphics.DrawImage(imgRotBalls, rotBallsPoint.X - diaBall/2, rotBallsPoint.Y - diaBall/2, rect, GraphicsUnit.Pixel);
        }

        private void SetAngles()
        {
            // Maps the angles back to a point on the sphere's outline, which is the inverse of the
            // drag mapping; cos(90 - angleY) equals sin(angleY).
            double sinAngX = System.Math.Sin(DravoTec.WinForms.GeometryHelper.DegreesToRadians(angleX));
            double cosAngX = System.Math.Cos(DravoTec.WinForms.GeometryHelper.DegreesToRadians(angleX));
            double cosAngZ = System.Math.Cos(DravoTec.WinForms.GeometryHelper.DegreesToRadians(90 - angleY));
            double radSqX = widthRot * widthRot;
            double den = 1 - sinAngX*sinAngX*cosAngZ*cosAngZ;
            double radEllipseY;
            // The denominator is zero only when both sines are ±1, for example at X = 90 and Y =
            // 90; the full radius is then used instead of dividing.
            if (den == 0) {
                radEllipseY = radSqX;
            } else {
                // With X = 0 and Y = 90, the denominator is 1 and the result is the full squared
                // radius, so ptX is the radius and the ball sits at the right edge, as in the drag
                // example.
                radEllipseY = System.Math.Abs(radSqX*cosAngZ*cosAngZ*cosAngX*cosAngX/den);
            }
            // Squared vertical offset of the ball; it is zero when angleX is 0.
            double radPow = System.Math.Abs((radSqX - radEllipseY) * sinAngX*sinAngX);
            int ptX = (int)System.Math.Sqrt(radEllipseY);
            int ptZ = (int)System.Math.Sqrt(radPow);
            // The square roots are non-negative, so the signs of the angles are put back here.
            if (angleY < 0)
                ptX = -ptX;
            if (angleX < 0)
                ptZ = -ptZ;
            int cx = pictureRotate.Width/2;
            int cy = pictureRotate.Height/2;
            // Screen Y grows downward, so the vertical offset is subtracted from the centre.
            rotBallsPoint.X = cx + ptX; rotBallsPoint.Y = cy - ptZ;
        }
        #endregion
    }

}
