namespace TelleRa.DotNet.Authoring {
    using System;
    using System.Collections.Generic;
    using TelleRa.DotNet.Serialization;
    using TelleRa.DotNet.Database;
    using TelleRa.DotNet.AppRuntime;
    using System.Drawing;

    public class ScheduledTask : MFISerialize, IDisposable {
        private ScheduledTaskCollection parent;
        private ScheduledStepCollection steps;
        private String name;
        private String description;
        private Byte[] screenLayout;
        private Int64 id;
        private Int64 projectID;
        private DateTime createDate;
        private DateTime lastUpdate;
        private Int64 createdBy;
        private Int64 lastUpdatedBy;
        private Int64 deletedBy;
        private Int32 autoRunState;
        private Int32 originalAutoRunState;
        private DBConnection dbConnection;
        private ScheduledWorkflowCollection taskWorkflow;
        private ScheduledTaskAttributes attributes;
        private Dictionary<String, ScheduledStep> gridBoundSteps;
        private long libraryTaskID = -1;
        private long libraryTaskVersion = -1;

        internal ScheduledTask(ScheduledTaskCollection ParentCollection, MFRecord record) : this(ParentCollection, record, false) {
        }

        internal ScheduledTask(ScheduledTaskCollection ParentCollection, MFRecord record, bool AllowDeleted) {
            this.parent = ParentCollection;
            this.id = record.GetInt64("id");
            this.dbConnection = this.parent.dbConnection;
            this.name = record.GetString("name");
            this.projectID = record.GetInt64("projectid");
            this.description = record.GetString("description");
            this.libraryTaskID = record.GetInt64("librarytaskid");
            this.libraryTaskVersion = record.GetInt64("librarytaskversion");

            this.autoRunState = record.GetInt32("autorun");
            // Bit 0 (run as home) and bit 2 (run every login) are mutually exclusive. If stored
            // data has both set, every-login wins and the home bit is cleared, so state 5 becomes
            // 4.
            if ((Utility.IsBitSet(this.autoRunState, 0)) && (Utility.IsBitSet(this.autoRunState, 2))) {
                this.autoRunState = Utility.SetBit(this.autoRunState, 0, false);
            }
            // This is the snapshot that InternalSave compares against to decide whether a
            // server-side save is needed.
            this.originalAutoRunState = this.autoRunState;

            if (record.IsNull("screenlayout") == false) {
                this.screenLayout = record.GetByteArray("screenlayout");
            }
            // An empty layout is kept as null, so a save writes NULL rather than a zero-length
            // value.
            if ((this.screenLayout != null) && (this.screenLayout.Length == 0)) {
                this.screenLayout = null;
            }

            this.createDate = record.GetDateTime("create_date");
            this.lastUpdate = record.GetDateTime("last_update");
            this.createdBy = record.GetInt64("created_by");
            this.lastUpdatedBy = record.GetInt64("last_updated_by");
            this.deletedBy = record.GetInt64("deleted_by");

            if (record.IsNull("attributes") == false) {
                this.attributes = ScheduledTaskAttributes.LoadFromBytes(record.GetByteArray("ATTRIBUTES"));
            }
            else {
                string licenseKey="";
                if ((ParentCollection.dbConnection != null) && (ParentCollection.dbConnection.LicenseInfo != null)) {
                    licenseKey = ParentCollection.dbConnection.LicenseInfo.LicenseKey;
                }
                // With no stored attributes, defaults are built from the current version. The
                // license key is empty when the connection or its license info is absent.
                this.attributes = new ScheduledTaskAttributes(null, null, null, Utility.CurrentVersion, licenseKey, null, null, 0u, null, null);
            }

            this.steps = new ScheduledStepCollection(this.dbConnection, this, AllowDeleted);
            this.taskWorkflow = new ScheduledWorkflowCollection(this.dbConnection, this, AllowDeleted);
        }

        public ScheduledTask(DBConnection DBConnection, Int64 ScheduledTaskID) : this(DBConnection, ScheduledTaskID, false) {
        }

        public ScheduledTask(DBConnection DBConnection, Int64 ScheduledTaskID, bool AllowDeleted) {
            this.parent = null;
            this.dbConnection = DBConnection;
            MFDBReader reader = null;
            try {
                MFDBValues values = new MFDBValues();

                //ID
                values.AddInt64(ScheduledTaskID, "TASKID");

                //Query the table
                if (AllowDeleted) {
                    reader = dbConnection.ExecuteReader("SELECT * FROM MF_SCHEDULED_TASK WHERE ID=?", values);
                }
                else {
                    // DELETED_BY below zero selects only rows that are not deleted, matching the
                    // rule in IsDeleted.
                    reader = dbConnection.ExecuteReader("SELECT * FROM MF_SCHEDULED_TASK WHERE DELETED_BY<0 AND ID=?", values);
                }

                //If there are no more records, then the passed id was bad
                if (reader.Read() == false) {
                    // Raised both for an unknown ID and, when AllowDeleted is false, for a task
                    // that has been deleted.
                    throw new MFException(MFErrors.InvalidItemInstance);
                }

                //Load data from the database into our instance variables
                this.id = reader.GetInt64Value("ID");
                this.projectID = reader.GetInt64Value("PROJECTID");
                this.name = reader.GetStringValue("NAME");
                this.description = reader.GetStringValue("DESCRIPTION");
                this.libraryTaskID = reader.GetInt64Value("LIBRARYTASKID");
                this.libraryTaskVersion = reader.GetInt64Value("LIBRARYTASKVERSION");
                this.autoRunState = reader.GetInt32Value("AUTORUN");
                if ((Utility.IsBitSet(this.autoRunState, 0)) && (Utility.IsBitSet(this.autoRunState, 2))) {
                    this.autoRunState = Utility.SetBit(this.autoRunState, 0, false);
                }
                this.originalAutoRunState = this.autoRunState;

                this.screenLayout = reader.GetByteArrayValue("SCREENLAYOUT");
                if ((this.screenLayout != null) && (this.screenLayout.Length == 0)) {
                    this.screenLayout = null;
                }

                this.createDate = reader.GetDateTimeValue("create_date");
                this.lastUpdate = reader.GetDateTimeValue("last_update");
                this.createdBy = reader.GetInt64Value("created_by");
                this.lastUpdatedBy = reader.GetInt64Value("last_updated_by");
                this.deletedBy = reader.GetInt64Value("deleted_by");
                if (reader.IsNull("ATTRIBUTES") == false) {
                    this.attributes = ScheduledTaskAttributes.LoadFromBytes(reader.GetByteArrayValue("ATTRIBUTES"));
                }
                else {
                    this.attributes = new ScheduledTaskAttributes();
                }
            }
            finally {
                // The reader is closed before the step and workflow collections run their own
                // queries.
                if (reader != null) reader.Close();
            }

            //Initialize our sub-objects
            this.steps = new ScheduledStepCollection(this.dbConnection, this, AllowDeleted);
            this.taskWorkflow = new ScheduledWorkflowCollection(this.dbConnection, this, AllowDeleted);
        }

        public void Save() {
            this.InternalSave(false);
        }

        public void Save(bool ValidateRecord) {
            this.InternalSave(ValidateRecord);
        }

        internal void InternalSave(bool ValidateRecord) {
            // On a server database, an existing task that is not deleted is written only when its
            // autorun state differs from the loaded value. Name, description, layout and attribute
            // changes alone are not saved in that case.
            if ((!dbConnection.IsClientDatabase) && (!this.IsNew) && (!this.IsDeleted) && (this.autoRunState == this.originalAutoRunState)) {
                return;
            }

            // A task flagged as deleted is physically removed from the table, not updated.
            if (this.IsDeleted) {
                this.Delete();
            }
            else {
                //Construct a MFDBValues object and put all of our data fields into it
                MFDBValues values = new MFDBValues();
                values.AddString(this.name, "NAME");
                values.AddString(this.description, "DESCRIPTION");

                if (screenLayout == null) {
                    values.AddNull(ColumnDataType.MF_BlobData, "SCREENLAYOUT");
                }
                else {
                    values.AddByteArray(this.screenLayout, "SCREENLAYOUT");
                }

                values.AddByteArray(this.attributes.SaveToBytes(), "ATTRIBUTES");
                values.AddInt64(this.libraryTaskID, "LIBRARYTASKID");
                values.AddInt64(this.libraryTaskVersion, "LIBRARYTASKVERSION");
                values.AddInt32(this.autoRunState, "AUTORUN");


                // An attached task always takes its project from the owning collection's parent,
                // not from the loaded projectID field.
                if (parent == null) {
                    values.AddInt64(this.projectID, "PROJECTID");
                }
                else {
                    values.AddInt64(parent.Parent.ID, "PROJECTID");
                }

                bool UpdateRecord;
                if (this.IsNew) {
                    UpdateRecord = false;
                }
                else {
                    UpdateRecord = true;
                }

                // With validation on, an existing ID that has no row in the table is inserted
                // instead of updated. The existing ID is sent with it, so the task keeps its key.
                if ((ValidateRecord) && (this.IsNew == false)) {
                    UpdateRecord = dbConnection.IsRecordInDatabase("MF_SCHEDULED_TASK", this.ID);
                }

                //Include the key and do an Insert/Update
                if (UpdateRecord == false) {
                    // A new task sends no ID, and the value Insert returns becomes this.id. From
                    // then on IsNew is false.
                    if (!this.IsNew) values.AddInt64(this.ID, "ID");
                    this.id = dbConnection.Insert("MF_SCHEDULED_TASK", values);
                }
                else {
                    dbConnection.Update("MF_SCHEDULED_TASK", values, this.ID);
                }
            }
        }

        public void Save(bool ValidateRecord, bool IncludeAll) {
            // Task, steps and workflow commit or roll back together. Any failure undoes all of
            // them and is rethrown.
            this.dbConnection.BeginTransaction();
            try {
                SaveNoTransaction(ValidateRecord, IncludeAll, false);
                this.dbConnection.CommitTransaction();
            }
            catch {
                this.dbConnection.RollbackTransaction();
                throw;
            }
        }

        /*
         * KeepSystemFields is a secret parameter to allow the import
         * functions to keep the system fields. Don't expose in the interface.
         */
        internal void SaveNoTransaction(bool ValidateRecord, bool IncludeAll, bool KeepSystemFields) {
            // The task row is written first, so a new task has its ID assigned before its steps
            // and workflow are saved.
            this.InternalSave(ValidateRecord);

            if (IncludeAll) {
                for (int SaveCount = 0; SaveCount < this.steps.Count; SaveCount++) {
                    this.steps[SaveCount].SaveNoTransaction(ValidateRecord, IncludeAll, KeepSystemFields);
                }

                for (int SaveCount = 0; SaveCount < this.taskWorkflow.Count; SaveCount++) {
                    this.taskWorkflow[SaveCount].Save(ValidateRecord, KeepSystemFields);
                }
            }
        }

        /************************************************************************************/
        /* START: IMPORT/EXPORT SPECIFIC FUNCTIONS                                          */
        /************************************************************************************/

        public void MakeNew() {
            // An ID of -1 makes IsNew true, so the next save inserts a fresh row. Every step and
            // workflow entry is reset the same way so that the whole tree is copied. deletedBy is
            // left unchanged.
            this.id = -1;

            /*
             * We do not expose these properties to the client interface, but we do
             * keep the info, so if a client does want to know the create date of
             * a page, or the last updated date, or who updated it, they can
             * get the info from the PDK.
             */
            this.createDate = System.DateTime.Now;
            this.createdBy = dbConnection.UserID;

            //Propagate to all steps & tasks
            for (int MakeNewCount = 0; MakeNewCount < this.steps.Count; MakeNewCount++) {
                this.steps[MakeNewCount].MakeNew();
            }

            for (int MakeNewCount = 0; MakeNewCount < this.taskWorkflow.Count; MakeNewCount++) {
                this.taskWorkflow[MakeNewCount].MakeNew();
            }
        }

        /************************************************************************************/
        /* END: IMPORT/EXPORT SPECIFIC FUNCTIONS                                            */
        /************************************************************************************/


        //////////////////////////////////////////////////////////// Client Interface Functions
        #region Client Interface Functions

        /// <summary>
        /// Delete the ScheduledTask from the database.
        /// </summary>
        internal void Delete() {
            // Unsaved tasks have no row to delete.
            if (this.IsNew)
                return;
            this.dbConnection.Delete("MF_SCHEDULED_TASK", this.id);
        }

        /// <summary>
        /// Get the ID of the ScheduledTask.
        /// </summary>
        public Int64 ID {
            get { return this.id; }
        }

        /// <summary>
        /// Get the name of the ScheduledTask.
        /// </summary>
        public String Name {
            get { return this.name; }
        }

        /// <summary>
        /// Get the description of the ScheduledTask.
        /// </summary>
        public String Description {
            get { return this.description; }
        }

        /// <summary>
        /// Get the parent task collection.
        /// </summary>
        public ScheduledTaskCollection Parent {
            get { return this.parent; }
        }
        /// <summary>
        /// Get the database connection being used by the ScheduledTask (useful for serialization).
        /// </summary>
        public DBConnection DBConnection {
            get { return this.dbConnection; }
        }

        /// <summary>
        /// Get the parent ProjectID (same as Parent.Parent.ID) but does not require the parent to be loaded.
        /// </summary>
        public Int64 ProjectID {
            // A detached task answers from the stored column. An attached one follows the
            // collection, which may differ after a move.
            get {
                if (this.parent == null) {
                    return this.projectID;
                }
                else {
                    return this.parent.Parent.ID;
                }
            }
        }

        /// <summary>
        /// Get and set the autorun as home state of the ScheduledTask.
        /// </summary>
        public bool AutoRunAsHome {
            get { return Utility.IsBitSet(this.autoRunState, 0); }
            set {
                // Within one collection, at most one live task has run-as-home set. Deleted tasks
                // are ignored. Clearing another task calls this setter with false, which does not
                // loop again. Without a parent, only this task changes.
                if (this.parent != null) {
                    if (value == true) {
                        //Clear autorun from all other home tasks
                        for (int RemoveCount = 0; RemoveCount < this.parent.Count; RemoveCount++) {
                            if ((this.parent[RemoveCount].IsDeleted == false) && (this.parent[RemoveCount].AutoRunAsHome)) {
                                this.parent[RemoveCount].AutoRunAsHome = false;
                            }
                        }
                    }
                }

                this.autoRunState = Utility.SetBit(this.autoRunState, 0, value);
                // Setting the other flag to false does not trigger its exclusion logic, so the two
                // setters do not recurse into each other.
                if ((value == true) && (this.AutoRunEveryLogin == true)) {
                    this.AutoRunEveryLogin = false;
                }
            }
        }

        /// <summary>
        /// Get and set the autorun every logon state of the ScheduledTask.
        /// </summary>
        public bool AutoRunEveryLogin {
            get { return Utility.IsBitSet(this.autoRunState, 2); }
            set {
                // Within one collection, at most one live task has run-every-login set. The same
                // single-pass clearing applies as for run-as-home.
                if (this.parent != null) {
                    if (value == true) {
                        //Clear autorun from all other tasks
                        for (int RemoveCount = 0; RemoveCount < this.parent.Count; RemoveCount++) {
                            if ((this.parent[RemoveCount].IsDeleted == false) && (this.parent[RemoveCount].AutoRunEveryLogin)) {
                                this.parent[RemoveCount].AutoRunEveryLogin = false;
                            }
                        }
                    }
                }

                this.autoRunState = Utility.SetBit(this.autoRunState, 2, value);
                if ((value == true) && (this.AutoRunAsHome == true)) {
                    this.AutoRunAsHome = false;
                }
            }
        }

        /// <summary>
        /// Get and set the hidden state of the ScheduledTask.
        /// </summary>
        public bool Hidden {
            // Bit 1 is independent of the two autorun bits and has no exclusion rule.
            get { return Utility.IsBitSet(this.autoRunState, 1); }
            set {
                this.autoRunState = Utility.SetBit(this.autoRunState, 1, value);
            }
        }

        /// <summary>
        /// Get the ScheduledStepCollection (Pages) associated with the ScheduledTask.
        /// </summary>
        public ScheduledStepCollection ScheduledSteps {
            get { return this.steps; }
        }

        /// <summary>
        /// Get and set the screen layout for the ScheduledTask.
        /// </summary>
        public Byte[] ScreenLayout {
            get { return this.screenLayout; }
            set {
                this.screenLayout = value;
                // Same rule as on load: an empty array is stored as null.
                if ((this.screenLayout != null) && (this.screenLayout.Length == 0)) {
                    this.screenLayout = null;
                }
            }
        }

        /// <summary>
        /// Get the date the ScheduledTask was created.
        /// </summary>
        public DateTime CreateDate {
            get { return this.createDate; }
        }

        /// <summary>
        /// Get the date the ScheduledTask was last updated.
        /// </summary>
        public DateTime LastUpdate {
            get { return this.lastUpdate; }
        }

        /// <summary>
        /// Get the ID of the User who created the ScheduledTask.
        /// </summary>
        public Int64 CreatedBy {
            get { return this.createdBy; }
        }

        /// <summary>
        /// Get the ID of the User who last updated the ScheduledTask.
        /// </summary>
        public Int64 LastUpdateBy {
            get { return this.lastUpdatedBy; }
        }

        /// <summary>
        /// Get the ID of the User who deleted the ScheduledTask.
        /// Returns -1 if not deleted.
        /// </summary>
        public Int64 DeletedBy {
            get { return this.deletedBy; }
        }

        /// <summary>
        /// Get the new state of the ScheduledTask.
        /// </summary>
        public bool IsNew {
            // Negative IDs mean the task has never been inserted.
            get { return (this.ID < 0); }
        }

        /// <summary>
        /// Get the deleted state of the ScheduledTask.
        /// </summary>
        public bool IsDeleted {
            // -1 means not deleted. Any user ID of 0 or above marks the task as deleted.
            get { return (this.deletedBy >= 0); }
        }

        /// <summary>
        /// Mark the ScheduledTask as deleted.
        /// </summary>
        public void MarkAsDeleted() {
            // A new task has no row, so it is dropped from the collection at once and detached. A
            // stored task is only flagged here, and the row is deleted on save.
            if (this.IsNew == true) {
                this.parent.RemoveTask(this);
                this.parent = null;
            }
            else {
                this.deletedBy = this.dbConnection.UserID;
            }
        }

        /// <summary>
        /// Unmark the ScheduledTask as deleted. Used by the import functions to resurrect a
        /// previously deleted dependency so it can be referenced again.
        /// </summary>
        internal void UnmarkAsDeleted() {
            this.deletedBy = -1;
        }

        /// <summary>
        /// Get the scheduled workflow for the ScheduledTask.
        /// </summary>
        public ScheduledWorkflowCollection Workflow {
            get {
                return this.taskWorkflow;
            }
        }

        /// <summary>
        /// Gets the ScheduledTaskAttributes of the ScheduledTask.
        /// </summary>
        public ScheduledTaskAttributes Attributes {
            get { return this.attributes; }
        }

        public long LibraryTaskID
        {
            get { return libraryTaskID; }
        }

        public long LibraryTaskVersion
        {
            get { return libraryTaskVersion; }
        }

        //////////////////////////////////////////////////////////// Freshen function
        #region Freshen
        /// <summary>
        /// This method freshens this task, replacing it with the latest version of the task in the App Library
        /// and deleting the old version.
        /// </summary>
        internal ScheduledTask Freshen(bool CreateHistoryRecord) {
            // Freshening replaces this task inside the owning project's task collection, so it
            // needs that project.
            if (this.parent.Parent == null) throw new Exception("The freshen function cannot be called except for apps associated to a project.");
            if (this.IsDeleted) throw new Exception("You cannot freshen an app that has been deleted from the project.");

            LibraryTask lt = null;
            try {
                lt = new LibraryTask(DBConnection, this.libraryTaskID);
            }
            catch {
                MFDBValues vals = new MFDBValues();
                vals.AddInt64(this.libraryTaskID, "LIBRARYTASKID");
                long deletedBy = DBConnection.SelectSingleInt64("SELECT DELETED_BY FROM MF_LIBRARY_TASK WHERE ID=?", vals, -1);
                if (deletedBy >= 0) return this; // Task was deleted from the library...if we can't load it, leave it alone.
                throw new Exception("The app \"" + this.name + "\" could not be freshened because the original app could not be found in the app library.");
            }

            // Task(s) exist...
            // Add the new one and delete the old
            // Add must be done first in case some app logic depends on the old one being there
            ScheduledTask newTask = this.parent.Parent.ScheduledTasks.Add(lt, false);
            ScheduledTaskCollection ownerTasks = this.parent;
            // For a stored task this only sets deletedBy, and the row is removed when the task is
            // next saved. A new task is detached at once, so the history text below reads the
            // collection kept above.
            this.MarkAsDeleted();

            // Possibly Create a history record of this freshening
            if (CreateHistoryRecord) {
                lt.SaveToHistory("Freshened on project \"" + ownerTasks.Parent.Name + "\".  (Replaced version " + this.LibraryTaskVersion + ")");
            }

            // Assign the options that were on the deleted task to the new task
            newTask.AutoRunAsHome = this.AutoRunAsHome;
            newTask.AutoRunEveryLogin = this.AutoRunEveryLogin;
            newTask.Hidden = this.Hidden;

            return newTask;
        }
        #endregion

        #endregion

        /// <summary>
        /// This detaches the task and disposes its steps and workflow. It does not remove the task
        /// from its collection.
        /// </summary>
        public void Dispose() {
            this.parent = null;
            this.steps.Dispose();
            this.steps = null;
            this.screenLayout = null;
            this.dbConnection = null;
            this.taskWorkflow.Dispose();
            this.taskWorkflow = null;
            this.attributes = null;
            if (this.gridBoundSteps != null) {
                this.gridBoundSteps.Clear();
            }
            this.gridBoundSteps = null;
        }

        ////// START: SERIALIZATION METHODS

        public void Serialize(MFSerializer Serializer) {
            // Stream format version. The reading constructor branches on this number. A change to
            // the write order needs a new number and a matching branch there.
            Serializer.PushInt32(12);
            Serializer.PushString(this.name);
            Serializer.PushString(this.description);
            Serializer.PushInt64(this.projectID);
            Serializer.PushInt64(this.libraryTaskID);
            Serializer.PushInt64(this.libraryTaskVersion);
            // A null layout is pushed as is; no empty-array substitution happens here.
            Serializer.PushBytes(this.screenLayout);
            Serializer.PushInt64(this.id);
            Serializer.PushDate(this.createDate);
            Serializer.PushDate(this.lastUpdate);
            Serializer.PushInt64(this.createdBy);
            Serializer.PushInt64(this.lastUpdatedBy);
            Serializer.PushInt64(this.deletedBy);
            // Steps and workflow are written inline between deletedBy and the autorun state. The
            // reader must consume them at the same point.
            this.steps.Serialize(Serializer);
            this.taskWorkflow.Serialize(Serializer);
            Serializer.PushInt32(this.autoRunState);
            Serializer.PushBytes(this.attributes.SaveToBytes());
        }

        public ScheduledTask(MFSerializer Serializer) {
            //Expand version
            int Version = Serializer.GetInt32();

            this.parent = (Serializer.HasContext("PARENTTASKCOLLECTION") ? (ScheduledTaskCollection)Serializer.GetContext("PARENTTASKCOLLECTION") : null);
            // A DBCONNECTION context is required. The parent collection is optional and stays null
            // when absent.
            dbConnection = (DBConnection)Serializer.GetContext("DBCONNECTION");
            this.name = Serializer.GetString();
            this.description = Serializer.GetString();

            // Fields from older formats are read and discarded only to keep the stream position
            // aligned.
            if (Version < 11) {
                Serializer.GetInt32(); //Object Group
            }

            if (Version < 6) {
                Serializer.GetInt32(); //Security Group.
                Serializer.GetInt32(); //Report Group
                Serializer.GetInt32(); //Settings Group
            }

            this.projectID = (Version < 12) ? Serializer.GetInt32() : Serializer.GetInt64();

            if (Version < 10) {
                // Before version 10, the library link was one string of the form "id.version",
                // e.g. "42.3" gives ID 42 and version 3. Any other shape or a parse failure leaves
                // both at -1.
                String taskLibID = Serializer.GetString();
                try {
                    if (taskLibID.IndexOf(".") > 0) {
                        string[] parts = taskLibID.Split(".".ToCharArray());
                        if (parts.Length == 2) {
                            this.libraryTaskID = Convert.ToInt64(parts[0]);
                            this.libraryTaskVersion = Convert.ToInt64(parts[1]);
                        }
                    }
                }
                catch { }
            }
            else {
                this.libraryTaskID = Serializer.GetInt64();
                this.libraryTaskVersion = Serializer.GetInt64();
            }

            if (Version < 9) {
                Serializer.GetInt32(); //Bundled State
            }

            try {
                this.screenLayout = Serializer.GetBytes();
            }
            catch (Exception e) {
                // The app name is added so that a failed layout read can be traced to its task.
                throw new Exception("Error loading screen(s) for app \"" + ((this.name == null) ? "(null)" : this.name) + ": " + e.Message, e.InnerException);
            }

            this.id = Serializer.GetInt64();

            // Versions 0 to 6 and 7 to 11 use two older date encodings; version 12 and later use
            // the current one.
            if (Version < 7) {
                this.createDate = Serializer.OldGetDate(false);
                this.lastUpdate = Serializer.OldGetDate(false);
            }
            else if (Version < 12) {
                this.createDate = Serializer.OldGetDate(true);
                this.lastUpdate = Serializer.OldGetDate(true);
            }
            else {
                this.createDate = Serializer.GetDate();
                this.lastUpdate = Serializer.GetDate();
            }

            this.createdBy = Serializer.GetInt64();
            this.lastUpdatedBy = Serializer.GetInt64();
            this.deletedBy = Serializer.GetInt64();

            // Child collections can find this task through the PARENTTASK context only while they
            // deserialize. It is removed at the end.
            Serializer.AddContext("PARENTTASK" , this);

            // Streams before version 8 carry an extra integer ahead of the steps, which is
            // skipped.
            if (Version < 8) {
                Serializer.GetInt32();
                this.steps = new ScheduledStepCollection(Serializer);
            }
            else {
                this.steps = new ScheduledStepCollection(Serializer);
            }
            // A version 1 stream has no workflow, and taskWorkflow stays null.
            if (Version >= 8) {
                this.taskWorkflow = new ScheduledWorkflowCollection(Serializer);
            }
            else if (Version > 1) {
                Serializer.GetInt32();
                this.taskWorkflow = new ScheduledWorkflowCollection(Serializer);
            }

            // Versions 1 and 2 have no autorun state, so it stays 0.
            if (Version > 2) {
                if (Version == 3) {
                    bool Hidden = Serializer.GetBoolean();
                    if (Hidden == true)
                        this.autoRunState = 1;
                    else
                        this.autoRunState = 0;
                }
                else {
                    this.autoRunState = Serializer.GetInt32();
                }
                // Same both-bits rule as on database load: every-login wins over home.
                if ((Utility.IsBitSet(this.autoRunState, 0)) && (Utility.IsBitSet(this.autoRunState, 2))) {
                    this.autoRunState = Utility.SetBit(this.autoRunState, 0, false);
                }
            }
            // Versions 12 and later store serialized attributes. Versions 8 to 11 store an older
            // attributes object, which is converted using the current license key and no workflow
            // authoring attributes. Versions 5 to 7 store bytes, and anything older gets defaults.
            if (Version >= 12) {
                byte[] bytes = Serializer.GetBytes();
                this.attributes = ScheduledTaskAttributes.LoadFromBytes(bytes);
            }
            else if (Version >= 8) {
                TaskAttributes obsoleteAttrib = new TaskAttributes(Serializer);

                string licenseKey = "";
                if ((dbConnection != null) && (dbConnection.LicenseInfo != null)) {
                    licenseKey = dbConnection.LicenseInfo.LicenseKey;
                }
                this.attributes = new ScheduledTaskAttributes(obsoleteAttrib.SyncStatusStep, obsoleteAttrib.SyncMessageStep, obsoleteAttrib.ErrorStep, obsoleteAttrib.LastValidatedOnVersion, licenseKey, obsoleteAttrib.Image, obsoleteAttrib.TimerStep, obsoleteAttrib.TimerIntervalSeconds, null, obsoleteAttrib.MessageStep);
                obsoleteAttrib = null;
            }
            else if (Version > 4) {
                byte[] bytes = Serializer.GetBytes();
                this.attributes = ScheduledTaskAttributes.LoadFromBytes(bytes);
            }
            else {
                this.attributes = new ScheduledTaskAttributes();
            }
            Serializer.RemoveContext("PARENTTASK");
        }

        ////// END: SERIALIZATION METHODS
    }
}
