/*
 * Edits barcode options through a format combo, a margin spinner, a no-text check box, and combos
 * for PDF417 error correction, PDF417 compaction and the Data Matrix shape. The constructor
 * normalizes the incoming string with MFBarcodeMaker.ValidateOptions and sets the control for each
 * known Name=Value part. Each control change runs OptionChanged, which enables the format-specific
 * combos and redraws the preview from the Options property. Options is the string rebuilt from the
 * controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.BarcodeMaker;
using TelleRa.BarcodeMaker.DataMatrix;
using TelleRa.BarcodeMaker.PDF417;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Edits a barcode step's options ("Name=Value;..." as MFBarcodeMaker reads them) with a
    /// preview of a sample barcode.
    /// </summary>
    public class BarcodeOptionsForm : Form
    {
        private ComboBox cmbFormat;
        private NumericUpDown numMargin;
        private CheckBox chkPureBarcode;
        private ComboBox cmbErrorCorrection;
        private ComboBox cmbCompaction;
        private ComboBox cmbShape;
        private PictureBox picPreview;
        private Button btnOK;
        private Button btnCancel;

        public BarcodeOptionsForm(string Options)
        {
            InitializeComponent();
            // Parts with unknown names are ignored. Enum values must match a member name for
            // Enum.Parse to read them.
            foreach (string part in MFBarcodeMaker.ValidateOptions(Options).Split(';'))
            {
                string[] pair = part.Split('=');
                switch (pair[0])
                {
                    case "Format": cmbFormat.SelectedItem = Enum.Parse(typeof(BarcodeFormat), pair[1]); break;
                    // Clamped to the spinner's maximum of 100, so Margin=250 shows as 100.
                    case "Margin": numMargin.Value = Math.Min(numMargin.Maximum, Convert.ToInt32(pair[1])); break;
                    case "PureBarcode": chkPureBarcode.Checked = Convert.ToBoolean(pair[1]); break;
                    case "ErrorCorrection": cmbErrorCorrection.SelectedItem = Enum.Parse(typeof(PDF417ErrorCorrectionLevel), pair[1]); break;
                    case "Compaction": cmbCompaction.SelectedItem = Enum.Parse(typeof(Compaction), pair[1]); break;
                    case "Shape": cmbShape.SelectedItem = Enum.Parse(typeof(SymbolShapeHint), pair[1]); break;
                }
            }
            // Setting a control to the value it already has raises no change event. This call
            // makes sure the enabled states and the preview are set even when every option is at
            // its default.
            OptionChanged(null, null);
        }

        /// <summary>
        /// The options as chosen.
        /// </summary>
        public string Options
        {
            get
            {
                // Enum items turn into their member names and the check box into True or False,
                // the forms the constructor parses back. All six names are always written,
                // including options the chosen format does not use.
                return "Format=" + cmbFormat.SelectedItem + ";Margin=" + numMargin.Value + ";PureBarcode=" + chkPureBarcode.Checked +
                    ";ErrorCorrection=" + cmbErrorCorrection.SelectedItem + ";Compaction=" + cmbCompaction.SelectedItem + ";Shape=" + cmbShape.SelectedItem;
            }
        }

        private void OptionChanged(object sender, EventArgs e)
        {
            BarcodeFormat format = (BarcodeFormat)cmbFormat.SelectedItem;
            cmbErrorCorrection.Enabled = format == BarcodeFormat.PDF_417;
            cmbCompaction.Enabled = format == BarcodeFormat.PDF_417;
            cmbShape.Enabled = format == BarcodeFormat.DATA_MATRIX;
            // The previous image is disposed only after the PictureBox holds the new one, so it
            // never shows a disposed image.
            Image old = picPreview.Image;
            try
            {
                // The size is passed in inches at 96 dpi: the 144 by 162 pixel box becomes 1.5 by
                // 1.6875 inches.
                picPreview.Image = MFBarcodeMaker.CreateBarcode("12345670", Options, picPreview.Width / 96.0, picPreview.Height / 96.0, 96, 96);
            }
            catch
            {
                // Some formats cannot encode the sample; they are shown without a preview.
                picPreview.Image = null;
            }
            if (old != null)
                old.Dispose();
        }

        private void frmBarcodeOptions_Paint(object sender, PaintEventArgs e)
        {
            FormUI.DrawBackground(this, e.Graphics);
        }

        private ComboBox AddCombo(string Caption, Type EnumType, int Top)
        {
            Label label = new Label();
            label.Text = Caption;
            label.BackColor = Color.Transparent;
            label.SetBounds(12, Top + 2, 110, 20);
            ComboBox combo = new ComboBox();
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (object value in Enum.GetValues(EnumType))
            {
                combo.Items.Add(value);
            }
            // The first value is selected before the handler is attached. This gives each combo a
            // non-null SelectedItem without running OptionChanged while later controls are still
            // unbuilt.
            combo.SelectedIndex = 0;
            combo.SetBounds(130, Top, 170, 22);
            combo.SelectedIndexChanged += new EventHandler(this.OptionChanged);
            this.Controls.Add(label);
            this.Controls.Add(combo);
            return combo;
        }

        /// <summary>
        /// cmbFormat is created first because every OptionChanged call reads it, and the handlers
        /// wired below can fire once it exists.
        /// </summary>
        private void InitializeComponent()
        {
            this.numMargin = new NumericUpDown();
            this.chkPureBarcode = new CheckBox();
            this.picPreview = new PictureBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            this.cmbFormat = AddCombo("&Format:", typeof(BarcodeFormat), 12);
            Label lblMargin = new Label();
            lblMargin.Text = "&Margin:";
            lblMargin.BackColor = Color.Transparent;
            lblMargin.SetBounds(12, 42, 110, 20);
            this.numMargin.Maximum = 100;
            this.numMargin.SetBounds(130, 40, 70, 22);
            this.numMargin.ValueChanged += new EventHandler(this.OptionChanged);
            this.chkPureBarcode.Text = "&No text under the barcode";
            this.chkPureBarcode.BackColor = Color.Transparent;
            this.chkPureBarcode.SetBounds(12, 68, 288, 22);
            this.chkPureBarcode.CheckedChanged += new EventHandler(this.OptionChanged);
            this.Controls.AddRange(new Control[] { lblMargin, this.numMargin, this.chkPureBarcode });
            this.cmbErrorCorrection = AddCombo("&Error correction:", typeof(PDF417ErrorCorrectionLevel), 96);
            this.cmbCompaction = AddCombo("&Compaction:", typeof(Compaction), 124);
            this.cmbShape = AddCombo("&Shape:", typeof(SymbolShapeHint), 152);

            this.picPreview.SetBounds(310, 12, 144, 162);
            this.picPreview.SizeMode = PictureBoxSizeMode.Zoom;
            this.picPreview.BackColor = Color.White;
            this.picPreview.BorderStyle = BorderStyle.FixedSingle;

            this.btnOK.Text = "OK";
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.SetBounds(288, 186, 80, 25);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.SetBounds(374, 186, 80, 25);
            this.Controls.AddRange(new Control[] { this.picPreview, this.btnOK, this.btnCancel });

            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(466, 223);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Barcode Options";
            this.Paint += new PaintEventHandler(this.frmBarcodeOptions_Paint);
            this.ResumeLayout(false);
        }
    }
}
