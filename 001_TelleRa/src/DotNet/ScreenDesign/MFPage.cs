namespace TelleRa.DotNet.ScreenDesign
{
	public unsafe class MFPage
	{
		/// <summary>
		/// Native page pointer, held as passed in; ownership stays with the caller.
		/// </summary>
		internal unsafe TelleRa.ScreenDesign.MFPage* page;

		internal unsafe MFPage(TelleRa.ScreenDesign.MFPage* Page)
		{
			this.page = Page;
		}
	}
}
