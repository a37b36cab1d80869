using System.Collections.Generic;
using TelleRa.DotNet.Serialization;
using TelleRa.Util;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// One view of a page: a name ("" for the default view), an orientation and the elements on
	/// it.
	/// </summary>
	public unsafe class MFPageView : MFISerialize
	{
		/// <summary>
		/// Native page view pointer, stored as given and not freed by this wrapper.
		/// </summary>
		internal unsafe TelleRa.ScreenDesign.MFPageView* pageView;
		internal MFPage parent;
		private string viewName;
		private bool isLandscape;
		private MFControls controls = new MFControls(new List<MFControl>());
		private long internalID = MFScreenLayoutCollection.NewInternalID();

		internal unsafe MFPageView(TelleRa.ScreenDesign.MFPageView* PageView)
		{
			this.pageView = PageView;
		}

		internal MFPageView(MFPage Parent, string ViewName, bool IsLandscape)
		{
			parent = Parent;
			viewName = ViewName;
			isLandscape = IsLandscape;
		}

		public MFPage Parent { get { return parent; } }
		public string ViewName { get { return viewName; } }
		public bool IsLandscape { get { return isLandscape; } }
		public MFControls Controls { get { return controls; } }

		/// <summary>
		/// Identifies the view while it is loaded; it is not saved.
		/// </summary>
		public long InternalID { get { return internalID; } }

		/// <summary>
		/// The names of all elements on the view, those in group boxes included.
		/// </summary>
		public List<string> AllControlNames
		{
			get { return controls.AllNames; }
		}

		public void ReplaceControls(List<MFControl> Controls)
		{
			controls = new MFControls(Controls);
		}

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushString(viewName);
			Serializer.PushBoolean(isLandscape);
			Serializer.PushObject(controls);
		}

		internal MFPageView(MFSerializer Serializer)
		{
			viewName = Serializer.GetString();
			isLandscape = Serializer.GetBoolean();
			controls = Serializer.GetObject<MFControls>();
		}
	}
}
