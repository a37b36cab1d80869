using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Collections.Generic;
using TelleRa.DotNet;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;
using TelleRa.AppRuntime;


namespace TelleRa.DotNet.Authoring
{
	/// <summary>
	/// Class representing a step of a scheduled task
	/// </summary>
	public class ScheduledStep : MFISerialize, IDisposable
	{
		/// <summary>
		/// The parent of this object
		/// </summary>
		private ScheduledStepCollection parent;
		private ScheduledWorkflowCollection workflows;
		/// <summary>
		/// Order in which this step appears on the task
		/// </summary>
		public int Ordinal;
		/// <summary>
		/// Default text prompt for this step
		/// </summary>
		public string DefaultPrompt;
		/// <summary>
		/// Step's data entry type
		/// </summary>
		private ResultType inputType;
		/// <summary>
		/// Input mechanism
		/// </summary>
		private ResultInputMechanism inputMechanism;
		/// <summary>
		/// Name of this step
		/// </summary>
		private string stepName;
		/// <summary>
		/// How often we sync this result
		/// </summary>
		private ResultSyncTypes syncType;
		/// <summary>
		/// Database ID 
		/// </summary>
		private long id;

		
		/// <summary>
		/// When the step was created
		/// </summary>
		private DateTime createDate;
		/// <summary>
		/// Last time we were updated
		/// </summary>
		private DateTime lastUpdate;
		/// <summary>
		/// Who created this step in THIS database, updated in makenew()
		/// </summary>
		private long createdBy;
		/// <summary>
		/// Who was the last one to update the step
		/// </summary>
		private long lastUpdatedBy;
		/// <summary>
		/// Who deleted this step, -1 if not
		/// </summary>
		private long deletedBy;

		
		/// <summary>
		/// The DBConnection
		/// </summary>
		private DBConnection dbConnection;
        private StepAttributes attributes;

		/// <summary>
		/// Initializes a new instance of the ScheduledStep class.
        /// Creates a new step in the given parent collection
		/// </summary>
		/// <param name="ParentCollection">Parent collection of which thiis object will be a member</param>
		/// <param name="ScheduledStepID">Step step ID</param>
		/// <param name="StepName">The name of the step in the version</param>
		internal ScheduledStep(ScheduledStepCollection ParentCollection, long ScheduledStepID, string StepName)
		{
			parent = ParentCollection;
			id = ScheduledStepID;
			dbConnection = parent.dbConnection;

			createdBy = dbConnection.UserID;
			lastUpdatedBy = -1;
			deletedBy = -1;
			// A new step is placed after the existing ones, so its ordinal equals the current
			// count.
			Ordinal = parent.Count;
			inputType = ResultType.String;
			inputMechanism = ResultInputMechanism.TextBox;
			stepName = StepName;
            attributes = new StepAttributes(null, null, null);
            workflows = new ScheduledWorkflowCollection(dbConnection, this);
		}

		/// <summary>
		/// Initializes a new instance of the ScheduledStep class
		/// This constructor creates the new ScheduledStep object. <see cref="TelleRa.DotNet.Authoring.ScheduledStep"/> class.
		/// </summary>
		/// <param name="ParentCollection">Parent collection</param>
		/// <param name="record">Object which holds the columns retrieved from the database needed to init</param>
		/// <param name="AllowDeleted">True or false</param>
		internal ScheduledStep(ScheduledStepCollection ParentCollection, MFRecord record, bool AllowDeleted, Dictionary<long, List<MFRecord> > StepWorkflows)
		{
			parent = ParentCollection;
            id = record.GetInt64("id");
			dbConnection = parent.dbConnection;

            Ordinal = record.GetInt32("ordinal");
            DefaultPrompt = record.GetString("name");
            inputType = (ResultType)record.GetInt32("inputtype");
            inputMechanism = (ResultInputMechanism)record.GetInt32("inputmechanism");

            // A barcode reader mechanism always forces the barcode input type, overriding the
            // stored one.
            if (inputMechanism == ResultInputMechanism.BarcodeReader)
            {
                inputType = ResultType.Barcode;
            }

            stepName = record.GetString("reportcolumnname");
            syncType = (ResultSyncTypes)record.GetInt32("synctype");
            try
            {
                // Attributes are built from the record even when the column is null, so values
                // kept in other columns can be used.
                if (record.IsNull("ATTRIBUTES"))
                {
                    attributes = new StepAttributes(null, null, record);
                }
                else
                {
                    attributes = new StepAttributes(null, record.GetByteArray("ATTRIBUTES"), record);
                }
            }
            catch
            {
                // Unreadable attributes fall back to empty defaults rather than failing the whole
                // load.
                attributes = new StepAttributes(null, null, null);
            }

			// Records without system columns take their dates and users from the parent task, and
			// count as not deleted.
			if(record.HasColumn("create_date"))
			{
                createDate = record.GetDateTime("create_date");
                lastUpdate = record.GetDateTime("last_update");
                createdBy = record.GetInt64("created_by");
                lastUpdatedBy = record.GetInt64("last_updated_by");
                deletedBy = record.GetInt64("deleted_by");
			}
			else
			{
				createDate = parent.Parent.CreateDate;
				lastUpdate = parent.Parent.LastUpdate;
				createdBy = parent.Parent.CreatedBy;
				lastUpdatedBy = parent.Parent.LastUpdateBy;
				deletedBy = -1;
			}

            workflows = new ScheduledWorkflowCollection(dbConnection, this, AllowDeleted, StepWorkflows);
		}

		/// <summary>
		/// Save the step
		/// </summary>
		public void Save()
		{			
			InternalSave(false, false);
        }

        /// <summary>
        /// Save the step
        /// </summary>
        /// <param name = "ValidateRecord"></param>
        public void Save(bool ValidateRecord)
        {
            InternalSave(ValidateRecord, false);
        }

        /// <summary>
        /// Save the step
        /// </summary>
        /// <param name="ValidateRecord">Insert will be determined by database ID, not step's internal ID field.</param>
        /// <param name = "KeepSystemFields" >Keep the create date, last update, created by and last updated by fields</param>
        internal void InternalSave(bool ValidateRecord, bool KeepSystemFields)
		{
			MFDBValues values = new MFDBValues();
            // The name is cut to its first 255 characters before saving.
            if (DefaultPrompt.Length > 255)
            {
                values.AddString(DefaultPrompt.Substring(0, 255), "NAME", false);
            }
            else
            {
                values.AddString(DefaultPrompt, "NAME");
            }
            values.AddInt32(Convert.ToInt32(inputType), "INPUTTYPE");
			values.AddInt32(Convert.ToInt32(inputMechanism), "INPUTMECHANISM");
			values.AddInt64(parent.Parent.ID, "TASKID");
			values.AddInt32(Ordinal, "ORDINAL");
            values.AddString(stepName, "REPORTCOLUMNNAME");
			values.AddInt32(Convert.ToInt32(syncType), "SYNCTYPE");
			values.AddByteArray(attributes.SaveToBytes(), "ATTRIBUTES");

			// System fields are written only when asked; otherwise the database layer is left to
			// set them.
			if (KeepSystemFields)
			{
				values.AddDateTime(createDate, "CREATE_DATE");
				values.AddDateTime(lastUpdate, "LAST_UPDATE");
				values.AddInt64(deletedBy, "DELETED_BY");
				values.AddInt64(createdBy, "CREATED_BY");
				values.AddInt64(lastUpdatedBy, "LAST_UPDATED_BY");
			}

			// As in the user save, "insert" true means update; false inserts a new row.
			bool insert = true;

			if(IsNew)
			{
				insert = false;
			}

			// With validation an existing ID is updated only if its row exists; otherwise it is
			// inserted keeping that ID.
			if(ValidateRecord && !IsNew)
			{
				insert = dbConnection.IsRecordInDatabase("MF_SCHEDULED_STEP", ID);
			}

			if(!insert)
			{
				if (!IsNew)
				{
					values.AddInt64(ID, "ID");
				}

				id = dbConnection.Insert("MF_SCHEDULED_STEP", values);
			}
			else
			{
				dbConnection.Update("MF_SCHEDULED_STEP", values, ID);
			}
		}
				
		/// <summary>
		/// Save the step
		/// </summary>
		/// <param name="ValidateRecord">Insert will be determined by database ID, not step's internal ID field.</param>
		/// <param name="IncludeAll">Save all steps' workflows.</param>
		public void Save(bool ValidateRecord, bool IncludeAll)
        {
		    // The step and its workflows are saved in one transaction, so a failure rolls all of
		    // them back.
		    dbConnection.BeginTransaction();

		    try
		    {
				SaveNoTransaction(ValidateRecord, IncludeAll, false);

			    dbConnection.CommitTransaction();
		    }
		    catch
		    {
			    dbConnection.RollbackTransaction();
			    throw;
		    }
		}

        /// <summary>
        /// Save the step
        /// </summary>
        /// <param name="ValidateRecord">Insert will be determined by database ID, not step's internal ID field.</param>
        /// <param name = "IncludeAll" > Save all steps' workflows.</param>
        /// <param name = "KeepSystemFields" ></param>
        internal void SaveNoTransaction(bool ValidateRecord, bool IncludeAll, bool KeepSystemFields)
		{
			InternalSave(ValidateRecord, KeepSystemFields);

		    if(IncludeAll)
		    {
			    for(int i = 0; i < workflows.Count; i++)
			    {
				    workflows[i].Save(ValidateRecord, KeepSystemFields);
			    }
		    }
		}

        /// <summary>
        /// Checks if a list exists in this step
        /// </summary>
        /// <returns>True or false</returns>
        public bool HasList()
        {
            if(attributes.ListDefinition != null)
            {
                return true;
            }

            return false;
        }

		/// <summary>
		/// Gets if a list must be selected for this step
		/// </summary>
		public bool ListRequired
		{
			get
			{
                // A list is needed only for text, integer, decimal, barcode or
                // currency input taken from a list.
                if ((inputType == ResultType.String || inputType == ResultType.Integer || inputType == ResultType.Double ||
                    inputType == ResultType.Barcode || inputType == ResultType.Currency) &&
                    (inputMechanism == ResultInputMechanism.ComboList || inputMechanism == ResultInputMechanism.ComboBox))
                {
                    return true;
                }

                return false;
			}
		}

		/// <summary>
		/// Gets the step ID
		/// </summary>
		public long ID
		{
			get
			{
				return id;
			}
		}

		/// <summary>
		/// Gets the parent collection
		/// </summary>
		public ScheduledStepCollection Parent
		{
			get
			{
				return parent;
			}
		}

		/// <summary>
		/// Gets the DBConnection 
		/// </summary>
		public DBConnection DBConnection
		{
			get
			{
				return dbConnection;
			}
		}

        /// <summary>
        /// Step attributes
        /// </summary>
        public StepAttributes Attributes
        {
            get
            {
                return attributes;
            }
        }

		/// <summary>
		/// Gets the date the item was created
		/// </summary>
		public DateTime CreateDate
		{
			get { return createDate;  }
		}
		
		/// <summary>
		/// Gets the date the item was last updated
		/// </summary>
		public DateTime LastUpdate
		{
			get { return lastUpdate;  }
		}

		/// <summary>
		/// Gets the id of the user who created the step
		/// </summary>
		public long CreatedBy
		{
			get { return createdBy;  }
		}
		/// <summary>
		/// Gets the id of the user who last updated the step
		/// </summary>
		public long LastUpdateBy
		{
			get { return lastUpdatedBy;  }
		}
		/// <summary>
		/// Gets the parent task ID
		/// </summary>
		public long TaskID
		{
			get { return parent.Parent.ID;  }
		}

		/// <summary>
		/// Gets the id of the user who deleted the step
		/// </summary>
		public long DeletedBy
		{
			get { return deletedBy;  }
		}

		/// <summary>
		/// Tells if this is a new step
		/// </summary>
		public bool IsNew
		{
			get
			{
				return ID < 0;
			}
		}

		/// <summary>
		/// Makes the current item stored in the database new
		/// </summary>
		internal void MakeNew()
		{
			id = -1;
			// Making a step new restamps its creation, and its workflows are made new too so they
			// insert with it.
			createDate = DateTime.Now;
			createdBy = dbConnection.UserID;

			for (int i = 0; i < workflows.Count; i++)
			{
				workflows[i].MakeNew();
			}
		}

		/// <summary>
		/// Gets a step's ScheduledWorkflow collection
		/// </summary>
		public ScheduledWorkflowCollection ScheduledWorkflow
		{
			get { return workflows; }
		}


        /// <summary>
        /// Gets the step input type
        /// </summary>
        public ResultType InputType
        {
            get { return inputType; }
        }

        /// <summary>
        /// Gets the input mechanism
        /// </summary>
        public ResultInputMechanism InputMechanism
        {
            get { return inputMechanism; }
        }

        /// <summary>
        /// Gets the sync type
        /// </summary>
        public ResultSyncTypes SyncType
        {
            get { return syncType; }
        }

		/// <summary>
		/// Gets the step's name
		/// </summary>
		public string StepName
		{
			get { return stepName; }
			set
			{
                string originalName = value;
                // Spaces are removed from the name, but numbered retries below build on the
                // original text with its spaces.
                string baseName = originalName.Replace(" ", "");

                if (baseName == stepName)
                {
                    // No change
                    return;
                }

                // Ensure the step name is unique in this task
                ScheduledStep tempStep = null;
                try
                {
                    tempStep = parent.GetByStepName(baseName);
                }
				catch
				{
				}

				int counter = 0;
				
				// Tries suffixes _1 to _500 until a name is free; for example "Temp" becomes
				// "Temp_1" if "Temp" is taken.
				while(tempStep != null && counter < 500)
				{
                    try
                    {
                        counter++;
                        baseName = originalName + "_" + counter;
                        tempStep = null;
                        tempStep = parent.GetByStepName(baseName);
                    }
                    catch
                    {
                    }
				}

				// Fails if no free name was found within 500 tries or the result is longer than 80
				// characters.
				if(tempStep != null || baseName.Length > 80)
				{
                    // It the system is still not unique or the name is too long, fail.
					throw new MFException(MFErrors.InvalidValue);
				}

				// The collection is told first so its lookup by name follows the rename before the
				// field changes.
				parent.RenameStep(stepName, baseName);

				stepName = baseName;
			}
		}


		/// <summary>
		/// Clean up the object
		/// </summary>
		public void Dispose()
		{
            parent = null;
            workflows.Dispose();
            workflows = null;
            dbConnection = null;
            if(attributes != null)
            {
                attributes.Dispose();
            }
            attributes = null;
		}

        /// <summary>
        /// Serialize the object
        /// </summary>
        /// <param name="Serializer">Serializer</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Format version 8; the reader below still accepts all earlier versions.
            Serializer.PushInt32(8);

            Serializer.PushInt32(Ordinal);
            Serializer.PushString(DefaultPrompt);
            Serializer.PushInt32((int)inputType);
            Serializer.PushInt32((int)inputMechanism);
            Serializer.PushString(stepName);

            workflows.Serialize(Serializer);

            Serializer.PushInt64(id);
            Serializer.PushDate(createDate);
            Serializer.PushDate(lastUpdate);
            Serializer.PushInt64(createdBy);
            Serializer.PushInt64(lastUpdatedBy);
            Serializer.PushInt64(deletedBy);
            Serializer.PushInt32((int)syncType);
            Serializer.PushBytes(attributes.SaveToBytes());
        }

		/// <summary>
		/// Create the object from a serializer
		/// </summary>
		/// <param name="Serializer">Serializer</param>
		public ScheduledStep(MFSerializer Serializer)
		{
			int version = Serializer.GetInt32();

			// These fields exist only in versions before 7 and are handed to the attributes once
			// read.
			string stepMin = null;
			string stepMax = null;
			string stepDefault = null;
			bool required = false;
			string format = "";

			parent = (ScheduledStepCollection)Serializer.GetContext("PARENTSTEPCOLLECTION");
			dbConnection = parent.dbConnection;

			Ordinal = Serializer.GetInt32();
            DefaultPrompt = Serializer.GetString();
            inputType = (ResultType)Serializer.GetInt32();
            inputMechanism = (ResultInputMechanism)Serializer.GetInt32();

            if (inputMechanism == ResultInputMechanism.BarcodeReader)
            {
                inputType = ResultType.Barcode;
            }

            // Versions before 6 carried a string here that is read and discarded.
            if (version < 6)
            {
                Serializer.GetString();
            }

            if (version < 7)
			{
                stepMin = Serializer.GetString();
                stepMax = Serializer.GetString();
				stepDefault = Serializer.GetString();
				required = Serializer.GetBoolean();
			}

			// Versions before 4 carried another discarded string before the step name.
			if (version < 4)
			{
				Serializer.GetString();
			}

			stepName = Serializer.GetString();


            if (version < 7)
			{
                format = Serializer.GetString();
			}

			// Workflows read next look up this context to find their parent step.
			Serializer.AddContext("PARENTSTEP", this);

            if (version < 8)
            {
                // Versions before 8 had an extra integer before the workflows, read and discarded.
                Serializer.GetInt32();
                workflows = new ScheduledWorkflowCollection(Serializer);
            }
            else
            {
                workflows = new ScheduledWorkflowCollection(Serializer);
            }

			Serializer.RemoveContext("PARENTSTEP");

            id = Serializer.GetInt64();

            // Dates use the old reader before version 8; the flag differs for versions before 5.
            if (version < 5)
			{
                createDate = Serializer.OldGetDate(false);
                lastUpdate = Serializer.OldGetDate(false);
			}
            else if (version < 8)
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
			
			if(version >= 2)
			{
				syncType = (ResultSyncTypes)Serializer.GetInt32();
			}
			else
			{
				// Version 1 had no sync type, so WhenNeeded is used.
				syncType = ResultSyncTypes.SyncOnlyModified;
			}

            if (version >= 8)
            {
                attributes = new StepAttributes(null, Serializer.GetBytes(), null);
            }
            else if (version >= 3)
            {
                // Versions 3 to 7 keep some values outside the attribute bytes; they are passed as
                // context for the attributes to merge, then removed.
                Serializer.AddContext("DEFAULTVALUE", stepDefault);
                Serializer.AddContext("MINVALUE", stepMin);
                Serializer.AddContext("MAXVALUE", stepMax);
                Serializer.AddContext("REQUIRED", required);
                Serializer.AddContext("FORMAT", format);

                attributes = new StepAttributes(null, Serializer.GetBytes(), null);

                Serializer.RemoveContext("DEFAULTVALUE");
                Serializer.RemoveContext("MINVALUE");
                Serializer.RemoveContext("MAXVALUE");
                Serializer.RemoveContext("REQUIRED");
                Serializer.RemoveContext("FORMAT");
            }
            else
            {
                // Versions 1 and 2 have no attribute bytes, so attributes are built from the loose
                // values read above.
                attributes = new StepAttributes(null, null, null);
                attributes.SetPreviousValues(stepDefault, stepMin, stepMax, format, InputType);
            }
        }
	}
}
