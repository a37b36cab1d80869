namespace TelleRa.DotNet.Authoring
{
    partial class EditStepForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditStepForm));
            this.pnlBasics = new System.Windows.Forms.Panel();
            this.pnlStepInfo = new System.Windows.Forms.TableLayoutPanel();
            this.lbl = new System.Windows.Forms.Label();
            this.lblList = new System.Windows.Forms.Label();
            this.txtPrompt = new TelleRa.DotNet.Controls.MFTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbInputType = new TelleRa.DotNet.Controls.MFComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cbInputMech = new TelleRa.DotNet.Controls.MFComboBox();
            this.btnDefineGrid = new System.Windows.Forms.Button();
            this.btnDefineList = new System.Windows.Forms.Button();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.btnMore = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnMFHelp = new TelleRa.Help.MFHelpButton();
            this.btnOK = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblResultTag = new System.Windows.Forms.Label();
            this.txtStepName = new TelleRa.DotNet.Controls.MFTextBox();
            this.cmbSyncResults = new TelleRa.DotNet.Controls.MFComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.textDefaultValue = new TelleRa.DotNet.Controls.MFTextBox();
            this.cmbFormat = new TelleRa.DotNet.Controls.MFComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.labelMinLength = new System.Windows.Forms.Label();
            this.txtMinLength = new TelleRa.DotNet.Controls.MFTextBox();
            this.txtMaxLength = new TelleRa.DotNet.Controls.MFTextBox();
            this.labelMaxLength = new System.Windows.Forms.Label();
            this.chkAllowWeb = new System.Windows.Forms.CheckBox();
            this.workflow = new TelleRa.DotNet.Controls.WorkflowControl();
            this.flatTabs = new TelleRa.DotNet.Controls.FlatTabs();
            this.tabStdOptions = new System.Windows.Forms.TabPage();
            this.tabWorkflow = new System.Windows.Forms.TabPage();
            this.pnlBasics.SuspendLayout();
            this.pnlStepInfo.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.flatTabs.SuspendLayout();
            this.tabStdOptions.SuspendLayout();
            this.tabWorkflow.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBasics
            // 
            this.pnlBasics.AutoSize = true;
            this.pnlBasics.BackColor = System.Drawing.Color.Transparent;
            this.pnlBasics.Controls.Add(this.pnlStepInfo);
            this.pnlBasics.Controls.Add(this.tableLayoutPanel3);
            this.pnlBasics.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlBasics.Location = new System.Drawing.Point(7, 7);
            this.pnlBasics.Name = "pnlBasics";
            this.pnlBasics.Size = new System.Drawing.Size(561, 127);
            this.pnlBasics.TabIndex = 1;
            // 
            // pnlStepInfo
            // 
            this.pnlStepInfo.AutoSize = true;
            this.pnlStepInfo.ColumnCount = 4;
            this.pnlStepInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlStepInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlStepInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlStepInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlStepInfo.Controls.Add(this.lbl, 0, 0);
            this.pnlStepInfo.Controls.Add(this.lblList, 3, 3);
            this.pnlStepInfo.Controls.Add(this.txtPrompt, 1, 0);
            this.pnlStepInfo.Controls.Add(this.label2, 0, 1);
            this.pnlStepInfo.Controls.Add(this.cbInputType, 1, 1);
            this.pnlStepInfo.Controls.Add(this.label3, 0, 2);
            this.pnlStepInfo.Controls.Add(this.cbInputMech, 1, 2);
            this.pnlStepInfo.Controls.Add(this.btnDefineGrid, 2, 3);
            this.pnlStepInfo.Controls.Add(this.btnDefineList, 1, 3);
            this.pnlStepInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlStepInfo.Location = new System.Drawing.Point(0, 0);
            this.pnlStepInfo.Name = "pnlStepInfo";
            this.pnlStepInfo.RowCount = 4;
            this.pnlStepInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlStepInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlStepInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlStepInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlStepInfo.Size = new System.Drawing.Size(482, 127);
            this.pnlStepInfo.TabIndex = 0;
            // 
            // lbl
            // 
            this.lbl.AutoSize = true;
            this.lbl.Location = new System.Drawing.Point(0, 0);
            this.lbl.Margin = new System.Windows.Forms.Padding(0, 0, 6, 0);
            this.lbl.Name = "lbl";
            this.lbl.Size = new System.Drawing.Size(91, 15);
            this.lbl.TabIndex = 0;
            this.lbl.Text = "Default &Prompt:";
            // 
            // lblList
            // 
            this.lblList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblList.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lblList.Location = new System.Drawing.Point(322, 103);
            this.lblList.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lblList.Name = "lblList";
            this.lblList.Size = new System.Drawing.Size(160, 18);
            this.lblList.TabIndex = 9;
            // 
            // txtPrompt
            // 
            this.txtPrompt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlStepInfo.SetColumnSpan(this.txtPrompt, 3);
            this.txtPrompt.Location = new System.Drawing.Point(152, 2);
            this.txtPrompt.Margin = new System.Windows.Forms.Padding(2);
            this.txtPrompt.MaxLength = 255;
            this.txtPrompt.Multiline = true;
            this.txtPrompt.Name = "txtPrompt";
            this.txtPrompt.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtPrompt.Size = new System.Drawing.Size(328, 39);
            this.txtPrompt.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(0, 49);
            this.label2.Margin = new System.Windows.Forms.Padding(0, 0, 6, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(67, 15);
            this.label2.TabIndex = 2;
            this.label2.Text = "Input &Type:";
            // 
            // cbInputType
            // 
            this.cbInputType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlStepInfo.SetColumnSpan(this.cbInputType, 3);
            this.cbInputType.DropDownHeight = 240;
            this.cbInputType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbInputType.DropDownWidth = 200;
            this.cbInputType.IntegralHeight = false;
            this.cbInputType.ItemHeight = 15;
            this.cbInputType.Items.AddRange(new object[] {
            resources.GetString("cbInputType.Items")});
            this.cbInputType.Location = new System.Drawing.Point(152, 45);
            this.cbInputType.Margin = new System.Windows.Forms.Padding(2);
            this.cbInputType.Name = "cbInputType";
            this.cbInputType.Size = new System.Drawing.Size(328, 23);
            this.cbInputType.TabIndex = 3;
            this.cbInputType.SelectedIndexChanged += new System.EventHandler(this.cbInputType_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(0, 76);
            this.label3.Margin = new System.Windows.Forms.Padding(0, 0, 6, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(144, 15);
            this.label3.TabIndex = 4;
            this.label3.Text = "Default Input &Mechanism:";
            // 
            // cbInputMech
            // 
            this.cbInputMech.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlStepInfo.SetColumnSpan(this.cbInputMech, 3);
            this.cbInputMech.DropDownHeight = 175;
            this.cbInputMech.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbInputMech.DropDownWidth = 200;
            this.cbInputMech.IntegralHeight = false;
            this.cbInputMech.ItemHeight = 15;
            this.cbInputMech.Items.AddRange(new object[] {
            "String",
            "Whole Number",
            "Decimal  Number",
            "Currency",
            "Date/Time",
            "Drawing",
            "Photograph",
            "Sound",
            "File Attachment",
            "Digital Signature",
            "Barcode Scan",
            "Sketch Pad"});
            this.cbInputMech.Location = new System.Drawing.Point(152, 72);
            this.cbInputMech.Margin = new System.Windows.Forms.Padding(2);
            this.cbInputMech.Name = "cbInputMech";
            this.cbInputMech.Size = new System.Drawing.Size(328, 23);
            this.cbInputMech.TabIndex = 5;
            this.cbInputMech.SelectedIndexChanged += new System.EventHandler(this.cbInputMech_SelectedIndexChanged);
            // 
            // btnDefineGrid
            // 
            this.btnDefineGrid.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnDefineGrid.AutoSize = true;
            this.btnDefineGrid.BackColor = System.Drawing.SystemColors.Control;
            this.btnDefineGrid.Location = new System.Drawing.Point(234, 100);
            this.btnDefineGrid.Margin = new System.Windows.Forms.Padding(0, 3, 0, 2);
            this.btnDefineGrid.Name = "btnDefineGrid";
            this.btnDefineGrid.Size = new System.Drawing.Size(85, 25);
            this.btnDefineGrid.TabIndex = 6;
            this.btnDefineGrid.Text = "&Define Grid...";
            this.btnDefineGrid.UseVisualStyleBackColor = false;
            this.btnDefineGrid.Visible = false;
            this.btnDefineGrid.Click += new System.EventHandler(this.btnDefineGrid_Click);
            // 
            // btnDefineList
            // 
            this.btnDefineList.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnDefineList.AutoSize = true;
            this.btnDefineList.BackColor = System.Drawing.SystemColors.Control;
            this.btnDefineList.Location = new System.Drawing.Point(150, 100);
            this.btnDefineList.Margin = new System.Windows.Forms.Padding(0, 3, 0, 2);
            this.btnDefineList.Name = "btnDefineList";
            this.btnDefineList.Size = new System.Drawing.Size(84, 25);
            this.btnDefineList.TabIndex = 7;
            this.btnDefineList.Text = "&Define List...";
            this.btnDefineList.UseVisualStyleBackColor = false;
            this.btnDefineList.Click += new System.EventHandler(this.btnDefineList_Click);
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.Controls.Add(this.btnMore, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.btnCancel, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.btnMFHelp, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.btnOK, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Right;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(482, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 4;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.Size = new System.Drawing.Size(79, 127);
            this.tableLayoutPanel3.TabIndex = 3;
            // 
            // btnMore
            // 
            this.btnMore.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnMore.AutoSize = true;
            this.btnMore.BackColor = System.Drawing.SystemColors.Control;
            this.btnMore.Location = new System.Drawing.Point(3, 102);
            this.btnMore.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
            this.btnMore.Name = "btnMore";
            this.btnMore.Size = new System.Drawing.Size(76, 25);
            this.btnMore.TabIndex = 10;
            this.btnMore.Text = "<< &Less";
            this.btnMore.UseVisualStyleBackColor = false;
            this.btnMore.Click += new System.EventHandler(this.btnMore_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.AutoSize = true;
            this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(3, 28);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(76, 25);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnMFHelp
            // 
            this.btnMFHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMFHelp.AutoSize = true;
            this.btnMFHelp.BackColor = System.Drawing.SystemColors.Control;
            this.btnMFHelp.HelpID = "STEP";
            this.btnMFHelp.Location = new System.Drawing.Point(3, 56);
            this.btnMFHelp.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnMFHelp.Name = "btnMFHelp";
            this.btnMFHelp.Size = new System.Drawing.Size(76, 25);
            this.btnMFHelp.TabIndex = 9;
            this.btnMFHelp.Text = "&Help";
            this.btnMFHelp.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.AutoSize = true;
            this.btnOK.BackColor = System.Drawing.SystemColors.Control;
            this.btnOK.Location = new System.Drawing.Point(3, 0);
            this.btnOK.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(76, 25);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblResultTag, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.txtStepName, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.cmbSyncResults, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.label13, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label7, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.textDefaultValue, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.cmbFormat, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.label6, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelMinLength, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtMinLength, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtMaxLength, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelMaxLength, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.chkAllowWeb, 1, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 7;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(490, 221);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // lblResultTag
            // 
            this.lblResultTag.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblResultTag.AutoSize = true;
            this.lblResultTag.Location = new System.Drawing.Point(3, 199);
            this.lblResultTag.Name = "lblResultTag";
            this.lblResultTag.Size = new System.Drawing.Size(68, 15);
            this.lblResultTag.TabIndex = 12;
            this.lblResultTag.Text = "&Step Name:";
            // 
            // txtStepName
            // 
            this.txtStepName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.SetColumnSpan(this.txtStepName, 3);
            this.txtStepName.Location = new System.Drawing.Point(112, 195);
            this.txtStepName.MaxLength = 80;
            this.txtStepName.Name = "txtStepName";
            this.txtStepName.Size = new System.Drawing.Size(377, 23);
            this.txtStepName.TabIndex = 13;
            // 
            // cmbSyncResults
            // 
            this.cmbSyncResults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.SetColumnSpan(this.cmbSyncResults, 3);
            this.cmbSyncResults.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSyncResults.Items.AddRange(new object[] {
            "Never",
            "Always",
            "Only if the step was modified"});
            this.cmbSyncResults.Location = new System.Drawing.Point(112, 115);
            this.cmbSyncResults.Name = "cmbSyncResults";
            this.cmbSyncResults.Size = new System.Drawing.Size(377, 23);
            this.cmbSyncResults.TabIndex = 11;
            // 
            // label13
            // 
            this.label13.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label13.AutoSize = true;
            this.label13.BackColor = System.Drawing.Color.Transparent;
            this.label13.Location = new System.Drawing.Point(3, 7);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(80, 15);
            this.label13.TabIndex = 0;
            this.label13.Text = "Default &Value:";
            // 
            // label7
            // 
            this.label7.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(3, 119);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(75, 15);
            this.label7.TabIndex = 10;
            this.label7.Text = "S&ync Results:";
            // 
            // textDefaultValue
            // 
            this.textDefaultValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.SetColumnSpan(this.textDefaultValue, 3);
            this.textDefaultValue.Location = new System.Drawing.Point(112, 3);
            this.textDefaultValue.Name = "textDefaultValue";
            this.textDefaultValue.Size = new System.Drawing.Size(377, 23);
            this.textDefaultValue.TabIndex = 1;
            // 
            // cmbFormat
            // 
            this.cmbFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.SetColumnSpan(this.cmbFormat, 3);
            this.cmbFormat.Location = new System.Drawing.Point(112, 61);
            this.cmbFormat.Name = "cmbFormat";
            this.cmbFormat.Size = new System.Drawing.Size(377, 23);
            this.cmbFormat.TabIndex = 7;
            // 
            // label6
            // 
            this.label6.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(3, 65);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(89, 15);
            this.label6.TabIndex = 6;
            this.label6.Text = "Display F&ormat:";
            // 
            // labelMinLength
            // 
            this.labelMinLength.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelMinLength.AutoSize = true;
            this.labelMinLength.BackColor = System.Drawing.Color.Transparent;
            this.labelMinLength.Location = new System.Drawing.Point(3, 36);
            this.labelMinLength.Name = "labelMinLength";
            this.labelMinLength.Size = new System.Drawing.Size(103, 15);
            this.labelMinLength.TabIndex = 2;
            this.labelMinLength.Text = "&Minimum Length:";
            // 
            // txtMinLength
            // 
            this.txtMinLength.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMinLength.Location = new System.Drawing.Point(112, 32);
            this.txtMinLength.MaxLength = 16;
            this.txtMinLength.Name = "txtMinLength";
            this.txtMinLength.Size = new System.Drawing.Size(120, 23);
            this.txtMinLength.TabIndex = 3;
            // 
            // txtMaxLength
            // 
            this.txtMaxLength.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMaxLength.Location = new System.Drawing.Point(348, 32);
            this.txtMaxLength.MaxLength = 16;
            this.txtMaxLength.Name = "txtMaxLength";
            this.txtMaxLength.Size = new System.Drawing.Size(141, 23);
            this.txtMaxLength.TabIndex = 5;
            // 
            // labelMaxLength
            // 
            this.labelMaxLength.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelMaxLength.AutoSize = true;
            this.labelMaxLength.Location = new System.Drawing.Point(238, 36);
            this.labelMaxLength.Name = "labelMaxLength";
            this.labelMaxLength.Size = new System.Drawing.Size(104, 15);
            this.labelMaxLength.TabIndex = 4;
            this.labelMaxLength.Text = "Ma&ximum Length:";
            // 
            // chkAllowWeb
            // 
            this.chkAllowWeb.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.chkAllowWeb, 3);
            this.chkAllowWeb.Location = new System.Drawing.Point(112, 90);
            this.chkAllowWeb.Name = "chkAllowWeb";
            this.chkAllowWeb.Size = new System.Drawing.Size(323, 19);
            this.chkAllowWeb.TabIndex = 9;
            this.chkAllowWeb.Text = "&Allow this step to accept values passed from web servers";
            this.chkAllowWeb.UseVisualStyleBackColor = true;
            // 
            // workflow
            // 
            this.workflow.BackColor = System.Drawing.Color.Transparent;
            this.workflow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.workflow.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.workflow.Location = new System.Drawing.Point(3, 4);
            this.workflow.Name = "workflow";
            this.workflow.Padding = new System.Windows.Forms.Padding(1);
            this.workflow.Size = new System.Drawing.Size(490, 221);
            this.workflow.TabIndex = 0;
            // 
            // flatTabs
            // 
            this.flatTabs.Controls.Add(this.tabStdOptions);
            this.flatTabs.Controls.Add(this.tabWorkflow);
            this.flatTabs.ItemSize = new System.Drawing.Size(0, 24);
            this.flatTabs.Location = new System.Drawing.Point(7, 133);
            this.flatTabs.Name = "flatTabs";
            this.flatTabs.SelectedIndex = 0;
            this.flatTabs.Size = new System.Drawing.Size(504, 260);
            this.flatTabs.TabIndex = 3;
            this.flatTabs.SelectedIndexChanged += new System.EventHandler(this.flatTabs_SelectedIndexChanged);
            // 
            // tabStdOptions
            // 
            this.tabStdOptions.BackColor = System.Drawing.SystemColors.Window;
            this.tabStdOptions.Controls.Add(this.tableLayoutPanel1);
            this.tabStdOptions.Location = new System.Drawing.Point(4, 28);
            this.tabStdOptions.Name = "tabStdOptions";
            this.tabStdOptions.Padding = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.tabStdOptions.Size = new System.Drawing.Size(496, 228);
            this.tabStdOptions.TabIndex = 0;
            this.tabStdOptions.Text = "Options  ";
            // 
            // tabWorkflow
            // 
            this.tabWorkflow.BackColor = System.Drawing.SystemColors.Window;
            this.tabWorkflow.Controls.Add(this.workflow);
            this.tabWorkflow.Location = new System.Drawing.Point(4, 28);
            this.tabWorkflow.Name = "tabWorkflow";
            this.tabWorkflow.Padding = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.tabWorkflow.Size = new System.Drawing.Size(496, 228);
            this.tabWorkflow.TabIndex = 1;
            this.tabWorkflow.Text = "Step Workflow  ";
            // 
            // EditStepForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(575, 432);
            this.ControlBox = false;
            this.Controls.Add(this.flatTabs);
            this.Controls.Add(this.pnlBasics);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinimumSize = new System.Drawing.Size(538, 432);
            this.Name = "EditStepForm";
            this.Padding = new System.Windows.Forms.Padding(7);
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Step Properties";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EditStepForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EditStepForm_FormClosed);
            this.Load += new System.EventHandler(this.EditStepForm_Load);
            this.Shown += new System.EventHandler(this.EditStepForm_Shown);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.EditStepForm_Paint);
            this.pnlBasics.ResumeLayout(false);
            this.pnlBasics.PerformLayout();
            this.pnlStepInfo.ResumeLayout(false);
            this.pnlStepInfo.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.flatTabs.ResumeLayout(false);
            this.tabStdOptions.ResumeLayout(false);
            this.tabStdOptions.PerformLayout();
            this.tabWorkflow.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel pnlBasics;
        private System.Windows.Forms.TableLayoutPanel pnlStepInfo;
        private System.Windows.Forms.Button btnDefineGrid;
        private System.Windows.Forms.Button btnDefineList;
        private System.Windows.Forms.Label lblList;
        private System.Windows.Forms.Label lbl;
        private TelleRa.DotNet.Controls.MFTextBox txtPrompt;
        private System.Windows.Forms.Label label2;
        private TelleRa.DotNet.Controls.MFComboBox cbInputType;
        private System.Windows.Forms.Label label3;
        private TelleRa.DotNet.Controls.MFComboBox cbInputMech;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnMore;
        private TelleRa.Help.MFHelpButton btnMFHelp;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lblResultTag;
        private TelleRa.DotNet.Controls.MFTextBox txtStepName;
        private TelleRa.DotNet.Controls.MFComboBox cmbSyncResults;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label7;
        private TelleRa.DotNet.Controls.MFTextBox textDefaultValue;
        private TelleRa.DotNet.Controls.MFComboBox cmbFormat;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label labelMinLength;
        private TelleRa.DotNet.Controls.MFTextBox txtMinLength;
        private TelleRa.DotNet.Controls.MFTextBox txtMaxLength;
        private System.Windows.Forms.Label labelMaxLength;
        private System.Windows.Forms.CheckBox chkAllowWeb;
        private TelleRa.DotNet.Controls.WorkflowControl workflow;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private TelleRa.DotNet.Controls.FlatTabs flatTabs;
        private System.Windows.Forms.TabPage tabStdOptions;
        private System.Windows.Forms.TabPage tabWorkflow;
    }
}
