namespace TelleRa.BarcodeMaker.PDF417
{
	/// <summary>
	/// Error Correction Level as per specification ISO/IEC 15438:2006(E)
	/// </summary>
	public enum PDF417ErrorCorrectionLevel
    {
	  /// <summary>
	  /// Values equal the level number; level n adds 2^(n+1) error correction codewords, e.g. L2
	  /// adds 8.
	  /// </summary>
	  L0 = 0,
	  L1,
      L2,
      L3,
      L4,
      L5,
      L6,
      L7,
      L8
    }
}
