using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;

namespace TelleRa.DotNet.Authoring
{
	/// <summary>
	/// Ordered workflow entries for a single step or task. After any change the list holds live
	/// entries first, then deleted ones, each numbered by position from 0.
	/// </summary>
	public class LibraryWorkflowCollection : Serialization.MFISerialize, IDisposable, IEnumerable<LibraryWorkflow>
	{
		#region Constructors

		public object Parent
		{
			get
			{
				return this.parent;
			}
		}


		/// <summary>
		/// Assumes the parent is a step or a task; any other parent makes the cast throw.
		/// </summary>
		public LibraryTask ParentTask
		{	// convenient method
			get
			{
				if(this.parent is LibraryStep)
					return ((LibraryStep)this.parent).Parent.Parent;
				else
					return (LibraryTask)this.parent;
			}
		}

		#endregion
		#region Constructors

		internal LibraryWorkflowCollection(Database.DBConnection DBConnection, LibraryStep ParentStep, Dictionary<long, List<TelleRa.DotNet.Database.MFRecord>> StepWorkflows)
		{
			this.dbConnection = DBConnection;
			this.parent = ParentStep;

			this.listWorkflows = new List<LibraryWorkflow>();

			// Only tasks already in the database can have stored rows, so new tasks start empty.
			if(this.ParentTask.ID >= 0)
			{	// no need to the rest if it is a new step (not in the DB yet)

				// Without preloaded records, this step's rows are queried directly. Otherwise they
				// come from the dictionary keyed by step ID, and a missing key leaves the list
				// empty.
				if(StepWorkflows == null)
				{	// only used for the runtime library
					TelleRa.DotNet.Database.MFDBValues V = new TelleRa.DotNet.Database.MFDBValues();
					V.AddInt64(ParentStep.ID);
					TelleRa.DotNet.Database.MFRecords RS = this.dbConnection.ExecuteReader("SELECT * FROM MF_LIBRARY_WORKFLOW WHERE DELETED_BY<0 AND TASKID IS NULL AND STEPID=? ORDER BY EVALUATIONORDER,STEPID", V).GetAsRecords();
					for(int i = 0; i < RS.RecordCount; i++)
						this.listWorkflows.Add(new LibraryWorkflow(this, RS[i]));		// have to create the steps first before we can create the tests and workflows as we have circular dependencies
					RS.Dispose();
				}
				else
				{	// these steps are loaded from the mass-queried gathering in LibraryTask
					if(StepWorkflows.ContainsKey(ParentStep.ID))
					{
						List<Database.MFRecord> WorkflowRecords = StepWorkflows[ParentStep.ID];
						foreach(Database.MFRecord Record in WorkflowRecords)
							this.listWorkflows.Add(new LibraryWorkflow(this, Record));
					}
				}
			}
		}


		internal LibraryWorkflowCollection(Database.DBConnection DBConnection, LibraryTask ParentTask)	// called from LibraryTask
		{
			this.dbConnection = DBConnection;
			this.parent = ParentTask;

			this.listWorkflows = new List<LibraryWorkflow>();

			if(ParentTask.ID >= 0)
			{	// no need to the rest if it is a new step (not in the DB yet)
				Database.MFDBValues Params = new TelleRa.DotNet.Database.MFDBValues();
				Params.AddInt64(ParentTask.ID);
				TelleRa.DotNet.Database.MFRecords RS = this.dbConnection.ExecuteReader("SELECT * FROM MF_LIBRARY_WORKFLOW WHERE DELETED_BY<0 AND STEPID IS NULL AND TASKID=? ORDER BY EVALUATIONORDER", Params).GetAsRecords();
				for(int i = 0; i < RS.RecordCount; i++)
					this.listWorkflows.Add(new LibraryWorkflow(this, RS[i]));		// have to create the steps first before we can create the tests and workflows as we have circular dependencies
				RS.Dispose();
			}
		}


		#endregion
		#region Instance Fields

		internal Database.DBConnection dbConnection;

		private object parent;
		private List<LibraryWorkflow> listWorkflows;
		/// <summary>
		/// Set during the single retry in GetInExecuteOrder so a second failure throws instead of
		/// repeating forever.
		/// </summary>
		private bool suppressAutoCorrect;

		public int Count
		{
			get
			{
				return this.listWorkflows.Count;
			}	// list
		}


		public int CountNonDeleted
		{
			get
			{
				int n = 0;
				foreach(LibraryWorkflow Workflow in this.listWorkflows)
				{
					if(!Workflow.IsDeleted)
						n++;
				}
				return n;
			}
		}

		#endregion
		#region Instance Methods

		public LibraryWorkflow this[int Index]
		{
			get
			{
				return this.listWorkflows[Index];
			}
		}



		public LibraryWorkflow GetByID(long LibraryWorkflowID)
		{
			foreach(LibraryWorkflow Workflow in this.listWorkflows)
			{
				if(Workflow.ID == LibraryWorkflowID)
					return Workflow;
			}
			// An unknown ID throws rather than returning null.
			throw new MFException(MFErrors.InvalidCollectionIndex);
		}


		public LibraryWorkflow Add()
		{
			LibraryWorkflow W = new LibraryWorkflow(this);
			this.listWorkflows.Add(W);
			this.RenumberEvaluationOrder();
			return W;
		}


		/// <summary>
		/// Takes the entry over from whichever collection held it before, without removing it
		/// there.
		/// </summary>
		internal void Add(LibraryWorkflow ExistingWorkflow)
		{
			ExistingWorkflow.parent = this;		// change to this collection - I am aliasing this value, which usually would be nasty, but I want to minimize the code needed to the grab routine (SelectTaskFormActivity.cs)
			this.listWorkflows.Add(ExistingWorkflow);
			this.RenumberEvaluationOrder();
		}


		/// <summary>
		/// Any exception during removal is swallowed.
		/// </summary>
		internal void Remove(LibraryWorkflow workflow)
		{	// added for TemplateEditorForm.cs {DELETE}
			try
			{
				this.listWorkflows.Remove(workflow);
				this.RenumberEvaluationOrder();
			}
			catch
			{
			}
		}


		/// <summary>
		/// Inserts a blank After Step Value Change entry.
		/// </summary>
		public LibraryWorkflow Insert(int BeforeEvaluationOrder)
		{
			return this.Insert(BeforeEvaluationOrder, null, Workflow.WorkflowEventType.AfterStepValueChange, null);
		}


		public LibraryWorkflow Insert(int BeforeEvaluationOrder, string TemplateFunctionID, Workflow.WorkflowEventType TemplateWorkflowType, byte[] TemplateParameters)
		{
			LibraryWorkflow NewWorkflow = new LibraryWorkflow(this);

			// The template is applied only when a function ID is given; the type and parameters
			// are ignored without one.
			if(TemplateFunctionID != null && TemplateFunctionID.Length > 0)
			{
				NewWorkflow.WorkflowType = TemplateWorkflowType;
				NewWorkflow.FunctionID = TemplateFunctionID;
				NewWorkflow.Parameters = TemplateParameters;
			}

			int Index = -1;
			for(int i = 0; i < this.listWorkflows.Count; i++)
			{
				LibraryWorkflow Workflow = this.listWorkflows[i];
				if(Workflow.EvaluationOrder == BeforeEvaluationOrder)
				{
					Index = i;
					break;
				}
			}

			// If no entry has that order, the new one goes on the end.
			if(Index == -1)
				this.listWorkflows.Add(NewWorkflow);
			else
				this.listWorkflows.Insert(Index, NewWorkflow);

			this.RenumberEvaluationOrder();

			return NewWorkflow;
		}


		/// <summary>
		/// After the move, renumbering makes every evaluation order equal its list position.
		/// </summary>
		public void MoveUp(LibraryWorkflow ExistingWorkflow)
		{
			int Index = this.listWorkflows.IndexOf(ExistingWorkflow);
			if(Index > 0)
			{
				this.listWorkflows.RemoveAt(Index);
				this.listWorkflows.Insert(Index - 1, ExistingWorkflow);
			}
			this.RenumberEvaluationOrder();
		}


		public void MoveDown(LibraryWorkflow ExistingWorkflow)
		{
			int Index = this.listWorkflows.IndexOf(ExistingWorkflow);
			// Only live entries count, so a live entry cannot move below the last live one.
			// Inserting at Index+2 before removing at Index puts it just after its old neighbour.
			// For example, with A,B,C, moving A inserts it at 2 to give A,B,A,C, then removing
			// index 0 leaves B,A,C.
			if(Index < this.CountNonDeleted - 1)
			{
				this.listWorkflows.Insert(Index + 2, ExistingWorkflow);
				this.listWorkflows.RemoveAt(Index);
			}
			this.RenumberEvaluationOrder();
		}


		/// <summary>
		/// A null or unknown target moves the entry to the end. Any exception from the list changes
		/// is swallowed, and renumbering still runs.
		/// </summary>
		public void MoveWorkflow(LibraryWorkflow WorkflowToMove, LibraryWorkflow WorkflowToMoveBefore)
		{
			int NewIndex = -1;
			if(WorkflowToMoveBefore != null)
				NewIndex = this.listWorkflows.IndexOf(WorkflowToMoveBefore);
			int OldIndex = this.listWorkflows.IndexOf(WorkflowToMove);

			try
			{	// for some odd reason, something was throwing an exception... not sure why it was, but am putting this in to try and fix it coming up in the Mobile Builder
				if(NewIndex == -1)
				{	// move to end
					this.listWorkflows.RemoveAt(OldIndex);
					this.listWorkflows.Add(WorkflowToMove);
				}
				else if(OldIndex >= NewIndex)
				{	// moving up
					this.listWorkflows.RemoveAt(OldIndex);
					this.listWorkflows.Insert(NewIndex, WorkflowToMove);
				}
				else
				{	// moving down
					// When moving down, inserting first leaves the old index unchanged, so it can
					// be removed afterwards.
					this.listWorkflows.Insert(NewIndex, WorkflowToMove);				// steps are inserted *before* the step you want, so you move down one item when you insert
					this.listWorkflows.RemoveAt(OldIndex);			// remove old location
				}
			}
			catch
			{

			}

			this.RenumberEvaluationOrder();
		}


		internal void RemoveDeleted()
		{
			for(int i = this.listWorkflows.Count - 1; i >= 0; i--)
			{
				if(this.listWorkflows[i].IsDeleted == true)
					this.listWorkflows.RemoveAt(i);
			}
			this.RenumberEvaluationOrder();
		}


		/// <summary>
		/// AnyEvent returns every live entry. Any other type returns entries whose type flags
		/// include all the requested bits, sorted by evaluation order.
		/// </summary>
		public List<LibraryWorkflow> GetInExecuteOrder(Workflow.WorkflowEventType WorkflowEventType)
		{	// for server-side execution only
			LibraryWorkflow Workflow = null;
			SortedList<int, LibraryWorkflow> Sort = new SortedList<int, LibraryWorkflow>();

			for(int i = 0; i < this.listWorkflows.Count; i++)
			{
				Workflow = this.listWorkflows[i];

				if(!Workflow.IsDeleted)
				{
					if((WorkflowEventType == TelleRa.DotNet.Workflow.WorkflowEventType.AnyEvent) || ((Workflow.WorkflowType & WorkflowEventType) == WorkflowEventType))
					{	// this is how I will know whether to use a workflow in "both" mode (run/edit)
						try
						{
							// SortedList throws on a duplicate key, which means two entries share
							// an evaluation order. Renumbering and retrying once fixes that, and a
							// second failure is thrown.
							Sort.Add(Workflow.EvaluationOrder, Workflow);
						}
						catch(Exception E)
						{
							if(this.suppressAutoCorrect)			// if we already renumbered the evaluaations and it still fails -> this fixes an issue where the mobile target threw an error because you cannot recurive call the SortedList.Add(..) -> it fails anyway and just goes into it forever when you really want it to die after the first try.
								throw E;

							// if invalid eval orders have snuck into the database some how -> this tries to save us
							this.RenumberEvaluationOrder();
							this.suppressAutoCorrect = true;
							List<LibraryWorkflow> R = this.GetInExecuteOrder(WorkflowEventType);
							this.suppressAutoCorrect = false;
							return R;
						}
					}
				}
			}

			List<LibraryWorkflow> Sorted = new List<LibraryWorkflow>();
			foreach(LibraryWorkflow W in Sort.Values)
				Sorted.Add(W);
			return Sorted;
		}


		public Dictionary<Workflow.WorkflowEventType, int> GetEventsUsed()
		{
			Dictionary<Workflow.WorkflowEventType, int> R = new Dictionary<Workflow.WorkflowEventType, int>();
			foreach(LibraryWorkflow W in this.listWorkflows)
			{
				if(W.IsDeleted)
					continue;
				if(R.ContainsKey(W.WorkflowType))
					R[W.WorkflowType]++;
				else
					R[W.WorkflowType] = 1;
			}
			return R;
		}


		/// <summary>
		/// Moves deleted entries after the live ones, keeping relative order within each group,
		/// then sets each order to its index. For example, with A, B (deleted) and C, the result is
		/// A=0, C=1, B=2.
		/// </summary>
		internal void RenumberEvaluationOrder()
		{
			List<LibraryWorkflow> D = new List<LibraryWorkflow>();
			List<LibraryWorkflow> ND = new List<LibraryWorkflow>();
			for(int i = 0; i < this.listWorkflows.Count; i++)
			{
				LibraryWorkflow W = this.listWorkflows[i];
				if(W.IsDeleted)
					D.Add(W);
				else
					ND.Add(W);
			}
			for(int i = 0; i < D.Count; i++)
				ND.Add(D[i]);
			this.listWorkflows = ND;

			for(int i = 0; i < this.listWorkflows.Count; i++)
				this.listWorkflows[i].SetEvaluationOrder(i);
			return;
		}


		/// <summary>
		/// Stores the entries followed by the task's workflow authoring attributes.
		/// RestoreCheckpoint reads them back in the same order.
		/// </summary>
		public byte[] Checkpoint()
		{
			Serialization.MFSerializer S = new TelleRa.DotNet.Serialization.MFSerializer(false);;

			S.PushListSequentially<LibraryWorkflow>(this.listWorkflows);

			S.PushBytes(this.ParentTask.Attributes.AuthoringAttributes.RecordWorkflowAttributes());		// added in MF 6.8

			return S.Close();
		}


		public void RestoreCheckpoint(byte[] CheckpointBytes)
		{
			// Forces DeserializeExisting on while restoring so IDs and audit fields survive, then
			// puts back the caller's value.
			bool D = this.ParentTask.DeserializeExisting;
			this.ParentTask.DeserializeExisting = true;

			this.listWorkflows = new List<LibraryWorkflow>();
			TelleRa.DotNet.Serialization.MFSerializer S = new TelleRa.DotNet.Serialization.MFSerializer(CheckpointBytes, false);
			S.AddContext("LIBRARYWORKFLOWCOLLECTION", this);
			this.listWorkflows = S.GetListSequentially<LibraryWorkflow>();

			byte[] WorkflowAttributes = S.GetBytes();		// added in MF 6.8
			
			S.Close();

			this.ParentTask.DeserializeExisting = D;

			this.ParentTask.Attributes.AuthoringAttributes.RestoreWorkflowAttributes(WorkflowAttributes);
		}


		/// <summary>
		/// First every row for this parent is marked deleted by the current user. Saving each entry
		/// clears the flag again, so rows no longer in the list remain flagged as deleted.
		/// </summary>
		public void Save(bool ValidateRecord)
		{
			Database.MFDBValues V = new TelleRa.DotNet.Database.MFDBValues();
			V.AddInt64(this.dbConnection.UserID);

			// DURING A SAVE ALL THE WORKFLOWS ARE FLAGGED FOR DELETION, AND THEN UNDELETED ONE BY ONE AS THEY ARE TESTED AND SAVED - THIS PREVENTS DANGLING WORKFLOWS WITH NO STEPS -> DELETE ALL, THEN ONLY RE-ADD WORKFLOWS TO VALID STEPS/TASKS
			if(this.parent is LibraryStep)
			{
				V.AddInt64(((LibraryStep)this.parent).ID);
				this.dbConnection.ExecuteNonQuery("UPDATE MF_LIBRARY_WORKFLOW SET DELETED_BY=?,LAST_UPDATE=" + Database.DBUtility.GetCurrentDateSyntax(this.dbConnection.DatabaseType, true) + " WHERE STEPID=?", V, false);
			}
			else
			{	// task
				V.AddInt64(((LibraryTask)this.parent).ID);
				this.dbConnection.ExecuteNonQuery("UPDATE MF_LIBRARY_WORKFLOW SET DELETED_BY=?,LAST_UPDATE=" + Database.DBUtility.GetCurrentDateSyntax(this.dbConnection.DatabaseType, true) + " WHERE TASKID=?", V, false);
			}

			for(int i = 0; i < this.listWorkflows.Count; i++)
			{
				this.listWorkflows[i].Save(ValidateRecord);
			}

			// Deleted entries are dropped from memory only when not using the client database;
			// there they stay in the list, flagged.
			if(this.dbConnection.IsClientDatabase == false)
			{
				for(int i = this.listWorkflows.Count - 1; i >= 0; i--)
				{
					if(this.listWorkflows[i].IsDeleted)
						this.listWorkflows.RemoveAt(i);
				}
				this.RenumberEvaluationOrder();
			}
		}


		public Database.DBConnection DBConnection
		{
			get
			{
				return this.dbConnection;
			}
		}


		#endregion
		#region Convenience Methods

		public void Serialize(Serialization.MFSerializer Serializer)
		{
			// The format version is 2. Versions below 2 are read with the older array reader.
			Serializer.PushInt32(2);
			Serializer.PushInt32(this.listWorkflows.Count);
			foreach(LibraryWorkflow W in this.listWorkflows)
				W.Serialize(Serializer);
		}


		internal LibraryWorkflowCollection(Serialization.MFSerializer Serializer)
		{
			int v = Serializer.GetInt32();

			if(Serializer.HasContext("PARENTWORKFLOWLIBRARYCOLLECTIONOBJECT"))
			{
				this.parent = Serializer.GetContext("PARENTWORKFLOWLIBRARYCOLLECTIONOBJECT");
			}
			else
				throw new Exception("A parent object must be specified in the context in order to deserialize a library workflow collection.");
			// The database connection is taken from the parent, which has to be a step or a task.
			if(this.parent is LibraryStep)
				this.dbConnection = ((LibraryStep)this.parent).dbConnection;
			else
				this.dbConnection = ((LibraryTask)this.parent).DBConnection;

			// The collection is passed to each entry through the context and removed again
			// afterwards, so nested collections do not pick it up.
			Serializer.AddContext("LIBRARYWORKFLOWCOLLECTION", this);

			if(v < 2)
				this.listWorkflows = Serializer.OldGetArrayListDirect<LibraryWorkflow>();
			else
				this.listWorkflows = Serializer.GetListSequentially<LibraryWorkflow>();

			Serializer.RemoveContext("LIBRARYWORKFLOWCOLLECTION");

			// Deleted entries never survive deserialization.
			this.RemoveDeleted();
		}


		public void Dispose()
		{
			this.dbConnection = null;
			this.parent = null;
			foreach(LibraryWorkflow Workflow in this.listWorkflows)
				Workflow.Dispose();
			this.listWorkflows.Clear();
		}

		public IEnumerator<LibraryWorkflow> GetEnumerator()
		{
			return this.listWorkflows.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.listWorkflows.GetEnumerator();
		}


		#endregion
	}


}
