/*
 * Lets the user pick a library app, then one of its layouts, and appends a copy of that layout to
 * the collection being designed. The constructor fills the app list from the database. Choosing an
 * app loads its layouts into sourceLayouts, which the layout list mirrors index for index. Import
 * copies the entry at the selected index. Import is disabled at first and after every change of
 * app, and is enabled only while a layout is selected, so btnOK_Click sees a valid index into the
 * current sourceLayouts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.UserInterface;
using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Copies a layout of an app in the library (this one included) to the end of the layout
    /// collection being designed. Steps the app lacks show as invalid steps once placed.
    /// </summary>
    public class frmImportLayout : Form
    {
        /// <summary>
        /// The collection being designed. Imports are appended to it, and it is also read from when
        /// the designed app itself is chosen.
        /// </summary>
        private MFScreenLayoutCollection layouts;
        private TaskDesigner task;
        /// <summary>
        /// Layouts of the app chosen in cmbApp, or null when that app has none or they could not be
        /// read. Its indexes match the rows of lstLayouts.
        /// </summary>
        private MFScreenLayoutCollection sourceLayouts;

        private ComboBox cmbApp;
        private ListBox lstLayouts;
        private Button btnOK;
        private Button btnCancel;

        public frmImportLayout(MFScreenLayoutCollection Layouts, TaskDesigner Task)
        {
            InitializeComponent();
            layouts = Layouts;
            task = Task;

            MFRecords recs;
            // The query runs while holding the lock on the connection object, so other code
            // locking the same object waits. Only rows whose DELETED_BY is negative are listed.
            lock (task.Task.DBConnection)
                recs = task.Task.DBConnection.ExecuteReader("SELECT ID,NAME FROM MF_LIBRARY_TASK WHERE DELETED_BY<0 ORDER BY NAME", null).GetAsRecords();
            for (int t = 0; t < recs.RecordCount; t++)
            {
                // Each entry shows the app name and carries its ID, which
                // cmbApp_SelectedIndexChanged reads back.
                cmbApp.Items.Add(new ListEntry<long>(recs[t].GetString("name"), recs[t].GetInt64("id")));
            }
        }

        /// <summary>
        /// The designed app's own layouts come from the designer, not from the saved app.
        /// </summary>
        private void cmbApp_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing first means a failed or empty load leaves an empty list rather than the
            // previous app's layouts.
            lstLayouts.Items.Clear();
            sourceLayouts = null;
            long appID = ((ListEntry<long>)cmbApp.SelectedItem).Value;
            try
            {
                // In this case the copy is appended to the same collection it is read from.
                if (appID == task.Task.ID)
                {
                    sourceLayouts = layouts;
                }
                else
                {
                    LibraryTask app = new LibraryTask(task.Task.DBConnection, appID);
                    // An app with no stored layout data leaves sourceLayouts null and the list
                    // empty.
                    if (app.ScreenLayout != null)
                        sourceLayouts = MFScreenLayoutCollection.LoadFromBytes(app.ScreenLayout);
                }
            }
            catch (Exception ex)
            {
                // A read error is reported and leaves sourceLayouts null, so the list stays empty
                // and the dialog stays open.
                Err.ShowError(this, "The layouts of this app could not be read: " + ex.Message);
            }
            if (sourceLayouts != null)
            {
                for (uint i = 0; i < sourceLayouts.Count; i++)
                {
                    lstLayouts.Items.Add(sourceLayouts[i].Name);
                }
            }
            // The list was rebuilt, so any earlier selection is gone and Import waits for a new
            // one.
            btnOK.Enabled = false;
        }

        private void lstLayouts_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnOK.Enabled = lstLayouts.SelectedIndex >= 0;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // SelectedIndex is non-negative here because Import is enabled only while a layout is
            // selected.
            CopyLayout(sourceLayouts[(uint)lstLayouts.SelectedIndex], layouts);
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Appends a copy of Source, its settings, pages, views and controls, to Target.
        /// </summary>
        private static void CopyLayout(MFScreenLayout Source, MFScreenLayoutCollection Target)
        {
            // Add builds the layout from its identifying settings. The new layout is the last
            // entry, so Count - 1 fetches it for the remaining settings.
            Target.Add(Source.TargetDevice, Source.TargetLCIDs, Source.TargetSystemTags, Source.Name, Source.ServerSideOnly);
            MFScreenLayout copy = Target[Target.Count - 1];
            copy.BackColor = Source.BackColor;
            copy.BackColorBlend = Source.BackColorBlend;
            copy.BackgroundImage = Source.BackgroundImage;
            copy.PortraitWidth = Source.PortraitWidth;
            copy.PortraitHeight = Source.PortraitHeight;
            copy.LandscapeWidth = Source.LandscapeWidth;
            copy.LandscapeHeight = Source.LandscapeHeight;
            copy.MinimumPortraitWidth = Source.MinimumPortraitWidth;
            copy.MinimumPortraitHeight = Source.MinimumPortraitHeight;
            copy.MinimumLandscapeWidth = Source.MinimumLandscapeWidth;
            copy.MinimumLandscapeHeight = Source.MinimumLandscapeHeight;
            copy.SupportsMultipleViews = Source.SupportsMultipleViews;
            copy.AllowAutomaticPagination = Source.AllowAutomaticPagination;
            copy.Sizable = Source.Sizable;
            for (uint i = 0; i < Source.PageCount; i++)
            {
                MFPage sourcePage = Source[i];
                // The new layout already holds page 0, because copy[0] is used without AddPage.
                // Pages are therefore added only from the second source page on.
                if (i > 0)
                    copy.AddPage();
                MFPage page = copy[i];
                page.Name = sourcePage.Name;
                for (uint j = 0; j < sourcePage.PageViewCount; j++)
                {
                    MFPageView sourceView = sourcePage[j];
                    // The view at the returned index may not match both name and orientation. On a
                    // mismatch the view is added and looked up again before its controls are
                    // copied.
                    uint index = page.FindViewIndex(sourceView.ViewName, sourceView.IsLandscape);
                    if (page[index].ViewName != sourceView.ViewName || page[index].IsLandscape != sourceView.IsLandscape)
                    {
                        page.AddPageView(sourceView.ViewName, sourceView.IsLandscape);
                        index = page.FindViewIndex(sourceView.ViewName, sourceView.IsLandscape);
                    }
                    for (uint k = 0; k < sourceView.Controls.Count; k++)
                    {
                        // Each control goes in as Clone() of the source control rather than as the
                        // source object itself.
                        page[index].Controls.Add(sourceView.Controls.GetControlByIndex(k).Clone());
                    }
                }
            }
        }

        private void frmImportLayout_Paint(object sender, PaintEventArgs e)
        {
            FormUI.DrawBackground(this, e.Graphics);
        }

        private void InitializeComponent()
        {
            this.cmbApp = new ComboBox();
            this.lstLayouts = new ListBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            Label lblApp = new Label();
            lblApp.Text = "&App:";
            lblApp.BackColor = Color.Transparent;
            lblApp.SetBounds(12, 14, 70, 20);
            this.cmbApp.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbApp.SetBounds(90, 12, 240, 22);
            this.cmbApp.Name = "cmbApp";
            this.cmbApp.SelectedIndexChanged += new EventHandler(this.cmbApp_SelectedIndexChanged);

            Label lblLayouts = new Label();
            lblLayouts.Text = "&Layout:";
            lblLayouts.BackColor = Color.Transparent;
            lblLayouts.SetBounds(12, 44, 70, 20);
            this.lstLayouts.SetBounds(90, 42, 240, 120);
            this.lstLayouts.Name = "lstLayouts";
            this.lstLayouts.SelectedIndexChanged += new EventHandler(this.lstLayouts_SelectedIndexChanged);

            this.btnOK.Text = "&Import";
            this.btnOK.Enabled = false;
            this.btnOK.SetBounds(164, 174, 80, 25);
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.SetBounds(250, 174, 80, 25);

            this.Controls.AddRange(new Control[] { lblApp, this.cmbApp, lblLayouts, this.lstLayouts, this.btnOK, this.btnCancel });
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(342, 211);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Import Layout";
            this.Paint += new PaintEventHandler(this.frmImportLayout_Paint);
            this.ResumeLayout(false);
        }
    }
}
