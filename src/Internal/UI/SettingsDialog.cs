/*
 * Shows a modal, tabbed settings dialog whose pages come from the owner, and holds static
 * factories that build WinForms controls from resource values. Each factory follows one pattern:
 * set the lookup's base name, run ApplyControlProperties for shared values, then set type-specific
 * values, skipping any the lookup returns as null. Every page is bound in the constructor, and
 * loadedPages records which pages count as loaded. A page becomes loaded when it is selected at
 * start or when its tab is first chosen. OK and Apply validate the loaded pages, call ReloadData
 * on them, and then notify the target if it is a Chart. ShowSettingsDialog is the entry point and
 * returns true only when OK closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.UI
{
    internal sealed class SettingsDialog : System.Windows.Forms.Form
    {
        // Fields

        TabControl tabPages;
        Button okButton;
        Button cancelButton;
        Button applyButton;
        System.ComponentModel.Container components;
        /// <summary>
        /// Parallel to pages by index. A true entry means the page takes part in validation and
        /// ReloadData in ApplyChanges. Only the starting page begins true; the others turn true the
        /// first time their tab is selected.
        /// </summary>
        bool[] loadedPages;
        object target;
        ChartTabPageBase[] pages;
        System.Resources.ResourceSet resources;
        IUIObject uiObject;
        int selectedPage;

        // Constructors

        public SettingsDialog(object target, IUIObject uiObject, IItemProvider provider, System.Resources.ResourceSet resources, int selectedIndex)
        {
            // Must be stored before InitializeComponent, which builds its ResourceLookup from this
            // field; swapping the two lines would hand the lookup a null set.
            this.resources = resources;
            InitializeComponent();
            // Runs after InitializeComponent, so it replaces any AutoScaleBaseSize value that
            // ApplyFormProperties wrote into AutoScaleDimensions.
            AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            // The provider receives this dialog and decides the page list; its length fixes the
            // size of loadedPages.
            pages = provider.GetItems(this);
            loadedPages = new bool[pages.Length];
            this.target = target;
            this.uiObject = uiObject;
            // Pages are added in provider order, so tab index i always matches pages[i] and
            // loadedPages[i].
            foreach (ChartTabPageBase page in pages)
            {
                tabPages.Controls.Add(page);
                page.Bind(this.target, this.uiObject, this);
            }

            // A negative index becomes 0, so -1 opens the first tab. An index at or past the page
            // count, or an empty page array, throws on the next line.
            selectedPage = Math.Max(selectedIndex, 0);
            loadedPages[selectedPage] = true;
            // The page is already marked loaded, so if SelectedIndexChanged fires here, the
            // handler returns early instead of calling Bind on this page again.
            tabPages.SelectedIndex = selectedPage;
            FormBorderStyle = FormBorderStyle.FixedDialog;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        // Methods

        private void InitializeComponent()
        {
            ResourceLookup lookup = new ResourceLookup(resources, typeof(SettingsDialog));
            SuspendLayout();
            okButton = CreateButton(lookup, "btnOk");
            cancelButton = CreateButton(lookup, "btnCancel");
            applyButton = CreateButton(lookup, "btnApply");
            tabPages = CreateTabControl(lookup, "tabPages");
            okButton.Click += OnOkClick;
            cancelButton.Click += OnCancelClick;
            applyButton.Click += OnApplyClick;
            tabPages.SelectedIndexChanged += OnSelectedTabChanged;

            ApplyFormProperties(lookup, this);

            Controls.AddRange(new Control[] { cancelButton, okButton, applyButton, tabPages });
            MaximizeBox = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
        }

        /// <summary>
        /// Returns false without showing anything when the owner does not implement IItemProvider.
        /// The owner becomes the parent window only when it is a Control; otherwise ShowDialog gets
        /// null. The result is true only for DialogResult.OK, so Cancel gives false even after
        /// Apply has already written changes.
        /// </summary>
        internal static bool ShowSettingsDialog(object owner, object target, IUIObject uiObject, int selectedIndex, System.Resources.ResourceSet resources)
        {
            IItemProvider provider = owner as IItemProvider;

            if (provider == null)
                return false;

            SettingsDialog dialog = new SettingsDialog(target, uiObject, provider, resources, selectedIndex);
            bool result = dialog.ShowDialog(owner as Control) == DialogResult.OK;
            dialog.Dispose();
            return result;
        }

        /// <summary>
        /// Runs the tab handler once at load, so the current tab is marked and bound if it is not
        /// yet loaded. For the page chosen in the constructor it returns at once.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            OnSelectedTabChanged(null, null);
        }

        /// <summary>
        /// Binds pages lazily: the first selection of a tab marks it loaded and binds its page;
        /// later selections of the same tab do nothing.
        /// </summary>
        private void OnSelectedTabChanged(object sender, EventArgs e)
        {
            int index = tabPages.SelectedIndex;

            if (loadedPages[index])
                return;

            loadedPages[index] = true;
            pages[index].Bind(target, uiObject, this);
        }

        /// <summary>
        /// The base name is set to "$this" before any read, like every factory here, and
        /// ApplyControlProperties also copies it into the form's Name.
        /// </summary>
        internal static void ApplyFormProperties(ResourceLookup lookup, Form form)
        {
            object value;

            lookup.SetBaseName("$this");
            ApplyControlProperties(lookup, (Control)form);

            // The stored Size goes into AutoScaleDimensions through the implicit Size-to-SizeF
            // conversion. For this dialog the constructor overwrites it afterwards with 96 by 96.
            value = lookup.GetObject("AutoScaleBaseSize");
            if (value != null)
                form.AutoScaleDimensions = (System.Drawing.Size)value;

            value = lookup.GetObject("AutoScroll");
            if (value != null)
                form.AutoScroll = (bool)value;

            value = lookup.GetObject("AutoScrollMargin");
            if (value != null)
                form.AutoScrollMargin = (System.Drawing.Size)value;

            value = lookup.GetObject("AutoScrollMinSize");
            if (value != null)
                form.AutoScrollMinSize = (System.Drawing.Size)value;

            value = lookup.GetObject("BackgroundImage");
            if (value != null)
                form.BackgroundImage = (System.Drawing.Image)value;

            // It is set after ApplyControlProperties has run its DPI scaling on the form, so the
            // value is applied exactly as stored.
            value = lookup.GetObject("ClientSize");
            if (value != null)
                form.ClientSize = (System.Drawing.Size)value;

            value = lookup.GetObject("Icon");
            if (value != null)
                form.Icon = (System.Drawing.Icon)value;

            value = lookup.GetObject("MaximumSize");
            if (value != null)
                form.MaximumSize = (System.Drawing.Size)value;

            value = lookup.GetObject("MinimumSize");
            if (value != null)
                form.MinimumSize = (System.Drawing.Size)value;

            value = lookup.GetObject("StartPosition");
            if (value != null)
                form.StartPosition = (System.Windows.Forms.FormStartPosition)value;
        }

        /// <summary>
        /// Shared pass for every factory. A null from the lookup leaves that property at its
        /// default, except the two accessible strings, which are assigned even when null. Each cast
        /// expects the resource to hold that exact type; any other type throws
        /// InvalidCastException.
        /// </summary>
        internal static void ApplyControlProperties(ResourceLookup lookup, Control control)
        {
            object value;

            value = lookup.GetObject("Location");
            if (value != null)
                control.Location = (Point)value;

            value = lookup.GetObject("Size");
            if (value != null)
                control.Size = (Size)value;

            value = lookup.GetObject("TabIndex");
            if (value != null)
                control.TabIndex = (int)value;

            control.AccessibleDescription = lookup.GetString("AccessibleDescription");
            control.AccessibleName = lookup.GetString("AccessibleName");
            string text = lookup.GetString("Text");
            if (text != null)
                control.Text = text;

            value = lookup.GetObject("Anchor");
            if (value != null)
                control.Anchor = (System.Windows.Forms.AnchorStyles)value;

            value = lookup.GetObject("Cursor");
            if (value != null)
                control.Cursor = (System.Windows.Forms.Cursor)value;

            value = lookup.GetObject("Dock");
            if (value != null)
                control.Dock = (DockStyle)value;

            value = lookup.GetObject("Enabled");
            if (value != null)
                control.Enabled = (bool)value;

            value = lookup.GetObject("Font");
            if (value != null)
                control.Font = (System.Drawing.Font)value;

            value = lookup.GetObject("ImeMode");
            if (value != null)
                control.ImeMode = (System.Windows.Forms.ImeMode)value;

            value = lookup.GetObject("RightToLeft");
            if (value != null)
                control.RightToLeft = (System.Windows.Forms.RightToLeft)value;

            value = lookup.GetObject("Visible");
            if (value != null)
                control.Visible = (bool)value;

            // The name is whatever base name was set last, so callers must call SetBaseName with
            // this control's name before calling this method.
            control.Name = lookup.BaseName;

            // Scales once by ScreenDpi / 96, and the 96d keeps the division fractional. At 144 DPI
            // the factor is 1.5, so a child control at (8, 16) sized 80 by 24 becomes (12, 24)
            // sized 120 by 36. At 96 DPI nothing is scaled.
            if (ScaleInfoBase.ScreenDpi != 96)
            {
                float factor = (float)(ScaleInfoBase.ScreenDpi / 96d);
                control.Scale(new SizeF(factor, factor));
            }
        }

        /// <summary>
        /// Children are added between SuspendLayout and ResumeLayout, so layout runs once after all
        /// of them are in place. TabStop is forced off after the resource values are applied.
        /// </summary>
        internal static GroupBox CreateGroupBox(ResourceLookup lookup, string name, Control[] controls)
        {
            GroupBox groupBox = new GroupBox();
            lookup.SetBaseName(name);
            ApplyControlProperties(lookup, (Control)groupBox);

            object value = lookup.GetObject("BackgroundImage");
            if (value != null)
                groupBox.BackgroundImage = (Image)value;

            groupBox.TabStop = false;
            groupBox.SuspendLayout();
            groupBox.Controls.AddRange(controls);
            groupBox.ResumeLayout();
            return groupBox;
        }

        internal static Label CreateLabel(ResourceLookup lookup, string name)
        {
            object value;
            Label label = new Label();
            lookup.SetBaseName(name);

            // AutoSize is set before the shared pass, so Size and Text from the resources are
            // applied with AutoSize already in its final state. CreateTextBox uses the same order.
            value = lookup.GetObject("AutoSize");
            if (value != null)
                label.AutoSize = (bool)value;

            ApplyControlProperties(lookup, (Control)label);

            value = lookup.GetObject("Image");
            if (value != null)
                label.Image = (Image)value;

            value = lookup.GetObject("ImageAlign");
            if (value != null)
                label.ImageAlign = (ContentAlignment)value;

            value = lookup.GetObject("ImageIndex");
            if (value != null)
                label.ImageIndex = (int)value;

            value = lookup.GetObject("TextAlign");
            if (value != null)
                label.TextAlign = (ContentAlignment)value;

            return label;
        }

        internal static Button CreateButton(ResourceLookup lookup, string name)
        {
            object value;
            Button button = new Button();
            lookup.SetBaseName(name);
            ApplyControlProperties(lookup, (Control)button);

            value = lookup.GetObject("BackgroundImage");
            if (value != null)
                button.BackgroundImage = (Image)value;

            value = lookup.GetObject("FlatStyle");
            if (value != null)
                button.FlatStyle = (FlatStyle)value;

            value = lookup.GetObject("Image");
            if (value != null)
                button.Image = (Image)value;

            value = lookup.GetObject("ImageAlign");
            if (value != null)
                button.ImageAlign = (ContentAlignment)value;

            value = lookup.GetObject("ImageIndex");
            if (value != null)
                button.ImageIndex = (int)value;

            value = lookup.GetObject("TextAlign");
            if (value != null)
                button.TextAlign = (ContentAlignment)value;

            return button;
        }

        /// <summary>
        /// SelectedIndex read here applies to a control that has no pages yet. The dialog
        /// constructor sets the final selection after adding the pages.
        /// </summary>
        private static TabControl CreateTabControl(ResourceLookup lookup, string name)
        {
            object value;
            TabControl tabControl = new TabControl();
            lookup.SetBaseName(name);
            ApplyControlProperties(lookup, (Control)tabControl);

            value = lookup.GetObject("Alignment");
            if (value != null)
                tabControl.Alignment = (TabAlignment)value;

            value = lookup.GetObject("Appearance");
            if (value != null)
                tabControl.Appearance = (TabAppearance)value;

            value = lookup.GetObject("BackgroundImage");
            if (value != null)
                tabControl.BackgroundImage = (Image)value;

            value = lookup.GetObject("ItemSize");
            if (value != null)
                tabControl.ItemSize = (Size)value;

            value = lookup.GetObject("Padding");
            if (value != null)
                tabControl.Padding = (Point)value;

            value = lookup.GetObject("SelectedIndex");
            if (value != null)
                tabControl.SelectedIndex = (int)value;

            value = lookup.GetObject("ShowToolTips");
            if (value != null)
                tabControl.ShowToolTips = (bool)value;

            return tabControl;
        }

        /// <summary>
        /// Shared by the plain and command combo factories, so both kinds get identical resource
        /// handling before any items are added.
        /// </summary>
        private static void ApplyComboBoxProperties(ComboBox comboBox, ResourceLookup lookup, string name)
        {
            object value;
            lookup.SetBaseName(name);
            ApplyControlProperties(lookup, (Control)comboBox);

            value = lookup.GetObject("BackgroundImage");
            if (value != null)
                comboBox.BackgroundImage = (Image)value;

            value = lookup.GetObject("IntegralHeight");
            if (value != null)
                comboBox.IntegralHeight = (bool)value;

            value = lookup.GetObject("MaxLength");
            if (value != null)
                comboBox.MaxLength = (int)value;

            value = lookup.GetObject("ItemHeight");
            // ItemHeight is a plain number that Control.Scale does not touch, so it goes through
            // LogicalToScreen instead.
            if (value != null)
                comboBox.ItemHeight = ScaleInfoBase.LogicalToScreen((int)value);

            value = lookup.GetObject("MaxDropDownItems");
            if (value != null)
                comboBox.MaxDropDownItems = (int)value;

            // Set after all resource values, so the user can only pick listed items and never type
            // free text.
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        internal static ComboBox CreateComboBox(ResourceLookup lookup, string name)
        {
            ComboBox comboBox = new ComboBox();
            ApplyComboBoxProperties(comboBox, lookup, name);
            return comboBox;
        }

        /// <summary>
        /// Items are filled only after the resource properties are applied; first, last and
        /// selected pass to PopulateItems unchanged.
        /// </summary>
        internal static CommandComboBox CreateCommandComboBox(ResourceLookup lookup, string name, CommandCollection commands, int first, int last, int selected)
        {
            CommandComboBox comboBox = new CommandComboBox(commands);
            ApplyComboBoxProperties(comboBox, lookup, name);
            comboBox.PopulateItems(first, last, selected);
            return comboBox;
        }

        /// <summary>
        /// The command range goes to the constructor, and only the shared control properties are
        /// applied afterwards.
        /// </summary>
        internal static CommandPickerControl CreateCommandPanel(ResourceLookup lookup, string name, CommandCollection commands, int first, int last)
        {
            CommandPickerControl picker = new CommandPickerControl(commands, first, last);
            lookup.SetBaseName(name);
            ApplyControlProperties(lookup, (Control)picker);
            return picker;
        }

        /// <summary>
        /// Items come from the resources argument directly, not through the lookup, using keys made
        /// of the prefix plus 0, 1, 2 and so on until the first missing key. With prefix "cmbKind",
        /// keys "cmbKind0" and "cmbKind1" present and "cmbKind2" missing, the box gets two items
        /// even if "cmbKind3" exists.
        /// </summary>
        internal static ComboBox CreateComboBoxWithItems(ResourceLookup lookup, string name, System.Resources.ResourceSet resources, string keyPrefix)
        {
            ComboBox comboBox = CreateComboBox(lookup, name);
            ComboBox.ObjectCollection items = comboBox.Items;
            StringBuilder key = new StringBuilder(keyPrefix);
            int prefixLength = keyPrefix.Length;
            int index = 0;

            while (true)
            {
                // Cutting the builder back to the prefix length reuses one buffer for every key
                // instead of building each key from scratch.
                key.Length = prefixLength;
                key.Append(index);
                string text = resources.GetString(key.ToString());

                // GetString on a ResourceSet returns null for a missing key, which ends the list;
                // an empty-string entry still counts as an item.
                if (text == null)
                    break;

                items.Add(text);
                index++;
            }

            return comboBox;
        }

        internal static CheckBox CreateCheckBox(ResourceLookup lookup, string name)
        {
            object value;
            CheckBox checkBox = new CheckBox();
            lookup.SetBaseName(name);
            ApplyControlProperties(lookup, (Control)checkBox);

            value = lookup.GetObject("Appearance");
            if (value != null)
                checkBox.Appearance = (System.Windows.Forms.Appearance)value;

            value = lookup.GetObject("BackgroundImage");
            if (value != null)
                checkBox.BackgroundImage = (Image)value;

            value = lookup.GetObject("CheckAlign");
            if (value != null)
                checkBox.CheckAlign = (ContentAlignment)value;

            value = lookup.GetObject("FlatStyle");
            if (value != null)
                checkBox.FlatStyle = (FlatStyle)value;

            value = lookup.GetObject("Image");
            if (value != null)
                checkBox.Image = (Image)value;

            value = lookup.GetObject("ImageAlign");
            if (value != null)
                checkBox.ImageAlign = (ContentAlignment)value;

            value = lookup.GetObject("ImageIndex");
            if (value != null)
                checkBox.ImageIndex = (int)value;

            value = lookup.GetObject("TextAlign");
            if (value != null)
                checkBox.TextAlign = (ContentAlignment)value;

            return checkBox;
        }

        internal static RadioButton CreateRadioButton(ResourceLookup lookup, string name)
        {
            object value;
            RadioButton radioButton = new RadioButton();
            lookup.SetBaseName(name);
            ApplyControlProperties(lookup, (Control)radioButton);

            value = lookup.GetObject("Appearance");
            if (value != null)
                radioButton.Appearance = (System.Windows.Forms.Appearance)value;

            value = lookup.GetObject("BackgroundImage");
            if (value != null)
                radioButton.BackgroundImage = (Image)value;

            value = lookup.GetObject("CheckAlign");
            if (value != null)
                radioButton.CheckAlign = (ContentAlignment)value;

            value = lookup.GetObject("FlatStyle");
            if (value != null)
                radioButton.FlatStyle = (FlatStyle)value;

            value = lookup.GetObject("Image");
            if (value != null)
                radioButton.Image = (Image)value;

            value = lookup.GetObject("ImageAlign");
            if (value != null)
                radioButton.ImageAlign = (ContentAlignment)value;

            value = lookup.GetObject("ImageIndex");
            if (value != null)
                radioButton.ImageIndex = (int)value;

            value = lookup.GetObject("TextAlign");
            if (value != null)
                radioButton.TextAlign = (ContentAlignment)value;

            return radioButton;
        }

        internal static TextBox CreateTextBox(ResourceLookup lookup, string name)
        {
            object value;
            TextBox textBox = new TextBox();
            lookup.SetBaseName(name);

            value = lookup.GetObject("AutoSize");
            if (value != null)
                textBox.AutoSize = (bool)value;

            ApplyControlProperties(lookup, (Control)textBox);

            value = lookup.GetObject("BackgroundImage");
            if (value != null)
                textBox.BackgroundImage = (Image)value;

            value = lookup.GetObject("TextAlign");
            if (value != null)
                textBox.TextAlign = (HorizontalAlignment)value;

            value = lookup.GetObject("MaxLength");
            if (value != null)
                textBox.MaxLength = (int)value;

            value = lookup.GetObject("Multiline");
            if (value != null)
                textBox.Multiline = (bool)value;

            value = lookup.GetObject("PasswordChar");
            if (value != null)
                textBox.PasswordChar = (char)value;

            value = lookup.GetObject("ScrollBars");
            if (value != null)
                textBox.ScrollBars = (System.Windows.Forms.ScrollBars)value;

            value = lookup.GetObject("WordWrap");
            if (value != null)
                textBox.WordWrap = (bool)value;

            return textBox;
        }

        internal static Panel CreatePanel(ResourceLookup lookup, string name)
        {
            object value;
            Panel panel = new Panel();
            lookup.SetBaseName(name);
            ApplyControlProperties(lookup, (Control)panel);

            value = lookup.GetObject("AutoScroll");
            if (value != null)
                panel.AutoScroll = (bool)value;

            value = lookup.GetObject("AutoScrollMargin");
            if (value != null)
                panel.AutoScrollMargin = (Size)value;

            value = lookup.GetObject("AutoScrollMinSize");
            if (value != null)
                panel.AutoScrollMinSize = (Size)value;

            value = lookup.GetObject("BackgroundImage");
            if (value != null)
                panel.BackgroundImage = (Image)value;

            return panel;
        }

        internal static NumericUpDown CreateNumericUpDown(ResourceLookup lookup, string name)
        {
            object value;
            NumericUpDown upDown = new NumericUpDown();
            lookup.SetBaseName(name);
            ApplyControlProperties(lookup, (Control)upDown);

            value = lookup.GetObject("TextAlign");
            if (value != null)
                upDown.TextAlign = (HorizontalAlignment)value;

            value = lookup.GetObject("ThousandsSeparator");
            if (value != null)
                upDown.ThousandsSeparator = (bool)value;

            value = lookup.GetObject("UpDownAlign");
            if (value != null)
                upDown.UpDownAlign = (LeftRightAlignment)value;

            return upDown;
        }

        internal static PictureBox CreatePictureBox(ResourceLookup lookup, string name)
        {
            object value;
            PictureBox pictureBox = new PictureBox();
            lookup.SetBaseName(name);
            ApplyControlProperties(lookup, (Control)pictureBox);

            value = lookup.GetObject("BackgroundImage");
            if (value != null)
                pictureBox.BackgroundImage = (Image)value;

            value = lookup.GetObject("Image");
            if (value != null)
                pictureBox.Image = (Image)value;

            value = lookup.GetObject("SizeMode");
            if (value != null)
                pictureBox.SizeMode = (PictureBoxSizeMode)value;

            // Like the group box, the picture box is kept out of the Tab order whatever the
            // resources say.
            pictureBox.TabStop = false;
            return pictureBox;
        }

        /// <summary>
        /// Two passes. The first returns false at the first loaded page whose IsValid fails, before
        /// any page has ReloadData called, so nothing is written while any loaded page is invalid.
        /// Pages never shown are neither validated nor written.
        /// </summary>
        private bool ApplyChanges()
        {
            int count = pages.Length;

            for (int i = 0; i < count; i++)
            {
                if (loadedPages[i] && !pages[i].IsValid())
                    return false;
            }

            for (int i = 0; i < count; i++)
            {
                if (loadedPages[i])
                    pages[i].ReloadData();
            }

            // Only a Chart target is notified. The command event carries id 29696 and uiObject,
            // which must implement IHitTestElement or the cast throws.
            Chart chart = target as Chart;

            if (chart != null)
            {
                CommandUIEventArgs args = new CommandUIEventArgs(29696, (IHitTestElement)uiObject);
                chart.OnInternalCommand(args);

                // A handler that sets Handled makes the method return false, so OK leaves the
                // dialog open and RaiseUserChanged is skipped. Data the pages already wrote stays
                // written. A non-Chart target returns true right after the pages are written.
                if (args.Handled)
                    return false;

                chart.RaiseUserChanged();
            }

            return true;
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it and ends ShowDialog with OK. If
        /// ApplyChanges fails, no result is set and the dialog stays open.
        /// </summary>
        private void OnOkClick(object sender, System.EventArgs e)
        {
            if (ApplyChanges())
            {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Applies without closing. The result is ignored, so a failure leaves the dialog open with
        /// no response from this handler.
        /// </summary>
        private void OnApplyClick(object sender, System.EventArgs e)
        {
            ApplyChanges();
        }

        /// <summary>
        /// Closing a modal form ends ShowDialog with DialogResult.Cancel, so ShowSettingsDialog
        /// returns false. Changes already written by Apply are not undone here.
        /// </summary>
        private void OnCancelClick(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
