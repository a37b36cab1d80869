/*
 * Holds the scheduled workflows that belong to one step or one task, in evaluation order. They are
 * loaded from MF_SCHEDULED_WORKFLOW or, for a step, from records already grouped by step ID. The
 * list stays null until at least one workflow exists, so Count, GetByID, Add, Dispose and
 * Serialize each treat null as empty. Add returns an existing entry with the same ID, or appends a
 * new one and clears executeLists. Serialize writes a format tag and a presence byte, which the
 * deserializing constructor reads back; the parent comes from serializer context, not from the
 * stream.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Authoring
{
	public class ScheduledWorkflowCollection : MFISerialize, IDisposable
	{
		internal DBConnection dbConnection;
		object parent;
		private List<ScheduledWorkflow> listWorkflows;
		/// <summary>
		/// Add and Dispose clear this and set it to null.
		/// </summary>
		private Dictionary<WorkflowEventType, List<ScheduledWorkflow>> executeLists;

		#region Constructors

		internal ScheduledWorkflowCollection(DBConnection DBConnection, ScheduledStep ParentStep)
			: this(DBConnection, ParentStep, false, null)
		{
		}
		
		/// <summary>
		/// AllowDeleted drops the DELETED_BY&lt;0 filter, so deleted rows are loaded too. When
		/// StepWorkflows is given, no query runs and the records stored under the step's ID are
		/// used instead. A step missing from that dictionary gets no list. A negative parent ID
		/// also loads nothing.
		/// </summary>
		internal ScheduledWorkflowCollection(DBConnection DBConnection, ScheduledStep ParentStep,bool AllowDeleted,Dictionary<long, List<MFRecord>> StepWorkflows)
		{
			dbConnection = DBConnection;
			parent = ParentStep;

			long ParentID = this.ParentID;
			if (ParentID >= 0)
			{
				if (StepWorkflows == null)
				{
					MFDBValues values = new MFDBValues();
					values.AddInt64(ParentStep.ID, "STEPID");
					using (MFRecords records = dbConnection.ExecuteReader(
						string.Concat(
						"SELECT ID,WORKFLOWTYPE,FUNCTIONID,PARAMETERS,EVALUATIONORDER,CREATE_DATE,",
						"LAST_UPDATE,CREATED_BY,LAST_UPDATED_BY,DELETED_BY FROM MF_SCHEDULED_WORKFLOW ",
						"WHERE ",(AllowDeleted ? "TASKID IS NULL AND STEPID=? " : "DELETED_BY<0 AND TASKID IS NULL AND STEPID=? "),
						"ORDER BY EVALUATIONORDER"), 
						values).GetAsRecords())
					{
						int Count = records.RecordCount;
						// The list is created only when rows come back, so an empty result leaves
						// it null, as Count expects.
						if (Count > 0)
						{
							listWorkflows = new List<ScheduledWorkflow>();
						}
						for (int i = 0; i < Count; i++)
						{
							listWorkflows.Add(new ScheduledWorkflow(this, records[i]));
						}
					}
				}
				else if (StepWorkflows.ContainsKey(ParentStep.ID))
				{
					listWorkflows = new List<ScheduledWorkflow>();
					List<MFRecord> records = StepWorkflows[ParentStep.ID];
					foreach (MFRecord r in records)
						listWorkflows.Add(new ScheduledWorkflow(this, r));
				}
			}
		}

		internal ScheduledWorkflowCollection(DBConnection DBConnection, ScheduledTask ParentTask)
			: this(DBConnection, ParentTask, false)
		{
		}
		/// <summary>
		/// Loads only rows with no STEPID for this TASKID, so step-level workflows of the same task
		/// are left out.
		/// </summary>
		internal ScheduledWorkflowCollection(DBConnection DBConnection, ScheduledTask ParentTask,bool AllowDeleted)
		{
			dbConnection = DBConnection;
			parent = ParentTask;

			long ParentID = this.ParentID;
			if (ParentID >= 0)
			{
				string ExcludedWorkflows = string.Empty;
				// On a client database, server workflows are left out of a task's list.
				if (dbConnection.IsClientDatabase)
					ExcludedWorkflows = " AND WORKFLOWTYPE!=" + Convert.ToInt32(WorkflowEventType.ServerWorkflow).ToString();
				
				MFDBValues values = new MFDBValues();
				values.AddInt64(ParentTask.ID, "TASKID");
				using (MFRecords records = dbConnection.ExecuteReader(
					"SELECT ID,WORKFLOWTYPE,FUNCTIONID,PARAMETERS,EVALUATIONORDER,CREATE_DATE,LAST_UPDATE,CREATED_BY,LAST_UPDATED_BY,DELETED_BY FROM MF_SCHEDULED_WORKFLOW " +
					"WHERE " + (AllowDeleted ? "STEPID IS NULL" : "DELETED_BY<0 AND STEPID IS NULL") + " AND TASKID=?" + ExcludedWorkflows + 
					" ORDER BY EVALUATIONORDER", values).GetAsRecords())
				{
					int Count = records.RecordCount;
					if (Count > 0)
					{
						listWorkflows = new List<ScheduledWorkflow>();
					}
					for (int i = 0; i < Count; i++)
					{
						listWorkflows.Add(new ScheduledWorkflow(this, records[i]));
					}
				}
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns the object that is the parent to this Workflow Collection. This could
		/// be either a ScheduledTask or a ScheduledStep
		/// </summary>
		public object Parent
		{
			get { return parent; }
		}

		/// <summary>
		/// Anything that is not a ScheduledStep is cast to ScheduledTask.
		/// </summary>
		private long ParentID
		{
			get 
			{
				if (parent is ScheduledStep)
					return ((ScheduledStep)parent).ID;
				else
					return ((ScheduledTask)parent).ID;
			}
		}

		public int Count
		{
			get
			{
				if (listWorkflows == null)
					return 0;
				return listWorkflows.Count;
			}
		}

		public ScheduledWorkflow this[int Index]
		{
			get { return listWorkflows[Index]; }
		}

		#endregion

		/// <summary>
		/// Linear scan by ID. A missing ID throws InvalidCollectionIndex, and so does any lookup on
		/// an empty collection.
		/// </summary>
		public ScheduledWorkflow GetByID(long ScheduledWorkflowID)
		{
			if (listWorkflows != null)
			{
				for (int i = 0; i < listWorkflows.Count; i++)
				{
					if (listWorkflows[i].ID == ScheduledWorkflowID)
					{
						return listWorkflows[i];
					}
				}
			}
			throw new MFException(MFErrors.InvalidCollectionIndex);
		}

		public ScheduledWorkflow Add(long WorkflowID)
		{
			// Negative IDs are rejected.
			if (WorkflowID < 0)
			{
				throw new MFException(MFErrors.InvalidOperationOnNewItem);
			}
			// The not-found exception from GetByID is swallowed so that control falls through to
			// creating a new entry. Calling Add(7) twice returns the same object and keeps a
			// single entry.
			try
			{
				return GetByID(WorkflowID);
			}
			catch
			{
			}
			ScheduledWorkflow result = new ScheduledWorkflow(this, WorkflowID);
			if (listWorkflows == null)
			{
				listWorkflows = new List<ScheduledWorkflow>();
			}
			listWorkflows.Add(result);
			if (executeLists != null)
			{
				executeLists.Clear();
				executeLists = null;
			}
			return result;
		}

		/// <summary>
		/// To facilitate garbage collection, should call Dispose when
		/// this object is no longer needed
		/// </summary>
		public void Dispose()
		{
			dbConnection = null;
			parent = null;
			if (listWorkflows != null)
			{
				foreach (ScheduledWorkflow s in listWorkflows)
				{
					s.Dispose();
				}
				listWorkflows.Clear();
				listWorkflows = null;
			}
			if (executeLists != null)
			{
				executeLists.Clear();
				executeLists = null;
			}
		}

		/// <summary>
		/// serializes this object onto the serializer
		/// </summary>
		public void Serialize(MFSerializer Serializer)
		{
			// Format tag 4. The reader treats any tag above 2 as a presence byte followed by the
			// list.
			Serializer.PushInt32(4);
			if (listWorkflows == null)
				Serializer.PushByte(0);
			else
			{
				Serializer.PushByte(1);
				Serializer.PushListSequentially(listWorkflows);
			}
		}

		/// <summary>
		/// reconstitutes an object that has been serialized
		/// </summary>
		public ScheduledWorkflowCollection(MFSerializer Serializer)
		{
			// The tag selects the layout. Below 2 uses the old array form, 2 is a list with no
			// presence byte, and above 2 reads the list only when the presence byte is 1.
			int type = Serializer.GetInt32();

			// The caller must have set the "PARENT" context before this runs; dbConnection is
			// borrowed from that parent.
			parent = Serializer.GetContext("PARENT");
			if (parent is ScheduledStep)
				dbConnection = ((ScheduledStep)parent).DBConnection;
			else
				dbConnection = ((ScheduledTask)parent).DBConnection;
			// Registered under this key while the items are read back, then removed once they are
			// done.
			Serializer.AddContext("PARENTWORKFLOWCOLLECTION", this);

			if (type < 2)
				listWorkflows = Serializer.OldGetArrayListDirect<ScheduledWorkflow>();
			else if (type == 2)
				listWorkflows = Serializer.GetListSequentially<ScheduledWorkflow>();
			else if (type > 2 && Serializer.GetByte() == 1)
				listWorkflows = Serializer.GetListSequentially<ScheduledWorkflow>();

			// An empty stored list becomes null again, keeping null as the only empty state.
			if (listWorkflows != null && listWorkflows.Count == 0)
				listWorkflows = null;

			Serializer.RemoveContext("PARENTWORKFLOWCOLLECTION");
		}
	}
}
