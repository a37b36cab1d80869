using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelleRa.DotNet;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;
namespace TelleRa.DotNet.Authoring
{
    /// <summary>
    /// A collection containing tasks as added to a given ScheduledProject.
    /// </summary>
    public class ScheduledTaskCollection :MFISerialize
    {
        internal DBConnection dbConnection;
        private ScheduledProject parent;
        private List<ScheduledTask> listTasks;
        /// <summary>
        /// Creates a collection out of all the tasks saved for this project.
        /// </summary>
        internal ScheduledTaskCollection(ScheduledProject ParentProject)
        {
            parent = ParentProject;
            dbConnection = parent.dbConnection;
            listTasks = new List<ScheduledTask>();
            // A negative ID marks a project not yet saved, which has no stored tasks, so the list
            // stays empty.
            if (parent.ID >= 0)
            {
                MFDBValues vals = new MFDBValues();
                vals.AddInt64(parent.ID);
                // Rows flagged as deleted are excluded, and ordering by ID keeps the load order
                // stable.
                using (MFRecords rec = dbConnection.ExecuteReader("SELECT * FROM MF_SCHEDULED_TASK WHERE DELETED_BY<0 AND PROJECTID=? ORDER BY ID", vals).GetAsRecords())
                {
                    for (int i = 0; i < rec.RecordCount; i++)
                    {
                        try
                        {
                            ScheduledTask task = new ScheduledTask(this, rec[i]);
                            listTasks.Add(task);
                        }
                        catch (Exception ex)
                        {
                            // The original exception is replaced, so only its message and the
                            // failing task's name are kept.
                            throw new Exception("Error while loading the app \"" + rec[i].GetString("name") + "\": " + ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The project associated with this collection.
        /// </summary>
        public ScheduledProject Parent { get { return parent; } }
        /// <summary>
        /// The total number of tasks added to this project.
        /// </summary>
        public int Count { get { return listTasks.Count; } }
        /// <summary>
        /// A task in the project at the given index.
        /// </summary>
        public ScheduledTask this[int Index] { get { return listTasks[Index]; } }

        /// <summary>
        /// Retrieves a scheduled task with this name. If the task does not exist, an exception is thrown.
        /// </summary>
        public ScheduledTask GetByName(string ScheduledTaskName)
        {
            foreach (ScheduledTask task in listTasks)
            {
                // The comparison is case-sensitive and returns the first match when names repeat.
                if (task.Name.Equals(ScheduledTaskName)) return task;
            }
            throw new MFException(MFErrors.InvalidCollectionIndex);
        }

        /// <summary>
        /// Retrieves a scheduled task with this ID. If the task does not exist, an exception is thrown.
        /// </summary>
        public ScheduledTask GetByID(long ScheduledTaskID)
        {
            foreach (ScheduledTask task in listTasks)
            {
                if (task.ID == ScheduledTaskID) return task;
            }
            throw new MFException(MFErrors.InvalidCollectionIndex);
        }


        /// <summary>
        /// Determines if the project contains this LibraryTask.
        /// </summary>
        public bool HasLibraryTaskID(long LibraryTaskID)
        {
            foreach (ScheduledTask task in listTasks)
            {
                if (task.LibraryTaskID == LibraryTaskID) return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a task from the library to this scheduled project.
        /// </summary>
        public ScheduledTask Add(LibraryTask LibraryTask, bool CreateHistoryRecord)
        {
            // SaveToProject needs a real project ID, so unsaved projects are rejected before any
            // database work.
            if (parent.ID < 0) throw new MFException(MFErrors.InvalidOperationOnNewItem, "Save the ScheduledProject before attempting to add library tasks to it.");
            // SaveToProject writes the task at once, which deploys it on an active project, so the
            // license's deployed app limit is checked before, as the project's Save checks it.
            if (parent.Active)
            {
                List<long> libTaskIDs = new List<long> { LibraryTask.ID };
                foreach (ScheduledTask task in listTasks)
                    if (!task.IsDeleted)
                        libTaskIDs.Add(task.LibraryTaskID);
                if (!dbConnection.LicenseInfo.CanSaveProject(dbConnection, parent.ID, libTaskIDs))
                    throw new Exception("The app \"" + LibraryTask.Name + "\" cannot be added because the app deployment limit on your license would be exceeded.  You can have a maximum of "
                        + dbConnection.LicenseInfo.DeployedAppLimitCount + " unique app(s) deployed across your active projects.");
            }
            try
            {
                long taskID = LibraryTask.SaveToProject(parent.ID, CreateHistoryRecord);
                MFDBValues vals = new MFDBValues();
                vals.AddInt64(taskID);
                vals.AddInt64(parent.ID);
                using (MFRecords rec = dbConnection.ExecuteReader("SELECT * FROM MF_SCHEDULED_TASK WHERE DELETED_BY<0 AND ID=? AND PROJECTID=?", vals).GetAsRecords())
                {
                    // The row is read back so the in-memory task reflects what the database
                    // stored; if no row matches, the failure is rethrown below as OperationFailed.
                    ScheduledTask task = new ScheduledTask(this,rec[0]);
                    listTasks.Add(task);
                    return task;
                }
            }
            catch (Exception ex)
            {
                throw new MFException(MFErrors.OperationFailed, "The task \"" + LibraryTask.Name + "\" could not be added to the project due to an unexpected error: " + ex.Message);
            }
        }

        internal void RemoveTask(ScheduledTask task)
        {
            try
            {
                // A task not in the list is ignored.
                listTasks.Remove(task);
            }
            catch { }
        }

        #region Serialization
        /// <summary>
        /// Serializes the child tasks. Do not call this manually.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            // The written version number must stay in step with the checks in the deserializing
            // constructor.
            Serializer.PushInt32(3); 
            Serializer.PushListSequentially<ScheduledTask>(listTasks);
        }
        /// <summary>
        /// Deserializes the child tasks. Do not call this manually.
        /// </summary>
        public ScheduledTaskCollection(MFSerializer Serializer)
        {
            // The format version is read first because it decides how the rest of the stream is
            // laid out; it must match the 3 written by Serialize.
            int Version = Serializer.GetInt32();
            // The parent project must already be registered in the serializer context under
            // "PARENTPROJECT", otherwise the cast fails or the next line throws on null.
            parent = (ScheduledProject)Serializer.GetContext("PARENTPROJECT");
            dbConnection = parent.dbConnection;
            // The collection is exposed as context while its tasks deserialize, so each task can
            // reach it; the entry is removed at the end to keep the context scoped to this
            // collection.
            Serializer.AddContext("PARENTTASKCOLLECTION", this);

            // Streams older than version 2 hold an explicit count and a per-item header that later
            // versions do not write.
            if (Version < 2)
            {
                listTasks = new List<ScheduledTask>();
                // The values skipped here and inside the loop are read only to advance past the
                // old layout; their contents are discarded.
                Serializer.GetInt32();
                int iCount = Serializer.GetInt32();
                for (int i = 0; i < iCount; i++)
                {
                    Serializer.GetInt32();
                    Serializer.GetByte();
                    Serializer.GetString();
                    listTasks.Add(new ScheduledTask(Serializer));
                }
            } else {
                listTasks = Serializer.GetListSequentially<ScheduledTask>();
            }
            Serializer.RemoveContext("PARENTTASKCOLLECTION");
        }


        #endregion

    }
}
