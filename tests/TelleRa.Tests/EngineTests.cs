/*
 * Runs small workflows through the engine and checks what they leave in a shared dictionary of
 * step values. Add serializes each config into a list of function ID and config-byte lines. Run
 * builds the execute info over the connection and that dictionary, then executes the lines with a
 * fresh engine and a host that counts its runs of "TEST.MARK". Tests fill the values, add lines in
 * workflow order, run, and assert on the values and the run count. Several tests run the same
 * lines twice after changing a value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TelleRa.AppRuntime;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Workflow;
using TelleRa.Workflow;
using Xunit;

namespace TelleRa.Tests
{
	public class EngineTests
	{
		// A host of one function, "TEST.MARK", that counts its runs.
		private class MarkHost : IWorkflowEngineHost
		{
			/// <summary>
			/// Counts calls to Execute across every Run of one test, so a second run adds to the
			/// first.
			/// </summary>
			public int Runs;

			public bool HasFunctionID(string FunctionID) { return FunctionID == "TEST.MARK"; }
			public WorkflowOperation Execute(WorkflowExecuteInfo ExecuteInfo) { Runs++; return null; }
			public string GetDisplayName(string FunctionID) { return "Mark"; }
			public List<string> GetLoadedFunctionIDs() { return new List<string> { "TEST.MARK" }; }
		}

		/// <summary>
		/// Keys ignore case, so a step reference such as "{S:Qty}" resolves whatever the casing.
		/// The engine reads and writes this same dictionary, which is why asserts on it see the
		/// results.
		/// </summary>
		private Dictionary<string, ResultValue> values = new Dictionary<string, ResultValue>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// The workflow in execution order; the bytes are null for lines that carry no config, such
		/// as *ELS, *EIF, *CFR, *GFR, *CMT and TEST.MARK.
		/// </summary>
		private List<KeyValuePair<string, byte[]>> lines = new List<KeyValuePair<string, byte[]>>();
		private MarkHost host = new MarkHost();
		/// <summary>
		/// Stays null in every test but the enterprise-data one, which assigns it before running.
		/// </summary>
		private DBConnection connection;

		// The runtime builds the execute info of a running app; without it the test builds it the same way.
		private void Run()
		{
			// The constructor taking the connection and values is non-public and found by
			// reflection, so a change to its parameters fails only at run time, with a
			// MissingMethodException.
			WorkflowExecuteInfo info = (WorkflowExecuteInfo)Activator.CreateInstance(typeof(WorkflowExecuteInfo), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { connection, values }, null);
			new WorkflowEngine(host, null).Execute(info, lines);
		}

		private void Add(string FunctionID, WorkflowFunctionConfig Config)
		{
			// The config is serialized when the line is added, so changing a config object
			// afterwards does not alter the stored line.
			lines.Add(new KeyValuePair<string, byte[]>(FunctionID, Config == null ? null : Config.SaveToBytes()));
		}

		/// <summary>
		/// Builds a single condition: one entry in each of the parallel Operand1, Operator and
		/// Operand2 lists.
		/// </summary>
		private static IfConfig If(string Operand1, string Operator, string Operand2)
		{
			IfConfig config = IfConfig.GetConfig(null);
			config.Operand1.Add(Operand1);
			config.Operator.Add(Operator);
			config.Operand2.Add(Operand2);
			return config;
		}

		private static SetStepValueConfig Set(string Step, string Value)
		{
			SetStepValueConfig config = SetStepValueConfig.GetConfig(null);
			config.TargetStep = Step;
			// With DesignatedValue, step references inside SourceValue are filled in; "big
			// ({S:Qty})" becomes "big (7)" when Qty is 7.
			config.Option = SetStepValueTypes.ValueOption.DesignatedValue;
			config.SourceValue = Value;
			return config;
		}

		private static CalculateConfig Calculate(string Formula, string Step)
		{
			CalculateConfig config = CalculateConfig.GetConfig(null);
			config.Formula = Formula;
			config.TargetStep = Step;
			return config;
		}

		[Fact]
		public void IfElseEndIfSetsTheStepOfTheBranchTaken()
		{
			// First run: 7 > 5, so the *IF branch sets Size and *ELS is skipped. TEST.MARK follows
			// *EIF and therefore runs on either branch.
			values["Qty"] = new ResultValue(7L, ResultType.Integer);
			values["Size"] = new ResultValue(null, ResultType.String);
			Add("*IF", If("{S:Qty}", ">", "5"));
			Add("*SSV", Set("Size", "big ({S:Qty})"));
			Add("*ELS", null);
			Add("*SSV", Set("Size", "small"));
			Add("*EIF", null);
			Add("TEST.MARK", null);

			Run();
			Assert.Equal("big (7)", values["Size"].GetValueAsObject());
			Assert.Equal(1, host.Runs);

			// Second run over the same lines: 3 is not > 5, so the *ELS branch sets "small" and
			// the run count reaches 2.
			values["Qty"] = new ResultValue(3L, ResultType.Integer);
			Run();
			Assert.Equal("small", values["Size"].GetValueAsObject());
			Assert.Equal(2, host.Runs);
		}

		[Fact]
		public void ForEachWalksTheGridRowsAndContinueSkipsARow()
		{
			// A one-column grid whose rows hold Qty 2, 3 and 4.
			GridDefinition definition = new GridDefinition();
			definition.AddColumn(new GridColumnDefinition("Qty", ResultType.Integer, ResultInputMechanism.TextBox, null));
			ResultGrid grid = new ResultGrid(definition);
			foreach (long qty in new long[] { 2, 3, 4 })
				grid.AddRow(new ResultValue[] { new ResultValue(qty, ResultType.Integer) });
			values["Items"] = new ResultValue(grid, ResultType.MultiValueGrid);
			values["Qty"] = new ResultValue(null, ResultType.Integer);
			values["Total"] = new ResultValue(0L, ResultType.Integer);

			ForEachConfig forEach = ForEachConfig.GetConfig(null);
			forEach.GridStep = "Items";
			GridOperationConfig copy = GridOperationConfig.GetConfig(null);
			copy.GridStep = "Items";
			copy.Operation = GridOperationTypes.GridOperation.CopyRowValuesToSteps;
			// Each iteration copies the row's Qty column into the Qty step, where the *IF and *CLC
			// lines read it.
			copy.SetColumnMappings(new List<string> { "Qty" }, new List<object> { "{S:Qty}" });
			Add("*FOR", forEach);
			Add("*GRD", copy);
			// At Qty 3, *CFR skips the rest of the iteration, including the *CLC, so Total = 0 + 2
			// + 4 = 6.
			Add("*IF", If("{S:Qty}", "==", "3"));
			Add("*CFR", null);
			Add("*EIF", null);
			Add("*CLC", Calculate("{S:Total} + {S:Qty}", "Total"));
			Add("*GFR", null);
			Add("TEST.MARK", null);

			Run();
			Assert.Equal(6L, values["Total"].GetValueAsObject());
			// Rows are numbered from 1, so the cursor is left on the last of the three rows.
			Assert.Equal(3, grid.CurrentRow);
			Assert.Equal(1, host.Runs);
		}

		[Fact]
		public void CalculateKeepsPrecedenceAndTheTargetType()
		{
			values["Price"] = new ResultValue(2.5, ResultType.Double);
			values["Qty"] = new ResultValue(4L, ResultType.Integer);
			values["Total"] = new ResultValue(null, ResultType.Double);
			values["Label"] = new ResultValue(null, ResultType.String);
			// Unary minus and multiplication bind tighter than addition: -2.5 + 2.5 * (4 - 2) * 2
			// = -2.5 + 10 = 7.5, kept as a double because Total is Double.
			Add("*CLC", Calculate("-{S:Price} + {S:Price} * ({S:Qty} - 2) * 2", "Total"));
			// A string plus a double concatenates, and this line reads the Total the line before
			// has just written.
			Add("*CLC", Calculate("\"Total: \" + {S:Total}", "Label"));

			Run();
			Assert.Equal(7.5, values["Total"].GetValueAsObject());
			Assert.Equal("Total: 7.5", values["Label"].GetValueAsObject());
		}

		[Fact]
		public void MalformedExpressionFailsTheWorkflowAtItsLine()
		{
			values["Total"] = new ResultValue(1.0, ResultType.Double);
			Add("*CMT", null);
			Add("*CLC", Calculate("{S:Total} * * 2", "Total"));
			Add("TEST.MARK", null);

			// The exception marks a failed workflow. Total keeps 1.0 and TEST.MARK never runs, so
			// nothing after the bad line is executed.
			WorkflowException failure = Assert.Throws<WorkflowException>(() => Run());
			Assert.True(failure.Fail);
			Assert.Contains("line 2", failure.Message);
			Assert.Equal(1.0, values["Total"].GetValueAsObject());
			Assert.Equal(0, host.Runs);
		}

		[Fact]
		public void EnterpriseDataCreatedThenUpdatedAndReadBack()
		{
			// A unique file name per run; the finally block deletes it even when an assert fails.
			string file = Path.Combine(Path.GetTempPath(), "TelleRaEngineTests-" + Guid.NewGuid().ToString("N") + ".db");
			try
			{
				// Assigning the field lets Run pass this connection into the execute info.
				using (connection = new DBConnection(TelleRa.Database.DBType.SQLite, file, "", "", "", "admin", "secret"))
				{
					connection.ExecuteNonQuery("CREATE TABLE CUSTOMER (ID INTEGER PRIMARY KEY AUTOINCREMENT, NAME VARCHAR(50), CITY VARCHAR(50))", null, false);
					values["Name"] = new ResultValue("Ada", ResultType.String);
					values["City"] = new ResultValue("Paris", ResultType.String);
					values["ID"] = new ResultValue(null, ResultType.Integer);
					values["Found"] = new ResultValue(null, ResultType.String);
					values["Count"] = new ResultValue(null, ResultType.Integer);

					UpdateEDConfig update = UpdateEDConfig.GetConfig(null);
					// The customer table starts empty, so no row matches NAME == "Ada";
					// InsertIfNotFound adds one, and its autoincrement ID 1 is written to the ID
					// step.
					update.Criteria = new MFCriteria(connection, "CUSTOMER", "NAME", "==", "{S:Name}");
					update.InsertIfNotFound = true;
					update.ReturnNewID = true;
					update.ReturnNewIDToStep = "ID";
					update.SetColumnMappings(new List<string> { "NAME", "CITY" }, new List<string> { "{S:Name}", "{S:City}" });
					AutoPopulateConfig populate = AutoPopulateConfig.GetConfig(null);
					// Reads CITY from the row whose NAME begins with "A" into the Found step.
					populate.Criteria = new MFCriteria(connection, "CUSTOMER", "NAME", "BEGINSWITH", "A");
					populate.SetColumnMappings(new List<string> { "CITY" }, new List<string> { "Found" });
					DBQueryConfig query = DBQueryConfig.GetConfig(null);
					// The step reference is substituted into the SQL text; SingleRecord puts the
					// first column of the result into Count.
					query.SQLStatement = "SELECT COUNT(*) FROM CUSTOMER WHERE CITY='{S:City}'";
					query.ReturnType = ReturnType.SingleRecord;
					query.StepNames = new List<string> { "Count" };
					Add("*UPD", update);
					Add("*ATP", populate);
					Add("*DBQ", query);

					Run();
					Assert.Equal(1L, values["ID"].GetValueAsObject());
					Assert.Equal("Paris", values["Found"].GetValueAsObject());
					Assert.Equal(1L, values["Count"].GetValueAsObject());

					// On the second run the name now matches, so the row is updated rather than
					// inserted: Found reads Rome and the table still has one row.
					values["City"] = new ResultValue("Rome", ResultType.String);
					Run();
					Assert.Equal("Rome", values["Found"].GetValueAsObject());
					Assert.Equal(1L, connection.ExecuteSingleValue("SELECT COUNT(*) FROM CUSTOMER", null, false));
				}
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
