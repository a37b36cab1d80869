namespace TelleRa.Database
{
    /// <summary>
    /// Backed by a byte; TelleRa is 0, the enum default.
    /// </summary>
    public enum AuthenticationType : byte
    {
        TelleRa = 0,
        ActiveDirectory = 1,
        Custom = 2
    }
}
