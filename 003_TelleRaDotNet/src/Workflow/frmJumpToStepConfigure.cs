/*
 * Lets the author choose where a Jump To Step line goes, by moving to a step, by page movement, or
 * to a page named by typed text or a step. The jump type combo decides which of the step and page
 * pickers is enabled. On save, only the picker for the chosen type supplies the Target string,
 * which is stored with the type number.
 */
using System;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.ScreenDesign;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Jump To Step line. The choices keep the stored JumpType numbers: 0 a step, 2 the
	/// next page, 3 the previous page, 4 the last visited page, 5 a named page or a step holding
	/// the page name.
	/// </summary>
	public class frmJumpToStepConfigure : frmFunctionConfigure
	{
		private JumpToStepConfig config;
		private ComboBox cmbJumpType;
		private CommonStepCombo cmbStep;
		private CommonStepCombo cmbPage;

		public frmJumpToStepConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Jump To Step")
		{
			config = JumpToStepConfig.GetConfig(Workflow.Parameters);
			cmbJumpType = AddChoice("&Jump to:");
			// No entry carries the value 1, so a config stored with JumpType 1 has no matching
			// item.
			cmbJumpType.Items.Add(new ListEntry<int>("A step", 0));
			cmbJumpType.Items.Add(new ListEntry<int>("The next page", 2));
			cmbJumpType.Items.Add(new ListEntry<int>("The previous page", 3));
			cmbJumpType.Items.Add(new ListEntry<int>("The previously visited page", 4));
			cmbJumpType.Items.Add(new ListEntry<int>("A page", 5));
			ListEntry<int>.SelectItemInCombo(cmbJumpType, config.JumpType, true);
			cmbJumpType.SelectedIndexChanged += new EventHandler(cmbJumpType_SelectedIndexChanged);
			// The stored Target is only a step name when JumpType is 0. For other types it holds a
			// page name or nothing, so it is not offered to the step picker.
			cmbStep = AddStep("&Step:", config.JumpType == 0 ? config.Target : null);
			cmbPage = AddField("&Page:", new CommonStepCombo());
			// Custom values let the author type a page name or step reference as well as pick one
			// of the layout's pages. Without a screen layout, only typed values are possible.
			cmbPage.AllowCustomValues = true;
			if (Workflow.ParentTask.ScreenLayout != null)
				foreach (string page in MFScreenLayoutCollection.LoadFromBytes(Workflow.ParentTask.ScreenLayout).GetPageNames())
					cmbPage.AddCustomValue(page, page);
			cmbPage.Bind(Workflow.TaskDesigner, null, null);
			// When the stored type is not 5, the page box starts empty.
			cmbPage.Value = config.JumpType == 5 ? config.Target : "";
			EnableControls();
		}

		private int JumpType
		{
			// This assumes a selection exists. The cast throws if SelectedItem is null.
			get { return ((ListEntry<int>)cmbJumpType.SelectedItem).Value; }
		}

		private void EnableControls()
		{
			cmbStep.Enabled = JumpType == 0;
			cmbPage.Enabled = JumpType == 5;
		}

		private void cmbJumpType_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableControls();
		}

		protected override void RealizeChanges()
		{
			// For types 2, 3 and 4, the target stays "", which clears any step or page saved for
			// an earlier type.
			string target = "";
			if (JumpType == 0)
			{
				if (cmbStep.StepName == null) throw new Exception("Please choose the step to jump to.");
				target = cmbStep.StepName;
			}
			else if (JumpType == 5)
			{
				target = cmbPage.Value.Trim();
				if (target.Length == 0) throw new Exception("Please choose the page to jump to.");
			}
			config.JumpType = JumpType;
			config.Target = target;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
