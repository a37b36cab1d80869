/*
 * Holds one scheduled workflow row that belongs to either a ScheduledStep or a ScheduledTask,
 * chosen by the Parent of its ScheduledWorkflowCollection, and reaches the database through that
 * collection's dbConnection. An instance is built as new (negative id), loaded from an MFRecord,
 * or read back from an MFSerializer stream. Save writes it to MF_SCHEDULED_WORKFLOW and inserts or
 * updates depending on the id. Serialize writes format version 5, and the serializer constructor
 * reads that version and the older ones.
 */
using System;
using System.Text;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Authoring
{
	/// <summary>
	/// This class is used to run a workflow
	/// </summary>
	public class ScheduledWorkflow : MFISerialize, IDisposable
	{
		private ScheduledWorkflowCollection parent;
		private long id;
		public WorkflowEventType WorkflowType;
		private string functionID;
		public byte[] Parameters;
		public int EvaluationOrder;

		private DateTime createDate;
		private DateTime lastUpdate;
		private long createdBy;
		private long lastUpdatedBy;
		private long deletedBy;

		internal ScheduledWorkflow(ScheduledWorkflowCollection ParentCollection, long ScheduledWorkflowID)
		{
			this.parent = ParentCollection;
			this.id = ScheduledWorkflowID;
			// A new workflow's order defaults to the collection's count when it is built; for
			// example, with three existing entries it gets 3.
			EvaluationOrder = ParentCollection.Count;

			WorkflowType = WorkflowEventType.BeforeStepValueChanged;
			createdBy = parent.dbConnection.UserID;
			// -1 marks that no user has updated or deleted the row yet.
			lastUpdatedBy = -1;
			deletedBy = -1;
		}

		internal ScheduledWorkflow(ScheduledWorkflowCollection ParentCollection, MFRecord Record)
		{
			this.parent = ParentCollection;
			this.id = Record.GetInt64("id");
			WorkflowType = (WorkflowEventType)Record.GetInt32("workflowtype");
			// The stored function id goes through LibraryWorkflow.ResolveFunctionID before it is
			// kept, the same as in the deserialization constructor.
			functionID = LibraryWorkflow.ResolveFunctionID(Record.GetString("functionid"));

			//binary field
			if (Record.IsNull("parameters"))
				this.Parameters = null;
			else
				this.Parameters = Record.GetByteArray("parameters");

			this.EvaluationOrder = Record.GetInt32("evaluationorder");
			
			//Version 7.2 system fields
			if (Record.HasColumn("create_date"))
			{
				createDate = Record.GetDateTime("create_date");
				lastUpdate = Record.GetDateTime("last_update");
				createdBy = Record.GetInt64("created_by");
				lastUpdatedBy = Record.GetInt64("last_updated_by");
				deletedBy = Record.GetInt64("deleted_by");
			}
			else
			{
				//old field
				if (this.parent.Parent is ScheduledTask)
				{
					ScheduledTask tsk = (ScheduledTask)this.parent.Parent;
					createDate = tsk.CreateDate;
					lastUpdate = tsk.LastUpdate;
					createdBy = tsk.CreatedBy;
					lastUpdatedBy = tsk.LastUpdateBy;
					deletedBy = -1;
				}
				else if (this.parent.Parent is ScheduledStep)
				{
					ScheduledStep stp = (ScheduledStep)this.parent.Parent;
					createDate = stp.CreateDate;
					lastUpdate = stp.LastUpdate;
					createdBy = stp.CreatedBy;
					lastUpdatedBy = stp.LastUpdateBy;
					deletedBy = -1;
				}
			}
		}

		public void Save()
		{
			Save(false, false);
		}

		public void Save(bool ValidateRecord)
		{
			Save(ValidateRecord, false);
		}

		internal void Save(bool ValidateRecord, bool KeepSystemFields)
		{
			MFDBValues vals = new MFDBValues();

			vals.AddInt64(Convert.ToInt64(WorkflowType), "WORKFLOWTYPE");
			vals.AddString(functionID, "FUNCTIONID", false);
			vals.AddByteArray(this.Parameters, "PARAMETERS");
			vals.AddInt32(this.EvaluationOrder, "EVALUATIONORDER");
			// Exactly one of STEPID and TASKID gets a value and the other is null; any owner that
			// is not a ScheduledStep is cast to ScheduledTask.
			if (this.parent.Parent is ScheduledStep)
			{
				vals.AddInt64(((ScheduledStep)this.parent.Parent).ID, "STEPID");
				vals.AddNull(ColumnDataType.MF_BlobData, "TASKID");
			}
			else
			{
				vals.AddNull(ColumnDataType.MF_BlobData, "STEPID");
				vals.AddInt64(((ScheduledTask)this.parent.Parent).ID, "TASKID");
			}

			// Without KeepSystemFields the audit columns are not written at all.
			if (KeepSystemFields)
			{
				vals.AddDateTime(createDate, "CREATE_DATE");
				vals.AddDateTime(lastUpdate, "LAST_UPDATE");
				vals.AddInt64(deletedBy, "DELETED_BY");
				vals.AddInt64(createdBy, "CREATED_BY");
				vals.AddInt64(lastUpdatedBy, "LAST_UPDATED_BY");
			}

			bool DoInsert;

			if (this.IsNew)
				DoInsert = true;
			else
				DoInsert = false;

			// With validation on, an existing id that is missing from the table causes an insert
			// instead of an update.
			if (ValidateRecord && !this.IsNew)
				 DoInsert = !this.parent.dbConnection.IsRecordInDatabase("MF_SCHEDULED_WORKFLOW", ID);

			if (DoInsert)
			{
				// When a record that already has an id is inserted again, that ID is passed along;
				// in every insert, the value returned by Insert becomes the id.
				if (!this.IsNew)
					vals.AddInt64(ID, "ID");

				this.id = this.parent.dbConnection.Insert("MF_SCHEDULED_WORKFLOW", vals);
			}
			else
				this.parent.dbConnection.Update("MF_SCHEDULED_WORKFLOW", vals, ID);
			
		}

		/// <summary>
		/// Setting the id to -1 makes IsNew true, so the next Save inserts a fresh row; lastUpdate
		/// and the other audit fields are left as they are.
		/// </summary>
		internal void MakeNew()
		{
			this.id = -1;
			this.createDate = DateTime.Now;
			this.createdBy = parent.dbConnection.UserID;
		}

		public long ID { get { return this.id; } }
		public DBConnection DBConnection { get { return this.parent.dbConnection; } }
		public string FunctionID { get { return functionID; } }
		public ScheduledWorkflowCollection Parent { get { return this.parent; } }

		public ScheduledTask ParentTask 
		{ 
			get 
			{
				if (parent == null)
					return null;

				// For a step, the task is reached through the step's Parent.Parent chain.
				if (parent.Parent is ScheduledStep)
					return ((ScheduledStep)parent.Parent).Parent.Parent;
				else if (parent.Parent is ScheduledTask)
					return (ScheduledTask)parent.Parent;
				else
					return null;
			} 
		}

		public DateTime CreateDate { get { return this.createDate; } }
		public DateTime LastUpdate { get { return this.lastUpdate; } }
		public long CreatedBy { get { return this.createdBy; } }
		public long LastUpdateBy { get { return this.lastUpdatedBy; } }
		public long DeletedBy { get { return this.deletedBy; } }
		/// <summary>
		/// Any negative id counts as new, not only -1.
		/// </summary>
		public bool IsNew { get { return ID < 0; } }

		/// <summary>
		/// After Dispose the parent is null, so ParentTask returns null, and members that read
		/// parent.dbConnection throw NullReferenceException.
		/// </summary>
		public void Dispose()
		{
			this.parent = null;
			this.Parameters = null;
		}

		public void Serialize(MFSerializer Serializer)
		{
			// The field order written here must match the reads in the serializer constructor
			// below.
			Serializer.PushInt32(5);
			Serializer.PushInt32(Convert.ToInt32(this.WorkflowType));
			Serializer.PushString(this.functionID);
			Serializer.PushBytes(this.Parameters);
			Serializer.PushInt32(this.EvaluationOrder);
			Serializer.PushInt64(this.id);
			Serializer.PushDate(this.createDate);
			Serializer.PushDate(this.lastUpdate);
			Serializer.PushInt64(this.createdBy);
			Serializer.PushInt64(this.lastUpdatedBy);
			Serializer.PushInt64(this.deletedBy);
		}

		public ScheduledWorkflow(MFSerializer Serializer)
		{
			int version = Serializer.GetInt32();

			// The parent comes from the serializer's context under this key, so the caller has to
			// set it before deserializing.
			parent = (ScheduledWorkflowCollection)Serializer.GetContext("PARENTWORKFLOWCOLLECTION");
			int incomingType = Serializer.GetInt32();
			if (incomingType == 0) incomingType = 32;
			
			WorkflowType = (WorkflowEventType)incomingType;

			this.functionID = LibraryWorkflow.ResolveFunctionID(Serializer.GetString());

			//Before V1.04 we included the function library key, pane, source and description here
			if (version < 2)
			{
				Serializer.GetString();
				Serializer.GetString();
				Serializer.GetString();
				Serializer.GetString();
			}

			this.Parameters = Serializer.GetBytes();
			this.EvaluationOrder = Serializer.GetInt32();
			id = Serializer.GetInt64();

			// The date format depends on the version: below 3 it uses OldGetDate(false), 3 and 4
			// use OldGetDate(true), and 5 or later use GetDate.
			if (version < 3)
			{
				createDate = Serializer.OldGetDate(false);
				lastUpdate = Serializer.OldGetDate(false);
			}
			else if (version < 5)
			{
				createDate = Serializer.OldGetDate(true);
				lastUpdate = Serializer.OldGetDate(true);
			}
			else
			{
				createDate = Serializer.GetDate();
				lastUpdate = Serializer.GetDate();
			}
			createdBy = Serializer.GetInt64();
			lastUpdatedBy = Serializer.GetInt64();
			deletedBy = Serializer.GetInt64();
			
			// Only version 4 has a trailing flag byte; when it is 1, a byte block follows that is
			// read and discarded.
			if (version == 4)
			{
				if (Serializer.GetByte() == 1)
					Serializer.GetBytes();
			}
		}
	}
}
