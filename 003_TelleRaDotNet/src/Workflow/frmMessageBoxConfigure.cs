/*
 * Builds a popup message definition from the stored MessageBoxConfig and saves it back into the
 * workflow's Parameters. The message is required. Both title and message have their step
 * references checked before any field is changed.
 */
using System;
using System.Windows.Forms;

using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Popup Message line: title, message, buttons and the step that receives the
	/// answer.
	/// </summary>
	public class frmMessageBoxConfigure : frmFunctionConfigure
	{
		private MessageBoxConfig config;
		private TextBox txtTitle;
		private TextBox txtMessage;
		private ComboBox cmbButtons;
		private CommonStepCombo cmbTarget;

		public frmMessageBoxConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Popup Message")
		{
			config = MessageBoxConfig.GetConfig(Workflow.Parameters);
			txtTitle = AddText("&Title:", config.Title, false);
			txtMessage = AddText("&Message:", config.Message, true);
			cmbButtons = AddChoice("&Buttons:");
			EnumDescription<PromptButtonType>.PopulateEnumToCombo(cmbButtons);
			EnumDescription<PromptButtonType>.SelectEnumValueOnCombo(cmbButtons, config.Buttons, true);
			cmbTarget = AddStep("Put the &answer into:", config.TargetStep);
		}

		protected override void RealizeChanges()
		{
			if (txtMessage.Text.Trim().Length == 0) throw new Exception("Please enter the message to display.");
			AuthoringUtility.ConfirmStepReferences(txtMessage.Text, workflow.ParentTask, true);
			// The title may be blank, but its step references are still checked.
			AuthoringUtility.ConfirmStepReferences(txtTitle.Text, workflow.ParentTask, true);
			config.Title = txtTitle.Text;
			config.Message = txtMessage.Text;
			// The cast assumes a button type is selected. A null SelectedItem would throw here
			// after the checks above.
			config.Buttons = ((EnumDescription<PromptButtonType>)cmbButtons.SelectedItem).Value;
			// The answer step is optional. Unlike the required steps in other forms, no null check
			// guards it.
			config.TargetStep = StepNameOf(cmbTarget);
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
