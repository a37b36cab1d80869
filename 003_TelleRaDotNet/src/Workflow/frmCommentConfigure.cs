/*
 * Edits a Comment line's settings: the constructor loads them from the workflow's parameters and
 * shows the text, two colours and the bold flag. OK copies the fields back and saves the settings
 * as the new parameters.
 */
using System;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Comment line: its text and how the row is drawn.
	/// </summary>
	public class frmCommentConfigure : frmFunctionConfigure
	{
		private CommentConfig config;
		private TextBox txtComment;
		private Button btnTextColor;
		private Button btnBackgroundColor;
		private CheckBox chkBold;

		public frmCommentConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Comment")
		{
			config = CommentConfig.GetConfig(Workflow.Parameters);
			txtComment = AddText("&Comment:", config.Comment, true);
			btnTextColor = AddColor("&Text color:", config.TextColor);
			btnBackgroundColor = AddColor("Back&ground color:", config.BackgroundColor);
			chkBold = AddCheck("&Bold", config.Bold);
		}

		protected override void RealizeChanges()
		{
			config.Comment = txtComment.Text;
			// The colour buttons keep the picked colour in BackColor, which the base dialog's
			// colour picker updates, so the colour is read back from there.
			config.TextColor = btnTextColor.BackColor;
			config.BackgroundColor = btnBackgroundColor.BackColor;
			config.Bold = chkBold.Checked;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
