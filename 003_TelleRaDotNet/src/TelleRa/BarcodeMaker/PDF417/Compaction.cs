namespace TelleRa.BarcodeMaker.PDF417
{
    /// <summary>
    /// Enumeration representing the encodation modes as defined in ISO/IEC 15438:2006(E)
    /// </summary>
    public enum Compaction
    {
        /// <summary>
        /// AUTO comes first and so is 0, the value of an unset Compaction.
        /// </summary>
        AUTO,
        TEXT,
        BYTE,
        NUMERIC
    }
}
