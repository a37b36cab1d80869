namespace TelleRa.BarcodeMaker.DataMatrix
{
    /// <summary>
    /// Shape hint for the generated symbol
    /// </summary>
    public enum SymbolShapeHint
    {
        /// <summary>
        /// FORCE_NONE is 0, so an unset hint equals FORCE_NONE.
        /// </summary>
        FORCE_NONE = 0,
        FORCE_SQUARE,
        FORCE_RECTANGLE
    }
}
