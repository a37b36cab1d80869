/*
 * Describes a screen layout for one target device. It holds its pages, the background, the
 * portrait and landscape sizes with their minimums, and the languages and system tags it is meant
 * for. Pages are owned here and know this layout as their parent, which is how a page works out
 * its own index. The list-valued properties hand out and take in copies, so outside lists never
 * share storage with the layout. Serialize writes a version byte and then every setting in a fixed
 * order that the reading constructor follows exactly. It ends with the pages, which are re-linked
 * to the layout once they are read.
 */
using System.Collections.Generic;
using System.Drawing;
using TelleRa.DotNet.Serialization;
using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// A screen layout for one kind of device: its pages, the page look and sizes, and the
	/// languages and system tags it is meant for. A layout has at least one page.
	/// </summary>
	public unsafe class MFScreenLayout : MFISerialize
	{
		internal unsafe TelleRa.ScreenDesign.MFScreenLayout* layout;
		private string name;
		private ScreenLayoutType targetDevice;
		private List<uint> targetLCIDs = new List<uint>();
		private List<string> targetSystemTags = new List<string>();
		private bool serverSideOnly;
		/// <summary>
		/// The background defaults to white with no blend colour.
		/// </summary>
		private Color backColor = Color.White;
		private Color backColorBlend = Color.Empty;
		private Bitmap backgroundImage;
		/// <summary>
		/// The defaults are 480x640 in portrait and 640x480 in landscape. The four minimums start
		/// at zero.
		/// </summary>
		private int portraitWidth = 480;
		private int portraitHeight = 640;
		private int landscapeWidth = 640;
		private int landscapeHeight = 480;
		private int minimumPortraitWidth;
		private int minimumPortraitHeight;
		private int minimumLandscapeWidth;
		private int minimumLandscapeHeight;
		private bool supportsMultipleViews;
		private bool allowAutomaticPagination;
		private bool sizable = true;
		private List<MFPage> pages = new List<MFPage>();
		private long internalID = MFScreenLayoutCollection.NewInternalID();

		internal unsafe MFScreenLayout(TelleRa.ScreenDesign.MFScreenLayout* Layout)
		{
			this.layout = Layout;
		}

		/// <summary>
		/// A null LCID or tag list leaves that list empty. The layout always starts with one page,
		/// which itself holds a default portrait view and a default landscape view.
		/// </summary>
		internal MFScreenLayout(ScreenLayoutType TargetDevice, List<uint> TargetLCIDs, List<string> TargetSystemTags, string Name, bool ServerSideOnly)
		{
			targetDevice = TargetDevice;
			if (TargetLCIDs != null)
				targetLCIDs.AddRange(TargetLCIDs);
			if (TargetSystemTags != null)
				targetSystemTags.AddRange(TargetSystemTags);
			name = Name;
			serverSideOnly = ServerSideOnly;
			pages.Add(new MFPage(this));
		}

		public string Name { get { return name; } set { name = value; } }
		public ScreenLayoutType TargetDevice { get { return targetDevice; } set { targetDevice = value; } }
		/// <summary>
		/// Both accessors copy the list, so editing a returned list does not change the layout.
		/// Assigning null makes the List constructor throw.
		/// </summary>
		public List<uint> TargetLCIDs { get { return new List<uint>(targetLCIDs); } set { targetLCIDs = new List<uint>(value); } }
		public List<string> TargetSystemTags { get { return new List<string>(targetSystemTags); } set { targetSystemTags = new List<string>(value); } }
		public bool ServerSideOnly { get { return serverSideOnly; } set { serverSideOnly = value; } }
		public Color BackColor { get { return backColor; } set { backColor = value; } }
		public Color BackColorBlend { get { return backColorBlend; } set { backColorBlend = value; } }
		public Bitmap BackgroundImage { get { return backgroundImage; } set { backgroundImage = value; } }
		public int PortraitWidth { get { return portraitWidth; } set { portraitWidth = value; } }
		public int PortraitHeight { get { return portraitHeight; } set { portraitHeight = value; } }
		public int LandscapeWidth { get { return landscapeWidth; } set { landscapeWidth = value; } }
		public int LandscapeHeight { get { return landscapeHeight; } set { landscapeHeight = value; } }
		public int MinimumPortraitWidth { get { return minimumPortraitWidth; } set { minimumPortraitWidth = value; } }
		public int MinimumPortraitHeight { get { return minimumPortraitHeight; } set { minimumPortraitHeight = value; } }
		public int MinimumLandscapeWidth { get { return minimumLandscapeWidth; } set { minimumLandscapeWidth = value; } }
		public int MinimumLandscapeHeight { get { return minimumLandscapeHeight; } set { minimumLandscapeHeight = value; } }
		public bool SupportsMultipleViews { get { return supportsMultipleViews; } set { supportsMultipleViews = value; } }
		public bool AllowAutomaticPagination { get { return allowAutomaticPagination; } set { allowAutomaticPagination = value; } }
		public bool Sizable { get { return sizable; } set { sizable = value; } }

		/// <summary>
		/// Identifies the layout while it is loaded; it is not saved.
		/// </summary>
		public long InternalID { get { return internalID; } }
		public uint PageCount { get { return (uint)pages.Count; } }

		public MFPage this[uint Index]
		{
			get { return pages[(int)Index]; }
		}

		/// <summary>
		/// A page that is not in this layout gives -1, which the cast turns into uint.MaxValue.
		/// </summary>
		internal uint IndexOf(MFPage Page)
		{
			return (uint)pages.IndexOf(Page);
		}

		public void AddPage()
		{
			pages.Add(new MFPage(this));
		}

		/// <summary>
		/// Puts a new page at Index; an index past the last page adds it at the end.
		/// </summary>
		public void InsertPage(uint Index)
		{
			// The index is clamped to the page count. For example, with 3 pages, Index 7 becomes 3
			// and the page is appended.
			pages.Insert((int)System.Math.Min(Index, (uint)pages.Count), new MFPage(this));
		}

		public void RemovePage(uint Index)
		{
			pages.RemoveAt((int)Index);
		}

		/// <summary>
		/// ToIndex counts positions after the page is removed. With [A,B,C], MovePage(0,2) gives
		/// [B,C,A] and MovePage(2,0) gives [C,A,B].
		/// </summary>
		public void MovePage(uint FromIndex, uint ToIndex)
		{
			MFPage page = pages[(int)FromIndex];
			pages.RemoveAt((int)FromIndex);
			pages.Insert((int)ToIndex, page);
		}

		/// <summary>
		/// Leaves one empty page.
		/// </summary>
		public void ClearLayout()
		{
			pages.Clear();
			// A fresh page is added so that the layout still has one page after clearing.
			pages.Add(new MFPage(this));
		}

		/// <summary>
		/// The names of the elements of every view of every page, once per view they are on.
		/// </summary>
		public List<string> AllControlNames
		{
			get
			{
				List<string> names = new List<string>();
				foreach (MFPage page in pages)
					names.AddRange(page.AllControlNames);
				return names;
			}
		}

		public void Serialize(MFSerializer Serializer)
		{
			// Layout data starts with format version 1.
			Serializer.PushByte(1);	//Version
			Serializer.PushString(name);
			Serializer.PushByte((byte)targetDevice);
			// LCIDs are written as a count followed by each value cast to Int32. The casts keep
			// the bit pattern, so values above int.MaxValue come back unchanged when they are
			// read.
			Serializer.PushInt32(targetLCIDs.Count);
			foreach (uint lcid in targetLCIDs)
				Serializer.PushInt32((int)lcid);
			Serializer.PushListSequentially(targetSystemTags);
			Serializer.PushBoolean(serverSideOnly);
			Serializer.PushColor(backColor);
			Serializer.PushColor(backColorBlend);
			Serializer.PushImage(backgroundImage);
			// The eight sizes must stay in this order, because the reading constructor takes them
			// back one by one in the same sequence.
			foreach (int size in new int[] { portraitWidth, portraitHeight, landscapeWidth, landscapeHeight,
				minimumPortraitWidth, minimumPortraitHeight, minimumLandscapeWidth, minimumLandscapeHeight })
				Serializer.PushInt32(size);
			Serializer.PushBoolean(supportsMultipleViews);
			Serializer.PushBoolean(allowAutomaticPagination);
			Serializer.PushBoolean(sizable);
			// The pages are written last and without their parent link.
			Serializer.PushListSequentially(pages);
		}

		/// <summary>
		/// Reads every field in exactly the order Serialize writes it, starting with the version
		/// byte. Any change to one side must be mirrored on the other.
		/// </summary>
		internal MFScreenLayout(MFSerializer Serializer)
		{
			byte version = Serializer.GetByte();
			name = Serializer.GetString();
			targetDevice = (ScreenLayoutType)Serializer.GetByte();
			int count = Serializer.GetInt32();
			for (int i = 0; i < count; i++)
				targetLCIDs.Add((uint)Serializer.GetInt32());
			targetSystemTags = Serializer.GetListSequentially<string>();
			serverSideOnly = Serializer.GetBoolean();
			backColor = Serializer.GetColor();
			backColorBlend = Serializer.GetColor();
			backgroundImage = Serializer.GetImage();
			portraitWidth = Serializer.GetInt32();
			portraitHeight = Serializer.GetInt32();
			landscapeWidth = Serializer.GetInt32();
			landscapeHeight = Serializer.GetInt32();
			minimumPortraitWidth = Serializer.GetInt32();
			minimumPortraitHeight = Serializer.GetInt32();
			minimumLandscapeWidth = Serializer.GetInt32();
			minimumLandscapeHeight = Serializer.GetInt32();
			supportsMultipleViews = Serializer.GetBoolean();
			allowAutomaticPagination = Serializer.GetBoolean();
			sizable = Serializer.GetBoolean();
			pages = Serializer.GetListSequentially<MFPage>();
			// Deserialized pages have no parent, so they are linked here. PageIndex depends on
			// this link.
			foreach (MFPage page in pages)
				page.parent = this;
		}
	}
}
