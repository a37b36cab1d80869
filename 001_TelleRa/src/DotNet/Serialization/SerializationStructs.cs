namespace TelleRa.Serialization
{
	/// <summary>
	/// Opaque value type for the missing native core's settings collection. The managed
	/// SettingsCollection only points at it; its settings are held on the managed side.
	/// </summary>
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct SettingsCollection
	{
		private long __fields;
	}
}
