/*
 * Numeric error codes grouped in blocks by area: 1 and 100 for general item errors, 1000 for
 * tables, 2000 upward for connections, configuration and sync, 3000 for general errors, 4000 for
 * workflow and 9000 for communication.
 */
#define DESKTOP

namespace TelleRa.DotNet
{
    public enum MFErrors
    {
        // Non Specific MF Errors
        InvalidCollectionIndex = 1,
        InvalidSerializationContext,
        ObjectCannotBeSerialized,
        DuplicateItem,
        /// <summary>
        /// Jumps to 100, so the first group holds only 1 to 4.
        /// </summary>
        InvalidItemInstance = 100,
        InvalidUserInfo,
        InvalidOperationOnNewItem,
        InvalidResult,
        InvalidRelationship,
        InvalidDatabaseConnection,
        SystemFieldsNotAllowed,
        SystemIDNotAllowed,
        BackwardCompatibilityNotSupported,

        // Table specific errors
        InvalidObject = 1000,
        InvalidColumn,
        InvalidValue,
        InvalidCriteria,
        InvalidOperation,
        ObjectNotAllowedForSynchronization,
        InvalidParameter,
        InvalidIndex,

        // DBConnenction
        InvalidDatabaseType = 2000,
        TransactionAlreadyInProgress,
        DatabaseException,
        
        //Configuration
        InvalidLicenseInfo = 2003,
        InvalidCustomerInfo,
        
        //Sync
        ReaderAlreadyOpen = 2005,
        LoginExistsAlready,
        UnableToUpdateDatabase,
        LoginInvalid,
        NotEnoughFreeLicenses,
        DeviceAlreadyAssigned,

        // General errors
        InsufficientPermission = 3000,
        FeatureUnavailable,
        TaskPasswordInvalid,

        // Workflow Errors
        OperationFailed = 4000,

        // Communication errors
        ServerCommunicationError = 9000,
        ServerProcessingError = 9001
    };
}
