// Opaque native types of the app runtime core. The managed classes in
// TelleRa.DotNet.AppRuntime hold their own state; these only give the pointers they keep
// a type (see Database/DBStructs.cs).
namespace TelleRa.AppRuntime
{
	/// <summary>
	/// Declares value types with no readable members that stand for native core objects in managed
	/// signatures. Each is laid out sequentially with an explicit Size, and the runtime reserves
	/// that many bytes whatever fields are declared. A value of one of these types can be copied,
	/// zeroed or have its address taken, but its contents cannot be read from C#. The two empty
	/// namespaces at the end hold nothing and only give their names a declaration in this assembly.
	/// </summary>
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct Client
	{
		/// <summary>
		/// The one private long fills the 8 bytes that Size declares, so the struct has real
		/// storage but no member that managed code can use.
		/// </summary>
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct ClientConfig
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct GridActionRequest
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct GridChangeInfo
	{
		private long __fields;
	}
	/// <summary>
	/// Size = 80 reserves 80 bytes although only one 8-byte field is declared. The other 72 bytes
	/// are unnamed, but a by-value copy still moves all 80.
	/// </summary>
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 80)]
	internal struct GridColumnDefinition
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 48)]
	internal struct GridDefinition
	{
		/// <summary>
		/// Here 48 bytes are reserved over the single 8-byte field, so 40 bytes have no declared
		/// member.
		/// </summary>
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct ResultBlobValue
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct ResultGrid
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct ResultValue
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct Resultset
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct RunningListEntry
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct ScheduledTaskAttributes
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct ServerInfo
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct StepAttributes
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct SyncConfig
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct TaskInfo
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct TaskInfoPointer
	{
		/// <summary>
		/// With its only field private, managed code can hold a value of this type or point at one,
		/// but it cannot read what is stored in it.
		/// </summary>
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct WorkflowAuthoringAttribute
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct WorkflowAuthoringAttributes
	{
		/// <summary>
		/// Same pattern as the others: 8 bytes, sequential, and no member reachable from C#.
		/// </summary>
		private long __fields;
	}
}

// Namespaces that DotNetAppRuntime.cs names in its usings; their native types are not
// pointed at from managed code.
namespace TelleRa.AppRuntime.GenericObjects
{
}
namespace TelleRa.TaskDeploy
{
}
