namespace TelleRa.DotNet.ScreenDesign
{
	public unsafe class MFScreenLayout
	{
		/// <summary>
		/// Native layout pointer, held as passed in; this wrapper never frees it.
		/// </summary>
		internal unsafe TelleRa.ScreenDesign.MFScreenLayout* layout;

		internal unsafe MFScreenLayout(TelleRa.ScreenDesign.MFScreenLayout* Layout)
		{
			this.layout = Layout;
		}
	}
}
