/*
 * Shows one page's name and views. New views are collected in newViews and applied, along with the
 * name, only when OK is pressed. The name box offers each non-empty page name from the given
 * layouts once. Layouts may be null, which leaves only free typing. Adding a view is refused when
 * the list already shows the same name and orientation, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Edits a page's name (offering the page names the app's layouts already use, so pages can
    /// be matched across layouts) and adds named portrait or landscape views to it. Changes are
    /// made on OK.
    /// </summary>
    public class frmPageDetails : Form
    {
        private MFPage page;
        /// <summary>
        /// Views added in this dialog, as pairs of name and landscape flag, in the order they were
        /// added. Cancel discards them.
        /// </summary>
        private List<KeyValuePair<string, bool>> newViews = new List<KeyValuePair<string, bool>>();

        private ComboBox cmbName;
        private ListBox lstViews;
        private TextBox txtViewName;
        private CheckBox chkLandscape;
        private Button btnAddView;
        private Button btnOK;
        private Button btnCancel;

        public frmPageDetails(MFScreenLayoutCollection Layouts, MFPage Page)
        {
            InitializeComponent();
            page = Page;

            if (Layouts != null)
            {
                foreach (string name in Layouts.GetPageNames())
                {
                    if (name.Length > 0 && !cmbName.Items.Contains(name))
                        cmbName.Items.Add(name);
                }
            }
            // Text is set directly, so a name that is not in the list still shows.
            cmbName.Text = page.Name;

            for (uint i = 0; i < page.PageViewCount; i++)
            {
                lstViews.Items.Add(ViewText(page[i].ViewName, page[i].IsLandscape));
            }
            // Further views are only kept by layouts that support several views.
            bool multipleViews = page.Parent.SupportsMultipleViews;
            txtViewName.Enabled = multipleViews;
            chkLandscape.Enabled = multipleViews;
            btnAddView.Enabled = multipleViews;
        }

        private static string ViewText(string ViewName, bool IsLandscape)
        {
            // An empty view name is the default view. btnAddView_Click compares this text to
            // detect duplicates.
            return (ViewName.Length == 0 ? "(Default)" : ViewName) + " - " + (IsLandscape ? "Landscape" : "Portrait");
        }

        private void btnAddView_Click(object sender, EventArgs e)
        {
            string viewName = txtViewName.Text.Trim();
            string text = ViewText(viewName, chkLandscape.Checked);
            // Duplicates are found by comparing display text, so both existing and newly added
            // views are checked. For example, adding Wide as landscape is refused when "wide -
            // Landscape" is already listed.
            foreach (object item in lstViews.Items)
            {
                if (string.Equals((string)item, text, StringComparison.OrdinalIgnoreCase))
                {
                    Err.ShowError(this, "The page already has this view.");
                    return;
                }
            }
            newViews.Add(new KeyValuePair<string, bool>(viewName, chkLandscape.Checked));
            lstViews.Items.Add(text);
            // Only the name box is cleared; the Landscape box keeps its state for the next view.
            txtViewName.Text = "";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The name is saved trimmed and may be empty.
            page.Name = cmbName.Text.Trim();
            foreach (KeyValuePair<string, bool> view in newViews)
            {
                page.AddPageView(view.Key, view.Value);
            }
            DialogResult = DialogResult.OK;
        }

        private void frmPageDetails_Paint(object sender, PaintEventArgs e)
        {
            FormUI.DrawBackground(this, e.Graphics);
        }

        private void InitializeComponent()
        {
            this.cmbName = new ComboBox();
            this.lstViews = new ListBox();
            this.txtViewName = new TextBox();
            this.chkLandscape = new CheckBox();
            this.btnAddView = new Button();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            Label lblName = new Label();
            lblName.Text = "Page &name:";
            lblName.BackColor = Color.Transparent;
            lblName.SetBounds(12, 14, 90, 20);
            this.cmbName.DropDownStyle = ComboBoxStyle.DropDown;
            this.cmbName.SetBounds(110, 12, 220, 22);
            this.cmbName.Name = "cmbName";

            Label lblViews = new Label();
            lblViews.Text = "Views:";
            lblViews.BackColor = Color.Transparent;
            lblViews.SetBounds(12, 44, 90, 20);
            this.lstViews.SetBounds(110, 42, 220, 84);
            this.lstViews.Name = "lstViews";

            Label lblNewView = new Label();
            lblNewView.Text = "New &view:";
            lblNewView.BackColor = Color.Transparent;
            lblNewView.SetBounds(12, 136, 90, 20);
            this.txtViewName.SetBounds(110, 134, 120, 22);
            this.txtViewName.Name = "txtViewName";
            this.chkLandscape.Text = "&Landscape";
            this.chkLandscape.BackColor = Color.Transparent;
            this.chkLandscape.SetBounds(236, 134, 94, 22);
            this.btnAddView.Text = "&Add View";
            this.btnAddView.SetBounds(250, 160, 80, 25);
            this.btnAddView.Click += new EventHandler(this.btnAddView_Click);

            this.btnOK.Text = "OK";
            this.btnOK.SetBounds(164, 198, 80, 25);
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.SetBounds(250, 198, 80, 25);

            this.Controls.AddRange(new Control[] { lblName, this.cmbName, lblViews, this.lstViews, lblNewView, this.txtViewName, this.chkLandscape, this.btnAddView, this.btnOK, this.btnCancel });
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(342, 235);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Page Details";
            this.Paint += new PaintEventHandler(this.frmPageDetails_Paint);
            this.ResumeLayout(false);
        }
    }
}
