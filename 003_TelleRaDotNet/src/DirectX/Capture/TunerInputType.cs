namespace DirectX.Capture
{
    /// <summary>
    /// Specifies the input source of a tuner
    /// </summary>
    public enum TunerInputType
    {
        /// <summary>
        /// Numbers follow DirectShow's TunerInputType: cable is 0, antenna is 1.
        /// </summary>
        Cable = 0,
        Antenna = 1
    }
}
