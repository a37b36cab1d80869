/*
 * Builds a deployment package of scheduled projects, writes it to a file, and reads it back or
 * imports it into a database. The constructor loads each project and checks every app's workflow
 * functions against a design-time engine. It also gathers, upper-cased and without duplicates, the
 * names of all objects that the apps, dynamic data definitions and items reference. SaveToFile
 * writes a format byte, three counts, the object IDs, names and definitions, the projects and then
 * the distinct data items, and both readers follow that order. LoadFromFile stops after the
 * projects, while ImportFromFile goes on to merge or create objects, save items, replace or add
 * library apps and create inactive projects.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using System.Data.OleDb;
using TelleRa.DotNet.Client;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Authoring
{
    public class PublishPackage
    {
        /// <summary>
        /// Projects in the order they were loaded or read; SaveToFile writes them in this order and
        /// LoadFromFile rebuilds them in it.
        /// </summary>
        private List<PublishedProject> projects = new List<PublishedProject>();
        /// <summary>
        /// Upper-cased object names with no duplicates, in first-seen order. SaveToFile writes IDs
        /// and definitions in this same order, and the case-insensitive checks in Add and HasObject
        /// rely on every entry being upper case.
        /// </summary>
        private List<string> objects = new List<string>();

        #region Constructors

        /// <summary>
        /// Projects must not be null, since its Count is read without a check. Progress runs from 0
        /// to 50 while loading and from 50 to 100 while analyzing. With 4 projects, the first load
        /// reports (1/4)*50 = 12.5, which Convert.ToInt32 rounds to even as 12; the second analysis
        /// step reports 25 + 50 = 75. A failure while verifying or collecting references for any
        /// app aborts the whole constructor.
        /// </summary>
        public PublishPackage(DBConnection Connection, List<long> Projects, bool IncludeDynamicDataEntries, IProgressHandler Progress, IRequestPassword PasswordRequestHost)
        {
            if (Connection == null)
            {
                throw (new Exception("A database connection is required to create a deployment."));
            }

            int ProjectCount = Projects.Count;

            // The call runs under a lock on the connection instance, so it cannot overlap other
            // code that locks the same connection; its return value is not kept.
            lock (Connection)
            {
                Connection.GetObjectInfo("MF_USER", true);
            }

            for (int i = 0; i < Projects.Count; i++)
            {
                if (Progress != null)
                {
                    Progress.Progress("Loading projects from database...", Convert.ToInt32(((double)(i + 1) / (double)Projects.Count) * 50));
                }

                ScheduledProject Project = new ScheduledProject(Connection, Projects[i], IncludeDynamicDataEntries);
                // Each project is read from the database first and then wrapped for publishing,
                // with the same progress and password hosts passed on.
                projects.Add(new PublishedProject(Project, Progress, PasswordRequestHost));
            }

            //Load object usage
            if (Progress != null)
            {
                Progress.Progress("Loading workflow functions...", 50);
            }

            List<string> Messages = new List<string>();
            // The engine is built once from the connection's license information and shared by
            // every app check below. Any messages it adds to the list are passed to Progress at
            // the 50 mark.
            WorkflowDesignTimeEngine WorkflowEngine = new WorkflowDesignTimeEngine(Connection.LicenseInfo, ref Messages);

            foreach (string Message in Messages)
            {
                if (Progress != null)
                {
                    Progress.Progress(Message, 50);
                }
            }

            for (int i = 0; i < projects.Count; i++)
            {
                PublishedProject Project = projects[i];

                if (Progress != null)
                {
                    Progress.Progress("Analyzing \"" + Project.Name + "\"...", Convert.ToInt32(((double)(i + 1) / (double)projects.Count) * 50) + 50);
                }

                //Add everything referenced by each analyzed invidual task
                for (int j = 0; j < Project.Apps.Count; j++)
                {
                    ProjectPublishApp App = Project.Apps[j];

                    // Only the message of a failure survives: a new exception prefixed with the
                    // app name is thrown without the original as its inner exception, and analysis
                    // stops there.
                    try
                    {
                        if (App.Task.Attributes != null)
                        {
                            if (App.Task.Attributes.AuthoringAttributes != null)
                            {
                                App.Task.Attributes.AuthoringAttributes.VerifyFunctionAvailability(WorkflowEngine);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw (new Exception("Error analyzing app \"" + App.Task.Name + "\":\r\n\r\n" + ex.Message));
                    }

                    // TaskRefs is set only when GetReferences returns; a failure throws before it
                    // is used.
                    TaskReferences TaskRefs = null;

                    try
                    {
                        TaskRefs = AuthoringUtility.GetReferences(App.Task, WorkflowEngine);
                    }
                    catch (Exception ex)
                    {
                        throw (new Exception("Error retrieving references for app \"" + App.Task.Name + "\":\r\n\r\n" + ex.Message));
                    }

                    // Names are upper-cased before the check, so "Orders" and "ORDERS" from
                    // different apps end up as one entry. Contains is a linear scan over the list
                    // built so far.
                    List<string> Tables = TaskRefs.GetObjectsReferenced();

                    foreach (string Table in Tables)
                    {
                        if (!objects.Contains(Table.ToUpper()))
                        {
                            objects.Add(Table.ToUpper());
                        }
                    }
                }

                //Add every ScheduledProject-required object

                for (int j = 0; j < Project.DynamicDataDefinitions.Count; j++)
                {
                    if (!objects.Contains(Project.DynamicDataDefinitions[j].ObjectName.ToUpper()))
                    {
                        objects.Add(Project.DynamicDataDefinitions[j].ObjectName.ToUpper());
                    }

                    //Add MF_USER if it is a dynamic object
                    if (Project.DynamicDataDefinitions[j].UserAssignment == UserAssignmentType.DynamicUserAssignment)
                    {
                        if (!objects.Contains("MF_USER"))
                        {
                            objects.Add("MF_USER");
                        }
                    }
                }

                // Assigned and additional items add their object names under the same upper-case,
                // no-duplicate rule.
                for (int j = 0; j < Project.AssignedItems.Count; j++)
                {
                    if (!objects.Contains(Project.AssignedItems[j].ObjectName.ToUpper()))
                    {
                        objects.Add(Project.AssignedItems[j].ObjectName.ToUpper());
                    }
                }

                for (int j = 0; j < Project.AdditionalItems.Count; j++)
                {
                    if (!objects.Contains(Project.AdditionalItems[j].ObjectName.ToUpper()))
                    {
                        objects.Add(Project.AdditionalItems[j].ObjectName.ToUpper());
                    }
                }
            }

            //Done, lets clean up
            if (Progress != null)
            {
                // Resets the progress display with an empty message and zero.
                Progress.Progress("", 0);
            }
        }

        /// <summary>
        /// Used only by LoadFromFile, which fills objects and projects from the stream; the field
        /// initializers still create both lists beforehand.
        /// </summary>
        private PublishPackage() { }

        #endregion

        #region Public Interface

        public int ObjectCount
        {
            get
            {
                return this.objects.Count;
            }
        }

        public string GetObjectName(int Index)
        {
            return this.objects[Index];
        }

        /// <summary>
        /// Adds the upper-cased name only if it is not already present, so repeated or differently
        /// cased calls leave one entry.
        /// </summary>
        public void Add(ObjectInfo Object)
        {
            if (this.objects.Contains(Object.ObjectName.ToUpper()))
            {
                return;
            }

            this.objects.Add(Object.ObjectName.ToUpper());
        }

        /// <summary>
        /// Unlike the single-object overload, this replaces the whole list. Names added earlier,
        /// including those from the constructor, are dropped, and only the deduplicated upper-cased
        /// names from Objects remain, in first-seen order.
        /// </summary>
        public void Add(List<ObjectInfo> Objects)
        {
            this.objects = new List<string>();

            foreach (ObjectInfo Object in Objects)
            {

                if (this.objects.Contains(Object.ObjectName.ToUpper()))
                {
                    continue;
                }

                this.objects.Add(Object.ObjectName.ToUpper());
            }
        }

        /// <summary>
        /// Upper-cases the argument so the lookup ignores case against the upper-cased list.
        /// </summary>
        public bool HasObject(string ObjectName)
        {
            return this.objects.Contains(ObjectName.ToUpper());
        }

        public int ProjectCount
        {
            get
            {
                return this.projects.Count;
            }
        }

        public PublishedProject GetProject(int Index)
        {
            return (this.projects[Index]);
        }

        /// <summary>
        /// Output layout is a format byte of 1, then the project, object and item counts as Int32s.
        /// Next come the object IDs, names and definitions as three sequential lists, then each
        /// project, then each distinct item entry. LoadFromFile and ImportFromFile read these
        /// fields in this order, so a change here must be matched in both.
        /// </summary>
        public void SaveToFile(DBConnection Connection, string FileName, IProgressHandler Progress, IRequestPassword PasswordRequestHost)
        {
            MFSerializer Serializer = null;

            try
            {
                // The second argument is true here and false in both readers.
                Serializer = new MFSerializer(FileName, true, false);

                // Contexts are registered under the same keys the readers use, before any data is
                // pushed.
                Serializer.AddContext("DBCONNECTION", Connection);
                LibraryTaskSerializationContext SerializationContext = new LibraryTaskSerializationContext(null, Connection, PasswordRequestHost);
                Serializer.AddContext("LIBRARYTASKSERIALIZATIONCONTEXT", SerializationContext);

                //Save file format
                Serializer.PushByte(1);

                //  We have to condense published items for a distilled list
                Dictionary<string, ProjectPublishItem> ProjectItems = new Dictionary<string, ProjectPublishItem>();

                foreach (PublishedProject Project in this.projects)
                {
                    //Condense data (finding each object that is uniquely identified by its instance ID and object ID
                    foreach (ProjectPublishItem Item in Project.AssignedItems)
                    {
                        string Key = Item.ObjectName + ":" + Item.InstanceID.ToString();
                        if (!ProjectItems.ContainsKey(Key))
                        {
                            ProjectItems.Add(Key, Item);
                        }
                    }

                    foreach (ProjectPublishItem Item in Project.AdditionalItems)
                    {
                        string Key = Item.ObjectName + ":" + Item.InstanceID.ToString();
                        if (!ProjectItems.ContainsKey(Key))
                        {
                            ProjectItems.Add(Key, Item);
                        }
                    }
                }

                //Store this condensed data count list
                Serializer.PushInt32(this.projects.Count);
                Serializer.PushInt32(this.objects.Count);
                Serializer.PushInt32(ProjectItems.Count);

                //Load Objects
                List<long> IDs = new List<long>();
                List<ObjectDefinition> InternalObjects = new List<ObjectDefinition>();

                // Each name is looked up in the database for its ID and its definition, so IDs,
                // names and definitions stay index-aligned in the three lists written below.
                foreach (string ObjectName in this.objects)
                {
                    IDs.Add(Connection.GetObjectInfo(ObjectName, false).ID);
                    InternalObjects.Add(new ObjectDefinition(Connection, ObjectName));
                }

                Serializer.PushListSequentially<long>(IDs);
                Serializer.PushListSequentially<string>(this.objects);
                Serializer.PushListSequentially<ObjectDefinition>(InternalObjects);

                //Save projects object by object and record notation of progress
                int Progressed = ProjectItems.Count + this.projects.Count;
                int TotalProgress = 1;

                //Save Project Data
                foreach (PublishedProject Project in this.projects)
                {
                    if (Progress != null)
                    {
                        Progress.Progress("Saving project \"" + Project.Name + "\" configuration...", Convert.ToInt32(((double)TotalProgress / (double)Progressed) * 100));
                    }

                    Project.Serialize(Serializer);
                    TotalProgress++;
                }

                //Save Project Items
                foreach (ProjectPublishItem Item in ProjectItems.Values)
                {
                    if (Progress != null)
                    {
                        Progress.Progress("Saving project data...", Convert.ToInt32(((double)TotalProgress / (double)Progressed) * 100));
                    }

                    // Each item is read fresh from the database by name and instance ID, written,
                    // and disposed before the next one.
                    ItemEntry Entry = new ItemEntry(Connection, Item.ObjectName, Item.InstanceID);
                    Entry.Serialize(Serializer);
                    Entry.Dispose();

                    TotalProgress++;
                }

                //Done. Clean up.
                Serializer.Close();
                Serializer = null;

                if (Progress != null)
                {
                    Progress.Progress("Deployment package saved successfully.", 0);
                }
            }
            catch
            {
                if (Serializer != null)
                {
                    Serializer.Close();
                    Serializer = null;
                }

                throw;
            }
        }

        /// <summary>
        /// Stops at the first project whose validation throws; the rest are not checked.
        /// </summary>
        public void ValidateWorkflow(WorkflowDesignTimeEngine WorkflowEngine)
        {
            foreach (PublishedProject Project in this.projects)
            {
                Project.ValidateWorkflow(WorkflowEngine);
            }
        }

        /// <summary>
        /// Reads the header, object names, object definitions and projects, but not the item
        /// entries that follow them in the file. The object IDs and the object and item counts are
        /// read only to move past them, and the format byte is read without a check. When
        /// OriginalDefinitions is not null, the file's definitions are appended to it.
        /// </summary>
        public static PublishPackage LoadFromFile(DBConnection Connection, string FileName, IProgressHandler Progress, IRequestPassword PasswordRequestHost, ref List<ObjectDefinition> OriginalDefinitions)
        {
            MFSerializer Serializer = null;

            try
            {
                Serializer = new MFSerializer(FileName, false, false);

                Serializer.AddContext("DBCONNECTION", Connection);
                LibraryTaskSerializationContext SerializationContext = new LibraryTaskSerializationContext(null, Connection, PasswordRequestHost);
                Serializer.AddContext("LIBRARYTASKSERIALIZATIONCONTEXT", SerializationContext);

                //Read file format
                if (Progress != null)
                {
                    Progress.Progress("Loading object requirements...", 0);
                }

                byte Format = Serializer.GetByte();

                //Read data
                int ProjectCount = Serializer.GetInt32();
                int ObjectCount = Serializer.GetInt32();
                int ItemCount = Serializer.GetInt32();

                PublishPackage Package = new PublishPackage();

                List<long> IDs = Serializer.GetListSequentially<long>();
                // The names replace the package's empty list directly, so the upper-case order
                // written by SaveToFile is kept.
                Package.objects = Serializer.GetListSequentially<string>();
                List<ObjectDefinition> InternalObjects = Serializer.GetListSequentially<ObjectDefinition>();

                if (OriginalDefinitions != null)
                {
                    foreach (ObjectDefinition InternalObject in InternalObjects)
                    {
                        OriginalDefinitions.Add(InternalObject);
                    }
                }

                //Change context so ALIBRARYTASK has no context
                SerializationContext = new LibraryTaskSerializationContext(null, Connection, PasswordRequestHost);
                Serializer.AddContext("LIBRARYTASKSERIALIZATIONCONTEXT", SerializationContext);

                //Load the projects as publish projects
                for (int i = 0; i < ProjectCount; i++)
                {
                    // Projects are read one after another for the stored project count, each
                    // PublishedProject constructor consuming its own part of the stream.
                    Package.projects.Add(new PublishedProject(Serializer));
                }

                //Done. Clean up.
                Serializer.Close();
                Serializer = null;

                if (Progress != null)
                {
                    Progress.Progress("", 0);
                }

                return Package;
            }
            catch
            {
                if (Serializer != null)
                {
                    Serializer.Close();
                    Serializer = null;
                }

                // The progress reset sits in its own try so that an exception from the handler
                // cannot replace the one being rethrown.
                try
                {
                    if (Progress != null)
                    {
                        Progress.Progress("", 0);
                    }
                }
                catch { }

                throw;
            }
        }

        /// <summary>
        /// Steps follow a fixed order matching the file layout. First, object definitions are saved
        /// and caches refreshed; then projects are read, and item entries are read and saved.
        /// Library apps are then replaced or added, and new projects are created last. The finally
        /// block closes the serializer and resets progress whether the import succeeds or throws.
        /// </summary>
        public static List<ScheduledProject> ImportFromFile(DBConnection Connection, string FileName, IProgressHandler Progress, IRequestPassword PasswordRequestHost, ref List<ObjectDefinition> ObjectsAltered)
        {
            MFSerializer Serializer = null;

            try
            {
                Serializer = new MFSerializer(FileName, false, false);

                Serializer.AddContext("DBCONNECTION", Connection);
                LibraryTaskSerializationContext SerializationContext = new LibraryTaskSerializationContext(null, Connection, PasswordRequestHost);
                Serializer.AddContext("LIBRARYTASKSERIALIZATIONCONTEXT", SerializationContext);

                //Read data
                if (Progress != null)
                {
                    Progress.Progress("Loading objects...", 0);
                }

                // The format byte, like the object IDs and names below, is read only to move past
                // it.
                byte Format = Serializer.GetByte();

                int ProjectCount = Serializer.GetInt32();
                int ObjectCount = Serializer.GetInt32();
                int ItemCount = Serializer.GetInt32();

                List<long> IDs = Serializer.GetListSequentially<long>();
                List<string> ObjectNames = Serializer.GetListSequentially<string>();
                List<ObjectDefinition> InternalObjects = Serializer.GetListSequentially<ObjectDefinition>();

                // The total counts one step per object and per item, plus three per project (load,
                // apps, publish). With 3 objects, 10 items and 2 projects it is 19, and the first
                // message shows 1/19*100, about 5.26, rounded to 5.
                int TotalProgress = ItemCount + ObjectCount + (ProjectCount * 3);
                int Progressed = 1;

                //Create/alter the objects in the database
                foreach (ObjectDefinition InternalObject in InternalObjects)
                {
                    ObjectDefinition Object = null;

                    // An object that already exists is loaded from the database and has the file's
                    // definition merged into it; otherwise the file's own definition is marked
                    // new. Either way, the instance that is saved is the one added to
                    // ObjectsAltered.
                    if (Connection.HasObject(InternalObject.Name))
                    {
                        if (Progress != null)
                        {
                            Progress.Progress("Merging object \"" + InternalObject.DisplayName + "\" (" + InternalObject.Name + ") into existing object in database...", Convert.ToInt32(((double)Progressed / (double)TotalProgress) * 100));
                        }

                        Object = new ObjectDefinition(Connection, InternalObject.Name);
                        Object.Merge(InternalObject);
                    }
                    else
                    {
                        if (Progress != null)
                        {
                            Progress.Progress("Adding object \"" + InternalObject.DisplayName + "\" (" + InternalObject.Name + ") to database...", Convert.ToInt32(((double)Progressed / (double)TotalProgress) * 100));
                        }

                        Object = InternalObject;
                        Object.MakeNew();
                    }

                    Object.Save(null);

                    if (ObjectsAltered != null)
                    {
                        ObjectsAltered.Add(Object);
                    }

                    Progressed++;
                }

                //Clear caches so new objects will be represented by the server when polled
                Connection.RefreshCaches();

                List<PublishedProject> PPs = new List<PublishedProject>();

                //Load all app library and project definitions in memory before making database changes
                for (int i = 0; i < ProjectCount; i++)
                {
                    if (Progress != null)
                    {
                        Progress.Progress("Loading projects...", Convert.ToInt32(((double)Progressed / (double)TotalProgress) * 100));
                    }

                    PPs.Add(new PublishedProject(Serializer));

                    Progressed++;
                }

                //Publish the data entries

                Dictionary<string, ItemEntryPointer> ProjectItems = new Dictionary<string, ItemEntryPointer>();

                for (int i = 0; i < ItemCount; i++)
                {
                    // Progress is reported only every 50 items (at 0, 50, 100 and so on), though
                    // Progressed grows with every item.
                    if (i % 50 == 0 && Progress != null)
                    {
                        Progress.Progress("Publishing project(s) data... (" + i.ToString() + " of " + ItemCount.ToString() + ")", Convert.ToInt32(((double)Progressed / (double)TotalProgress) * 100));
                    }

                    //Make sure this item exists
                    ItemEntry Entry = new ItemEntry(Serializer);
                    // Each entry is saved before its pointer is recorded. The key (object name and
                    // ID joined by a colon) lets projects find the saved entry below, and a
                    // repeated key keeps its first pointer.
                    string Key = Entry.ObjectInfo.ObjectName + ":" + Entry.ID;

                    Entry.Save();

                    if (!ProjectItems.ContainsKey(Key))
                    {
                        ProjectItems.Add(Key, new ItemEntryPointer(Entry.ObjectInfo.ObjectName, Entry.ID, Entry.Name));
                    }

                    Entry.Dispose();

                    Progressed++;
                }

                //Add App Library Tasks


                foreach (PublishedProject PP in PPs)
                {
                    if (Progress != null)
                    {
                        Progress.Progress("Publishing apps for project \"" + PP.Name + "\"...", Convert.ToInt32(((double)Progressed / (double)TotalProgress) * 100));
                    }

                    foreach (ProjectPublishApp PApp in PP.Apps)
                    {
                        MFDBValues LibTaskValues = new MFDBValues();
                        LibTaskValues.AddString(PApp.Task.Name, "NAME");

                        // Looks for a library app with the same name among rows whose DELETED_BY
                        // is below zero. The default of -1 comes back when nothing matches, so any
                        // result of 0 or more is a match.
                        long TaskID = Connection.SelectSingleInt64("SELECT ID FROM MF_LIBRARY_TASK WHERE DELETED_BY<0 AND NAME=?", LibTaskValues, -1);

                        if (TaskID >= 0)
                        {
                            if (Progress != null)
                            {
                                Progress.Progress("Replacing app \"" + PApp.Task.Name + "\" with version " + PApp.Task.TaskVersionNumber + "...", Convert.ToInt32(((double)Progressed / (double)TotalProgress) * 100));
                            }

                            //Replace with a version of our definition
                            PApp.Task.Replace(TaskID, "Replaced by Project Publisher.");
                        }
                        else
                        {
                            if (Progress != null)
                            {
                                Progress.Progress("Adding app \"" + PApp.Task.Name + "\" (Version " + PApp.Task.TaskVersionNumber + ") to app library...", Convert.ToInt32(((double)Progressed / (double)TotalProgress) * 100));
                            }

                            //Create a new one in the library
                            LibraryTask Task = new LibraryTask(Connection, new AllowCreateAlways());
                            // A new app is first saved under the same name with an
                            // AllowCreateAlways host to obtain an ID. The file's app is then
                            // written into that ID through Replace, the same call used for
                            // existing apps.
                            Task.Name = PApp.Task.Name;
                            Task.Save();

                            PApp.Task.Replace(Task.ID, "Added by Project Publisher.");
                        }
                    }

                    // Progressed advances once per project here, however many apps it has.
                    Progressed++;
                }

                //Add projects

                List<ScheduledProject> Projects = new List<ScheduledProject>();

                foreach (PublishedProject PP in PPs)
                {
                    if (Progress != null)
                    {
                        Progress.Progress("Publishing project \"" + PP.Name + "\"...", Convert.ToInt32(((double)Progressed / (double)TotalProgress) * 100));
                    }

                    // Every imported project starts inactive, and its description records the
                    // import time, followed by the file's description when it has one.
                    ScheduledProject SP = new ScheduledProject(Connection, PP.ProjectType);
                    SP.Name = PP.Name;
                    SP.Description = "Created via Project Publisher " + DateTime.Now.ToString();
                    if ((PP.Description != null) && (PP.Description.Length > 0))
                    {
                        SP.Description += ": " + PP.Description;
                    }
                    SP.Active = false;
                    SP.DeactivateDate = PP.DeactivateDate;

                    // The stored activation date is kept only when it is still ahead of the
                    // current UTC time; otherwise it is cleared to Utility.NullDate.
                    if (PP.ActivateDate > System.DateTime.Now.ToUniversalTime())
                    {
                        SP.ActivateDate = PP.ActivateDate;
                    }
                    else
                    {
                        SP.ActivateDate = Utility.NullDate;
                    }

                    // The project is saved once before apps and items are attached and again at
                    // the end with both flags set.
                    SP.Save();

                    //Assign app tasks
                    foreach (ProjectPublishApp App in PP.Apps)
                    {
                        if (Progress != null)
                        {
                            Progress.Progress("Adding app \"" + App.Task.Name + "\" to project \"" + SP.Name + "\"...", Convert.ToInt32(((double)Progressed / (double)TotalProgress) * 100));
                        }

                        // Each app is added with true as the second argument, and its auto-run and
                        // hidden settings are copied from the file.
                        ScheduledTask Task = SP.ScheduledTasks.Add(App.Task, true);
                        Task.AutoRunAsHome = App.AutoRunAsHome;
                        Task.AutoRunEveryLogin = App.AutoRunEveryLogin;
                        Task.Hidden = App.Hidden;
                    }

                    //Assign dynamic data definitions
                    if (Progress != null)
                    {
                        Progress.Progress("Adding dynamic data entries to project \"" + SP.Name + "\"...", Convert.ToInt32(((double)Progressed / (double)TotalProgress) * 100));
                    }

                    for (int i = 0; i < PP.DynamicDataDefinitions.Count; i++)
                    {
                        SP.AssignedDynamicDataDefinitions.Add(PP.DynamicDataDefinitions[i]);
                    }

                    //Assign ItemEntryPointers
                    if (Progress != null)
                    {
                        Progress.Progress("Adding project data entries to project \"" + SP.Name + "\"...", Convert.ToInt32(((double)Progressed / (double)TotalProgress) * 100));
                    }

                    foreach (ProjectPublishItem Item in PP.AssignedItems)
                    {
                        ItemEntryPointer Pointer = null;

                        // Assigned items are resolved through the keys built while saving entries;
                        // an item whose key has no saved entry is skipped without error.
                        // Additional items are saved as entries but not assigned to the project
                        // here.
                        if (ProjectItems.ContainsKey(Item.ObjectName + ":" + Item.InstanceID))
                        {
                            Pointer = ProjectItems[Item.ObjectName + ":" + Item.InstanceID];
                        }
                        
                        if (Pointer != null)
                        {
                            SP.AssignedItems.Add(Pointer);
                        }
                    }

                    //Save down new objects
                    if (Progress != null)
                    {
                        Progress.Progress("Saving project \"" + SP.Name + "\"...", Convert.ToInt32(((double)Progressed / (double)TotalProgress) * 100));
                    }

                    SP.Save(true, true);

                    Projects.Add(SP);
                    Progressed++;
                }

                return Projects;
            }
            finally
            {
                if (Serializer != null)
                {
                    Serializer.Close();
                }

                if (Progress != null)
                {
                    Progress.Progress("", 0);
                }
            }
        }

        /// <summary>
        /// Passed when creating new library apps during import. Its RequestPassword always throws,
        /// so any password request during that save ends in an exception; ToString returns a fixed
        /// marker string.
        /// </summary>
        private class AllowCreateAlways : IRequestPassword
        {
            public override string ToString()
            {
                return "MFINTERNAL-ALLOWCREATE";
            }

            public string RequestPassword(LibraryTask TargetTask, ref bool RetryOnFailure)
            {
                throw (new Exception("This is not valid password request object."));
            }
        }

        #endregion
    }
}
