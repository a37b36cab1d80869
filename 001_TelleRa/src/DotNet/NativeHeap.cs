using System;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet
{
	/// <summary>
	/// The memory helpers that the wrappers call in place of the missing native core's
	/// operator new and delete: blocks come from the process heap through Marshal and are
	/// zeroed, so an opaque struct starts empty.
	/// </summary>
	internal static unsafe partial class NativeHeap
	{
		public static void* New(ulong Size)
		{
			IntPtr block = Marshal.AllocHGlobal(new IntPtr((long)Math.Max(Size, 1UL)));
			byte* p = (byte*)block;
			for (ulong i = 0; i < Size; i++)
				p[i] = 0;
			return (void*)block;
		}

		public static void Delete(void* Block)
		{
			if (Block != null)
				Marshal.FreeHGlobal((IntPtr)Block);
		}
	}

	internal static unsafe partial class NativeMethods
	{
		public static void* New(ulong Size)
		{
			return NativeHeap.New(Size);
		}

		public static void Delete(void* Block)
		{
			NativeHeap.Delete(Block);
		}
	}

	internal static unsafe partial class Module1
	{
		public static void delete(void* Block)
		{
			NativeHeap.Delete(Block);
		}
	}
}
