// Opaque native types of the screen design core. The managed classes in
// TelleRa.DotNet.ScreenDesign hold their own state; these only give the pointers they
// keep a type (see Database/DBStructs.cs).
namespace TelleRa.ScreenDesign
{
	/// <summary>
	/// Every struct in this namespace has the same shape: the StructLayout Size of 8 fixes it at
	/// one 64-bit word with sequential layout, and NativeCppClass marks it as a native C++ type, so
	/// managed code reaches it only through pointers.
	/// </summary>
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct GridDisplayInfo
	{
		/// <summary>
		/// The one private long fills all 8 declared bytes. The struct has no members, so no
		/// managed code names this field; it exists only to give the struct its size.
		/// </summary>
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct GridStyle
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct MFControl
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct MFControls
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct MFPage
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct MFPageView
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct MFScreenLayout
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct MFScreenLayoutCollection
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct PageDisplayInfo
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct PrintOutputControl
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct PrintOutputInfo
	{
		private long __fields;
	}
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
	internal struct StepDisplayInfo
	{
		private long __fields;
	}
}

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// A native colour: one ARGB value.
	/// </summary>
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 4)]
	internal struct MFColor
	{
		/// <summary>
		/// An int is 4 bytes, which matches the Size of 4, so the struct has no padding and copying
		/// it copies the whole colour in one value.
		/// </summary>
		internal int Argb;
	}
	/// <summary>
	/// A native image: a block of encoded image bytes (PNG, JPEG or BMP).
	/// </summary>
	[global::System.Runtime.CompilerServices.NativeCppClass]
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
	internal unsafe struct MFImage
	{
		/// <summary>
		/// On a 64-bit process the pointer takes 8 bytes and Length takes 4, which is 12; the Size
		/// of 16 pads the remaining 4. On a 32-bit process the fields take 4 + 4 bytes, and the
		/// same Size still keeps the struct at 16.
		/// </summary>
		internal byte* Data;
		/// <summary>
		/// Length is a signed 32-bit int, so it reaches at most int.MaxValue and can also hold a
		/// negative number. The struct itself ties it to Data in no way.
		/// </summary>
		internal int Length;
	}
}

// Named in the usings of DotNet/ScreenDesign/MFPageView.cs; it has no types of its own.
namespace TelleRa.Util
{
}
