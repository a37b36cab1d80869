namespace TelleRa.DotNet.Devices
{
    partial class frmCameraCapture
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCameraCapture));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.cameraToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.frameSizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tempToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.captureRateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tempToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cameraPropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tempToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.videoCapabilitiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnSavePhoto = new System.Windows.Forms.Button();
            this.btnSnap = new System.Windows.Forms.Button();
            this.lblNoCameraSelected = new System.Windows.Forms.Label();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.menuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cameraToolStripMenuItem,
            this.optionsToolStripMenuItem1});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(7, 2, 0, 2);
            this.menuStrip1.Size = new System.Drawing.Size(635, 24);
            this.menuStrip1.TabIndex = 15;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // cameraToolStripMenuItem
            // 
            this.cameraToolStripMenuItem.Name = "cameraToolStripMenuItem";
            this.cameraToolStripMenuItem.Size = new System.Drawing.Size(60, 20);
            this.cameraToolStripMenuItem.Text = "&Camera";
            this.cameraToolStripMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.cameraToolStripMenuItem_DropDownItemClicked);
            // 
            // optionsToolStripMenuItem1
            // 
            this.optionsToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.frameSizeToolStripMenuItem,
            this.captureRateToolStripMenuItem,
            this.cameraPropertiesToolStripMenuItem,
            this.videoCapabilitiesToolStripMenuItem});
            this.optionsToolStripMenuItem1.Name = "optionsToolStripMenuItem1";
            this.optionsToolStripMenuItem1.Size = new System.Drawing.Size(61, 20);
            this.optionsToolStripMenuItem1.Text = "Options";
            // 
            // frameSizeToolStripMenuItem
            // 
            this.frameSizeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tempToolStripMenuItem2});
            this.frameSizeToolStripMenuItem.Name = "frameSizeToolStripMenuItem";
            this.frameSizeToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.frameSizeToolStripMenuItem.Text = "Picture &Size";
            this.frameSizeToolStripMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.frameSizeToolStripMenuItem_DropDownItemClicked);
            // 
            // tempToolStripMenuItem2
            // 
            this.tempToolStripMenuItem2.Name = "tempToolStripMenuItem2";
            this.tempToolStripMenuItem2.Size = new System.Drawing.Size(102, 22);
            this.tempToolStripMenuItem2.Text = "temp";
            // 
            // captureRateToolStripMenuItem
            // 
            this.captureRateToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tempToolStripMenuItem});
            this.captureRateToolStripMenuItem.Name = "captureRateToolStripMenuItem";
            this.captureRateToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.captureRateToolStripMenuItem.Text = "&Capture Rate";
            this.captureRateToolStripMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.captureRateToolStripMenuItem_DropDownItemClicked);
            // 
            // tempToolStripMenuItem
            // 
            this.tempToolStripMenuItem.Name = "tempToolStripMenuItem";
            this.tempToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.tempToolStripMenuItem.Text = "temp";
            // 
            // cameraPropertiesToolStripMenuItem
            // 
            this.cameraPropertiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tempToolStripMenuItem1});
            this.cameraPropertiesToolStripMenuItem.Name = "cameraPropertiesToolStripMenuItem";
            this.cameraPropertiesToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.cameraPropertiesToolStripMenuItem.Text = "Camera &Properties";
            this.cameraPropertiesToolStripMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.cameraPropertiesToolStripMenuItem_DropDownItemClicked);
            // 
            // tempToolStripMenuItem1
            // 
            this.tempToolStripMenuItem1.Name = "tempToolStripMenuItem1";
            this.tempToolStripMenuItem1.Size = new System.Drawing.Size(102, 22);
            this.tempToolStripMenuItem1.Text = "temp";
            // 
            // videoCapabilitiesToolStripMenuItem
            // 
            this.videoCapabilitiesToolStripMenuItem.Name = "videoCapabilitiesToolStripMenuItem";
            this.videoCapabilitiesToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.videoCapabilitiesToolStripMenuItem.Text = "&Video Capabilities...";
            this.videoCapabilitiesToolStripMenuItem.Click += new System.EventHandler(this.videoCapabilitiesToolStripMenuItem_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.btnSavePhoto);
            this.panel1.Controls.Add(this.btnSnap);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 401);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(635, 50);
            this.panel1.TabIndex = 16;
            // 
            // btnSavePhoto
            // 
            this.btnSavePhoto.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnSavePhoto.Image = ((System.Drawing.Image)(resources.GetObject("btnSavePhoto.Image")));
            this.btnSavePhoto.Location = new System.Drawing.Point(319, 5);
            this.btnSavePhoto.Name = "btnSavePhoto";
            this.btnSavePhoto.Size = new System.Drawing.Size(75, 40);
            this.btnSavePhoto.TabIndex = 11;
            this.btnSavePhoto.Click += new System.EventHandler(this.btnSavePhoto_Click);
            // 
            // btnSnap
            // 
            this.btnSnap.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnSnap.Image = ((System.Drawing.Image)(resources.GetObject("btnSnap.Image")));
            this.btnSnap.Location = new System.Drawing.Point(239, 5);
            this.btnSnap.Name = "btnSnap";
            this.btnSnap.Size = new System.Drawing.Size(75, 40);
            this.btnSnap.TabIndex = 12;
            this.btnSnap.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSnap.UseVisualStyleBackColor = true;
            this.btnSnap.Click += new System.EventHandler(this.btnSnap_Click);
            // 
            // lblNoCameraSelected
            // 
            this.lblNoCameraSelected.BackColor = System.Drawing.Color.Transparent;
            this.lblNoCameraSelected.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblNoCameraSelected.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNoCameraSelected.ForeColor = System.Drawing.Color.FromArgb(255, 255, 192);
            this.lblNoCameraSelected.Location = new System.Drawing.Point(0, 24);
            this.lblNoCameraSelected.Name = "lblNoCameraSelected";
            this.lblNoCameraSelected.Size = new System.Drawing.Size(635, 377);
            this.lblNoCameraSelected.TabIndex = 17;
            this.lblNoCameraSelected.Text = "Your system is reporting no camera devices";
            this.lblNoCameraSelected.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox
            // 
            this.pictureBox.Location = new System.Drawing.Point(22, 37);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(270, 164);
            this.pictureBox.TabIndex = 18;
            this.pictureBox.TabStop = false;
            // 
            // frmCameraCapture
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.DimGray;
            this.ClientSize = new System.Drawing.Size(635, 451);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.lblNoCameraSelected);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.menuStrip1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(412, 342);
            this.Name = "frmCameraCapture";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "TelleRa Photo Capture";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmCameraCapture_FormClosing);
            this.Load += new System.EventHandler(this.frmCameraCapture_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem cameraToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem frameSizeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tempToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem captureRateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tempToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cameraPropertiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tempToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem videoCapabilitiesToolStripMenuItem;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnSavePhoto;
        private System.Windows.Forms.Button btnSnap;
        private System.Windows.Forms.Label lblNoCameraSelected;
        private System.Windows.Forms.PictureBox pictureBox;
    }
}
