namespace TelleRa.DotNet.ServerMonitoring
{
    partial class ServerMonitor
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerMonitor));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.gridWebSessions = new TelleRa.DotNet.Controls.GeneralDesktopList();
            this.gridChannels = new TelleRa.DotNet.Controls.GeneralDesktopList();
            this.btnFreeze = new TelleRa.DotNet.Controls.ToggleButton();
            this.gridMeters = new TelleRa.DotNet.Controls.GeneralDesktopList();
            this.lblServerName = new System.Windows.Forms.Label();
            this.btnShowChannels = new TelleRa.DotNet.Controls.ToggleButton();
            this.lblServerTime = new TelleRa.DotNet.Controls.CustomLabel();
            this.lblErrors = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.gridWebSessions, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.gridChannels, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.btnFreeze, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.gridMeters, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblServerName, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnShowChannels, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblServerTime, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(1, 1);
            this.tableLayoutPanel1.MinimumSize = new System.Drawing.Size(200, 200);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(410, 383);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // gridWebSessions
            // 
            this.gridWebSessions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridWebSessions.BackColor = System.Drawing.SystemColors.Window;
            this.gridWebSessions.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns("AQQAAAATAAAABAEIQ29sdW1uIDBgAAAAAAABABUAAAAEAQpVc2VyIExvZ2lueAAAAAEAAQAdAAAABAESQnJvd3NlciBJUCBBZGRyZXNzlgAAAAEAAQASAAAABAEHRGV0YWlsc2AAAAABAAEA");
            this.tableLayoutPanel1.SetColumnSpan(this.gridWebSessions, 4);
            this.gridWebSessions.ExtendedColumn = 3;
            this.gridWebSessions.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gridWebSessions.Location = new System.Drawing.Point(0, 268);
            this.gridWebSessions.Margin = new System.Windows.Forms.Padding(0);
            this.gridWebSessions.Name = "gridWebSessions";
            this.gridWebSessions.ShowVerticalGridLines = false;
            this.gridWebSessions.Size = new System.Drawing.Size(410, 115);
            this.gridWebSessions.TabIndex = 3;
            this.gridWebSessions.Text = "Web Sessions Grid";
            this.gridWebSessions.UnusedAreaColor = System.Drawing.Color.WhiteSmoke;
            this.gridWebSessions.Visible = false;
            // 
            // gridChannels
            // 
            this.gridChannels.AllowCopyToClipboard = true;
            this.gridChannels.AllowSaveToDisk = true;
            this.gridChannels.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridChannels.BackColor = System.Drawing.SystemColors.Window;
            this.gridChannels.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns("AQUAAAATAAAABAEIQ29sdW1uIDBgAAAAAAABAAwAAAAEAQEjHAAAAAEBAQARAAAABAEGU3RhdHVzLQAAAAEBAQAUAAAABAEJRGV2aWNlIElEoAAAAAEAAQASAAAABAEHRGV0YWlsc2AAAAABAAEA");
            this.tableLayoutPanel1.SetColumnSpan(this.gridChannels, 4);
            this.gridChannels.ExtendedColumn = 4;
            this.gridChannels.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gridChannels.Location = new System.Drawing.Point(0, 154);
            this.gridChannels.Margin = new System.Windows.Forms.Padding(0);
            this.gridChannels.Name = "gridChannels";
            this.gridChannels.ShowVerticalGridLines = false;
            this.gridChannels.Size = new System.Drawing.Size(410, 114);
            this.gridChannels.TabIndex = 2;
            this.gridChannels.Text = "Channels Grid";
            this.gridChannels.UnusedAreaColor = System.Drawing.Color.WhiteSmoke;
            this.gridChannels.Visible = false;
            this.gridChannels.GetDisplayValue += new TelleRa.DotNet.Controls.GeneralDesktopList.GetValueInfoHandler(this.gridChannels_GetDisplayValue);
            this.gridChannels.DrawGridCell += new TelleRa.DotNet.Controls.InfoGrid.DrawGridCellHandler(this.gridChannels_DrawGridCell);
            // 
            // btnFreeze
            // 
            this.btnFreeze.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnFreeze.AutoHighlight = true;
            this.btnFreeze.Checked = false;
            this.btnFreeze.HoverSizeAdjust = 1;
            this.btnFreeze.ImageChecked = ((System.Drawing.Bitmap)(resources.GetObject("btnFreeze.ImageChecked")));
            this.btnFreeze.ImageHoverChecked = null;
            this.btnFreeze.ImageHoverUnchecked = null;
            this.btnFreeze.ImageUnchecked = ((System.Drawing.Bitmap)(resources.GetObject("btnFreeze.ImageUnchecked")));
            this.btnFreeze.Location = new System.Drawing.Point(384, 2);
            this.btnFreeze.Margin = new System.Windows.Forms.Padding(1);
            this.btnFreeze.Name = "btnFreeze";
            this.btnFreeze.Size = new System.Drawing.Size(25, 23);
            this.btnFreeze.TabIndex = 0;
            this.btnFreeze.Text = "toggleButton1";
            this.btnFreeze.ToggleChanged += new System.EventHandler(this.btnFreeze_ToggleChanged);
            // 
            // gridMeters
            // 
            this.gridMeters.AllowMultiSelect = false;
            this.gridMeters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridMeters.BackColor = System.Drawing.SystemColors.Window;
            this.gridMeters.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns("AQMAAAATAAAABAEIQ29sdW1uIDCWAAAAAAABABYAAAAEAQtJbmZvcm1hdGlvbmAAAAABAAEAEAAAAAQBBU1ldGVyYAAAAAEAAQA=");
            this.tableLayoutPanel1.SetColumnSpan(this.gridMeters, 4);
            this.gridMeters.ExtendedColumn = 2;
            this.gridMeters.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.gridMeters.HighlightSelectedRows = false;
            this.gridMeters.Location = new System.Drawing.Point(0, 27);
            this.gridMeters.Margin = new System.Windows.Forms.Padding(0);
            this.gridMeters.Name = "gridMeters";
            this.gridMeters.ShowFixedRow = false;
            this.gridMeters.ShowHorizontalGridLines = false;
            this.gridMeters.ShowScrollBars = false;
            this.gridMeters.ShowVerticalGridLines = false;
            this.gridMeters.Size = new System.Drawing.Size(410, 127);
            this.gridMeters.TabIndex = 0;
            this.gridMeters.Text = "Meters Grid";
            this.gridMeters.UnusedAreaColor = System.Drawing.Color.White;
            this.gridMeters.DrawGridCell += new TelleRa.DotNet.Controls.InfoGrid.DrawGridCellHandler(this.gridMeters_DrawGridCell);
            // 
            // lblServerName
            // 
            this.lblServerName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblServerName.AutoSize = true;
            this.lblServerName.Font = new System.Drawing.Font("Segoe UI Semibold", 10F);
            this.lblServerName.Location = new System.Drawing.Point(0, 4);
            this.lblServerName.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lblServerName.Name = "lblServerName";
            this.lblServerName.Size = new System.Drawing.Size(89, 19);
            this.lblServerName.TabIndex = 1;
            this.lblServerName.Text = "Server Name";
            // 
            // btnShowChannels
            // 
            this.btnShowChannels.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnShowChannels.AutoHighlight = true;
            this.btnShowChannels.Checked = false;
            this.btnShowChannels.HoverSizeAdjust = 1;
            this.btnShowChannels.ImageChecked = ((System.Drawing.Bitmap)(resources.GetObject("btnShowChannels.ImageChecked")));
            this.btnShowChannels.ImageHoverChecked = null;
            this.btnShowChannels.ImageHoverUnchecked = null;
            this.btnShowChannels.ImageUnchecked = ((System.Drawing.Bitmap)(resources.GetObject("btnShowChannels.ImageUnchecked")));
            this.btnShowChannels.Location = new System.Drawing.Point(353, 2);
            this.btnShowChannels.Margin = new System.Windows.Forms.Padding(1, 1, 6, 1);
            this.btnShowChannels.Name = "btnShowChannels";
            this.btnShowChannels.Size = new System.Drawing.Size(24, 23);
            this.btnShowChannels.TabIndex = 0;
            this.btnShowChannels.Text = "toggleButton1";
            this.btnShowChannels.ToggleChanged += new System.EventHandler(this.btnShowChannels_ToggleChanged);
            // 
            // lblServerTime
            // 
            this.lblServerTime.AlignmentCenterCenter = false;
            this.lblServerTime.AlignmentTopCenter = false;
            this.lblServerTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblServerTime.CornerWidthInches = 0D;
            this.lblServerTime.ForeColorAlpha = 180;
            this.lblServerTime.Image = null;
            this.lblServerTime.Location = new System.Drawing.Point(100, 5);
            this.lblServerTime.Margin = new System.Windows.Forms.Padding(8, 5, 3, 3);
            this.lblServerTime.Name = "lblServerTime";
            this.lblServerTime.ShowBorder = false;
            this.lblServerTime.Size = new System.Drawing.Size(249, 19);
            this.lblServerTime.TabIndex = 4;
            this.lblServerTime.Text = "Server Time: (Retrieving)";
            // 
            // lblErrors
            // 
            this.lblErrors.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lblErrors.BackColor = System.Drawing.Color.FromArgb(192, 60, 60);
            this.lblErrors.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblErrors.ForeColor = System.Drawing.Color.MistyRose;
            this.lblErrors.Location = new System.Drawing.Point(60, 35);
            this.lblErrors.Margin = new System.Windows.Forms.Padding(0);
            this.lblErrors.Name = "lblErrors";
            this.lblErrors.Size = new System.Drawing.Size(293, 67);
            this.lblErrors.TabIndex = 3;
            this.lblErrors.Text = "Server communication errors";
            this.lblErrors.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblErrors.Visible = false;
            // 
            // ServerMonitor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.lblErrors);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(1);
            this.MinimumSize = new System.Drawing.Size(300, 130);
            this.Name = "ServerMonitor";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(412, 385);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private TelleRa.DotNet.Controls.GeneralDesktopList gridMeters;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private TelleRa.DotNet.Controls.ToggleButton btnFreeze;
        private System.Windows.Forms.Label lblServerName;
        private TelleRa.DotNet.Controls.GeneralDesktopList gridChannels;
        private TelleRa.DotNet.Controls.ToggleButton btnShowChannels;
        private System.Windows.Forms.Label lblErrors;
        private TelleRa.DotNet.Controls.GeneralDesktopList gridWebSessions;
        private TelleRa.DotNet.Controls.CustomLabel lblServerTime;
    }
}
