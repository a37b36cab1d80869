/*
 * Edits one layout's settings in a dialog. The constructor loads the layout's name, device, sizes
 * and flags into the controls while inSetup is set, so the change handlers do not overwrite what
 * was loaded. Choosing a device rebuilds the preset list. Choosing a preset fills the sizes and
 * flags, and sometimes the name. EnableControls ties the landscape fields to the multiple-views
 * box and the picture to the preset. btnOK_Click checks the name, then writes every value back to
 * the layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.UserInterface;
using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Edits a layout's name, target device, preset (SystemPresets) and page sizes. The layout is
    /// changed only on OK; a new layout also gets the theme's page look then.
    /// </summary>
    public class frmLayoutDetails : Form
    {
        /// <summary>
        /// Applied to the layout on OK, only when newLayout is set.
        /// </summary>
        private Theme theme;
        private TaskDesigner task;
        private MFScreenLayout layout;
        private bool newLayout;
        /// <summary>
        /// True while the constructor fills the controls. The device and preset handlers then skip
        /// work that would rebuild the preset list or replace the stored sizes with preset sizes.
        /// </summary>
        private bool inSetup;

        private TextBox txtName;
        private ComboBox cmbDevice;
        private ListBox lstPresets;
        private PictureBox picPreset;
        private NumericUpDown numPortraitWidth;
        private NumericUpDown numPortraitHeight;
        private NumericUpDown numLandscapeWidth;
        private NumericUpDown numLandscapeHeight;
        private CheckBox chkMultipleViews;
        private CheckBox chkSizable;
        private Button btnOK;
        private Button btnCancel;

        public frmLayoutDetails(Theme Theme, TaskDesigner Task, MFScreenLayout Layout, bool NewLayout)
        {
            InitializeComponent();
            theme = Theme;
            task = Task;
            layout = Layout;
            newLayout = NewLayout;

            inSetup = true;
            txtName.Text = layout.Name;
            foreach (ScreenLayoutType type in Enum.GetValues(typeof(ScreenLayoutType)))
            {
                cmbDevice.Items.Add(new ListEntry<ScreenLayoutType>(EnumDescription<ScreenLayoutType>.GetDisplayName(type), type));
                // Setting SelectedIndex raises cmbDevice_SelectedIndexChanged, which returns at
                // once because inSetup is set.
                if (type == layout.TargetDevice)
                    cmbDevice.SelectedIndex = cmbDevice.Items.Count - 1;
            }
            // Setting Value outside Minimum..Maximum throws, so stored sizes are clamped into the
            // 20 to 10000 range first. For example, a stored width of 5 shows as 20 and is saved
            // as 20 if OK is pressed.
            numPortraitWidth.Value = Math.Max(numPortraitWidth.Minimum, Math.Min(numPortraitWidth.Maximum, layout.PortraitWidth));
            numPortraitHeight.Value = Math.Max(numPortraitHeight.Minimum, Math.Min(numPortraitHeight.Maximum, layout.PortraitHeight));
            numLandscapeWidth.Value = Math.Max(numLandscapeWidth.Minimum, Math.Min(numLandscapeWidth.Maximum, layout.LandscapeWidth));
            numLandscapeHeight.Value = Math.Max(numLandscapeHeight.Minimum, Math.Min(numLandscapeHeight.Maximum, layout.LandscapeHeight));
            chkMultipleViews.Checked = layout.SupportsMultipleViews;
            chkSizable.Checked = layout.Sizable;
            // If FindPreset returns null, FillPresets ends with Custom selected.
            FillPresets(SystemPresets.FindPreset(layout.TargetDevice, layout.TargetSystemTags));
            inSetup = false;
            // Runs after every value is in place, so the landscape fields and the picture match
            // the final state.
            EnableControls();
        }

        private ScreenLayoutType SelectedDevice
        {
            // Falls back to the layout's own device when nothing is selected, for example when no
            // enum value equalled TargetDevice.
            get { return cmbDevice.SelectedItem == null ? layout.TargetDevice : ((ListEntry<ScreenLayoutType>)cmbDevice.SelectedItem).Value; }
        }

        /// <summary>
        /// The selected preset, or null for a custom layout (the last entry).
        /// </summary>
        private SystemPresetEntry SelectedPreset
        {
            // The Custom entry is a plain string, not a ListEntry, which is why it maps to null.
            get { return lstPresets.SelectedItem is ListEntry<SystemPresetEntry> ? ((ListEntry<SystemPresetEntry>)lstPresets.SelectedItem).Value : null; }
        }

        /// <summary>
        /// Lists the selected device's presets and selects the one whose tags match Select. If
        /// several match, the last match stays selected. When Select is null or nothing matches,
        /// Custom is selected. Outside setup, a selection raises lstPresets_SelectedIndexChanged,
        /// which applies that preset.
        /// </summary>
        private void FillPresets(SystemPresetEntry Select)
        {
            lstPresets.Items.Clear();
            foreach (SystemPresetEntry preset in SystemPresets.GetPresets(SelectedDevice))
            {
                lstPresets.Items.Add(new ListEntry<SystemPresetEntry>(preset.DisplayName, preset));
                if (Select != null && preset.HasSameTags(Select.SystemTags))
                    lstPresets.SelectedIndex = lstPresets.Items.Count - 1;
            }
            // Added after the presets, so Custom is always the last entry and serves as the
            // fallback selection.
            lstPresets.Items.Add("Custom");
            if (lstPresets.SelectedIndex < 0)
                lstPresets.SelectedIndex = lstPresets.Items.Count - 1;
        }

        private void EnableControls()
        {
            numLandscapeWidth.Enabled = chkMultipleViews.Checked;
            numLandscapeHeight.Enabled = chkMultipleViews.Checked;
            // For Custom, picPreset shows SystemPresets.ImageCustom instead of a preset image.
            picPreset.Image = SelectedPreset == null ? SystemPresets.ImageCustom : SelectedPreset.PresetImage;
        }

        private void cmbDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (inSetup)
                return;
            // Passing null selects Custom. A device change therefore keeps the current sizes until
            // a preset is picked.
            FillPresets(null);
        }

        /// <summary>
        /// A preset gives its sizes (in inches, at the screen's DPI), its sizing and view support
        /// and, for an empty name, its default layout name.
        /// </summary>
        private void lstPresets_SelectedIndexChanged(object sender, EventArgs e)
        {
            SystemPresetEntry preset = SelectedPreset;
            if (!inSetup && preset != null)
            {
                SizeF dpi = UI.CurrentDPI;
                // For example, a preset width of 2.5 inches at 96 DPI gives 240. Each result is
                // capped at the box's Maximum.
                numPortraitWidth.Value = Math.Min(numPortraitWidth.Maximum, (decimal)Math.Round(preset.DefaultPortraitSize.Width * dpi.Width));
                numPortraitHeight.Value = Math.Min(numPortraitHeight.Maximum, (decimal)Math.Round(preset.DefaultPortraitSize.Height * dpi.Height));
                numLandscapeWidth.Value = Math.Min(numLandscapeWidth.Maximum, (decimal)Math.Round(preset.DefaultLandscapeSize.Width * dpi.Width));
                numLandscapeHeight.Value = Math.Min(numLandscapeHeight.Maximum, (decimal)Math.Round(preset.DefaultLandscapeSize.Height * dpi.Height));
                chkSizable.Checked = preset.Sizable;
                chkMultipleViews.Checked = preset.SupportsMultiplePageViews;
                // A name the user has already typed is kept.
                if (txtName.Text.Trim().Length == 0)
                    txtName.Text = preset.NewLayoutDefaultName;
            }
            EnableControls();
        }

        private void chkMultipleViews_CheckedChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Nothing is written to the layout until the name passes this check, so a rejected OK
            // leaves the layout untouched.
            if (txtName.Text.Trim().Length == 0)
            {
                Err.ShowError(this, "Please enter a name for this layout.");
                return;
            }
            layout.Name = txtName.Text.Trim();
            layout.TargetDevice = SelectedDevice;
            // With Custom chosen, the layout keeps its earlier system tags.
            if (SelectedPreset != null)
                layout.TargetSystemTags = SelectedPreset.SystemTags;
            layout.PortraitWidth = (int)numPortraitWidth.Value;
            layout.PortraitHeight = (int)numPortraitHeight.Value;
            layout.LandscapeWidth = (int)numLandscapeWidth.Value;
            layout.LandscapeHeight = (int)numLandscapeHeight.Value;
            layout.SupportsMultipleViews = chkMultipleViews.Checked;
            layout.Sizable = chkSizable.Checked;
            // Editing an existing layout leaves its look as it was.
            if (newLayout)
                AuthoringUtility.ApplyThemeToLayout(theme, layout, task.Task);
            DialogResult = DialogResult.OK;
        }

        private void frmLayoutDetails_Paint(object sender, PaintEventArgs e)
        {
            FormUI.DrawBackground(this, e.Graphics);
        }

        /// <summary>
        /// Adds a caption and a size box at height Top and returns the box. All four size boxes
        /// share the 20 to 10000 range that the constructor clamps to.
        /// </summary>
        private NumericUpDown AddSize(string Caption, int Top)
        {
            Label label = new Label();
            label.Text = Caption;
            label.BackColor = Color.Transparent;
            label.SetBounds(12, Top + 2, 130, 20);
            NumericUpDown num = new NumericUpDown();
            num.Minimum = 20;
            num.Maximum = 10000;
            num.SetBounds(150, Top, 80, 22);
            this.Controls.Add(label);
            this.Controls.Add(num);
            return num;
        }

        private void InitializeComponent()
        {
            this.txtName = new TextBox();
            this.cmbDevice = new ComboBox();
            this.lstPresets = new ListBox();
            this.picPreset = new PictureBox();
            this.chkMultipleViews = new CheckBox();
            this.chkSizable = new CheckBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            Label lblName = new Label();
            lblName.Text = "&Name:";
            lblName.BackColor = Color.Transparent;
            lblName.SetBounds(12, 14, 130, 20);
            this.txtName.SetBounds(150, 12, 230, 22);
            this.txtName.Name = "txtName";

            Label lblDevice = new Label();
            lblDevice.Text = "&Target device:";
            lblDevice.BackColor = Color.Transparent;
            lblDevice.SetBounds(12, 42, 130, 20);
            this.cmbDevice.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbDevice.SetBounds(150, 40, 230, 22);
            this.cmbDevice.Name = "cmbDevice";
            this.cmbDevice.SelectedIndexChanged += new EventHandler(this.cmbDevice_SelectedIndexChanged);

            Label lblPreset = new Label();
            lblPreset.Text = "&Preset:";
            lblPreset.BackColor = Color.Transparent;
            lblPreset.SetBounds(12, 70, 130, 20);
            this.lstPresets.SetBounds(150, 68, 150, 96);
            this.lstPresets.Name = "lstPresets";
            this.lstPresets.SelectedIndexChanged += new EventHandler(this.lstPresets_SelectedIndexChanged);
            this.picPreset.SetBounds(308, 68, 72, 96);
            this.picPreset.SizeMode = PictureBoxSizeMode.Zoom;
            this.picPreset.BackColor = Color.Transparent;

            this.Controls.AddRange(new Control[] { lblName, this.txtName, lblDevice, this.cmbDevice, lblPreset, this.lstPresets, this.picPreset });
            this.numPortraitWidth = AddSize("Portrait width:", 174);
            this.numPortraitHeight = AddSize("Portrait height:", 202);
            this.numLandscapeWidth = AddSize("Landscape width:", 230);
            this.numLandscapeHeight = AddSize("Landscape height:", 258);

            this.chkMultipleViews.Text = "Supports &landscape and portrait views";
            this.chkMultipleViews.BackColor = Color.Transparent;
            this.chkMultipleViews.SetBounds(12, 290, 368, 22);
            this.chkMultipleViews.CheckedChanged += new EventHandler(this.chkMultipleViews_CheckedChanged);
            this.chkSizable.Text = "Pages are &sizable";
            this.chkSizable.BackColor = Color.Transparent;
            this.chkSizable.SetBounds(12, 314, 368, 22);

            this.btnOK.Text = "OK";
            this.btnOK.SetBounds(214, 346, 80, 25);
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.SetBounds(300, 346, 80, 25);
            this.Controls.AddRange(new Control[] { this.chkMultipleViews, this.chkSizable, this.btnOK, this.btnCancel });

            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(392, 383);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Layout Details";
            this.Paint += new PaintEventHandler(this.frmLayoutDetails_Paint);
            this.ResumeLayout(false);
        }
    }
}
