/*
 * Holds the server-side enums for session progress, load balancing, stored value types, state
 * requests, data channels, pseudo table ids, monitor jobs, sync modes, component masks and run
 * results. Most are byte-backed, so their values must stay within 0 to 255, while PseudoTableId,
 * MonitorOperation and MFServerComponentType are int-backed and two of them hold negative values.
 */
namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Explicit values 0 to 17 record how far a session got; each Description gives the readable
    /// text, which does not always match the member name, for example LoadingRecords shows as DB
    /// Scan: Started.
    /// </summary>
    public enum SessionHistoryState : byte
    {
        [global::System.ComponentModel.Description("Started")]
        Started = 0,
        [global::System.ComponentModel.Description("Getting Db Connection")]
        GettingDbConn = 1,
        [global::System.ComponentModel.Description("Validated user")]
        validatedUser = 2,
        [global::System.ComponentModel.Description("Confirmed items")]
        ConfirmedItems = 3,
        [global::System.ComponentModel.Description("Getting manifest")]
        GettingManifest = 4,
        [global::System.ComponentModel.Description("Prepare return list")]
        PrepareReturnList = 5,
        [global::System.ComponentModel.Description("Getting items to delete")]
        GettingItemsToDelete = 6,
        [global::System.ComponentModel.Description("Returning to user ")]
        ReturningToUser = 7,

        [global::System.ComponentModel.Description("Processing chunks")]
        ProcessingChunks = 8,
        [global::System.ComponentModel.Description("Getting sys updates")]
        GettingSysUpdates = 9,
        [global::System.ComponentModel.Description("Getting meta data updates")]
        GettingMetaDataUpdates = 10,
        [global::System.ComponentModel.Description("Getting Sys Config updates")]
        GettingSysConfigUpdates = 11,
        [global::System.ComponentModel.Description("Getting project data")]
        GettingProjectData = 12,

        /// <summary>
        /// Values 13 to 17 share the DB Scan: prefix in their descriptions, which sets the scan
        /// stages apart from session stages 0 to 12.
        /// </summary>
        [global::System.ComponentModel.Description("DB Scan: Started")]
        LoadingRecords = 13,
        [global::System.ComponentModel.Description("DB Scan: Read projects")]
        GotProjects = 14,
        [global::System.ComponentModel.Description("DB Scan: Queried status table")]
        ReadSyncStatusTable = 15,
        [global::System.ComponentModel.Description("DB Scan: Processed status recs")]
        GettingProjectUpdates = 16,
        [global::System.ComponentModel.Description("DB Scan: Processed projects")]
        ManifestLoadingDone = 17,

    }

    public enum LoadBalancingMethod : byte
    {
        EvenUnweightedDistribution = 0,
        UserCriteriaDistribution = 1,
    }

    /// <summary>
    /// Type byte written before a stored match value.
    /// </summary>
    public enum MFDataType : byte
    {
        /// <summary>
        /// Explicit values keep each stored type byte fixed, so reordering the members would not
        /// change the meaning of bytes already written.
        /// </summary>
        MFString = 0,
        MFInt64 = 1,
        MFFloat64 = 2,
        MFDateTime = 3
    }

    public enum ServerStateRequestType : byte
    {
        /// <summary>
        /// Numbering starts at 1, so the rest run 2 to 14 and a zero value names no member;
        /// DbMonitorState is 14.
        /// </summary>
        GeneralState = 1,
        UserManifest,
        DbConnectionsState,
        LoadedWorkflows,
        WorkflowHistory,
        DEDState,
        EDItemState,
        SessionCacheState,
        ProjectCacheState,
        EDCacheState,
        SysUpdateCacheState,
        SysConfigCacheState,
        ProjectItemsList,
        DbMonitorState
    }

    public enum ChannelState : byte
    {
        Idle = 0,
            BeginTransaction = 1,
            Chunking = 2,
            EndTransaction = 3
    }

    public enum ChannelOperation : byte
    {
            SendingChangesToClient = 0,
            ReceivingResultsFromClient,
            ReceivingResponseFile,
            ProcessingRemoteRequest
    }

    /// <summary>
    /// Int-backed negative ids that run -2 to -9; -1 is not used, and Undefined sits far below them
    /// at -10000.
    /// </summary>
    public enum PseudoTableId
    {
        Undefined = -10000,
        WinSystemUpdate = -2,
        PPCSystemUpdate = -3,
        ScheduledProject = -4,
        MetaObject = -5,
        Chunk = -6,
        SystemConfig = -7,
        EDRelations = -8,
        ProjectUsers = -9
    }

    public enum MonitorOperation
    {
            /// <summary>
            /// DoNothing is -1, so it lies outside the 0 to 18 run of real operations and is not
            /// the default value; default(MonitorOperation) is TimerEvent.
            /// </summary>
            DoNothing = -1,
            TimerEvent = 0,
            ProjectSave = 1,
            EDTableUpdate = 2,
            DatabaseReset = 3,
            EDItemUpdate = 4,
            EDRelationsUpdate = 5,
            SystemConfigUpdate = 6,
            DEDItemExecute = 7,
            BatchProjectExecute = 8,
            EDItemDelete = 9,
            ServerConfigUpdate = 10,
            SysUpdatesSyncReset = 11,
            ResetDEDStats = 12,
            DatabaseCleanupExecute = 13,
            ResetBackgroundjobStats = 14,
            AdminLogsUpdated = 15,
            ProcessSingleItemDED = 16,
            SendSyncActionToAllUsers = 17,
            CheckForDBChanges = 18
    }

    public enum SyncOpsMode : byte
    {
        Normal = 0,
        Debug = 1,
        DebugWithServerWorkflow = 2
    }

    /// <summary>
    /// Bit masks for the server components
    /// </summary>
    public enum MFServerComponentType
    {
            /// <summary>
            /// Each value is a distinct power of two, so several components fit in one int by OR,
            /// e.g. SyncServer | WorkflowServer = 1 + 4 = 5, and a test with &amp; checks a single
            /// one.
            /// </summary>
            SyncServer = 1,
            DBMonitor = 2,
            WorkflowServer = 4,
            ClientMonitor = 8,
            ThinClientServer = 16
    }

    public enum RunStatus : byte
    {
        /// <summary>
        /// Success is 0, so an unset RunStatus reads as Success.
        /// </summary>
        Success = 0,
        Failure,
        Running,
        Pending
    }
}
