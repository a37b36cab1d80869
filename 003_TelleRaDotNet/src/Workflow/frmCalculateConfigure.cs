/*
 * Edits a Calculate line. The formula is trimmed and required, and a target step is required. The
 * step references in the formula are checked against the parent task, and the parser then
 * test-parses it. Only then are the formula text, its tokens and the target step stored as the new
 * parameters.
 */
using System;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Calculate line: the formula and the step that receives its result. A formula
	/// the parser refuses is not saved.
	/// </summary>
	public class frmCalculateConfigure : frmFunctionConfigure
	{
		private CalculateConfig config;
		private TextBox txtFormula;
		private CommonStepCombo cmbTarget;

		public frmCalculateConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Calculate")
		{
			config = CalculateConfig.GetConfig(Workflow.Parameters);
			txtFormula = AddText("&Formula:", config.Formula, true);
			cmbTarget = AddStep("&Put the result into:", config.TargetStep);
		}

		protected override void RealizeChanges()
		{
			// Trimming makes a formula of only spaces count as empty.
			string formula = txtFormula.Text.Trim();
			if (formula.Length == 0) throw new Exception("Please enter the formula to calculate.");
			if (cmbTarget.StepName == null) throw new Exception("Please choose the step to put the result into.");
			AuthoringUtility.ConfirmStepReferences(formula, workflow.ParentTask, true);
			try
			{
				// Any parser error is rethrown with its message kept, so the user sees why the
				// formula was refused and nothing is saved.
				new RPNParser.RPNParser().TestExpression(formula, false);
			}
			catch (Exception ex)
			{
				throw new Exception("The formula is malformed.  Error message: " + ex.Message);
			}
			config.Formula = formula;
			// The parsed tokens are stored alongside the text, taken from a fresh parser instance.
			config.FormulaTokens = new RPNParser.RPNParser().GetTokens(formula, false);
			config.TargetStep = cmbTarget.StepName;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
