namespace TelleRa.DotNet
{
    /// <summary>
    /// Types of errors returned when getting a Google API key
    /// </summary>
    public enum GoogleKeyGetterErrorType : byte
    {
        /// <summary>
        /// No key available - try again later
        /// </summary>
        KeyUnavailable = 0,
        /// <summary>
        /// Not licensed to use Google maps apis
        /// </summary>
        NotLicensed = 1,
        /// <summary>
        /// All keys maxed out, contact administrator
        /// </summary>
        MaxedOut = 2,
    }
}
