/*
 * Short-backed request codes, grouped by name prefix into numeric ranges: Common at 0-12, Server
 * at 1000-1126, Web at 2000-2002, License at 3000-3002, Client at 4000-4101, Desktop at 5000-5004
 * and messaging at 6000-6005. Several ranges contain gaps, and the largest code, 6005, fits well
 * within a short.
 */
namespace TelleRa.Communication
{
    public enum RequestType : short
    {
        CommonRestartServer = 0,
        CommonRegisterServer = 1,
        CommonUnregisterServer = 2,
        CommonNotifyRegisteredServersChanges = 3,
        CommonGetServerStatus = 4,
        /// <summary>
        /// Code 5 is unassigned, so CommonApplySystemUpdates follows CommonGetServerStatus (4) with
        /// a gap.
        /// </summary>
        CommonApplySystemUpdates = 6,
        CommonNotifySystemConfigurationUpdate = 7,
        CommonNotifyMetaDataUpdate = 8,
        CommonNotifyProjectUpdate = 9,
        CommonNotifyAdminLogsUpdated = 10,
        CommonCheckForUpdates = 11,
        CommonGetFullServerState = 12,

        ServerExecuteBackgroundJob = 1000,
        ServerNotifyEDChange = 1001,
        ServerNotifyEDDelete = 1002,
        ServerNotifyEDRelationshipChange = 1003,
        ServerExecuteDynamicDataEntry = 1004,
        ServerResetUserSync = 1005,
        ServerResetUserSystemUpdates = 1006,
        ServerResetDBIDSync = 1007,
        ServerResetDBIDSystemUpdates = 1008,
        /// <summary>
        /// 1009 and 1010 are skipped between ServerResetDBIDSystemUpdates and this member.
        /// </summary>
        ServerExecuteDatabaseCleanup = 1011,
        ServerGetDynamicDataStates = 1012,
        ServerGetBackgroundJobStates = 1013,
        ServerNotifyEDChangedViaSQL = 1014,
        ServerActivateNextWorkflowServer = 1015,
        ServerDBMonitorNotification = 1016,
        ServerDEDEntryDetectedChange = 1017,
        /// <summary>
        /// The state queries open a sub-block at 1101, and ServerGetGeneralState through
        /// ServerResetDEDState run from 1101 to 1116 without gaps.
        /// </summary>
        ServerGetGeneralState = 1101,
        ServerGetDbConnectionsState = 1102,
        ServerGetProjectCacheState = 1103,
        ServerGetLoadedWorkflowsState = 1104,
        ServerGetSessionCacheState = 1105,
        ServerGetUserManifestState = 1106,
        ServerGetWorkflowHistoryState = 1107,
        ServerGetDbMonitorState = 1108,
        ServerGetEDCacheState = 1109,
        ServerGetEDItemState = 1110,
        ServerGetSysUpdateCacheState = 1111,
        ServerGetSysConfigCacheState = 1112,
        ServerGetProjectItemsState = 1113,
        ServerBackgroundJobState = 1114,
        ServerResetBackgroundJobState = 1115,
        ServerResetDEDState = 1116,
        ServerPing = 1117,
        ServerUserIsMine = 1118,
        /// <summary>
        /// 1119 and 1120 are unassigned.
        /// </summary>
        ServerAddGetChangesAction = 1121,
        ServerSendRemoteAction = 1122,
        ServerCheckForDBChanges = 1123,
        ServerGetDBMonitorEventStatus = 1124,
        ServerCreateAutoLoginToken = 1125,
        ServerCleanPayloadFiles = 1126,

        WebServerLogoffUser = 2000,
        WebServerRemoteAction = 2001,
        WebCreateAutoLoginToken = 2002,

        LicenseActivate = 3000,
        LicenseDeactivate = 3001,
        LicenseSubscriptionValidation = 3002,

        ClientAuthenticate = 4000,
        ClientAreYouAwake = 4001,
        ClientRegisterServer = 4002,
        ClientValidateUser = 4003,
        ClientGetChanges = 4004,
        ClientBeginTransaction = 4005,
        ClientChunkData = 4006,
        ClientEndTransaction = 4007,
        ClientDBQueryRequest = 4008,
        ClientItemEntryRequest = 4009,
        /// <summary>
        /// GetSingleValue has no Client prefix but sits in the 4000 block at 4010.
        /// </summary>
        GetSingleValue = 4010,
        /// <summary>
        /// 4100 and 4101 start a separate sub-block after 4010.
        /// </summary>
        ClientMonitorUpdate = 4100,
        ClientSoftwareUpdate = 4101,

        DesktopGetStatistics = 5000,
        /// <summary>
        /// 5001 is unassigned.
        /// </summary>
        DesktopGetPendingMessageSummary = 5002,
        DesktopClearPendingActions = 5003,
        DesktopClearPendingMessagesForUser = 5004,

        /// <summary>
        /// Messages between users go to a server's message address.
        /// </summary>
        ClientSubscribeMessage = 6000,
        ClientUnsubscribeMessage = 6001,
        /// <summary>
        /// SendMessage, DeleteMessages and the two Load codes carry no prefix but continue the 6000
        /// block without gaps.
        /// </summary>
        SendMessage = 6002,
        DeleteMessages = 6003,
        LoadClientMessages = 6004,
        LoadClientNotifications = 6005
    }
}
