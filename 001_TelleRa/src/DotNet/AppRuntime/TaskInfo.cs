/*
 * Loads one deployed app and its step rows from the database in the constructor. After that, it
 * answers name, type and attribute questions about those steps from memory, without further
 * queries. Every lookup by step name goes through FindStep, which compares names
 * case-insensitively and returns the first match in ordinal order. The class also owns an optional
 * native TaskInfo pointer, which CommonDispose frees once, whether it is reached from Dispose or
 * from the finalizer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TelleRa.DotNet.Database;
using ResultType = TelleRa.AppRuntime.ResultType;

namespace TelleRa.DotNet.AppRuntime
{
    /// <summary>
    /// A deployed app as its results are read back: its name, the library app it came from and
    /// its steps in order.
    /// </summary>
    public partial class TaskInfo : IDisposable
    {
        // Native TaskInfo
        internal unsafe TelleRa.AppRuntime.TaskInfo* taskInfo = null;
        private string taskName;
        private long libraryTaskID;
        private long libraryTaskVersion;
        /// <summary>
        /// Step rows in ORDINAL order as the constructor read them; a position in this list is the
        /// index that GetStepName takes.
        /// </summary>
        private List<MFRecord> steps = new List<MFRecord>();

        /// <summary>
        /// Reads the deployed app from MF_SCHEDULED_TASK and its steps from MF_SCHEDULED_STEP;
        /// with AllowDeleted, steps deleted since are read too.
        /// </summary>
        public TaskInfo(DBConnection Connection, long ScheduledTaskID, bool AllowDeleted)
        {
            MFDBValues values = new MFDBValues();
            values.AddInt64(ScheduledTaskID, "ID");
            MFRecords task = Connection.ExecuteReader("SELECT NAME,LIBRARYTASKID,LIBRARYTASKVERSION FROM MF_SCHEDULED_TASK WHERE ID=?", values).GetAsRecords();
            // An unknown ID throws before any field is filled and before the steps query runs.
            if (task.RecordCount == 0)
                throw new Exception("The app with the ID " + ScheduledTaskID + " does not exist.");
            connection = Connection;
            scheduledTaskID = ScheduledTaskID;
            taskName = task[0].GetString("NAME");
            libraryTaskID = task[0].GetInt64("LIBRARYTASKID");
            libraryTaskVersion = task[0].GetInt64("LIBRARYTASKVERSION");
            // A fresh value set is built because the steps query binds the same ID under the
            // parameter name TASKID.
            values = new MFDBValues();
            values.AddInt64(ScheduledTaskID, "TASKID");
            // With AllowDeleted false the text reads "WHERE DELETED_BY<0 AND TASKID=? ORDER BY
            // ORDINAL ASC". With true the deleted filter is dropped and every step row of the app
            // is read.
            MFRecords records = Connection.ExecuteReader("SELECT ID,REPORTCOLUMNNAME,INPUTTYPE,INPUTMECHANISM,ATTRIBUTES FROM MF_SCHEDULED_STEP WHERE " + (AllowDeleted ? "" : "DELETED_BY<0 AND ") + "TASKID=? ORDER BY ORDINAL ASC", values).GetAsRecords();
            for (int i = 0; i < records.RecordCount; i++)
                steps.Add(records[i]);
        }

        public string TaskName { get { return taskName; } }
        public long LibraryTaskID { get { return libraryTaskID; } }
        public long LibraryTaskVersion { get { return libraryTaskVersion; } }
        public int StepCount { get { return steps.Count; } }

        public string GetStepName(uint Index)
        {
            // The uint is cast to int, so the List indexer throws for an index at or beyond
            // StepCount, and also for one above int.MaxValue, which turns negative.
            return steps[(int)Index].GetString("REPORTCOLUMNNAME");
        }

        public bool HasStepName(string StepName)
        {
            return FindStep(StepName) != null;
        }

        /// <summary>
        /// Comments, functions and property controllers hold no value of their own.
        /// </summary>
        public bool CanStepStoreData(string StepName)
        {
            MFRecord step = FindStep(StepName);
            // A name with no matching step gives false, the same answer as a step whose type holds
            // no value.
            if (step == null)
                return false;
            // INPUTTYPE is read as an int and cast to ResultType; every type except the three
            // excluded ones counts as able to store data.
            ResultType type = (ResultType)step.GetInt32("INPUTTYPE");
            return type != ResultType.UserComment && type != ResultType.Function && type != ResultType.PropertyController;
        }

        public StepAttributesBase GetStepAttributes(string StepName)
        {
            MFRecord step = FindStep(StepName);
            // Returns null when no step has that name or its ATTRIBUTES column is null; otherwise
            // the stored bytes and the step row are passed to StepAttributesBase.LoadFromBytes.
            return (step == null || step.IsNull("ATTRIBUTES")) ? null : StepAttributesBase.LoadFromBytes(step.GetByteArray("ATTRIBUTES"), step);
        }

        private MFRecord FindStep(string StepName)
        {
            // Linear scan with ordinal, case-insensitive comparison: with steps named "Weight" and
            // "WEIGHT", the one with the lower ordinal is returned.
            foreach (MFRecord step in steps)
                if (string.Equals(step.GetString("REPORTCOLUMNNAME"), StepName, StringComparison.OrdinalIgnoreCase))
                    return step;
            return null;
        }

        #region IDisposable Members
        unsafe void CommonDispose()
        {
            if (taskInfo != null)
            {
                // Teardown is DeleteTaskInfo followed by NativeHeap.Delete on the same pointer.
                // The field is then nulled, so a repeated Dispose or a later finalizer call does
                // nothing.
                TelleRa.AppRuntime.TaskInfo* local_taskInfo = taskInfo;

                TelleRa.AppRuntimeI.DeleteTaskInfo(local_taskInfo);
                NativeHeap.Delete(local_taskInfo);
                taskInfo = null;
            }
        }

        ~TaskInfo()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag is not consulted, so explicit disposal and finalization release
            // the native object the same way.
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // The native object is already released at this point, so the finalizer has nothing
            // left to do and is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
