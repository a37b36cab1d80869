namespace TelleRa.DotNet.Workflow
{
    partial class frmUpdateEDConfigure
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cc = new TelleRa.DotNet.Controls.CommonCriteriaEditor();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.btnMFHelp = new TelleRa.Help.MFHelpButton();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gridColumns = new TelleRa.DotNet.Controls.GeneralDesktopList();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.chkNewIDStep = new System.Windows.Forms.CheckBox();
            this.cmbNewIDStep = new TelleRa.DotNet.Controls.CommonStepCombo();
            this.chkInsert = new System.Windows.Forms.CheckBox();
            this.chkMultipleItems = new System.Windows.Forms.CheckBox();
            this.chkRemoteQuery = new System.Windows.Forms.CheckBox();
            this.sectionHeader1 = new TelleRa.DotNet.Controls.SectionHeader();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.cc, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(7, 7);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(598, 122);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // cc
            // 
            this.cc.AllowCustomCriteria = false;
            this.cc.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cc.CustomSQLHint = "Hint: Enter the sql";
            this.cc.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cc.Location = new System.Drawing.Point(0, 0);
            this.cc.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.cc.Name = "cc";
            this.cc.ObjectCaption = "Update an item of type...";
            this.cc.ObjectName = null;
            this.cc.ShowColumnButton = false;
            this.cc.ShowStepButton = false;
            this.cc.Size = new System.Drawing.Size(515, 119);
            this.cc.TabIndex = 0;
            this.cc.ObjectSelected += new System.EventHandler(this.cc_ObjectSelected);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.btnMFHelp, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.btnOK, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnCancel, 0, 1);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(518, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 4;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(80, 122);
            this.tableLayoutPanel2.TabIndex = 1;
            // 
            // btnMFHelp
            // 
            this.btnMFHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMFHelp.AutoSize = true;
            this.btnMFHelp.BackColor = System.Drawing.SystemColors.Control;
            this.btnMFHelp.HelpID = "WF_UPDATEED";
            this.btnMFHelp.Location = new System.Drawing.Point(4, 56);
            this.btnMFHelp.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnMFHelp.Name = "btnMFHelp";
            this.btnMFHelp.Size = new System.Drawing.Size(76, 25);
            this.btnMFHelp.TabIndex = 2;
            this.btnMFHelp.Text = "&Help";
            this.btnMFHelp.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.AutoSize = true;
            this.btnOK.Location = new System.Drawing.Point(4, 0);
            this.btnOK.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(76, 25);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.AutoSize = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(4, 28);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(76, 25);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // gridColumns
            // 
            this.gridColumns.AddNewRowPrompt = "(Click here to add a new column mapping)";
            this.gridColumns.AllowAddNewRow = true;
            this.gridColumns.AllowDeleteWithKeyboard = true;
            this.gridColumns.AllowRowDrag = true;
            this.gridColumns.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns("AQQAAAATAAAABAEIQ29sdW1uIDAWAAAAAQABACUAAAAEARpVcGRhdGUgdGhlc2UgYXR0cmlidXRlcy4uLvoAAAABAAEALAAAAAQBIS4uLndpdGgg" +
        "dGhlIGNvbnRlbnRzIG9mIHRoaXMgc3RlcIIAAAABAAEACwAAAAQBABgAAAABAAEA");
            this.gridColumns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridColumns.ExtendedColumn = 2;
            this.gridColumns.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.gridColumns.Location = new System.Drawing.Point(7, 129);
            this.gridColumns.Margin = new System.Windows.Forms.Padding(0, 1, 0, 3);
            this.gridColumns.Name = "gridColumns";
            this.gridColumns.Size = new System.Drawing.Size(598, 285);
            this.gridColumns.TabIndex = 1;
            this.gridColumns.Text = "generalDesktopList1";
            this.gridColumns.TotalRows = 1;
            this.gridColumns.DrawGridCell += new TelleRa.DotNet.Controls.InfoGrid.DrawGridCellHandler(this.gridColumns_DrawGridCell);
            this.gridColumns.AfterEditCell += new TelleRa.DotNet.Controls.GeneralDesktopList.AfterEditCellHandler(this.gridColumns_AfterEditCell);
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.Controls.Add(this.chkNewIDStep, 1, 2);
            this.tableLayoutPanel3.Controls.Add(this.cmbNewIDStep, 2, 2);
            this.tableLayoutPanel3.Controls.Add(this.chkInsert, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.chkMultipleItems, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.chkRemoteQuery, 0, 4);
            this.tableLayoutPanel3.Controls.Add(this.sectionHeader1, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(7, 414);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 5;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.Size = new System.Drawing.Size(598, 128);
            this.tableLayoutPanel3.TabIndex = 2;
            // 
            // chkNewIDStep
            // 
            this.chkNewIDStep.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.chkNewIDStep.AutoSize = true;
            this.chkNewIDStep.Location = new System.Drawing.Point(23, 56);
            this.chkNewIDStep.Name = "chkNewIDStep";
            this.chkNewIDStep.Size = new System.Drawing.Size(222, 19);
            this.chkNewIDStep.TabIndex = 2;
            this.chkNewIDStep.Text = "&Put the ID of the new item into step...";
            this.chkNewIDStep.UseVisualStyleBackColor = true;
            this.chkNewIDStep.CheckedChanged += new System.EventHandler(this.chkInsert_CheckedChanged);
            // 
            // cmbNewIDStep
            // 
            this.cmbNewIDStep.AllowCustomValues = false;
            this.cmbNewIDStep.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbNewIDStep.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbNewIDStep.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbNewIDStep.FormattingEnabled = true;
            this.cmbNewIDStep.Location = new System.Drawing.Point(268, 54);
            this.cmbNewIDStep.Name = "cmbNewIDStep";
            this.cmbNewIDStep.ShowStepContextMenu = true;
            this.cmbNewIDStep.Size = new System.Drawing.Size(327, 24);
            this.cmbNewIDStep.StepName = null;
            this.cmbNewIDStep.TabIndex = 3;
            this.cmbNewIDStep.Value = null;
            // 
            // chkInsert
            // 
            this.chkInsert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.chkInsert.AutoSize = true;
            this.tableLayoutPanel3.SetColumnSpan(this.chkInsert, 2);
            this.chkInsert.Location = new System.Drawing.Point(3, 29);
            this.chkInsert.Name = "chkInsert";
            this.chkInsert.Size = new System.Drawing.Size(259, 19);
            this.chkInsert.TabIndex = 1;
            this.chkInsert.Text = "&Create a new item if there is no existing item";
            this.chkInsert.UseVisualStyleBackColor = true;
            this.chkInsert.CheckedChanged += new System.EventHandler(this.chkInsert_CheckedChanged);
            // 
            // chkMultipleItems
            // 
            this.chkMultipleItems.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.chkMultipleItems.AutoSize = true;
            this.tableLayoutPanel3.SetColumnSpan(this.chkMultipleItems, 2);
            this.chkMultipleItems.Location = new System.Drawing.Point(3, 84);
            this.chkMultipleItems.Name = "chkMultipleItems";
            this.chkMultipleItems.Size = new System.Drawing.Size(212, 19);
            this.chkMultipleItems.TabIndex = 4;
            this.chkMultipleItems.Text = "&Allow multiple items to be updated";
            this.chkMultipleItems.UseVisualStyleBackColor = true;
            // 
            // chkRemoteQuery
            // 
            this.chkRemoteQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.chkRemoteQuery.AutoSize = true;
            this.tableLayoutPanel3.SetColumnSpan(this.chkRemoteQuery, 3);
            this.chkRemoteQuery.Location = new System.Drawing.Point(3, 109);
            this.chkRemoteQuery.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.chkRemoteQuery.Name = "chkRemoteQuery";
            this.chkRemoteQuery.Size = new System.Drawing.Size(285, 19);
            this.chkRemoteQuery.TabIndex = 7;
            this.chkRemoteQuery.Text = "Update on server (requires persistent connection)";
            this.chkRemoteQuery.UseVisualStyleBackColor = true;
            // 
            // sectionHeader1
            // 
            this.sectionHeader1.AllowClicking = false;
            this.sectionHeader1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel3.SetColumnSpan(this.sectionHeader1, 3);
            this.sectionHeader1.Font = new System.Drawing.Font("Segoe UI Semibold", 9F);
            this.sectionHeader1.Location = new System.Drawing.Point(0, 6);
            this.sectionHeader1.Margin = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.sectionHeader1.Name = "sectionHeader1";
            this.sectionHeader1.Size = new System.Drawing.Size(598, 20);
            this.sectionHeader1.TabIndex = 0;
            this.sectionHeader1.Text = "Update Options";
            // 
            // frmUpdateEDConfigure
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(612, 549);
            this.ControlBox = false;
            this.Controls.Add(this.gridColumns);
            this.Controls.Add(this.tableLayoutPanel3);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinimumSize = new System.Drawing.Size(509, 494);
            this.Name = "frmUpdateEDConfigure";
            this.Padding = new System.Windows.Forms.Padding(7);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Update/Create Enterprise Data";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmUpdateEDConfigure_FormClosing);
            this.Load += new System.EventHandler(this.frmUpdateEDConfigure_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private TelleRa.Help.MFHelpButton btnMFHelp;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private TelleRa.DotNet.Controls.CommonCriteriaEditor cc;
        private TelleRa.DotNet.Controls.GeneralDesktopList gridColumns;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private TelleRa.DotNet.Controls.SectionHeader sectionHeader1;
        private System.Windows.Forms.CheckBox chkNewIDStep;
        private System.Windows.Forms.CheckBox chkInsert;
        private TelleRa.DotNet.Controls.CommonStepCombo cmbNewIDStep;
        private System.Windows.Forms.CheckBox chkRemoteQuery;
        private System.Windows.Forms.CheckBox chkMultipleItems;



    }
}
