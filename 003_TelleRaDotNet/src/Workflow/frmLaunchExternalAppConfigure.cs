/*
 * Collects an application path and parameters for Windows, iOS and Android, plus wait and
 * exit-code options. The platforms array drives both the constructor and RealizeChanges, and index
 * i in each text-box array belongs to platforms[i]. On save, all six texts have their step
 * references checked first. At least one path must be non-blank before any platform entry is
 * updated.
 */
using System;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.DeviceMonitor;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Launch External App line: the application and its parameters for each
	/// platform (a blank path launches nothing there), and how to wait for it.
	/// </summary>
	public class frmLaunchExternalAppConfigure : frmFunctionConfigure
	{
		/// <summary>
		/// The order here fixes which text boxes belong to which platform. The size-3 arrays below
		/// must match its length.
		/// </summary>
		private static readonly Platform[] platforms = new Platform[] { Platform.Windows, Platform.iOS, Platform.Android };
		private LaunchExternalAppConfig config;
		private TextBox[] txtPaths = new TextBox[3];
		private TextBox[] txtParameters = new TextBox[3];
		private CheckBox chkWait;
		private CommonStepCombo cmbExitCode;
		private CheckBox chkAndroidWait;

		public frmLaunchExternalAppConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Launch External App")
		{
			config = LaunchExternalAppConfig.GetConfig(Workflow.Parameters);
			for (int i = 0; i < platforms.Length; i++)
			{
				string name = EnumDescription<Platform>.GetDisplayName(platforms[i]);
				txtPaths[i] = AddText(name + " application:", config.GetAppPathForPlatform(platforms[i]), false);
				txtParameters[i] = AddText(name + " parameters:", config.GetAppParametersForPlatform(platforms[i]), false);
			}
			chkWait = AddCheck("&Wait until the application has finished", config.WaitUntilFinished);
			cmbExitCode = AddStep("Put the &exit code into:", config.ApplicationExitCodeStep);
			chkAndroidWait = AddCheck("Wait for a reply on &Android", config.AndroidWaitForReply);
		}

		protected override void RealizeChanges()
		{
			bool any = false;
			for (int i = 0; i < platforms.Length; i++)
			{
				// Checks every path and parameter text before anything is written, so a failure on
				// the last platform leaves all entries unchanged.
				AuthoringUtility.ConfirmStepReferences(txtPaths[i].Text, workflow.ParentTask, true);
				AuthoringUtility.ConfirmStepReferences(txtParameters[i].Text, workflow.ParentTask, true);
				// For example, with only an Android path, any becomes true on the third pass.
				// Blank or whitespace-only paths on every platform cause the throw below.
				any = any || txtPaths[i].Text.Trim().Length > 0;
			}
			if (!any) throw new Exception("Please enter the application to launch on at least one platform.");
			for (int i = 0; i < platforms.Length; i++)
				config.UpdateLaunchAppEntry(platforms[i], txtPaths[i].Text.Trim(), txtParameters[i].Text);
			config.WaitUntilFinished = chkWait.Checked;
			// The exit-code step is optional, and StepNameOf supplies whatever the combo holds,
			// chosen or not.
			config.ApplicationExitCodeStep = StepNameOf(cmbExitCode);
			config.AndroidWaitForReply = chkAndroidWait.Checked;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
