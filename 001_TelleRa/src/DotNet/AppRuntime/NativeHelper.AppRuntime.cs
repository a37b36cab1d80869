namespace TelleRa.DotNet
{
	/// <summary>
	/// Native calls of the app runtime wrappers. Their state is managed, so a native block only
	/// holds its own bytes: a duplicate copies them, a destructor has nothing of its own to
	/// release, and the block is freed with NativeHeap.
	/// </summary>
	internal static unsafe partial class NativeHelper
	{
		private static T* Dup<T>(T* Source) where T : unmanaged
		{
			T* copy = (T*)NativeHeap.New((ulong)sizeof(T));
			*copy = *Source;
			return copy;
		}

		public static TelleRa.AppRuntime.StepAttributes* Dup_StepAttributes(TelleRa.AppRuntime.StepAttributes* Source) { return Dup(Source); }
		public static void Destroy_StepAttributes(TelleRa.AppRuntime.StepAttributes* Attributes) { }
		public static void Dispose_StepAttributes(TelleRa.AppRuntime.StepAttributes* Attributes) { NativeHeap.Delete(Attributes); }
		public static TelleRa.AppRuntime.ScheduledTaskAttributes* Dup_ScheduledTaskAttributes(TelleRa.AppRuntime.ScheduledTaskAttributes* Source) { return Dup(Source); }
		public static void Destroy_ScheduledTaskAttributes(TelleRa.AppRuntime.ScheduledTaskAttributes* Attributes) { }
		public static void Dispose_ScheduledTaskAttributes(TelleRa.AppRuntime.ScheduledTaskAttributes* Attributes) { NativeHeap.Delete(Attributes); }
		public static void Destroy_Resultset(TelleRa.AppRuntime.Resultset* Resultset) { }
		public static void Dispose_Resultset(TelleRa.AppRuntime.Resultset* Resultset) { NativeHeap.Delete(Resultset); }
		public static void Destroy_WorkflowAuthoringAttributes(TelleRa.AppRuntime.WorkflowAuthoringAttributes* Attributes) { }
		public static void Dispose_WorkflowAuthoringAttributes(TelleRa.AppRuntime.WorkflowAuthoringAttributes* Attributes) { NativeHeap.Delete(Attributes); }

		/// <summary>
		/// The only release call of WorkflowAuthoringAttribute, so it frees the block.
		/// </summary>
		public static void Destroy_WorkflowAuthoringAttribute(TelleRa.AppRuntime.WorkflowAuthoringAttribute* Attribute) { NativeHeap.Delete(Attribute); }
	}

	internal static unsafe partial class NativeMethods
	{
		public static void TaskInfoPointer_delete(TelleRa.AppRuntime.TaskInfoPointer* Pointer) { }
	}
}

namespace TelleRa
{
	/// <summary>
	/// Native calls of the app runtime interface layer.
	/// </summary>
	internal static unsafe partial class AppRuntimeI
	{
		public static void DeleteTaskInfo(TelleRa.AppRuntime.TaskInfo* Info) { }
	}
}
