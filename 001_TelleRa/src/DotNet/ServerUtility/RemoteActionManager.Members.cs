using System.Collections.Generic;
using TelleRa.DotNet.DeviceMonitor;

namespace TelleRa.DotNet.ServerUtility
{
	public partial class RemoteActionManager
	{
		private List<MFRemoteAction> pendingActions = new List<MFRemoteAction>();

		/// <summary>
		/// Queues an action for its recipients' devices, to go with their next sync.
		/// </summary>
		public void ProcessActionOrMessage(MFRemoteAction Action)
		{
			lock (pendingActions)
				pendingActions.Add(Action);
		}

		/// <summary>
		/// The actions queued and not yet sent.
		/// </summary>
		internal List<MFRemoteAction> PendingActions
		{
			get
			{
				lock (pendingActions)
					return new List<MFRemoteAction>(pendingActions);
			}
		}
	}
}
