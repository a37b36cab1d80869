/*
 * Wraps one LibraryTask in a TaskDesigner backed by a design-time workflow engine, and builds the
 * frmList window that edits it. The list shows the task's steps that are not marked deleted. Its
 * buttons add, edit and delete steps, open the screen designer, validate and save, and write the
 * app to a file, to a history version or with a password. The screen designer gets this object as
 * its IScreenDesignerRequest, so its saves go through SaveTaskRequest. Closing the window disposes
 * the designer.
 */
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
				// Each entry's value is the index i into LibrarySteps, not a database ID. Deleted
				// steps are skipped but stay in the collection, so the other indexes still match:
				// with steps A, B (deleted) and C, the list holds A as 0 and C as 2.
				for (int i = 0; i < this.designer.Task.LibrarySteps.Count; i++)
					if (!this.designer.Task.LibrarySteps[i].IsDeleted)
						steps.Add(new ListEntry<long>(this.designer.Task.LibrarySteps[i].StepName, i));
				return steps;
			});
			window.AddButton("&New step", delegate
			{
				// The step is added before the editor opens. If the editor is not closed with OK,
				// the step is marked deleted, which drops it from the list at the refresh frmList
				// runs after each button.
				LibraryStep step = this.designer.Task.LibrarySteps.Add();
				if (!this.EditStep(window, step, true))
					step.MarkAsDeleted();
			});
			window.AddItemButton("&Edit step", delegate(long Index) { this.EditStep(window, this.designer.Task.LibrarySteps[(int)Index], false); });
			window.AddItemButton("De&lete step", delegate(long Index)
			{
				if (MessageBox.Show(window, "Delete the step?", window.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					this.designer.Task.LibrarySteps[(int)Index].MarkAsDeleted();
			});
			window.AddButton("Screen &designer", delegate
			{
				// Screen layouts are created only when the task has none yet.
				if (this.designer.Task.ScreenLayout == null)
					AuthoringUtility.CreateScreenLayouts(this.designer.Task);
				using (frmScreenDesigner screens = new frmScreenDesigner(this.designer, this))
					screens.ShowDialog(window);
			});
			window.AddButton("&Save", delegate
			{
				// ValidateTask throws the app's errors (the app is not saved) and returns its warnings.
				List<string> warnings = new List<string>();
				foreach (WorkflowValidationException warning in this.designer.ValidateTask())
					warnings.Add(warning.Message);
				// Reached only when ValidateTask returns; an exception it throws goes to frmList's
				// button handler, which shows the message.
				this.SaveTaskRequest();
				if (warnings.Count > 0)
					MessageBox.Show(window, "The app was saved with these warnings:\r\n" + string.Join("\r\n", warnings.ToArray()), window.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			});
			window.AddButton("Save to &file...", delegate
			{
				using (SaveFileDialog save = new SaveFileDialog())
				{
					save.Filter = "TelleRa app (*.mfapp)|*.mfapp|All files|*.*";
					if (save.ShowDialog(window) == DialogResult.OK)
						this.designer.Task.SaveToDisk(save.FileName);
				}
			});
			window.AddButton("Save &version...", delegate
			{
				string comment = frmInput.Ask(window, "Save a version", "Comment for this version of the app:", false);
				// A null comment means the dialog was cancelled; an empty comment is still passed
				// on.
				if (comment != null)
					this.designer.Task.SaveToHistory(comment);
			});
			window.AddButton("&Password...", delegate
			{
				string password = frmInput.Ask(window, "App password", "Password that opening the app asks for (empty for none), kept when the app is saved:", true);
				if (password != null)
					this.designer.Task.SetPassword(password);
			});
			window.FormClosed += delegate { this.designer.Dispose(); };
			return window;
		}

		private bool EditStep(IWin32Window Owner, LibraryStep Step, bool NewStep)
		{
			// True only when the editor closes with OK; the New step button uses this to keep or
			// drop the step.
			using (EditStepForm form = new EditStepForm(this.designer, Step, NewStep, false, false, WorkflowControlFilterType.Step, null))
				return form.ShowDialog(Owner) == DialogResult.OK;
		}
	}
}
