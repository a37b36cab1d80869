namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// The page a running app shows: the session, the view with its elements, the layout's look
	/// and the step that has the focus.
	/// </summary>
	public partial class PageDisplayInfo
	{
		private string sessionID;
		private MFPageView pageView;
		private MFScreenLayout layout;
		private string currentStepName;
		private int unzoomedWidth;

		internal PageDisplayInfo(string SessionID, MFScreenLayout Layout, MFPageView PageView, string CurrentStepName, int PageWidth, int PageHeight)
			: this(SessionID + "/" + PageView.InternalID, PageWidth, PageHeight)
		{
			sessionID = SessionID;
			layout = Layout;
			pageView = PageView;
			currentStepName = CurrentStepName;
			unzoomedWidth = PageWidth;
		}

		public string SessionID { get { return sessionID; } }
		public MFPageView PageView { get { return pageView; } }
		public MFScreenLayout Layout { get { return layout; } }
		public string CurrentStepName { get { return currentStepName; } }

		/// <summary>
		/// The ratio ZoomPageInfo scaled the page by (1 when not zoomed).
		/// </summary>
		public double Zoom
		{
			get { return unzoomedWidth == 0 ? 1 : (double)PageWidth / unzoomedWidth; }
		}
	}
}
