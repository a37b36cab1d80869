namespace TelleRa.DotNet.ScreenDesign
{
	public unsafe class MFControls
	{
		/// <summary>
		/// Native controls pointer, stored as given; this wrapper does not allocate or free it.
		/// </summary>
		internal unsafe TelleRa.ScreenDesign.MFControls* controls;

		internal unsafe MFControls(TelleRa.ScreenDesign.MFControls* Controls)
		{
			this.controls = Controls;
		}
	}
}
