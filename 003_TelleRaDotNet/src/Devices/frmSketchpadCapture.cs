/*
 * A modal sketch pad lets the user draw over an optional background bitmap, with line width and
 * color chosen from owner-drawn combo boxes. Each press starts a stroke in path, carrying the
 * current width and color. Each move draws a capped segment onto the off-screen bmp and repaints
 * only the touched area. Paint draws the background with magenta keyed out, then bmp on top. Undo
 * clears every stroke and is enabled only after a stroke is drawn. GetBitmap composites white, the
 * background and the strokes into a new bitmap, or hands back the background itself when nothing
 * was drawn.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using TelleRa.DotNet.UserInterface;
using static TelleRa.DotNet.Utility;

namespace TelleRa.DotNet.Devices
{
	public class frmSketchpadCapture : Form
	{
		/// <summary>
		/// Supplied by the caller; when present it sets the size of bmp and is returned as is from
		/// GetBitmap if nothing was drawn.
		/// </summary>
		private Bitmap backgroundBitmap;
		private Pen pen;
		private SolidBrush capBrush;
		/// <summary>
		/// Holds the width chosen in cmbLine; it serves as the stroke width passed to path and as
		/// the repaint margin.
		/// </summary>
		private Size capSize;
		private Path path;
		private Point point;
		private Bitmap bmp;
		private Graphics graphics;
		private bool inDraw;

		private System.ComponentModel.IContainer components = null;
		private ComboBox cmbColor;
		private ComboBox cmbLine;
		private Button btnClear;
		private Button btnOK;
		private Button btnCancel;
		private TableLayoutPanel tableLayoutPanel1;
		private Panel pnlSketch;

		public frmSketchpadCapture(Bitmap BackgroundBitmap)
		{
			InitializeComponent();

			backgroundBitmap = BackgroundBitmap;

			this.pnlSketch.Paint += new PaintEventHandler(this.pnlSketch_Paint);
			this.pnlSketch.MouseUp += new MouseEventHandler(this.pnlSketch_MouseUp);
			this.pnlSketch.MouseDown += new MouseEventHandler(this.pnlSketch_MouseDown);
			this.pnlSketch.MouseMove += new MouseEventHandler(this.pnlSketch_MouseMove);

			// The pen must exist before the combo indexes are set, because SelectedIndexChanged
			// calls UpdateDrawingPenFromUI, which at index 0 yields width 1 and Black.
			SetDrawingPen(1, Color.Black);

			// initialize some control values
			cmbLine.SelectedIndex = 0;
			cmbColor.SelectedIndex = 0;

			path = new Path();
			inDraw = false;
			bmp = null;
			CreateGdiObjects();

			// Stays disabled until the first stroke ends.
			this.btnClear.Enabled = false;
		}

		/// <summary>
		/// The pen width always comes from DPI; Width only sets capSize, so Width 3 at 96 DPI gives
		/// a 1-pixel pen and a 3x3 cap.
		/// </summary>
		private void SetDrawingPen(float Width, Color Color)
		{
			if (pen != null)
			{
				pen.Dispose();
				pen = null;
			}

			if (capBrush != null)
			{
				capBrush.Dispose();
				capBrush = null;
			}

			int penWidth = Convert.ToInt32(UI.CurrentDPI.Width * 0.010416);
			if (penWidth < 1)
				penWidth = 1;

			pen = new Pen(Color, penWidth);
			point = new Point(0, 0);
			
			capBrush = new SolidBrush(Color);
			capSize = new Size((int) Width, (int) Width);
		}

		private void UpdateDrawingPenFromUI()
		{
			int width = 1;
			Color color = Color.Black;

			if (cmbLine.SelectedIndex >= 0)
			{
				// The items are the strings "1", "2" and "3", so the conversion succeeds.
				width = Convert.ToInt32(cmbLine.SelectedItem.ToString());
			}
			if (cmbColor.SelectedIndex >= 0)
			{
				color = Color.FromName(cmbColor.SelectedItem.ToString());
			}

			SetDrawingPen(width, color);
		}

		private void DrawBackgroundBitmap(Graphics g)
		{
			if (backgroundBitmap != null)
			{
				using (ImageAttributes imageAttributes = new ImageAttributes())
				{
					Color magCol = Color.FromArgb(255, 0, 255);
					// Equal low and high keys make only pixels of exactly magenta transparent.
					imageAttributes.SetColorKey(magCol, magCol);

					// Drawn at its native pixel size from the origin, without scaling.
					g.DrawImage(backgroundBitmap,
								new Rectangle(0, 0, backgroundBitmap.Width, backgroundBitmap.Height),
								0, 0, backgroundBitmap.Width, backgroundBitmap.Height,
								GraphicsUnit.Pixel, imageAttributes);
				}
			}
		}

		private void InitMemoryBitmap()
		{
			if (this.bmp != null)
			{
				this.bmp.Dispose();
				this.bmp = null;
			}

			// Sizing bmp to the background keeps strokes aligned with its pixels; without a
			// background the panel size is used.
			if (this.backgroundBitmap != null)
			{
				this.bmp = new Bitmap(this.backgroundBitmap.Width, this.backgroundBitmap.Height);
			}
			else
			{
				this.bmp = new Bitmap(this.pnlSketch.Width, this.pnlSketch.Height);
			}

			if (this.graphics != null)
			{
				this.graphics.Dispose();
				this.graphics = null;
			}
			this.graphics = Graphics.FromImage(this.bmp);
		}

		private void CreateGdiObjects()
		{
			// With a background, bmp has the background's size, so this is true whenever the panel
			// size differs from it.
			if (bmp == null || bmp.Width != this.pnlSketch.Width || bmp.Height != this.pnlSketch.Height)
			{
				InitMemoryBitmap();
				if (this.path != null)
				{
					// Replays the recorded strokes into the fresh bitmap.
					this.path.DrawSigPath(this.graphics, this.pen, this.capSize.Width, 0, 0, true);
				}
			}
			this.pnlSketch.Invalidate();
		}


		private void ClearSignature()
		{
			InitMemoryBitmap();
			this.path = new Path();
			this.pnlSketch.Invalidate();
			this.btnClear.Enabled = false;
		}

		private void pnlSketch_Paint(object sender, PaintEventArgs e)
		{
			DrawBackgroundBitmap(e.Graphics);
			// A new bitmap starts fully transparent, so the background shows wherever no stroke
			// was drawn.
			e.Graphics.DrawImage(this.bmp, 0, 0);
		}

		private void pnlSketch_MouseUp(object sender, MouseEventArgs e)
		{
			this.inDraw = false;

			this.btnClear.Enabled = path.Count > 0;
		}

		private void pnlSketch_MouseDown(object sender, MouseEventArgs e)
		{
			// The current cap width and pen color are passed with each new stroke.
			this.path.NewLine(this.capSize.Width, this.pen.Color);
			this.inDraw = true;
			this.point = new Point(e.X, e.Y);
			this.path.AddLineSegment(this.point, this.point);
		}

		private void pnlSketch_MouseMove(object sender, MouseEventArgs e)
		{
			if (inDraw)
			{
				Point p = new Point(e.X, e.Y);

				this.path.DrawLineWithCap(this.graphics, this.pen, this.point.X, this.point.Y, p.X, p.Y, this.capBrush, this.capSize);
				this.path.AddLineSegment(this.point, p);
				Rectangle r = Rectangle.Union(new Rectangle(this.point.X, this.point.Y, 1, 1),
											  new Rectangle(p.X, p.Y, 1, 1));

				int penWidth = this.capSize.Width;

				// Adds the margin on every side; (10,10) to (20,15) with width 3 gives
				// (10,10,11,6), then (7,7,17,12).
				r = new Rectangle(r.Left - penWidth, r.Top - penWidth, r.Width + penWidth * 2, r.Height + penWidth * 2);

				this.point = p;
				this.pnlSketch.Invalidate(r);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// CreateGdiObjects checks path for null, which matters if a resize fires before the
			// constructor creates it.
			CreateGdiObjects();
		}

		public Bitmap GetBitmap()
		{
			if (path.Count == 0)
			{
				// Returns the caller's own bitmap, which may be null, rather than a copy.
				return backgroundBitmap;
			}

			Bitmap bitmap = new Bitmap(this.bmp.Width, this.bmp.Height);
			Graphics g = Graphics.FromImage(bitmap);

			// White fill makes keyed-out and undrawn areas come out white.
			g.FillRectangle(new SolidBrush(Color.White), 0, 0, this.bmp.Width, this.bmp.Height);
			DrawBackgroundBitmap(g);

			// Strokes go last so they lie over the background.
			this.path.DrawSigPath(g, this.pen, this.capSize.Width, 0, 0, true);

			return bitmap;
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			ClearSignature();
		}

		private void cmbLine_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateDrawingPenFromUI();
		}

		private void cmbLine_DrawItem(object sender, DrawItemEventArgs e)
		{
			// Index -1 means there is no item to draw, so only the background is painted.
			if (e.Index == -1)
			{
				e.DrawBackground();
				return;
			}
			e.DrawBackground();

			int thickness = Convert.ToInt32(this.cmbLine.Items[e.Index]);
			Color foreColor = Color.Black;

			if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
				foreColor = Color.White;

			Pen p = new Pen(new SolidBrush(foreColor), thickness);

			// Centers the sample line; bounds at top 20 and height 16 with thickness 3 give 20 +
			// (8 - 1) = 27.
			int pY = e.Bounds.Top + (e.Bounds.Height / 2 - (int)p.Width / 2);

			e.Graphics.DrawLine(p, new Point(0, pY), new Point(e.Bounds.Width, pY));
		}

		private void cmbColor_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index == -1)
			{
				e.DrawBackground();
				return;
			}
			e.DrawBackground();

			Color itemColor = Color.FromName(this.cmbColor.Items[e.Index].ToString());

			Color foreColor = Color.Black;

			if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
				foreColor = Color.White;

			// A 13x13 swatch is inset 1 pixel from the item's corner.
			Rectangle rect = new Rectangle(e.Bounds.Left + 1, e.Bounds.Top + 1, 13, 13);

			e.Graphics.FillRectangle(new SolidBrush(itemColor), rect);
			e.Graphics.DrawRectangle(new Pen(foreColor, 1), rect);
		}

		private void cmbColor_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateDrawingPenFromUI();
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

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSketchpadCapture));
			this.cmbColor = new ComboBox();
			this.cmbLine = new ComboBox();
			this.btnClear = new Button();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.pnlSketch = new Panel();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmbColor
			// 
			this.cmbColor.Anchor = AnchorStyles.Bottom;
			this.cmbColor.DrawMode = DrawMode.OwnerDrawFixed;
			this.cmbColor.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbColor.Items.AddRange(new object[] {
				"Black",
				"Gray",
				"White",
				"Red",
				"Orange",
				"Yellow",
				"Green",
				"Blue",
				"Purple"});
			this.cmbColor.Location = new Point(133, 7);
			this.cmbColor.Name = "cmbColor";
			this.cmbColor.Size = new Size(46, 24);
			this.cmbColor.TabIndex = 5;
			this.cmbColor.DrawItem += new DrawItemEventHandler(this.cmbColor_DrawItem);
			this.cmbColor.SelectedIndexChanged += new EventHandler(this.cmbColor_SelectedIndexChanged);
			// 
			// cmbLine
			// 
			this.cmbLine.Anchor = AnchorStyles.Bottom;
			this.cmbLine.DrawMode = DrawMode.OwnerDrawFixed;
			this.cmbLine.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbLine.Items.AddRange(new object[] {
				"1",
				"2",
				"3"});
			this.cmbLine.Location = new Point(81, 7);
			this.cmbLine.Name = "cmbLine";
			this.cmbLine.Size = new Size(46, 24);
			this.cmbLine.TabIndex = 4;
			this.cmbLine.DrawItem += new DrawItemEventHandler(this.cmbLine_DrawItem);
			this.cmbLine.SelectedIndexChanged += new EventHandler(this.cmbLine_SelectedIndexChanged);
			// 
			// btnClear
			// 
			this.btnClear.Anchor = AnchorStyles.Bottom;
			this.btnClear.AutoSize = true;
			this.btnClear.Image = ((Image)(resources.GetObject("btnClear.Image")));
			this.btnClear.ImageAlign = ContentAlignment.MiddleLeft;
			this.btnClear.Location = new Point(0, 5);
			this.btnClear.Margin = new Padding(0, 3, 3, 3);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new Size(75, 26);
			this.btnClear.TabIndex = 3;
			this.btnClear.Text = "     &Undo";
			this.btnClear.Click += new EventHandler(this.btnClear_Click);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = AnchorStyles.Bottom;
			this.btnOK.AutoSize = true;
			this.btnOK.Location = new Point(398, 6);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 25);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Bottom;
			this.btnCancel.AutoSize = true;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(479, 6);
			this.btnCancel.Margin = new Padding(3, 3, 0, 3);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 25);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 6;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.btnOK, 4, 0);
			this.tableLayoutPanel1.Controls.Add(this.cmbColor, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnCancel, 5, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnClear, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.cmbLine, 1, 0);
			this.tableLayoutPanel1.Dock = DockStyle.Bottom;
			this.tableLayoutPanel1.Location = new Point(7, 319);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel1.Size = new Size(554, 34);
			this.tableLayoutPanel1.TabIndex = 7;
			// 
			// pnlSketch
			// 
			this.pnlSketch.BackColor = SystemColors.Window;
			this.pnlSketch.Dock = DockStyle.Fill;
			this.pnlSketch.Location = new Point(7, 7);
			this.pnlSketch.Name = "pnlSketch";
			this.pnlSketch.Size = new Size(554, 312);
			this.pnlSketch.TabIndex = 8;
			// 
			// frmSketchpadCapture
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleMode = AutoScaleMode.None;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(568, 360);
			this.ControlBox = false;
			this.Controls.Add(this.pnlSketch);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.MinimumSize = new Size(400, 150);
			this.Name = "frmSketchpadCapture";
			this.Padding = new Padding(7);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "TelleRa Sketch Pad";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
