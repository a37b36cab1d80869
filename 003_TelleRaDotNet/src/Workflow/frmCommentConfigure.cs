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
			btnTextColor = AddField("&Text color:", new Button());
			btnTextColor.BackColor = config.TextColor;
			btnTextColor.Click += new EventHandler(btnColor_Click);
			btnBackgroundColor = AddField("Back&ground color:", new Button());
			btnBackgroundColor.BackColor = config.BackgroundColor;
			btnBackgroundColor.Click += new EventHandler(btnColor_Click);
			chkBold = AddCheck("&Bold", config.Bold);
		}

		private void btnColor_Click(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			using (ColorDialog dialog = new ColorDialog())
			{
				dialog.Color = button.BackColor;
				if (dialog.ShowDialog(this) == DialogResult.OK)
					button.BackColor = dialog.Color;
			}
		}

		protected override void RealizeChanges()
		{
			config.Comment = txtComment.Text;
			config.TextColor = btnTextColor.BackColor;
			config.BackgroundColor = btnBackgroundColor.BackColor;
			config.Bold = chkBold.Checked;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
