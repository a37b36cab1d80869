using System;

namespace TelleRa.DotNet
{
    /// <summary>
    /// Maps error codes to default English text; it is used when an MFException carries no message
    /// of its own.
    /// </summary>
    public class MFErrorDefaultMessages
    {
        /// <summary>
        /// Returns a message that can be shown to the user informing them of the error condition that has occurred.
        /// </summary>
        /// <param name="Error">The MFError code</param>
        /// <returns>a String that contains the message</returns>
        /// <remarks>
        /// Error messages are typically not sent pre-localized across the server to the client applications.  This allows the User Messaging 
        /// application to determine the current thread culture and to then display the message in the appropriate language.</remarks>
        public static string GetMessage(MFErrors Error)
        {
            // Codes without a case here, including any added later, fall to the generic message.
            switch (Error)
            {
                case MFErrors.InvalidCollectionIndex:
                    return ("The index specified is not in the collection.");
                case MFErrors.InvalidObject:
                    return ("The object name or id specified is invalid because it has not been defined in this database.");
                case MFErrors.InvalidColumn:
                    return ("The column name or id specified is invalid.");
                case MFErrors.InvalidIndex:
                    return ("The index is invalid.");
                case MFErrors.InvalidValue:
                    return ("The value specified is invalid.");
                case MFErrors.InvalidItemInstance:
                    return ("The instance id specified cannot be found in the database.");
                case MFErrors.InvalidUserInfo:
                    return ("The user credentials are invalid.  Either the user doesn't exist in the database or the password is incorrect.");
                case MFErrors.InvalidOperationOnNewItem:
                    return ("This operation is invalid on a new item.");
                case MFErrors.InvalidDatabaseType:
                    return ("This operation is invalid for this type of database.");
                case MFErrors.DatabaseException:
                    return ("Database operation exception");
                case MFErrors.InvalidLicenseInfo:
                    return ("This license id or the customer id provided is not correct.  The account may have been temporarily disabled due to a licensing discrepency.  Contact your system administrator to reset the account.");
                case MFErrors.InvalidCustomerInfo:
                    return ("This customer key provided is not correct.");
                case MFErrors.TransactionAlreadyInProgress:
                    return ("A database transaction is already in progress.");
                case MFErrors.ReaderAlreadyOpen:
                    return ("A database reader is already open and must be closed before a new one can be created.");
                case MFErrors.InvalidDatabaseConnection:
                    return ("The database connection is either missing or not connected.");
                case MFErrors.UnableToUpdateDatabase:
                    return ("The database was unable to update to the latest version.");
                case MFErrors.SystemFieldsNotAllowed:
                    return ("System fields cannot be used for this operation.");
                case MFErrors.SystemIDNotAllowed:
                    return ("The system ID field cannot be used for this operation.");
                case MFErrors.InvalidCriteria:
                    return ("The criteria specified is invalid.  If it is being added as additional criteria, it must be for the same table as the primary criteria.");
                case MFErrors.InvalidSerializationContext:
                    return ("The context is not set appropriately to serialize or deserialize this object.  Please refer to the documentation.");
                case MFErrors.ObjectCannotBeSerialized:
                    return ("This object cannot be serialized or deserialized because it doesn't implement the TelleRa ISerialize interface.");
                case MFErrors.InvalidOperation:
                    return ("This operation cannot be completed due to an error.");
                case MFErrors.InsufficientPermission:
                    return ("This operation cannot be completed because of insufficient permissions.");
                case MFErrors.LoginInvalid:
                    return ("The login id provided is invalid.  The login id may not be blank.");
                case MFErrors.NotEnoughFreeLicenses:
                    return ("The user cannot be created because you do not enough free licenses for this user type.  Please contact TelleRa support to order more licenses or delete users to free up licenses.");
                case MFErrors.DeviceAlreadyAssigned:
                    return ("This user is already assigned to another device and cannot be automatically reassigned.");
                case MFErrors.ObjectNotAllowedForSynchronization:
                    return ("This operation cannot be performed because the object is not allowed to be synchronized.");
                case MFErrors.InvalidParameter:
                    return ("This operation cannot be performed because of an error in one or more of the parameters provided.");
                case MFErrors.FeatureUnavailable:
                    return ("This feature is not available to this licensed installation of the TelleRa software.  Please contact your sales representative to enable this feature.");
                case MFErrors.TaskPasswordInvalid:
                    return("This app is password protected.  A valid password was not provided to perform this operation.");
                case MFErrors.DuplicateItem:
                    return ("The item cannot be added because it already exists in the collection.");
                case MFErrors.BackwardCompatibilityNotSupported:
                    return ("Due to changes required to provide cross-platform compatibility, this operation cannot be performed because it uses data from a previous version of TelleRa.");

                

                case MFErrors.OperationFailed:
                    return ("The operation failed unexpectedly.");
                case MFErrors.ServerCommunicationError:
                    return ("An error has occurred during the communication between TelleRa components.");
                case MFErrors.ServerProcessingError:
                    return ("An error has occurred while processing data received from a TelleRa component.");
                default:
                    return ("An unexpected error occurred.");
            }
        }

    }

    /// <summary>
    /// The base TelleRa exception object.  Exceptions originating from the TelleRa system will be a MFException and will provide additional information pertinent to the error.
    /// </summary>
    public class MFException : Exception
    {
        /// <summary>
        /// The code stays with the exception so callers can branch on ErrorID instead of parsing
        /// text.
        /// </summary>
        private MFErrors errorID;


        /// <summary>
        /// Create a new TelleRa exception with the corresponding MFError Code.
        /// </summary>
        /// <param name="Error">A MFError code which indicates the type of error</param>
        /// <remarks>TelleRa exceptions have corresponding error codes based on errors returned from lower layers of the API.  
        /// Error code messages are typically not sent pre-localized across the server to the client applications.  Error messages are only localized on the client that displays them.
        /// This allows the UserMessages component to determine the current thread culture and to then display the message in the appropriate language.</remarks>
        internal MFException(MFErrors Error)
            : this(Error, "")
        {
        }

        /// <summary>
        /// Create a new TelleRa exception with the corresponding MFError Code and a custom message.
        /// </summary>
        /// <param name="Error">A MFError code which indicates the type of error</param>
        /// <param name="Message"></param>
        /// <remarks>TelleRa exceptions have corresponding error codes based on errors returned from lower layers of the API.  
        /// Error code messages are typically not sent pre-localized across the server to the client applications.  Error messages are only localized on the client that displays them.
        /// This allows the UserMessages component to determine the current thread culture and to then display the message in the appropriate language.</remarks>
        internal MFException(MFErrors Error, string Message)
            : base(Message)
        {
            errorID = Error;
        }


        /// <summary>
        /// Create a new TelleRa exception with the corresponding MFError Code and an inner exception.
        /// </summary>
        /// <param name="Error">A MFError code which indicates the type of error</param>
        /// <param name="Message">Custom message</param>
        /// <param name="innerException">The inner exception</param>
        internal MFException(MFErrors Error, string Message, Exception innerException)
            : base(Message, innerException)
        {
            errorID = Error;
        }


        /// <summary>
        /// Exception message, which may be an auto-generated message describing the MFError code if an exception isn't specified.
        /// </summary>
        public override string Message
        {
            get
            {
                // An empty message passed at construction means "use the default text for the
                // code". The check reads base.Message directly so the override does not call
                // itself.
                if (base.Message.Length == 0) return (MFErrorDefaultMessages.GetMessage(errorID));
                else return (base.Message);
            }
        }

        /// <summary>
        /// The MFError Code corresponding to this error.
        /// </summary>
        public MFErrors ErrorID
        {
            get
            {
                return (errorID);
            }
        }
    }
}
