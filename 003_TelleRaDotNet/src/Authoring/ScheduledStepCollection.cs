/*
 * Holds the steps of one scheduled task in a list sorted and keyed by step name, filled either
 * from the database or from a serializer. The database constructor reads the task's step rows.
 * When deleted rows are excluded, it first reads the live workflow rows for those steps, groups
 * them by step ID and passes the grouping to every step it builds. Step names must be unique, and
 * renaming goes through RenameStep so the key follows the name. The serializing constructor
 * registers itself in the serializer context only while the steps are read.
 */
using System;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;
using System.Collections.Generic;

namespace TelleRa.DotNet.Authoring
{
	public class ScheduledStepCollection : MFISerialize, IDisposable
	{
		internal DBConnection dbConnection;

		private ScheduledTask parent = null;
		private MFSortedList<string, ScheduledStep> listSteps;

		internal ScheduledStepCollection(DBConnection DBConnection, ScheduledTask ParentTask)
		: this(DBConnection, ParentTask, false)
		{   
		}

		internal ScheduledStepCollection(DBConnection DBConnection, ScheduledTask ParentTask, bool AllowDeleted)
		{
			dbConnection = DBConnection;
			parent = ParentTask;
			listSteps = new MFSortedList<string, ScheduledStep>();

			// A task with a negative ID gets an empty collection and no query is run.
			if (parent.ID >= 0)
			{
				MFRecords records;
				MFDBValues dbValues = new MFDBValues();
				dbValues.AddInt64(parent.ID, "TASKID");
				// With AllowDeleted, deleted rows are included and ordered by ORDINAL, and no
				// workflow rows are read, so dicSteps stays null. Otherwise the sorted list orders
				// steps by name.
				if (AllowDeleted)
				{
					records = dbConnection.ExecuteReader("SELECT * FROM MF_SCHEDULED_STEP WHERE TASKID=? ORDER BY ORDINAL ASC", dbValues).GetAsRecords();
				}
				else
				{
					records = dbConnection.ExecuteReader("SELECT * FROM MF_SCHEDULED_STEP WHERE DELETED_BY<0 AND TASKID=?", dbValues).GetAsRecords();
				}
				int c = records.RecordCount;

				if (c > 0)
				{
					Dictionary<long, List<MFRecord>> dicSteps = null;
					MFRecords recordsWfBasic = null;
					if (!AllowDeleted)
					{
						dicSteps = new Dictionary<long, List<MFRecord>>();

						// Client databases select only these workflow columns; other databases
						// take every column.
						string sFields = dbConnection.IsClientDatabase ? "MF_SCHEDULED_WORKFLOW.id,MF_SCHEDULED_WORKFLOW.stepid,workflowtype,functionid,parameters,evaluationorder" : "MF_SCHEDULED_WORKFLOW.*";
						// Only undeleted workflow rows with a null TASKID that belong to this
						// task's steps are read. Ordering by STEPID, then EVALUATIONORDER, keeps
						// each step's list in evaluation order.
						recordsWfBasic = dbConnection.ExecuteReader("SELECT " + sFields + " FROM MF_SCHEDULED_WORKFLOW INNER JOIN MF_SCHEDULED_STEP ON MF_SCHEDULED_WORKFLOW.STEPID=MF_SCHEDULED_STEP.ID WHERE MF_SCHEDULED_WORKFLOW.DELETED_BY<0 and MF_SCHEDULED_WORKFLOW.TASKID IS NULL and MF_SCHEDULED_STEP.TASKID=? ORDER BY STEPID,EVALUATIONORDER", dbValues).GetAsRecords();
						int iCount = recordsWfBasic.RecordCount;
						for (int i = 0; i < iCount; i++)
						{
							long l = recordsWfBasic[i].GetInt64("STEPID");
							if (!dicSteps.ContainsKey(l))
							{
								dicSteps.Add(l, new List<MFRecord>());
							}
							dicSteps[l].Add(recordsWfBasic[i]);
						}
					}

					ScheduledStep tmpStep = null;
					for (int i = 0; i < c; i++)
					{
						tmpStep = new ScheduledStep(this, records[i], AllowDeleted, dicSteps);
						// A repeated step name stops the whole load with an exception.
						if (listSteps.ContainsKey(tmpStep.StepName))
						{
							throw new Exception("The step name \"" + tmpStep.StepName + "\" has been used more than once.");
						}
						listSteps.Add(tmpStep.StepName, tmpStep);
					}

					if (recordsWfBasic != null)
						recordsWfBasic.Dispose();
					if (dicSteps != null)
					{
						dicSteps.Clear();
					}
				}
				records.Dispose();
			}
		}

		public ScheduledTask Parent
		{
			get { return parent; }
		}

		public int Count
		{
			get { return listSteps.Count; }
		}

		public ScheduledStep this[int Index]
		{
			get { return listSteps.GetByIndex(Index); }
		}

		/// <summary>
		/// This is a linear scan, and a missing ID throws instead of returning null.
		/// </summary>
		public ScheduledStep GetByID(long ScheduledStepID)
		{
			foreach (ScheduledStep step in listSteps)
			{
				if (step.ID == ScheduledStepID)
				{
					return step;
				}
			}
			throw new MFException(MFErrors.InvalidCollectionIndex);
		}


		/// <summary>
		/// If the ID already exists, the existing step is returned unchanged even when StepName
		/// differs; the empty catch swallows GetByID's not-found exception. A new ID whose name is
		/// already taken throws.
		/// </summary>
		public ScheduledStep Add(long StepID, string StepName)
		{
			if (StepID < 0)
			{
				throw new MFException(MFErrors.InvalidOperationOnNewItem);
			}
			ScheduledStep step;
			try
			{
				step = GetByID(StepID);
				return step;
			}
			catch
			{ }
			if (listSteps.ContainsKey(StepName))
			{
				throw new MFException(MFErrors.InvalidValue, "This step name has already been used.");
			}
			step = new ScheduledStep(this, StepID, StepName);
			listSteps.Add(StepName, step);
			return step;
		}

		public ScheduledStep GetByStepName(string StepName)
		{
			return listSteps[StepName];
		}

		public bool HasStepName(string StepName)
		{
			return listSteps.ContainsKey(StepName);
		}

		/// <summary>
		/// The step is re-keyed under NewName, so OldName must exist.
		/// </summary>
		internal void RenameStep(string OldName, string NewName)
		{
			ScheduledStep step = listSteps[OldName];
			listSteps.Remove(OldName);
			listSteps.Add(NewName, step);
		}

		/// <summary>
		/// Every step is disposed and the list is set to null, so the collection cannot be used
		/// afterwards.
		/// </summary>
		public void Dispose()
		{
			dbConnection = null;
			parent = null;
			foreach (ScheduledStep step in listSteps)
			{
				step.Dispose();
			}
			listSteps.Dispose();
			listSteps = null;
		}

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushInt32(3); // Version
			Serializer.PushListSequentially<ScheduledStep>(listSteps.List);
		}

		public ScheduledStepCollection(MFSerializer Serializer)
		{
			// Version 3 is written; versions below 2 are read in the old array format.
			int version = Serializer.GetInt32();
			parent = (ScheduledTask)Serializer.GetContext("PARENTTASK");
			dbConnection = parent.DBConnection;
			// This context entry is removed again once the steps have been read.
			Serializer.AddContext("PARENTSTEPCOLLECTION", this);

			List<ScheduledStep> steps = null;
			if (version < 2)
			{
				steps = Serializer.OldGetArrayListDirect<ScheduledStep>();
			}
			else
			{
				steps = Serializer.GetListSequentially<ScheduledStep>();
			}

			Serializer.RemoveContext("PARENTSTEPCOLLECTION");

			listSteps = new MFSortedList<string, ScheduledStep>();
			foreach(ScheduledStep step in steps)
			{
				listSteps.Add(step.StepName, step);
			}
		}
	}
}
