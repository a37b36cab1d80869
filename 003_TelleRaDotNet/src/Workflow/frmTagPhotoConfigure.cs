/*
 * Fills the Change Photo form from the config held in the line's Parameters and enables width and
 * height only while resizing is chosen. On RealizeChanges it requires a photo step and a resize, a
 * tag or both, then writes the config back as bytes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Change Photo line: the photo step, an optional new size and an optional tag
	/// text ("[NOW]" tags with the current date/time).
	/// </summary>
	public class frmTagPhotoConfigure : frmFunctionConfigure
	{
		private ChangePhotoConfig config;
		private CommonStepCombo cmbPicture;
		private CheckBox chkResize;
		private NumericUpDown udWidth;
		private NumericUpDown udHeight;
		private CommonStepCombo cmbTag;

		public frmTagPhotoConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Change Photo")
		{
			config = ChangePhotoConfig.GetConfig(Workflow.Parameters);
			cmbPicture = AddStep("&Photo step:", config.PictureStep, ResultType.Photo);
			// A stored size of Size.Empty (0 x 0) means no resize, so the box starts unchecked;
			// RealizeChanges writes Size.Empty back when the box is unchecked.
			chkResize = AddCheck("&Resize the photo", config.PhotoSize != Size.Empty);
			chkResize.CheckedChanged += new EventHandler(chkResize_CheckedChanged);
			udWidth = AddNumber("&Width:", config.PhotoSize.Width, 1, 10000, 0);
			udHeight = AddNumber("&Height:", config.PhotoSize.Height, 1, 10000, 0);
			cmbTag = AddValue("&Tag with the text:", config.TagString);
			cmbTag.AddCustomValue("(the current date/time)", "[NOW]");
			// A null stored tag shows as empty text.
			cmbTag.Value = config.TagString == null ? "" : config.TagString;
			chkResize_CheckedChanged(null, null);
		}

		private void chkResize_CheckedChanged(object sender, EventArgs e)
		{
			udWidth.Enabled = udHeight.Enabled = chkResize.Checked;
		}

		protected override void RealizeChanges()
		{
			if (cmbPicture.StepName == null) throw new Exception("Please choose the photo step to change.");
			// The tag is trimmed, so a tag of only spaces counts as no tag.
			string tag = cmbTag.Value.Trim();
			if (!chkResize.Checked && tag.Length == 0) throw new Exception("Please choose to resize the photo, tag it, or both.");
			AuthoringUtility.ConfirmStepReferences(tag, workflow.ParentTask, true);
			config.PictureStep = cmbPicture.StepName;
			config.PhotoSize = chkResize.Checked ? new Size((int)udWidth.Value, (int)udHeight.Value) : Size.Empty;
			config.TagString = tag;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
