namespace TelleRa.DotNet
{
	/// <summary>
	/// Native calls of the screen design wrappers. Their state is managed, so a native block
	/// only holds its own bytes and has nothing else to release before it is freed.
	/// </summary>
	internal static unsafe partial class NativeMethods
	{
		public static void PageDisplayInfo_delete(TelleRa.ScreenDesign.PageDisplayInfo* Info) { }
		public static void StepDisplayInfo_delete(TelleRa.ScreenDesign.StepDisplayInfo* Info) { }
	}

	internal static unsafe partial class NativeHelper
	{
		public static void Dispose_LayoutCollection(TelleRa.ScreenDesign.MFScreenLayoutCollection* Collection) { }

		public static void Delete_LayoutCollection(TelleRa.ScreenDesign.MFScreenLayoutCollection* Collection)
		{
			NativeHeap.Delete(Collection);
		}
	}
}
