// Opaque native types of the communication and sync core. The managed request, reply
// and sync classes hold their own state; these only give the pointers they keep a type
// (see Database/DBStructs.cs).
namespace TelleRa.Communication
{
	/// <summary>
	/// Declares the native request, reply, status, sync and helper types of the communication core
	/// as fixed-size sequential structs. Most hold only a private long and cannot be read from C#.
	/// Three have usable fields: RemoteActionManager keeps a database connection pointer,
	/// NativeDbId keeps the address of native text, and MFDateTime keeps a tick count. Code
	/// elsewhere works with pointers to these types or copies their few bytes.
	/// </summary>
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct BeginTransactionReply
	{
		/// <summary>
		/// The private long only gives the struct its declared 8 bytes, and no managed member reads
		/// it.
		/// </summary>
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct BeginTransactionRequest
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct ChunkDataReply
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct ChunkDataRequest
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct ClientAuthenticationRequest
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct ClientGetChangesRequest
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct ClientValidateUserRequest
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct EndTransactionReply
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct EndTransactionRequest
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct GetStatisticsRequest
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct ServerStatus
	{
		/// <summary>
		/// As with the request and reply types above, this status type has no members that C# can
		/// read.
		/// </summary>
		private long __fields;
	}
}
namespace TelleRa.Sync
{
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct ClientPayloadResponse
	{
		/// <summary>
		/// These types are placed in the Sync namespace but have the same opaque 8-byte shape.
		/// </summary>
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct Payload
	{
		private long __fields;
	}
}
namespace TelleRa.SyncInfo
{
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct SyncInfo
	{
		private long __fields;
	}
}
namespace TelleRa.ServerUtility
{
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct DeviceStatsCollection
	{
		private long __fields;
	}
	/// <summary>
	/// Unlike the opaque types, this struct has a usable field. In a 64-bit process the Connection
	/// pointer fills the 8 declared bytes; in a 32-bit process it takes 4, and Size still keeps the
	/// struct at 8.
	/// </summary>
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	/// <summary>
	/// Public because RemoteActionManager.GetRemoteActionManager hands out a pointer to it.
	/// </summary>
	public unsafe struct RemoteActionManager
	{
		/// <summary>
		/// The database the manager works on, or null.
		/// </summary>
		internal TelleRa.Database.DBConnection* Connection;

		/// <summary>
		/// The constructor only stores the pointer it is given, including null. Nothing here opens,
		/// checks or frees the connection.
		/// </summary>
		internal RemoteActionManager(TelleRa.Database.DBConnection* Connection)
		{
			// The parameter has the same name as the field, so this. is required. Without it the
			// parameter would be assigned to itself and the field would keep its default null.
			this.Connection = Connection;
		}
	}
}
namespace NativeLayouts
{
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct NativeDataStore
	{
		private long __fields;
	}
	/// <summary>
	/// This is the same opaque 8-byte shape; its name is used as it stands.
	/// </summary>
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct NativeLaurel
	{
		private long __fields;
	}
}
namespace NativeLayouts
{
	/// <summary>
	/// A native database ID: a null-terminated UTF-16 string on the native heap.
	/// </summary>
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct NativeDbId
	{
		/// <summary>
		/// An IntPtr is 8 bytes in a 64-bit process, which matches Size. Copying a NativeDbId
		/// copies only the address, so every copy points at the same native text.
		/// </summary>
		internal global::System.IntPtr Text;
	}
}

/// <summary>
/// A native date: the ticks of a DateTime.
/// </summary>
[global::System.Runtime.CompilerServices.NativeCppClass]
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
internal struct MFDateTime
{
	/// <summary>
	/// The ticks are in 100-nanosecond units, so one second is 10,000,000 ticks. new
	/// DateTime(Ticks) rebuilds the value, but the DateTimeKind is not kept in the long.
	/// </summary>
	internal long Ticks;
}
