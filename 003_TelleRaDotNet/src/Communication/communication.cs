using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Threading;
using System.Collections.Generic;

using TelleRa.DotNet;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Communication;

using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Container class that defines which entity definition items have changed on the mobile server, and if synchronization
    /// should be reset before updating clients.
    /// </summary>
    /// <remarks>
    /// This class is serialized and sent from the mobile server to the database monitor. The database monitor then
    /// responds to the mobile server once it has finished updating all clients.
    /// </remarks>
    public class EDItemsChanged : MFISerialize
    {
        public bool ResetSync;
        public ItemReferences ChangedItemList;

        /// <summary>
        /// Initializes a new instance of the EDItemsChanged class.
        /// </summary>
        /// <param name="ResetSync">Specifies whether synchronization should be reset.</param>
        /// <param name="ChangedItems">List that contains information about the items that changed.</param>
        public EDItemsChanged(bool ResetSync, ItemReferences ChangedItems)
        {
            this.ResetSync = ResetSync;
            this.ChangedItemList = ChangedItems;
        }

        /// <summary>
        /// Initializes a new instance of the EDItemsChanged class.
        /// </summary>
        /// <param name="ResetSync">Specifies whether synchronization should be reset.</param>
        /// <param name="ObjectName">Specifies the object in which the item changed.</param>
        /// <param name="ItemIDs">Specifies the list of item instance IDs for the items that have changed.</param>
        public EDItemsChanged(bool ResetSync, string ObjectName, List<object> ItemIDs)
        {
            ItemReferences References = new ItemReferences(ObjectName, ItemIDs);
            this.ResetSync = ResetSync;
            this.ChangedItemList = References;
        }

        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Push serialized version (currently 1).
            Serializer.PushByte(1);

            // Push Boolean value.
            Serializer.PushBoolean(this.ResetSync);

            // Push List<EDDataChanged>.
            Serializer.PushObject<ItemReferences>(ChangedItemList);
        }

        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public EDItemsChanged(MFSerializer Serializer)
        {
            // Get serialized version.
            Serializer.GetByte();

            // Get Boolean value.
            this.ResetSync = Serializer.GetBoolean();

            // Get List<EDDataChanged>.
            this.ChangedItemList = Serializer.GetObject<ItemReferences>();
        }
    }

    /// <summary>
    /// Class used to store server statistics for a particular data processing task.
    /// </summary>
    /// <remarks>
    /// This class is serialized and sent to the database monitor when requested.
    /// </remarks>
    public class ServerStateEntry : MFISerialize
    {
        #region Constants
        private const int failureListSize = 10;
        #endregion

        #region Private Member Variables

        private List<RunState> failureList = new List<RunState>();

        private long entryId;

        private DateTime nextRunTime;
        private DateTime currentTime;

        private RunState lastRunState;
        private long totalDuration;
        #endregion

        #region Public Member Variables
        /// <summary>
        /// Int32 containing the number of successful batch project executions.  
        /// </summary>
        public int SuccessfulRunCount;

        /// <summary>
        /// Int32 containing the number of batch project execution failures.
        /// </summary>
        public int FailedRunCount;

        /// <summary>
        /// Int64 containing the longest duration (in milliseconds) of any batch project run.
        /// </summary>
        public long MaxDuration;
        


        #endregion

        /// <summary>
        /// Intended for internal use.  Initializes a new ServerStateEntry class.
        /// </summary>
        /// <param name="EntryId">Unique lookup index for job run statistics.  Should be ProjectID for batch processing or SQLTriggerID for SQL trigger processing.</param>
        public ServerStateEntry(long EntryId)
        {
            this.entryId = EntryId;
        }

        /// <summary>
        /// Resets the job run statistics.
        /// </summary>
        public void Reset()
        {
            this.failureList.Clear();
            this.SuccessfulRunCount = 0;
            this.FailedRunCount = 0;
            this.MaxDuration = 0L;
            this.totalDuration = 0L;
            // Setting the field rather than the property skips the status handling, so the
            // counters just cleared are not touched again.
            this.lastRunState = null;
        }        

        /// <summary>
        /// Checks for error log entries that have been deleted.
        /// </summary>
        /// <param name="DBConnection"></param> Database connection
        public void ValidateErrorList(DBConnection DBConnection)
        {
            int I;
            MFDBValues DBValues;            
            long Result;

            bool LockTaken = false;
            try
            {
                // Entries are removed from the list, so the same lock taken by the LastRunState
                // setter, LastFailure and GetRecentFailures must be held here.
                Monitor.Enter(failureList, ref LockTaken);

                // Go backwards to be able to remove while.
                for (I = (failureList.Count - 1); I >= 0; I--)
                {
                    DBValues = new MFDBValues();
                    DBValues.AddInt64(failureList[I].ErrorMessageID, "ErrorID");
                    // The -1 default is what SelectSingleInt64 returns when no MF_LOG row has this
                    // ID. Any negative result is treated as a deleted log entry.
                    Result = DBConnection.SelectSingleInt64("SELECT ID FROM MF_LOG WHERE ID=?", DBValues, -1);

                    // Not found, so remove.
                    if (Result < 0)
                    {
                        failureList.RemoveAt(I);
                    }
                }
            }
            finally
            {
                if (LockTaken) { Monitor.Exit(failureList); }
            }
                
        }

        /// <summary>
        /// Gets or sets the last run state for the job.
        /// </summary>
        public RunState LastRunState
        {
            get { return this.lastRunState; }
            set
            {
                this.lastRunState = value;

                // The setter reads value.Status directly, so it must not be assigned null. Use
                // Reset to clear the last run state instead.
                if (this.lastRunState.Status == RunStatus.Failure)
                {

                    bool LockTaken = false;
                    try
                    {
                        Monitor.Enter(this.failureList, ref LockTaken);
                        this.failureList.Insert(0, this.lastRunState);
                        // The list is newest-first and holds at most failureListSize entries.
                        // Inserting at index 0 and then trimming the tail drops the oldest
                        // failure: with 10 entries held, an 11th failure pushes out the one at
                        // index 10.
                        if (this.failureList.Count > failureListSize) { this.failureList.RemoveAt(this.failureList.Count - 1); }
                    }
                    finally
                    {
                        if (LockTaken) { Monitor.Exit(this.failureList); }
                    }
                    // Counters change only when a Failure or Completed state is assigned.
                    // Assigning a Running state updates lastRunState and leaves every counter
                    // alone.
                    this.FailedRunCount++;
                }
                else if (this.lastRunState.Status == RunStatus.Success)
                {
                    this.SuccessfulRunCount++;
                    // MaxDuration keeps milliseconds while TotalDuration keeps seconds. The two
                    // must not be compared or combined without converting one of them.
                    if (this.lastRunState.Duration > this.MaxDuration) { this.MaxDuration = this.lastRunState.Duration; }
                    // Duration is in milliseconds but TotalDuration is kept in seconds, so each
                    // run adds its duration divided by 1000 with integer division. For example, a
                    // 2500 ms run adds 2 and a 999 ms run adds 0, so short runs can leave the
                    // total unchanged.
                    this.totalDuration += Convert.ToInt32(this.lastRunState.Duration / 1000);
                }
            }
        }

        /// <summary>
        /// Gets the most recent failure from the job.
        /// </summary>
        public RunState LastFailure
        {
            get
            {
                bool LockTaken = false;
                try
                {
                    Monitor.Enter(this.failureList, ref LockTaken);
                    // Index 0 holds the newest failure, because failures are inserted at the
                    // front.
                    return (this.failureList.Count > 0 ? this.failureList[0] : null);
                }
                finally
                {
                    if (LockTaken) { Monitor.Exit(this.failureList); }
                }
            }
        }

        /// <summary>
        /// Gets the total number of times the job has run since the statistics were last reset.
        /// </summary>
        public int RunCount
        {
            get { return this.SuccessfulRunCount + this.FailedRunCount; }
        }

        /// <summary>
        /// Gets the short-term failure list containing information on the last 10 job failures.
        /// </summary>
        public List<RunState> FailureList
        {
            // Returns the live list without taking the lock. Enumerating it while a failure is
            // being recorded on another thread can fail.
            get { return this.failureList; }
        }

        /// <summary>
        /// Gets the total duration (in seconds) of all successful job executions since the statistics were last reset.
        /// </summary>
        public long TotalDuration
        {
            get { return this.totalDuration; }
        }

        /// <summary>
        /// Whether or not the project is executing now.
        /// </summary>
        public bool ExecutingNow
        {
            get
            {
                // Only a Running status counts. A null LastRunState means the job has not run
                // since the last reset.
                return (this.LastRunState != null && this.LastRunState.Status == RunStatus.Running ? true : false);
            }
        }

        /// <summary>
        /// Gets or sets the current time to use when computing times.
        /// </summary>
        public DateTime CurrentTime { get { return this.currentTime; } set { this.currentTime = value; } }

        /// <summary>
        /// Gets the Unique lookup identifier for the job.  Should be ProjectID for batch processing or SQLTriggerID for SQL trigger processing.
        /// </summary>
        public long ID
        {
            get { return this.entryId; }
        }

        /// <summary>
        /// Gets the last run time for the job.
        /// </summary>
        public DateTime LastRunTime
        {
            get { return (this.LastRunState == null ? Utility.NullDate : this.LastRunState.StartTime); }
        }

        /// <summary>
        /// Gets the time since last run for the job.
        /// </summary>
        public TimeSpan TimeSinceLastRun
        {
            // Reads LastRunState.StartTime with no null check, so this must only be called once a
            // last run state exists. LastRunTime returns Utility.NullDate in that case instead.
            get { return this.currentTime.Subtract(this.LastRunState.StartTime); }
        }

        /// <summary>
        /// Gets the next run time of the job.
        /// </summary>
        public DateTime NextRunTime
        {
            get { return this.nextRunTime; }
            set { this.nextRunTime = value; }
        }

        /// <summary>
        /// Gets the time until the next run for the job.
        /// </summary>
        public TimeSpan TimeToNextRun
        {
            // Both times are set from outside. CurrentTime must be refreshed before reading this
            // value, or the span is measured from a stale moment.
            get { return this.nextRunTime.Subtract(this.currentTime); }
        }

        /// <summary>
        /// Gets the average run time for the job.
        /// </summary>
        public int AverageRunTime
        {
            get
            {
                try
                {
                    // Gives the average in whole seconds from TotalDuration and
                    // SuccessfulRunCount, truncated. For example, 10 s over 4 successful runs
                    // gives 2. The zero check avoids dividing by zero when nothing has succeeded
                    // yet, and the catch turns any conversion failure into 0.
                    return (this.SuccessfulRunCount == 0 ? 0 : Convert.ToInt32(this.TotalDuration / this.SuccessfulRunCount));
                }
                catch
                {
                    return 0;
                }
            }
        }                

        /// <summary>
        /// Intended for internal use.  Returns all job runs that started within the specified number of minutes.
        /// </summary>
        /// <param name="MinutesOld">Specifies the time threshold to apply when returning recently failed jobs.</param>
        /// <returns>List of TelleRa.DotNet.Communication.RunState</returns>
        public List<RunState> GetRecentFailures(int MinutesOld)
        {
            // The threshold is taken in UTC, so this comparison is only meaningful when
            // RunState.StartTime values are recorded in UTC as well.
            DateTime BaseTime = DateTime.Now.ToUniversalTime().AddMinutes(-1 * MinutesOld);

            List<RunState> RunStateList = new List<RunState>();
            bool LockTaken = false;
            try
            {
                Monitor.Enter(this.failureList, ref LockTaken);
                // The result is a new list copied under the lock, so callers can enumerate it
                // while other threads go on changing failureList.
                foreach (RunState S in this.failureList)
                {
                    // Strictly newer than the threshold. A failure that started exactly MinutesOld
                    // minutes ago is left out.
                    if (S.StartTime > BaseTime)
                    {
                        RunStateList.Add(S);
                    }
                }
            }
            finally
            {
                if (LockTaken) { Monitor.Exit(this.failureList); }
            }
            return RunStateList;
        }

        #region Serialization
        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public ServerStateEntry(MFSerializer Serializer)
        {
            // Get serialized version.
            Serializer.GetByte();

            // Fields are read in exactly the order Serialize writes them. Any change on one side
            // must be made on the other in the same position.
            this.entryId = Serializer.GetInt64();
            this.nextRunTime = Serializer.GetDate();
            this.currentTime = Serializer.GetDate();
            this.SuccessfulRunCount = Serializer.GetInt32();
            this.MaxDuration = Serializer.GetInt64();
            this.totalDuration = Serializer.GetInt64();

            // Is there a last run state?
            byte Result = Serializer.GetByte();
            // A flag byte of 1 means a RunState follows. Any other value means none was written
            // and lastRunState stays null.
            if (Result == 1)
            {
                // On load, LastRunState is restored directly instead of through the property. The
                // counters are taken from the stream and not counted a second time.
                this.lastRunState = new RunState(Serializer);
            }

            // Retrieve failure list.
            this.failureList = Serializer.GetListSequentially<RunState>();

            // Get failed run count.
            this.FailedRunCount = Serializer.GetInt32();
        }

        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Push serialized version (currently 2).
            Serializer.PushByte(2);

            // Push IDs
            Serializer.PushInt64(this.entryId);

            // Push nextruntime
            Serializer.PushDate(this.nextRunTime);

            // Push current time
            Serializer.PushDate(this.currentTime);

            // Push successful run count.
            Serializer.PushInt32(this.SuccessfulRunCount);

            // Push max duration.
            Serializer.PushInt64(this.MaxDuration);

            // Push total duration.
            Serializer.PushInt64(this.TotalDuration);

            // Push last run state.
            if (this.lastRunState == null)
            {
                // The flag byte lets a null last run state round-trip without writing a RunState.
                Serializer.PushByte(0);
            }
            else
            {
                Serializer.PushByte(1);
                this.lastRunState.Serialize(Serializer);
            }

            // Push failure list.
            Serializer.PushListSequentially<RunState>(this.failureList);

            // Push failed run count.
            Serializer.PushInt32(this.FailedRunCount);
        }
        #endregion
    }

    /// <summary>
    /// Stores information about when a job was run and how it performed.
    /// </summary>
    public class RunState : MFISerialize
    {
        /// <summary>
        /// Date and time that the job was started.
        /// </summary>
        public DateTime StartTime;

        /// <summary>
        /// Time, in milliseconds, that it took for the job to complete.
        /// </summary>
        public long Duration;

        /// <summary>
        /// Status of job run.
        /// </summary>
        public RunStatus Status;

        /// <summary>
        /// Contains user-friendly job error information.
        /// </summary>
        /// <remarks>
        /// Only contains information when the job Status is Failure.
        /// </remarks>
        public string ErrorMessage;

        /// <summary>
        /// Contains job error database ID.
        /// </summary>
        /// <remarks>
        /// Only contains information when the job Status is Failure.
        /// </remarks>
        public long ErrorMessageID;

        /// <summary>
        /// Initializes a new class of RunState.
        /// </summary>
        public RunState(DateTime StartTime, long Duration, RunStatus Status)
        {
            this.StartTime = StartTime;
            this.Duration = Duration;
            this.Status = Status;
        }

        /// <summary>
        /// Sets the error information when the job completed with a failure status.
        /// </summary>
        /// <param name="ErrorMessage">User-friendly error message that explains the failure.</param>
        /// <param name="ErrorMessageID">ID field for the error message that is used to look up more detailed problem information.</param>
        public void RecordError(string ErrorMessage, long ErrorMessageID)
        {
            this.ErrorMessage = ErrorMessage;
            this.ErrorMessageID = ErrorMessageID;
            // Recording an error always forces the Failure status, whatever status the run had
            // before, so that the error fields are serialized.
            this.Status = RunStatus.Failure;
        }

        #region Serialization
        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public RunState(MFSerializer Serializer)
        {
            // Get serialized version.
            byte S = Serializer.GetByte();

            // Get status.
            this.Status = (RunStatus)Serializer.GetByte();

            // Get StartTime.
            this.StartTime = Serializer.GetDate();

            // Get Duration.
            this.Duration = Serializer.GetInt64();

            // Get ErrorMessage and ID only when the Status is Failure.
            if (Status == RunStatus.Failure)
            {
                // Get ErrorMessage.
                this.ErrorMessage = Serializer.GetString();

                // If Version > 1, get ErrorMessageID.
                if (S > 1)
                {
                    // Read only for Failure status and version 2 or later, mirroring what
                    // Serialize writes.
                    this.ErrorMessageID = Serializer.GetInt64();
                }
            }
        }

        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Push version (currently 2).
            Serializer.PushByte(2);

            // Push status.
            Serializer.PushByte((byte)this.Status);

            // Push StartTime.
            Serializer.PushDate(this.StartTime);

            // Push Duration.
            Serializer.PushInt64(this.Duration);

            // Push ErrorMessage and ID only when the Status is Failure.
            if (Status == RunStatus.Failure)
            {
                // Push ErrorMessage.
                Serializer.PushString(this.ErrorMessage == null ? "" : this.ErrorMessage);
                
                // Push ErrorMessageID.
                Serializer.PushInt64(this.ErrorMessageID);
            }
        }
        #endregion
    }

    /// <summary>
    /// Provides information about the state of the batch project.
    /// </summary>
    /// <remarks>
    /// This class is serialized and sent to the database monitor when requested.
    /// </remarks>
    public class BackgoundJobStatus : MFISerialize
    {
        /// <summary>
        /// ID of batch project for which status refers.
        /// </summary>
        public long ProjectId;

        /// <summary>
        /// Operation start time.
        /// </summary>
        public DateTime StartTime;

        /// <summary>
        /// Total operation duration.
        /// </summary>
        public long Duration;
        /// <summary>
        /// Operation status (1-running, 2-success, 3-failure).
        /// </summary>
        public RunStatus Status;
        /// <summary>
        /// General error message (no duplicates).
        /// </summary>
        public string ErrorMessage;
        /// <summary>
        /// Pointer to detailed error message in database log.
        /// </summary>
        public long ErrorMessageID;
        

        /// <summary>
        /// Duration is not set here and stays 0 until assigned.
        /// </summary>
        public BackgoundJobStatus(long ProjectId, DateTime StartTime, RunStatus Status)
        {
            this.ProjectId = ProjectId;
            this.StartTime = StartTime;
            this.Status = Status;
        }

        /// <summary>
        /// Sets the error information when the job completed with a failure status.
        /// </summary>
        /// <param name="ErrorMessage">User-friendly error message that explains the failure.</param>
        /// <param name="ErrorMessageID">ID field for the error message that is used to look up more detailed problem information.</param>
        public void RecordError(string ErrorMessage, long ErrorMessageID)
        {
            this.ErrorMessage = ErrorMessage;
            this.ErrorMessageID = ErrorMessageID;
            // As in RunState, recording an error forces the Failure status so that the message and
            // ID are serialized.
            this.Status = RunStatus.Failure;
        }

        #region Serialization
        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public BackgoundJobStatus(MFSerializer Serializer)
        {
            // Get serialized version.
            byte S = Serializer.GetByte();

            // Get project id.
            this.ProjectId = Serializer.GetInt64();


            // Get Duration.
            this.Duration = Serializer.GetInt64();

            // Get status.
            this.Status = (RunStatus)Serializer.GetByte();
            
            // Get StartTime.
            this.StartTime = Serializer.GetDate();

            // Get ErrorMessage and ID only when the Status is Failure.
            if (Status == RunStatus.Failure)
            {
                // Get ErrorMessage.
                this.ErrorMessage = Serializer.GetString();

                // Get ErrorMessageID.
                this.ErrorMessageID = Serializer.GetInt64();
            }
        }

        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Push version (currently 1).
            Serializer.PushByte(1);

            // Push projectid
            Serializer.PushInt64(ProjectId);

            // Push Duration.
            Serializer.PushInt64(this.Duration);

            // Push status.
            Serializer.PushByte((byte)this.Status);
            // Push StartTime.
            Serializer.PushDate(this.StartTime);


            // Push ErrorMessage and ID only when the Status is Failure.
            if (Status == RunStatus.Failure)
            {
                // Push ErrorMessage.
                Serializer.PushString(this.ErrorMessage);
                
                // Push ErrorMessageID.
                Serializer.PushInt64(this.ErrorMessageID);
            }
        }
        #endregion
    }
    /// <summary>
    /// Stores information about the batch project that determines what actions the database
    /// monitor should take.
    /// </summary>
    /// <remarks>
    /// This class is serialized and sent to the database monitor when an operation is requested.
    /// </remarks>
    public class DbMonitorRequest : MFISerialize
    {
        #region Private Members
        private DBCleanupRequest dbCleanupRequest;
        #endregion

        /// <summary>
        /// Operation to perform.
        /// </summary>
        public MonitorOperation Operation;

        /// <summary>
        /// For SQL triggers, TargetObjectName will store a sequence of TableID/InstanceID pairs that identify
        /// the target item; for other types of operations, TargetObjectName will store Object Name of the item to target.
        /// </summary>
        public string ObjectName;

        /// <summary>
        /// For SQL triggers, InstanceID may be empty; for other types of operations, InstanceID stores Unique ID for the item to target.
        /// </summary>
        public object InstanceID;

        /// <summary>
        /// EDD Items Changed instance - Setup Deployment
        /// </summary>
        public EDItemsChanged ItemToProcess;

        /// <summary>
        /// A string that is globally unique for this request
        /// </summary>
        private string MyGUID;

        /// <summary>
        /// The create date.
        /// </summary>
        private DateTime createDate;

        /// <summary>
        /// Intializes a new instance of the DbMonitorRequest class.
        /// </summary>
        private DbMonitorRequest()
        {
            // Every request gets a fresh GUID and a UTC creation time. The public constructors
            // chain here so that no request is created without them.
            this.MyGUID = Guid.NewGuid().ToString();
            this.createDate = DateTime.Now.ToUniversalTime();
        }

        public DbMonitorRequest(MonitorOperation Operation)
            : this()
        {
            this.Operation = Operation;
        }

        public DbMonitorRequest(MonitorOperation Operation, EDItemsChanged ItemToProcess)
            : this()
        {
            this.Operation = Operation;
            this.ItemToProcess = ItemToProcess;
        }

        public DbMonitorRequest(MonitorOperation Operation, string TargetObjectName, object TargetInstanceID) 
            : this()
        {
            this.Operation = Operation;
            this.ObjectName = TargetObjectName;
            this.InstanceID = TargetInstanceID;
        }

        public DbMonitorRequest(DBCleanupRequest DBCleanupRequest)
            : this()
        {
            // A cleanup request always uses the DatabaseCleanupExecute operation. Both Serialize
            // and the deserializing constructor rely on that operation to decide whether a
            // DBCleanupRequest payload follows.
            this.Operation = MonitorOperation.DatabaseCleanupExecute;
            this.dbCleanupRequest = DBCleanupRequest;
        }

        #region Properties
        /// <summary>
        /// Return the GUID
        /// </summary>
        public string GUID
        {
            get { return this.MyGUID; }
        }

        /// <summary>
        /// Get the Create Date
        /// </summary>
        public DateTime CreateDate
        {
            get { return this.createDate; }
        }


        /// <summary>
        /// DB Cleanup request
        /// </summary>
        public DBCleanupRequest DBCleanupRequest
        {
            get { return this.dbCleanupRequest; }
        }
        #endregion

        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public DbMonitorRequest(MFSerializer Serializer)
        {
            // The version byte drives the layout. Version 1 has no target flag, and versions 1 and
            // 2 have no GUID or creation date.
            byte S = Serializer.GetByte();
            this.Operation = (MonitorOperation)Serializer.GetInt32();

            if (this.Operation == MonitorOperation.DatabaseCleanupExecute)
            {
                dbCleanupRequest = new DBCleanupRequest(Serializer);
            }
            else
            {
                // Version 1 streams always carried an object name and instance, so the target flag
                // defaults to present.
                byte Target = 1;
                if (S > 1)
                {
                    Target = Serializer.GetByte();
                }

                if (Target > 0)
                {
                    this.ObjectName = Serializer.GetString();
                    // True means the instance ID was written as a string, false means as an Int64,
                    // matching the type test in Serialize.
                    if (Serializer.GetBoolean())
                    {
                        this.InstanceID = Serializer.GetString();
                    }
                    else
                    {
                        this.InstanceID = Serializer.GetInt64();
                    }
                }
            }

            // Older streams carry no identity, so a new GUID and the current UTC time are
            // assigned. Such a request gets a different GUID each time it is read.
            if (S < 3)
            {
                this.MyGUID = Guid.NewGuid().ToString();
                this.createDate = DateTime.Now.ToUniversalTime();
            }
            else
            {
                this.MyGUID = Serializer.GetString();
                this.createDate = Serializer.GetDate();
            }
        }

        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Written as version 3. The deserializing constructor still accepts versions 1 and 2.
            Serializer.PushByte(3);
            Serializer.PushInt32((int)this.Operation);

            if (this.Operation == MonitorOperation.DatabaseCleanupExecute)
            {
                // For this operation the request must have been built with a DBCleanupRequest,
                // since it is serialized without a null check.
                dbCleanupRequest.Serialize(Serializer);
            }
            else
            {
                // A null ObjectName is written as a 0 target byte, and the deserializer then
                // leaves both ObjectName and InstanceID unset.
                if (this.ObjectName != null)
                {
                    Serializer.PushByte(1);
                    Serializer.PushString(ObjectName);
                    if (this.InstanceID is string)
                    {
                        Serializer.PushBoolean(true);
                        Serializer.PushString((string)this.InstanceID);
                    }
                    else
                    {
                        Serializer.PushBoolean(false);
                        Serializer.PushInt64(Convert.ToInt64(this.InstanceID));
                    }
                }
                else
                {
                    Serializer.PushByte(0);
                }
            }

            // The GUID and creation date are written last for every operation, so version 3
            // readers find them after either payload.
            Serializer.PushString(MyGUID);
            Serializer.PushDate(createDate);
        }
    }

    /// <summary>
    /// Contains a collection of project state information records.
    /// </summary>
    public class ServerStateCollection : MFISerialize
    {
        #region Private member variables
        private Dictionary<long, ServerStateEntry> states = new Dictionary<long,ServerStateEntry>();
        private DateTime lastSaveTime = DateTime.Now;
        #endregion

        /// <summary>
        /// Initializes a new ServerStateCollection class.
        /// </summary>
        public ServerStateCollection() { }

        /// <summary>
        /// Adds a ServerStateEntry class to the collection.
        /// </summary>
        /// <param name="StateEntry"></param>Server state entry to add to the collection.
        public void Add(ServerStateEntry StateEntry)
        {
            // An entry with an ID already in the collection replaces the stored entry instead of
            // throwing.
            if (!this.states.ContainsKey(StateEntry.ID))
            {
                this.states.Add(StateEntry.ID, StateEntry);
            }
            else
            {
                this.states[StateEntry.ID] = StateEntry;
            }
        }

        /// <summary>
        /// Gets the number of ServerStateEntry classes contained in the collection.
        /// </summary>
        public int Count
        {
            get { return this.states.Count; }
        }

        /// <summary>
        /// Retrieves a ServerStateEntry class by its Lookup ID.
        /// </summary>
        /// <param name="EntryID">Lookup ID of the ServerStateEntry class to find.</param>
        /// <param name="AddIfMissing">Specifies whether or not to immediately add the ServerStateEntry class if the Name is not found in the collection.</param>
        /// <returns>TelleRa.DotNet.Communication.ServerStateEntry.</returns>
        public ServerStateEntry GetByID(long EntryID, bool AddIfMissing)
        {
            try
            {
                // A missing key is detected through the KeyNotFoundException thrown by the
                // indexer. Any other exception from this lookup also goes to the add-or-null
                // branch.
                return this.states[EntryID];
            }
            catch
            {
                // When AddIfMissing is false, a missing ID gives null and the collection stays
                // unchanged.
                if (AddIfMissing)
                {
                    ServerStateEntry Entry = new ServerStateEntry(EntryID);
                    this.states.Add(EntryID, Entry);
                    return Entry;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the collection of ServerStateEntry classes when the class is serializable.
        /// </summary>
        public Dictionary<long ,ServerStateEntry> States
        {
            get { return this.states; }
        }

        /// <summary>
        /// Saves the ServerStateCollection class to the specified file.
        /// </summary>
        /// <param name="FileName">File in which to store the information.</param>
        /// <param name="IntervalSave">True to specify that the save should occur on an hourly interval; this will 
        /// skip the save unless the last save was 60 minutes ago.  False to save the file regardless of the time since last save.</param>
        public void SaveToFile(string FileName, bool IntervalSave)
        {
            // When save should occur on hourly interval, and it's not time to save, return
            // immediately.
            if (IntervalSave)
            {
                // The interval is measured from the last successful save, or from construction if
                // there has been none. lastSaveTime starts at DateTime.Now, so the first interval
                // save happens an hour after the collection is created.
                if (DateTime.Now.Subtract(this.lastSaveTime).TotalHours < 1) { return; }
            }

            FileStream F = null;
            try
            {
                // Serializing before the file is opened means a serialization failure leaves any
                // existing file untouched.
                byte[] Data = TelleRa.DotNet.Serialization.MFSerializer.Serialize(this);

                // FileMode.Create truncates an existing file, so a failed write part-way through
                // can leave a shortened file.
                F = new FileStream(FileName, FileMode.Create, FileAccess.Write);
                F.Write(Data, 0, Data.Length);

                // The timestamp is updated only after the write succeeds, so a failed save is
                // tried again on the next interval call.
                this.lastSaveTime = DateTime.Now;
            }
            catch
            {
                throw;
            }
            finally
            {
                // The stream is closed on both success and failure, and the exception is still
                // passed on to the caller.
                if (F != null) { F.Close(); }
            }
        }

        /// <summary>
        /// Loads a new instance of the ServerStateCollection class from the specified file.
        /// </summary>
        /// <param name="FileName">File from which to load.</param>
        /// <returns>TelleRa.DotNet.Communication.ServerStateCollection.</returns>
        public static ServerStateCollection LoadFromFile(string FileName)
        {
            // Cannot find it, or this is a new file.
            if (!File.Exists(FileName) || new FileInfo(FileName).Length == 0)
            {
                return new ServerStateCollection();
            }

            FileStream F = null;
            try
            {
                F = new FileStream(FileName, FileMode.Open, FileAccess.Read);

                byte[] Data = new byte[F.Length];

                // The whole file is read in one call. The length is cast to int, which limits the
                // file size to int range.
                F.Read(Data, 0, (int)F.Length);

                ServerStateCollection Result = TelleRa.DotNet.Serialization.MFSerializer.Deserialize<ServerStateCollection>(Data);

                // Mark any jobs that were Running as Failure.  If the database monitor is
                // launching then clearly the job has failed.  The database monitor should
                // be shut down regularly and only for maintenance reasons. 
                foreach (ServerStateEntry Entry in Result.states.Values)
                {
                    // The status is changed on the stored RunState itself, not through the
                    // LastRunState setter, so FailedRunCount and the failure list are not updated
                    // by this.
                    if (Entry.LastRunState != null && Entry.LastRunState.Status == RunStatus.Running)
                    {
                        Entry.LastRunState.Status = RunStatus.Failure;
                    }
                }
                return Result;
            }
            catch (Exception E)
            {
                ServerCommon.LogMessage(
                    "Data processing statistics could not be loaded from their saved location.  Data processing statistics are being reset.  Error details: " +
                    "ServerStateCollection failed to load from file \"" + FileName + "\". Error: " + E.Message,
                    TelleRa.Database.MessageSource.Server,
                    TelleRa.Database.MessageSeverity.Warning);

                // Any load or deserialization error is logged as a warning and replaced by empty
                // statistics, so startup goes on with statistics reset.
                return new ServerStateCollection();
            }
            finally
            {
                if (F != null) { F.Close(); }
            }
        }

        /// <summary>
        /// Removes deleted job definitions.
        /// </summary>
        /// <param name="ValidKeys">Valid lookup keys that are in use in the process definition.</param>
        public void Validate(long[] ValidKeys)
        {
            // No valid keys means every stored entry is stale. This return also keeps the later
            // ValidKeys[Length - 1] read from running on an empty array.
            if(ValidKeys.Length == 0)
            {
                this.states.Clear();
                return;
            }

            long[] StateKeys = new long[this.states.Count];
            // Keys are copied out first because the dictionary is changed while the loop runs.
            this.states.Keys.CopyTo(StateKeys, 0);

            // Sort both arrays.
            Array.Sort(ValidKeys);
            Array.Sort(StateKeys);

            int ValidKeysIndex = 0;
            long Id, LastValidKey = ValidKeys[(ValidKeys.Length - 1)];

            // Remove keys that no longer exist or that are mising.
            for (int I = 0; I < StateKeys.Length; I++)
            {
                Id = StateKeys[I];

                // Testing the max key prevents us from doing a bunch of unnecessary
                // iterating.
                if (Id > LastValidKey)
                {
                    // Every state key above the largest valid key must be stale, since the keys
                    // are sorted.
                    this.states.Remove(Id);
                    continue;
                }

                // ValidKeys inner loop.  If I finds a match,
                // then it will break to the ValidKeys outer loop.
                while (ValidKeysIndex < ValidKeys.Length)
                {
                    // Same Id is the best case scenario.
                    if (Id == ValidKeys[ValidKeysIndex])
                    {
                        // Advancing past the matched valid key is safe because state keys are
                        // unique and ascending.
                        ValidKeysIndex++;
                        break;
                    }
                    else if (Id < ValidKeys[ValidKeysIndex])
                    {
                        // The state key falls between two valid keys, so no later valid key can
                        // match it.
                        this.states.Remove(Id);
                        break;
                    }
                    else
                    {
                        ValidKeysIndex++;
                        // Once every valid key has been passed, the loop stops and the current key
                        // is kept. This can only happen when Id is at most LastValidKey, and that
                        // bound is matched by the last valid key.
                        if (ValidKeysIndex >= ValidKeys.Length) { break; }

                        // Id might be removed in next iteration;
                        if (Id > LastValidKey)
                        {
                            this.states.Remove(Id);
                            break;
                        }

                        // In theory, you would only get here if there is
                        // a large missing chunk.
                    }
                }
            }
        }

        /// <summary>
        /// Checks for error log entries that have been deleted.
        /// </summary>
        /// <param name="DBConnection"></param> Database connection
        public void ValidateErrorLists(DBConnection DBConnection)
        {
            try
            {
                // Each entry takes its own lock while it queries the log.
                foreach (ServerStateEntry Ent in states.Values)
                {
                    Ent.ValidateErrorList(DBConnection);
                }
            }
            catch { }
        }

        #region Serialization

        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public ServerStateCollection(MFSerializer Serializer)
        {
            // Get serialized version.
            Serializer.GetByte();

            List<ServerStateEntry> Entries = Serializer.GetListSequentially<ServerStateEntry>();
            foreach (ServerStateEntry Entry in Entries)
            {
                // Dictionary.Add throws on a repeated ID, so a stream holding two entries with the
                // same ID fails to load. LoadFromFile turns that into reset statistics.
                this.states.Add(Entry.ID, Entry);
            }
        }
        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Push serialized version (currently 1).
            Serializer.PushByte(1);

            // The values are copied into a list because the sequential list writer takes a List.
            // Entries come out in dictionary enumeration order.
            List<ServerStateEntry> Entries = new List<ServerStateEntry>();
            foreach (ServerStateEntry Entry in this.states.Values)
            {
                Entries.Add(Entry);
            }
            Serializer.PushListSequentially<ServerStateEntry>(Entries);
        }
        #endregion
    }

    /// <summary>
    /// Container class for SQL-changed mobile directory involvement.  Accommodates multiple databases.
    /// </summary>
    public class SQLChangedEDList : MFISerialize
    {
        #region Public Member Variables
        public Dictionary<string, ItemReferences> ChangedItems = new Dictionary<string, ItemReferences>();
        #endregion

        /// <summary>
        /// Initializes a new instance of the SQLChangedEDList class.
        /// </summary>
        public SQLChangedEDList() { }

        /// <summary>
        /// Resets the SQLChangedEDList to its initial state.
        /// </summary>
        public void Reset()
        {
            this.ChangedItems.Clear();
        }

        /// <summary>
        /// Adds the specified object and instance to the list for the specified database.
        /// </summary>
        /// <param name="DBID">Database ID.</param>
        /// <param name="ObjectName">Object Name.</param>
        /// <param name="Instance">Object Instance.</param>
        public void Add(string DBID, string ObjectName, object Instance)
        {
            ItemReferences References;

            // The first change seen for a database creates its reference set, and later changes
            // add to that same set.
            if (!this.ChangedItems.ContainsKey(DBID))
            {
                References = new ItemReferences();
                this.ChangedItems.Add(DBID, References);
            }
            else
            {
                References = this.ChangedItems[DBID];
            }

            References.Add(ObjectName, Instance);
        }        

        #region Serialization
        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public SQLChangedEDList(MFSerializer Serializer)
        {
            // Get serialized version.
            Serializer.GetByte();

            // The entry count comes before the pairs, so Serialize must write exactly
            // ChangedItems.Count pairs.
            int Count = Serializer.GetInt32();

            for (int I = 0; I < Count; I++)
            {
                string DBID = Serializer.GetString();
                ItemReferences References = new ItemReferences(Serializer);
                // A repeated database ID in the stream throws here, because Dictionary.Add rejects
                // duplicate keys.
                this.ChangedItems.Add(DBID, References);
            }
        }
        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Push serialized version (currently 1).
            Serializer.PushByte(1);

            Serializer.PushInt32(this.ChangedItems.Count);

            // Each database ID is written right before its references, and the reader depends on
            // that pairing.
            foreach (string DBID in this.ChangedItems.Keys)
            {
                Serializer.PushString(DBID);
                ItemReferences References = this.ChangedItems[DBID];
                References.Serialize(Serializer);
            }
        }
        #endregion
    }

    /// <summary>
    /// Stores information about the batch project that determines what actions the database
    /// monitor should take.
    /// </summary>
    /// <remarks>
    /// This class is serialized and sent to the database monitor when an operation is requested.
    /// </remarks>
    public class ServerStateRequest : MFISerialize
    {
        /// <summary>
        /// Operation to perform.
        /// </summary>
        public ServerStateRequestType RequestType;

        /// <summary>
        /// Reset Cache.
        /// </summary>
        public bool ResetCache;

        /// <summary>
        /// UserLogin.
        /// </summary>
        public string UserLogin;

        /// <summary>
        /// TableId.
        /// </summary>
        public long TableId;

        /// <summary>
        /// Instance Id.
        /// </summary>
        public long InstanceId = -1;

        /// <summary>
        /// Instance GUID
        /// </summary>
        public string InstanceGUID = "";

        /// <summary>
        /// Initializes a new instance of the DbMonitorRequest class.
        /// </summary>
        /// <param name="RequestType">Operation to perform.</param>
        public ServerStateRequest(ServerStateRequestType RequestType, string UserLogin)
        {
            // InstanceId starts at -1 and InstanceGUID at an empty string when they are not set.
            // Readers can use these values to tell that no instance was given.
            this.RequestType = RequestType;
            this.UserLogin = UserLogin;
        }

        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public ServerStateRequest(MFSerializer Serializer)
        {
            // Only version 1 exists, and the version byte is not checked.
            byte S = Serializer.GetByte();
            // ResetCache comes first in the stream, before RequestType, though it is declared
            // later. Serialize keeps the same order.
            this.ResetCache = Serializer.GetBoolean();
            this.RequestType = (ServerStateRequestType)Serializer.GetByte();
            this.UserLogin = Serializer.GetString();
            this.TableId = Serializer.GetInt64();
            this.InstanceId = Serializer.GetInt64();
            this.InstanceGUID = Serializer.GetString();
        }

        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1);
            Serializer.PushBoolean(this.ResetCache);
            Serializer.PushByte((byte)this.RequestType);
            Serializer.PushString(this.UserLogin);
            Serializer.PushInt64(this.TableId);
            Serializer.PushInt64(this.InstanceId);
            Serializer.PushString(this.InstanceGUID);
        }
    }

    /// <summary>
    /// Server general state.
    /// </summary>
    public class GeneralState : MFISerialize
    {
        /// <summary>
        /// Free RAM.
        /// </summary>
        public double FreeRAM;

        /// <summary>
        /// CPU usage.
        /// </summary>
        public double CPUUsage;

        /// <summary>
        /// Last start of server.
        /// </summary>
        public DateTime LastStart;

        /// <summary>
        /// Database setting names.
        /// </summary>
        public List<string> SettingNames = new List<string>();

        /// <summary>
        /// Database setting values.
        /// </summary>
        public List<string> SettingValues = new List<string>();

        /// <summary>
        /// Database name.
        /// </summary>
        public string DatabaseName;

        /// <summary>
        /// Database type.
        /// </summary>
        public string DatabaseType;

        /// <summary>
        /// Database server.
        /// </summary>
        public string ServerName;

        /// <summary>
        /// Constructor.
        /// </summary>
        public GeneralState()
        {

        }

        #region Serialization
        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public GeneralState(MFSerializer Serializer)
        {
            // Get serialized version.
            Serializer.GetByte();

            // Floating numbers.
            this.FreeRAM = Serializer.GetDouble();
            // The two doubles, the date, the three strings and the two lists must stay in this
            // order to match Serialize.
            this.CPUUsage = Serializer.GetDouble();

            // Date & Time.
            this.LastStart = Serializer.GetDate();

            // Strings.
            this.DatabaseName = Serializer.GetString();
            this.DatabaseType = Serializer.GetString();
            this.ServerName = Serializer.GetString();

            // Setting names.
            this.SettingNames = Serializer.GetListSequentially<string>();

            // Setting values.
            this.SettingValues = Serializer.GetListSequentially<string>();
        }
        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Push serialized version (currently 1).
            Serializer.PushByte(1);

            // Floating numbers.
            Serializer.PushDouble(this.FreeRAM);
            Serializer.PushDouble(this.CPUUsage);

            // Date & Time.
            Serializer.PushDate(this.LastStart);

            // Strings.
            Serializer.PushString(this.DatabaseName);
            Serializer.PushString(this.DatabaseType);
            Serializer.PushString(this.ServerName);

            // Setting names.
            Serializer.PushListSequentially<string>(this.SettingNames);

            // Setting values.
            Serializer.PushListSequentially<string>(this.SettingValues);
        }
        #endregion
    }

    /// <summary>
    /// Database connections.
    /// </summary>
    public class DbConnCacheStateCollection : MFISerialize
    {
        /// <summary>
        /// Maximum.
        /// </summary>
        public int MaxConnections;

        /// <summary>
        /// Connections allocated.
        /// </summary>
        public int ConnectionsAllocated;

        /// <summary>
        /// Connections used.
        /// </summary>
        public int ConnectionsUsed;

        /// <summary>
        /// Info about database connections.
        /// </summary>
        public List<DbConnCacheStateItem> DbConnStat = new List<DbConnCacheStateItem>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public DbConnCacheStateCollection()
        {

        }

        #region Serialization
        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public DbConnCacheStateCollection(MFSerializer Serializer)
        {
            // Get serialized version.
            Serializer.GetByte();

            this.MaxConnections = Serializer.GetInt32();
            this.ConnectionsAllocated = Serializer.GetInt32();
            this.ConnectionsUsed = Serializer.GetInt32();
            // The item list comes after the three counters, matching the write order.
            this.DbConnStat = Serializer.GetListSequentially<DbConnCacheStateItem>();
        }
        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Push serialized version (currently 1).
            Serializer.PushByte(1);

            // Integer numbers.
            Serializer.PushInt32(this.MaxConnections);
            Serializer.PushInt32(this.ConnectionsAllocated);
            Serializer.PushInt32(this.ConnectionsUsed);

            // Database connections parameters.
            Serializer.PushListSequentially<DbConnCacheStateItem>(this.DbConnStat);
        }
        #endregion
    }

    /// <summary>
    /// Individual database connection cache item.
    /// </summary>
    public class DbConnCacheStateItem : MFISerialize
    {
        /// <summary>
        /// Flag showing that refresh is pending.
        /// </summary>
        public bool RefreshPending;

        /// <summary>
        /// User login.
        /// </summary>
        public string UserLogin;

        /// <summary>
        /// Time allocated.
        /// </summary>
        public DateTime TimeAllocated;

        /// <summary>
        /// DB connection type.
        /// </summary>
        public int ConnectionType;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DbConnCacheStateItem()
        {

        }

        #region Serialization
        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public DbConnCacheStateItem(MFSerializer Serializer)
        {
            // Get serialized version.
            Serializer.GetByte();

            // Only the flag, the login and the time allocated are read, in the same order
            // Serialize writes them.
            this.RefreshPending = Serializer.GetBoolean();
            this.UserLogin = Serializer.GetString();
            this.TimeAllocated = Serializer.GetDate();
        }
        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Push serialized version (currently 1).
            Serializer.PushByte(1);

            // Flag and strings.
            Serializer.PushBoolean(this.RefreshPending);
            Serializer.PushString(this.UserLogin);

            // Date & Time.
            Serializer.PushDate(this.TimeAllocated);
        }
        #endregion
    }

    /// <summary>
    /// Cache state.
    /// </summary>
    public class ProjectCacheStateCollection : MFISerialize
    {
        /// <summary>
        /// Information array.
        /// </summary>
        public List<ProjectCacheState> ProjectInfo = new List<ProjectCacheState>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProjectCacheStateCollection()
        {

        }

        #region Serialization
        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public ProjectCacheStateCollection(MFSerializer Serializer)
        {
            // Get serialized version.
            Serializer.GetByte();

            this.ProjectInfo = Serializer.GetListSequentially<ProjectCacheState>();
        }
        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Push serialized version (currently 1).
            Serializer.PushByte(1);

            // Saved data.
            Serializer.PushListSequentially<ProjectCacheState>(this.ProjectInfo);
        }
        #endregion
    }

    /// <summary>
    /// Project cache state info.
    /// </summary>
    public class ProjectCacheState : MFISerialize
    {
        /// <summary>
        /// The Project Size
        /// </summary>
        public int ProjectSize;

        /// <summary>
        /// Project Name.
        /// </summary>
        public string ProjectName;

        /// <summary>
        /// Project ID.
        /// </summary>
        public long ProjectID;

        /// <summary>
        /// Last update of this project.
        /// </summary>
        public DateTime LastUpdate;

        /// <summary>
        /// Time when this project was loaded in memory.
        /// </summary>
        public DateTime DataLoadTime;

        /// <summary>
        /// Time when project was last used.
        /// </summary>
        public DateTime LastUsed;

        /// <summary>
        /// Item count.
        /// </summary>
        public int EDItemCount;

        /// <summary>
        /// Loaded user count.
        /// </summary>
        public int LoadedUserCount;

        /// <summary>
        /// Whether project is pending reload.
        /// </summary>
        public bool Reload;

        /// <summary>
        /// Users.
        /// </summary>
        public string Users = "";

        /// <summary>
        /// Apps.
        /// </summary>
        public string Apps = "";

        /// <summary>
        /// Entity definitions used in this project.
        /// </summary>
        public List<DEDEntryState> DEDEntries;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProjectCacheState() { }

        #region Serialization
        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public ProjectCacheState(MFSerializer Serializer)
        {
            // Get serialized version.
            Serializer.GetByte();

            // ProjectName is read before ProjectSize, and ProjectID comes near the end, matching
            // Serialize. The declaration order of the fields plays no part.
            this.ProjectName = Serializer.GetString();
            this.ProjectSize = Serializer.GetInt32();
            this.LastUpdate = Serializer.GetDate();
            this.DataLoadTime = Serializer.GetDate();
            this.LastUsed = Serializer.GetDate();
            this.EDItemCount = Serializer.GetInt32();
            this.LoadedUserCount = Serializer.GetInt32();
            this.Reload = Serializer.GetBoolean();

            this.Users = Serializer.GetString();
            this.Apps = Serializer.GetString();

            this.ProjectID = Serializer.GetInt64();

            // DEDEntries is read as a sequential list after ProjectID, the last field written.
            this.DEDEntries = Serializer.GetListSequentially<DEDEntryState>();
        }
        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Push serialized version (currently 1).
            Serializer.PushByte(1);

            // Strings.
            Serializer.PushString(this.ProjectName);

            // Integers.
            Serializer.PushInt32(this.ProjectSize);

            // Date&Time.
            Serializer.PushDate(this.LastUpdate);
            Serializer.PushDate(this.DataLoadTime);
            Serializer.PushDate(this.LastUsed);
            Serializer.PushInt32(this.EDItemCount);
            Serializer.PushInt32(this.LoadedUserCount);
            Serializer.PushBoolean(this.Reload);

            // Strings.
            Serializer.PushString(this.Users);
            Serializer.PushString(this.Apps);

            Serializer.PushInt64(this.ProjectID);

            // Cached EDs.
            Serializer.PushListSequentially<DEDEntryState>(this.DEDEntries);
        }
        #endregion
    }

    /// <summary>
    /// Cached EDD state.
    /// </summary>
    public class DEDEntryState : MFISerialize
    {
        /// <summary>
        /// Description.
        /// </summary>
        public string Description = "";

        /// <summary>
        /// ID.
        /// </summary>
        public long ID;

        /// <summary>
        /// ObjectID.
        /// </summary>
        public long ObjectID;

        /// <summary>
        /// Last update date.
        /// </summary>
        public DateTime LastUpdate;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DEDEntryState() { }

        #region Serialization
        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public DEDEntryState(MFSerializer Serializer)
        {
            // Get serialized version.
            Serializer.GetByte();

            // Integers.
            this.Description = Serializer.GetString();
            // Description is read first, before the two Int64 IDs and the date.
            this.ID = Serializer.GetInt64();

            // Longs.
            this.ObjectID = Serializer.GetInt64();
            this.LastUpdate = Serializer.GetDate();
        }
        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Push serialized version (currently 1).
            Serializer.PushByte(1);

            // Integers.
            Serializer.PushString(this.Description);
            Serializer.PushInt64(this.ID);

            // Longs.
            Serializer.PushInt64(this.ObjectID);
            Serializer.PushDate(this.LastUpdate);
        }
        #endregion
    }

    /// <summary>
    /// Database monitor state info.
    /// </summary>
    public class DBMonitorState : MFISerialize
    {
        /// <summary>
        /// Last daily update.
        /// </summary>
        public DateTime LastDailyUpdate;

        /// <summary>
        /// Last DBMonitor operation.
        /// </summary>
        public DateTime LastDBMonitorOp;

        /// <summary>
        /// Remote requests.
        /// </summary>
        public List<DbMonitorRequest> RemoteRequestQueue;

        /// <summary>
        /// Batch project items.
        /// </summary>
        public ServerStateCollection BatchProjectItems = new ServerStateCollection();

        /// <summary>
        /// Users requiring Auto-Sync.
        /// </summary>
        public List<string> AutoSyncUsers;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DBMonitorState()
        {

        }

        #region Serialization
        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public DBMonitorState(MFSerializer Serializer)
        {
            // Get serialized version.
            Serializer.GetByte();

            this.LastDailyUpdate = Serializer.GetDate();
            this.LastDBMonitorOp = Serializer.GetDate();

            // The queued requests carry their own version bytes, so a mix of request layouts can
            // be read back.
            this.RemoteRequestQueue = Serializer.GetListSequentially<DbMonitorRequest>();

            // The collection is read inline from the same stream, with its own version byte,
            // between the request queue and the auto-sync list. Serialize writes it at the same
            // point.
            this.BatchProjectItems = new ServerStateCollection(Serializer);

            this.AutoSyncUsers = Serializer.GetListSequentially<string>();
        }
        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Push serialized version (currently 1).
            Serializer.PushByte(1);

            // Date &Time
            Serializer.PushDate(this.LastDailyUpdate);
            Serializer.PushDate(this.LastDBMonitorOp);

            // Remote requests.
            Serializer.PushListSequentially<DbMonitorRequest>(this.RemoteRequestQueue);

            // Saved data.
            this.BatchProjectItems.Serialize(Serializer);

            // Users requiring Auto-Sync.
            Serializer.PushListSequentially<string>(this.AutoSyncUsers);
        }
        #endregion
    }

    /// <summary>
    /// Cached Entity Definition.
    /// </summary>
    public class DEDState : MFISerialize
    {
        public List<DEDStateEntry> DEDStateItems = new List<DEDStateEntry>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public DEDState() { }

        /// <summary>
        /// Adds a DEDStateEntry class to the collection.
        /// </summary>
        /// <param name="DEDStateEntry"></param>DEDStateEntry to add to the collection.
        public void Add(DEDStateEntry DEDStateEntry)
        {
            // Entries are appended as given, with no check for duplicates.
            this.DEDStateItems.Add(DEDStateEntry);
        }

        #region Serialization
        /// <summary>
        /// Intended for internal use.  Deserializes the class after transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public DEDState(MFSerializer Serializer)
        {
            // Get serialized version.
            byte S = Serializer.GetByte();

            // Version 1 streams carry no items after the version byte. For them the list stays
            // empty.
            if (S > 1)
            {
                // Version 2 and later carry the item list right after the version byte.
                this.DEDStateItems = Serializer.GetListSequentially<DEDStateEntry>();
            }

        }
        /// <summary>
        /// Intended for internal use.  Serializes the class for transmission.
        /// </summary>
        /// <param name="Serializer">Serialization engine used to process the request.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Push serialized version (currently 2).
            Serializer.PushByte(2);

            // Cached saved data.
            Serializer.PushListSequentially<DEDStateEntry>(this.DEDStateItems);
        }
        #endregion
    }
}
