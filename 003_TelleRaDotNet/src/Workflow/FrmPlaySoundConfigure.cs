/*
 * A modal dialog that sets up a Play Sound workflow step: the user picks a built-in sound, the
 * sound from an audio step, or a sound file attached directly, and the choice is written back to
 * the workflow's Parameters bytes. The constructor reads the current configuration from those
 * bytes and sets the radio buttons and fields to match. All three radio buttons share one handler,
 * which refreshes control states and stops any preview. Previews go through one audio player
 * created in the constructor; if it fails to start it stays null and the play buttons stay
 * disabled. OK checks the input and saves it through RealizeChanges, while Cancel closes without
 * saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SD = System.Drawing;
using SW = System.Web;
using TelleRa.AppRuntime;
using TelleRa.DotNet;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Devices;
using TelleRa.DotNet.UserInterface;
using TelleRa.Help;
using TelleRa.DotNet.Workflow;

namespace TelleRa.DotNet.Workflow
{
	public class frmPlaySoundConfigure : Form
	{
		LibraryWorkflow workflow;

		/// <summary>
		/// The sound attached through Browse or loaded from the configuration; null means nothing
		/// is attached. It is kept while another option is checked, but it is only saved when the
		/// attached option is checked.
		/// </summary>
		ResultBlobValue attachedData = null;

		/// <summary>
		/// Null when the player could not be created; every use checks for null first.
		/// </summary>
		WinDeviceOutputAudioPlayer audioDriver;

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private MFHelpButton btnMFHelp;
		private Button btnOK;
		private Button btnCancel;
		private TableLayoutPanel tableLayoutPanel2;
		private SectionHeader sectionHeader1;
		private RadioButton rdoAttached;
		private RadioButton rdoFromStep;
		private RadioButton rdoBuiltIn;
		private ComboBox cmbBuiltIn;
		private Button btnFileSelect;
		private MFButton btnPlay;
		private MFButton btnPlay2;
		private CommonStepCombo cmbStep;
		private Label lblAttachmentSize;

		public frmPlaySoundConfigure(LibraryWorkflow Workflow)
		{
			InitializeComponent();
		
			workflow = Workflow;

			try { audioDriver = new WinDeviceOutputAudioPlayer(this); }
			catch {} // Don't worry.  If we couldn't do play sound then configure will take care of this

			// Load settings
			PlaySoundConfig config = PlaySoundConfig.GetConfig(Workflow.Parameters);

			// Bind the step to the combo box; audio results only; no initial value
			cmbStep.Bind(workflow.TaskDesigner, new ResultType[] { ResultType.Sound }, null);

			// Initialize based on configuration
			cmbBuiltIn.SelectedIndex = 0;
			// PlayType 0 and any value above 2 fall back to the built-in option. The sound index
			// is used only below 4, the number of combo items (0–3), so a stored 7 leaves "OK"
			// selected.
			if (config.PlayType == 0 || config.PlayType > 2)
			{
				// Built in file
				rdoBuiltIn.Checked = true;
				if (config.BuiltInSoundType < 4)
					cmbBuiltIn.SelectedIndex = config.BuiltInSoundType;
			}
			else if (config.PlayType == 1)
			{
				// Attached
				rdoAttached.Checked = true;
				attachedData = config.SoundData;
			}
			else if (config.PlayType == 2)
			{
				// From step
				rdoFromStep.Checked = true;
				cmbStep.StepName = config.SourceStep;
			}

			// Setting Checked above already raised CheckedChanged, but before attachedData was
			// assigned, so the states are refreshed here once everything is loaded.
			EnableControls();

		}

		protected override void Dispose(bool disposing)
		{
			// components is always created in InitializeComponent, so the player is released here
			// on a normal dispose.
			if (disposing && components != null)
			{
				if (audioDriver != null)
				{
					try { audioDriver.Dispose(); }
					catch {} // just cleaning up we don't care
					audioDriver = null;
				}
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void EnableControls()
		{
			cmbBuiltIn.Enabled = rdoBuiltIn.Checked;
			// btnPlay2 previews the built-in sound and btnPlay previews the attachment; the step
			// option has no preview.
			btnPlay2.Enabled = rdoBuiltIn.Checked && cmbBuiltIn.SelectedIndex >= 0 && audioDriver != null;
			cmbStep.Enabled = rdoFromStep.Checked;
			btnFileSelect.Enabled = rdoAttached.Checked;
			btnPlay.Enabled = rdoAttached.Checked && attachedData != null && attachedData.Length > 0 && audioDriver != null;
			UpdateAttachmentInfo();
		}

		private void UpdateAttachmentInfo()
		{
			if (!rdoAttached.Checked)
			{
				lblAttachmentSize.Text = "";
			}
			else if (attachedData == null || attachedData.Length == 0)
			{
				lblAttachmentSize.Text = "(None)";
			}
			else
			{
				lblAttachmentSize.Text = UI.BytesToText(attachedData.Length);
			}
		}

		private void rdoBuiltIn_CheckedChanged(object sender, EventArgs e)
		{
			EnableControls();
			// Stops a preview started under the option that was checked before.
			StopPlayback();
		}

		private void btnPlay_Click(object sender, EventArgs e)
		{
			ResultBlobValue val = null;

			if (rdoAttached.Checked)
			{
				val = attachedData;
			}
			else if (rdoBuiltIn.Checked)
			{
				// Index 0, or any index not listed below, plays the OK sound.
				string buildInFile = "SOUNDFILE_OK.MP3";
				if (cmbBuiltIn.SelectedIndex == 1)
					buildInFile = "SOUNDFILE_WARNING.MP3";
				else if (cmbBuiltIn.SelectedIndex == 2)
					buildInFile = "SOUNDFILE_QUESTION.MP3";
				else if (cmbBuiltIn.SelectedIndex == 3)
					buildInFile = "SOUNDFILE_EXCLAMATION.MP3";

				// The name drops the extension, so "SOUNDFILE_WARNING.MP3" becomes
				// "SOUNDFILE_WARNING", and the format is passed separately as "MP3".
				val = new ResultBlobValue(buildInFile.Substring(0, buildInFile.Length - ".MP3".Length), Utility.GetSoundFileBytes(buildInFile), "MP3");				
			}

			if (val == null)
				return;

			if (audioDriver == null)
			{
				Err.ShowError(this, "The default Windows Audio Player failed to start up so play testing the sounds is unavailable.");
				return;
			}

			try
			{
				// Starts playback through the same entry point that StopPlayback calls with null.
				audioDriver.OutputSendData(new object[] { false, val });
			}
			catch
			{
				// Can't play the sound!
			}
		}

		private void StopPlayback()
		{
			// Tell the driver to stop the current sound
			try
			{
				if (audioDriver != null)
					audioDriver.OutputSendData(null); 
			}
			catch { } // problems stopping playback just ignore
		}

		private void RealizeChanges()
		{
			// Built from GetConfig(null) rather than the loaded Parameters, so only the fields set
			// below for the checked option go into the saved bytes.
			PlaySoundConfig config = PlaySoundConfig.GetConfig(null);

			if (rdoBuiltIn.Checked)
			{
				config.PlayType = 0;
				config.BuiltInSoundType = Convert.ToByte(cmbBuiltIn.SelectedIndex);
			}
			else if (rdoAttached.Checked)
			{
				// Make sure we have a file selected
				if (attachedData == null || attachedData.Length == 0)
					throw new Exception("Please select the audio file you wish to attach for playback.");

				config.PlayType = 1;
				config.SoundData = attachedData;
			}
			else if (rdoFromStep.Checked)
			{
				if (cmbStep.StepName == null)
					throw new Exception("Please select the audio step from which to play the sound.");

				config.PlayType = 2;
				config.SourceStep = cmbStep.StepName;
			}

			// Save the results
			workflow.Parameters = config.SaveToBytes();

		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			StopPlayback();
			try
			{
				// If RealizeChanges throws, DialogResult is not set and its message is shown
				// instead.
				RealizeChanges();
				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				Err.ShowError(this, ex.Message, MessageBoxIcon.Exclamation, "TelleRa", null, null, "&Don't tell me this again");
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			StopPlayback();
			// workflow.Parameters is never written on this path.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void btnFileSelect_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Sound Files (*.wav, *.mp3)|*.wav;*.mp3";
				dialog.Title = "Attach Sound File";
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					// Check that it is a reasonable size
					FileInfo fi = new FileInfo(dialog.FileName);
					// The limit is 64 * 1024 = 65536 bytes. Answering No returns early and keeps
					// any earlier attachment.
					if (fi.Length > 64 * 1024)
						if (Err.AskQuestion(this, "This size of this audio file is larger than 64k.  Larger attachments can adversly impact the sync performance and memory usage of the app.  In general, it is recommended that larger audio files be sent as data and played from a step rather than attached directly into the Play Sound workflow.\r\n\r\nDo you want to continue anyway?", MessageBoxButtons.YesNo, "TelleRa", null, null) == DialogResult.No) return;

					byte[] buf = System.IO.File.ReadAllBytes(dialog.FileName);
					// fi.Extension ".wav" becomes "wav".
					string ext = fi.Extension.Replace(".", "");
					string name = fi.Name;
					// The name is cut at its first dot, so "alert.v2.wav" becomes "alert". A name
					// that starts with a dot is kept whole because the check needs an index above
					// 0.
					if (name.IndexOf(".") > 0)
						name = name.Substring(0, name.IndexOf("."));

					attachedData = new ResultBlobValue(name, buf, ext);
					EnableControls();
				}
			}
		}

		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(frmPlaySoundConfigure));
			tableLayoutPanel1 = new TableLayoutPanel();
			btnMFHelp = new MFHelpButton();
			btnOK = new Button();
			btnCancel = new Button();
			tableLayoutPanel2 = new TableLayoutPanel();
			sectionHeader1 = new SectionHeader();
			rdoAttached = new RadioButton();
			rdoFromStep = new RadioButton();
			rdoBuiltIn = new RadioButton();
			btnPlay = new MFButton();
			btnPlay2 = new MFButton();
			cmbStep = new CommonStepCombo();
			btnFileSelect = new Button();
			cmbBuiltIn = new ComboBox();
			lblAttachmentSize = new Label();
			tableLayoutPanel1.SuspendLayout();
			tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.ColumnCount = 1;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			tableLayoutPanel1.Controls.Add(btnMFHelp, 0, 2);
			tableLayoutPanel1.Controls.Add(btnOK, 0, 0);
			tableLayoutPanel1.Controls.Add(btnCancel, 0, 1);
			tableLayoutPanel1.Dock = DockStyle.Right;
			tableLayoutPanel1.Location = new Point(397, 7);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 3;
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			tableLayoutPanel1.Size = new Size(81, 137);
			tableLayoutPanel1.TabIndex = 1;
			// 
			// btnMFHelp
			// 
			btnMFHelp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnMFHelp.BackColor = SystemColors.Control;
			btnMFHelp.HelpID = "WF_PLAYSOUND";
			btnMFHelp.Location = new Point(5, 54);
			btnMFHelp.Margin = new Padding(3, 0, 0, 3);
			btnMFHelp.Name = "btnMFHelp";
			btnMFHelp.Size = new Size(76, 24);
			btnMFHelp.TabIndex = 2;
			btnMFHelp.Text = "&Help";
			btnMFHelp.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnOK.Location = new Point(5, 0);
			btnOK.Margin = new Padding(3, 0, 0, 3);
			btnOK.Name = "btnOK";
			btnOK.Size = new Size(76, 24);
			btnOK.TabIndex = 0;
			btnOK.Text = "OK";
			btnOK.Click += new EventHandler(btnOK_Click);
			// 
			// btnCancel
			// 
			btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(5, 27);
			btnCancel.Margin = new Padding(3, 0, 0, 3);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(76, 24);
			btnCancel.TabIndex = 1;
			btnCancel.Text = "Cancel";
			btnCancel.Click += new EventHandler(btnCancel_Click);
			// 
			// tableLayoutPanel2
			// 
			tableLayoutPanel2.ColumnCount = 4;
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.Controls.Add(sectionHeader1, 0, 0);
			tableLayoutPanel2.Controls.Add(rdoAttached, 0, 3);
			tableLayoutPanel2.Controls.Add(rdoFromStep, 0, 2);
			tableLayoutPanel2.Controls.Add(rdoBuiltIn, 0, 1);
			tableLayoutPanel2.Controls.Add(btnPlay, 3, 3);
			tableLayoutPanel2.Controls.Add(btnPlay2, 3, 1);
			tableLayoutPanel2.Controls.Add(cmbStep, 1, 2);
			tableLayoutPanel2.Controls.Add(btnFileSelect, 1, 3);
			tableLayoutPanel2.Controls.Add(cmbBuiltIn, 1, 1);
			tableLayoutPanel2.Controls.Add(lblAttachmentSize, 2, 3);
			tableLayoutPanel2.Dock = DockStyle.Fill;
			tableLayoutPanel2.Location = new Point(7, 7);
			tableLayoutPanel2.Name = "tableLayoutPanel2";
			tableLayoutPanel2.RowCount = 5;
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			tableLayoutPanel2.Size = new Size(390, 137);
			tableLayoutPanel2.TabIndex = 0;
			// 
			// sectionHeader1
			// 
			sectionHeader1.AllowClicking = false;
			sectionHeader1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel2.SetColumnSpan(sectionHeader1, 4);
			sectionHeader1.Font = new Font("Segoe UI Semibold", 9F);
			sectionHeader1.Location = new Point(3, 0);
			sectionHeader1.Margin = new Padding(3, 0, 3, 3);
			sectionHeader1.Name = "sectionHeader1";
			sectionHeader1.Size = new Size(384, 19);
			sectionHeader1.TabIndex = 0;
			sectionHeader1.Text = "I want to play...";
			// 
			// rdoAttached
			// 
			rdoAttached.Anchor = AnchorStyles.Left;
			rdoAttached.AutoSize = true;
			rdoAttached.Location = new Point(3, 86);
			rdoAttached.Name = "rdoAttached";
			rdoAttached.Size = new Size(132, 19);
			rdoAttached.TabIndex = 5;
			rdoAttached.Text = "this attached &sound:";
			rdoAttached.CheckedChanged += new EventHandler(rdoBuiltIn_CheckedChanged);
			// 
			// rdoFromStep
			// 
			rdoFromStep.Anchor = AnchorStyles.Left;
			rdoFromStep.AutoSize = true;
			rdoFromStep.Location = new Point(3, 56);
			rdoFromStep.Name = "rdoFromStep";
			rdoFromStep.Size = new Size(174, 19);
			rdoFromStep.TabIndex = 3;
			rdoFromStep.Text = "the sound in this &audio step:";
			rdoFromStep.CheckedChanged += new EventHandler(rdoBuiltIn_CheckedChanged);
			// 
			// rdoBuiltIn
			// 
			rdoBuiltIn.Anchor = AnchorStyles.Left;
			rdoBuiltIn.AutoSize = true;
			rdoBuiltIn.Checked = true;
			rdoBuiltIn.Location = new Point(3, 27);
			rdoBuiltIn.Name = "rdoBuiltIn";
			rdoBuiltIn.Size = new Size(112, 19);
			rdoBuiltIn.TabIndex = 1;
			rdoBuiltIn.TabStop = true;
			rdoBuiltIn.Text = "a built-in sound:";
			rdoBuiltIn.CheckedChanged += new EventHandler(rdoBuiltIn_CheckedChanged);
			// 
			// btnPlay
			// 
			btnPlay.Anchor = AnchorStyles.Left;
			btnPlay.Image = (Bitmap)resources.GetObject("btnPlay.Image");
			btnPlay.ImageOver = null;
			btnPlay.Location = new Point(368, 86);
			btnPlay.Margin = new Padding(2);
			btnPlay.Name = "btnPlay";
			btnPlay.Size = new Size(20, 20);
			btnPlay.TabIndex = 8;
			btnPlay.Text = "mfButton1";
			btnPlay.VisibleThreadSafe = true;
			btnPlay.Click += new EventHandler(btnPlay_Click);
			// 
			// btnPlay2
			// 
			btnPlay2.Anchor = AnchorStyles.Left;
			btnPlay2.Image = (Bitmap)resources.GetObject("btnPlay2.Image");
			btnPlay2.ImageOver = null;
			btnPlay2.Location = new Point(368, 26);
			btnPlay2.Margin = new Padding(2);
			btnPlay2.Name = "btnPlay2";
			btnPlay2.Size = new Size(20, 20);
			btnPlay2.TabIndex = 7;
			btnPlay2.Text = "mfButton1";
			btnPlay2.VisibleThreadSafe = true;
			btnPlay2.Click += new EventHandler(btnPlay_Click);
			// 
			// cmbStep
			// 
			cmbStep.AllowCustomValues = false;
			cmbStep.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel2.SetColumnSpan(cmbStep, 2);
			cmbStep.DrawMode = DrawMode.OwnerDrawFixed;
			cmbStep.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbStep.FormattingEnabled = true;
			cmbStep.Location = new Point(183, 54);
			cmbStep.Name = "cmbStep";
			cmbStep.ShowStepContextMenu = true;
			cmbStep.Size = new Size(180, 24);
			cmbStep.StepName = null;
			cmbStep.TabIndex = 4;
			cmbStep.Value = null;
			// 
			// btnFileSelect
			// 
			btnFileSelect.Anchor = AnchorStyles.Left;
			btnFileSelect.Enabled = false;
			btnFileSelect.Location = new Point(183, 84);
			btnFileSelect.Name = "btnFileSelect";
			btnFileSelect.Size = new Size(77, 24);
			btnFileSelect.TabIndex = 6;
			btnFileSelect.Text = "&Browse...";
			btnFileSelect.Click += new EventHandler(btnFileSelect_Click);
			// 
			// cmbBuiltIn
			// 
			cmbBuiltIn.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel2.SetColumnSpan(cmbBuiltIn, 2);
			cmbBuiltIn.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbBuiltIn.FormattingEnabled = true;
			cmbBuiltIn.Items.AddRange(new object[] { "OK", "Warning", "Question", "Exclamation" });
			cmbBuiltIn.Location = new Point(183, 25);
			cmbBuiltIn.Name = "cmbBuiltIn";
			cmbBuiltIn.Size = new Size(180, 23);
			cmbBuiltIn.TabIndex = 2;
			// 
			// lblAttachmentSize
			// 
			lblAttachmentSize.Anchor = AnchorStyles.Left;
			lblAttachmentSize.AutoSize = true;
			lblAttachmentSize.ForeColor = Color.DimGray;
			lblAttachmentSize.Location = new Point(266, 88);
			lblAttachmentSize.Name = "lblAttachmentSize";
			lblAttachmentSize.Size = new Size(0, 15);
			lblAttachmentSize.TabIndex = 15;
			// 
			// frmPlaySoundConfigure
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			ClientSize = new Size(485, 151);
			ControlBox = false;
			this.Controls.Add(tableLayoutPanel2);
			this.Controls.Add(tableLayoutPanel1);
			this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "frmPlaySoundConfigure";
			this.Padding = new Padding(7);
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			this.Text = "Play Sound";
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel2.ResumeLayout(false);
			tableLayoutPanel2.PerformLayout();
			this.ResumeLayout(false);
		}

	}
}
