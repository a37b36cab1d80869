namespace TelleRa.DotNet
{
	/// <summary>
	/// Native calls of the request and reply wrappers. Their state is managed, so a native block
	/// only holds its own bytes: the calls that a NativeHeap.Delete follows have nothing to
	/// release, and the others free the block themselves.
	/// </summary>
	internal static unsafe partial class CommunicationNative
	{
		public static void DeleteBeginTransactionRequest(TelleRa.Communication.BeginTransactionRequest* Request) { }
		public static void DeleteClientAuthenticationRequest(TelleRa.Communication.ClientAuthenticationRequest* Request) { }
		public static void DeleteClientGetChangesRequest(TelleRa.Communication.ClientGetChangesRequest* Request) { }
		public static void DeleteClientValidateUserRequest(TelleRa.Communication.ClientValidateUserRequest* Request) { }

		/// <summary>
		/// Frees the block when Flags has bit 1.
		/// </summary>
		public static void DeleteBeginTransactionReply(TelleRa.Communication.BeginTransactionReply* Reply, uint Flags)
		{
			if ((Flags & 1) != 0)
				NativeHeap.Delete(Reply);
		}

		public static void DeleteChunkDataReply(TelleRa.Communication.ChunkDataReply* Reply) { NativeHeap.Delete(Reply); }
		public static void DeleteChunkDataRequest(TelleRa.Communication.ChunkDataRequest* Request) { NativeHeap.Delete(Request); }
		public static void DeleteEndTransactionRequest(TelleRa.Communication.EndTransactionRequest* Request) { NativeHeap.Delete(Request); }
		public static void DeleteGetStatisticsRequest(TelleRa.Communication.GetStatisticsRequest* Request) { NativeHeap.Delete(Request); }
	}

	/// <summary>
	/// Native calls of the server status, sync and device statistics wrappers, kept the same way.
	/// </summary>
	internal static unsafe partial class NativeHelper
	{
		public static void Destroy_ServerStatus(TelleRa.Communication.ServerStatus* Status) { }
		public static void Dispose_ServerStatus(TelleRa.Communication.ServerStatus* Status) { NativeHeap.Delete(Status); }
		public static void Destroy_ClientPayloadResponse(TelleRa.Sync.ClientPayloadResponse* Response) { }
		public static void Dispose_ClientPayloadResponse(TelleRa.Sync.ClientPayloadResponse* Response) { NativeHeap.Delete(Response); }
		public static void Destroy_SyncInfo(TelleRa.SyncInfo.SyncInfo* Info) { }
		public static void Dispose_SyncInfo(TelleRa.SyncInfo.SyncInfo* Info) { NativeHeap.Delete(Info); }

		public static NativeLayouts.NativeDataStore* MFString_new()
		{
			return (NativeLayouts.NativeDataStore*)NativeHeap.New((ulong)sizeof(NativeLayouts.NativeDataStore));
		}

		public static NativeLayouts.NativeDbId* DBID_new()
		{
			return (NativeLayouts.NativeDbId*)NativeHeap.New((ulong)sizeof(NativeLayouts.NativeDbId));
		}

		public static MFDateTime* MFDateTime_new(long Ticks)
		{
			MFDateTime* date = (MFDateTime*)NativeHeap.New((ulong)sizeof(MFDateTime));
			date->Ticks = Ticks;
			return date;
		}

		public static void Destroy_DataStore(NativeLayouts.NativeLaurel* Store) { }
		public static void Dispose_Segment(NativeLayouts.NativeDataStore* Store) { NativeHeap.Delete(Store); }

		/// <summary>
		/// Frees the ID's text; Dispose_DBID then frees the ID.
		/// </summary>
		public static void Destroy_DBID(NativeLayouts.NativeDbId* ID)
		{
			if (ID->Text != System.IntPtr.Zero)
				System.Runtime.InteropServices.Marshal.FreeHGlobal(ID->Text);
			ID->Text = System.IntPtr.Zero;
		}

		public static void Dispose_DBID(NativeLayouts.NativeDbId* ID) { NativeHeap.Delete(ID); }

		/// <summary>
		/// The only release call of the sync date, so it frees the block.
		/// </summary>
		public static void Destroy_SyncDate(MFDateTime* Date) { NativeHeap.Delete(Date); }
	}

	internal static unsafe partial class NativeMethods
	{
		public static TelleRa.DeviceMonitor.DeviceStatistics* DeviceStatistics_copy(TelleRa.DeviceMonitor.DeviceStatistics* Target, TelleRa.DeviceMonitor.DeviceStatistics* Source)
		{
			if (Source != null)
				*Target = *Source;
			return Target;
		}

		public static long DeviceStatistics_getNativeMemoryUsed(TelleRa.DeviceMonitor.DeviceStatistics* Stats)
		{
			return sizeof(TelleRa.DeviceMonitor.DeviceStatistics);
		}

		public static void DeviceStatistics_delete(TelleRa.DeviceMonitor.DeviceStatistics* Stats) { }
	}
}
