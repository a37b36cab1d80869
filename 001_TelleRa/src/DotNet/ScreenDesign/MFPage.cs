/*
 * Holds one page of a screen layout: a name and an ordered list of views, each view carrying its
 * own elements. A page built for a layout starts with two unnamed views, portrait then landscape.
 * A page read back from a serializer takes its views as they were stored. It then links each view
 * back to itself, because views are written without their parent. View names are compared without
 * regard to case.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// One page of a layout. A new page has a default portrait and a default landscape view.
	/// </summary>
	public unsafe class MFPage : MFISerialize
	{
		internal unsafe TelleRa.ScreenDesign.MFPage* page;
		internal MFScreenLayout parent;
		private string name = "";
		private List<MFPageView> views = new List<MFPageView>();
		private long internalID = MFScreenLayoutCollection.NewInternalID();

		internal unsafe MFPage(TelleRa.ScreenDesign.MFPage* Page)
		{
			this.page = Page;
		}

		internal MFPage(MFScreenLayout Parent)
		{
			parent = Parent;
			views.Add(new MFPageView(this, "", false));
			views.Add(new MFPageView(this, "", true));
		}

		/// <summary>
		/// A null name is stored as "", so the name is never null when it is written out.
		/// </summary>
		public string Name { get { return name; } set { name = value ?? ""; } }
		public MFScreenLayout Parent { get { return parent; } }
		public long InternalID { get { return internalID; } }
		/// <summary>
		/// Asks the owning layout for the position, so it needs parent to be set.
		/// </summary>
		public uint PageIndex { get { return parent.IndexOf(this); } }
		public uint PageViewCount { get { return (uint)views.Count; } }

		public MFPageView this[uint Index]
		{
			get { return views[(int)Index]; }
		}

		public void AddPageView(string ViewName, bool IsLandscape)
		{
			// A duplicate is refused only when both the name (ignoring case) and the orientation
			// match, so one name may have one portrait and one landscape view.
			foreach (MFPageView view in views)
				if (string.Equals(view.ViewName, ViewName, StringComparison.OrdinalIgnoreCase) && view.IsLandscape == IsLandscape)
					throw new Exception("The page already has the " + (IsLandscape ? "landscape" : "portrait") + " view \"" + ViewName + "\".");
			views.Add(new MFPageView(this, ViewName, IsLandscape));
		}

		/// <summary>
		/// The view of that name and orientation; else the view of that name in the other
		/// orientation; else the first view.
		/// </summary>
		public uint FindViewIndex(string ViewName, bool IsLandscape)
		{
			// The scan runs from the end, so the earliest view with the same name but the other
			// orientation is the one kept. For example, with views ("",P), ("",L), ("A",L), asking
			// for ("A",P) returns 2 and asking for "B" returns 0.
			int found = -1;
			for (int i = views.Count - 1; i >= 0; i--)
			{
				if (!string.Equals(views[i].ViewName, ViewName, StringComparison.OrdinalIgnoreCase))
					continue;
				if (views[i].IsLandscape == IsLandscape)
					return (uint)i;
				found = i;
			}
			return found < 0 ? 0 : (uint)found;
		}

		internal List<string> AllControlNames
		{
			get
			{
				List<string> names = new List<string>();
				foreach (MFPageView view in views)
					names.AddRange(view.AllControlNames);
				return names;
			}
		}

		public void Serialize(MFSerializer Serializer)
		{
			// The name is written before the views, and the reading constructor takes them back in
			// that order.
			Serializer.PushString(name);
			Serializer.PushListSequentially(views);
		}

		internal MFPage(MFSerializer Serializer)
		{
			name = Serializer.GetString();
			views = Serializer.GetListSequentially<MFPageView>();
			// The views come back without a parent, so each one is linked to this page here.
			foreach (MFPageView view in views)
				view.parent = this;
		}
	}
}
