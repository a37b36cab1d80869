using System;
namespace TelleRa.AppRuntime
{
    /// <summary>
    /// Values are sparse, so unlisted bytes like 3 are not valid members.
    /// </summary>
    public enum ResultValueType : byte
    {
        String = 1,
        DateTime = 2,
        Int64 = 4,
        Double = 5,
        Blob = 10,
        Grid = 11
    }
}
