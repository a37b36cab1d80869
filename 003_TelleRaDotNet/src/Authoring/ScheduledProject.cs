using System;
using System.Collections.Generic;
using System.Text;
using TelleRa.DotNet;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;
using TelleRa.Database;
using TelleRa.DotNet.Client;

namespace TelleRa.DotNet.Authoring
{
    /// <summary>
    /// Represents a scheduled task project in the database.
    /// </summary>
    public class ScheduledProject : MFISerialize
    {
        private long id;
        private string name = "";
        private string description = "";
        private bool active = false;
        private bool dirty = false;
        private bool activeDirty = false;
        private DateTime activateDate = Utility.NullDate;
        private DateTime deactivateDate = Utility.NullDate;
        private DateTime lastActivated = Utility.NullDate;
        private DateTime createDate;
        private DateTime lastUpdate;
        private long createdBy;
        private long lastUpdatedBy;
        private long deletedBy;
        internal DBConnection dbConnection;
        private ScheduledTaskCollection tasks;
        private ScheduledProjectDataCollection data;
        private ScheduledProjectUserCollection users;
        private ScheduledProjectDynDataCollection dynData;
        private DateTime maxTaskDate;
        private Schedule schedule;
        private TelleRa.Database.ScheduledProjectType projectType;
        private long authorID;

        #region Public Members

        /// <summary>
        /// The ID of the project.
        /// </summary>
        public long ID
        {
            get
            {
                return id;
            }
            set
            {
                if (id == value)
                    return;

                id = value;
                dirty = true;
            }
        }

        /// <summary>
        /// Returns the datetime of the last storage location modified in this scheduled project.
        /// </summary>
        public DateTime MaxTaskDate
        {
            get
            {
                return maxTaskDate;
            }
        }

        /// <summary>
        /// The date and time at which the scheduled project should become active, or Utility.NullDate.
        /// Setting this value does not automatically activate the project; instead, the background
        /// system should be running so that projects are activated at the specified time.
        /// </summary>
        public DateTime ActivateDate
        {
            get
            {
                if (!Utility.IsNullDate(activateDate))
                    return activateDate.ToLocalTime();
                return Utility.NullDate;
            }
            set
            {
                DateTime newValue = value;
                if (!Utility.IsNullDate(newValue))
                    newValue = newValue.ToUniversalTime();

                // Dates are kept in UTC and returned in local time; the comparison is made after
                // the conversion so that equal instants count as no change.
                if (activateDate == newValue)
                    return;

                // Activation may not fall after deactivation; equal times are allowed. Either date
                // may be NullDate, which skips the check.
                if (!Utility.IsNullDate(deactivateDate) && deactivateDate < newValue)
                    throw new MFException(MFErrors.InvalidValue, "The date on which to activate must occur before the date to deactivate.");

                
                activateDate = newValue;
                dirty = true;
            }
        }

        /// <summary>
        /// The date and time on which the scheduled project should become inactive, or Utility.NullDate.
        /// Setting this value does not automatically deactivate the project; instead, the background
        /// system should be running so that projects are deactivated at the specified time.
        /// </summary>
        public DateTime DeactivateDate
        {
            get
            {
                if(!Utility.IsNullDate(deactivateDate))
                    return deactivateDate.ToLocalTime();
                return Utility.NullDate;
            }
            set
            {
                DateTime newValue = value;
                if (!Utility.IsNullDate(newValue))
                    newValue = newValue.ToUniversalTime();

                if (deactivateDate == newValue)
                    return;

                // Mirrors the ActivateDate rule: a deactivate date equal to the activate date is
                // accepted.
                if (!Utility.IsNullDate(activateDate) && !Utility.IsNullDate(newValue) && newValue < activateDate)
                    throw new MFException(MFErrors.InvalidValue, "The date on which to deactivate cannot occur before the date to activate.");

                deactivateDate = newValue;
                dirty = true;
            }
        }

        /// <summary>
        /// The date and time when the project was last activated, or Utility.NullDate if it has never been activated.
        /// This value is read-only (and is determined on the server when a project is saved).
        /// </summary>
        public DateTime LastActivated
        {
            get
            {
                if (!Utility.IsNullDate(lastActivated))
                    return lastActivated.ToLocalTime();
                return Utility.NullDate;
            }
        }

        /// <summary>
        /// The date on which this scheduled project was created.
        /// </summary>
        public DateTime CreateDate
        {
            get
            {
                return createDate;
            }
        }

        /// <summary>
        /// The date that was last modified.
        /// </summary>
        public DateTime LastUpdate
        {
            get
            {
                return lastUpdate;
            }
        }

        /// <summary>
        /// The user id that created this scheduled project.
        /// </summary>
        public long CreatedBy
        {
            get
            {
                return createdBy;
            }
        }

        /// <summary>
        /// The user id that last updated this scheduled project.
        /// </summary>
        public long LastUpdateBy
        {
            get
            {
                return lastUpdatedBy;
            }
        }

        /// <summary>
        /// The user id that deleted this scheduled project or
        /// a negative number if it has not been deleted.  Read-only.
        /// </summary>
        public long DeletedBy
        {
            get
            {
                return deletedBy;
            }
        }

        /// <summary>
        /// The user id that is considered the "author" of this
        /// project.
        /// </summary>
        public long AuthorID
        {
            get { return authorID; }
        }


        /// <summary>
        /// True if this scheduled task has not been saved to the database.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return ID < 0;
            }
        }

        /// <summary>
        /// The name of the scheduled task (max 80 characters).
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // A null value falls through and then throws on the Length check.
                if (name != null && value != null && name == value)
                    return;

                name = value;
                // Longer names are cut to 80 characters rather than rejected, for example 100
                // characters are stored as the first 80.
                if (name.Length > 80)
                    name = name.Substring(0, 80);
                dirty = true;
            }
        }

        /// <summary>
        /// The description of the project (max 255 characters)
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (description != null && value != null && description == value)
                    return;

                description = value;
                // Longer descriptions are cut to 255 characters rather than rejected.
                if (description.Length > 255)
                    description = description.Substring(0, 255);
                dirty = true;
            }
        }

        /// <summary>
        /// True if the project is currently active.
        /// </summary>
        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                if (active == value)
                    return;

                active = value;
                if (!IsNew)
                {
                    // Switching an existing project on clears its pending activate date, and
                    // switching it off clears its deactivate date; new projects keep both dates.
                    if (active)
                        ActivateDate = Utility.NullDate;
                    else
                        DeactivateDate = Utility.NullDate;
                }

                dirty = true;
                // Tells InternalSave the active flag itself changed, which drives the
                // deactivate-date cleanup there.
                activeDirty = true;
            }
        }

        /// <summary>
        /// The type of task this scheduled project references (read-only)
        /// </summary>
        public ScheduledProjectType ProjectType
        {
            get
            {
                return projectType;
            }
        }

        /// <summary>
        /// For background projects, this is the schedule on which they should be
        /// run.
        /// </summary>
        public Schedule ProcessingSchedule
        {
            get
            {
                return schedule;
            }
            set
            {
                // Only background projects have a schedule; the setter compares serialized bytes
                // so that an equivalent schedule does not mark the project dirty.
                if (projectType != ScheduledProjectType.Background)
                    throw new MFException(MFErrors.InvalidValue, "Schedules can only be set for background projects.");

                if (value == null)
                    throw new MFException(MFErrors.InvalidValue, "A null schedule cannot be specified.");

                byte[] newBytes = value.GetAsBytes();
                byte[] existingBytes = schedule.GetAsBytes();

                if (Utility.BytesEqual(newBytes, existingBytes))
                    return;

                schedule = value;
                dirty = true;
            }
        }
        #endregion
        #region Constructors

        /// <summary>
        /// Instantiates a new scheduled task.
        /// </summary>
        /// <param name="DBConnection">The database connection.</param>
        /// <param name="ProjectType">The type of the project.</param>
        public ScheduledProject(DBConnection DBConnection, TelleRa.Database.ScheduledProjectType ProjectType)
        {
            // Projects can be created only on a server database. ID -1 marks the project as new
            // until the first insert.
            if(DBConnection.IsClientDatabase)
                throw new MFException(MFErrors.InvalidOperation, "New scheduled projects cannot be created on the client.");

            id = -1;
            dbConnection = DBConnection;
            projectType = ProjectType;
            authorID = dbConnection.UserID;

            // Background projects start with Schedule(1440); the same value is used when a loaded
            // row has no schedule.
            if (projectType == ScheduledProjectType.Background)
                schedule = new Schedule(1440);

            tasks = new ScheduledTaskCollection(this);
            data = new ScheduledProjectDataCollection(this, true, true);
            users = new ScheduledProjectUserCollection(this, true);
            dynData = new ScheduledProjectDynDataCollection(this);
        }

        /// <summary>
        /// Loads a new scheduled task and all of its data from the database.
        /// </summary>
        /// <param name="DBConnection">The database connection.</param>
        /// <param name="ScheduledProjectID">The id of the scheduled project to load.</param>
        public ScheduledProject(DBConnection DBConnection, long ScheduledProjectID)
        {
            LoadScheduledProject(DBConnection, ScheduledProjectID, true, true);
        }

        /// <summary>
        /// Loads a new scheduled task and all (or none) of its data from the database.
        /// </summary>
        /// <param name="DBConnection">The database connection.</param>
        /// <param name="ScheduledProjectID">The id of the scheduled project to load.</param>
        /// <param name="LoadDynamicDataEntries">Whether or not to load the dynamic data entries</param>
        public ScheduledProject(DBConnection DBConnection, long ScheduledProjectID, bool LoadDynamicDataEntries)
        {
            LoadScheduledProject(DBConnection, ScheduledProjectID, LoadDynamicDataEntries, true);
        }

        /// <summary>
        /// Loads a new scheduled task and all (or none) of its data from the database.
        /// </summary>
        /// <param name="DBConnection">The database connection.</param>
        /// <param name="ScheduledProjectID">The id of the scheduled project to load.</param>
        /// <param name="LoadDynamicDataEntries">Whether or not to load the dynamic data entries</param>
        /// <param name="LoadStaticDataEntries">Whether or not to load the static data entries</param>
        public ScheduledProject(DBConnection DBConnection, long ScheduledProjectID, bool LoadDynamicDataEntries, bool LoadStaticDataEntries)
        {
            LoadScheduledProject(DBConnection, ScheduledProjectID, LoadDynamicDataEntries, LoadStaticDataEntries);
        }

        /// <summary>
        /// Loads the row and its child collections. Throws InvalidItemInstance when no row has the
        /// ID, and the reader is closed on every path.
        /// </summary>
        private void LoadScheduledProject(DBConnection DBConnection, long ScheduledProjectID, bool LoadDynamicDataEntries, bool LoadStaticDataEntries)
        {
            id = ScheduledProjectID;
            dbConnection = DBConnection;
            // Defaults for the creator, updater and deleter; they are replaced by the row values
            // if a row is found.
            createdBy = dbConnection.UserID;
            lastUpdatedBy = -1;
            deletedBy = -1;

            MFDBReader rs = null;
            MFDBValues vals = new MFDBValues();
            vals.AddInt64(id);
            try
            {
                rs = dbConnection.ExecuteReader("SELECT * FROM MF_SCHEDULED_PROJECT WHERE ID=?", vals);
                if (!rs.Read())
                    throw new MFException(MFErrors.InvalidItemInstance);

                name = rs.GetStringValue("name");
                description = rs.GetStringValue("description");
                active = rs.GetBooleanValue("status");
                activateDate = rs.GetDateTimeValue("activatedate");
                deactivateDate = rs.GetDateTimeValue("deactivatedate");
                lastActivated = rs.GetDateTimeValue("lastactivated");
                createDate = rs.GetDateTimeValue("create_date");
                lastUpdate = rs.GetDateTimeValue("last_update");
                createdBy = rs.GetInt64Value("created_by");
                lastUpdatedBy = rs.GetInt64Value("last_updated_by");
                deletedBy = rs.GetInt64Value("deleted_by");
                authorID = rs.GetInt64Value("Author");

                projectType = (ScheduledProjectType)(byte)rs.GetInt32Value("projecttype");
                if (projectType == ScheduledProjectType.Background)
                {
                    if (rs.IsNull("schedule"))
                        schedule = new Schedule(1440);
                    else
                        schedule = Schedule.LoadFromBytes(rs.GetByteArrayValue("schedule"));
                }
            }
            finally
            {
                if (rs != null)
                    rs.Close();
            }

            tasks = new ScheduledTaskCollection(this);
            data = new ScheduledProjectDataCollection(this, LoadDynamicDataEntries, LoadStaticDataEntries);
            users = new ScheduledProjectUserCollection(this, LoadDynamicDataEntries);
            dynData = new ScheduledProjectDynDataCollection(this);

            maxTaskDate = Utility.NullDate;

            // maxTaskDate stays NullDate when the project has no tasks, because MAX returns no
            // value then.
            if (id >= 0)
            {
                object obj = DBConnection.ExecuteSingleValue("SELECT MAX(LAST_UPDATE) FROM MF_SCHEDULED_TASK WHERE PROJECTID=?", vals, true);
                if (obj != null)
                    maxTaskDate = Convert.ToDateTime(obj);
            }
        }

        /// <summary>
        /// The scheduled tasks to be processed in this scheduled project.
        /// </summary>
        public ScheduledTaskCollection ScheduledTasks
        {
            get
            {
                return tasks;
            }
        }

        /// <summary>
        /// Returns the list of ScheduledTasks in this project that should be freshened.  This
        /// can be used for display purposes to show the user what will be freshened if
        /// they choose to finish.
        /// </summary>
        /// <returns>The tasks to update</returns>
        public List<ScheduledTask> FindTasksToFreshen()
        {
            // A task is listed when its library task still exists (not deleted) and has a
            // different version; tasks whose library task is gone return -1 and are skipped. Makes
            // one query per task.
            List<ScheduledTask> tasksToFreshen = new List<ScheduledTask>();
            for (int i = 0; i < tasks.Count; i++)
            {
                ScheduledTask task = tasks[i];
                if (!task.IsDeleted)
                {
                    MFDBValues values = new MFDBValues();
                    values.AddInt64(task.LibraryTaskID);
                    long libraryVersion = dbConnection.SelectSingleInt64("SELECT TASKVERSIONNUMBER FROM MF_LIBRARY_TASK WHERE DELETED_BY<0 AND ID=?", values, -1);
                    if (libraryVersion > -1 && libraryVersion != task.LibraryTaskVersion)
                        tasksToFreshen.Add(task);
                }
            }
            return tasksToFreshen;
        }

        /// <summary>
        /// Saves this scheduled task to the database (and assigns its scheduled task id property based on
        /// the database insert).
        /// </summary>
        public void Save()
        {
            InternalSave(false, false);
        }

        /// <summary>
        /// Saves this scheduled task to the database (and assigns its scheduled task id property based on
        /// the database insert).
        /// </summary>
        /// <param name="ValidateRecord">Whether or not to validate the record</param>
        public void Save(bool ValidateRecord)
        {
            InternalSave(ValidateRecord, false);
        }

        internal void InternalSave(bool ValidateRecord, bool KeepSystemFields)
        {
            // Server-side saves of unchanged existing projects are skipped; client databases
            // always write.
            if (!dbConnection.IsClientDatabase && !dirty && !IsNew)
                return;

            MFDBValues vals = new MFDBValues();
            vals.AddString(name, "NAME");
            vals.AddString(description, "DESCRIPTION");
            vals.AddBoolean(active, "STATUS");
            vals.AddInt32(Convert.ToInt32(projectType), "PROJECTTYPE");

            if (projectType == ScheduledProjectType.Background)
                vals.AddByteArray(schedule.GetAsBytes(), "SCHEDULE");
            else
                vals.AddNull(ColumnDataType.MF_BlobData, "SCHEDULE");

            // An active project has no pending activation, so the stored activate date is cleared
            // before it is written.
            if (active)
                activateDate = Utility.NullDate;

            // If we're saving an existing project that was just activated AND its deactivate date is in the past, then remove it
            if (!IsNew && active && activeDirty && !Utility.IsNullDate(deactivateDate))
            {
                if (deactivateDate < DateTime.Now.ToUniversalTime())
                    deactivateDate = Utility.NullDate;
            }

            // If we're saving an existing project that was just deactivated, then remove its deactivate date
            if (!IsNew && !active && activeDirty)
                deactivateDate = Utility.NullDate;

            if (Utility.IsNullDate(activateDate))
                vals.AddNull(ColumnDataType.MF_DateTime, "ACTIVATEDATE");
            else
                vals.AddDateTime(activateDate, "ACTIVATEDATE");

            if (Utility.IsNullDate(deactivateDate))
                vals.AddNull(ColumnDataType.MF_DateTime, "DEACTIVATEDATE");
            else
                vals.AddDateTime(deactivateDate, "DEACTIVATEDATE");

            // Every save of an active project stamps LastActivated with the current UTC time, not
            // only the save that activated it.
            if (active)
                lastActivated = DateTime.Now.ToUniversalTime();

            if (Utility.IsNullDate(lastActivated))
                vals.AddNull(ColumnDataType.MF_DateTime, "LASTACTIVATED");
            else
                vals.AddDateTime(lastActivated, "LASTACTIVATED");

            vals.AddInt64(authorID, "AUTHOR");

            bool exists = !IsNew;
            // With validation, an existing ID missing from the table is inserted with that same ID
            // instead of updated.
            if (ValidateRecord && !IsNew)
                exists = dbConnection.IsRecordInDatabase("MF_SCHEDULED_PROJECT", ID);

            if (!exists)
            {
                if (!IsNew)
                    vals.AddInt64(ID, "ID");
                
                // A new project receives its ID from the insert, which also makes IsNew false from
                // here on.
                id = dbConnection.Insert("MF_SCHEDULED_PROJECT", vals);
            }
            else
                dbConnection.Update("MF_SCHEDULED_PROJECT", vals, ID);
        }

        /// <summary>
        /// Caller owns the transaction. The project row is saved first so that new tasks can refer
        /// to its ID; data, dynamic data and users are saved only on the server.
        /// </summary>
        private void SaveNoTransaction(bool ValidateRecord, bool IncludeAll, bool KeepSystemFields)
        {
            InternalSave(ValidateRecord, KeepSystemFields);

            if (IncludeAll)
            {
                for (int i = 0; i < tasks.Count; i++)
                    tasks[i].SaveNoTransaction(ValidateRecord, IncludeAll, KeepSystemFields);

                if (!dbConnection.IsClientDatabase)
                {
                    for (int i = 0; i < data.Count; i++)
                        data[i].Save(ValidateRecord);

                    for (int i = 0; i < dynData.Count; i++)
                        dynData[i].Save(ValidateRecord);

                    for (int i = 0; i < users.Count; i++)
                        users[i].Save(ValidateRecord);
                }
            }
        }

        /// <summary>
        /// Saves this scheduled project and all of its tasks to the database (and assigns its scheduled task id property based on
        /// the database insert).
        /// </summary>
        /// <param name="ValidateRecord">Whether or not to validate the record.</param>
        /// <param name="IncludeAll">Whether or not to save all child tasks</param>
        public void Save(bool ValidateRecord, bool IncludeAll)
        {
            // If we're active, check the license to ensure the deployed apps stay within its limit
            if (Active)
            {
                List<long> libTaskIDs = new List<long>();
                for (int at = tasks.Count, i = 0; i < at; i++)
                {
                    if (!tasks[i].IsDeleted)
                        libTaskIDs.Add(tasks[i].LibraryTaskID);
                }
                if (!dbConnection.LicenseInfo.CanSaveProject(dbConnection, ID, libTaskIDs))
                {
                    long limit = dbConnection.LicenseInfo.DeployedAppLimitCount;
                    throw new Exception("This project cannot be saved because the app deployment limit on your license would be exceeded.  You can have a maximum of "
                        + limit + " unique app" +
                        ((limit == 1) ? "" : "s") +
                        " deployed across your active projects.\r\n\r\nPlease remove apps to fall within your allotment or contact sales to increase the app deployment limit on your license.");
                }
            }

            dbConnection.BeginTransaction();
            try
            {
                SaveNoTransaction(ValidateRecord, IncludeAll, false);

                dbConnection.CommitTransaction();
            }
            catch (Exception exc)
            {
                dbConnection.RollbackTransaction();
                // Rethrowing the caught variable resets the stack trace to this line.
                throw exc;
            }
        }

        /// <summary>
        /// Removes this scheduled project (but not its underlying scheduled tasks) from the database.
        /// </summary>
        public void RemoveFromDatabase(bool WithTransaction)
        {
            if (IsNew)
                return;

            bool hadTransaction = false;
            if (WithTransaction)
                hadTransaction = dbConnection.BeginTransaction();

            MFDBReader rs = null;
            MFDBValues vals = new MFDBValues();
            vals.AddInt64(ID);
            
            try
            {
            rs = dbConnection.ExecuteReader("SELECT ID FROM MF_SCHEDULED_STEP WHERE TASKID IN (SELECT ID FROM MF_SCHEDULED_TASK WHERE PROJECTID=?)", vals);
            string subQuery = "";
            try
            {
                while (rs.Read())
                    subQuery += rs.GetInt64Value("id") + ",";
            }
            finally
            {
                if (rs != null)
                    rs.Close();
                rs = null;
            }

            subQuery = subQuery.TrimEnd(",".ToCharArray());
            if (subQuery.Length > 0)
            {
                dbConnection.ExecuteNonQuery("delete from MF_SCHEDULED_WORKFLOW where StepID IN (" + subQuery + ")", null, false);
                dbConnection.ExecuteNonQuery("delete from MF_SCHEDULED_STEP where ID IN (" + subQuery + ")", null, false);
            }
            dbConnection.ExecuteNonQuery("delete from MF_SCHEDULED_TASK where ProjectID=?", vals, false);
            dbConnection.ExecuteNonQuery("delete from MF_SCHEDULED_PROJECT where ID=?", vals, false);

            if (hadTransaction)
                dbConnection.CommitTransaction();
            }
            catch
            {
                if (hadTransaction)
                    dbConnection.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// The data items assigned to this scheduled project.
        /// </summary>
        public ScheduledProjectDataCollection AssignedItems
        {
            get
            {
                return data;
            }
        }

        /// <summary>
        /// The dynamic data definitions assigned to this scheduled project.
        /// </summary>
        public ScheduledProjectDynDataCollection AssignedDynamicDataDefinitions
        {
            get
            {
                return dynData;
            }
        }

        /// <summary>
        /// The users assigned to this scheduled project.
        /// </summary>
        public ScheduledProjectUserCollection AssignedUsers
        {
            get
            {
                return users;
            }
        }

        /// <summary>
        /// Resets this scheduled project and all of its contents so that they are saved as new items.
        /// </summary>
        public void MakeNew()
        {
            id = -1;
            activateDate = Utility.NullDate;
            deactivateDate = Utility.NullDate;
            lastActivated = Utility.NullDate;
            createDate = DateTime.Now;
            createdBy = dbConnection.UserID;

            for (int i = 0; i < tasks.Count; i++)
                tasks[i].MakeNew();

            for (int i = 0; i < users.Count; i++)
                users[i].MakeNew();

            for (int i = 0; i < data.Count; i++)
                data[i].MakeNew();

            for (int i = 0; i < dynData.Count; i++)
                dynData[i].MakeNew();

            active = false;
        }

        /// <summary>
        /// Returns the number of saved results for this scheduled project (across all assigned devices) in the
        /// database.  This does not factor in changes made locally on this copy of the object (e.g. results
        /// downloaded but not saved).
        /// </summary>
        internal static int GetResultCountInDatabase(DBConnection DBConnection, long ProjectID)
        {
            // A new project has no saved results. Results are counted as distinct sessions on
            // non-deleted tasks.
            if (ProjectID < 0)
                return 0;

            MFDBValues vals = new MFDBValues();
            vals.AddInt64(ProjectID, "PROJECTID");
            object obj = DBConnection.ExecuteSingleValue("SELECT COUNT(DISTINCT SESSIONID) FROM MF_RESULTSET WHERE MF_RESULTSET.DELETED_BY<0 AND TASKID IN (SELECT ID FROM MF_SCHEDULED_TASK WHERE DELETED_BY<0 AND PROJECTID=?)",
                vals, true);
            if (obj == null)
                obj = 0;

            return Convert.ToInt32(obj);
        }

        /// <summary>
        /// Returns the number of results in the database for all tasks in the project.  This does
        /// not take into account any changes made to the tasks (e.g. scheduled or downloaded).
        /// </summary>
        public int ResultCountInDatabase
        {
            get
            {
                return GetResultCountInDatabase(dbConnection, id);
            }
        }

        /// <summary>
        /// Deletes a scheduled task project, updating all related items but
        /// without removing the row from the database.
        /// </summary>
        public void Delete()
        {
            if (IsNew)
                throw new MFException(MFErrors.InvalidOperationOnNewItem);

            dbConnection.BeginTransaction();
            try
            {
                ScheduledProject.UpdateStatus(dbConnection, new List<long>(new long[] { id }), false);
                dbConnection.Delete("MF_SCHEDULED_PROJECT", id);

                for (int i = 0; i < tasks.Count; i++)
                    tasks[i].Delete();

                for (int j = 0; j < users.Count; j++)
                    users[j].Delete();

                MFDBValues vals = new MFDBValues();
                vals.AddInt64(dbConnection.UserID, "USERID");
                vals.AddInt64(id, "PROJECTID");

                // The bulk data update may touch many rows, so the timeout is raised for it alone
                // and then set back to 60.
                dbConnection.CommandTimeout = 300;
                dbConnection.ExecuteNonQuery("UPDATE MF_SCHEDULED_PROJECT_DATA SET LAST_UPDATE=" + DBUtility.GetCurrentDateSyntax(dbConnection.DatabaseType, true) + ", DELETED_BY=? WHERE PROJECTID=?", vals, false);
                dbConnection.CommandTimeout = 60;

                dbConnection.CommitTransaction();
                // After a successful delete the object is reset by MakeNew, so saving it again
                // would create a new project.
                MakeNew();
            }
            catch
            {
                dbConnection.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Recompiles all of the transactions in the deployed tasks listed with their saved
        /// values.  Deployed tasks that are not listed will NOT be given fresh values.
        /// </summary>
        /// <param name="TasksToFreshen">The list of deployed task IDs to freshen up</param>
        /// <param name="Progress">The progress handler for UI status updates</param>
        /// <returns>The total number of tasks modified during the freshen process</returns>
        public int FreshenTasks(List<long> TasksToFreshen, IProgressHandler Progress)
        {
            List<ScheduledTask> tasksToFreshen = new List<ScheduledTask>();
            foreach (long tid in TasksToFreshen)
            {
                try
                {
                    ScheduledTask st = tasks.GetByID(tid);
                    if (!st.IsDeleted)
                        tasksToFreshen.Add(st);
                }
                catch
                {
                }
            }

            List<ScheduledTask> modified = new List<ScheduledTask>();
            try
            {
                for (int i = 0; i < tasksToFreshen.Count; i++)
                {
                    ScheduledTask task = tasksToFreshen[i];
                    try
                    {
                        // Progress reporting errors are ignored so the UI cannot stop a freshen.
                        if (Progress != null)
                            Progress.Progress("Freshening app \"" + task.Name + "\" on project \"" + Name + "\"...", -1);
                    }
                    catch { }
                    ScheduledTask newTask = task.Freshen(true);
                    modified.Add(newTask);
                }
                Save(true, true);
                return modified.Count;
            }
            catch (Exception)
            {
                foreach (ScheduledTask task in tasksToFreshen)
                    task.UnmarkAsDeleted();
                foreach (ScheduledTask task in modified)
                {
                    task.Delete();
                    tasks.RemoveTask(task);
                }
                throw;
            }
        }

        /// <summary>
        /// Clones this scheduled task project and resets the dirty flag on its contents.
        /// </summary>
        /// <returns>The ScheduledProject.</returns>
        public ScheduledProject Clone()
        {
            // Deep copy through a serialize and deserialize round trip; only the assigned data
            // items have their dirty state reset.
            ScheduledProject retVal = MFSerializer.Deserialize<ScheduledProject>(MFSerializer.Serialize(this));
            ScheduledProjectDataCollection data = retVal.AssignedItems;

            for (int i = 0; i < data.Count; i++)
                data[i].ResetDirty();

            return retVal;
        }

		/// <summary>
		/// Returns a byte array containing all the attributes of this ScheduledProject.
		/// </summary>
		/// <returns>A byte array</returns>
		public byte[] SaveAsBytes()
		{
			return MFSerializer.Serialize(this);
		}

		/// <summary>
		/// Instantiates an instance of a ScheduledProject passed in as a byte array
		/// </summary>
		/// <param name="SerializedObject">Byte array containing a serialized scheduled project.</param>
        /// <param name="DBConnection">The database connection for the project to load.</param>
		public static ScheduledProject LoadFromBytes(byte[] SerializedObject, DBConnection DBConnection)
		{
			MFSerializer serializer = new MFSerializer(SerializedObject, false);
            serializer.AddContext("DBCONNECTION", DBConnection);
            try
            {
                return serializer.GetObject<ScheduledProject>();
            }
            finally
            {
                serializer.Close();
            }
        }

        /// <summary>
        /// Instantiates an instance of a ScheduledProject serialized in the specified file
        /// </summary>
        /// <param name="FileName">The file containing a serialized scheduled project.</param>
        /// <param name="DBConnection">The database connection for the project to load.</param>
        public static ScheduledProject LoadFromBytes(string FileName, DBConnection DBConnection)
        {
            MFSerializer serializer = new MFSerializer(FileName, false, false);
            serializer.AddContext("DBCONNECTION", DBConnection);
            try
            {
                return serializer.GetObject<ScheduledProject>();
            }
            finally
            {
                serializer.Close();
            }
        }

        /// <summary>
        /// Serializes this scheduled project.
        /// </summary>
        /// <param name="Serializer">The serializer to write to.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Version number read first by the deserializing constructor; raise it whenever the
            // field order or encoding below changes, and add a matching branch there.
            Serializer.PushInt32(10);
            Serializer.PushInt64(id);
            Serializer.PushString(name);
            Serializer.PushString(description);
            Serializer.PushBoolean(active);
            Serializer.PushDate(activateDate);
            Serializer.PushDate(deactivateDate);
            Serializer.PushDate(lastActivated);
            Serializer.PushDate(createDate);
            Serializer.PushDate(lastUpdate);
            Serializer.PushInt64(createdBy);
            Serializer.PushInt64(lastUpdatedBy);
            Serializer.PushInt64(deletedBy);
            tasks.Serialize(Serializer);
            data.Serialize(Serializer);
            users.Serialize(Serializer);
            dynData.Serialize(Serializer);
            Serializer.PushDate(maxTaskDate);
            Serializer.PushByte((byte)projectType);
            // The schedule is written only for background projects; the reader relies on the
            // projectType byte just before it to know whether a schedule follows.
            if (projectType == ScheduledProjectType.Background)
                schedule.Serialize(Serializer);
            Serializer.PushInt64(authorID);
        }

        /// <summary>
        /// Deserializes a scheduled project.  The serializer must hold a "DBCONNECTION" context.
        /// </summary>
        /// <param name="Serializer">The serializer to read from.</param>
        public ScheduledProject(MFSerializer Serializer)
        {
            // Format version written by Serialize; each branch below reads exactly what that
            // version wrote, so field order must not change without bumping the version pushed in
            // Serialize.
            int version = Serializer.GetInt32();
            if (!Serializer.HasContext("DBCONNECTION"))
                throw new MFException(MFErrors.InvalidSerializationContext, "A valid DBConnection must be specified to deserialize this scheduled project.");

            dbConnection = (DBConnection)Serializer.GetContext("DBCONNECTION");
            id = Serializer.GetInt64();
            name = Serializer.GetString();
            description = Serializer.GetString();

            if (version < 8)
                active = Serializer.GetInt32() == 1;
            else
                active = Serializer.GetBoolean();

            // Before version 8, four dates were stored in the order activate, last activated,
            // deactivate, plus one unused date; only one of activate or deactivate is kept,
            // depending on the active flag.
            if (version < 4)
            {
                DateTime oldActivateDate = Serializer.OldGetDate(false);
                DateTime oldLastActivated = Serializer.OldGetDate(false);
                DateTime oldDeactivateDate = Serializer.OldGetDate(false);
                // Unused fourth date, read only to advance the stream.
                Serializer.OldGetDate(false);
                if (!active)
                    activateDate = oldActivateDate;
                else
                    deactivateDate = oldDeactivateDate;
                lastActivated = oldLastActivated;
            }
            else if (version < 8)
            {
                DateTime oldActivateDate = Serializer.OldGetDate(true);
                DateTime oldLastActivated = Serializer.OldGetDate(true);
                DateTime oldDeactivateDate = Serializer.OldGetDate(true);
                Serializer.OldGetDate(true);
                if (!active)
                    activateDate = oldActivateDate;
                else
                    deactivateDate = oldDeactivateDate;
                lastActivated = oldLastActivated;
            }
            else if (version < 10)
            {
                activateDate = Serializer.OldGetDate(true);
                deactivateDate = Serializer.OldGetDate(true);
                lastActivated = Serializer.OldGetDate(true);
            }
            else
            {
                activateDate = Serializer.GetDate();
                deactivateDate = Serializer.GetDate();
                lastActivated = Serializer.GetDate();
            }

            // Versions before 6 stored an extra Int32 here that is read and discarded to stay
            // aligned.
            if (version < 6)
                Serializer.GetInt32();

            if (version < 4)
            {
                createDate = Serializer.OldGetDate(false);
                lastUpdate = Serializer.OldGetDate(false);
            }
            else if (version < 10)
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

            // Child collections read below look up their parent through this context, so it must
            // be added before any collection is deserialized.
            Serializer.AddContext("PARENTPROJECT", this);

            // Versions before 5 prefixed each collection with an Int32 that is skipped; dynamic
            // data exists only from version 2, and maxTaskDate only from version 3.
            if (version < 5)
            {
                Serializer.GetInt32();
                tasks = new ScheduledTaskCollection(Serializer);
                Serializer.GetInt32();
                data = new ScheduledProjectDataCollection(Serializer);
                Serializer.GetInt32();
                users = new ScheduledProjectUserCollection(Serializer);
                if (version >= 2)
                {
                    Serializer.GetInt32();
                    dynData = new ScheduledProjectDynDataCollection(Serializer);
                }
                else
                    dynData = new ScheduledProjectDynDataCollection(this);

                if (version >= 4)
                    maxTaskDate = Serializer.OldGetDate(true);
                else if (version >= 3)
                    maxTaskDate = Serializer.OldGetDate(false);
                else
                    maxTaskDate = Utility.NullDate;
            }
            else if (version < 10)
            {
                tasks = new ScheduledTaskCollection(Serializer);
                // Versions 5 to 9 wrote a flag byte; when it is not 1 the data, users and dynamic
                // data collections are created empty.
                if (Serializer.GetByte() == 1)
                {
                    data = new ScheduledProjectDataCollection(Serializer);
                    users = new ScheduledProjectUserCollection(Serializer);
                    dynData = new ScheduledProjectDynDataCollection(Serializer);
                }
                else
                {
                    data = new ScheduledProjectDataCollection(this, false, false);
                    users = new ScheduledProjectUserCollection(this, false);
                    dynData = new ScheduledProjectDynDataCollection(this);
                }
                maxTaskDate = Serializer.OldGetDate(true);
            }
            else
            {
                tasks = new ScheduledTaskCollection(Serializer);
                data = new ScheduledProjectDataCollection(Serializer);
                users = new ScheduledProjectUserCollection(Serializer);
                dynData = new ScheduledProjectDynDataCollection(Serializer);
                maxTaskDate = Serializer.GetDate();
            }

            if (version >= 7)
            {
                projectType = (ScheduledProjectType)Serializer.GetByte();
                if (projectType == ScheduledProjectType.Background)
                    schedule = new Schedule(Serializer);
            }
            else
                projectType = default(ScheduledProjectType);

            // Versions before 9 carried no author, so the creator is treated as the author.
            if (version >= 9)
                authorID = Serializer.GetInt64();
            else
                authorID = createdBy;
        }

        /// <summary>
        /// Marks the project and everything under it as deleted by the current user, without a
        /// transaction. The final statement also marks workflows of any step already marked
        /// deleted, across all projects.
        /// </summary>
        public static void ForceDeleteScheduledProject(DBConnection DBConnection, long ScheduledProjectID)
        {
            long userID = DBConnection.UserID;
            string currDateValue = DBUtility.GetCurrentDateSyntax(DBConnection.DatabaseType, true);

            // Update the project
            DBConnection.ExecuteNonQuery("UPDATE MF_SCHEDULED_PROJECT SET DELETED_BY=" + userID + ", LAST_UPDATE=" + currDateValue + " WHERE ID=" + ScheduledProjectID,
                null, true);

            // Update the tasks
            DBConnection.ExecuteNonQuery("UPDATE MF_SCHEDULED_TASK SET DELETED_BY=" + userID + ", LAST_UPDATE=" + currDateValue + " WHERE PROJECTID=" + ScheduledProjectID,
                null, true);

            // Update the data items
            DBConnection.ExecuteNonQuery("UPDATE MF_SCHEDULED_PROJECT_DATA SET DELETED_BY=" + userID + ", LAST_UPDATE=" + currDateValue + " WHERE PROJECTID=" + ScheduledProjectID,
                null, true);

            // Update the device assignments
            DBConnection.ExecuteNonQuery("UPDATE MF_SCHEDULED_PROJECT_ASSIGN SET DELETED_BY=" + userID + ", LAST_UPDATE=" + currDateValue + " WHERE PROJECTID=" + ScheduledProjectID,
                null, true);

            // Update the scheduled steps
            DBConnection.ExecuteNonQuery("UPDATE MF_SCHEDULED_STEP SET DELETED_BY=" + userID + ", LAST_UPDATE=" + currDateValue + " WHERE TASKID IN (SELECT ID FROM MF_SCHEDULED_TASK WHERE PROJECTID=" + ScheduledProjectID + ")",
                null, true);

            // Update scheduled workflows
            DBConnection.ExecuteNonQuery("UPDATE MF_SCHEDULED_WORKFLOW SET DELETED_BY=" + userID + ", LAST_UPDATE=" + currDateValue + " WHERE DELETED_BY<0 AND TASKID IN (SELECT ID FROM MF_SCHEDULED_TASK WHERE PROJECTID=" + ScheduledProjectID + ")",
                null, true);

            DBConnection.ExecuteNonQuery("UPDATE MF_SCHEDULED_WORKFLOW SET DELETED_BY=" + userID + ", LAST_UPDATE=" + currDateValue + " WHERE DELETED_BY<0 AND STEPID IN (SELECT ID FROM MF_SCHEDULED_STEP WHERE DELETED_BY>=0)",
                null, true);
        }

        /// <summary>
        /// Project names are cached per master database ID; every access is guarded by a lock on
        /// this dictionary.
        /// </summary>
        private static Dictionary<string, Dictionary<long, string>> projectNamesCache = new Dictionary<string, Dictionary<long, string>>();

        /// <summary>
        /// Gets the name of the project from the database by ID
        /// </summary>
        /// <param name="Connection">The database connection</param>
        /// <param name="ProjectID">The scheduled project id to get the name of</param>
        /// <returns>The name of the project</returns>
        public static string GetProjectName(DBConnection Connection, long ProjectID)
        {
            string masterDBID = Connection.MasterDBID;
            lock (projectNamesCache)
            {
                if (projectNamesCache.ContainsKey(masterDBID))
                {
                    if (projectNamesCache[masterDBID].ContainsKey(ProjectID))
                        return projectNamesCache[masterDBID][ProjectID];
                }
                else
                    projectNamesCache.Add(masterDBID, new Dictionary<long, string>());
            }
            // The query runs outside the cache lock so a slow read does not block other lookups; a
            // read failure returns the unknown-project text, and that text is not cached.
            string retVal = null;
            {
                MFDBReader reader = null;
                try
                {
                    lock (Connection)
                    {
                        reader = Connection.ExecuteReader("SELECT NAME,DELETED_BY FROM MF_SCHEDULED_PROJECT WHERE ID=" + ProjectID.ToString(), null);
                    }
                    if (reader.Read())
                        retVal = reader.GetStringValue(0) + (reader.GetInt64Value(1) >= 0 ? " (Deleted)" : "");
                }
                catch { }
                finally
                {
                    if (reader != null)
                        reader.Close();
                    reader = null;
                }
            }
            if (retVal == null)
                return "Unknown project with id " + ProjectID.ToString();
            {
                lock (projectNamesCache)
                {
                    projectNamesCache[masterDBID][ProjectID] = retVal;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Used to indicate that one or more projects has changed - so clear out any cached values for
        /// those projects.  Note this is a static call as cached project names occur whenever there
        /// is a DBConnection in scope for the ProjectManager.  Since that is the only place that this function
        /// should be called, at that level, this call can be made fairly simply.
        /// </summary>
        /// <param name="Connection">The database connection</param>
        /// <param name="ProjectIDs">The list of project IDs that changed (or null for all projects to be flushed from cache)</param>
        public static void NotifyProjectChange(DBConnection Connection, List<long> ProjectIDs)
        {
            string masterDBID = Connection.MasterDBID;
            try
            {
                lock (projectNamesCache)
                {
                    if (projectNamesCache.ContainsKey(masterDBID))
                    {
                        Dictionary<long, string> cache = projectNamesCache[masterDBID];
                        // A null or empty list clears every cached name for this database.
                        if (ProjectIDs == null || ProjectIDs.Count == 0)
                            cache.Clear();
                        else
                        {
                            foreach (long changedProject in ProjectIDs)
                            {
                                if (cache.ContainsKey(changedProject))
                                    cache.Remove(changedProject);
                            }
                        }
                    }
                }
            }
            catch
            {
                // If anything fails, the whole cache for all databases is replaced with an empty
                // one.
                projectNamesCache = new Dictionary<string, Dictionary<long, string>>();
            }
        }


        /// <summary>
        /// Updates the status of the passed in scheduled project list.
        /// </summary>
        /// <param name="Connection">The database connection</param>
        /// <param name="ProjectIDs">The projects to update</param>
        /// <param name="Active">The status to update the projects to</param>
        public static void UpdateStatus(DBConnection Connection, List<long> ProjectIDs, bool Active)
        {
            if (ProjectIDs == null)
                return;

            if (Connection.IsClientDatabase)
                throw new MFException(MFErrors.InvalidDatabaseType);

            StringBuilder sb = new StringBuilder();
            bool rejectedSoFarDueToLicense = false;
            bool activate;
            foreach (long projectID in ProjectIDs)
            {
                if (Active)
                {
                    activate = false;
                    try
                    {
                        activate = Connection.LicenseInfo.CanActivateProject(Connection, projectID);
                    }
                    catch { }               // If this call fails, the project is treated as rejected by the license
                    if (!activate)
                    {
                        // Exit w/o setting the value to active as the license limits the number of projects active
                        rejectedSoFarDueToLicense = true;
                        continue;
                    }
                }

                sb.Append(projectID.ToString());
                sb.Append(",");
            }

            if (sb.Length > 0)
                sb = sb.Remove(sb.Length - 1, 1);
            else
            {
                if (Active && rejectedSoFarDueToLicense)
                    throw new Exception("Project" + (ProjectIDs.Count == 1 ? "" : "s") + " could not be activated because your deployed app limit would be exceeded.  Please adjust the apps on your projects or contact sales to increase the limit on your license.");
                return;
            }

            string currDateValue = DBUtility.GetCurrentDateSyntax(Connection.DatabaseType, true);
            // The status filter makes repeated calls harmless: already-active or already-inactive
            // and deleted projects are left untouched.
            if (Active)
                Connection.ExecuteNonQuery("UPDATE MF_SCHEDULED_PROJECT SET STATUS=1,ActivateDate=NULL,LastActivated=" + currDateValue + ",last_update=" + currDateValue + " where status=0 and deleted_by<0 and id IN (" + sb.ToString() + ")", null, true);
            else
                Connection.ExecuteNonQuery("UPDATE MF_SCHEDULED_PROJECT SET STATUS=0,DeactivateDate=NULL,last_update=" + currDateValue + " where status=1 and deleted_by<0 and id IN (" + sb.ToString() + ")", null, true);

            if (Active && rejectedSoFarDueToLicense)
                throw new Exception("Not all projects could be activated because they would cause your deployed app limit to be exceeded.  Please adjust the apps on your projects or contact sales to increase the limit on your license.");

            return;
        }

        /// <summary>
        /// Checks all scheduled projects in the database for whether they should be
        /// activated or deactivated (via their activate/deactivate dates), and if so,
        /// updates the status in the database.  Only projects where an activation/deactivation
        /// are necessary are returned.
        /// </summary>
        /// <param name="Connection">The database connection</param>
        /// <returns>A dictionary of project id keys and values (true==will activate or false==will deactivate)</returns>
        public static Dictionary<long, bool> CheckStatuses(DBConnection Connection)
        {
            if (Connection.IsClientDatabase)
                throw new MFException(MFErrors.InvalidDatabaseType);

            Dictionary<long, bool> retVal = new Dictionary<long, bool>();
            Dictionary<long, string> projectNames = new Dictionary<long, string>();

            MFDBReader rs = null;
            string currDateValue = DBUtility.GetCurrentDateSyntax(Connection.DatabaseType, true);

            try
            {
                rs = Connection.ExecuteReader("SELECT ID,STATUS,NAME FROM MF_SCHEDULED_PROJECT WHERE DELETED_BY<0 AND ((STATUS=0 AND ACTIVATEDATE IS NOT NULL AND ACTIVATEDATE <= " + currDateValue + ") OR (STATUS=1 AND DEACTIVATEDATE IS NOT NULL AND DEACTIVATEDATE <= " + currDateValue + "))", null);
                while (rs.Read())
                {
                    // A value of true means the project is inactive now and will be activated.
                    retVal.Add(rs.GetInt64Value(0), rs.GetInt32Value(1) == 0);
                    projectNames.Add(rs.GetInt64Value(0), rs.GetStringValue(2));
                }
            }
            catch (Exception exc)
            {
                Connection.LogMessage("Unable to check project statuses: " + exc.Message, TelleRa.Database.MessageSource.Other, TelleRa.Database.MessageSeverity.Warning, null);
                return retVal;
            }
            finally
            {
                if (rs != null)
                    rs.Close();
            }

            if (retVal.Count == 0)
                return retVal;

            StringBuilder activate = new StringBuilder();
            StringBuilder deactivate = new StringBuilder();

            foreach (long proj in retVal.Keys)
            {
                if (retVal[proj])
                {
                    activate.Append(proj);
                    activate.Append(",");
                }
                else
                {
                    deactivate.Append(proj);
                    deactivate.Append(",");
                }
            }

            if (activate.Length > 0)
                activate.Remove(activate.Length - 1, 1);
            if (deactivate.Length > 0)
                deactivate.Remove(deactivate.Length - 1, 1);

            // Deactivations are applied before activations, each as one UPDATE per group.
            if (deactivate.Length > 0)
                Connection.ExecuteNonQuery("UPDATE MF_SCHEDULED_PROJECT SET STATUS=0,DEACTIVATEDATE=NULL,LAST_UPDATE=" + currDateValue + " WHERE ID IN (" + deactivate.ToString() + ")", null, true);

            if (activate.Length > 0)
                Connection.ExecuteNonQuery("UPDATE MF_SCHEDULED_PROJECT SET STATUS=1,ACTIVATEDATE=NULL,LASTACTIVATED=" + currDateValue + ",LAST_UPDATE=" + currDateValue + " WHERE ID IN (" + activate.ToString() + ")", null, true);

            // Log activate/deactivate
            try
            {
                foreach (long change in projectNames.Keys)
                    Connection.LogMessage("Project \"" + projectNames[change] + "\" was automatically " + (retVal[change] ? "activated." : "deactivated."),
                        TelleRa.Database.MessageSource.Other, TelleRa.Database.MessageSeverity.Information, null);
            }
            catch { }

            return retVal;
        }

        /// <summary>
        /// The full status of the project that recognizes that a project can be
        /// both deactivated and assigned a future activation date.
        /// </summary>
        public ScheduledProjectStatuses FullStatus
        {
            get
            {
                return GetFullStatus(active, activateDate);
            }
        }

        /// <summary>
        /// The full status of a project based on its active status and activation date.
        /// </summary>
        /// <param name="DBConnection">The database connection.</param>
        /// <param name="ProjectID">The project id to get the status of.</param>
        /// <returns>The full status of the project.</returns>
        public static ScheduledProjectStatuses GetFullStatus(DBConnection DBConnection, long ProjectID)
        {
            MFDBValues vals = new MFDBValues();
            vals.AddInt64(ProjectID, "PROJECTID");

            MFRecords recs = DBConnection.ExecuteReader("SELECT STATUS,ACTIVATEDATE FROM MF_SCHEDULED_PROJECT WHERE DELETED_BY<0 AND ID=?", vals).GetAsRecords();
            if (recs.RecordCount == 0)
                throw new MFException(MFErrors.InvalidItemInstance);

            return GetFullStatus(recs[0].GetBoolean("status"), recs[0].GetDateTime("activatedate"));
        }

        /// <summary>
        /// The full status of a project based on its active status and activation date.
        /// </summary>
        /// <param name="Active">Whether or not the project is active.</param>
        /// <param name="ActivateDate">The date on which the project will be activated, or Utility.NullDate</param>
        /// <returns>The full status of the project.</returns>
        public static ScheduledProjectStatuses GetFullStatus(bool Active, DateTime ActivateDate)
        {
            if (Active)
                return ScheduledProjectStatuses.Active;
            if (ActivateDate != Utility.NullDate)
                return ScheduledProjectStatuses.Pending;
            return ScheduledProjectStatuses.Inactive;
        }
        #endregion
    }
}
