/*
 * Exercises ODBC data sources. The constructor creates a private temp folder with an odbc.ini
 * defining DSN "TelleRaFruit" over an SQLite file and points ODBCINI at it. It then seeds a table
 * and a view through ODBC and opens a separate SQLite repository in the same folder. Dispose
 * closes the repository, clears ODBCINI and deletes the folder. One test saves and deploys an app
 * that fills a grid from the DSN at task start, runs it through the client form, and inspects the
 * stored result set and log. The other lists schema through the same source.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.Client;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Workflow;
using Xunit;

namespace TelleRa.Tests
{
	public class ExternalDataTests : IDisposable
	{
		private string folder = Path.Combine(Path.GetTempPath(), "TelleRaExternalData-" + Guid.NewGuid().ToString("N"));
		private DBConnection connection;
		/// <summary>
		/// The ODBC source named by DSN only; both tests share it.
		/// </summary>
		private ExternalDBConnectionInfo source = new ExternalDBConnectionInfo(ExternalDBType.ExternalODBC, "", "TelleRaFruit", "", "", false, false, false);

		/// <summary>
		/// An ODBC data source "TelleRaFruit" of the test's own (a user odbc.ini named by ODBCINI,
		/// not the machine's): an SQLite file with a table Fruit of three rows and a view.
		/// </summary>
		public ExternalDataTests()
		{
			Directory.CreateDirectory(folder);
			// The section names the SQLite3 ODBC driver, which must be installed for the Open
			// below to succeed.
			File.WriteAllText(Path.Combine(folder, "odbc.ini"), "[TelleRaFruit]\nDriver=SQLite3\nDatabase=" + Path.Combine(folder, "fruit.db") + "\n");
			// Set before the first open so the driver manager finds the DSN in this file.
			Environment.SetEnvironmentVariable("ODBCINI", Path.Combine(folder, "odbc.ini"));
			using (OdbcConnection odbc = new OdbcConnection("DSN=TelleRaFruit"))
			{
				odbc.Open();
				// Qty values are 3, 5 and 7, so the BigFruit view holds Pear and Plum.
				foreach (string sql in new string[] { "CREATE TABLE Fruit (Name VARCHAR(20), Qty INTEGER)", "INSERT INTO Fruit VALUES ('Apple', 3), ('Pear', 5), ('Plum', 7)", "CREATE VIEW BigFruit AS SELECT * FROM Fruit WHERE Qty > 4" })
					using (OdbcCommand command = new OdbcCommand(sql, odbc))
						command.ExecuteNonQuery();
			}
			// The repository is a separate database from the ODBC source; it holds the app,
			// project, saved result sets and log.
			connection = new DBConnection(TelleRa.Database.DBType.SQLite, Path.Combine(folder, "repository.db"), "", "", "", "admin", "secret");
		}

		public void Dispose()
		{
			connection.Dispose();
			// Cleared before the folder holding the ini file is deleted.
			Environment.SetEnvironmentVariable("ODBCINI", null);
			Directory.Delete(folder, true);
		}

		[Fact]
		public void RunningAppFillsItsGridFromTheOdbcSourceAndRefusesQueryExternalSourceUnlicensed()
		{
			LibraryTask app = new LibraryTask(connection);
			app.Name = "Stock";
			LibraryStep step = app.LibrarySteps.Add();
			step.StepName = "Fruit";
			step.InputType = ResultType.MultiValueGrid;
			step.InputMechanism = ResultInputMechanism.Grid;
			step.Attributes.GridDefinition = new GridDefinition();
			step.Attributes.GridDefinition.AddColumn(new GridColumnDefinition("Name", ResultType.String, ResultInputMechanism.TextBox, null));
			step.Attributes.GridDefinition.AddColumn(new GridColumnDefinition("Qty", ResultType.Integer, ResultInputMechanism.TextBox, null));
			PopulateGridConfig populate = PopulateGridConfig.GetConfig(null);
			populate.GridStep = "Fruit";
			populate.QueryMode = PopGrid_QueryMode.CustomSQL;
			populate.SQL = "SELECT Name, Qty FROM Fruit ORDER BY Qty";
			populate.ExternalConnection = source;
			QueryExternalSourceConfig query = QueryExternalSourceConfig.GetConfig(null);
			query.SQLStatement = "DELETE FROM Fruit";
			query.ExternalConnection = source;
			// The populate line and the DELETE query both run at task start. The asserts expect
			// all three rows to survive and a licensing message to be logged for the query.
			app.Workflow.Insert(-1, "{A100BE37-B592-4fc0-BB23-C0F9165CE11B}", WorkflowEventType.TaskStart, populate.SaveToBytes());
			app.Workflow.Insert(-1, "{243C698E-BCC1-441f-A11B-315B7148F6AF}", WorkflowEventType.TaskStart, query.SaveToBytes());
			app.Save();
			ScheduledProject project = new ScheduledProject(connection, TelleRa.Database.ScheduledProjectType.Deployment);
			project.Name = "Stock";
			project.Save(false, true);
			// The returned task ID is what the run form opens.
			long taskID = app.SaveToProject(project.ID, false);

			// Answer receives a delegate that closes the form it is given. The timer it returns is
			// disposed as soon as frmRunApp has been constructed.
			Timer answer = ClientProgramTests.Answer(delegate(Form message) { message.Close(); });
			using (frmRunApp form = new frmRunApp(connection, taskID, "Stock"))
			{
				answer.Dispose();
				form.Show();
				// Lets the shown form process its pending messages before Save is clicked.
				Application.DoEvents();
				((Button)form.Controls.Find("btnSave", true)[0]).PerformClick();
			}
			MFRecords rows = connection.ExecuteReader("SELECT DATA FROM MF_RESULTSET", null).GetAsRecords();
			// The grid is read from the first stored result set. Rows are ordered by Qty, so row
			// 3, column 1 is Plum, with Qty 7.
			ResultGrid fruit = (ResultGrid)MFSerializer.Deserialize<Resultset>(rows[0].GetByteArray("DATA")).GetResultValue("Fruit").GetValueAsObject();
			Assert.Equal(3, fruit.Count);
			Assert.Equal("Plum", fruit.GetRowValue(3, 1).GetValueAsObject());
			Assert.Contains("not licensed for the Advanced Workflow Pack", (string)connection.ExecuteSingleValue("SELECT MESSAGE FROM MF_LOG", null, false));
		}

		[Fact]
		public void TablesViewsAndColumnsOfTheOdbcSourceAreListedAndAWrongDsnIsNamed()
		{
			// Tables come before views in the expected list.
			Assert.Equal(new List<string> { "Fruit", "BigFruit" }, source.GetTablesAndViews());
			List<object[]> columns = source.GetColumnSchema("Fruit");
			Assert.Equal(new[] { "Name", "Qty" }, columns.Select(column => (string)column[0]));
			// The second column's type is reported as declared in CREATE TABLE.
			Assert.Equal("INTEGER", columns[1][1]);

			ExternalDBConnectionInfo wrong = new ExternalDBConnectionInfo(ExternalDBType.ExternalODBC, "", "NoSuchSource", "", "", false, false, false);
			// The driver manager's message for an unknown DSN must surface in the exception.
			Assert.Contains("Data source name not found", Assert.ThrowsAny<Exception>(() => wrong.GetTablesAndViews()).Message);
		}
	}
}
