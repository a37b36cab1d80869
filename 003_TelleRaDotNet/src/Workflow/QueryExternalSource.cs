/*
 * Implements the Query An External Data Source workflow function, along with its settings: an SQL
 * statement, a return type, target step names and an optional external connection. At run time
 * Execute loads the settings from the workflow parameters, runs the query through the execution
 * info, and copies the columns of the first record into the named steps in order. At design time
 * the same settings are validated or edited, rewritten when a step is renamed, searched for step
 * references, and compared with another line's settings. Every path reads the settings through
 * QueryExternalSourceConfig.GetConfig, and any change is written back with SaveToBytes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Licensing;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Workflow
{
	#region ExternalQueryConfig
	/// <summary>
	/// Holds the configuration of the built-in function External Query.
	/// </summary>
	public class QueryExternalSourceConfig : MFISerialize
	{
		#region Members

		public string SQLStatement;
		public ReturnType ReturnType;
		public ExternalDBConnectionInfo ExternalConnection;
		/// <summary>
		/// Position matters: step i receives column i of the first returned record.
		/// </summary>
		public List<string> StepNames = new List<string>();

		#endregion
		#region Static Methods

		/// <summary>
		/// Returns a QueryExternalSourceConfig based on the Parameters passed.
		/// </summary>
		public static QueryExternalSourceConfig GetConfig(byte[] Parameters)
		{
			// Null parameters give an empty configuration with no SQL, no steps and no connection.
			return (Parameters == null) ? new QueryExternalSourceConfig() : MFSerializer.Deserialize<QueryExternalSourceConfig>(Parameters);
		}

		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="QueryExternalSourceConfig"/> class.
		/// </summary>
		private QueryExternalSourceConfig()
		{
		}

		#endregion
		#region Methods

		public byte[] SaveToBytes()
		{
			return MFSerializer.Serialize(this);
		}

		#endregion
		#region Serialization

		/// <summary>
		/// Serialize. 
		/// </summary>
		public void Serialize(MFSerializer Serializer)
		{
			// Layout: version, SQL, return type, step count, the step names, then the connection
			// object only when one is set.
			Serializer.PushByte((byte)2);	//Version
			Serializer.PushString(SQLStatement);
			Serializer.PushByte((byte)ReturnType);
			// The step count is written as a single byte, and the constructor reads it back the
			// same way.
			Serializer.PushByte((byte)StepNames.Count);
			for (int i = 0; i < StepNames.Count; i++)
				Serializer.PushString(StepNames[i]);
			// When no connection is set nothing follows the step names, and the constructor relies
			// on that.
			if (ExternalConnection != null)
				Serializer.PushObject(ExternalConnection);
			return;
		}
		/// <summary>
		/// DeSerialize.
		/// </summary>
		public QueryExternalSourceConfig(MFSerializer Serializer)
		{
			// The version byte is read but not used; the layout below is the one Serialize writes.
			byte version = Serializer.GetByte();		//Version Number
			SQLStatement = Serializer.GetString();
			ReturnType = (ReturnType)Serializer.GetByte();
			int stepsCount = Serializer.GetByte();
			for (int i = 0; i < stepsCount; i++)
				StepNames.Add(Serializer.GetString());
			// Data that ends after the step names leaves ExternalConnection null, so a config
			// saved without a connection loads back the same.
			if (Serializer.IsAtEnd == false)
				ExternalConnection = Serializer.GetObject<ExternalDBConnectionInfo>();
			return;
		}

		#endregion
	}
	#endregion
	#region functionQueryExternalSource
	/// <summary>
	/// functionQueryExternalSource is the class that implements the built-in Query External Source function.
	/// </summary>
	public partial class functionQueryExternalSource : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface, MFFunctionCompare
	{
		/// <summary>
		/// Runs the query on the external data source; as Database Query does, the column values
		/// of the first record it returns go into the steps in order.
		/// </summary>
		public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
		{
			// An advanced workflow pack function: it runs only where the designer offers it.
			if (!ExecutionInfo.LicenseInfo.IsFeatureAvailable(SKUS.AdvancedWorkflowPack))
				throw new WorkflowException("The Query An External Data Source workflow cannot be used because you're not licensed for the Advanced Workflow Pack.", true);
			// The query runs against the configured external connection; its text is passed
			// unchanged to ExecuteExternalQuery.
			QueryExternalSourceConfig config = QueryExternalSourceConfig.GetConfig(ExecutionInfo.Parameters);
			MFRecords records = ExecutionInfo.ExecuteExternalQuery(config.ExternalConnection, config.SQLStatement);
			// With ReturnType.None the loop body never runs, so no step is changed.
			for (int i = 0; config.ReturnType != ReturnType.None && i < config.StepNames.Count; i++)
			{
				// Steps beyond the available data get null: with 3 step names and a first record
				// of 2 columns, the third step is set to null, and with no records all three are.
				object value = records.RecordCount == 0 || i >= records[0].ColumnCount ? null : records[0][i];
				// Database nulls become plain null, and each value is typed by the step's own
				// result type.
				ExecutionInfo.SetResultValue(config.StepNames[i], new ResultValue(value is DBNull ? null : value, ExecutionInfo.GetResultType(config.StepNames[i])));
			}
			return null;
		}

		#region Members

		/// <summary>
		/// Cached after the first successful load.
		/// </summary>
		private Bitmap icon;

		#endregion
		#region Properties

		public string DisplayName
		{
			get { return "Query An External Data Source"; }
		}
		/// <summary>
		/// Gets a summary of the configuration.
		/// </summary>
		public string GetConfigSummary(LibraryWorkflow Workflow)
		{
			// The summary shown for this function is the SQL text itself.
			QueryExternalSourceConfig config = QueryExternalSourceConfig.GetConfig(Workflow.Parameters);

			return config.SQLStatement;
		}
		/// <summary>
		/// Return the supported event type
		/// </summary>
		public WorkflowEventType SupportedEvent
		{
			get { return WorkflowEventType.Procedure; }
		}
		public string UniqueID
		{
			get { return "{243C698E-BCC1-441f-A11B-315B7148F6AF}"; }
		}
		public Bitmap Icon
		{
			get
			{
				try
				{
					// Loaded from the embedded resource once; a failure is ignored and yields
					// null, and the next call tries again because the field is still null.
					if (this.icon == null)
						this.icon = new System.Drawing.Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.QueryExternalSource.png"));
				}
				catch
				{
				}
				return this.icon;
			}
		}
		public string Category
		{
			get { return "Advanced"; }
		}
		public string Description
		{
			get { return "Query an external data source."; }
		}
		public string Author
		{
			get { return "TelleRa"; }
		}

		#endregion
		#region Methods

		/// <summary>
		/// Running the configure dialog.
		/// </summary>
		/// <param name="Workflow"></param>
		/// <param name="Validating">True if we are just validating the configuration and not bringing up the dialog</param>
		/// <returns>True indicates success.</returns>
		public bool Configure(LibraryWorkflow Workflow, bool Validating)
		{
			// Validation checks the stored settings without user interaction, while the other
			// branch opens the configuration dialog.
			if (Validating)
			{
				QueryExternalSourceConfig config = QueryExternalSourceConfig.GetConfig(Workflow.Parameters);

				// For scheduled project procedures a direct connection is swapped for
				// WithoutDirect, and the change is saved back, so validating can alter the
				// workflow's parameters.
				if (Workflow.WorkflowType == WorkflowEventType.Procedure_ScheduledProject && config.ExternalConnection.UseDirect)
				{
					config.ExternalConnection = config.ExternalConnection.WithoutDirect();
					Workflow.Parameters = config.SaveToBytes();
				}

				// Checks the step references inside the SQL text against the parent task.
				AuthoringUtility.ConfirmStepReferences(config.SQLStatement, Workflow.ParentTask, true);

				List<string> returnedStepNames = config.StepNames;
				// A return type other than None needs at least one step to receive values.
				if (config.ReturnType != ReturnType.None && returnedStepNames.Count == 0)
					throw new WorkflowValidationException("There are no valid steps to put a returned record or value into.", false);
				LibraryTask task = Workflow.ParentTask;
				// Each target step must still exist on the parent task; the first missing one is
				// named in the exception.
				for (int i = 0; i < returnedStepNames.Count; i++)
					if (task.LibrarySteps.HasStepName(returnedStepNames[i]) == false)
						throw new WorkflowValidationException("The step name \"" + returnedStepNames[i] + "\" is no longer on this app.", false);

				if (config.ExternalConnection != null)
					AuthoringUtility.ValidateExternalDBConnectionInfo(config.ExternalConnection, Workflow.ParentTask);

				return true;
			}

			// Cancel returns false; any other dialog result counts as success.
			using (frmQueryExternalSourceConfigure frm = new frmQueryExternalSourceConfigure(Workflow))
				if (frm.ShowDialog() == DialogResult.Cancel)
					return false;

			return true;
		}
		public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
		{
			// A rename is applied to every place that can hold a step name: the SQL text, exact
			// matches in StepNames, and the connection's own references.
			if (Change == ChangeType.StepRenamed)
			{
				QueryExternalSourceConfig config = QueryExternalSourceConfig.GetConfig(Workflow.Parameters);
				config.SQLStatement = AuthoringUtility.UpdateStepReferences(config.SQLStatement, Source.ToString(), Target.ToString());
				List<string> tempList = config.StepNames;
				for (int i = 0; i < tempList.Count; i++)
					if (tempList[i] == Source.ToString())
						tempList[i] = Target.ToString();
				config.StepNames = tempList;

				ExternalDBConnectionInfo connection = config.ExternalConnection;
				if (connection != null)
					connection.ReplaceStepReferences(Source.ToString(), Target.ToString());
				config.ExternalConnection = connection;

				Workflow.Parameters = config.SaveToBytes();
			}
			else if (Change == ChangeType.UpgradeParameters)
			{
				// Reading and saving again rewrites older stored data in the current version 2
				// layout; other change types leave the parameters untouched.
				QueryExternalSourceConfig config = QueryExternalSourceConfig.GetConfig(Workflow.Parameters);
				Workflow.Parameters = config.SaveToBytes();
			}
			return; 
		}
		public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
		{
			QueryExternalSourceConfig config = QueryExternalSourceConfig.GetConfig(Workflow.Parameters);
			// References come from the SQL text, the target steps and, when set, the connection,
			// so renames and deletions of any of these steps are tracked.
			References.AddSteps(Utility.GetStepReferences(config.SQLStatement));
			References.AddSteps(config.StepNames.ToArray());
			if (config.ExternalConnection != null)
				References.AddSteps(config.ExternalConnection.GetStepReferences().ToArray());
		}
		public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
		{
			return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmQueryExternalSourceConfigure(Workflow));
		}
		/// <summary>
		/// Compare two lines
		/// </summary>
		public bool CompareTo(LibraryWorkflow WorkflowLine1, LibraryWorkflow WorkflowLine2)
		{
			QueryExternalSourceConfig config1 = QueryExternalSourceConfig.GetConfig(WorkflowLine1.Parameters),
				config2 = QueryExternalSourceConfig.GetConfig(WorkflowLine2.Parameters);
			// Two lines match only when the return type, the SQL text, the step name lists and the
			// connections all compare equal.
			if (config1.ReturnType == config2.ReturnType && config1.SQLStatement == config2.SQLStatement &&
				AuthoringUtility.ListsEqual(config1.StepNames, config2.StepNames) && 
				AuthoringUtility.ExternalDBConnectionEqual(config1.ExternalConnection, config2.ExternalConnection))
				return true;
			return false;
		}
		#endregion
	}
	#endregion
}
