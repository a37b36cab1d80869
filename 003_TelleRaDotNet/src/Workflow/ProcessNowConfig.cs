/*
 * Holds the settings of the Process Now workflow function: a project and optionally a dynamic data
 * entry, whether to wait for completion, and a wait timeout. Each of the two targets is held
 * either as a numeric ID or as a name or step reference, and the property setters keep only one
 * form set at a time. NormalizeReferences turns names and step references into IDs against the
 * database and then calls IsDynamicDataEntryValid. That check queries the entry and caches
 * successful results per master database in a static dictionary shared across threads. The
 * configuration round-trips through MFSerializer as a version 1 byte layout.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Workflow
{
	#region ProcessNowConfig
	/// <summary>
	/// ProcessNowConfig
	/// </summary>
	public class ProcessNowConfig : MFISerialize
    {
		#region Members
		
		/// <summary>
		/// List of validated Dynamic Data Entries
		/// using master database ids as keys
		/// and a dictionary lists. In that list dictionary, the
		/// keys are projectid ":" dynamic data entry id.
		/// The values are the validated date.
		/// </summary>
		static double				revalidateMinutes = 5;
		/// <summary>
		/// Shared by every instance and thread, and guarded by locking on the dictionary itself. An
		/// entry older than revalidateMinutes is removed and checked again against the database.
		/// </summary>
		static Dictionary<string, Dictionary<string, DateTime>>
									validatedDynamicData = new Dictionary<string, Dictionary<string, DateTime>>();

		/// <summary>
		/// -1 means no ID is set, so the matching name field is the one in use.
		/// </summary>
		private long				projectID = -1L;
		private long				dynamicDataEntryID = -1L;
		private string				projectNameStep;
		private string				dynamicDataEntryNameStep;
		private bool				waitUntilFinished;
		private int					waitTimeoutMinutes = 15; //Default is 15 minutes
		/// <summary>
		/// Only when this is DynamicDataEntry does NormalizeReferences resolve and validate the
		/// dynamic data entry; otherwise only the project is resolved.
		/// </summary>
		public ProcessNowOption		Option;

		#endregion
		#region Properties

		/// <summary>
		/// Setting an ID of zero or more clears the name, and setting a non-null name resets the ID
		/// to -1, so at most one form is active. Negative IDs leave the name as it was.
		/// </summary>
		public long ProjectID
		{
			get { return projectID; }
			set
			{
				projectID = value;
				if (projectID >= 0L)
					projectNameStep = null;
			}
		}
		public long DynamicDataEntryID
		{
			get { return dynamicDataEntryID; }
			set
			{
				dynamicDataEntryID = value;
				if (dynamicDataEntryID >= 0L)
					dynamicDataEntryNameStep = null;
			}
		}
		/// <summary>
		/// A value accepted by Utility.IsStep is a step reference resolved at run time; any other
		/// value is treated as a project name.
		/// </summary>
		public string ProjectNameStep
		{
			get { return projectNameStep; }
			set
			{
				projectNameStep = value;
				if (projectNameStep != null)
					projectID = -1L;
			}
		}
		public string DynamicDataEntryNameStep
		{
			get { return dynamicDataEntryNameStep; }
			set
			{
				dynamicDataEntryNameStep = value;
				if (dynamicDataEntryNameStep != null)
					dynamicDataEntryID = -1L;
			}
		}
		public bool WaitUntilFinished
		{
			get { return waitUntilFinished; }
			set { waitUntilFinished = value; }
		}
		public int WaitTimeoutMinutes
		{
			get { return waitTimeoutMinutes; }
			// Clamped to 1 through 480 minutes (8 hours): 0 becomes 1, and 600 becomes 480.
			set
			{
				waitTimeoutMinutes = value;
				if (waitTimeoutMinutes < 1)
					waitTimeoutMinutes = 1;
				if (waitTimeoutMinutes > 8 * 60)
					waitTimeoutMinutes = 8 * 60;
			}
		}

		#endregion
		#region Constructors

		/// <summary>
		/// Private, so instances come only from GetConfig or the deserializing constructor.
		/// </summary>
		private ProcessNowConfig()
		{
		}

		#endregion
		#region Static Methods

		/// <summary>
		/// Returns a configuration based on Parameters
		/// </summary>
		public static ProcessNowConfig GetConfig(byte[] Parameters)
		{
			// Null parameters give the defaults: both IDs -1, no names, no waiting, a 15-minute
			// timeout and the enum's default Option.
			return (Parameters == null) ? new ProcessNowConfig() : MFSerializer.Deserialize<ProcessNowConfig>(Parameters);
		}

		#endregion
		#region Methods
		/// <summary>
		/// Serialize to bytes.
		/// </summary>
		public byte[] SaveToBytes()
		{
			return MFSerializer.Serialize(this);
		}

		/// <summary>
		/// Gets the IDs from the names, if necessary.
		/// </summary>
		public void NormalizeReferences(DBConnection ToDatabase, WorkflowExecuteInfo ExecuteInfo)
		{
			//First check step references
			if (ExecuteInfo != null)
			{
				// Step references are replaced by the step's current result value as text first,
				// so the name lookups below see the resolved name.
				if (projectNameStep != null && Utility.IsStep(projectNameStep))
					projectNameStep = ExecuteInfo.GetResultValue(Utility.ConvertStepName(projectNameStep)).ToString();
				if (dynamicDataEntryNameStep != null && Utility.IsStep(dynamicDataEntryNameStep))
					dynamicDataEntryNameStep = ExecuteInfo.GetResultValue(Utility.ConvertStepName(dynamicDataEntryNameStep)).ToString();
			}

			//Get the IDs, if necessary
			if (projectNameStep != null && !Utility.IsStep(projectNameStep))
			{
				// Runs only when the project name is still a plain name and not a step reference,
				// for example when ExecuteInfo was null.
				MFDBValues dbValues = new MFDBValues();
				dbValues.AddString(projectNameStep, "NAME");
					// Only active (STATUS=1), undeleted projects match; -1 is the default returned
					// when nothing is found.
					projectID = ToDatabase.SelectSingleInt64("SELECT ID FROM MF_SCHEDULED_PROJECT WHERE NAME=? AND STATUS=1 AND DELETED_BY<0", dbValues, -1);
				if (projectID == -1L)
					throw new Exception("The project name is invalid.  Ensure the project is active and of the correct type for this operation.");
				// Clearing the name leaves only the resolved ID as the reference.
				projectNameStep = null;
			}

			// The entry lookup filters on ProjectID, so it depends on the project having been
			// resolved above; with the project still at -1 no entry can match.
			if (Option == ProcessNowOption.DynamicDataEntry && dynamicDataEntryNameStep != null && !Utility.IsStep(dynamicDataEntryNameStep))
			{
				MFDBValues dbValues = new MFDBValues();
				dbValues.AddString(dynamicDataEntryNameStep, "NAME");
				dynamicDataEntryID = ToDatabase.SelectSingleInt64("SELECT ID FROM MF_SCHEDULED_PROJECT_DYNDATA WHERE NAME=? AND DELETED_BY<0 AND PROJECTID=" + ProjectID.ToString(), dbValues, -1);
				if (dynamicDataEntryID == -1L)
					throw new Exception("The dynamic data entry name is invalid.  Ensure the project is active and that the entry is still part of this project.");
				dynamicDataEntryNameStep = null;
			}
			// Runs only once both IDs are known; its exceptions propagate to the caller.
			if (Option == ProcessNowOption.DynamicDataEntry && projectID >= 0L && dynamicDataEntryID >= 0L)
				IsDynamicDataEntryValid(ToDatabase, ExecuteInfo, projectID, dynamicDataEntryID);
		}
		/// <summary>
		/// Validates that the dynamic data entry is valid.
		/// </summary>
		/// <returns>True if it is valid</returns>
		public static bool IsDynamicDataEntryValid(DBConnection DBConnection, WorkflowExecuteInfo ExecuteInfo, long ProjectID, long DynamicDataEntryID)
		{
			if (ProjectID < 0L)
				throw new Exception("The project id is not valid.");
			if (DynamicDataEntryID < 0L)
				throw new Exception("The dynamic data entry id is not valid.");
			// One source is enough: the master database ID and the query both come from
			// DBConnection when it is given, and from ExecuteInfo otherwise.
			if (DBConnection == null && ExecuteInfo == null)
				throw new Exception("The database connection or the execution information must be specified.");

			string masterDBID = DBConnection == null ? ExecuteInfo.MasterDBID : DBConnection.MasterDBID;
			// Cache key inside the per-database dictionary; project 12 with entry 7 gives "12:7".
			string listID = ProjectID + ":" + DynamicDataEntryID;
			//If we have already validated this, return
			lock (validatedDynamicData)
			if (validatedDynamicData.ContainsKey(masterDBID) == true)
			{
				if (validatedDynamicData[masterDBID].ContainsKey(listID))
				{
					DateTime lastValidated = validatedDynamicData[masterDBID][listID];
					TimeSpan ts = DateTime.Now.Subtract(lastValidated);
					// With revalidateMinutes at 5, an entry validated 3 minutes ago returns at
					// once, while one validated 6 minutes ago is dropped and checked again.
					if (ts.TotalMinutes < revalidateMinutes)
						return true;
					//Remove it, it's old
					validatedDynamicData[masterDBID].Remove(listID);
				}
			}
			else
				validatedDynamicData.Add(masterDBID, new Dictionary<string, DateTime>());

			object projectData = null;
			// Requires an active, undeleted project that is not of type Comparison and an
			// undeleted entry that belongs to it; the entry's DATA column is what comes back.
			string sql = "SELECT MF_SCHEDULED_PROJECT_DYNDATA.DATA FROM MF_SCHEDULED_PROJECT_DYNDATA INNER JOIN MF_SCHEDULED_PROJECT ON MF_SCHEDULED_PROJECT_DYNDATA.PROJECTID=MF_SCHEDULED_PROJECT.ID " +
				" WHERE MF_SCHEDULED_PROJECT.ID=" + ProjectID.ToString() +
				" AND MF_SCHEDULED_PROJECT_DYNDATA.ID=" + DynamicDataEntryID.ToString() +
				" AND MF_SCHEDULED_PROJECT.PROJECTTYPE!=" + Convert.ToInt32(TelleRa.Database.ScheduledProjectType.Comparison).ToString() +
				" AND MF_SCHEDULED_PROJECT.DELETED_BY<0 AND MF_SCHEDULED_PROJECT.STATUS=1 AND MF_SCHEDULED_PROJECT_DYNDATA.DELETED_BY<0";
			// The connection is locked for the duration of the query.
			if (DBConnection != null)
				lock (DBConnection)
					projectData = DBConnection.ExecuteSingleValue(sql, null, true);
			else
				projectData = ExecuteInfo.DatabaseExecuteSingleValue(sql, null, true);

			// Any result other than a byte array is reported as an invalid project or entry.
			if (projectData is byte[])
			{
				TelleRa.DotNet.Authoring.DynamicDataDefinition dynamicData = Authoring.DynamicDataDefinition.LoadFromBytes(DBConnection, (byte[])projectData);
				// Only entries whose refresh schedule is on demand can be used with Process Now.
				if (dynamicData.RefreshSchedule.IsOnDemand == false)
					throw new Exception("This dynamic data entry is not set for on-demand scheduling.  It cannot be used with the Process Now workflow function.");
			}
			else
				throw new Exception("The project or dynamic data entry is not valid.  Verify that the project is active and the dynamic data entry is not deleted.");

			// Only successful checks are cached; a failing entry throws every time it is checked.
			lock (validatedDynamicData)
				validatedDynamicData[masterDBID][listID] = DateTime.Now;

			// Every failure throws, so a call that returns always returns true.
			return true;
		}
		#endregion
		#region Serialization

		public void Serialize(MFSerializer Serializer)
		{
			// Layout: version, option, both IDs, a 0/1 flag byte before each optional name, then
			// the wait flag and the timeout. The constructor below reads the same order.
			Serializer.PushByte((byte)1);	//Version
			Serializer.PushByte((byte)Option);
			Serializer.PushInt64(projectID);
			Serializer.PushInt64(dynamicDataEntryID);
			// The flag byte lets a null name survive the round trip instead of becoming a string.
			if (projectNameStep == null)
				Serializer.PushByte(0);
			else
			{
				Serializer.PushByte(1);
				Serializer.PushString(projectNameStep);
			}
			if (dynamicDataEntryNameStep == null)
				Serializer.PushByte(0);
			else
			{
				Serializer.PushByte(1);
				Serializer.PushString(dynamicDataEntryNameStep);
			}
			Serializer.PushBoolean(waitUntilFinished);
			Serializer.PushInt32(waitTimeoutMinutes);
			return;
		}
		public ProcessNowConfig(MFSerializer Serializer)
		{
			// Assigns the fields directly and bypasses the property setters, so the stored IDs and
			// names are restored exactly as written. The version byte is read but not used.
			byte version = Serializer.GetByte();
			Option = (ProcessNowOption)Serializer.GetByte();
			projectID = Serializer.GetInt64();
			dynamicDataEntryID = Serializer.GetInt64();
			if (Serializer.GetByte() == 1)
				projectNameStep = Serializer.GetString();
			else
				projectNameStep = null;
			if (Serializer.GetByte() == 1)
				dynamicDataEntryNameStep = Serializer.GetString();
			else
				dynamicDataEntryNameStep = null;
			waitUntilFinished = Serializer.GetBoolean();
			// Read as stored, without the 1–480 clamp of WaitTimeoutMinutes.
			waitTimeoutMinutes = Serializer.GetInt32();
			return;
		}

		#endregion
	}
	#endregion
}
