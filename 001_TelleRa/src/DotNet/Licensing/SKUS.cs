namespace TelleRa.DotNet.Licensing
{
	/// <summary>
	/// Used to check for licensing.
	/// </summary>
	public class SKUS
	{
		/// <summary>
		/// Empty Constructor.
		/// </summary>
		public SKUS()
		{
        }
    }
}
