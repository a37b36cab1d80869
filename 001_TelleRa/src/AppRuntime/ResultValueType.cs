using System;
namespace TelleRa.AppRuntime
{
    /// <summary>
    /// Values are sparse, so unlisted bytes like 6 are not valid members.
    /// </summary>
    public enum ResultValueType : byte
    {
        String = 1,
        DateTime = 2,
        Boolean = 3,
        Int64 = 4,
        Double = 5,
        Blob = 10,
        Grid = 11
    }
}
