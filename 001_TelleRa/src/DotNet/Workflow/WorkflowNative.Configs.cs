namespace TelleRa.DotNet
{
	/// <summary>
	/// Construction and release of the native workflow configuration blocks. The configurations keep
	/// their settings on the managed side, so a block is only copied on init and freed by its
	/// owner.
	/// </summary>
	internal static unsafe partial class WorkflowNative
	{
		public static TelleRa.Workflow.IfConfig* IfConfig_ctor(TelleRa.Workflow.IfConfig* Block)
		{
			return Block;
		}

		public static TelleRa.Workflow.CalculateConfig* CalculateConfig_ctor(TelleRa.Workflow.CalculateConfig* Block)
		{
			return Block;
		}

		public static TelleRa.Workflow.CommentConfig* CommentConfig_ctor(TelleRa.Workflow.CommentConfig* Block)
		{
			return Block;
		}

		public static TelleRa.Workflow.AppOperationConfig* AppOperationConfig_ctor(TelleRa.Workflow.AppOperationConfig* Block)
		{
			return Block;
		}

		public static TelleRa.Workflow.MessageBoxConfig* MessageBoxConfig_ctor(TelleRa.Workflow.MessageBoxConfig* Block)
		{
			return Block;
		}

		public static TelleRa.Workflow.PopulateGridConfig* PopulateGridConfig_ctor(TelleRa.Workflow.PopulateGridConfig* Block, TelleRa.Workflow.PopulateGridConfig* Source)
		{
			if (Source != null)
				*Block = *Source;
			return Block;
		}

		public static void IfConfig_deinit(TelleRa.Workflow.IfConfig* Block)
		{
		}

		public static void CalculateConfig_deinit(TelleRa.Workflow.CalculateConfig* Block)
		{
		}

		public static void CommentConfig_deinit(TelleRa.Workflow.CommentConfig* Block)
		{
		}

		public static void AppOperationConfig_deinit(TelleRa.Workflow.AppOperationConfig* Block)
		{
		}

		public static void JumpToStepConfig_deinit(TelleRa.Workflow.JumpToStepConfig* Block)
		{
		}

		public static void LogMessageConfig_deinit(TelleRa.Workflow.LogMessageConfig* Block)
		{
		}
	}

	internal static unsafe partial class WorkflowNativeI
	{
		public static void IfConfig_init_2(TelleRa.Workflow.IfConfig* Block, TelleRa.Workflow.IfConfig* Source)
		{
			if (Source != null)
				*Block = *Source;
		}

		public static void CalculateConfig_init_2(TelleRa.Workflow.CalculateConfig* Block, TelleRa.Workflow.CalculateConfig* Source)
		{
			if (Source != null)
				*Block = *Source;
		}

		public static void CommentConfig_init_2(TelleRa.Workflow.CommentConfig* Block, TelleRa.Workflow.CommentConfig* Source)
		{
			if (Source != null)
				*Block = *Source;
		}

		public static void AppOperationConfig_init_2(TelleRa.Workflow.AppOperationConfig* Block, TelleRa.Workflow.AppOperationConfig* Source)
		{
			if (Source != null)
				*Block = *Source;
		}

		public static void MessageBoxConfig_init_2(TelleRa.Workflow.MessageBoxConfig* Block, TelleRa.Workflow.MessageBoxConfig* Source)
		{
			if (Source != null)
				*Block = *Source;
		}

		/// <summary>
		/// Frees the block when Free is set (as the delete form of the native destructor does).
		/// </summary>
		public static void MessageBoxConfig_deinit(TelleRa.Workflow.MessageBoxConfig* Block, uint Free)
		{
			if (Free != 0)
				NativeHeap.Delete(Block);
		}

		public static void PopulateGridConfig_deinit(TelleRa.Workflow.PopulateGridConfig* Block)
		{
		}
	}
}

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// The in-place construction members that the wrappers call on the native configuration
	/// blocks (allocated and freed by the wrappers themselves).
	/// </summary>
	internal static unsafe class NativeConfigBlock
	{
		public static T* Construct<T>(ref this T Block) where T : unmanaged
		{
			fixed (T* block = &Block)
				return block;
		}

		public static T* CopyConstruct<T>(ref this T Block, T* Source) where T : unmanaged
		{
			fixed (T* block = &Block)
			{
				*block = *Source;
				return block;
			}
		}

		public static void Assign<T>(ref this T Block, T* Source) where T : unmanaged
		{
			if (Source != null)
				Block = *Source;
		}

		public static void Destruct<T>(ref this T Block) where T : unmanaged
		{
		}
	}
}
