/*
 * Shows, for the page picked in the combo box, one grid row per non-empty label caption or text of
 * each control, child controls included, and writes typed translations back into those controls.
 * Changing the page first applies the translations in the grid and then rebuilds it, so the layout
 * receives what was typed on earlier pages; OK applies the page still shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Lists the captions and texts of the items on a page of a layout, every view and the items
    /// inside groups included, beside a column for their translation. On OK the translated texts
    /// replace the originals in the layout; an empty translation keeps the original.
    /// </summary>
    public class frmTranslate : Form
    {
        private MFScreenLayout layout;
        private ComboBox cmbPage;
        private DataGridView gridTexts;
        private Button btnOK;
        private Button btnCancel;

        public frmTranslate(MFScreenLayout Layout, TaskDesigner Task, uint PageIndex)
        {
            InitializeComponent();
            layout = Layout;
            for (uint i = 0; i < layout.PageCount; i++)
            {
                // Numbered from 1 while the combo index stays equal to the page index; a page
                // without a name shows as (No Name).
                cmbPage.Items.Add((i + 1) + ". " + (layout[i].Name.Length == 0 ? "(No Name)" : layout[i].Name));
            }
            // An out-of-range PageIndex falls back to the first page; setting the index fills the
            // grid through cmbPage_SelectedIndexChanged.
            cmbPage.SelectedIndex = PageIndex < layout.PageCount ? (int)PageIndex : 0;
            Text = "Translate - " + layout.Name;
        }

        /// <summary>
        /// One row per caption or text; the row's Tag holds the item and which of its texts it is.
        /// </summary>
        private void AddRows(MFControls Controls, string ViewText)
        {
            for (uint i = 0; i < Controls.Count; i++)
            {
                MFControl control = Controls.GetControlByIndex(i);
                if (!string.IsNullOrEmpty(control.LabelCaption))
                {
                    // A control with both a caption and a text gets two rows under the same item
                    // name; the bool in the Tag, true for the caption, tells ApplyTranslations
                    // which property to set.
                    int row = gridTexts.Rows.Add(ViewText + control.Name, control.LabelCaption, "");
                    gridTexts.Rows[row].Tag = new KeyValuePair<MFControl, bool>(control, true);
                }
                if (!string.IsNullOrEmpty(control.Text))
                {
                    int row = gridTexts.Rows.Add(ViewText + control.Name, control.Text, "");
                    gridTexts.Rows[row].Tag = new KeyValuePair<MFControl, bool>(control, false);
                }
                if (control.ChildControls != null)
                    AddRows(control.ChildControls, ViewText);
            }
        }

        private void cmbPage_SelectedIndexChanged(object sender, EventArgs e)
        {
            ApplyTranslations();
            gridTexts.Rows.Clear();
            MFPage page = layout[(uint)cmbPage.SelectedIndex];
            for (uint i = 0; i < page.PageViewCount; i++)
            {
                MFPageView view = page[i];
                // The view prefix is used only when the page has several views: a landscape view
                // named Main gives "Main (Landscape) ", an unnamed portrait view gives "(Portrait)
                // ".
                string viewText = page.PageViewCount > 1 ? (view.ViewName.Length == 0 ? "" : view.ViewName + " ") + (view.IsLandscape ? "(Landscape) " : "(Portrait) ") : "";
                AddRows(view.Controls, viewText);
            }
        }

        private void ApplyTranslations()
        {
            // Commits a cell still being edited, so a translation typed just before OK or a page
            // change is not lost.
            gridTexts.EndEdit();
            foreach (DataGridViewRow row in gridTexts.Rows)
            {
                string translation = Convert.ToString(row.Cells[2].Value);
                // Convert.ToString gives an empty string for an unset cell, so blank or
                // whitespace-only translations leave the original as it is.
                if (row.Tag == null || translation.Trim().Length == 0)
                    continue;
                KeyValuePair<MFControl, bool> item = (KeyValuePair<MFControl, bool>)row.Tag;
                if (item.Value)
                    item.Key.LabelCaption = translation;
                else
                    item.Key.Text = translation;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            ApplyTranslations();
            // Setting DialogResult closes the modal form with OK.
            DialogResult = DialogResult.OK;
        }

        private void frmTranslate_Paint(object sender, PaintEventArgs e)
        {
            FormUI.DrawBackground(this, e.Graphics);
        }

        private void InitializeComponent()
        {
            this.cmbPage = new ComboBox();
            this.gridTexts = new DataGridView();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            Label lblPage = new Label();
            lblPage.Text = "&Page:";
            lblPage.BackColor = Color.Transparent;
            lblPage.SetBounds(12, 14, 60, 20);
            this.cmbPage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbPage.SetBounds(80, 12, 250, 22);
            this.cmbPage.Name = "cmbPage";
            this.cmbPage.SelectedIndexChanged += new EventHandler(this.cmbPage_SelectedIndexChanged);

            this.gridTexts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.gridTexts.SetBounds(12, 42, 500, 300);
            this.gridTexts.Name = "gridTexts";
            this.gridTexts.AllowUserToAddRows = false;
            this.gridTexts.AllowUserToDeleteRows = false;
            this.gridTexts.RowHeadersVisible = false;
            this.gridTexts.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.gridTexts.Columns.Add("Item", "Item");
            this.gridTexts.Columns.Add("Original", "Original");
            this.gridTexts.Columns.Add("Translation", "Translation");
            this.gridTexts.Columns[0].ReadOnly = true;
            this.gridTexts.Columns[1].ReadOnly = true;

            this.btnOK.Text = "OK";
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.SetBounds(346, 352, 80, 25);
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.SetBounds(432, 352, 80, 25);

            this.Controls.AddRange(new Control[] { lblPage, this.cmbPage, this.gridTexts, this.btnOK, this.btnCancel });
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(524, 389);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Paint += new PaintEventHandler(this.frmTranslate_Paint);
            this.ResumeLayout(false);
        }
    }
}
