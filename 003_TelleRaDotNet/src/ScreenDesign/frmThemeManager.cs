/*
 * Edits a Themes collection in place: the constructor keeps a byte snapshot of it, the list box
 * shows the theme names in collection order, and each button changes the collection and then
 * rebuilds the list through RefreshThemes with the index to select. Selecting a row copies that
 * theme's name and description into the text boxes, whose edits are written straight back to the
 * theme, and enables only the buttons that fit the selection. When the form closes with any result
 * but OK, the snapshot is restored; window settings are loaded and saved only when a connection
 * was given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Adds, removes, orders, renames, imports and exports the themes and edits a theme's
    /// default control style. The themes are changed in place; Cancel reverts them to what
    /// they were when the manager opened.
    /// </summary>
    public class frmThemeManager : Form
    {
        private Themes themes;
        private DBConnection connection;
        private byte[] savedThemes;
        /// <summary>
        /// True while the code itself fills the list or the text boxes, so the SelectedIndexChanged
        /// and TextChanged handlers ignore the events this raises.
        /// </summary>
        private bool inSetup;

        private ListBox lstThemes;
        private TextBox txtName;
        private TextBox txtDescription;
        private Button btnNew;
        private Button btnDelete;
        private Button btnMoveUp;
        private Button btnMoveDown;
        private Button btnEditDefaultStyle;
        private Button btnImport;
        private Button btnExport;
        private Button btnOK;
        private Button btnCancel;

        public frmThemeManager(Themes Themes, DBConnection Connection, int SelectedIndex)
        {
            InitializeComponent();
            themes = Themes;
            connection = Connection;
            // Taken before any handler can run, so Revert returns the themes to exactly what was
            // passed in.
            savedThemes = themes.SaveToBytes();
            RefreshThemes(SelectedIndex);
        }

        private Theme SelectedTheme
        {
            // The list index is used directly as the index into themes, which holds only because
            // RefreshThemes adds the names in collection order.
            get { return lstThemes.SelectedIndex < 0 ? null : themes[lstThemes.SelectedIndex]; }
        }

        private void RefreshThemes(int SelectIndex)
        {
            inSetup = true;
            lstThemes.Items.Clear();
            foreach (Theme theme in themes)
            {
                lstThemes.Items.Add(theme.Name);
            }
            inSetup = false;
            // Clamps the wanted index into range: with 3 themes, 5 becomes 2 and -4 becomes -1;
            // with no themes, Count - 1 is -1, so nothing is selected.
            lstThemes.SelectedIndex = Math.Max(-1, Math.Min(SelectIndex, lstThemes.Items.Count - 1));
            // Called directly so the text boxes and buttons are updated even when setting
            // SelectedIndex raises no event, as when it stays -1.
            lstThemes_SelectedIndexChanged(null, null);
        }

        private void lstThemes_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (inSetup)
                return;
            Theme theme = SelectedTheme;
            // Guarded so filling the boxes does not write the same values back into the theme.
            inSetup = true;
            txtName.Text = theme == null ? "" : theme.Name;
            txtDescription.Text = theme == null ? "" : theme.Description;
            inSetup = false;
            txtName.Enabled = theme != null;
            txtDescription.Enabled = theme != null;
            // Off for the last remaining theme, so this dialog cannot delete every theme.
            btnDelete.Enabled = theme != null && themes.Count > 1;
            btnMoveUp.Enabled = lstThemes.SelectedIndex > 0;
            btnMoveDown.Enabled = theme != null && lstThemes.SelectedIndex < themes.Count - 1;
            btnEditDefaultStyle.Enabled = theme != null;
            btnExport.Enabled = theme != null;
        }

        private void txtName_TextChanged(object sender, EventArgs e)
        {
            if (inSetup || SelectedTheme == null)
                return;
            SelectedTheme.Name = txtName.Text;
            inSetup = true;
            // Keeps the list text in step with the name as the user types; inSetup makes any
            // selection event from replacing the item be ignored.
            lstThemes.Items[lstThemes.SelectedIndex] = txtName.Text;
            inSetup = false;
        }

        private void txtDescription_TextChanged(object sender, EventArgs e)
        {
            if (inSetup || SelectedTheme == null)
                return;
            SelectedTheme.Description = txtDescription.Text;
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            Theme theme = Themes.CreatePlainTheme();
            theme.Name = "New Theme";
            themes.AddTheme(theme);
            RefreshThemes(themes.Count - 1);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (DialogResult.Yes == Err.AskQuestion(this, "Are you sure you want to delete the theme \"" + SelectedTheme.Name + "\"?", MessageBoxButtons.YesNo))
            {
                int index = lstThemes.SelectedIndex;
                themes.RemoveTheme(index);
                // Reselecting the old index picks the theme that moved into the gap, or the new
                // last theme when the deleted one was last, through the clamp in RefreshThemes.
                RefreshThemes(index);
            }
        }

        private void btnMove_Click(object sender, EventArgs e)
        {
            int index = lstThemes.SelectedIndex;
            // Both move buttons share this handler and the sender gives the direction; the enable
            // rules keep newIndex inside the list.
            int newIndex = sender == btnMoveUp ? index - 1 : index + 1;
            themes.MoveTheme(index, newIndex);
            RefreshThemes(newIndex);
        }

        private void btnEditDefaultStyle_Click(object sender, EventArgs e)
        {
            // The editor works on a clone, so cancelling it leaves the theme unchanged; only OK
            // assigns the edited copy.
            StyleInfo style = SelectedTheme.DefaultStyle.Clone();
            using (frmStyleEditor editor = new frmStyleEditor(null, style, connection == null ? null : connection.UserLogin))
            {
                if (editor.ShowDialog(this) == DialogResult.OK)
                    SelectedTheme.DefaultStyle = style;
            }
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "TelleRa Themes (*.mfthemes)|*.mfthemes|All Files (*.*)|*.*";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    foreach (Theme theme in Themes.LoadThemes(dialog.FileName))
                    {
                        themes.AddTheme(theme);
                    }
                    // Imported themes are appended after the existing ones and the last of them is
                    // selected.
                    RefreshThemes(themes.Count - 1);
                }
                catch (Exception ex)
                {
                    Err.ShowError(this, "The themes could not be imported: " + ex.Message);
                }
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "TelleRa Themes (*.mfthemes)|*.mfthemes";
                dialog.FileName = SelectedTheme.Name + ".mfthemes";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    // Only the selected theme is exported, wrapped in a one-element list.
                    Themes.ExportThemes(new List<Theme>(new Theme[] { SelectedTheme }), dialog.FileName);
                }
                catch (Exception ex)
                {
                    Err.ShowError(this, "The theme could not be exported: " + ex.Message);
                }
            }
        }

        private void frmThemeManager_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel, Escape and the close box all end here with a result other than OK, so all of
            // them restore the snapshot.
            if (DialogResult != DialogResult.OK)
                themes.Revert(savedThemes);
            if (connection != null)
                FormUI.SaveFormSettings(connection.UserLogin, this);
        }

        private void frmThemeManager_Load(object sender, EventArgs e)
        {
            if (connection != null)
                FormUI.RetrieveFormSettings(connection.UserLogin, this);
        }

        private void frmThemeManager_Paint(object sender, PaintEventArgs e)
        {
            FormUI.DrawBackground(this, e.Graphics);
        }

        private Button AddButton(string Text, int Top, EventHandler Click)
        {
            Button button = new Button();
            button.Text = Text;
            button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // Buttons form a column 120 wide at the right, anchored top-right so they stay beside
            // the list when the form is resized; callers space them 28 pixels apart.
            button.SetBounds(292, Top, 120, 25);
            button.Click += Click;
            this.Controls.Add(button);
            return button;
        }

        private void InitializeComponent()
        {
            this.lstThemes = new ListBox();
            this.txtName = new TextBox();
            this.txtDescription = new TextBox();
            this.SuspendLayout();

            this.lstThemes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lstThemes.SetBounds(12, 12, 270, 170);
            this.lstThemes.Name = "lstThemes";
            this.lstThemes.SelectedIndexChanged += new EventHandler(this.lstThemes_SelectedIndexChanged);

            Label lblName = new Label();
            lblName.Text = "&Name:";
            lblName.BackColor = Color.Transparent;
            lblName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            lblName.SetBounds(12, 194, 80, 20);
            this.txtName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtName.SetBounds(96, 192, 186, 22);
            this.txtName.TextChanged += new EventHandler(this.txtName_TextChanged);
            Label lblDescription = new Label();
            lblDescription.Text = "&Description:";
            lblDescription.BackColor = Color.Transparent;
            lblDescription.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            lblDescription.SetBounds(12, 222, 80, 20);
            this.txtDescription.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtDescription.SetBounds(96, 220, 186, 22);
            this.txtDescription.TextChanged += new EventHandler(this.txtDescription_TextChanged);
            this.Controls.AddRange(new Control[] { this.lstThemes, lblName, this.txtName, lblDescription, this.txtDescription });

            this.btnNew = AddButton("&New Theme", 12, new EventHandler(this.btnNew_Click));
            this.btnDelete = AddButton("De&lete", 40, new EventHandler(this.btnDelete_Click));
            this.btnMoveUp = AddButton("Move &Up", 68, new EventHandler(this.btnMove_Click));
            this.btnMoveDown = AddButton("Move Do&wn", 96, new EventHandler(this.btnMove_Click));
            this.btnEditDefaultStyle = AddButton("Default &Style...", 124, new EventHandler(this.btnEditDefaultStyle_Click));
            this.btnImport = AddButton("&Import...", 152, new EventHandler(this.btnImport_Click));
            this.btnExport = AddButton("&Export...", 180, new EventHandler(this.btnExport_Click));

            this.btnOK = new Button();
            this.btnOK.Text = "OK";
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.SetBounds(246, 256, 80, 25);
            this.btnCancel = new Button();
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.SetBounds(332, 256, 80, 25);
            this.Controls.AddRange(new Control[] { this.btnOK, this.btnCancel });

            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(424, 293);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Theme Manager";
            this.Load += new EventHandler(this.frmThemeManager_Load);
            this.FormClosing += new FormClosingEventHandler(this.frmThemeManager_FormClosing);
            this.Paint += new PaintEventHandler(this.frmThemeManager_Paint);
            this.ResumeLayout(false);
        }
    }
}
