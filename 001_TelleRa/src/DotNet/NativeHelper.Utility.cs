namespace TelleRa.DotNet
{
	/// <summary>
	/// Release helpers of the utility wrappers (operand compare, CSV writer, HSL colour). Their
	/// state is managed, so only the pointer blocks are freed here.
	/// </summary>
	internal static unsafe partial class NativeHelper
	{
		public static void Destroy_MFOperandCompare(TelleRa.MFOperandCompare* Compare)
		{
		}

		public static void MF_OperandCompare_Delete(TelleRa.MFOperandCompare* Compare)
		{
			NativeHeap.Delete(Compare);
		}

		public static void MF_CSV_Reset(TelleRa.MFCSVUtility* CSV)
		{
		}

		public static void Destroy_MFCSVUtility(TelleRa.MFCSVUtility* CSV)
		{
		}

		public static void Dispose_MFCSVUtility(TelleRa.MFCSVUtility* CSV)
		{
			NativeHeap.Delete(CSV);
		}

		public static void MF_HSLColor_Delete(TelleRa.MFHSLColor* Color)
		{
			NativeHeap.Delete(Color);
		}
	}
}
