using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelleRa.DotNet;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.Workflow;

namespace TelleRa.Client
{
	/// <summary>
	/// An app of the library opened for design: its steps in a window, each edited in the step
	/// editor, its pages in the screen designer, which saves the app through SaveTaskRequest.
	/// </summary>
	public class AppDesigner : IScreenDesignerRequest
	{
		private TaskDesigner designer;

		public AppDesigner(LibraryTask Task)
		{
			List<string> loadErrors = new List<string>();
			this.designer = new TaskDesigner(Task, new WorkflowDesignTimeEngine(Task.DBConnection.LicenseInfo, ref loadErrors));
		}

		public void SaveTaskRequest()
		{
			this.designer.Task.Save();
		}

		public frmList CreateWindow()
		{
			frmList window = new frmList("App - " + this.designer.Task.Name, delegate
			{
				List<ListEntry<long>> steps = new List<ListEntry<long>>();
				for (int i = 0; i < this.designer.Task.LibrarySteps.Count; i++)
					if (!this.designer.Task.LibrarySteps[i].IsDeleted)
						steps.Add(new ListEntry<long>(this.designer.Task.LibrarySteps[i].StepName, i));
				return steps;
			});
			window.AddButton("&New step", delegate
			{
				LibraryStep step = this.designer.Task.LibrarySteps.Add();
				if (!this.EditStep(window, step, true))
					step.MarkAsDeleted();
			});
			window.AddItemButton("&Edit step", delegate(long Index) { this.EditStep(window, this.designer.Task.LibrarySteps[(int)Index], false); });
			window.AddButton("Screen &designer", delegate
			{
				if (this.designer.Task.ScreenLayout == null)
					AuthoringUtility.CreateScreenLayouts(this.designer.Task);
				using (frmScreenDesigner screens = new frmScreenDesigner(this.designer, this))
					screens.ShowDialog(window);
			});
			window.AddButton("&Save", delegate
			{
				List<string> problems = new List<string>();
				foreach (WorkflowValidationException problem in this.designer.ValidateTask())
					problems.Add(problem.Message);
				if (problems.Count > 0)
					throw new Exception("The app was not saved:\r\n" + string.Join("\r\n", problems.ToArray()));
				this.SaveTaskRequest();
			});
			window.FormClosed += delegate { this.designer.Dispose(); };
			return window;
		}

		private bool EditStep(IWin32Window Owner, LibraryStep Step, bool NewStep)
		{
			using (EditStepForm form = new EditStepForm(this.designer, Step, NewStep, false, false, WorkflowControlFilterType.Step, null))
				return form.ShowDialog(Owner) == DialogResult.OK;
		}
	}
}
