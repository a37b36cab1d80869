namespace TelleRa.DotNet.Authoring
{
	partial class frmWorkflowConfigViewer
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
			this.picSnapshot = new System.Windows.Forms.PictureBox();
			this.lblInformation = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.picSnapshot)).BeginInit();
			this.SuspendLayout();
			// 
			// picSnapshot
			// 
			this.picSnapshot.Dock = System.Windows.Forms.DockStyle.Fill;
			this.picSnapshot.Location = new System.Drawing.Point(3, 3);
			this.picSnapshot.Name = "picSnapshot";
			this.picSnapshot.Size = new System.Drawing.Size(492, 440);
			this.picSnapshot.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picSnapshot.TabIndex = 0;
			this.picSnapshot.TabStop = false;
			// 
			// lblInformation
			// 
			this.lblInformation.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblInformation.Location = new System.Drawing.Point(3, 3);
			this.lblInformation.Name = "lblInformation";
			this.lblInformation.Size = new System.Drawing.Size(492, 440);
			this.lblInformation.TabIndex = 1;
			this.lblInformation.Text = "Quick Viewer";
			this.lblInformation.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblInformation.Paint += new System.Windows.Forms.PaintEventHandler(this.lblInformation_Paint);
			// 
			// frmWorkflowConfigViewer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(498, 446);
			this.ControlBox = false;
			this.Controls.Add(this.picSnapshot);
			this.Controls.Add(this.lblInformation);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmWorkflowConfigViewer";
			this.Padding = new System.Windows.Forms.Padding(3);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Quick Peek";
			((System.ComponentModel.ISupportInitialize)(this.picSnapshot)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.PictureBox picSnapshot;
		private System.Windows.Forms.Label lblInformation;

	}
}
