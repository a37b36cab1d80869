using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// The pointer is internal for use elsewhere in the assembly. After DeleteObject it is zero,
	/// and any further call skips the release.
	/// </summary>
	public partial class PageDisplayInfo : IDisposable
	{
		//Private Functions
		unsafe private void CleanUp()
		{
			DeleteObject();
		}

		unsafe private void DeleteObject()
		{
			if (pageDisplayInfo != (TelleRa.ScreenDesign.PageDisplayInfo*)0)
			{
				TelleRa.ScreenDesign.PageDisplayInfo* tmp;
				tmp = pageDisplayInfo;
				NativeMethods.PageDisplayInfo_delete(tmp);
				NativeMethods.Delete(tmp);
				// The field is cleared only after both native calls, so a repeated DeleteObject
				// does nothing.
				pageDisplayInfo = (TelleRa.ScreenDesign.PageDisplayInfo*)0;
			}
		}

		//members
		internal unsafe TelleRa.ScreenDesign.PageDisplayInfo* pageDisplayInfo;
		private string pageViewID;
		private int pageWidth;
		private int pageHeight;

		internal PageDisplayInfo(string PageViewID, int PageWidth, int PageHeight)
		{
			pageViewID = PageViewID;
			pageWidth = PageWidth;
			pageHeight = PageHeight;
		}

		/// <summary>
		/// Identifies the page view shown, so a host can keep what it built for it.
		/// </summary>
		public string PageViewID { get { return pageViewID; } }
		public int PageWidth { get { return pageWidth; } }
		public int PageHeight { get { return pageHeight; } }

		/// <summary>
		/// Scales the page size by Ratio, for a page shown zoomed.
		/// </summary>
		public void ZoomPageInfo(double Ratio)
		{
			pageWidth = (int)(pageWidth * Ratio);
			pageHeight = (int)(pageHeight * Ratio);
		}

		//Protected Members
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			if (disposing)
			{
				//Dispose of Managed resources
				CleanUp();
			}
			else
			{
				//Finalize Here
				DeleteObject();
			}
		}

		//Public Functions
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
