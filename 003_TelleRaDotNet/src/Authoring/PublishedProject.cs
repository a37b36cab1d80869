/*
 * Turns a scheduled project into a self-contained export snapshot and writes it to, or reads it
 * from, an MFSerializer stream. PublishedProject copies the project's metadata, builds one
 * ProjectPublishApp per scheduled task and one ProjectPublishItem per assigned data row, and
 * collects the dynamic data definitions. Each reading constructor consumes fields in the same
 * order its Serialize writes them, with version bytes deciding which fields exist.
 * PublishedProject stores its version in the serializer context "PUBLISHEDPROJECT_VERSION" before
 * the item lists are written or read, because ProjectPublishItem reads that context in both
 * directions. ProjectPublishApp insists on the exact app version the schedule names and fails when
 * neither history nor the live library has it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TelleRa.Database;
using TelleRa.DotNet.Client;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Workflow;

namespace TelleRa.DotNet.Authoring
{
    public class PublishedProject : MFISerialize
    {

        DateTime startDate;
        DateTime endDate;
        string name;
        string description;
        ScheduledProjectType projectType;
        /// <summary>
        /// The four lists start empty, so a project with no tasks, items or definitions still
        /// serializes as empty lists rather than nulls.
        /// </summary>
        List<ProjectPublishApp> apps = new List<ProjectPublishApp>();
        List<ProjectPublishItem> items = new List<ProjectPublishItem>();
        List<DynamicDataDefinition> dataDefs = new List<DynamicDataDefinition>();
        List<ProjectPublishItem> dynamicItems = new List<ProjectPublishItem>();

        /// <summary>
        /// Copies the scalar metadata, then fills the lists from the live project. Progress may be
        /// null, and every report is guarded. Any app that cannot be resolved throws out of
        /// ProjectPublishApp's constructor and aborts the whole snapshot.
        /// </summary>
        public PublishedProject(ScheduledProject Project, IProgressHandler Progress, IRequestPassword PasswordRequestHost)
        {
            this.name = Project.Name;
            this.description = Project.Description;
            this.startDate = Project.ActivateDate;
            this.endDate = Project.DeactivateDate;
            this.projectType = Project.ProjectType;
            for (int x = 0; x < Project.ScheduledTasks.Count; x++)
            {
                if (Progress != null) Progress.Progress("Loading project apps...", -1);
                this.apps.Add(new ProjectPublishApp(Project.ScheduledTasks[x], PasswordRequestHost));
            }

            if (Progress != null) Progress.Progress("Loading project data...", -1);
            int count = Project.AssignedItems.Count;
            for (int x = 0; x < count; x++)
            {
                ScheduledProjectData d = Project.AssignedItems[x];
                // A DynamicDataDefinitionID of zero or below marks plain assigned data, which goes
                // to items. A positive ID routes the row to dynamicItems, unless it is an MF_USER
                // row, which is dropped.
                if (d.DynamicDataDefinitionID <= 0)
                {
                    this.items.Add(new ProjectPublishItem(d, Project.dbConnection));
                }
                else
                {
                    // The continue also skips the progress check below for that index, so a
                    // skipped MF_USER row at a multiple of 100 produces no percentage report.
                    if (d.ObjectName == "MF_USER")
                    {
                        // Personalized apps can't have basic data
                        continue;
                    }
                    this.dynamicItems.Add(new ProjectPublishItem(d, Project.dbConnection));
                }
                // Reports every 100th row. With count 250, reports appear at x=0 (0%), x=100 (40%)
                // and x=200 (80%). The final 100% is never reported.
                if (x % 100 == 0)
                {
                    if (Progress != null) Progress.Progress("Loading project data (" + Convert.ToInt32(100.0 * (Convert.ToDouble(x) / Convert.ToDouble(count))) + "%)...", -1);
                }
            }

            if (Progress != null) Progress.Progress("Loading dynamic data definitions...", -1);
            for (int x = 0; x < Project.AssignedDynamicDataDefinitions.Count; x++)
            {
                // Stores the definition object each assignment points to, not the assignment
                // itself.
                this.dataDefs.Add(Project.AssignedDynamicDataDefinitions[x].DynamicDataDefinition);
            }
        }

        public List<ProjectPublishApp> Apps
        {
            get
            {
                return this.apps;
            }
        }

        public List<ProjectPublishItem> AssignedItems
        {
            get
            {
                return this.items;
            }
        }

        public List<ProjectPublishItem> AdditionalItems
        {
            get
            {
                return this.dynamicItems;
            }
        }

        public List<DynamicDataDefinition> DynamicDataDefinitions
        {
            get
            {
                return this.dataDefs;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
        }

        public DateTime ActivateDate
        {
            get
            {
                return this.startDate;
            }
        }

        public DateTime DeactivateDate
        {
            get
            {
                return this.endDate;
            }
        }

        public ScheduledProjectType ProjectType
        {
            get
            {
                return this.projectType;
            }
        }
          
        /// <summary>
        /// Checks each app's authoring attributes against the given engine and stops at the first
        /// failure. The new exception names the app and the project and appends the original
        /// message, but does not keep the original exception as its inner exception.
        /// </summary>
        public void ValidateWorkflow(WorkflowDesignTimeEngine WorkflowEngine)
        {
            foreach (ProjectPublishApp app in this.apps)
            {
                try
                {
                    app.Task.Attributes.AuthoringAttributes.VerifyFunctionAvailability(WorkflowEngine);
                }
                catch (Exception ex)
                {
                    throw new Exception("The app \"" + app.Task.Name + "\" on project \"" + Name + "\" requires workflow functions that are not installed on this system.\r\n" + ex.Message);
                }
            }
        }  
          
        #region MFISerialize Members

        /// <summary>
        /// Writes format version 5. The field order here must match the reading constructor
        /// exactly: version, two dates, name, description, apps, items, dynamic items, definitions,
        /// then the type byte.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            byte version = 5;
            // The context must be set before the item lists are pushed, because
            // ProjectPublishItem.Serialize reads it from the serializer.
            Serializer.AddContext("PUBLISHEDPROJECT_VERSION", version);
            Serializer.PushByte(version);
            Serializer.PushDate(this.startDate);
            Serializer.PushDate(this.endDate);
            Serializer.PushString(this.name);
            Serializer.PushString(this.description);
            Serializer.PushListSequentially<ProjectPublishApp>(this.apps);
            Serializer.PushListSequentially<ProjectPublishItem>(this.items);
            Serializer.PushListSequentially<ProjectPublishItem>(this.dynamicItems);
            Serializer.PushListSequentially<DynamicDataDefinition>(this.dataDefs);
            // The type is stored as a single byte, so enum values must fit in 0–255.
            Serializer.PushByte((byte)this.projectType);
        }

        /// <summary>
        /// Reads any stream version. Before 5, dates use OldGetDate. Before 2, apps are bare
        /// LibraryTask lists. Before 3, there are no dynamic items. Before 4, there is no type
        /// byte.
        /// </summary>
        public PublishedProject(MFSerializer Serializer)
        {
            this.apps = new List<ProjectPublishApp>();
            this.items = new List<ProjectPublishItem>();
            this.dataDefs = new List<DynamicDataDefinition>();
            this.dynamicItems = new List<ProjectPublishItem>();

            byte version = Serializer.GetByte();
            // Registered before the item lists are read, so each ProjectPublishItem can tell
            // whether its instance ID carries a type tag.
            Serializer.AddContext("PUBLISHEDPROJECT_VERSION", version);
            this.startDate = (version >= 5) ? Serializer.GetDate() : Serializer.OldGetDate(true);
            this.endDate = (version >= 5) ? Serializer.GetDate() : Serializer.OldGetDate(true);
            this.name = Serializer.GetString();
            this.description = Serializer.GetString();
            if (version < 2)
            {
                // Old apps have their authoring attributes saved WITH the app (old design time editor), so we can re-use them.
                List<LibraryTask> tasks = Serializer.GetListSequentially<LibraryTask>();
                foreach (LibraryTask task in tasks)
                {
                    // Apps from these old streams carry no auto-run or hidden flags, so the
                    // internal constructor sets them all to false.
                    this.apps.Add(new ProjectPublishApp(task));
                }
            }
            else
            {
                this.apps = Serializer.GetListSequentially<ProjectPublishApp>();
            }
            this.items = Serializer.GetListSequentially<ProjectPublishItem>();
            if (version >= 3)
            {
                this.dynamicItems = Serializer.GetListSequentially<ProjectPublishItem>();
            }
            else
            {
                this.dynamicItems = new List<ProjectPublishItem>();
            }
            this.dataDefs = Serializer.GetListSequentially<DynamicDataDefinition>();
            // Streams before version 4 carry no type byte. They default to Deployment.
            if (version >= 4)
            {
                this.projectType = (ScheduledProjectType)Serializer.GetByte();
            }
            else
            {
                this.projectType = ScheduledProjectType.Deployment;
            }
        }


        #endregion
    }


    /// <summary>
    /// One data row chosen for export: the table (object) name, an instance ID that is either Int64
    /// or string, and a display name captured when the snapshot was made.
    /// </summary>
    public class ProjectPublishItem : MFISerialize
    {
        string objectName;
        object instanceID;
        string name;

        /// <summary>
        /// Looks up a display name by selecting the object's name column for the row with this ID.
        /// A null connection, a null result or any exception all yield "(Not available)", so this
        /// constructor never fails on lookup.
        /// </summary>
        public ProjectPublishItem(ScheduledProjectData ProjectData, DBConnection DBConnection)
        {
            this.objectName = ProjectData.ObjectName;
            this.instanceID = ProjectData.InstanceID;
            if (DBConnection == null)
            {
                this.name = "(Not available)";
            }
            else
            {
                try
                {
                    // The column comes from GetObjectInfo's ItemNameAttributeName and is built
                    // into the SQL text with the table name; only the ID value is passed as a
                    // parameter.
                    string sql = "SELECT " + DBConnection.GetObjectInfo(this.objectName, false).ItemNameAttributeName + " FROM " + this.objectName + " WHERE ID=?";
                    MFDBValues vals = new MFDBValues();
                    // Int64 IDs are bound as Int64. Any other ID type is bound as its ToString
                    // text.
                    if (this.instanceID is Int64)
                    {
                        vals.AddInt64((Int64)this.instanceID, "ID");
                    }
                    else
                    {
                        vals.AddString(this.instanceID.ToString(), "ID");
                    }
                    object nameObj = DBConnection.ExecuteSingleValue(sql, vals, true);
                    if (nameObj != null)
                    {
                        this.name = nameObj.ToString();
                    }
                    else
                    {
                        this.name = "(Not available)";
                    }
                }
                catch
                {
                    // If we get an error, this is not nescessarily a big deal:  it might be a dynamic definition object for which a name is not available
                    this.name = "(Not available)";
                }
            }
        }

        /// <summary>
        /// Enforces the Int64-or-string rule that Serialize depends on, so items built here can
        /// always be written.
        /// </summary>
        public ProjectPublishItem(string ObjectName, object InstanceID, string Name)
        {
            this.objectName = ObjectName;
            if (!(InstanceID is Int64 || InstanceID is String))
            {
                throw new Exception("Invalid instance id.  Instance IDs can only be Int64 or string.");
            }
            this.instanceID = InstanceID;
            this.name = Name;
        }

        public string ObjectName
        {
            get
            {
                return this.objectName;
            }
        }

        public object InstanceID
        {
            get
            {
                return this.instanceID;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        #region MFISerialize Members

        /// <summary>
        /// Writes the object name, a tag byte (0 for Int64, 1 for string), the ID value, then the
        /// name. Reading the context requires PublishedProject.Serialize to have added it first.
        /// The tagged layout is always written, which matches what the reader expects for version 5
        /// and later.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            byte version = (byte)Serializer.GetContext("PUBLISHEDPROJECT_VERSION");

            Serializer.PushString(this.objectName);
            if (this.instanceID is Int64)
            {
                Serializer.PushByte(0);
                Serializer.PushInt64((Int64)this.instanceID);
            }
            else if (this.instanceID is String)
            {
                Serializer.PushByte(1);
                Serializer.PushString((String)this.instanceID);
            }
            else
            {
                throw new Exception("Invalid instance id in published project.  Instance IDs can only be Int64 or string.");
            }
            Serializer.PushString(this.name);
        }

        /// <summary>
        /// Cannot be read standalone: without the project's version context it throws. Streams
        /// older than version 5 have no tag byte and only Int64 IDs.
        /// </summary>
        public ProjectPublishItem(MFSerializer Serializer)
        {
            if (!Serializer.HasContext("PUBLISHEDPROJECT_VERSION"))
            {
                throw new Exception("The project publisher item requires the serializer to have the project version context set.");
            }
            byte version = (byte)Serializer.GetContext("PUBLISHEDPROJECT_VERSION");
            this.objectName = Serializer.GetString();
            if (version < 5)
            {
                this.instanceID = Serializer.GetInt64();
            }
            else
            {
                // Only tag 0 means Int64; any other tag value is read as a string.
                if (Serializer.GetByte() == 0)
                {
                    this.instanceID = Serializer.GetInt64();
                }
                else
                {
                    this.instanceID = Serializer.GetString();
                }
            }
            this.name = Serializer.GetString();
        }
        #endregion
    }


    /// <summary>
    /// One exported app: three display flags copied from the schedule plus the full LibraryTask it
    /// runs.
    /// </summary>
    public class ProjectPublishApp : MFISerialize
    {

        bool autoRunAsHome;
        bool autoRunEveryLogin;
        bool hidden;
        LibraryTask task;

        /// <summary>
        /// Copies the schedule's flags, then resolves the library app. Any lookup failure is
        /// rethrown with the name found at Task.Parent.Parent, so that chain must be populated.
        /// </summary>
        public ProjectPublishApp(ScheduledTask Task, IRequestPassword PasswordRequestHost)
        {
            this.autoRunAsHome = Task.AutoRunAsHome;
            this.autoRunEveryLogin = Task.AutoRunEveryLogin;
            this.hidden = Task.Hidden;
            try
            {
                this.task = FindTask(Task, PasswordRequestHost);
            }
            catch (Exception ex)
            {
                throw new Exception("Cannot create a deployment including project \"" + Task.Parent.Parent.Name + "\" because of an error: " + ex.Message);
            }
        }

        /// <summary>
        /// PublishedProject uses this for streams older than version 2, where only the task was
        /// stored.
        /// </summary>
        internal ProjectPublishApp(LibraryTask Task)
        {
            this.autoRunAsHome = false;
            this.autoRunEveryLogin = false;
            this.hidden = false;
            this.task = Task;
        }

        public bool AutoRunAsHome
        {
            get
            {
                return this.autoRunAsHome;
            }
        }

        public bool AutoRunEveryLogin
        {
            get
            {
                return this.autoRunEveryLogin;
            }
        }

        public bool Hidden
        {
            get
            {
                return this.hidden;
            }
        }

        public LibraryTask Task
        {
            get
            {
                return this.task;
            }
        }

        // Retrieve the same version of the app as the scheduled app IF this app still exists in history, otherwise, retrieve the library's app if its version still matches.
        private LibraryTask FindTask(ScheduledTask ScheduledTask, IRequestPassword PasswordRequestHost)
        {
            long taskID = ScheduledTask.LibraryTaskID;
            long taskVersion = ScheduledTask.LibraryTaskVersion;
            // MAX(ID) picks the newest history row when several share the same task and version
            // number. With no matching row, the call returns the supplied default of -1.
            long historyID = ScheduledTask.DBConnection.SelectSingleInt64("SELECT MAX(ID) FROM MF_LIBRARY_TASK_HISTORY WHERE TASKID=" + taskID.ToString() + " AND TASKVERSIONNUMBER=" + taskVersion.ToString(), null, -1);
            if (historyID != -1)
            {
                // We have the exact version in history
                return LibraryTask.RetrieveFromHistory(ScheduledTask.DBConnection, historyID, PasswordRequestHost);
            }
            else
            {
                // Take the latest version only if version number matches
                long latestVersion = ScheduledTask.DBConnection.SelectSingleInt64("SELECT TASKVERSIONNUMBER FROM MF_LIBRARY_TASK WHERE ID=" + taskID.ToString(), null, -1);
                // Falls back to the live library only if its current version equals the scheduled
                // one. For example, a schedule at version 3 with the library now at 4 and no
                // history row throws the error below.
                if (taskVersion == latestVersion)
                {
                    return new LibraryTask(ScheduledTask.DBConnection, taskID, PasswordRequestHost);
                }
                else
                {
                    throw new Exception("The app \"" + ScheduledTask.Name + "\" (Version " + ScheduledTask.LibraryTaskVersion + ") cannot be included for export.  This version of the app no longer exists in your app library history or in your app library.");
                }
            }
        }


        #region MFISerialize Members

        /// <summary>
        /// Uses its own format version, 2, independent of the project's version byte.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            // Serialize format version
            Serializer.PushByte(2);

            // Serialize data
            Serializer.PushBoolean(this.autoRunAsHome);
            // This flag exists only from format 2. The reading constructor defaults it to false
            // for older streams.
            Serializer.PushBoolean(this.autoRunEveryLogin);
            Serializer.PushBoolean(this.hidden);
            // The task is written inline after the flags, and LibraryTask(Serializer) reads it
            // back at the same position.
            this.task.Serialize(Serializer);
        }

        public ProjectPublishApp(MFSerializer Serializer)
        {
            // The format byte is read first so the reader can skip the field that older formats
            // lack.
            byte formatVersion = Serializer.GetByte();
            this.autoRunAsHome = Serializer.GetBoolean();
            if (formatVersion >= 2)
            {
                this.autoRunEveryLogin = Serializer.GetBoolean();
            }
            else
            {
                this.autoRunEveryLogin = false;
            }
            this.hidden = Serializer.GetBoolean();
            this.task = new LibraryTask(Serializer);
        }

        #endregion
    }

}
