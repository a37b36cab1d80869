/*
 * Builds a task with two Integer steps, Amount and Result, on a temporary SQLite file, along with
 * a design-time workflow engine. Each test adds workflow lines and configures them through their
 * dialogs or through config objects. Results are checked through the engine's summaries, its
 * Configure calls and the parameters the lines save. Dialogs are driven without being shown: Field
 * reads their private controls, and Call runs their private handlers and rethrows the handler's
 * own exception. The constructor runs before each test, and Dispose closes the connection and
 * deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.DotNet;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Workflow;
using TelleRa.Workflow;
using Xunit;

namespace TelleRa.Tests
{
	public class WorkflowTests : IDisposable
	{
		private string file = Path.Combine(Path.GetTempPath(), "TelleRaWorkflowTests-" + Guid.NewGuid().ToString("N") + ".db");
		private DBConnection connection;
		private WorkflowDesignTimeEngine engine;
		private LibraryTask task;
		private TaskDesigner designer;

		public WorkflowTests()
		{
			connection = new DBConnection(TelleRa.Database.DBType.SQLite, file, "", "", "", "admin", "secret");
			List<string> errors = new List<string>();
			// The engine's constructor fills errors, which the tests do not check.
			engine = new WorkflowDesignTimeEngine(connection.LicenseInfo, ref errors);
			task = new LibraryTask(connection);
			task.Name = "Workflow test";
			foreach (string name in new string[] { "Amount", "Result" })
			{
				LibraryStep step = task.LibrarySteps.Add();
				step.StepName = name;
				step.InputType = ResultType.Integer;
			}
			// Dialog tests set each line's TaskDesigner to this designer before they open the
			// dialog.
			designer = new TaskDesigner(task, engine);
		}

		public void Dispose()
		{
			// The connection is disposed first so the file is free to be deleted.
			connection.Dispose();
			if (File.Exists(file))
				File.Delete(file);
		}

		private static object Field(object Owner, string Name)
		{
			// Reads a private instance field declared on the object's own type; private fields of
			// base types are not found this way.
			return Owner.GetType().GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Owner);
		}

		private static void Call(object Owner, string Name, params object[] Arguments)
		{
			Type type = Owner.GetType();
			MethodInfo method = null;
			// Walks up the type chain with DeclaredOnly until some class declares the method, so
			// private members of a base form are found too; the name must exist somewhere in the
			// chain.
			while (method == null)
			{
				method = type.GetMethod(Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				type = type.BaseType;
			}
			try
			{
				method.Invoke(Owner, Arguments);
			}
			catch (TargetInvocationException e)
			{
				// Rethrows the inner exception so tests can assert on the handler's own exception
				// type and message.
				throw e.InnerException;
			}
		}

		[Fact]
		public void IfLineConfiguredInItsDialogReadsBackAsItsSummary()
		{
			// The line is inserted with no parameters; the dialog writes them.
			LibraryWorkflow line = task.Workflow.Insert(0, "*IF", WorkflowEventType.AfterStepValueChange, null);
			line.TaskDesigner = designer;
			using (frmIfConfigure dialog = new frmIfConfigure(line, false))
			{
				((CommonStepCombo)Field(dialog, "cbOperand1")).Value = "{S:Amount}";
				((CommonStepCombo)Field(dialog, "cbOperand2")).Value = "100";
				ComboBox op = (ComboBox)Field(dialog, "cbOperator");
				ListEntry<string>.SelectItemInCombo(op, ">", false);
				// The handler runs directly with the dialog as sender, and a DialogResult of OK
				// shows the input was accepted.
				Call(dialog, "btnOK_Click", dialog, EventArgs.Empty);
				Assert.Equal(DialogResult.OK, dialog.DialogResult);
			}

			Assert.Equal("If {S:Amount} > 100", engine["*IF"].GetConfigSummary(line));
		}

		[Fact]
		public void SetStepValueDialogOffersTextStepsToCopyOneIntoAnother()
		{
			task.LibrarySteps.Add().StepName = "Name";
			task.LibrarySteps.Add().StepName = "Copy";
			LibraryWorkflow line = task.Workflow.Insert(0, "*SSV", WorkflowEventType.AfterStepValueChange, null);
			line.TaskDesigner = designer;
			using (frmSetStepValue dialog = new frmSetStepValue(line))
			{
				CommonStepCombo target = (CommonStepCombo)Field(dialog, "cmbTargetStep");
				target.StepName = "Copy";
				// Reading StepName back checks that the combo found and selected the Copy step.
				Assert.Equal("Copy", target.StepName);
				((RadioButton)Field(dialog, "chkStepValue")).Checked = true;
				((CommonStepCombo)Field(dialog, "cmbSourceStep")).StepName = "Name";
				Call(dialog, "btnOK_Click", dialog, EventArgs.Empty);
				Assert.Equal(DialogResult.OK, dialog.DialogResult);
			}

			Assert.Equal("Copy the value from {S:Name} into {S:Copy}", engine["*SSV"].GetConfigSummary(line));
		}

		[Fact]
		public void SetStepValueLineConfiguredInItsDialogIsSavedWithTheApp()
		{
			LibraryWorkflow line = task.Workflow.Insert(0, "*SSV", WorkflowEventType.AfterStepValueChange, null);
			line.TaskDesigner = designer;
			using (frmSetStepValue dialog = new frmSetStepValue(line))
			{
				((CommonStepCombo)Field(dialog, "cmbTargetStep")).StepName = "Result";
				((RadioButton)Field(dialog, "chkStepValue")).Checked = true;
				((CommonStepCombo)Field(dialog, "cmbSourceStep")).StepName = "Amount";
				Call(dialog, "btnOK_Click", dialog, EventArgs.Empty);
				Assert.Equal(DialogResult.OK, dialog.DialogResult);
			}
			task.Save();

			// Reopening by ID reads the task back from the database, so the summary below comes
			// from the saved parameters.
			LibraryTask reopened = new LibraryTask(connection, task.ID);
			Assert.Equal(1, reopened.Workflow.Count);
			Assert.Equal("*SSV", reopened.Workflow[0].FunctionID);
			// The dialog stores the step option under the names its function reads too.
			Assert.Equal("Copy the value from {S:Amount} into {S:Result}", engine["*SSV"].GetConfigSummary(reopened.Workflow[0]));
		}

		[Fact]
		public void MalformedCalculateFormulaIsRefusedByItsDialog()
		{
			LibraryWorkflow line = task.Workflow.Insert(0, "*CLC", WorkflowEventType.AfterStepValueChange, null);
			line.TaskDesigner = designer;
			using (frmCalculateConfigure dialog = new frmCalculateConfigure(line))
			{
				((TextBox)Field(dialog, "txtFormula")).Text = "({S:Amount} + 2";
				((CommonStepCombo)Field(dialog, "cmbTarget")).StepName = "Result";
				// The unbalanced bracket makes RealizeChanges throw, and Parameters stays null, so
				// nothing is stored when the formula is refused.
				Exception refused = Assert.ThrowsAny<Exception>(() => Call(dialog, "RealizeChanges"));
				Assert.Contains("malformed", refused.Message);
				Assert.Null(line.Parameters);

				((TextBox)Field(dialog, "txtFormula")).Text = "({S:Amount} + 2) * 3";
				// With the bracket closed the formula is accepted and written to the line.
				Call(dialog, "RealizeChanges");
			}
			Assert.Equal("Execute formula \"({S:Amount} + 2) * 3\" and put result in {S:Result}", engine["*CLC"].GetConfigSummary(line));
		}

		private LibraryWorkflow Append(string FunctionID, WorkflowFunctionConfig Config)
		{
			// Inserting at Count adds the line after all the others, and a null config gives the
			// line null parameters.
			return task.Workflow.Insert(task.Workflow.Count, FunctionID, WorkflowEventType.AfterStepValueChange, Config == null ? null : Config.SaveToBytes());
		}

		[Fact]
		public void ForEachOverLinesTwiceInsideForEachOverOrdersIsValid()
		{
			foreach (string name in new string[] { "Orders", "Lines" })
			{
				LibraryStep grid = task.LibrarySteps.Add();
				grid.StepName = name;
				grid.InputType = ResultType.MultiValueGrid;
			}
			LibraryWorkflow outer = null;
			// Lays out *FOR Orders, *FOR Lines, *GFR, *FOR Lines, *GFR, *GFR, so that each *GFR
			// closes the latest open *FOR and Lines is looped twice inside Orders.
			foreach (string grid in new string[] { "Orders", "Lines", null, "Lines", null, null })
			{
				ForEachConfig config = ForEachConfig.GetConfig(null);
				config.GridStep = grid;
				LibraryWorkflow line = Append(grid == null ? "*GFR" : "*FOR", grid == null ? null : config);
				// outer keeps the first line, the loop over Orders.
				outer = outer ?? line;
			}

			// Configure with true is run on the outer loop, and it must accept the whole nest.
			Assert.True(engine["*FOR"].Configure(outer, true));
		}

		[Fact]
		public void RenamedStepIsRenamedInPropertyChangesDateOperationsAndPopupTitles()
		{
			LibraryStep due = task.LibrarySteps.Add();
			due.StepName = "Due";
			due.InputType = ResultType.DateTime;
			ChangePropertiesConfig change = ChangePropertiesConfig.GetConfig(null);
			change.AddEntry(PropertyType.Caption, "Due", "{S:Due}");
			DateTimeOperationConfig extract = DateTimeOperationConfig.GetConfig(null);
			extract.Option = TelleRa.Workflow.DateTimeOperationTypes.DateTimeOption.Extract;
			extract.TargetStep = "Result";
			extract.ExtractStep = "Due";
			MessageBoxConfig popup = MessageBoxConfig.GetConfig(null);
			popup.Title = "Order due {S:Due}";
			popup.Message = "Ship it";
			LibraryWorkflow changeLine = Append("*SSA", change), extractLine = Append("*DTE", extract), popupLine = Append("*MSG", popup);

			// The rename is the only change; the three lines are then read back for the new name
			// in the property entry, the date operation and the popup title.
			due.StepName = "Deadline";
			Assert.Equal(new object[] { PropertyType.Caption, "Deadline", "{S:Deadline}" }, ChangePropertiesConfig.GetConfig(changeLine.Parameters).GetEntry(0));
			// Configure passing shows that the extract step reference now names a step that
			// exists.
			Assert.True(engine["*DTE"].Configure(extractLine, true));
			Assert.Equal("Order due {S:Deadline}", MessageBoxConfig.GetConfig(popupLine.Parameters).Title);
		}

		[Fact]
		public void DateAdditionToAStepNotInTheAppIsRefused()
		{
			DateTimeOperationConfig add = DateTimeOperationConfig.GetConfig(null);
			add.Option = TelleRa.Workflow.DateTimeOperationTypes.DateTimeOption.Add;
			add.TargetStep = "Result";
			add.IntervalSource = "{S:Amount}";
			// Due is not a step of this task, so Configure refuses the line and names Due in
			// quotes.
			add.IntervalTarget = "Due";
			LibraryWorkflow line = Append("*DTE", add);

			Exception refused = Assert.ThrowsAny<Exception>(() => engine["*DTE"].Configure(line, true));
			Assert.Contains("\"Due\"", refused.Message);
		}

		[Fact]
		public void PropertyChangeSavedWithAStepReferenceKeepsItsRowInItsDialog()
		{
			ChangePropertiesConfig saved = ChangePropertiesConfig.GetConfig(null);
			saved.AddEntry(PropertyType.Visible, "{S:Amount}", false);
			LibraryWorkflow line = Append("*SSA", saved);
			line.TaskDesigner = designer;
			using (frmChangePropertiesConfigure dialog = new frmChangePropertiesConfigure(line))
				Call(dialog, "RealizeChanges");

			// The entry was saved as {S:Amount} and comes back holding the bare step name Amount,
			// so the dialog kept the row and matched it to the step.
			Assert.Equal(new object[] { PropertyType.Visible, "Amount", false }, ChangePropertiesConfig.GetConfig(line.Parameters).GetEntry(0));
		}

		[Fact]
		public void QueryOnTheAppsOwnConnectionFollowsARenamedStep()
		{
			// Saved without an outside connection, which leaves it null.
			QueryExternalSourceConfig query = QueryExternalSourceConfig.GetConfig(null);
			query.SQLStatement = "SELECT NAME FROM ITEMS WHERE ID={S:Amount}";
			query.StepNames.Add("Result");
			// function.UniqueID serves as the line's FunctionID, and the saved query bytes are its
			// parameters.
			functionQueryExternalSource function = new functionQueryExternalSource();
			LibraryWorkflow line = task.Workflow.Insert(0, function.UniqueID, WorkflowEventType.AfterStepValueChange, query.SaveToBytes());

			using (TaskReferences references = new TaskReferences(task))
			{
				function.GetReferences(line, references);
				// The SQL gives the reference Amount, and StepNames gives Result.
				Assert.Equal(new List<string> { "Amount", "Result" }, references.GetStepsReferenced());
			}
			// AutoCorrect rewrites the step reference inside the SQL for a rename from Amount to
			// Total.
			function.AutoCorrect(ChangeType.StepRenamed, line, "Amount", "Total");
			Assert.Equal("SELECT NAME FROM ITEMS WHERE ID={S:Total}", QueryExternalSourceConfig.GetConfig(line.Parameters).SQLStatement);
		}

		[Fact]
		public void AdvancedPackFunctionsAreAbsentWhenUnlicensed()
		{
			Assert.True(engine.HasFunctionID("*CMT"));
			Assert.True(engine.HasFunctionID("*CLC"));
			// Launch External App and Send Email belong to the advanced pack, Get Map to GPS.
			Assert.False(engine.HasFunctionID("*LEA"));
			Assert.False(engine.HasFunctionID("{E8FA6C0C-3EDA-4428-B94B-37BB745BFC4E}"));
			Assert.False(engine.HasFunctionID("*MFGETMAP"));
		}
	}
}
