/*
 * Holds the settings a server sends a client and moves them through an MFSerializer. Either
 * constructor fills the fields: the first copies the disabled-command list and takes null as
 * empty, and the second reads the fields back after a leading version byte, in the same order
 * Serialize writes them. The monitoring interval, logoff interval and GPS flag can change later
 * through setters, while the URL, version and command list stay as built.
 */
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// What a server tells a client: where its monitor is, the client version, how often it
	/// reports and logs off, whether it sends GPS, and the commands it may not use.
	/// </summary>
	public partial class ClientConfig
	{
		private string clientMonitorExternalURL;
		private double clientVersion;
		private uint clientMonitoringInterval;
		private int autoLogoffInterval;
		private bool includeGPS;
		private List<string> disabledCommands;

		public ClientConfig(string ClientMonitorExternalURL, double ClientVersion, uint ClientMonitoringInterval, int AutoLogoffInterval, bool IncludeGPS, List<string> DisabledCommands)
		{
			clientMonitorExternalURL = ClientMonitorExternalURL;
			clientVersion = ClientVersion;
			clientMonitoringInterval = ClientMonitoringInterval;
			autoLogoffInterval = AutoLogoffInterval;
			includeGPS = IncludeGPS;
			// Copying the list means later changes to the caller's list do not reach this config.
			disabledCommands = DisabledCommands == null ? new List<string>() : new List<string>(DisabledCommands);
		}

		public string ClientMonitorExternalURL { get { return clientMonitorExternalURL; } }
		public double ClientVersion { get { return clientVersion; } }
		public uint ClientMonitoringInterval { get { return clientMonitoringInterval; } set { clientMonitoringInterval = value; } }
		public int AutoLogoffInterval { get { return autoLogoffInterval; } set { autoLogoffInterval = value; } }
		public bool IncludeGPS { get { return includeGPS; } set { includeGPS = value; } }
		/// <summary>
		/// Each read returns a fresh copy, so a caller cannot change the stored list through it.
		/// </summary>
		public List<string> DisabledCommands { get { return new List<string>(disabledCommands); } }

		private unsafe void DeleteObject()
		{
			// Setting the pointer to null after freeing it makes a repeated call skip the delete.
			if (clientConfig != null)
			{
				NativeHeap.Delete(clientConfig);
				clientConfig = null;
			}
		}

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushByte(1);	//Version
			Serializer.PushString(clientMonitorExternalURL);
			Serializer.PushDouble(clientVersion);
			Serializer.PushInt32((int)clientMonitoringInterval);
			Serializer.PushInt32(autoLogoffInterval);
			Serializer.PushBoolean(includeGPS);
			Serializer.PushListSequentially(disabledCommands);
		}

		public ClientConfig(MFSerializer Serializer)
		{
			// The version byte is read only to keep the read position in step with Serialize, and
			// its value is not checked.
			byte version = Serializer.GetByte();
			clientMonitorExternalURL = Serializer.GetString();
			clientVersion = Serializer.GetDouble();
			clientMonitoringInterval = (uint)Serializer.GetInt32();
			autoLogoffInterval = Serializer.GetInt32();
			includeGPS = Serializer.GetBoolean();
			disabledCommands = Serializer.GetListSequentially<string>();
		}
	}
}
