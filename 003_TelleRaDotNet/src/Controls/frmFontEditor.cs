/*
 * Builds a fixed font dialog in code, starting from the given font or, when that is null, the
 * system default font. The family list holds every installed family plus the incoming one. The
 * size spinner and the three style boxes start from the incoming font. Each control's change event
 * runs UpdateFont, which builds a new point-sized font from the controls and shows it in the
 * preview label. SelectedFont returns whatever UpdateFont last built, whether the dialog closes
 * with OK or Cancel.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// Picks a font family, a size in points and a style, with a preview. SelectedFont holds the
	/// result after OK.
	/// </summary>
	public class frmFontEditor : Form
	{
		private ComboBox cmbFamily;
		private NumericUpDown numSize;
		private CheckBox chkBold, chkItalic, chkUnderline;
		private Label lblPreview;
		/// <summary>
		/// Starts as the incoming font and is replaced each time UpdateFont manages to construct
		/// one, so it is never null.
		/// </summary>
		private Font selectedFont;

		public frmFontEditor(Font Font, string Title)
		{
			Text = Title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 230);

			if (Font == null)
				Font = SystemFonts.DefaultFont;
			selectedFont = Font;

			cmbFamily = new ComboBox();
			cmbFamily.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbFamily.Bounds = new Rectangle(12, 12, 240, 24);
			using (InstalledFontCollection fonts = new InstalledFontCollection())
			{
				foreach (FontFamily family in fonts.Families)
					cmbFamily.Items.Add(family.Name);
			}
			// A DropDownList ignores a SelectedItem it does not contain, so without this an
			// uninstalled family would leave nothing selected.
			if (!cmbFamily.Items.Contains(Font.FontFamily.Name))
				cmbFamily.Items.Add(Font.FontFamily.Name);
			cmbFamily.SelectedItem = Font.FontFamily.Name;

			numSize = new NumericUpDown();
			numSize.Bounds = new Rectangle(260, 12, 88, 24);
			numSize.DecimalPlaces = 1;
			numSize.Minimum = 1;
			numSize.Maximum = 200;
			// Setting Value outside Minimum..Maximum throws, so the size is clamped first: 0.5 pt
			// becomes 1 and 300 pt becomes 200.
			numSize.Value = (decimal)Math.Min(200f, Math.Max(1f, Font.SizeInPoints));

			chkBold = new CheckBox();
			chkBold.Text = "&Bold";
			chkBold.Bounds = new Rectangle(12, 44, 80, 22);
			chkBold.Checked = Font.Bold;
			chkItalic = new CheckBox();
			chkItalic.Text = "&Italic";
			chkItalic.Bounds = new Rectangle(100, 44, 80, 22);
			chkItalic.Checked = Font.Italic;
			chkUnderline = new CheckBox();
			chkUnderline.Text = "&Underline";
			chkUnderline.Bounds = new Rectangle(188, 44, 100, 22);
			chkUnderline.Checked = Font.Underline;

			lblPreview = new Label();
			lblPreview.Text = "AaBbYyZz 123";
			lblPreview.BorderStyle = BorderStyle.FixedSingle;
			lblPreview.TextAlign = ContentAlignment.MiddleCenter;
			lblPreview.Bounds = new Rectangle(12, 74, 336, 104);
			lblPreview.BackColor = SystemColors.Window;

			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Bounds = new Rectangle(192, 192, 75, 26);
			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Bounds = new Rectangle(273, 192, 75, 26);
			AcceptButton = btnOK;
			CancelButton = btnCancel;

			Controls.AddRange(new Control[] { cmbFamily, numSize, chkBold, chkItalic, chkUnderline, lblPreview, btnOK, btnCancel });

			// Handlers are attached only after every control exists and holds its start value.
			// Attached earlier, setting cmbFamily.SelectedItem would run UpdateFont while chkBold
			// was still null.
			EventHandler changed = delegate { UpdateFont(); };
			cmbFamily.SelectedIndexChanged += changed;
			numSize.ValueChanged += changed;
			chkBold.CheckedChanged += changed;
			chkItalic.CheckedChanged += changed;
			chkUnderline.CheckedChanged += changed;
			// Runs once so the preview starts in the chosen font. This also replaces selectedFont
			// with a font rebuilt from the controls, in points.
			UpdateFont();
		}

		/// <summary>
		/// The chosen font, in points.
		/// </summary>
		public Font SelectedFont
		{
			get { return selectedFont; }
		}

		private void UpdateFont()
		{
			// FontStyle.Regular is zero, so an unchecked box adds nothing: Bold and Underline
			// checked give Bold | Underline.
			FontStyle style = (chkBold.Checked ? FontStyle.Bold : FontStyle.Regular)
				| (chkItalic.Checked ? FontStyle.Italic : FontStyle.Regular)
				| (chkUnderline.Checked ? FontStyle.Underline : FontStyle.Regular);
			try
			{
				// The size keeps the spinner's one decimal, so 10.5 stays 10.5 points. Field and
				// preview change only when construction succeeds.
				selectedFont = new Font((string)cmbFamily.SelectedItem, (float)numSize.Value, style, GraphicsUnit.Point);
				lblPreview.Font = selectedFont;
			}
			catch (ArgumentException)
			{
				// The family does not offer this style; the last font that could be made stays.
			}
		}
	}
}
