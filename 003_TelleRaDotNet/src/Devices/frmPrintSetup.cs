/*
 * A fixed print-setup dialog whose controls are built in InitializeComponent, with NewLabel and
 * NewMargin creating the repeated labels and margin spinners. The constructor lists the installed
 * printers and selects the given one or the system default. It also loads the four margins and the
 * landscape flag, and GetSettings reads the same values back out.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace TelleRa.DotNet.Devices
{
	/// <summary>
	/// Chooses the printer, the page margins in inches and the orientation for
	/// WinDeviceOutputPrinter. The choices are read back with GetSettings after OK.
	/// </summary>
	public class frmPrintSetup : Form
	{
		private Label lblPrinter;
		private ComboBox cboPrinter;
		private GroupBox grpMargins;
		private Label lblLeft;
		private Label lblRight;
		private Label lblTop;
		private Label lblBottom;
		private NumericUpDown numLeft;
		private NumericUpDown numRight;
		private NumericUpDown numTop;
		private NumericUpDown numBottom;
		private CheckBox chkLandscape;
		private Button btnOK;
		private Button btnCancel;

		public frmPrintSetup(string PrinterName, double MarginLeft, double MarginRight, double MarginTop, double MarginBottom, bool Landscape)
		{
			InitializeComponent();

			foreach (string printer in PrinterSettings.InstalledPrinters)
				cboPrinter.Items.Add(printer);

			// Without a chosen printer the system default is shown.
			if (PrinterName == null)
				PrinterName = new PrinterSettings().PrinterName;
			// A DropDownList ignores a name not in its list, so a printer that is not installed
			// leaves nothing selected.
			cboPrinter.SelectedItem = PrinterName;

			// The spinners accept 0 to 10, so a margin outside that range makes the assignment
			// throw.
			numLeft.Value = Convert.ToDecimal(MarginLeft);
			numRight.Value = Convert.ToDecimal(MarginRight);
			numTop.Value = Convert.ToDecimal(MarginTop);
			numBottom.Value = Convert.ToDecimal(MarginBottom);
			chkLandscape.Checked = Landscape;
		}

		/// <summary>
		/// The printer is null when none is installed or chosen.
		/// </summary>
		public void GetSettings(out string PrinterName, out double MarginLeft, out double MarginRight, out double MarginTop, out double MarginBottom, out bool Landscape)
		{
			// With nothing selected, SelectedItem is null, and so is the returned printer name.
			PrinterName = (string)cboPrinter.SelectedItem;
			MarginLeft = Convert.ToDouble(numLeft.Value);
			MarginRight = Convert.ToDouble(numRight.Value);
			MarginTop = Convert.ToDouble(numTop.Value);
			MarginBottom = Convert.ToDouble(numBottom.Value);
			Landscape = chkLandscape.Checked;
		}

		/// <summary>
		/// Each margin runs from the default minimum of 0 up to 10 inches, with two decimals,
		/// stepping by 0.05.
		/// </summary>
		private NumericUpDown NewMargin(int Left, int Top)
		{
			NumericUpDown margin = new NumericUpDown();
			margin.DecimalPlaces = 2;
			margin.Increment = 0.05M;
			margin.Maximum = 10;
			margin.Location = new Point(Left, Top);
			margin.Size = new Size(70, 23);
			return margin;
		}

		private Label NewLabel(string Text, int Left, int Top)
		{
			Label label = new Label();
			label.AutoSize = true;
			label.Text = Text;
			label.Location = new Point(Left, Top);
			return label;
		}

		/// <summary>
		/// Controls are created before layout is suspended. The margin labels and spinners are
		/// positioned relative to the group box that holds them.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblPrinter = NewLabel("&Printer:", 12, 15);
			this.cboPrinter = new ComboBox();
			this.grpMargins = new GroupBox();
			this.lblLeft = NewLabel("&Left:", 12, 27);
			this.lblRight = NewLabel("&Right:", 170, 27);
			this.lblTop = NewLabel("&Top:", 12, 59);
			this.lblBottom = NewLabel("&Bottom:", 170, 59);
			this.numLeft = NewMargin(70, 25);
			this.numRight = NewMargin(228, 25);
			this.numTop = NewMargin(70, 57);
			this.numBottom = NewMargin(228, 57);
			this.chkLandscape = new CheckBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.grpMargins.SuspendLayout();
			this.SuspendLayout();
			// 
			// cboPrinter
			// 
			this.cboPrinter.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboPrinter.Location = new Point(82, 12);
			this.cboPrinter.Name = "cboPrinter";
			this.cboPrinter.Size = new Size(258, 23);
			// 
			// grpMargins
			// 
			this.grpMargins.Controls.AddRange(new Control[] { this.lblLeft, this.numLeft, this.lblRight, this.numRight, this.lblTop, this.numTop, this.lblBottom, this.numBottom });
			this.grpMargins.Location = new Point(12, 45);
			this.grpMargins.Name = "grpMargins";
			this.grpMargins.Size = new Size(328, 92);
			this.grpMargins.Text = "Margins (inches)";
			// 
			// chkLandscape
			// 
			this.chkLandscape.AutoSize = true;
			this.chkLandscape.Location = new Point(12, 147);
			this.chkLandscape.Name = "chkLandscape";
			this.chkLandscape.Text = "L&andscape";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(184, 177);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 25);
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(265, 177);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 25);
			this.btnCancel.Text = "Cancel";
			// 
			// frmPrintSetup
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(352, 214);
			this.Controls.AddRange(new Control[] { this.lblPrinter, this.cboPrinter, this.grpMargins, this.chkLandscape, this.btnOK, this.btnCancel });
			this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmPrintSetup";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Print Setup";
			this.grpMargins.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
