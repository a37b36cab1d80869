using System;
using TelleRa.Serialization;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Type of file payload in a transaction
    /// </summary>
    public enum TransactionFileType : byte
    {
        /// <summary>
        /// Payload, raw file data 
        /// </summary>
        Payload = 0,
        /// <summary>
        /// Resultset - database encoded results - supports filters and logging
        /// </summary>
        Resultset,
        /// <summary>
        /// PayloadResponse - used for some requests to return something in file format 
        /// no security support
        /// </summary>
        PayloadResponse,
    }
}
