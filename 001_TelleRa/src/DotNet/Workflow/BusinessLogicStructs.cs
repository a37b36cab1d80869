using System;
using System.Collections.Generic;
using System.Linq;


namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// Size 16 with one 8-byte field.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
    internal struct WorkflowEngineDebugHostHandler
    {
        /// <summary>
        /// 8 of 16 bytes are declared.
        /// </summary>
        private long _debugHost;
    }
    /// <summary>
    /// Same 16-byte handler shape as the debug host handler.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
    internal struct WorkflowEngineHostHandler
    {
        /// <summary>
        /// 8 of 16 bytes are declared.
        /// </summary>
        private long _engineHost;
    }
    /// <summary>
    /// Debug host notified while workflows run
    /// </summary>
    public interface IWorkflowEngineDebugHost
    {
        /// <summary>
        /// A workflow is starting
        /// </summary>
        void WorkflowStarting(WorkflowExecuteInfo ExecuteInfo);
        /// <summary>
        /// A workflow is ending
        /// </summary>
        void WorkflowEnding(WorkflowExecuteInfo ExecuteInfo);
        /// <summary>
        /// Before a workflow line is run
        /// </summary>
        WorkflowOperation BeforeLineRun(WorkflowExecuteInfo ExecuteInfo);
        /// <summary>
        /// After a workflow line was run
        /// </summary>
        void AfterLineRun(WorkflowExecuteInfo ExecuteInfo, string WithError);
        /// <summary>
        /// A workflow error occurred
        /// </summary>
        WorkflowOperation WorkflowError(WorkflowExecuteInfo ExecuteInfo, string ErrorMessage);
        /// <summary>
        /// Log a workflow message
        /// </summary>
        void WorkflowLog(string Message, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool Failure);
        /// <summary>
        /// Update the display of a step
        /// </summary>
        void UpdateStepDisplay(string RunningTaskID, string StepName);
        /// <summary>
        /// Whether server workflows are processed
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        bool ProcessServerWorkflow();
        /// <summary>
        /// Whether checkpoints are kept
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        bool KeepCheckpoint();
        /// <summary>
        /// The client has started
        /// </summary>
        void ClientStarted();
    }
    /// <summary>
    /// Host that executes workflow functions
    /// </summary>
    public interface IWorkflowEngineHost
    {
        /// <summary>
        /// Whether the function id is handled by this host
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        bool HasFunctionID(string FunctionID);
        /// <summary>
        /// Execute a workflow function
        /// </summary>
        WorkflowOperation Execute(WorkflowExecuteInfo ExecuteInfo);
        /// <summary>
        /// Get the display name of a function
        /// </summary>
        string GetDisplayName(string FunctionID);
        /// <summary>
        /// Get all loaded function ids
        /// </summary>
        List<string> GetLoadedFunctionIDs();
    }
    /// <summary>
    /// Type of Operation we are carrying out 
    /// </summary>
    public enum AppOperationType : int
    {
        /// <summary>
        /// SaveAndClose this app
        /// </summary>
        [global::System.ComponentModel.Description("Save and close app")]
        SaveAndClose = 0,
        /// <summary>
        /// Hold this app - only available on the client
        /// </summary>
        [global::System.ComponentModel.Description("Put the app on hold now")]
        HoldTaskNow,

        /// <summary>
        /// Mark this as non-deletable
        /// </summary>
        SetTaskNonDeletable,
        /// <summary>
        /// Mark this as deletable
        /// </summary>
        SetTaskDeletable,

        /// <summary>
        /// Set the steps to be processed and marked as Complete 
        /// </summary>
        OnCompleteReadyToSync = 5,

        /// <summary>
        /// Specify that the Results should be synced
        /// </summary>
        OnCompleteSyncResults,

        /// <summary>
        /// Specify that all data (batched list of results) should be synced
        /// </summary>
        OnCompleteSyncAll,

        /// <summary>
        /// Change the opname of an existing task
        /// </summary>
        [global::System.ComponentModel.Description("Change this app instance's name")]
        ChangeName,
        /// <summary>
        /// Complete task now and repeat the previous steps now
        /// </summary>
        CompleteTaskNowAndRepeat,
        /// <summary>
        /// Save a copy
        /// </summary>
        [global::System.ComponentModel.Description("Save a copy of the current results")]
        SaveCopyOfResults,
        /// <summary>
        /// Sync results of the current app
        /// </summary>
        SyncResultsNow,
        /// <summary>
        /// Sync all time tracking info, GPS, etc.
        /// </summary>
        SyncAllNow,
        /// <summary>
        /// Cancel this application instance and close it
        /// </summary>
        [global::System.ComponentModel.Description("Cancel and close a running app")]
        CancelApp,
        /// <summary>
        /// Start a new app and show it
        /// </summary>
        [global::System.ComponentModel.Description("Start a new app")]
        StartNewApp,
        /// <summary>
        /// Resume a running app
        /// </summary>
        [global::System.ComponentModel.Description("Resume a running app")]
        ResumeRunningApp,
        /// <summary>
        /// Flush a checkpoint - this is used when debugger is enabled to save execution cache right now
        /// </summary>
        [global::System.ComponentModel.Description("Checkpoint now")]
        CheckpointNow = 17,
        /// <summary>
        /// Delete this app instance now (older form, converted to a system operation)
        /// </summary>
        [global::System.ComponentModel.Description("Delete this app immediately")]
        DeleteAppImmediately,
        /// <summary>
        /// Complete this app instance (older form, converted to a system operation)
        /// </summary>
        [global::System.ComponentModel.Description("Complete this app")]
        CompleteApp,
        /// <summary>
        /// Resume the app that started this one
        /// </summary>
        [global::System.ComponentModel.Description("Resume the parent app")]
        ResumeParent,
        /// <summary>
        /// Close the app that started this one
        /// </summary>
        [global::System.ComponentModel.Description("Close the parent app")]
        CloseParent,
        /// <summary>
        /// Return results to the app that started this one
        /// </summary>
        [global::System.ComponentModel.Description("Return results to the parent app")]
        ParentResults,
        /// <summary>
        /// Get the locked value of the current grid cell
        /// </summary>
        [global::System.ComponentModel.Description("Get the locked value of the current grid cell")]
        GetCellLockedValue,
    }
    /// <summary>
    /// Type of File Operation that will be carried out
    /// </summary>
    public enum FileOperationType : int
    {
        /// <summary>
        /// Open this file in web browser 
        /// </summary>
        URL = 1,
        /// <summary>
        /// Open the file from the app repository with the OS
        /// </summary>
        OpenFileAttachment,
        /// <summary>
        /// Open an OS local file
        /// </summary>
        OpenApplication,
        /// <summary>
        /// File Export
        /// </summary>
        Export,
        /// <summary>
        /// File Import
        /// </summary>
        Import,
        /// <summary>
        /// Open this on screen attachment for viewing
        /// </summary>
        OpenDocumentInStep = 6,
    }
    /// <summary>
    /// These are types of Business diagnostic debug logic that we can enable/disable in the client - in preferences
    /// </summary>
    public enum SystemOperationType : int
    {
        /// <summary>
        /// Sync results operation
        /// </summary>
        [global::System.ComponentModel.Description("Sync Results (deprecated)")]
        SyncResults,
        /// <summary>
        /// Sync and get updates from the server, includes processing workflows, received data, etc.
        /// </summary>
        [global::System.ComponentModel.Description("Get and process changes from server")]
        SyncGetChanges,
        /// <summary>
        /// Sync down updates
        /// </summary>
        [global::System.ComponentModel.Description("Restart and apply updates (deprecated)")]
        SyncApplyUpdates,
        /// <summary>
        /// Logoff the current user
        /// </summary>
        [global::System.ComponentModel.Description("Logoff the current user")]
        Logoff,
        /// <summary>
        /// Logoff and exit
        /// </summary>
        [global::System.ComponentModel.Description("Logoff and exit")]
        Exit,
        /// <summary>
        /// Compact Local Datatbase
        /// </summary>
        [global::System.ComponentModel.Description("Compact local database")]
        CompactDatabase,
        /// <summary>
        /// Request messaging operation
        /// </summary>
        [global::System.ComponentModel.Description("Show TelleRa Messenger")]
        ShowMessaging,
        /// <summary>
        /// Delete the current app instance
        /// </summary>
        [global::System.ComponentModel.Description("Delete the current app instance")]
        DeleteCurrentInstance,
        /// <summary>
        /// Save the current app instance as complete and close it
        /// </summary>
        [global::System.ComponentModel.Description("Complete the current app instance")]
        CompleteCurrentInstance,
    }
    /// <summary>
    /// Types of events that can trigger an workflow
    /// </summary>
    public enum WorkflowEventType : int
    {
        /// <summary>
        /// After the value of a step is changed 
        /// </summary>
        [global::System.ComponentModel.Description("After Step Value Change")]
        AfterStepValueChange = 1,
        /// <summary>
        /// any event
        /// </summary>
        [global::System.ComponentModel.Description("Any Event")]
        AnyEvent = 2,
        /// <summary>
        /// When an app starts - when in the wizard screen after pressing "next" for first time - or when a task is downloaded and sent to thin client server, just before it opens or during download.
        /// </summary>
        [global::System.ComponentModel.Description("App Start")]
        TaskStart = 4,
        /// <summary>
        /// Before a Step Value is changed
        /// </summary>
        [global::System.ComponentModel.Description("Before Step Value Change")]
        BeforeStepValueChanged = 32,
        /// <summary>
        /// When a grid row is changed - in a grid step
        /// </summary>
        [global::System.ComponentModel.Description("Grid Row Change")]
        GridRowChange = 64,
        /// <summary>
        /// Server World flow event: not relevant to clients
        /// </summary>
        [global::System.ComponentModel.Description("Server Workflow")]
        ServerWorkflow = 128,
        /// <summary>
        /// The event values are powers of two (1, 2, 4, 8, 16, 32, ... up to 2^30), so each event
        /// occupies its own bit. 256 is the first value above the byte range, which needs the int
        /// base type.
        /// </summary>
        [global::System.ComponentModel.Description("Grid Cell Edited")]
        GridCellEdited = 256,
        /// <summary>
        /// The lowest event value
        /// </summary>
        FIRST = 1,
        [global::System.ComponentModel.Description("During validation")]
        DuringValidation = 32768,
        [global::System.ComponentModel.Description("After completion")]
        AfterCompletion = 65536,
        [global::System.ComponentModel.Description("Initial device resource login")]
        InitialDeviceResourceLogin = 16777216,
        [global::System.ComponentModel.Description("Foreign entry")]
        ForeignEntry = 67108864,
        [global::System.ComponentModel.Description("Local execute next")]
        LocalExecuteNext = 134217728,
        [global::System.ComponentModel.Description("Scheduled project procedure")]
        Procedure_ScheduledProject = 268435456,
        [global::System.ComponentModel.Description("In the current app")]
        CurrentApp = 536870912,
        /// <summary>
        /// The names below only say where a function may be used; each stands for any event.
        /// </summary>
        Action = AnyEvent,
        AfterRecordOutput = AnyEvent,
        AfterRecordOutput_UICheck = AnyEvent,
        AfterStep = AnyEvent,
        AfterStepInput_UICheck = AnyEvent,
        AllowAutoRepeat = AnyEvent,
        AutoExecuteStartVisit = AnyEvent,
        AutoExecuteTaskStart = AnyEvent,
        BeforeStep = AnyEvent,
        ButtonWorkflow = AnyEvent,
        CollectTime = AnyEvent,
        Entering = AnyEvent,
        EntryExitOnly = AnyEvent,
        ExecutingMacro = AnyEvent,
        Exiting = AnyEvent,
        Function = AnyEvent,
        HostLoaded = AnyEvent,
        IOCompletion = AnyEvent,
        IOStart = AnyEvent,
        Initializing = AnyEvent,
        KeepRuntimeSize = AnyEvent,
        NoResize = AnyEvent,
        OnContainerActionIconClick = AnyEvent,
        OnKnockoutChange = AnyEvent,
        OnReceiveWakeUpNotification = AnyEvent,
        Procedure = AnyEvent,
        ProcessStep = AnyEvent,
        ScreenContinue = AnyEvent,
        ScreenLoaded = AnyEvent,
        ScreenLoading = AnyEvent,
        Selected = AnyEvent,
        Waking = AnyEvent,
        Xceed_Next = AnyEvent,
        Xceed_Previous = AnyEvent,
        NetworkIDChange = AnyEvent,
        TaskComplete = AnyEvent,
    }
    /// <summary>
    /// Workflow Operation Type Types
    /// </summary>
    public enum WorkflowOperationType : byte
    {
        /// <summary>
        /// Go to the next workflow operation
        /// </summary>
        ProcessNext = 0,
        /// <summary>
        /// Stop processing the workflow
        /// </summary>
        StopProcessing,
        /// <summary>
        /// Jump relative to the current workflow line
        /// </summary>
        GotoRelativeLine,
        /// <summary>
        /// Jump to a workflow line
        /// </summary>
        GotoLine
    }
    /// <summary>
    /// What the Encryption function does; the values index its operation names
    /// </summary>
    public enum EncryptOperation : byte
    {
        Decrypt = 0,
        Encrypt,
        Signature,
        EncodeBase64,
        DecodeBase64,
    }
    /// <summary>
    /// Where the Populate Grid function takes its rows from (the values of its QueryMode)
    /// </summary>
    public static class PopGrid_QueryMode
    {
        public const int Database = 0;
        public const int CustomSQL = 1;
        public const int CommaSeparatedList = 2;
    }
    /// <summary>
    /// What a query returns into steps
    /// </summary>
    public enum ReturnType : byte
    {
        /// <summary>
        /// Nothing is returned
        /// </summary>
        None = 0,
        /// <summary>
        /// One record or value into one step
        /// </summary>
        SingleRecord = 1,
        /// <summary>
        /// Records into several steps
        /// </summary>
        MultipleRecords = 2,
    }
}
