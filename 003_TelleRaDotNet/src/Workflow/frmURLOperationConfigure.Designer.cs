namespace TelleRa.DotNet.Workflow
{
    partial class frmURLOperationConfigure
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
            this.btnMFHelp = new TelleRa.Help.MFHelpButton();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.cmbSendContent = new TelleRa.DotNet.Controls.CommonStepCombo();
            this.radioMakePOSTRequest = new System.Windows.Forms.RadioButton();
            this.sectionHeader1 = new TelleRa.DotNet.Controls.SectionHeader();
            this.radioOpenBrowser = new System.Windows.Forms.RadioButton();
            this.radioMakeGETRequest = new System.Windows.Forms.RadioButton();
            this.ccURL = new TelleRa.DotNet.Controls.CommonSQLConfigure();
            this.chkResponse = new System.Windows.Forms.CheckBox();
            this.cmbResponseStep = new TelleRa.DotNet.Controls.CommonStepCombo();
            this.chkOpenNewWindow = new System.Windows.Forms.CheckBox();
            this.lblSendContent = new System.Windows.Forms.Label();
            this.lblContentType = new System.Windows.Forms.Label();
            this.cmbContentType = new System.Windows.Forms.ComboBox();
            this.gridHeaders = new TelleRa.DotNet.Controls.GeneralDesktopList();
            this.sectionHeaders = new TelleRa.DotNet.Controls.SectionHeader();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.btnMFHelp, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.btnOK, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnCancel, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(456, 7);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(83, 367);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // btnMFHelp
            // 
            this.btnMFHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMFHelp.AutoSize = true;
            this.btnMFHelp.BackColor = System.Drawing.SystemColors.Control;
            this.btnMFHelp.HelpID = "WF_URLOP";
            this.btnMFHelp.Location = new System.Drawing.Point(7, 55);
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
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(7, 0);
            this.btnOK.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(76, 24);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.AutoSize = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(7, 27);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(76, 25);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.cmbSendContent, 1, 5);
            this.tableLayoutPanel2.Controls.Add(this.radioMakePOSTRequest, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.sectionHeader1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.radioOpenBrowser, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.radioMakeGETRequest, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.ccURL, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.chkResponse, 0, 9);
            this.tableLayoutPanel2.Controls.Add(this.cmbResponseStep, 1, 9);
            this.tableLayoutPanel2.Controls.Add(this.chkOpenNewWindow, 0, 10);
            this.tableLayoutPanel2.Controls.Add(this.lblSendContent, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.lblContentType, 0, 6);
            this.tableLayoutPanel2.Controls.Add(this.cmbContentType, 1, 6);
            this.tableLayoutPanel2.Controls.Add(this.gridHeaders, 0, 8);
            this.tableLayoutPanel2.Controls.Add(this.sectionHeaders, 0, 7);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(7, 7);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 11;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 66.66666F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(449, 367);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // cmbSendContent
            // 
            this.cmbSendContent.AllowCustomValues = false;
            this.cmbSendContent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbSendContent.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbSendContent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSendContent.FormattingEnabled = true;
            this.cmbSendContent.Location = new System.Drawing.Point(172, 193);
            this.cmbSendContent.Margin = new System.Windows.Forms.Padding(3, 2, 0, 2);
            this.cmbSendContent.Name = "cmbSendContent";
            this.cmbSendContent.ShowStepContextMenu = true;
            this.cmbSendContent.Size = new System.Drawing.Size(277, 24);
            this.cmbSendContent.StepName = null;
            this.cmbSendContent.TabIndex = 6;
            this.cmbSendContent.Value = null;
            this.cmbSendContent.SelectedIndexChanged += new System.EventHandler(this.cmbSendContent_SelectedIndexChanged);
            // 
            // radioMakePOSTRequest
            // 
            this.radioMakePOSTRequest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.radioMakePOSTRequest.AutoSize = true;
            this.tableLayoutPanel2.SetColumnSpan(this.radioMakePOSTRequest, 2);
            this.radioMakePOSTRequest.Location = new System.Drawing.Point(3, 68);
            this.radioMakePOSTRequest.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.radioMakePOSTRequest.Name = "radioMakePOSTRequest";
            this.radioMakePOSTRequest.Size = new System.Drawing.Size(443, 19);
            this.radioMakePOSTRequest.TabIndex = 3;
            this.radioMakePOSTRequest.Text = "&Send data via HTTP POST request to this URL...";
            this.radioMakePOSTRequest.UseVisualStyleBackColor = true;
            // 
            // sectionHeader1
            // 
            this.sectionHeader1.AllowClicking = false;
            this.sectionHeader1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.SetColumnSpan(this.sectionHeader1, 2);
            this.sectionHeader1.Font = new System.Drawing.Font("Segoe UI Semibold", 9F);
            this.sectionHeader1.Location = new System.Drawing.Point(3, 3);
            this.sectionHeader1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
            this.sectionHeader1.Name = "sectionHeader1";
            this.sectionHeader1.Size = new System.Drawing.Size(443, 16);
            this.sectionHeader1.TabIndex = 0;
            this.sectionHeader1.Text = "Perform this URL operation...";
            // 
            // radioOpenBrowser
            // 
            this.radioOpenBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.radioOpenBrowser.AutoSize = true;
            this.radioOpenBrowser.Checked = true;
            this.tableLayoutPanel2.SetColumnSpan(this.radioOpenBrowser, 2);
            this.radioOpenBrowser.Location = new System.Drawing.Point(3, 22);
            this.radioOpenBrowser.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.radioOpenBrowser.Name = "radioOpenBrowser";
            this.radioOpenBrowser.Size = new System.Drawing.Size(443, 19);
            this.radioOpenBrowser.TabIndex = 1;
            this.radioOpenBrowser.TabStop = true;
            this.radioOpenBrowser.Text = "&Open the user\'s browser to this URL...";
            this.radioOpenBrowser.UseVisualStyleBackColor = true;
            this.radioOpenBrowser.CheckedChanged += new System.EventHandler(this.radioOpenBrowser_CheckedChanged);
            // 
            // radioMakeGETRequest
            // 
            this.radioMakeGETRequest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.radioMakeGETRequest.AutoSize = true;
            this.tableLayoutPanel2.SetColumnSpan(this.radioMakeGETRequest, 2);
            this.radioMakeGETRequest.Location = new System.Drawing.Point(3, 45);
            this.radioMakeGETRequest.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.radioMakeGETRequest.Name = "radioMakeGETRequest";
            this.radioMakeGETRequest.Size = new System.Drawing.Size(443, 19);
            this.radioMakeGETRequest.TabIndex = 2;
            this.radioMakeGETRequest.Text = "&Get data via HTTP GET request to this URL...";
            this.radioMakeGETRequest.UseVisualStyleBackColor = true;
            this.radioMakeGETRequest.CheckedChanged += new System.EventHandler(this.radioOpenBrowser_CheckedChanged);
            // 
            // ccURL
            // 
            this.ccURL.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.SetColumnSpan(this.ccURL, 2);
            this.ccURL.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ccURL.Location = new System.Drawing.Point(0, 92);
            this.ccURL.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.ccURL.MaxLength = 2147483647;
            this.ccURL.Multiline = true;
            this.ccURL.Name = "ccURL";
            this.ccURL.ObjectName = null;
            this.ccURL.Prompt = "&Enter the URL:";
            this.ccURL.ShowColumnButton = false;
            this.ccURL.Size = new System.Drawing.Size(449, 96);
            this.ccURL.SQL = "";
            this.ccURL.SQLFont = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ccURL.TabIndex = 3;
            // 
            // chkResponse
            // 
            this.chkResponse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.chkResponse.AutoSize = true;
            this.chkResponse.Location = new System.Drawing.Point(0, 318);
            this.chkResponse.Margin = new System.Windows.Forms.Padding(0, 3, 3, 1);
            this.chkResponse.Name = "chkResponse";
            this.chkResponse.Size = new System.Drawing.Size(166, 19);
            this.chkResponse.TabIndex = 4;
            this.chkResponse.Text = "&Put the response into step:";
            this.chkResponse.UseVisualStyleBackColor = true;
            // 
            // cmbResponseStep
            // 
            this.cmbResponseStep.AllowCustomValues = false;
            this.cmbResponseStep.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbResponseStep.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbResponseStep.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbResponseStep.FormattingEnabled = true;
            this.cmbResponseStep.Location = new System.Drawing.Point(172, 314);
            this.cmbResponseStep.Margin = new System.Windows.Forms.Padding(3, 2, 0, 3);
            this.cmbResponseStep.Name = "cmbResponseStep";
            this.cmbResponseStep.ShowStepContextMenu = true;
            this.cmbResponseStep.Size = new System.Drawing.Size(277, 24);
            this.cmbResponseStep.StepName = null;
            this.cmbResponseStep.TabIndex = 5;
            this.cmbResponseStep.Value = null;
            // 
            // chkOpenNewWindow
            // 
            this.chkOpenNewWindow.AutoSize = true;
            this.tableLayoutPanel2.SetColumnSpan(this.chkOpenNewWindow, 2);
            this.chkOpenNewWindow.Location = new System.Drawing.Point(0, 344);
            this.chkOpenNewWindow.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.chkOpenNewWindow.Name = "chkOpenNewWindow";
            this.chkOpenNewWindow.Size = new System.Drawing.Size(277, 19);
            this.chkOpenNewWindow.TabIndex = 6;
            this.chkOpenNewWindow.Text = "Open in a &new window or tab (web clients only)";
            this.chkOpenNewWindow.UseVisualStyleBackColor = true;
            // 
            // lblSendContent
            // 
            this.lblSendContent.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblSendContent.AutoSize = true;
            this.lblSendContent.Location = new System.Drawing.Point(0, 197);
            this.lblSendContent.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lblSendContent.Name = "lblSendContent";
            this.lblSendContent.Size = new System.Drawing.Size(142, 15);
            this.lblSendContent.TabIndex = 7;
            this.lblSendContent.Text = "Send the data in this step:";
            // 
            // lblContentType
            // 
            this.lblContentType.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblContentType.AutoSize = true;
            this.lblContentType.Location = new System.Drawing.Point(0, 225);
            this.lblContentType.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lblContentType.Name = "lblContentType";
            this.lblContentType.Size = new System.Drawing.Size(111, 15);
            this.lblContentType.TabIndex = 7;
            this.lblContentType.Text = "The content type is:";
            // 
            // cmbContentType
            // 
            this.cmbContentType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbContentType.FormattingEnabled = true;
            this.cmbContentType.Location = new System.Drawing.Point(172, 221);
            this.cmbContentType.Margin = new System.Windows.Forms.Padding(3, 2, 0, 2);
            this.cmbContentType.Name = "cmbContentType";
            this.cmbContentType.Size = new System.Drawing.Size(277, 23);
            this.cmbContentType.TabIndex = 8;
            // 
            // gridHeaders
            // 
            this.gridHeaders.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridHeaders.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns("AQMAAAATAAAABAEIQ29sdW1uIDBgAAAAAQABABMAAAAEAQhDb2x1bW4gMWAAAAABAAEAEwAAAAQBCENvbH" +
        "VtbiAyYAAAAAEAAQA=");
            this.tableLayoutPanel2.SetColumnSpan(this.gridHeaders, 2);
            this.gridHeaders.ExtendedColumn = 2;
            this.gridHeaders.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.gridHeaders.Location = new System.Drawing.Point(0, 264);
            this.gridHeaders.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.gridHeaders.Name = "gridHeaders";
            this.gridHeaders.Size = new System.Drawing.Size(449, 45);
            this.gridHeaders.TabIndex = 9;
            this.gridHeaders.Text = "generalDesktopList1";
            // 
            // sectionHeaders
            // 
            this.sectionHeaders.AllowClicking = false;
            this.sectionHeaders.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.SetColumnSpan(this.sectionHeaders, 2);
            this.sectionHeaders.Font = new System.Drawing.Font("Segoe UI Semibold", 9F);
            this.sectionHeaders.Location = new System.Drawing.Point(0, 249);
            this.sectionHeaders.Margin = new System.Windows.Forms.Padding(0, 3, 3, 1);
            this.sectionHeaders.Name = "sectionHeaders";
            this.sectionHeaders.Size = new System.Drawing.Size(446, 11);
            this.sectionHeaders.TabIndex = 10;
            this.sectionHeaders.Text = "Custom Headers";
            // 
            // frmURLOperationConfigure
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(546, 381);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmURLOperationConfigure";
            this.Padding = new System.Windows.Forms.Padding(7);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "URL Operation";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private TelleRa.Help.MFHelpButton btnMFHelp;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private TelleRa.DotNet.Controls.SectionHeader sectionHeader1;
        private System.Windows.Forms.RadioButton radioOpenBrowser;
        private System.Windows.Forms.RadioButton radioMakeGETRequest;
        private TelleRa.DotNet.Controls.CommonSQLConfigure ccURL;
        private System.Windows.Forms.CheckBox chkResponse;
        private TelleRa.DotNet.Controls.CommonStepCombo cmbResponseStep;
        private System.Windows.Forms.CheckBox chkOpenNewWindow;
        private TelleRa.DotNet.Controls.CommonStepCombo cmbSendContent;
        private System.Windows.Forms.RadioButton radioMakePOSTRequest;
        private System.Windows.Forms.Label lblSendContent;
        private System.Windows.Forms.Label lblContentType;
        private System.Windows.Forms.ComboBox cmbContentType;
        private TelleRa.DotNet.Controls.GeneralDesktopList gridHeaders;
        private TelleRa.DotNet.Controls.SectionHeader sectionHeaders;


    }
}
