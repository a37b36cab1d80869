/*
 * Holds one workflow entry that belongs either to a library step or to a library task: its event
 * type, function code, parameter bytes and evaluation order, plus audit fields. Instances are
 * built from a database record, from serialized bytes (using a collection placed in the serializer
 * context), fresh at the end of a parent collection, or as a parentless reference from execution
 * info. Save inserts or updates the entry in MF_LIBRARY_WORKFLOW, or deletes it when it is
 * soft-deleted. The scheduled variants copy it into MF_SCHEDULED_WORKFLOW. Marking deleted or
 * undeleted asks the parent collection to renumber evaluation orders.
 */
using System;
using System.Text;

namespace TelleRa.DotNet.Authoring
{
	/// <summary>
	/// Serialized through Serialize and the serializer constructor, which must read fields back in
	/// the same order they were written.
	/// </summary>
	public class LibraryWorkflow : Serialization.MFISerialize, IDisposable
	{
		#region Constructors

		/// <summary>
		/// Creates an unsaved entry (id -1, so IsNew is true) but does not add it to
		/// ParentCollection; the collection's Add and Insert do that. Its order is one past the
		/// last item's order rather than the count: with items ordered 0, 1, 2 it gets 3.
		/// </summary>
		internal LibraryWorkflow(LibraryWorkflowCollection ParentCollection)
		{
			this.parent = ParentCollection;
			this.id = -1;
			this.dbConnection = this.parent.dbConnection;

			if(ParentCollection.Count == 0)
				this.evaluationOrder = 0;	// first one!
			else
				this.evaluationOrder = ParentCollection[ParentCollection.Count - 1].EvaluationOrder + 1;	// add to end

			this.WorkflowType = Workflow.WorkflowEventType.AfterStepValueChange;
			this.createdBy = this.dbConnection.UserID;
			this.lastUpdatedBy = -1;
			this.deletedBy = -1;
		}


		/// <summary>
		/// Loads a saved row. A null create_date becomes the current time, a null last_update
		/// becomes Utility.NullDate, and a null parameters column leaves Parameters null.
		/// </summary>
		internal LibraryWorkflow(LibraryWorkflowCollection ParentCollection, Database.MFRecord Record)
		{	
			this.parent = ParentCollection;
			this.id = Record.GetInt64("id");
			this.dbConnection = this.parent.dbConnection;

			this.WorkflowType = (Workflow.WorkflowEventType)Record.GetInt32("workflowtype");
			// Any stored identifier found in the mapping table is replaced by its short code on
			// load.
			this.functionID = ResolveFunctionID(Record.GetString("functionid"));
			if(Record.IsNull("parameters"))
				this.Parameters = null;
			else
				this.Parameters = Record.GetByteArray("parameters");			
			this.evaluationOrder = Record.GetInt32("evaluationorder");
			this.createDate = Record.IsNull("create_date") ? DateTime.Now : Record.GetDateTime("create_date");
			this.lastUpdate = Record.IsNull("last_update") ? Utility.NullDate : Record.GetDateTime("last_update");
			this.createdBy = Record.GetInt64("created_by");
			this.lastUpdatedBy = Record.GetInt64("last_updated_by");
			this.deletedBy = Record.GetInt64("deleted_by");
		}


		/// <summary>
		/// Maps each identifier in the fixed table to its short star-prefixed code. Any other
		/// string, including null, comes back unchanged, so resolving an already resolved code
		/// returns it as is.
		/// </summary>
		static internal string ResolveFunctionID(string FunctionID)
		{
			switch(FunctionID)
			{	// we have to special-case some of the MIL functions because the UI classes previously passed the function name instead of the MIL function IDs
				case "{8EE09008-2746-4205-B959-2CF42EF899E1}":
					return "*IF";
				case "{8E7987BC-1C7F-4202-823B-836CEEE2C307}":
					return "*CMT";
				case "{B8029C60-3E40-4306-9965-6B69241386FF}":
					return "*END";
				case "{B9C68FE5-E1EC-4b64-838F-B045C2DEDC37}":
					return "*ELS";
				case "{13C98AA5-7D88-4df4-999B-11759AE3BFF0}":
					return "*EIF";
				case "{81B6D878-BE83-4acf-8479-4B10F82B6A53}":
					return "*GIF";
				case "{122730D1-6123-4584-A904-6595E0D8F8E7}":
					return "*GRD";
				case "{72DD1F4D-A16C-4e2f-A2C7-B563B7CBF95A}":
					return "*FOR";
				case "{0A683246-5AA0-4695-A72F-BED28AD4F021}":
					return "*GFR";
				case "0376CDDD-344B-4559-8214-BF015B12A919":
					return "*SSV";
				case "{CFD0E2A8-B9F8-42b6-9B34-FFE53989C3D3}":
					return "*CLC";
				case "DB123E4E-4F12-4c96-B15B-BEA40A17471C":
					return "*DTE";
				case "{4A40BA91-0CD5-47cf-BC04-3D386B1DE7C1}":
					return "*JMP";
				case "{AE59B2D6-D508-4555-81F0-E086FFD34BDA}":
					return "*UPD";
				case "{4C38CDC6-1E95-4263-BB11-161F21D4EFBE}":
					return "*DBQ";
				case "{904149F7-F5B3-4cd4-9B9A-E7C04CA035E1}":
					return "*ATP";
				case "{203B7EBB-EE3B-455b-9DD9-D69714CD32D2}":
					return "*SSA";
				case "{95D9BDCD-4C73-4de9-918C-F843BB701D2F}":
					return "*MSG";
				case "{A81BE432-6612-418b-85EE-25AEB57B8B1C}":
					return "*TSK";
				default:
					return FunctionID;
			}
		}


		/// <summary>
		/// The result has no parent collection, so Save and both scheduled saves throw for it.
		/// </summary>
		public static LibraryWorkflow CreateLineReference(Workflow.WorkflowExecuteInfo ExecuteInfo, Database.DBConnection DBConnection)
		{
			return new LibraryWorkflow(ExecuteInfo, DBConnection);
		}


		/// <summary>
		/// The line number becomes the evaluation order. The create date and creator stay at their
		/// type defaults, and deletedBy -1 keeps IsDeleted false.
		/// </summary>
		private LibraryWorkflow(Workflow.WorkflowExecuteInfo ExecuteInfo, Database.DBConnection DBConnection)
		{	// a artificial workflow created as a reference - this is not an actual workflow
			this.parent = null;
			this.WorkflowType = ExecuteInfo.EventType;
			this.functionID = ExecuteInfo.FunctionID;
			this.Parameters = ExecuteInfo.Parameters;
			this.TaskDesigner = null;
			this.evaluationOrder = Convert.ToInt32(ExecuteInfo.LineNumber);
			this.id = -1;
			this.deletedBy = -1;
			this.dbConnection = DBConnection;
		}


		#endregion
		#region Instance Fields

		/// <summary>
		/// Editor-only flags, created lazily by the Breakpoint, Disabled and Collapsed setters and
		/// left null until one of them is set.
		/// </summary>
		private AppRuntime.WorkflowAuthoringAttribute authoringAttributes = null;				// only used by the UI part, added in MF 6.8

		internal LibraryWorkflowCollection parent;
		private int evaluationOrder;
		/// <summary>
		/// A negative id marks an entry not yet in the database; see IsNew.
		/// </summary>
		private long id;
		private DateTime createDate;
		private DateTime lastUpdate;
		private long createdBy;
		private long lastUpdatedBy;
		/// <summary>
		/// -1 means live; a value of zero or more is the user id recorded by MarkAsDeleted.
		/// </summary>
		private long deletedBy;

		public Workflow.WorkflowEventType WorkflowType;
		private string functionID = "";
		public byte[] Parameters;
		public TaskDesigner TaskDesigner;

		private Database.DBConnection dbConnection;


		#endregion
		#region Instance Methods

		/// <summary>
		/// A soft-deleted entry is removed from the table instead of written, and a parentless
		/// reference throws.
		/// </summary>
		internal void Save(bool ValidateRecord)
		{
			if(this.parent == null)
				throw new Exception("A library workflow reference cannot be saved to the database.");

			if(this.IsDeleted)
			{
				this.Delete();
				return;
			}

			Database.MFDBValues V = new TelleRa.DotNet.Database.MFDBValues();
			V.AddInt32((int)this.WorkflowType, "WORKFLOWTYPE");
			V.AddString(this.functionID, "FUNCTIONID", false);
			V.AddByteArray(this.Parameters, "PARAMETERS");
			V.AddInt32(this.evaluationOrder, "EVALUATIONORDER");

			// A step's entries store STEPID with TASKID null, and a task's entries do the reverse;
			// the collection loaders query on the same split.
			if(this.parent.Parent is LibraryStep)
			{
				V.AddInt64(((LibraryStep)this.parent.Parent).ID, "STEPID");
				V.AddNull(Database.ColumnDataType.MF_Integer, "TASKID");
			}
			else
			{
				V.AddNull(Database.ColumnDataType.MF_Integer, "STEPID");
				V.AddInt64(((LibraryTask)this.parent.Parent).ID, "TASKID");
			}

			bool DoUpdate = this.IsNew ? false : true;

			// With ValidateRecord set, an entry that has an id but no matching row is inserted
			// again under its existing id instead of being updated.
			if(ValidateRecord == true && this.IsNew == false)
				DoUpdate = this.dbConnection.IsRecordInDatabase("MF_LIBRARY_WORKFLOW", this.ID);

			if(DoUpdate == false)
			{	// new record
				if(!this.IsNew)
					V.AddInt64(this.ID, "ID");
				// The insert's returned value becomes the id, so IsNew is false on later saves.
				this.id = Convert.ToInt64(this.dbConnection.Insert("MF_LIBRARY_WORKFLOW", V));	// get the new id
			}
			else
			{
				// Writing DELETED_BY -1 revives the row, which LibraryWorkflowCollection.Save has
				// just flagged deleted for every workflow of the same step or task.
				V.AddInt64(-1, "DELETED_BY");
				this.dbConnection.Update("MF_LIBRARY_WORKFLOW", V, this.ID);
			}
		}


		/// <summary>
		/// Inserts a copy of this entry as a new MF_SCHEDULED_WORKFLOW row owned by the given
		/// scheduled step; this entry's own id is left unchanged.
		/// </summary>
		internal void SaveToScheduledStep(long ScheduledStepID)
		{
			if(this.parent == null)
				throw new Exception("A library workflow reference cannot be saved to the database.");

			Database.MFDBValues V = new TelleRa.DotNet.Database.MFDBValues();
			V.AddInt32((int)this.WorkflowType, "WORKFLOWTYPE");
			V.AddInt64(ScheduledStepID, "STEPID");
			V.AddNull(Database.ColumnDataType.MF_Integer, "TASKID");
			V.AddString(this.functionID, "FUNCTIONID");
			V.AddByteArray(this.Parameters, "PARAMETERS");
			V.AddInt32(this.evaluationOrder, "EVALUATIONORDER");

			this.dbConnection.Insert("MF_SCHEDULED_WORKFLOW", V);
		}


		/// <summary>
		/// Same as SaveToScheduledStep, but the copy is owned by a scheduled task, with STEPID
		/// null.
		/// </summary>
		internal void SaveToScheduledTask(long ScheduledTaskID)
		{
			if(this.parent == null)
				throw new Exception("A library workflow reference cannot be saved to the database.");

			Database.MFDBValues V = new TelleRa.DotNet.Database.MFDBValues();
			V.AddInt32((int)this.WorkflowType, "WORKFLOWTYPE");
			V.AddNull(Database.ColumnDataType.MF_Integer, "STEPID");
			V.AddInt64(ScheduledTaskID, "TASKID");
			V.AddString(this.functionID, "FUNCTIONID");
			V.AddByteArray(this.Parameters, "PARAMETERS");
			V.AddInt32(this.evaluationOrder, "EVALUATIONORDER");

			this.dbConnection.Insert("MF_SCHEDULED_WORKFLOW", V);
		}


		/// <summary>
		/// An entry that was never inserted has no row, so only saved entries issue a delete.
		/// </summary>
		internal void Delete()
		{
			if(this.IsNew)
				return;

			this.dbConnection.Delete("MF_LIBRARY_WORKFLOW", id);
		}


		/// <summary>
		/// Soft-deletes by recording the current user; the row stays until the next Save.
		/// Renumbering moves deleted entries to the end of the parent list and gives all entries
		/// orders 0 to n-1.
		/// </summary>
		public void MarkAsDeleted()
		{
			this.deletedBy = this.dbConnection.UserID;
			this.parent.RenumberEvaluationOrder();		// need to re-number evals so the next add (#Add) takes on the correct value (if there were 3 and we deleted one, there will still eventually be only 3, but the increments will be 1,2,4 not 1,2,3)
		}


		public void MarkAsUnDeleted()
		{
			this.deletedBy = -1;

			this.parent.RenumberEvaluationOrder();		// need to re-number evals so the next add (#Add) takes on the correct value (if there were 3 and we deleted one, there will still eventually be only 3, but the increments will be 1,2,4 not 1,2,3)
		}


		public void Serialize(Serialization.MFSerializer Serializer)
		{
			// Writes format version 6 first; the deserializing constructor branches on this number
			// to read older layouts.
			Serializer.PushInt32(6);
			Serializer.PushInt32((int)this.WorkflowType);
			Serializer.PushInt32(this.EvaluationOrder);

			Serializer.PushInt64(this.id);			// needed for server editing
			Serializer.PushDate(this.createDate);
			Serializer.PushDate(this.lastUpdate);
			Serializer.PushInt64(this.createdBy);
			Serializer.PushInt64(this.lastUpdatedBy);
			Serializer.PushInt64(this.deletedBy);

			// Function id and parameters come last, after the audit fields, which is where the
			// reader expects them from version 2 on.
			Serializer.PushString(this.functionID);
			Serializer.PushBytes(this.Parameters);
		}


		/// <summary>
		/// The owning collection must be in the serializer context under LIBRARYWORKFLOWCOLLECTION,
		/// because the connection and the parent task both come from it.
		/// </summary>
		internal LibraryWorkflow(Serialization.MFSerializer Serializer)
		{
			int v = Serializer.GetInt32();
			if(Serializer.HasContext("LIBRARYWORKFLOWCOLLECTION"))
			{
				this.parent = (LibraryWorkflowCollection)Serializer.GetContext("LIBRARYWORKFLOWCOLLECTION");
				this.dbConnection = this.parent.dbConnection;
			}
			else
				throw new Exception("A library workflow collection must be specified in the serialization context in order to deserialize this library workflow.");

			int i = Serializer.GetInt32();			// workflowtype
			// A stored type of zero is replaced with the first event type so old data still gets a usable event
			// type.
			if(i == 0)
				i = (int)Workflow.WorkflowEventType.AfterStepValueChange;		// fix a bug where it was sometimes zero

			this.WorkflowType = (Workflow.WorkflowEventType)i;

			// this is for backwards compatibility < version 2 allowed library workflows to reference one of the older details compiled .NET functions, now these ALL have function IDs assigned)
			if(v < 2)
			{
				// Below version 2 the function followed the type directly; it is resolved here and
				// parameters start as null.
				string Function = Serializer.GetString();		// function
				this.functionID = ResolveFunctionID(Function);
				this.Parameters = null;
			}

			// Below version 4 the stream carries four strings here, which are read and discarded
			// only to keep the stream aligned.
			if(v < 4)
			{	// no longer used - was GotoRecordDetailsWorkflow parameters
				Serializer.GetString();
				Serializer.GetString();
				Serializer.GetString();
				Serializer.GetString();
			}

			this.evaluationOrder = Serializer.GetInt32();
			this.id = Serializer.GetInt64();		// needed for server editing

			// Version 6 uses GetDate. Older versions use OldGetDate, passing true only for version
			// 5.
			if(v >= 6)
			{
				this.createDate = Serializer.GetDate();
				this.lastUpdate = Serializer.GetDate();
			}
			else
			{
				this.createDate = Serializer.OldGetDate(v >= 5);
				this.lastUpdate = Serializer.OldGetDate(v >= 5);
			}

			this.createdBy = Serializer.GetInt64();
			this.lastUpdatedBy = Serializer.GetInt64();
			this.deletedBy = Serializer.GetInt64();




			// Unless the parent task is deserializing existing data, the entry becomes a fresh
			// copy. Id -1 makes the next Save insert it, and the audit fields restart with the
			// current user; deletedBy is kept.
			if(this.ParentTask.DeserializeExisting == false)
			{	// setting them back to defaults
				this.id = -1;
				this.createDate = DateTime.Now;
				this.lastUpdate = Utility.NullDate;
				this.createdBy = this.dbConnection.UserID;
				this.lastUpdatedBy = -1;
			}

			// From version 2 on, the function and parameters follow the audit fields, so this read
			// must stay after them.
			if(v >= 2)
			{
				this.functionID = ResolveFunctionID(Serializer.GetString());
				this.Parameters = Serializer.GetBytes();
			}

		}


		/// <summary>
		/// Drops only the references; the database connection is kept.
		/// </summary>
		public void Dispose()
		{
			this.parent = null;
			this.Parameters = null;
		}


		#endregion
		#region Instance Properties

		public long ID
		{
			get
			{
				return this.id;
			}
		}


		public LibraryWorkflowCollection Parent
		{
			get
			{
				return this.parent;
			}
		}


		public string FunctionID
		{
			get
			{
				return this.functionID;
			}
			// Mapped identifiers are stored as their short codes, so FunctionID can return a
			// different string from the one assigned.
			set
			{
				this.functionID = ResolveFunctionID(value);
			}
		}


		public DateTime CreateDate
		{
			get
			{
				return this.createDate;
			}
		}


		public DateTime LastUpdate
		{
			get
			{
				return this.lastUpdate;
			}

		}

		public long CreatedBy
		{
			get
			{
				return this.createdBy;
			}
		}

		public long LastUpdateBy
		{
			get
			{
				return this.lastUpdatedBy;
			}
		}

		public long DeletedBy
		{
			get
			{
				return this.deletedBy;
			}
		}


		public bool IsNew
		{
			get
			{
				// Any negative id counts as new, not only -1.
				return this.ID < 0;
			}
		}


		public bool IsDeleted
		{
			get
			{
				// Zero counts as deleted as well; only negative values mean live.
				return this.deletedBy >= 0;
			}
		}


		/// <summary>
		/// Resets identity so the next Save inserts a new row. Last update, updater and deleted
		/// state are left as they were.
		/// </summary>
		internal void MakeNew()
		{	// this method is used by the editor when it duplicates workflows and needs to decouple the duplicated object from the database
			this.id = -1;
			this.createDate = DateTime.Now;
			this.createdBy = this.dbConnection.UserID;
		}


		public int EvaluationOrder
		{
			get
			{
				return this.evaluationOrder;
			}
		}


		/// <summary>
		/// Has no range check. Live entries need distinct orders because GetInExecuteOrder keys a
		/// SortedList on them and renumbers when a duplicate throws.
		/// </summary>
		internal void SetEvaluationOrder(int EvaluationOrder)
		{
			this.evaluationOrder = EvaluationOrder;
		}


		public Database.DBConnection DBConnection
		{
			get
			{
				return this.dbConnection;
			}
		}


		/// <summary>
		/// For a step's entry, the task is reached through the step's Parent and then that Parent's
		/// Parent. Returns null for a parentless reference or for an owner of any other type.
		/// </summary>
		public LibraryTask ParentTask
		{	// convenience method
			get
			{
				if(this.parent == null)
					return null;
				else if(this.parent.Parent is LibraryStep)
					return ((LibraryStep)this.parent.Parent).Parent.Parent;
				else if(this.parent.Parent is LibraryTask)
					return (LibraryTask)this.parent.Parent;
				return null;
			}
		}


		public bool Breakpoint
		{
			get
			{
				return this.authoringAttributes != null && this.authoringAttributes.Breakpoint;
			}
			// Setting any of the three flags, even to false, creates the attribute object; reading
			// never creates it.
			set
			{
				if(this.authoringAttributes == null)
					this.authoringAttributes = new TelleRa.DotNet.AppRuntime.WorkflowAuthoringAttribute();
				this.authoringAttributes.Breakpoint = value;
			}
		}

		public bool Disabled
		{
			get
			{
				return this.authoringAttributes != null && this.authoringAttributes.Disabled;
			}
			set
			{
				if(this.authoringAttributes == null)
					this.authoringAttributes = new TelleRa.DotNet.AppRuntime.WorkflowAuthoringAttribute();
				this.authoringAttributes.Disabled = value;
			}
		}

		public bool Collapsed
		{
			get
			{
				return this.authoringAttributes != null && this.authoringAttributes.Collapsed;
			}
			set
			{
				if(this.authoringAttributes == null)
					this.authoringAttributes = new TelleRa.DotNet.AppRuntime.WorkflowAuthoringAttribute();
				this.authoringAttributes.Collapsed = value;
			}
		}

		/// <summary>
		/// Returns null when no flag is set, so only entries with a breakpoint, disabled or
		/// collapsed state yield attributes.
		/// </summary>
		internal TelleRa.DotNet.AppRuntime.WorkflowAuthoringAttribute AuthoringAttributes
		{
			get
			{
				if(this.authoringAttributes != null && (this.authoringAttributes.Breakpoint || this.authoringAttributes.Disabled || this.authoringAttributes.Collapsed))
					return this.authoringAttributes;
				return null;
			}
		}

		/// <summary>
		/// Stores the object as given; passing null clears all three flags.
		/// </summary>
		internal void RestoreAuthoringAttributes(TelleRa.DotNet.AppRuntime.WorkflowAuthoringAttribute Attributes)
		{
			this.authoringAttributes = Attributes;
		}

		#endregion
	}
}
