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

		public const string AdvancedWorkflowPack = "AdvancedWorkflowPack";
		public const string GPSTracking = "GPSTracking";
		public const string ServerMachineLicense = "ServerMachineLicense";
		public const string ThinClientServerMachineLicense = "ThinClientServerMachineLicense";
		public const string NoAuthoringServer = "NoAuthoringServer";
		/// <summary>
		/// Unique apps deployed across the active projects.
		/// </summary>
		public const string DeployedApps = "DeployedApps";
    }
}
