/*
 * Design-time side of the URL Operation workflow function. It reads a line's settings through
 * URLOperationConfig, summarises them as text, validates them or edits them in a dialog, keeps
 * step references current after renames and reports which steps they mention. Operations are
 * compared with >= URLPOST, so every operation ordered at or after URLPOST is treated as a request
 * that sends a content step, a content type and custom headers. Each method decodes
 * Workflow.Parameters afresh; AutoCorrect writes them back itself through SaveToBytes.
 */
using System;
using System.Collections.Generic;
using TelleRa;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Workflow.Built_In_Functions;

namespace TelleRa.DotNet.Workflow
{
	public partial class functionURLOperation : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
	{
		public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
		{
			throw new NotSupportedException();
		}

		// Member Variables -------------------------------------------------------
		private System.Drawing.Bitmap icon;

		// Methods ----------------------------------------------------------------
		public string DisplayName
		{
			get
			{
				return "URL Operation";
			}
		}
		public string GetConfigSummary(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow)
		{
			URLOperationConfig Config = URLOperationConfig.GetConfig(Workflow.Parameters);
			if (Config.Operation == URLOperationConfig.Operations.OpenBrowser)
				return "Open browser to URL \"" + Config.URL + "\"";
			if (Config.Operation == URLOperationConfig.Operations.GetURL)
			{
				if (Config.ReturnResponse)
					return "Make URL GET Request to \"" + Config.URL + "\" and return response into " + Utility.MakeStepName(Config.ResponseStep);
				else
					return "Make URL GET Request to \"" + Config.URL + "\"";
			}
			// Any operation at or beyond URLPOST lands here: only URLPUT is labelled PUT and
			// everything else POST. For example, a POST to "x" that returns its response gives
			// "Make POST request to "x" and send data in" followed by the content step and the
			// response step.
			if (Config.Operation >= URLOperationConfig.Operations.URLPOST)
			{
				string Method = Config.Operation == URLOperationConfig.Operations.URLPUT ? "PUT" : "POST";
				if (Config.ReturnResponse)
					return "Make " + Method + " request to \"" + Config.URL + "\" and send data in " + Utility.MakeStepName(Config.SendContentStep) + " step then return response into " +
						Utility.MakeStepName(Config.ResponseStep);
				else
					return "Make " + Method + " request to \"" + Config.URL + "\" and send data in " + Utility.MakeStepName(Config.SendContentStep) + " step";
			}
			// Reached only for operations below URLPOST that are neither OpenBrowser nor GetURL.
			return "Unknown operation type.";
		}
		public WorkflowEventType SupportedEvent
		{
			get
			{
				return WorkflowEventType.Selected;
			}
		}
		public string UniqueID
		{
			get
			{
				// Both workflow engines key their catalogues by this value; a stored line whose ID
				// is not in the catalogue is reported as not installed.
				return "{EBA78248-3371-43c5-B7A7-D9DE5EC119EC}";
			}
		}
		public System.Drawing.Bitmap Icon
		{
			get
			{
				try
				{
					// A load failure is swallowed and icon stays null, so the next access tries
					// again.
					if (icon == null)
						icon = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(
							"TelleRa.DotNet.Workflow.Built_In_Functions.Icons.URL Operation.png"));
				}
				catch { }
				return icon;
			}
		}
		public string Category
		{
			get
			{
				return "Advanced";
			}
		}
		public string Description
		{
			get
			{
				return "Performs an operation on a URL";
			}
		}
		public string Author
		{
			get
			{
				return "TelleRa";
			}
		}
		public bool Configure(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, bool Validating)
		{
			URLOperationConfig Config = URLOperationConfig.GetConfig(Workflow.Parameters);
			// Validation only checks the stored settings and throws on the first problem; no
			// dialog is shown.
			if (Validating)
			{
				// Validation.
				if (Config.ReturnResponse && !Workflow.ParentTask.LibrarySteps.HasStepName(Config.ResponseStep))
					throw new System.Exception("The step to put the response in is missing.  Step name \"" + Config.ResponseStep + "\".");
				AuthoringUtility.ConfirmStepReferences(Config.URL, Workflow.ParentTask, true);
				if (Config.Operation >= URLOperationConfig.Operations.URLPOST)
				{
					// The content step must be a whole step name, while the content type and the
					// header keys and values are text that may embed step references.
					AuthoringUtility.ConfirmStepReference(Config.SendContentStep, Workflow.ParentTask, false);
					AuthoringUtility.ConfirmStepReferences(Config.ContentType, Workflow.ParentTask, true);
					Dictionary<string, string> CustomHeaders = Config.CustomHeaders;
					foreach (string Header in CustomHeaders.Keys)
					{
						AuthoringUtility.ConfirmStepReferences(Header, Workflow.ParentTask, true);
						AuthoringUtility.ConfirmStepReferences(CustomHeaders[Header], Workflow.ParentTask, true);
					}
				}
				return true;
			}
			// Interactive path: the dialog is disposed on exit; Cancel returns false and any other
			// result returns true.
			using (frmURLOperationConfigure Dialog = new frmURLOperationConfigure(Workflow))
			{
				if (Dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
					return false;
			}
			return true;
		}
		public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
		{
			// Only step renames are handled; any other change leaves Parameters untouched.
			if (Change != ChangeType.StepRenamed)
				return;
			URLOperationConfig Config = URLOperationConfig.GetConfig(Workflow.Parameters);
			if (Change == ChangeType.StepRenamed)
			{
				Config.URL = TelleRa.DotNet.Authoring.AuthoringUtility.UpdateStepReferences(Config.URL, Source.ToString(), Target.ToString());
				// ResponseStep and SendContentStep hold whole step names and change only on an
				// exact match, while URL, content type and headers are text whose embedded
				// references UpdateStepReferences rewrites.
				if (Config.ResponseStep == Source.ToString())
					Config.ResponseStep = Target.ToString();
				if (Config.Operation >= URLOperationConfig.Operations.URLPOST)
				{
					if (Config.SendContentStep == Source.ToString())
						Config.SendContentStep = Target.ToString();
					Config.ContentType = TelleRa.DotNet.Authoring.AuthoringUtility.UpdateStepReferences(Config.ContentType, Source.ToString(), Target.ToString());
					Dictionary<string, string> OldHeaders = Config.CustomHeaders;
					if (OldHeaders.Count > 0)
					{
						// A new dictionary is needed because the keys themselves may change; if
						// two keys end up equal after rewriting, the later one enumerated
						// overwrites the earlier.
						Dictionary<string, string> NewHeaders = new Dictionary<string, string>();
						foreach (string Key in OldHeaders.Keys)
						{
							string NewKey = TelleRa.DotNet.Authoring.AuthoringUtility.UpdateStepReferences(Key, Source.ToString(), Target.ToString());
							string NewValue = TelleRa.DotNet.Authoring.AuthoringUtility.UpdateStepReferences(OldHeaders[Key], Source.ToString(), Target.ToString());
							NewHeaders[NewKey] = NewValue;
						}
						Config.CustomHeaders = NewHeaders;
					}
				}
			}
			// The settings are re-encoded and stored on every rename, even when nothing referred
			// to the renamed step.
			Workflow.Parameters = Config.SaveToBytes();
		}
		public void GetReferences(LibraryWorkflow Workflow, TelleRa.DotNet.Authoring.TaskReferences References)
		{
			URLOperationConfig Config = URLOperationConfig.GetConfig(Workflow.Parameters);
			// Covers the same fields that validation checks, so renames, validation and reference
			// lists stay in step.
			References.AddSteps(Utility.GetStepReferences(Config.URL));
			if (Config.ReturnResponse)
				References.AddStep(Config.ResponseStep);
			if (Config.Operation >= URLOperationConfig.Operations.URLPOST)
			{
				References.AddStep(Config.SendContentStep);
				References.AddSteps(Utility.GetStepReferences(Config.ContentType));
				Dictionary<string, string> CustomHeaders = Config.CustomHeaders;
				foreach (string Header in CustomHeaders.Keys)
				{
					References.AddSteps(Utility.GetStepReferences(Header));
					References.AddSteps(Utility.GetStepReferences(CustomHeaders[Header]));
				}
			}
		}
		public System.Drawing.Bitmap GetConfigDialogSnapshot(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow)
		{
			// Builds a fresh configuration dialog for this workflow and hands it to the capture
			// helper to produce the image.
			return TelleRa.DotNet.Authoring.AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmURLOperationConfigure(Workflow));
		}
	}
}
