using TelleRa.Util;

namespace TelleRa.DotNet.ScreenDesign
{
	public unsafe class MFPageView
	{
		/// <summary>
		/// Native page view pointer, stored as given and not freed by this wrapper.
		/// </summary>
		internal unsafe TelleRa.ScreenDesign.MFPageView* pageView;

		internal unsafe MFPageView(TelleRa.ScreenDesign.MFPageView* PageView)
		{
			this.pageView = PageView;
		}
	}
}
