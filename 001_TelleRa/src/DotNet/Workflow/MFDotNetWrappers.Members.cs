using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Workflow
{
	public unsafe partial class WorkflowOperation
	{
		private WorkflowOperationType nextOperationType;
		private long lineNumber;

		public WorkflowOperation(WorkflowOperationType NextOperationType)
			: this(NextOperationType, 0)
		{
		}

		/// <summary>
		/// LineNumber is the line to go to (GotoLine) or the number of lines to jump
		/// (GotoRelativeLine).
		/// </summary>
		public WorkflowOperation(WorkflowOperationType NextOperationType, long LineNumber)
		{
			nextOperationType = NextOperationType;
			lineNumber = LineNumber;
		}
	}
}

namespace TelleRa.DotNet
{
	/// <summary>
	/// The native calls of the wrappers in MFDotNetWrappers.cs. The wrapped objects keep their
	/// state on the managed side, so a native block only holds its own bytes: a copy copies
	/// them, and a destructor has nothing of its own to release before the block is freed.
	/// </summary>
	internal static unsafe partial class Module1
	{
		public static void* @new(ulong Size)
		{
			return NativeHeap.New(Size);
		}

		private static void* Copy(void* Target, void* Source, int Size)
		{
			if (Source != null)
				Buffer.MemoryCopy(Source, Target, Size, Size);
			return Target;
		}

		public static TelleRa.AppRuntime.GridColumnDefinition* aohu(TelleRa.AppRuntime.GridColumnDefinition* Target, TelleRa.AppRuntime.GridColumnDefinition* Source)
		{
			return (TelleRa.AppRuntime.GridColumnDefinition*)Copy(Target, Source, sizeof(TelleRa.AppRuntime.GridColumnDefinition));
		}

		public static TelleRa.AppRuntime.GridDefinition* aoiq(TelleRa.AppRuntime.GridDefinition* Target, TelleRa.AppRuntime.GridDefinition* Source)
		{
			return (TelleRa.AppRuntime.GridDefinition*)Copy(Target, Source, sizeof(TelleRa.AppRuntime.GridDefinition));
		}

		public static void* amhm(TelleRa.AppRuntime.SyncConfig* Config)
		{
			return Copy(NativeHeap.New((ulong)sizeof(TelleRa.AppRuntime.SyncConfig)), Config, sizeof(TelleRa.AppRuntime.SyncConfig));
		}

		/// <summary>
		/// Destroys a grid column definition and, when Flags has bit 1, frees its block.
		/// </summary>
		public static void ajye(TelleRa.AppRuntime.GridColumnDefinition* Definition, int Flags)
		{
			if ((Flags & 1) != 0)
				NativeHeap.Delete(Definition);
		}

		public static void alui(TelleRa.AppRuntime.ResultBlobValue* Value) { }
		public static void aoir(TelleRa.AppRuntime.GridDefinition* Definition) { }
		public static void aoss(TelleRa.AppRuntime.ResultGrid* Grid) { }
		public static void apdu(TelleRa.AppRuntime.ResultValue* Value) { }
		public static void amhi(TelleRa.AppRuntime.SyncConfig* Config) { }
		public static void aixk(TelleRa.AppRuntime.ServerInfo* Info) { }
		public static void aixm(TelleRa.ScreenDesign.GridDisplayInfo* Info) { }
		public static void ayrg(TelleRa.ScreenDesign.GridStyle* Style) { }
		public static void ayzo(TelleRa.ScreenDesign.MFControl* Control) { }
		public static void baeb(TelleRa.ScreenDesign.PrintOutputControl* Control) { }
		public static void balj(TelleRa.ScreenDesign.PrintOutputInfo* Info) { }
		public static void avjx(TelleRa.Database.MFDBValues* Values) { }

		public static void ayji(TelleRa.DotNet.ScreenDesign.MFColor* Target, Color Value)
		{
			Target->Argb = Value.ToArgb();
		}

		public static Color ayjj(TelleRa.DotNet.ScreenDesign.MFColor* Value)
		{
			return Color.FromArgb(Value->Argb);
		}

		public static string ayir(NativeLayouts.NativeDbId* Value)
		{
			return Marshal.PtrToStringUni(Value->Text);
		}

		public static Bitmap ayjg(TelleRa.DotNet.ScreenDesign.MFImage* Value)
		{
			if (Value->Data == null || Value->Length == 0)
				return null;
			byte[] data = new byte[Value->Length];
			Marshal.Copy((IntPtr)Value->Data, data, 0, Value->Length);
			using (MemoryStream stream = new MemoryStream(data))
			using (Bitmap image = new Bitmap(stream))
				return new Bitmap(image);
		}
	}
}
