namespace TelleRa.DotNet
{
	internal static unsafe partial class NativeMethods
	{
		/// <summary>The native collection holds nothing to release; the block itself is freed by Delete.</summary>
		public static void SettingsCollection_delete(TelleRa.Serialization.SettingsCollection* Settings)
		{
		}
	}
}
