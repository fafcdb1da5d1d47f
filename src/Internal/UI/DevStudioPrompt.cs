namespace DravoTec.WinForms.Internal.UI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    ///    The prompt dialog that lets the user choose between showing the chart and getting more information.
    /// </summary>
    internal sealed class DevStudioPromptDialog : Form
    {
        #region Data Members

        private RadioButton rbShowChart;
        private RadioButton rbMoreInfo;
        private Button btOK;
        public bool ShowMoreInfo = false;
        #endregion

        #region Constructor
        /// <summary>
        ///    Creates a new instance of the DevStudioPromptDialog class.
        /// </summary>
        public DevStudioPromptDialog(Chart chart)
        {
            System.Resources.ResourceSet resourceSet = chart.GetResourceSetFor("UI.DevStudioPrompt", typeof(ResourceSetOptimized));
            ResourceLookup resHelper = new ResourceLookup(resourceSet, typeof(DevStudioPromptDialog));
            SettingsDialog.ApplyFormProperties(resHelper, this);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            SuspendLayout();
            for (int i = 1; i <= 4; ++i)
                Controls.Add(SettingsDialog.CreateLabel(resHelper, string.Format(System.Globalization.CultureInfo.InvariantCulture, "lbMsg{0}", i)));
            rbShowChart = SettingsDialog.CreateRadioButton(resHelper, "rbShowChart");
            rbMoreInfo = SettingsDialog.CreateRadioButton(resHelper, "rbMoreInfo");
            btOK = SettingsDialog.CreateButton(resHelper, "btOK");
            btOK.Enabled = false;
            EventHandler checkedHandler = new System.EventHandler(CheckedHandler);
            rbShowChart.Click += checkedHandler;
            rbMoreInfo.Click += checkedHandler;
            btOK.Click += new EventHandler(CloseHandler);
            Controls.AddRange(new Control[] {rbShowChart, rbMoreInfo, btOK});
            ResumeLayout();
        }
        #endregion

        #region Event Handlers

        private void CheckedHandler(object sender, EventArgs e)
        {
            btOK.Enabled = true;
        }

        private void CloseHandler(object sender, EventArgs e)
        {
            ShowMoreInfo = rbMoreInfo.Checked;
            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion

        #region Code

        #region Windows Form Designer generated code
        /// <summary>
        ///    This method is required for Windows Form Designer support.
        ///    Do not change the method contents inside the source code editor. The Forms designer might
        ///    not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // Form
            //
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "DevStudioPrompt";
            this.Opacity = 0.75D;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
        #endregion

        #endregion
    }
}
