using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

using TelleRa;
using TelleRa.DotNet.Database;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Authoring
{
    /// <summary>Used to store information about a library step of a workflow.
    /// All LibraryStep items are owned by a parent collection of LibraryStep 
    /// items.</summary>
    /// <remarks>Not to be confused with a LibraryWorkflow item.</remarks>
    public class LibraryStep : MFISerialize, IDisposable
    {
        #region Variables

        /// <summary>The collection that this workflow belongs to</summary>
        internal LibraryStepCollection parent;
        /// <summary>The collection of LibraryWorkflow items that are associated with this LibraryStep item</summary>
        LibraryWorkflowCollection workflows;
        /// <summary>The ordinal of this LibraryStep in it's parent collection</summary>
        int ordinal;
        /// <summary>The default prompt of this step, what the user will see for this step</summary>
        string defaultPrompt;
        /// <summary>The input type of this LibraryStep workflow, such as: integer, date, string, etc</summary>
        TelleRa.AppRuntime.ResultType inputType;
        /// <summary>When displaying the input type, the mechanism to use to collect the data for this step (like a simple text input, or a DateTimePicker control)</summary>
        TelleRa.AppRuntime.ResultInputMechanism inputMechanism;
        /// <summary>When storing data for this workflow, the name to store it as, such as: patientname, dob, etc</summary>
        /// <remarks>This, like a database column name, should not have spaces in it</remarks>
        internal string stepName = null;
        /// <summary>The ID of this LibraryStep, to generate a new ID to use for new LibraryStep items, use the GenerateID() static method.</summary>
        long id;             //Variable to hold our local unique key
        /// <summary>The create date for this LibraryStep item</summary>
        DateTime createDate;  //Variable to hold our local state
        /// <summary>The date this LibraryStep item was last updated</summary>
        DateTime lastUpdate;  //Variable to hold our local state
        /// <summary>The ID of the user that created this item</summary>
        long createdBy;      //Variable to hold our local state
        /// <summary>The ID of the user that last updated this item</summary>
        long lastUpdatedBy;  //Variable to hold our local state
        /// <summary>The ID of the user that deleted this item (-1 if not deleted)</summary>
        long deletedBy;      //Variable to hold our local state

        /// <summary>The database connection that stores the data for this LibraryStep item</summary>
        internal DBConnection dbConnection;
        /// <summary>Any special attributes associated with this step.</summary>
        internal StepAttributes attributes;
        /// <summary>
        /// Step Type
        /// </summary>
        private ResultSyncTypes syncType = ResultSyncTypes.AlwaysSyncResults;

        #endregion

        /// <summary>
        /// A new in-memory step: the ID of -1 marks it as not yet in the database, and a deletedBy
        /// of -1 marks it as not deleted.
        /// </summary>
        internal LibraryStep(LibraryStepCollection ParentCollection)
        {
            parent = ParentCollection;

            id = -1;
            dbConnection = parent.dbConnection;
            createdBy = dbConnection.UserID;
            lastUpdatedBy = -1;
            deletedBy = -1;

            // The new step takes the ordinal after the last step in the collection, whether or not
            // this step has been added to it yet.
            if (parent.Count > 0) ordinal = parent[parent.Count - 1].Ordinal + 1;
            else ordinal = 0;

            inputType = ResultType.String;
            inputMechanism = ResultInputMechanism.NotSpecified;

            defaultPrompt = "";
            // The default name goes through the StepName setter, so it is cleaned up and given a
            // numbered suffix if it clashes. stepName is still null at this point, so no rename
            // event is raised.
            StepName = "Step_" + (ParentCollection.Count + 1);

            attributes = new StepAttributes(this, null, null);
            workflows = new LibraryWorkflowCollection(dbConnection, this, null);
        }

        /// <summary>Builds a LibraryStep from a database record</summary>
        /// <param name="ParentCollection">The collection this step belongs to</param>
        /// <param name="record">The database record holding this step's data</param>
        /// <param name="StepWorkflows">The workflow records of the steps, keyed by step ID</param>
        internal LibraryStep(LibraryStepCollection ParentCollection, MFRecord record, Dictionary<long, List<MFRecord>> StepWorkflows)
        {
            parent = ParentCollection;
            id = record.GetInt64("id");
            dbConnection = parent.dbConnection;
            ordinal = record.GetInt32("ordinal");
            defaultPrompt = record.GetString("name");
            inputType = (ResultType)record.GetInt32("inputtype");
            inputMechanism = (ResultInputMechanism)record.GetInt32("inputmechanism");
            // Offline steps are always loaded as comments, whatever input type is stored.
            if (inputMechanism == ResultInputMechanism.Offline)
                inputType = ResultType.UserComment;
            stepName = record.GetString("reportcolumnname");
            syncType = (ResultSyncTypes)record.GetInt32("synctype");
            // Attributes that cannot be read are replaced with defaults, so one bad attribute blob
            // does not stop the step from loading.
            try
            {
                if (record.IsNull("attributes"))
                    attributes = new StepAttributes(InputType, record);
                else
                    attributes = new StepAttributes(this, record.GetByteArray("attributes"), record);
            }
            catch
            {   //Attributes could not be read - fall back to defaults
                attributes = new StepAttributes(InputType, null);
            }
            // Older records keep colours and bold in a resulttag column; those values are copied
            // over the attributes just built.
            if (record.HasColumn("resulttag"))
                ConvertOldResultTag(record.GetString("resulttag"));

            // A null date is replaced with the current time, so these fields are never left at
            // their default value after a load.
            if (record.IsNull("create_date"))
                createDate = DateTime.Now;
            else
                createDate = record.GetDateTime("create_date");
            if (record.IsNull("last_update"))
                lastUpdate = DateTime.Now;
            else
                lastUpdate = record.GetDateTime("last_update");

            createdBy = record.GetInt64("created_by");
            lastUpdatedBy = record.GetInt64("last_updated_by");
            deletedBy = record.GetInt64("deleted_by");

            workflows = new LibraryWorkflowCollection(dbConnection, this, StepWorkflows);
        }   //End of database record constructor

        /// <summary>This method saves any changes that have been made to this LibraryStep to the database.</summary>
        public void Save()
        {
            Save(false);
        }

        /// <summary>This method saves any changes that have been made to this LibraryStep to the database.</summary>
        public void Save(bool ValidateRecord)
        {
            // Saving a step that is marked as deleted removes its record instead of writing it.
            if (IsDeleted)
            {
                Delete();
                return;
            }

            MFDBValues values = new MFDBValues();
            values.AddString(defaultPrompt, "NAME");
            values.AddInt32((int)inputType, "INPUTTYPE");
            values.AddInt32((int)inputMechanism, "INPUTMECHANISM");
            values.AddInt64(parent.Parent.ID, "TASKID");
            values.AddInt32(ordinal, "ORDINAL");
            values.AddString(stepName, "REPORTCOLUMNNAME");
            values.AddInt32((int)SyncType, "SYNCTYPE");
            values.AddByteArray(attributes.SaveToBytes(), "ATTRIBUTES");

            //Update the database if needed 
            bool UpdateSuccess = !IsNew;
            // With validation on, an existing ID that is missing from the table is inserted again
            // under the same ID, instead of updating a row that is not there.
            if (ValidateRecord && !IsNew)
                UpdateSuccess = dbConnection.IsRecordInDatabase("MF_LIBRARY_STEP", ID);
            if (UpdateSuccess)
            {
                // Writing -1 clears the deleted marker on the stored row every time an existing
                // record is updated.
                values.AddInt64(-1, "DELETED_BY");
                dbConnection.Update("MF_LIBRARY_STEP", values, ID);
            }
            else
            {
                if (!IsNew)
                    values.AddInt64(ID, "ID");
                // A new step takes the ID the insert returns, so IsNew becomes false after its
                // first save.
                id = dbConnection.Insert("MF_LIBRARY_STEP", values);
            }   //End of if we're updating an existing record or inserting a new one
        }

        /// <summary>This method saves any changes that have been made to this LibraryStep, and it's supporting objects to the database</summary>
        public void Save(bool ValidateRecord, bool IncludeAll)
        {
            // The step and its workflows are saved in one transaction; any failure rolls all of
            // them back and the exception is thrown again.
            dbConnection.BeginTransaction();
            try
            {
                SaveNoTransaction(ValidateRecord, IncludeAll);
                dbConnection.CommitTransaction();
            }
            catch (Exception Ex)
            {
                dbConnection.RollbackTransaction();
                throw Ex;
            }
        }   //End of Save

        /// <summary>Saves this library step to a scheduled task in a given scheduled task ID</summary>
        internal void SaveToScheduledTask(long ScheduledTaskID)
        {
            // Always inserts a new scheduled-step row; the workflows are then saved under the ID
            // that row receives.
            MFDBValues values = new MFDBValues();
            values.AddString(defaultPrompt, "NAME");
            values.AddInt32((int)inputType, "INPUTTYPE");
            values.AddInt32((int)inputMechanism, "INPUTMECHANISM");
            values.AddInt64(ScheduledTaskID, "TASKID");
            values.AddInt32(ordinal, "ORDINAL");
            values.AddString(stepName, "REPORTCOLUMNNAME");
            values.AddInt32((int)syncType, "SYNCTYPE");
            values.AddByteArray(attributes.SaveToBytes(), "ATTRIBUTES");

            long StepID = dbConnection.Insert("MF_SCHEDULED_STEP", values);

            for (int i = 0; i < workflows.Count; i++)
                workflows[i].SaveToScheduledStep(StepID);
        }

        /// <summary>This method saves any changes that have been made to this LibraryStep, and it's supporting objects to the database</summary>
        internal void SaveNoTransaction(bool ValidateRecord, bool IncludeAll)
        {
            // The step is saved before its workflows, so a newly inserted step has its ID before
            // the workflows are written.
            Save(ValidateRecord);
            if (IncludeAll)
            {
                workflows.Save(ValidateRecord);
            }
        }   //End of Save

        /// <summary>Checks if this step has a list for it's input</summary>
        public bool HasList { get { return attributes.ListDefinition != null; } }

        /// <summary>Returns true if this step requires a list, such as a jump-list select, but no list defined</summary>
        public bool ListRequired()
        {
            // A list is required only when a jump-list mechanism is paired with one of these plain
            // input types; every other pairing returns false.
            if (inputType == ResultType.String ||
                inputType == ResultType.String ||
                inputType == ResultType.Integer ||
                inputType == ResultType.Double ||
                inputType == ResultType.Currency)
                if (inputMechanism == 
                    ResultInputMechanism.ComboList ||    //Added JumpEditableList support
                    inputMechanism == ResultInputMechanism.ComboBox) return true;
            return false;
        }

        /// <summary>Marks this library step, and it's sub-objects, as deleted, and to be removed from the database on next save.</summary>
        internal void Delete()
        {
            // A step that was never saved has no row to delete.
            if (IsNew)
                return;

            dbConnection.Delete("MF_LIBRARY_STEP", id);
            for (int i = 0; i < workflows.Count; i++)
                workflows[i].Delete();
        }   //End of Delete

        /// <summary>Marks this LibraryStep for deletion, as well as all sub-items.</summary>
        public void MarkAsDeleted()
        {
            // An unsaved step is simply taken out of its collection, and the step after it closes
            // the gap. A saved step stays in the collection until the next save deletes its row.
            if (IsNew)
            {   //If the job is only stored in memory, remove it from memory.
                if (parent != null)
                {
                    parent.RemoveStep(this);
                    parent.RenumberOrdinals();
                    parent.Parent.OnStepChange(LibraryStepChange.StepDeleted, this, null);
                }   //End of if we have a parent to remove from
                parent = null;  //Remove from this object's parent
                return;         //Exit this method early
            }   //End of if this step is not in the database, mark it as deleted and be done.

            // Marking by user ID makes IsDeleted true; the row is only removed when Save calls
            // Delete.
            deletedBy = dbConnection.UserID;
            for (int i = 0; i < workflows.Count; i++)
                workflows[i].MarkAsDeleted();

            // The ordinals are renumbered here even though this step is still in the collection.
            parent.RenumberOrdinals();
            parent.Parent.OnStepChange(LibraryStepChange.StepDeleted, this, null);
        }   //End of MarkAsDeleted

        /// <summary>Resets all IDs to -1 indicating this step as new.</summary>
        internal void MakeNew()
        {
            // Sets the ID back to -1 so that the next save inserts a copy. Deleted workflows are
            // dropped first, so they are not copied along with the rest.
            id = -1;
            createDate = DateTime.Now;
            createdBy = dbConnection.UserID;
            workflows.RemoveDeleted();
            for (int i = 0; i < workflows.Count; i++)
                workflows[i].MakeNew();
        }   //End of make new

        #region Overrides

        /// <summary>Generates the friendly name of this LibraryStep item for display</summary>
        /// <returns>Returns the friendly name of this LibraryStep item for display</returns>
        public override string ToString()
        {
            return stepName;
        }

        #endregion

        #region Support Logic

        /// <summary>Sets the value of the ordinal in this LibraryStep collection.</summary>
        /// <remarks>This is for internal use only- don't use it elsewhere.</remarks>
        internal void SetOrdinalValue(int NewOrdinal)
        {
            ordinal = NewOrdinal;
        }   //End of SetOrdinalValue

        /// <summary>Parses an older result tag infomation from a string to new style options</summary>
        /// <param name="ResultTag">The string of the old result tag credentials</param>
        private void ConvertOldResultTag(string ResultTag)
        {
            if (ResultTag == null || ResultTag.Length == 0)
                return;
            // The old format is seven colon-separated values. For example "255:255:255:0:0:0:1"
            // gives a white background, black text and bold. Any other count is ignored.
            string[] PreviousValues = ResultTag.Split(new char[] { ':' });
            if (PreviousValues.Length == 7)
            {   //Old values stored in ResultTag are valid, let's transfer them over
                try 
                {
                    // Numbers that are not valid or are out of range throw, and the catch then
                    // keeps the existing attributes. Any colour already set before the failure
                    // stays set.
                    attributes.BackColor = Color.FromArgb(
                        Convert.ToInt32(PreviousValues[0]),
                        Convert.ToInt32(PreviousValues[1]),
                        Convert.ToInt32(PreviousValues[2])
                    );
                    attributes.ForeColor = Color.FromArgb(
                        Convert.ToInt32(PreviousValues[3]),
                        Convert.ToInt32(PreviousValues[4]),
                        Convert.ToInt32(PreviousValues[5])
                    );
                    attributes.FontBold = (PreviousValues[6] == "1");
                }   //End of try for a conversion
                catch { /* */ }     //Ignore errors
            }   //Old values valid
        }   //End of ConvertOldResultTag

        #endregion

        #region Properties

        /// <summary>Gets the ID of this LibraryStep item</summary>
        public long ID { get { return id; } }

        /// <summary>Gets the parent LibraryStepCollection of this LibraryStep</summary>
        public LibraryStepCollection Parent { get { return parent; } }

        /// <summary>Gets the date this LibraryStep was created</summary>
        /// <remarks>May return DateTime.MinValue if in-memory or still incomplete</remarks>
        public DateTime CreateDate { get { return createDate; } }

        /// <summary>Gets the date this LibraryStep was last saved</summary>
        /// <remarks>May return DateTime.MinValue if in-memory or still incomplete</remarks>
        public DateTime LastUpdate { get { return lastUpdate; } }

        /// <summary>Gets the user ID of the person who created this step</summary>
        /// <remarks>May return -1 if in-memory or still incomplete</remarks>
        public long CreatedBy { get { return createdBy; } }

        /// <summary>Gets the user ID of the person who last updated this step</summary>
        /// <remarks>May return -1 if in-memory or still incomplete</remarks>
        public long LastUpdateBy { get { return lastUpdatedBy; } }

        /// <summary>Gets the user ID of the person who deleted this step</summary>
        /// <remarks>"&gt;= 0" if item has been deleted</remarks>
        public long DeletedBy { get { return deletedBy; } }

        /// <summary>Gets the ID of the task that owns this library step</summary>
        public long TaskID { get { return parent.Parent.ID; } }

        /// <summary>Gets the ordinal of this step in the task it belongs to.</summary>
        public int Ordinal { get { return ordinal; } }

        /// <summary>Checks if this LibraryStep is new (in memory) or already exists in the database</summary>
        public bool IsNew { get { return ID < 0; } }
        /// <summary>Checks if this LibraryStep has been marked as deleted</summary>
        public bool IsDeleted { get { return deletedBy >= 0; } }

        /// <summary>Gets a flag showing if this step can store data, where pages and images cannot store data.</summary>
        public bool CanStoreData
        {
            // Deleted steps, and the page, image and comment types, never store data.
            get { return deletedBy < 0 && inputType != ResultType.Page && inputType != ResultType.Image && inputType != ResultType.UserComment;}
        }   //End of CanStoreData

        /// <summary>Gets the collection of LibraryWorkflow items that are associated with this LibraryStep item</summary>
        public LibraryWorkflowCollection LibraryWorkflow { get { return workflows; } }

        /// <summary>Gets the special attributes object associated with this step.</summary>
        public StepAttributes Attributes { get { return attributes; } }
        /// <summary>Gets the ListDefinition for this step, or null</summary>
        public ListDefinition ListDefinition { get { return attributes.ListDefinition; } }

        /// <summary>[Obsolete] See StepName Property.</summary>
        [Obsolete("Report column name has now been renamed to what it actually is- the step's name.  Please use the StepName property instead.", true)]
        public string ReportColumnName { get { return StepName; } set { StepName = value; } }

        /// <summary>Gets or sets the name that this step will be known as when reporting.</summary>
        /// <remarks>No spaces, all alpha-numeric, plus underscore.  Values are trimmed at 255 characters.</remarks>
        public string StepName
        {
            get { return stepName; }
            set {
                string OldStepName = stepName;
                string NewStepName = value;
                // Checks are made against the cleaned-up name, so two inputs that clean to the
                // current name count as no change.
                string ValidStepName = AuthoringUtility.MakeValidDBName(NewStepName);
                if (ValidStepName == stepName)
                    return;     //No change

                // A change only in letter case keeps the name as it is typed, with no uniqueness
                // check and no numbered suffix.
                if (ValidStepName != null && stepName != null && ValidStepName.ToLower() == stepName.ToLower())
                {   //If the only difference is case, we don't need to change the actual name
                    stepName = ValidStepName;
                    //Yeah, it's a bit odd, but it officially updates the displayed name.
                }
                else
                {
                    //Is this name unique?
                    int iMaxAttempts = 0;
                    NewStepName = ValidStepName;
                    // Tries base_1, base_2 and so on, up to 500 attempts. For example, if "Dose"
                    // and "Dose_1" are both taken, the step is named "Dose_2".
                    while (parent.HasStepName(ValidStepName) && iMaxAttempts < 500)
                    {
                        try
                        {
                            iMaxAttempts++;
                            ValidStepName = NewStepName + "_" + iMaxAttempts.ToString();
                        }
                        catch { /* */ }    //Continue with loop- name is not unique
                    }   //End of while not unique
                    // When all 500 suffixes are taken, the setter throws and the name stays as it
                    // was.
                    if (iMaxAttempts >= 500)
                        throw new MFException(MFErrors.InvalidOperation, "The step name is not unique and cannot be made unique.  Please use a different step name.");
                    //We've looped thru the unique-generate # attempts, and gotten a unique name - store it.
                    stepName = ValidStepName;
                }   //OK - we have a name that is different from what it was on a case-insensitive check
                //Notify anyone that was listening for the update.
                if (OldStepName != null) parent.Parent.OnStepChange(LibraryStepChange.StepRenamed, this, OldStepName);
            }
        }   //End of StepName get/set

        /// <summary>Gets or sets the input type of this LibraryStep</summary>
        /// <remarks>Setting the input type to one of: input, decimal, list or voice, Image, Page, None
        /// can cause special things to happen with this LibraryStep's LibraryWorkflow collection</remarks>
        public TelleRa.AppRuntime.ResultType InputType
        {
            get { return inputType; }
            set { 
                if (inputType == value) return;
                TelleRa.AppRuntime.ResultType OldValue = inputType;
                inputType = value;
                parent.Parent.OnStepChange(LibraryStepChange.InputTypeChanged, this, OldValue);
            }
        }

        /// <summary>Gets or sets the sync type of this LibraryStep</summary>
        /// <remarks>Steps that cannot store data, such as pages, images and comments, always have no sync type</remarks>
        public TelleRa.AppRuntime.ResultSyncTypes SyncType
        {
            get
            {
                // Steps that cannot hold data always report None, whatever sync value is stored,
                // so saves and serialization write None for them.
                if (inputType == ResultType.Page || inputType == ResultType.Image || inputType == ResultType.UserComment)
                    return ResultSyncTypes.NeverSyncResults;
                return syncType;
            }
            set
            {
                // Setting a sync type on a page, image or comment step stores None instead.
                if (inputType == ResultType.Page || inputType == ResultType.Image || inputType == ResultType.UserComment)
                    syncType = ResultSyncTypes.NeverSyncResults;
                else
                    syncType = value;
            }
        }

        /// <summary>Gets or sets the default prompt for this LibraryStep</summary>
        public string DefaultPrompt
        {
            get { return defaultPrompt; }
            set {
                if (defaultPrompt == value) return;
                string OldValue = defaultPrompt;
                // A null prompt is stored as empty, and anything longer than 255 characters is cut
                // to its first 255.
                if (value == null)
                    defaultPrompt = "";
                else
                    if (value.Length > 255)
                        defaultPrompt = value.Substring(0, 255);
                    else
                        defaultPrompt = value;
                parent.Parent.OnStepChange(LibraryStepChange.DefaultPromptChanged, this, OldValue);
            }
        }   //End of DefaultPrompt

        /// <summary>Gets or sets the Input Mechanism to use when displaying this step, such as list select, single edit, etc.</summary>
        public ResultInputMechanism InputMechanism
        {
            get { return inputMechanism; }
            set { 
                if (inputMechanism == value) return;
                ResultInputMechanism OldValue = inputMechanism;
                inputMechanism = value;
                parent.Parent.OnStepChange(LibraryStepChange.InputMechanismChanged, this, OldValue);
            }
        }

        #endregion

        #region Serializable Members

        /// <summary>Serializes the library step information</summary>
        public void Serialize(MFSerializer Serializer)
        {
            // Format version 7. Deserialization reads these fields in this exact order and uses
            // the version to skip or convert older fields, so any new field must go at the end and
            // raise the version.
            Serializer.PushInt32(7);
            Serializer.PushInt32(ordinal);
            Serializer.PushString(defaultPrompt);
            Serializer.PushInt32((int)inputType);
            Serializer.PushInt32((int)inputMechanism);
            Serializer.PushString(stepName);
            Serializer.PushInt64(id);
            Serializer.PushDate(createDate);
            Serializer.PushDate(lastUpdate);
            Serializer.PushInt64(createdBy);
            Serializer.PushInt64(lastUpdatedBy);
            Serializer.PushInt64(deletedBy);
            Serializer.PushObject<LibraryWorkflowCollection>(workflows);        //Push the LibraryWorkflowCollection to serialize
            Serializer.PushInt32((Int32)SyncType);       //Added sync type
            Serializer.PushBytes(attributes.SaveToBytes());       //Added step attributes
        }   //End of Serialize

        /// <summary>Deserializes a LibraryStep</summary>
        /// <remarks>Requires a context with "LIBRARYSTEPCOLLECTION" having a reference to the parent object</remarks>
        internal LibraryStep(MFSerializer Serializer)
        {
            int Version = Serializer.GetInt32();
            // The parent must already be in the serializer context, because dbConnection and the
            // ID handling below both depend on it.
            if (Serializer.HasContext("LIBRARYSTEPCOLLECTION"))
                parent = (LibraryStepCollection)Serializer.GetContext("LIBRARYSTEPCOLLECTION");
            else
                throw new Exception("The library step needs a parent collection to deserialize.");

            string MinimumValue = null;
            string MaximumValue = null;
            string DefaultValue = null;
            bool RequiredValue = false;
            string FormatValue = "";
            string OldResultTag = null;

            dbConnection = parent.dbConnection;

            ordinal = Serializer.GetInt32();
            defaultPrompt = Serializer.GetString();
            if (defaultPrompt == null) defaultPrompt = "";
            inputType = (ResultType)Serializer.GetInt32();
            inputMechanism = (ResultInputMechanism)Serializer.GetInt32();
            if (inputMechanism == ResultInputMechanism.Offline)
                inputType = ResultType.UserComment;
            // Older versions have extra fields in the middle of the stream. Each one has to be
            // read, even if it is then thrown away, so that the fields after it line up.
            if (Version < 7)
                Serializer.GetString();     //Old length value, not valid anymore
            if (Version < 6)
            {   //Read in old style comment statistics
                MinimumValue = Serializer.GetString();
                MaximumValue = Serializer.GetString();
                DefaultValue = Serializer.GetString();
                RequiredValue = Serializer.GetBoolean();
            }
            if (Version < 4)
                OldResultTag = Serializer.GetString();
            stepName = Serializer.GetString();
            
            if (Version < 6)
                FormatValue = Serializer.GetString();
                
            id = Serializer.GetInt64();
            if (Version >= 7)
            {
                createDate = Serializer.GetDate();
                lastUpdate = Serializer.GetDate();
            }
            else
            {
                // Dates written before version 7 use the older date format, and version 5 changed
                // that format again.
                createDate = Serializer.OldGetDate(Version >= 5);
                lastUpdate = Serializer.OldGetDate(Version >= 5);
            }

            createdBy = Serializer.GetInt64();
            lastUpdatedBy = Serializer.GetInt64();
            deletedBy = Serializer.GetInt64();

            // Unless the data is loaded as the existing records, the step's identity and history
            // are reset. This makes the next save insert copies instead of overwriting the
            // originals.
            if (!Parent.Parent.DeserializeExisting)
            {   //Wipe existing data so family save/saveas copies the records
                id = -1;
                createDate = DateTime.Now;
                lastUpdate = Utility.NullDate;
                createdBy = dbConnection.UserID;
                lastUpdatedBy = -1;
                deletedBy = -1;
            }   //End of clearing existing data/record history

            // The workflow collection being read finds this step through this context entry, which
            // is removed again once it has been read.
            Serializer.AddContext("PARENTWORKFLOWLIBRARYCOLLECTIONOBJECT", this);
            if (Version >= 7)
                workflows = Serializer.GetObject<LibraryWorkflowCollection>();
            else
            {   //This is needed because the object serializes an extra int32 - an object type- no longer required
                Serializer.GetInt32();
                workflows = Serializer.GetObject<LibraryWorkflowCollection>();
            }

            Serializer.RemoveContext("PARENTWORKFLOWLIBRARYCOLLECTIONOBJECT");
            // Version 1 data has no sync type and is loaded as Synchronize.
            if (Version >= 2) syncType = (ResultSyncTypes)Serializer.GetInt32();
            else syncType = ResultSyncTypes.AlwaysSyncResults;
            // Bundles the older min, max, default, required and format values into one record so
            // the attributes can take them over. For newer versions these are still null, false
            // and empty.
            MFRecords RecordGenerator = new MFRecords(new List<string>(new string[]{
                "DEFAULVALUE", "MINVALUE", "MAXVALUE", "REQUIRED", "FORMAT"}));
            RecordGenerator.AddRecord(new object[]{DefaultValue, MinimumValue, MaximumValue, RequiredValue, FormatValue});
            if (Version >= 7) attributes = new StepAttributes(this, Serializer.GetBytes(), RecordGenerator[0]);
            else if (Version >= 3) attributes = new StepAttributes(this, Serializer.GetBytes(), RecordGenerator[0]);
            else
            {
                // Versions 1 and 2 have no attribute bytes, so the attributes are built from the
                // input type and the older values.
                attributes = new StepAttributes(InputType, null);
                attributes.SetPreviousValues(DefaultValue, MinimumValue, MaximumValue, FormatValue, InputType);
            }   //End of pre version 3 comment attributes handling
            ConvertOldResultTag(OldResultTag);
        }   //End of deserialize constructor

        /// <summary>If you serialize this library step, you need to call this method to clean-up it's memory</summary>
        public void Dispose()
        {
            // The parent and connection are cleared first; any use of this step after Dispose will
            // fail.
            parent = null;
            dbConnection = null;
            attributes.Dispose();
            workflows.Dispose();
        }   //End of Dispose

        #endregion
    }   //End of LibraryStep
}   //End of TelleRa.DotNet.Authoring
