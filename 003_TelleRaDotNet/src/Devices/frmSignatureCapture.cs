/*
 * A modal form captures a mouse-drawn signature. Each press starts a stroke in sigPath, and each
 * move both records a segment there and draws it at once onto the off-screen sigBmp. Paint then
 * copies sigBmp to the panel and lays a gray signing line over it. A resize or a flip rebuilds the
 * bitmap from sigPath so the strokes are kept. SignatureImage renders the path into a new bitmap
 * cropped to the used area, and the flip choice is saved in app settings.
 */
using System;
using System.Drawing; 
using System.Windows.Forms;
using TelleRa.DotNet.UserInterface;
using static TelleRa.DotNet.Utility; 

namespace TelleRa.DotNet.Devices
{
	public class frmSignatureCapture : Form
	{
		Path sigPath; // keeper for non-projected path
		Pen sigPen;
		Point sigPoint;
		/// <summary>
		/// sigBmp and sigGraphics are a pair: sigGraphics draws into sigBmp, and InitMemoryBitmap
		/// replaces both together.
		/// </summary>
		Bitmap sigBmp;
		Graphics sigGraphics;
		/// <summary>
		/// True only between a mouse press and release; MouseMove draws nothing while it is false.
		/// </summary>
		bool inDraw;
		int signingLineY;
		bool flip;

		private System.ComponentModel.IContainer components = null;
		private CheckBox chkFlip;
		private Button btnClear;
		private Button btnOK;
		private Button btnCancel;
		private Panel pnlSignature;
		private TableLayoutPanel tableLayoutPanel1;

		public frmSignatureCapture()
		{
			InitializeComponent();
			this.pnlSignature.Paint += new PaintEventHandler(this.pnlSignature_Paint);
			this.pnlSignature.MouseUp += new MouseEventHandler(this.pnlSignature_MouseUp);
			this.pnlSignature.MouseDown += new MouseEventHandler(this.pnlSignature_MouseDown);
			this.pnlSignature.MouseMove += new MouseEventHandler(this.pnlSignature_MouseMove);

			// This really shouldn't change, do it once
			int penWidth = Convert.ToInt32(UI.CurrentDPI.Width * 0.010416);
			// At 96 DPI the product rounds to 1 and at 192 DPI to 2; lower DPI is clamped up to 1.
			if (penWidth < 1)
				penWidth = 1;

			sigPen = new Pen(Color.Black, penWidth);
			sigPoint = new Point(0, 0);

			// Read before CreateGdiObjects so the signing line starts on the right side; setting
			// Checked raises CheckedChanged, which returns early because flip already matches.
			flip = Utility.AppSettings.GetSetting("DIGITAL_SIGNATURE_FLIP", false);
			this.chkFlip.Checked = flip;

			inDraw = false;
			sigPath = new Path();
			// A null bitmap forces CreateGdiObjects to build one at the panel's current size.
			sigBmp = null;
			CreateGdiObjects();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
				
				sigPen.Dispose();
				sigGraphics.Dispose();
				sigBmp.Dispose();
			}
			base.Dispose(disposing);
		}

		private void pnlSignature_MouseMove(object sender, MouseEventArgs e)
		{
			if (inDraw)
			{
				Point p = new Point(e.X, e.Y);
				this.sigPath.AddLineSegment(this.sigPoint, p);
				this.sigGraphics.DrawLine(this.sigPen, this.sigPoint, p);
				Rectangle r = Rectangle.Union(new Rectangle(this.sigPoint.X, this.sigPoint.Y, 1, 1),
											  new Rectangle(p.X, p.Y, 1, 1));

				int penWidth = (int)this.sigPen.Width;

				// Widens the repaint area by the pen width; a move from (10,10) to (20,15) gives
				// the union (10,10,11,6) and, with width 1, (9,9,12,7).
				r = new Rectangle(r.Left - penWidth, r.Top - penWidth, r.Width + penWidth, r.Height + penWidth);

				// Updated after the rectangle is built so the next segment starts where this one
				// ended.
				this.sigPoint = p;
				this.pnlSignature.Invalidate(r);
			}
		}

		private void pnlSignature_MouseDown(object sender, MouseEventArgs e)
		{
			this.sigPath.NewLine();
			this.inDraw = true;
			this.sigPoint = new Point(e.X, e.Y);
			// A zero-length segment stores the press point even if the mouse never moves.
			this.sigPath.AddLineSegment(this.sigPoint, this.sigPoint);
		}

		private void pnlSignature_MouseUp(object sender, MouseEventArgs e)
		{
			this.inDraw = false;
		}

		private void pnlSignature_Paint(object sender, PaintEventArgs e)
		{
			// The bitmap goes first so the signing line is drawn over the strokes.
			e.Graphics.DrawImage(this.sigBmp, 0, 0);
			using (Pen p = new Pen(Color.DimGray, Convert.ToSingle(UI.CurrentDPI.Height * 0.02083)))
			{
				e.Graphics.DrawLine(p, new Point(0, signingLineY), new Point(pnlSignature.Width, signingLineY));
			}
		}

		private void InitMemoryBitmap()
		{
			if (this.sigBmp != null)
			{
				this.sigBmp.Dispose();
				this.sigBmp = null;
			}

			if (this.sigGraphics != null)
			{
				this.sigGraphics.Dispose();
				this.sigGraphics = null;
			}

			this.sigBmp = new Bitmap(this.pnlSignature.Width, this.pnlSignature.Height);
			this.sigGraphics = Graphics.FromImage(this.sigBmp);
		}

		private void CreateGdiObjects()
		{
			// A rebuild happens only when the bitmap is missing or its size differs from the
			// panel; redrawing the path restores strokes lost with the old bitmap.
			if (sigBmp == null || sigBmp.Width != this.pnlSignature.Width || sigBmp.Height != this.pnlSignature.Height)
			{
				InitMemoryBitmap();
				if (this.sigPath != null)
				{
					int penWidth = Convert.ToInt32(UI.CurrentDPI.Width * 0.010416);
					if (penWidth < 1)
						penWidth = 1;
					
					this.sigPath.DrawSigPath(this.sigGraphics, this.sigPen, penWidth);
				}
			}

			// Place the line on the 75% vertical, or the 25% vertical when flipped.
			if (this.flip)
			{
				// With a panel height of 182 the line sits at 45 when flipped and at 136
				// otherwise.
				signingLineY = (int)(pnlSignature.Height * 0.25);
			}
			else
			{
				signingLineY = (int)(pnlSignature.Height * 0.75);
			}

			this.pnlSignature.Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// OnResize can run from InitializeComponent before the constructor creates sigPath, so
			// the null check skips setup then.
			if (this.sigPath != null)
			{
				CreateGdiObjects();
			}
		}

		public Bitmap SignatureImage
		{
			get
			{
				// Returns null when nothing has been drawn.
				if (this.sigPath.Count == 0)
				{
					return null;
				}

				// We need to project out the lines before we return the image.
				Rectangle r = this.sigPath.GetUsedRectangle();
				// Kept so the second Flip uses the same size as the first and returns the path to
				// its original orientation.
				Rectangle unflipped = r;

				if (this.flip)
				{
					this.sigPath.Flip(r.Width, r.Height);

					//Since the path was changed re-measure it//
					r = this.sigPath.GetUsedRectangle();
				}

				Bitmap result = new Bitmap(r.Width, r.Height);
				using (Graphics g = Graphics.FromImage(result))
				{
					g.FillRectangle(new SolidBrush(Color.White), 0, 0, r.Width, r.Height);
					// Offsetting by the negated corner moves the used area to the origin, so a
					// stroke at (40,30) in a rectangle starting there lands at (0,0).
					this.sigPath.DrawSigPath(g, this.sigPen, (int)this.sigPen.Width, -1 * r.Left,
					                         -1 * r.Top, true);
				}

				if (this.flip)
				{
					// Put the path back in its original orientation for later reads and redraws.
					this.sigPath.Flip(unflipped.Width, unflipped.Height);
				}

				return result;
			}
		}

		/// <summary>
		/// Draw the clear image on the inside of the Clear button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnClear_Paint(object sender, PaintEventArgs e)
		{
            base.OnPaint(e); 

			Rectangle r = btnClear.ClientRectangle;
			// Negative inflation shrinks the rectangle; at 96 DPI by 6 pixels on each side
			// horizontally and 4 vertically.
			r.Inflate( -1 * Convert.ToInt32(UI.CurrentDPI.Width * 0.0625),
					   -1 * Convert.ToInt32(UI.CurrentDPI.Height * 0.04166) );

			UI.DrawPictureZoomed(e.Graphics, Utility.ImageClear, r, StringAlignment.Near,
				                 StringAlignment.Center, 1.0, false);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			InitMemoryBitmap();
			// Both the bitmap and the path are replaced, so the cleared strokes are not redrawn on
			// a later resize.
			this.sigPath = new Path();
			this.pnlSignature.Invalidate();
		}

		private void chkFlip_CheckedChanged(object sender, EventArgs e)
		{
			if (this.flip == this.chkFlip.Checked)
				return;

			this.flip = this.chkFlip.Checked;

			if (sigPath.Count > 0)
			{
				this.sigPath.Flip(pnlSignature.Width, pnlSignature.Height);
			}
			// Nulling the bitmap forces CreateGdiObjects to rebuild it from the flipped path and
			// move the signing line.
			this.sigBmp = null;
			CreateGdiObjects();

			if (this.flip)
			{
				AppSettings.SetSetting("DIGITAL_SIGNATURE_FLIP", true);
			}
			else
			{
				// The setting is stored only when true; removing it leaves GetSetting's default of
				// false in effect.
				AppSettings.RemoveSetting("DIGITAL_SIGNATURE_FLIP");
			}
		}

		private void InitializeComponent()
		{
			this.chkFlip = new CheckBox();
			this.btnClear = new Button();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.pnlSignature = new Panel();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkFlip
			// 
			this.chkFlip.Anchor = AnchorStyles.Right;
			this.chkFlip.AutoSize = true;
			this.chkFlip.Location = new Point(469, 7);
			this.chkFlip.Name = "chkFlip";
			this.chkFlip.Size = new Size(45, 19);
			this.chkFlip.TabIndex = 3;
			this.chkFlip.Text = "&Flip";
			this.chkFlip.UseVisualStyleBackColor = true;
			this.chkFlip.CheckedChanged += new EventHandler(this.chkFlip_CheckedChanged);
			// 
			// btnClear
			// 
			this.btnClear.Anchor = AnchorStyles.None;
			this.btnClear.AutoSize = true;
			this.btnClear.ImageAlign = ContentAlignment.MiddleLeft;
			this.btnClear.Location = new Point(221, 4);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new Size(75, 25);
			this.btnClear.TabIndex = 1;
			this.btnClear.Text = "     &Clear";
			this.btnClear.Click += new EventHandler(this.btnClear_Click);
			this.btnClear.Paint += new PaintEventHandler(this.btnClear_Paint);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = AnchorStyles.Right;
			this.btnOK.AutoSize = true;
			this.btnOK.Location = new Point(140, 4);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 25);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Left;
			this.btnCancel.AutoSize = true;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(302, 4);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 25);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			// 
			// pnlSignature
			// 
			this.pnlSignature.BackColor = SystemColors.Window;
			this.pnlSignature.Dock = DockStyle.Fill;
			this.pnlSignature.Location = new Point(7, 7);
			this.pnlSignature.Name = "pnlSignature";
			this.pnlSignature.Size = new Size(517, 182);
			this.pnlSignature.TabIndex = 7;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 5;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel1.Controls.Add(this.chkFlip, 4, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnOK, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnCancel, 3, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnClear, 2, 0);
			this.tableLayoutPanel1.Dock = DockStyle.Bottom;
			this.tableLayoutPanel1.Location = new Point(7, 189);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel1.Size = new Size(517, 33);
			this.tableLayoutPanel1.TabIndex = 8;
			// 
			// frmSignatureCapture
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new Size(531, 229);
			this.ControlBox = false;
			this.Controls.Add(this.pnlSignature);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.MinimumSize = new Size(400, 150);
			this.Name = "frmSignatureCapture";
			this.Padding = new Padding(7);
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Signature Capture";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
