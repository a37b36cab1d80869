/*
 * Holds one authored app in memory: its steps, workflow, screen layout, attributes, notes and an
 * optional encrypted password. It moves the app between the MF_LIBRARY_TASK row, history rows,
 * scheduled project tables, files and byte arrays. Database loads read one row and then build the
 * step and workflow collections. Serialized loads go through the internal serializer constructor,
 * which needs a LibraryTaskSerializationContext and checks the password before reading the
 * attributes. Saves open a transaction and write the task row, then the steps, then the workflow.
 * A static last-good password, honoured for one minute, is shared by every instance so that
 * opening several protected apps does not keep prompting.
 */
using System;
using System.Collections;
using TelleRa.DotNet;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.BackwardCompatibility;
using TelleRa.DotNet.Licensing;

namespace TelleRa.DotNet.Authoring
{
	/// <summary>
	/// Implements MFISerialize so the same object can be written to disk, to bytes or into history,
	/// and read back through the internal constructor that takes a serializer.
	/// </summary>
	public class LibraryTask : MFISerialize, IDisposable
	{
		private LibraryStepCollection	steps;
		private string					name;
		private string					description = "";
		public	long					AuthorID;
		public	bool					Published;
		public	long					TaskVersionNumber;
		private byte[]					screenLayout;
		private TaskAttributes			attributes;
		private long					id;
		private DateTime				createDate;
		private DateTime				lastUpdate;
		private long					createdBy;
		private long					lastUpdatedBy;
		private long					deletedBy;
		private LibraryWorkflowCollection	taskWorkflow;
		/// <summary>
		/// Set by SaveNoTransaction when the stored copy differs from this one; Save(bool) then
		/// adds one to TaskVersionNumber on each call while it is true.
		/// </summary>
		private bool					incrementVersion;
		private DBConnection			dbConnection;
		/// <summary>
		/// True only while the serializer constructor runs with a target task in the context; it
		/// makes deserialization keep the stored id, dates and user ids instead of resetting them.
		/// </summary>
		internal bool					DeserializeExisting;
		/// <summary>
		/// Encrypted password text produced by OldCrypto.Encrypt2; null means the app is not
		/// protected.
		/// </summary>
		private string					password;
		private IRequestPassword		passwordHost;
		/// <summary>
		/// Plain text that last matched the password, so CheckPassword can succeed without calling
		/// the password host again.
		/// </summary>
		private string					lastPassword;
		/// <summary>
		/// While true, CheckPassword returns true at once; it is set around internal serializations
		/// such as history snapshots and version comparison.
		/// </summary>
		private bool					disablePasswordChecking;
		private StepChangeHandler		changeHandler;
		private string					notes = "";
		/// <summary>
		/// Static, so it is shared by all tasks; paired with lastGlobalPasswordUse to give a
		/// one-minute window in which a password typed once opens other apps with the same
		/// password.
		/// </summary>
		private static string			lastGlobalPassword;
		
		/// <summary>
		/// Allows a single subscriber: a second add throws, and remove clears the handler whichever
		/// delegate is passed.
		/// </summary>
		public event StepChangeHandler StepChange
		{
			add
			{
				if (this.changeHandler != null)
				{
					throw new Exception("The Step Change event on the Library Task already has a class listening to it.  This event only allows one listener at a time.");
				}

				this.changeHandler = value;
			}
			remove
			{
				this.changeHandler = null;
			}
		}

		/// <summary>
		/// Authoring is allowed unless the connection's licence reports the NoAuthoringServer
		/// feature.
		/// </summary>
		private bool CanAuthorTasks
		{
			get
			{
				return !this.dbConnection.LicenseInfo.IsFeatureAvailable(SKUS.NoAuthoringServer);
			}
		}

		public LibraryTask(DBConnection DBConnection) : this(DBConnection, null)
		{}

		/// <summary>
		/// Builds an unsaved task (id -1) owned by the connection's current user, with version 1,
		/// the name "New App", no layout, and empty steps and workflow.
		/// </summary>
		public LibraryTask(DBConnection DBConnection, IRequestPassword PasswordHost)
		{
			this.id = -1;
			this.dbConnection = DBConnection;			
		
			bool checkDBLicense = true;
			// A host whose ToString returns this marker turns off the licence check and is not
			// kept as the password host; any other host is kept for later password prompts.
			if (PasswordHost != null && PasswordHost.ToString() == "MFINTERNAL-ALLOWCREATE")
			{
				checkDBLicense = false;
			}
			else
			{
				this.passwordHost = PasswordHost;
			}

			// Client databases skip the licence check here, but the loading constructor below does
			// not skip it.
			if (checkDBLicense && !this.dbConnection.IsClientDatabase && !this.CanAuthorTasks)
			{
				throw new MFException(MFErrors.FeatureUnavailable);
			}

			this.createdBy				= this.dbConnection.UserID;
			// -1 in the user-id fields means no user has updated or deleted the task.
			this.lastUpdatedBy			= -1;
			this.deletedBy				= -1;
			this.TaskVersionNumber		= 1;
			this.AuthorID				= this.dbConnection.UserID;

			this.name					= "New App";
			this.screenLayout			= null;
			this.attributes				= new TaskAttributes(this);

			this.steps					= new LibraryStepCollection(this.dbConnection, this);
			this.taskWorkflow			= new LibraryWorkflowCollection(this.dbConnection, this);
		}

		public LibraryTask(DBConnection DBConnection, long LibraryTaskID) : this(DBConnection, LibraryTaskID, null)
		{}

		/// <summary>
		/// Loads an existing task row by id and throws InvalidItemInstance when no undeleted row
		/// (DELETED_BY&lt;0) has that id.
		/// </summary>
		public LibraryTask(DBConnection DBConnection, long LibraryTaskID, IRequestPassword PasswordHost)
		{
			this.dbConnection = DBConnection;
			if (!this.CanAuthorTasks)
			{
				throw new MFException(MFErrors.FeatureUnavailable);
			}
			
			this.passwordHost			= PasswordHost;

			MFDBReader					reader = null;
			byte[]						bAttributes = null;

			try 
			{
				MFDBValues	values = new MFDBValues();
				values.AddInt64(LibraryTaskID);
				reader = this.dbConnection.ExecuteReader("SELECT * FROM MF_LIBRARY_TASK WHERE DELETED_BY<0 AND ID=?", values);
				if (!reader.Read())
				{
					throw new MFException(MFErrors.InvalidItemInstance);
				}

				this.id				= reader.GetInt64Value("id");
				this.name			= reader.GetStringValue("name");
				this.description	= reader.GetStringValue("description");
				if (this.description == null)
				{
					this.description = "";
				}
				this.AuthorID		= reader.GetInt64Value("author");
				this.Published		= reader.GetBooleanValue("published");
				// A null create date becomes the current time; a null last update becomes
				// Utility.NullDate, which callers can test with Utility.IsNullDate.
				if (reader.IsNull("create_date"))
				{
					this.createDate		= DateTime.Now;
				}
				else
				{
					this.createDate		= reader.GetDateTimeValue("create_date").ToLocalTime();
				}

				if (reader.IsNull("last_update"))
				{
					this.lastUpdate		= Utility.NullDate;
				}
				else
				{
					this.lastUpdate		= reader.GetDateTimeValue("last_update").ToLocalTime();
				}

				this.createdBy				= reader.GetInt64Value("created_by");
				this.lastUpdatedBy			= reader.GetInt64Value("last_updated_by");
				this.deletedBy				= reader.GetInt64Value("deleted_by");
				this.TaskVersionNumber		= reader.GetInt64Value("taskversionnumber");
				this.screenLayout			= reader.GetByteArrayValue("screenlayout");
				// An empty layout is treated as no layout, the same rule that the ScreenLayout
				// setter applies.
				if (this.screenLayout != null && this.screenLayout.Length == 0)
				{
					this.screenLayout = null;
				}
				if (!reader.IsNull("attributes"))
				{
					bAttributes				= reader.GetByteArrayValue("attributes");
				}

				if (reader.IsNull("notes"))
				{
					this.notes = "";
				}
				else
				{
					this.notes = reader.GetStringValue("notes");
				}
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}

			// Save(bool) writes the bytes 102, 80, 102 ('f', 'P', 'f') ahead of the encrypted
			// password and the real layout when a password is set. Here the three marker bytes are
			// skipped and the layout field is replaced by the inner bytes.
			if (this.screenLayout != null && this.screenLayout.Length > 3 && 
				this.screenLayout[0] == 'f' && this.screenLayout[1] == 'P' && this.screenLayout[2] == 'f')
			{
				// Password-prefixed screenlayout
				try
				{
					MFSerializer	mfs = new MFSerializer(this.screenLayout, false);

					mfs.GetByte();
					mfs.GetByte();
					mfs.GetByte();

					this.password = mfs.GetString();
					this.screenLayout = mfs.GetBytes();
					if (this.screenLayout != null && this.screenLayout.Length == 0)
					{
						this.screenLayout = null;
					}
				}
				catch
				{}
			}

			this.steps					= new LibraryStepCollection(this.dbConnection, this);
			this.taskWorkflow			= new LibraryWorkflowCollection(this.dbConnection, this);

			// A null attributes column gives default attributes; otherwise the stored bytes are
			// deserialized with this task registered as context.
			if (bAttributes == null)
			{
				this.attributes = new TaskAttributes(this);
			}
			else
			{
				MFSerializer	ser = new MFSerializer(bAttributes, false);
				// Attribute blobs that begin with a header of 6, 'M', 'F', 'S' carry a string and
				// an int before the object, and these are read and discarded.
				if (bAttributes.Length > 6 && bAttributes[0] == 6 && bAttributes[1] == 'M' && bAttributes[2] == 'F' &&
					bAttributes[3] == 'S')
				{
					ser.GetString();
					ser.GetInt32();
				}
				
				ser.AddContext("LIBRARYTASK", this);
				this.attributes = ser.GetObject<TaskAttributes>();
				ser.Close();
			}
		}

		/// <summary>
		/// Returns true when an undeleted task other than IgnoreTaskID has exactly this name.
		/// DuplicateID is written only when the query yields a long, and is otherwise left as the
		/// caller passed it.
		/// </summary>
		public static bool FindDuplicateTask(DBConnection DBConnection, long IgnoreTaskID, string TaskName, ref long DuplicateID)
		{
			MFDBValues						values = new MFDBValues();
			values.AddInt64(IgnoreTaskID);
			values.AddString(TaskName);
			object							obj = DBConnection.ExecuteSingleValue("SELECT ID FROM MF_LIBRARY_TASK WHERE DELETED_BY<0 AND ID!=? AND NAME=?", values, true);
			if (obj is long)
			{
				DuplicateID = Convert.ToInt64(obj);
			}

			return (obj is long && Convert.ToInt64(obj) >= 0);
		}

		/// <summary>
		/// Writes the task to a file through Serialize. Because Serialize checks the password after
		/// pushing every field, a protected app with no verified password makes this throw.
		/// </summary>
		public void SaveToDisk(string FileName)
		{
			if (!this.CanAuthorTasks)
			{
				throw new MFException(MFErrors.FeatureUnavailable);
			}

			MFSerializer		serializer = null;
			try
			{
				// The customer key on the attributes is refreshed from the connection before
				// serializing, as in SaveToBytes and Save(bool).
				this.attributes.UpdateCustomerKey(this.dbConnection);
				serializer = new MFSerializer(FileName, true, false);
				
				serializer.PushObject<LibraryTask>(this);
			}
			finally
			{
				if (serializer != null)
				{
					serializer.Close();
				}
			}
		}

		/// <summary>
		/// Unlike SaveToDisk this has no licence check; the password check in Serialize still
		/// applies unless disablePasswordChecking is set.
		/// </summary>
		public byte[] SaveToBytes()
		{
			this.attributes.UpdateCustomerKey(this.dbConnection);
			return MFSerializer.Serialize(this);
		}

		/// <summary>
		/// Inserts a snapshot of the current state into MF_LIBRARY_TASK_HISTORY and returns the id
		/// that Insert gives back. Only existing tasks on a server database can do this.
		/// </summary>
		public long SaveToHistory(string UserComment)
		{
			if (this.dbConnection == null)
			{
				throw new MFException(MFErrors.InvalidDatabaseConnection);
			}

			if (this.dbConnection.IsClientDatabase)
			{
				throw new MFException(MFErrors.InvalidOperation, "Task history can only be saved to a server database.");
			}

			if (this.IsNew)
			{
				throw new MFException(MFErrors.InvalidOperationOnNewItem);
			}

			MFDBValues				values = new MFDBValues();
			values.AddInt64(this.id, "TaskID");
			values.AddInt64(this.TaskVersionNumber, "TaskVersionNumber");
			values.AddString(this.name, "Name");
			// The comment defaults to the description and is cut to 255 characters; for example, a
			// null UserComment with a 300-character description stores its first 255 characters.
			string					userComment = this.description;
			if (UserComment != null)
			{
				userComment = UserComment;
			}
			
			if (userComment.Length > 255)
			{
				userComment = userComment.Substring(0, 255);
			}

			values.AddString(userComment, "UserComment");
			// The snapshot is taken with password checking off so that history can be written for
			// a protected app without prompting; the finally block turns it back on even when
			// serializing fails.
			this.disablePasswordChecking = true;
			try
			{
				values.AddByteArray(this.SaveToBytes(), "TaskData");
			}
			finally
			{
				this.disablePasswordChecking = false;
			}
			
			return this.dbConnection.Insert("MF_LIBRARY_TASK_HISTORY", values);
		}

		/// <summary>
		/// The snapshot is loaded without an original task, so the context's target is null and the
		/// result comes back as a new task with id -1.
		/// </summary>
		public static LibraryTask RetrieveFromHistory(DBConnection DBConnection, long TaskHistoryID, IRequestPassword PasswordRequestHost)
		{
			MFDBValues			values = new MFDBValues();
			values.AddInt64(TaskHistoryID);
			object				obj = DBConnection.ExecuteSingleValue("SELECT TASKDATA FROM MF_LIBRARY_TASK_HISTORY WHERE ID=?", values, false);
			if (obj is byte[])
			{
				return LibraryTask.LoadFromBytes((byte[])obj, DBConnection, PasswordRequestHost);
			}
			else
			{
				throw new MFException(MFErrors.DatabaseException, "Task data missing for specified task history entry.");
			}
		}

		/// <summary>
		/// Restores a history snapshot over the live task it came from. The current task is loaded
		/// first, and the snapshot is deserialized with it as the target so that the stored id,
		/// dates and author are kept.
		/// </summary>
		public static LibraryTask RollbackFromHistory(DBConnection DBConnection, long TaskHistoryID, 
			IRequestPassword PasswordRequestHost, string RollbackComment)
		{
			MFDBValues		values = new MFDBValues();
			values.AddInt64(TaskHistoryID);
			long			taskID = DBConnection.SelectSingleInt64("SELECT TASKID FROM MF_LIBRARY_TASK_HISTORY WHERE ID=?",
				values, -1);
			if (taskID == -1)
			{
				throw new MFException(MFErrors.InvalidOperation, 
					"A rolled back version of the app cannot be created because the original app id cannot be retrieved from the app history.");
			}

			LibraryTask		oldTask = new LibraryTask(DBConnection, taskID, PasswordRequestHost);

			// Reuses the same parameter list, since this query also takes only the history id.
			byte[]			taskData = (byte[])DBConnection.ExecuteSingleValue("SELECT TASKDATA FROM MF_LIBRARY_TASK_HISTORY WHERE ID=?", values, false);
			LibraryTask		newTask = LibraryTask.LoadFromBytes(taskData, DBConnection, PasswordRequestHost, oldTask);
			newTask.passwordHost = PasswordRequestHost;

			DBConnection.BeginTransaction();
			try
			{
				// Since the task that was loaded off the disk is using the same task id as the original, you have to delete
				// the collections to save it to history...otherwise if the step is newer than the original step there may be
				// a primary key collision.
				for (int i = 0; i < oldTask.steps.Count; i++)
				{
					oldTask.steps[i].Delete();
				}

				for (int i = 0; i < oldTask.taskWorkflow.Count; i++)
				{
					oldTask.taskWorkflow[i].Delete();
				}

				// Validates rows, saves steps and workflow, and does not auto-increment, so the
				// version number stored in the snapshot is written as is.
				newTask.SaveNoTransaction(true, true, false);
				DBConnection.CommitTransaction();
			}
			catch
			{
				DBConnection.RollbackTransaction();
				throw;
			}

			// The optional history entry is written after the commit, as its own insert.
			if (RollbackComment != null)
			{
				newTask.SaveToHistory(RollbackComment);
			}

			return newTask;
		}

		/// <summary>
		/// Overwrites an existing undeleted task with this object's content: the target's steps and
		/// workflow are deleted, this object takes over its id, and all of it is saved in one
		/// transaction.
		/// </summary>
		public void Replace(long TaskID, string HistoryComment)
		{
			MFDBValues			values = new MFDBValues();
			values.AddInt64(TaskID);			
			if (this.dbConnection.SelectSingleInt64("SELECT ID FROM MF_LIBRARY_TASK WHERE DELETED_BY<0 AND ID=?", values, -1) == -1)
			{
				throw new Exception("The task id specified to replace is not valid.");
			}
			
			LibraryTask			task = new LibraryTask(this.dbConnection, TaskID, this.passwordHost);			

			this.dbConnection.BeginTransaction();
			try
			{
				for (int i = 0; i < task.steps.Count; i++)
				{
					task.steps[i].Delete();
				}

				for (int i = 0; i < task.taskWorkflow.Count; i++)
				{
					task.taskWorkflow[i].Delete();
				}

				this.id = TaskID;
				this.SaveNoTransaction(true, true, false);
				this.dbConnection.CommitTransaction();

				// Without a comment the history entry records the version that was replaced; for
				// example, replacing version 3 stores "Replaced version 3".
				this.SaveToHistory(HistoryComment == null ? "Replaced version " + task.TaskVersionNumber.ToString() : HistoryComment);
			}
			catch
			{
				//Roll back the transaction.
				this.dbConnection.RollbackTransaction();
				throw;
			}
		}

		/// <summary>
		/// Reads a task from a file for the given connected database. The result is always a new
		/// task (id -1), because the context carries no original task.
		/// </summary>
		public static LibraryTask LoadFromDisk(string FileName, DBConnection TargetDBConnection, IRequestPassword PasswordHost)
		{
			if (TargetDBConnection == null || !TargetDBConnection.Connected)
			{
				throw new MFException(MFErrors.InvalidDatabaseConnection);
			}

			// Try to see if there is a version prefix for backward compatibility.
			bool		hasVersionPrefix = false;
			if (System.IO.File.Exists(FileName))
			{
				System.IO.FileInfo		fi = new System.IO.FileInfo(FileName);
				// Only the first six bytes are peeked at; a file that begins with 6, 'M', 'F'
				// carries a version header that must be skipped before the task object.
				if (fi.Length > 6)
				{
					byte[]		bytes = new byte[6];
					System.IO.FileStream		fs = null;
					try
					{
						fs = fi.OpenRead();
						fs.Read(bytes, 0, 6);
					}
					finally
					{
						fs.Close();
					}

					if (bytes[0] == 6 && bytes[1] == 'M' && bytes[2] == 'F')
					{
						hasVersionPrefix = true;
					}
				}
			}

			MFSerializer	serializer = new MFSerializer(FileName, false, false);
			try
			{
				
				serializer.AddContext("LIBRARYTASKSERIALIZATIONCONTEXT", new LibraryTaskSerializationContext(null, TargetDBConnection, PasswordHost));

				// Nothing to do with a version prefix except supress it.
				if (hasVersionPrefix)
				{
					// The header is read as string, int, string, byte, string, and all five values
					// are discarded.
					serializer.GetString();
					serializer.GetInt32();
					serializer.GetString();
					serializer.GetByte();
					serializer.GetString();
				}

				return serializer.GetObject<LibraryTask>();
			}
			finally
			{
				serializer.Close();
			}
		}

		/// <summary>
		/// Byte-array form of LoadFromDisk, using the same header test. Passing OriginalTask makes
		/// the deserialized copy keep the stored id, dates and author instead of becoming new.
		/// </summary>
		public static LibraryTask LoadFromBytes(byte[] SerializedLibraryTask, DBConnection TargetDBConnection, IRequestPassword PasswordHost, LibraryTask OriginalTask = null)
		{
			if (TargetDBConnection == null || !TargetDBConnection.Connected)
			{
				throw new MFException(MFErrors.InvalidDatabaseConnection);
			}

			MFSerializer	ser = new MFSerializer(SerializedLibraryTask, false);

			try
			{
				// If it has a version header, just supress it.
				if (SerializedLibraryTask.Length > 6 && SerializedLibraryTask[0] == 6 && SerializedLibraryTask[1] == 'M' &&
					SerializedLibraryTask[2] == 'F')
				{
					ser.GetString();
					ser.GetInt32();
					ser.GetString();
					ser.GetByte();
					ser.GetString();
				}

				ser.AddContext("LIBRARYTASKSERIALIZATIONCONTEXT", new LibraryTaskSerializationContext(OriginalTask, TargetDBConnection, PasswordHost));
				
				return ser.GetObject<LibraryTask>();
			}
			finally
			{
				ser.Close();
			}
		}

		/// <summary>
		/// Does not check the connection and does not skip a version header, so the bytes must
		/// begin directly with the task's own format number read by the serializer constructor.
		/// </summary>
		public static LibraryTask LoadFromBytes(byte[] LibraryTaskData, DBConnection conn)
		{
			MFSerializer ms = new MFSerializer(LibraryTaskData, false);
			ms.AddContext("LIBRARYTASKSERIALIZATIONCONTEXT", new LibraryTaskSerializationContext(null, conn, null));
			LibraryTask lt = new LibraryTask(ms);
			ms.Close();
			return lt;
		}
		
		/// <summary>
		/// File form of the overload above, with the same lack of header skipping and connection
		/// check.
		/// </summary>
		public static LibraryTask LoadFromDisk(string FileName, DBConnection conn)
		{
			MFSerializer ms = new MFSerializer(FileName, false, false);
			ms.AddContext("LIBRARYTASKSERIALIZATIONCONTEXT", new LibraryTaskSerializationContext(null, conn, null));
			LibraryTask lt = new LibraryTask(ms);
			ms.Close();
			return lt;
		}

		/// <summary>
		/// Deserializes with password checks suppressed through the context, then copies the
		/// original's remembered password. It keeps the higher of the two version numbers; for
		/// example, an original at 7 restoring bytes at 5 yields 7.
		/// </summary>
		public static LibraryTask RestoreFromBytes(byte[] SerializedLibraryTask, LibraryTask OriginalTask)
		{
			LibraryTaskSerializationContext		ctxt = new LibraryTaskSerializationContext(OriginalTask, null, null);
			ctxt.SupressPasswordCheck = true;
			MFSerializer ms = new MFSerializer(SerializedLibraryTask, false);
			ms.AddContext("LIBRARYTASKSERIALIZATIONCONTEXT", ctxt);
			LibraryTask lt = ms.GetObject<LibraryTask>();
			lt.lastPassword = ctxt.TargetTask.lastPassword;
			if (ctxt.TargetTask.TaskVersionNumber > lt.TaskVersionNumber)
			{
				lt.TaskVersionNumber = ctxt.TargetTask.TaskVersionNumber;
			}

			return lt;
		}

		/// <summary>
		/// Default save: no row check, and steps and workflow are included in one transaction.
		/// </summary>
		public void Save()
		{
			this.Save(false, true);
		}

		/// <summary>
		/// Writes only the task row, not steps or workflow, and runs outside any transaction of its
		/// own.
		/// </summary>
		public void Save(bool ValidateRecord)
		{
			MFDBValues		values = new MFDBValues();
			
			values.AddString(this.name, "NAME");
			values.AddString(this.description, "DESCRIPTION");
			values.AddInt64(this.AuthorID, "AUTHOR");
			values.AddBoolean(this.Published, "PUBLISHED");
			if (this.incrementVersion)
			{
				++this.TaskVersionNumber;
			}
			values.AddInt64(this.TaskVersionNumber, "TASKVERSIONNUMBER");
			
			// With a password set, the stored layout column is the marker bytes, the encrypted
			// password and then the layout, which is the format that the loading constructor
			// unpacks.
			if (this.password != null)
			{
				// Version 5 format with the password stored ahead of the screen layout
				MFSerializer	mfs = new MFSerializer(false);
				mfs.PushByte((byte)102);
				mfs.PushByte((byte)80);
				mfs.PushByte((byte)102);
				
				mfs.PushString(this.password);
				mfs.PushBytes(this.screenLayout);
				byte[]	sl = mfs.Close();
				values.AddByteArray(sl, "SCREENLAYOUT");
			}
			else
			{
				values.AddByteArray(this.screenLayout, "SCREENLAYOUT");
			}
				
			this.attributes.UpdateCustomerKey(this.dbConnection);
			values.AddByteArray(MFSerializer.Serialize(this.attributes), "ATTRIBUTES");
			values.AddString(this.notes, "NOTES", true);
			
			bool			recordExists;
			if (this.IsNew)
			{
				recordExists = false;
			}
			else
			{
				recordExists = true;
			}

			// With ValidateRecord, an existing id whose row is missing is inserted again with that
			// explicit ID. For example, id 42 with no row gives an insert with ID 42, while a new
			// task (id -1) is inserted and takes the generated id.
			if (ValidateRecord && !this.IsNew)
			{
				recordExists = this.dbConnection.IsRecordInDatabase("MF_LIBRARY_TASK", this.ID);
			}
			
			if (!recordExists)
			{
				if (!this.IsNew)
				{
					values.AddInt64(this.ID, "ID");
				}

				this.id = this.dbConnection.Insert("MF_LIBRARY_TASK", values);
			}
			else
			{
				this.dbConnection.Update("MF_LIBRARY_TASK", values, this.ID);
			}
		}

		/// <summary>
		/// Deploys the app into a project as a new MF_SCHEDULED_TASK row and returns that row's id.
		/// Steps and workflow are copied under the new id in the same transaction.
		/// </summary>
		public long SaveToProject(long ProjectID, bool CreateHistoryRecord)
		{
			// Layouts are generated first when the task has none, before anything is written.
			if (this.screenLayout == null || this.screenLayout.Length == 0)
			{
				AuthoringUtility.CreateScreenLayouts(this);
			}
			
			MFDBValues			values = new MFDBValues();
			values.AddInt64(ProjectID);
			object				obj = this.dbConnection.ExecuteSingleValue("SELECT NAME FROM MF_SCHEDULED_PROJECT WHERE DELETED_BY<0 AND ID=?", values, true);
			// A missing or deleted project still works and is labelled "(Unknown Project)" in the
			// history comment.
			string				projectName = (obj is string ? obj.ToString() : "(Unknown Project)");
                              
			this.dbConnection.BeginTransaction();
			try
			{
				// Step names must be unique within the app; the first repeated name aborts the
				// transaction before any insert.
				Hashtable		names = new Hashtable();
				
				for (int i = 0; i < this.steps.Count; i++)
				{
					if (names.Contains(this.steps[i].StepName))
					{
						throw new Exception("The app cannot be added to a project because there are duplicate step names.  Please open the app from the library and correct the step names.");
					}								
					
					names.Add(this.steps[i].StepName, null);
				}

				values = new MFDBValues();
				values.AddString(this.name, "NAME");
				values.AddString(this.description, "DESCRIPTION");
				values.AddByteArray(this.screenLayout, "SCREENLAYOUT");
				// The deployed attributes are a deploy clone serialized to bytes, not the library
				// task's own attribute object.
				values.AddByteArray(this.attributes.CloneForDeploy(this.dbConnection).SaveToBytes(), "ATTRIBUTES");

				values.AddInt64(ProjectID, "PROJECTID");
				values.AddInt64(this.ID, "LIBRARYTASKID");
				// Records which library task and version the scheduled copy came from.
				values.AddInt64(this.TaskVersionNumber, "LIBRARYTASKVERSION");
				
				if (CreateHistoryRecord)
				{
					this.SaveToHistory("App added to project \"" + projectName + "\" (ID " + ProjectID.ToString() + ")");
				}

				long			newTaskID = this.dbConnection.Insert("MF_SCHEDULED_TASK", values);
				
				for (int i = 0; i < this.steps.Count; i++)
				{
					this.steps[i].SaveToScheduledTask(newTaskID);
				}
					
				for (int i = 0; i < this.taskWorkflow.Count; i++)
				{
					this.taskWorkflow[i].SaveToScheduledTask(newTaskID);
				}

				this.dbConnection.CommitTransaction();
				
				return newTaskID;
			}
			catch
			{
				this.dbConnection.RollbackTransaction();
				throw;
			}
		}

		/// <summary>
		/// Saves the library task to the database.  In an atomic operation it saves the task data,
		/// the library task step data (if IncludeAll is true) and the library workflow (if IncludeAll is true).
		/// </summary>
		/// <param name="ValidateRecord">If true, checks whether the row exists in the database before choosing
		/// between update and insert.</param>
		/// <param name="IncludeAll">If true saves all task steps and workflow along with this object, else those other
		/// managed collections are not cascaded to this object in the database.</param>
		public void Save(bool ValidateRecord, bool IncludeAll)
		{
			// Wraps SaveNoTransaction with AutoIncrementVersion true, so a saved change bumps the
			// version once and an unchanged save leaves it alone.
			this.dbConnection.BeginTransaction();
			try
			{
				this.SaveNoTransaction(ValidateRecord, IncludeAll, true);

				this.dbConnection.CommitTransaction();
			}
			catch (Exception ex)
			{
				//Roll back the transaction.
				this.dbConnection.RollbackTransaction();
				throw ex;
			}
		}

		/// <summary>
		/// Used by Save, Replace and RollbackFromHistory, which manage the transaction around it.
		/// </summary>
		internal void SaveNoTransaction(bool ValidateRecord, bool IncludeAll, bool AutoIncrementVersion)
		{
			// Reloads the stored copy, serializes it with password checks off, serializes this
			// object, and compares the bytes. For example, unchanged content gives equal bytes and
			// no increment, while a renamed task at version 3 is saved as 4.
			if (this.ID > -1 && AutoIncrementVersion)
			{
				LibraryTask			t = new LibraryTask(this.dbConnection, this.ID, this.passwordHost);
				t.disablePasswordChecking = true;
				byte[]				compareToMe = t.SaveToBytes();
				t.disablePasswordChecking = false;
				byte[]				bCurrent = this.SaveToBytes();			
				
				this.incrementVersion = !Utility.BytesEqual(bCurrent, compareToMe);
			}

			this.Save(ValidateRecord);

			if (IncludeAll)
			{
				// Save in order of foreign keys.			
				this.steps.SaveNoTransaction(ValidateRecord, IncludeAll);
				this.taskWorkflow.Save(ValidateRecord);
			}
		}

		/// <summary>
		/// Delete the task.  This will also delete all referenced Library Steps and Library Workflow Steps.
		/// </summary>
		public void Delete()
		{
			if (this.IsNew)
			{
				throw new MFException(MFErrors.InvalidOperationOnNewItem);
			}

			this.dbConnection.BeginTransaction();
			try
			{
				this.dbConnection.Delete("MF_LIBRARY_TASK", id);

				for (int i = 0; i < this.steps.Count; i++)
				{
					this.steps[i].Delete();
				}

				for (int i = 0; i < this.taskWorkflow.Count; i++)
				{
					this.taskWorkflow[i].Delete();
				}

				this.dbConnection.CommitTransaction();
				this.MakeNew();
			}
			catch (Exception ex)
			{
				//Roll back the transaction.
				this.dbConnection.RollbackTransaction();
				throw ex;
			}
		}
				
		/// <summary>
		/// Makes this Library Task ready for saving as a brand new record.
		/// </summary>
		public void MakeNew()
		{
			this.id = -1;
			this.createDate = DateTime.Now;
			this.createdBy = this.dbConnection.UserID;

			for (int i = 0; i < this.steps.Count; i++)
			{
				this.steps[i].MakeNew();
			}

			for (int i = 0; i < this.taskWorkflow.Count; i++)
			{
				this.taskWorkflow[i].MakeNew();
			}

			this.TaskVersionNumber = 1;
		}

		/// <summary>
		/// A null or empty password removes protection; otherwise the encrypted form is stored and
		/// the plain text is remembered so that this object passes later checks without a prompt.
		/// </summary>
		public void SetPassword(string Password)
		{
			// Lets us store the last value that was used to decrypt, so that if someone calls decrypt on it later, the passwordHost
			// won't have to be called back, which is especially bad in DB viewer with modal diaogs and no password host.
			this.lastPassword = null;

			if (Password == null || Password.Length == 0)
			{
				this.password = null;
			}
			else
			{
				this.password = OldCrypto.Encrypt2(Password);
				this.lastPassword = Password;
			}
		}

		public TaskAttributes Attributes
		{
			get 
			{
				return this.attributes;
			}
		}

		public long ID
		{
			get
			{
				return this.id;
			}
		}

		/// <summary>
		/// Returns Name.
		/// </summary>
		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// Both accessors map null to an empty string, so Notes never returns null.
		/// </summary>
		public string Notes
		{
			get { if (notes == null) notes = ""; return notes; }
			set { if (value == null) notes = ""; else notes = value; }
		}

		/// <summary>
		/// The setter rejects null or blank names, trims the value and cuts it to 80 characters;
		/// for example, "  Survey  " becomes "Survey". The serializer constructor assigns through
		/// this setter, so a blank stored name makes loading throw.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
			
			set
			{
				if (value == null || value.Trim().Length == 0)
				{
					throw new Exception("An app's name cannot be null or blank.");
				}

				this.name = value.Trim();

				if (this.name.Length > 80)
				{
					this.name = this.name.Substring(0, 80);
				}
			}
		}

		/// <summary>
		/// Null becomes an empty string and longer text is cut to 255 characters.
		/// </summary>
		public string Description
		{
			get
			{
				return this.description;
			}
			
			set
			{
				this.description = value;
				if (this.description == null)
				{
					this.description = "";
				}

				if (this.description.Length > 255)
				{
					this.description = this.description.Substring(0, 255);
				}
			}
		}

		public DBConnection DBConnection
		{
			get
			{
				return this.dbConnection;
			}
		}

		public LibraryStepCollection LibrarySteps
		{
			get
			{
				return this.steps;
			}
		}

		/// <summary>
		/// An empty array is stored as null, so a null layout is the only representation of "no
		/// layout".
		/// </summary>
		public byte[] ScreenLayout
		{
			get
			{
				return this.screenLayout;
			}
	
			set
			{
				this.screenLayout = value;
				if (this.screenLayout != null && this.screenLayout.Length == 0)
				{
					this.screenLayout = null;
				}
			}
		}

		/// <summary>
		/// The first layout byte selects where the flags are read: with 4, a 1 in byte 7 or byte 8
		/// means true; with 5 or more, byte 3 must equal 1. Any other first byte gives false.
		/// </summary>
		public bool HasWebLayouts
		{
			get
			{
				if (this.screenLayout == null)
				{
					return false;
				}

				if (this.screenLayout[0] == 4)
				{
					if (this.screenLayout[7] == 1 || this.screenLayout[8] == 1)
					{
						return true;
					}
				}
				else if (this.screenLayout[0] >= 5)
				{
					return (this.screenLayout[3] == 1);
				}
				
				return false;
			}
		}

		public bool IsPasswordProtected
		{
			get
			{
				return (this.password != null);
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
		
		/// <summary>
		/// Any negative id counts as new; the constructors and MakeNew use -1.
		/// </summary>
		public bool IsNew
		{
			get
			{
				return (this.ID < 0);
			}
		}

		public LibraryWorkflowCollection Workflow
		{
			get
			{
				return this.taskWorkflow;
			}
		}

		/// <summary>
		/// Called by steps to report a change; it does nothing when no one has subscribed to
		/// StepChange.
		/// </summary>
		internal void OnStepChange(LibraryStepChange ChangeType, LibraryStep ChangedStep, object OldData)
		{
			if (this.changeHandler != null)
			{
				this.changeHandler(ChangeType, ChangedStep, OldData);
			}
		}
		
		/// <summary>
		/// Checks against the task's own password host only, with no serialization context.
		/// </summary>
		public bool CheckPassword(ref bool Canceled)
		{
			return this.CheckPassword(null, ref Canceled);
		}

		/// <summary>
		/// Time when lastGlobalPassword was last entered through a host; it is not refreshed when
		/// the cached password is reused, so the one-minute window counts from that entry.
		/// </summary>
		private static DateTime lastGlobalPasswordUse = Utility.NullDate;

		/// <summary>
		/// Tries these in order: no password or checking disabled; the task's remembered password;
		/// the shared password if it is under a minute old; suppression by the context; and finally
		/// the host, from the context or else the task's own. For example, a password entered at
		/// 10:00:00 opens another app with the same password at 10:00:40, but at 10:01:05 the
		/// shared value is cleared and the host is asked.
		/// </summary>
		private bool CheckPassword(LibraryTaskSerializationContext Context, ref bool Canceled)
		{
			if (this.password == null || this.disablePasswordChecking)
			{
				return true;
			}

			if (LibraryTask.lastGlobalPassword != null)
			{
				if (Utility.IsNullDate(LibraryTask.lastGlobalPasswordUse) || 
					DateTime.Now.Subtract(LibraryTask.lastGlobalPasswordUse).TotalMinutes >= 1)
				{
					LibraryTask.lastGlobalPasswordUse = Utility.NullDate;
					LibraryTask.lastGlobalPassword = null;
				}
			}

			if (this.lastPassword == OldCrypto.Decrypt2(this.password))
			{
				return true;
			}

			if (LibraryTask.lastGlobalPassword != null && OldCrypto.Decrypt2(this.password) == LibraryTask.lastGlobalPassword)
			{
				this.lastPassword = LibraryTask.lastGlobalPassword;
				return true;
			}

			// From here on, the shared password is dropped so that a stale or mismatched value is
			// not tried again.
			LibraryTask.lastGlobalPassword = null;
			LibraryTask.lastGlobalPasswordUse = Utility.NullDate;

			IRequestPassword		pwHost = null;

			if (Context != null)
			{
				if (Context.SupressPasswordCheck)
				{
					return true;
				}

				pwHost = Context.PasswordHost;
			}
			
			if (pwHost == null && this.passwordHost != null)
			{
				pwHost = this.passwordHost;
			}

			// A protected app with no host throws InsufficientPermission rather than returning
			// false.
			if (pwHost == null)
			{
				throw new MFException(MFErrors.InsufficientPermission, "This app is password protected and no host was provided to verify the password.");
			}

			bool				retry = false;
			// Up to three prompts. A null answer sets Canceled and returns false. A wrong answer
			// returns false unless the host set retry. An exception from the host is swallowed and
			// uses up one attempt.
			for (int i = 0; i < 3; i++)
			{
				// Prevent recursive serialization...this serialization was caused by the password host wanting to serialize this object.
				LibraryStepCollection			steps = this.steps;
				LibraryWorkflowCollection		wf = this.taskWorkflow;
				byte[]							sl = this.screenLayout;

				this.steps = null;
				this.taskWorkflow = null;
				this.screenLayout = null;

				try
				{
					string				pw = pwHost.RequestPassword(this, ref retry);

					if (pw == null)
					{
						Canceled = true;
						return false;
					}

					if (pw == OldCrypto.Decrypt2(this.password))
					{
						// A correct answer is remembered on this task and also shared, with the
						// current time, for other tasks.
						this.lastPassword = pw;
						LibraryTask.lastGlobalPasswordUse = DateTime.Now;
						LibraryTask.lastGlobalPassword = pw;

						return true;
					}
					else if (!retry)
					{
						return false;
					}
				}
				catch
				{}
				finally
				{
					// The detached collections and layout are put back whatever the prompt did.
					this.steps = steps;
					this.taskWorkflow = wf;
					this.screenLayout = sl;
				}
			}

			return false;
		}

		#region IMFSerialize Members

		/// <summary>
		/// Serializes the LibraryTask to a TelleRa.Serialization.MFSerialize object.
		/// The LibraryTaskSerializationContext object on the serializer can change the behavior
		/// of this routine. This is done to support serialization in limited scenarios.
		/// </summary>
		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushInt32(10);
			
			Serializer.PushString(this.Name);
			Serializer.PushString(this.description);
			Serializer.PushInt64(this.AuthorID);
			Serializer.PushBoolean(this.Published);
			Serializer.PushInt64(this.TaskVersionNumber);
			Serializer.PushBoolean(this.screenLayout != null);
			if (this.screenLayout != null)
			{
				Serializer.PushBytes(this.screenLayout);
			}
			
			Serializer.PushInt64(this.id);
			Serializer.PushDate(this.createDate);
			Serializer.PushDate(this.lastUpdate);
			Serializer.PushInt64(this.createdBy);
			Serializer.PushInt64(this.lastUpdatedBy);
			Serializer.PushInt64(this.deletedBy);

			Serializer.PushObject<LibraryStepCollection>(this.steps);
			Serializer.PushObject<LibraryWorkflowCollection>(this.taskWorkflow);
			// A flag precedes the password, which is written in its encrypted form and only when
			// one is set.
			Serializer.PushBoolean(this.password != null);
			if (this.password != null)
			{
				Serializer.PushString(this.password);
			}
			
			Serializer.PushObject<TaskAttributes>(this.attributes);
			Serializer.PushString(this.notes);

			// The password is checked after every field has been pushed; a failed check throws,
			// and the context can suppress the prompt.
			LibraryTaskSerializationContext ctxt = Serializer.HasContext("LIBRARYTASKSERIALIZATIONCONTEXT") ? (LibraryTaskSerializationContext)Serializer.GetContext("LIBRARYTASKSERIALIZATIONCONTEXT") : null;
			bool		c = false;
			if (!this.CheckPassword(ctxt, ref c))
			{
				throw new MFException(MFErrors.InsufficientPermission, "This app is password protected.  It cannot be saved until a valid password is given.");
			}
		}

		/// <summary>
		/// Rebuilds a task from a stream and needs a LibraryTaskSerializationContext, which
		/// supplies the connection, the password host and an optional target task whose identity is
		/// kept.
		/// </summary>
		internal LibraryTask(MFSerializer Serializer)
		{
			LibraryTaskSerializationContext		ctxt = null;
			if (!Serializer.HasContext("LIBRARYTASKSERIALIZATIONCONTEXT"))
			{
				throw new Exception("The app cannot be deserialized without a valid context.");
			}

			ctxt = (LibraryTaskSerializationContext)Serializer.GetContext("LIBRARYTASKSERIALIZATIONCONTEXT");
			
			int				serializeVersion = Serializer.GetInt32();

			LibraryTask		targetTask = null;
			
			targetTask = ctxt.TargetTask;
			this.dbConnection = ctxt.DBConnection;
			
			if (targetTask != null)
			{
				this.DeserializeExisting = true;
			}

			this.Name						= Serializer.GetString();
			this.description				= Serializer.GetString();
			if (this.description == null)
			{
				this.description = "";
			}
			this.AuthorID					= Serializer.GetInt64();
			// The author read from the stream is replaced by the connection's current user, or by
			// the target task's author when there is one.
			this.AuthorID = this.dbConnection.UserID;
			if (targetTask != null)
			{
				this.AuthorID = targetTask.AuthorID;
			}

			this.Published					= Serializer.GetBoolean();
			this.TaskVersionNumber			= Serializer.GetInt64();
			// Formats before 9 carry an extra 64-bit value after the version number, and it is
			// read and discarded.
			if (serializeVersion < 9)
			{
				Serializer.GetInt64();			// Depricated MobileTaskID
			}

			
			if (serializeVersion >= 10)
			{
				if (Serializer.GetBoolean())
				{
					this.screenLayout = Serializer.GetBytes();
				}
				else
				{
					this.screenLayout = null;
				}
			}
			else
			{
				// Before format 10 the layout is always present, and an empty array means none.
				this.screenLayout				= Serializer.GetBytes();
				if (this.screenLayout.Length == 0)
				{
					this.screenLayout = null;
				}
			}

			// Formats before 6 have a string after the layout that is skipped.
			if (serializeVersion < 6)
			{
				Serializer.GetString();
			}
			
			this.id							= Serializer.GetInt64();

			// Formats before 8 have a 32-bit value after the id that is skipped.
			if (serializeVersion < 8)
			{
				Serializer.GetInt32();					// Depricated library id.
			}

			
			if (serializeVersion >= 10)
			{
				this.createDate					= Serializer.GetDate();
				this.lastUpdate					= Serializer.GetDate();
			}
			else
			{
				// Older date encodings are read with a flag that is true from format 7 onward.
				this.createDate					= Serializer.OldGetDate(serializeVersion >= 7);
				this.lastUpdate					= Serializer.OldGetDate(serializeVersion >= 7);
			}

			this.createdBy					= Serializer.GetInt64();
			this.lastUpdatedBy				= Serializer.GetInt64();
			this.deletedBy					= Serializer.GetInt64();

			// Without a target task, the stored identity is discarded, so the result is a new
			// unsaved task owned by the connection's current user.
			if (!this.DeserializeExisting)
			{
				this.id						= -1;
				this.createDate				= DateTime.Now;
				this.lastUpdate				= Utility.NullDate;
				this.createdBy				= this.dbConnection.UserID;
				this.lastUpdatedBy			= -1;
				this.deletedBy				= -1;
			}

			// The task is registered as "LIBRARYTASK" before the steps are read and removed only
			// after the attributes have been read.
			Serializer.AddContext("LIBRARYTASK", this);
			if (serializeVersion >= 10)
			{
				this.steps					= Serializer.GetObject<LibraryStepCollection>();
			}
			else
			{
				// Before format 10 an int precedes each nested object and is discarded; the same
				// pattern appears before the workflow and the attributes.
				Serializer.GetInt32();

				this.steps					= Serializer.GetObject<LibraryStepCollection>();
			}

			// Formats 2 to 7 have one more 32-bit value after the steps, which is skipped.
			if (serializeVersion > 1 && serializeVersion < 8)
			{
				Serializer.GetInt32();				// Depricated library id.
			}

			Serializer.AddContext("PARENTWORKFLOWLIBRARYCOLLECTIONOBJECT", this);
			if (serializeVersion >= 10)
			{
				this.taskWorkflow					= Serializer.GetObject<LibraryWorkflowCollection>();
			}
			else if (serializeVersion > 2)
			{
				Serializer.GetInt32();

				this.taskWorkflow					= Serializer.GetObject<LibraryWorkflowCollection>();
			}
			else
			{
				// Formats 1 and 2 have no workflow, so an empty collection is created.
				this.taskWorkflow					= new LibraryWorkflowCollection(this.dbConnection, this);
			}
			Serializer.RemoveContext("PARENTWORKFLOWLIBRARYCOLLECTIONOBJECT");

			if (serializeVersion >= 10)
			{
				if (Serializer.GetBoolean())
				{
					this.password					= Serializer.GetString();			// encrypted, MFW 2008 and beyond.
				}
				else
				{
					this.password = null;
				}
			}
			else if (serializeVersion > 3)
			{
				// In formats 4 to 9 the password is always written, and an empty string means
				// none; formats up to 3 have no password and leave it null.
				this.password					= Serializer.GetString();			// encrypted, MFW 2008 and beyond.
				if (this.password.Length == 0)
				{
					this.password = null;
				}
			}

			// The password is checked before the attributes and notes are read, so a refused or
			// cancelled prompt throws before them.
			if (this.password != null)
			{
				bool		c = false;
				if (!this.CheckPassword(ctxt, ref c))
				{
					throw new MFException(MFErrors.InsufficientPermission, "This app is password protected.  It cannot be opened until a valid password is given.");
				}
			}
		
			
			// Formats up to 4 have no attributes, so default ones are created.
			if (serializeVersion >= 10)
			{
				this.attributes					= Serializer.GetObject<TaskAttributes>();
			}
			else if (serializeVersion > 4)
			{
				Serializer.GetInt32();

				this.attributes					= Serializer.GetObject<TaskAttributes>();
			}
			else
			{
				this.attributes					= new TaskAttributes(this);
			}							

			Serializer.RemoveContext("LIBRARYTASK");			

			// Notes exist from format 8; older streams get an empty string.
			if (serializeVersion >= 8)
			{
				this.notes = Serializer.GetString();
			}
			else
			{
				this.notes = "";
			}

			// Cleared so that later code does not treat the task as being deserialized.
			this.DeserializeExisting = false;
		}
		#endregion

		/// <summary>
		/// Drops the connection and disposes the step, workflow and attribute objects; after this
		/// the task cannot be saved or loaded again.
		/// </summary>
		public void Dispose()
		{
			this.dbConnection = null;

			if (this.steps != null)
			{
				this.steps.Dispose();
				this.steps = null;
			}

			if (this.taskWorkflow != null)
			{
				this.taskWorkflow.Dispose();
				this.taskWorkflow = null;
			}

			if (this.attributes != null)
			{
				this.attributes.Dispose();
				this.attributes = null;
			}

			this.screenLayout = null;
		}
	}
}
