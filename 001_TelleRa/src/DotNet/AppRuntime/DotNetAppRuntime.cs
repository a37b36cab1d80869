using System;
using System.Collections.Generic;
using System.Linq;
using TelleRa.Communication;
using TelleRa.DeviceMonitor;
using System.Drawing;
using TelleRa.AppRuntime;
using TelleRa.DeviceManager;
using TelleRa.Serialization;
using TelleRa.Workflow;
using TelleRa.Database;
using TelleRa.AppRuntime.GenericObjects;
using TelleRa.TaskDeploy;
using System.Windows.Forms;
using TelleRa.DotNet.AppRuntime;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.AppRuntime
{
    /// <summary>
    /// Externally authenticate a user (not against local db) and optionally
    /// reauthenticate a user if the connection to the server is broken
    /// This interface should be implemented on the device - only
    /// validate through the local database cannot be customized
    /// </summary>
    public interface ICustomAuthenticationHandler
    {
        /// <summary>
        /// Authenticate a user using custom code
        /// </summary>
        /// <param name="AuthenticationParameters">string parameters that can be used to authenticate</param>
        /// <param name="UserLogin">desired login name</param>
        /// <param name="Password">desired password</param>
        /// <returns>true if logon is valid</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool AuthenticateUser(string AuthenticationParameters, string UserLogin, string Password);
    }
    /// <summary>
    /// IClientNotificationHost interface
    /// </summary>
    public interface IClientNotificationHost
    {
        /// <summary>
        /// Invoked when a status message should be shown to the user
        /// </summary>
        /// <param name="Message">message to be shown</param>
        /// <param name="PercentComplete">percent complete done of some process</param>
        void StatusUpdate(string Message, int PercentComplete);
        /// <summary>
        /// Prompt user for a yes/no or okay/cancel
        /// </summary>
        /// <param name="Message">prompt message</param>
        /// <param name="TitleBar">title of message box</param>
        /// <param name="Buttons">types of buttons</param>
        /// <param name="PromptIconType">type of icon</param>
        /// <returns>user's response</returns>
        PromptResponseType PromptUser(string Message, string TitleBar, PromptButtonType Buttons, PromptIconType PromptIconType);
        /// <summary>
        /// When an operation is starting: sync or logic workflow
        /// </summary>
        void UserOperationStarting();
        /// <summary>
        /// When an operation is ending: sync or logic workflow
        /// </summary>
        void UserOperationEnded();

        /// <summary>
        /// Raised when the current client screen changes. Implementers get no arguments and must
        /// query the state themselves.
        /// </summary>
        void CurrentClientScreenChanged();

        /// <summary>
        /// GridChangeDetails carries grid-specific information next to ChangeType. It is a separate
        /// parameter because StepName alone does not identify a grid cell.
        /// </summary>
        void CurrentAppStepValueChanged(string StepName, TelleRa.AppRuntime.TaskChangeType ChangeType, GridChangeInfo GridChangeDetails);

        /// <summary>
        /// Receives only the name of the new current step.
        /// </summary>
        void CurrentStepChanged(string StepName);

        /// <summary>
        /// Identifies the change by step and property name only. The new value is not passed.
        /// </summary>
        void CurrentAppStepPropertyChanged(string StepName, string PropertyName);

        /// <summary>
        /// Has no arguments, like CurrentClientScreenChanged. The two are separate notifications.
        /// </summary>
        void CurrentAppScreenChanged();

        /// <summary>
        /// A signal with no data. Listeners reload the project list themselves.
        /// </summary>
        void ProjectsChanged();

        /// <summary>
        /// A signal with no data for the set of running apps.
        /// </summary>
        void RunningAppsChanged();

        /// <summary>
        /// SwitchToConversation is a separate string from the message object, so the conversation
        /// to show is chosen independently of NewMessage.
        /// </summary>
        void MessageReceived(string SwitchToConversation, ClientInstantMessage NewMessage);

        /// <summary>
        /// A signal with no data. The logs are not passed.
        /// </summary>
        void ClientLogsChanged();

        /// <summary>
        /// SyncProgress is a double, while StatusUpdate reports progress as an int percent. Each
        /// caller must use the matching scale.
        /// </summary>
        void SyncStateChange(SyncButtonState CurrentState, string SyncMessage, double SyncProgress);

        /// <summary>
        /// A signal with no data for preference changes.
        /// </summary>
        void ClientPreferencesChanged();

        /// <summary>
        /// Receives no exit reason.
        /// </summary>
        void ClientExited();

        /// <summary>
        /// Passes the new server id as a string once the change has completed.
        /// </summary>
        void ServerChangeCompleted(string NewServerID);
    }
    /// <summary>
    /// State of the sync button on the GUI - used for animation and turning on/off buttons
    /// </summary>
    public enum SyncButtonState : byte
    {
        /// <summary>
        /// Idle, so all buttons can be enabled
        /// </summary>
        Idle = 0,
        /// <summary>
        /// Connecting
        /// </summary>
        Preparing,
        /// <summary>
        /// Transferring
        /// </summary>
        Transferring,
        /// <summary>
        /// Processing: means last phase is server processing, after transfer
        /// </summary>
        Processing,
        /// <summary>
        /// IdleLastSyncFailed means we failed on our last sync
        /// </summary>
        IdleLastSyncFailed,
        /// <summary>
        /// Server busy, idle for now
        /// </summary>
        IdleServerBusy,
    }
    /// <summary>
    /// Type of button needed
    /// </summary>
    public enum PromptButtonType : byte
    {
        /// <summary>
        /// Okay button
        /// </summary>
        OK = 0,
        /// <summary>
        /// OKCancel 
        /// </summary>
        OKCancel,
        /// <summary>
        /// AbortRetryIgnore
        /// </summary>
        AbortRetryIgnore,
        /// <summary>
        /// YesNoCancel
        /// </summary>
        YesNoCancel,
        /// <summary>
        /// YesNo
        /// </summary>
        YesNo,
        /// <summary>
        /// RetryCancel
        /// </summary>
        RetryCancel,
    };
    /// <summary>
    /// Prompt Icon Types
    /// </summary>
    public enum PromptIconType : byte
    {
        /// <summary>
        /// No icon
        /// </summary>
        None = 0,
        /// <summary>
        /// Informational icon
        /// </summary>
        Information,
        /// <summary>
        /// Warning icon
        /// </summary>
        Warning,
        /// <summary>
        /// Critical icon
        /// </summary>
        Critical,
        /// <summary>
        /// Question icon
        /// </summary>
        Question
    };
    /// <summary>
    /// Response type from ShowMessage and User
    /// </summary>
    public enum PromptResponseType : byte
    {
        /// <summary>
        /// Okay button pressed 
        /// </summary>
        ResponseOK = 1,
        /// <summary>
        /// Cancel button pressed
        /// </summary>
        ResponseCancel,
        /// <summary>
        /// Yes
        /// </summary>
        ResponseYes = 6,
        /// <summary>
        /// No
        /// </summary>
        ResponseNo = 7,
    }

    /// <summary>
    /// Notification host for when updates are made to the database
    /// </summary>
    public interface IServerDatabaseChangeNotificationHost
    {
        /// <summary>
        /// When new item IDs are created in an object
        /// </summary>
        /// <param name="ObjectName">Object name</param>
        /// <param name="ItemIDs">IDs that have been created</param>
        void NotifyItemsCreated(string ObjectName, List<Object> ItemIDs);
        /// <summary>
        /// When items are updated 
        /// </summary>
        /// <param name="ObjectName">Object names</param>
        /// <param name="ItemIDs">Item IDs of updated items</param>
        void NotifyItemsUpdated(string ObjectName, List<Object> ItemIDs);
        /// <summary>
        /// When one or more relationships are changed 
        /// </summary>
        /// <param name="RelationshipsChanged">List of relationships that have been changed</param>
        void NotifyRelationshipsUpdated(List<TelleRa.DotNet.Database.ItemEntryPointer> RelationshipsChanged);
        /// <summary>
        /// When items are deleted 
        /// </summary>
        /// <param name="ObjectName">Object name that has items deleted</param>
        /// <param name="ItemIDs">Item ids deleted</param>
        void NotifyItemsDeleted(string ObjectName, List<Object> ItemIDs);
        /// <summary>
        /// Request a remote action to be sent/received - e.g. from account manager
        /// </summary>
        /// <param name="Action">MFRemoteAction that has been initialized</param>
        void RequestSendRemoteAction(TelleRa.DotNet.DeviceMonitor.MFRemoteAction Action);
        /// <summary>
        /// Request to send a server request and retrieve return value, null means error 
        /// because result CAN be null too
        /// </summary>
        /// <param name="RequestType">Server request type</param>
        /// <param name="Parameters">Server request parameters</param>
        /// <param name="TimeoutSeconds">Seconds to timeout or 0 for unlimited - server requests 
        /// will try to make sync connection if it goes away - until TimeoutSeconds is reached</param>
        /// <returns>sync request result</returns>
        object RequestSendServerRequest(RequestType RequestType, Object Parameters, int TimeoutSeconds);
    }

    /// <summary>
    /// IWebRequestHost interface
    /// </summary>
    public interface IWebRequestHost
    {
        /// <summary>
        /// Add a script function that can be called in the HTML code - by name like TestFunction()
        /// </summary>
        /// <param name="FunctionName">Name of function - the UIParentObjectDOMID will be inserted in the begining of this</param>
        /// <param name="ScriptedCode">Code to put in function - this is inserted inside {}, so proper code goes here, must end with ;</param>
        void AddScriptFunction(String FunctionName, String ScriptedCode);
        /// <summary>
        /// Script Call on Load: add a workflow script call onload that can be called from the script functions - only allResults funtions are supported
        /// </summary>
        /// <param name="FunctionName">Name of function to call</param>
        /// <param name="Parameters">Parameters to pass to function</param>
        void AddWorkflowScriptCallOnLoad(String FunctionName, object[] Parameters);
        /// <summary>
        /// Get Client Session ID: the current client's session ID - we only keep one session ID for all app 
        /// executions at one time basically
        /// </summary>
        String GetClientSessionID();
        /// <summary>
        /// Get Client Device UserAgent String
        /// </summary>
        String GetUserAgent();
        /// <summary>
        /// Get browser LCID
        /// </summary>
        UInt32 GetBrowserLCID();
        /// <summary>
        /// Get Browser IP Address
        /// </summary>
        String GetBrowserIPAddress();
        /// <summary>
        /// Get flag for if we save checkpoints to disk - false means not created
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        Boolean GetSaveCheckpoints();
        /// <summary>
        /// Create action request string from local function parameters 
        /// </summary>
        String CreateActionRequest(String ActionName, object[] Parameters, int Duration);
        /// <summary>
        /// Get GPS info if browser requests it for the webserver 
        /// </summary>
        void GetBrowserGPSInfo(ref double Latitude,
        ref double Longitude, ref double Heading,
        ref int SatelliteCount, ref double Speed,
        ref double SeaLevelAltitude, ref DateTime Time,
        ref double PositionDilutionOfPrecision, ref double HorizontalPrecision, ref double VerticalPrecision);
        /// <summary>
        /// Notify that a new resultset has been created
        /// </summary>
        /// <param name="SessionID">session ID of the resultset</param>
        void NotifyResultsetCreated(String SessionID);
    }
}
