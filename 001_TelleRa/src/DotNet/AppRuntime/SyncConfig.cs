using System.Collections.Generic;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// Where a client syncs: the servers it gets changes from, those it sends results to, whether
	/// they take large archives, and the oldest server version among them.
	/// </summary>
	public unsafe partial class SyncConfig
	{
		private List<string> syncURLs;
		private List<string> sendResultsURLs;
		private bool enableLargeArchives;
		private string serverVersion;

		public SyncConfig(List<string> SyncURLs, List<string> SendResultsURLs, bool EnableLargeArchives, string ServerVersion)
		{
			syncURLs = new List<string>(SyncURLs);
			sendResultsURLs = new List<string>(SendResultsURLs);
			enableLargeArchives = EnableLargeArchives;
			serverVersion = ServerVersion;
		}

		public List<string> SyncURLs { get { return new List<string>(syncURLs); } }
		public List<string> SendResultsURLs { get { return new List<string>(sendResultsURLs); } }
		public bool EnableLargeArchives { get { return enableLargeArchives; } }
		public string ServerVersion { get { return serverVersion; } }
	}
}
