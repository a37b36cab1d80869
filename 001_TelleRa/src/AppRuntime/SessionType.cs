namespace TelleRa.AppRuntime
{
    /// <summary>
    /// Backed by a byte; the four values are the only session kinds defined.
    /// </summary>
    public enum SessionType : byte
    {
        ThickClient = 0,
        Server = 1,
        WebClient = 2,
        AutoEngagement = 3
    }
}
