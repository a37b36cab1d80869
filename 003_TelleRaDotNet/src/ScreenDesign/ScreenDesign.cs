using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Reflection;
using System.Collections.Generic;
using TelleRa.DotNet;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>  A list of MFTheme objects that can be saved to a single theme file.</summary>
	public class Themes : MFISerialize, IEnumerable<Theme>
	{
		private List<Theme> themes;

		private Themes()
		{
			// The default pack is loaded as a separate instance and its list taken over; nulling
			// the source's reference leaves that list owned only by this object.
			Themes DefaultThemes = CreateDefaultThemes();
			this.themes = DefaultThemes.themes;
			DefaultThemes.themes = null;
		}

		/// <summary>  Loads themese from a file.  Returns the default themes if FilePath is null or file doesn't exist.</summary>
		public static Themes LoadThemes(string FilePath)
		{
			if (FilePath == null || !File.Exists(FilePath))
				return new Themes();

			MFSerializer Serializer = null;
			try
			{
				// The file is opened for reading; the serializer is closed in every case, even
				// when the themes data turns out invalid.
				Serializer = new MFSerializer(FilePath, false, true, true);
				return new Themes(Serializer);
			}
			finally
			{
				if (Serializer != null)
					Serializer.Close();
			}
		}

		/// <summary>  Loads themese from byte array data.  Returns the default themes if SavedBytes is null.</summary>
		public static Themes LoadThemes(byte[] SavedBytes)
		{
			if (SavedBytes == null)
				return new Themes();

			MFSerializer Serializer = null;
			try
			{
				Serializer = new MFSerializer(SavedBytes, true);
				return new Themes(Serializer);
			}
			finally
			{
				if (Serializer != null)
					Serializer.Close();
			}
		}

		/// <summary>  Get the MFThemes byte representation for saving.</summary>
		public byte[] SaveToBytes()
		{
			MFSerializer Serializer = null;
			try
			{
				// Close returns the serialized bytes, so it is called on success to produce the
				// result and on failure only to release the serializer.
				Serializer = new MFSerializer(true, true);
				Serialize(Serializer);
				return Serializer.Close();
			}
			catch
			{
				if (Serializer != null)
					Serializer.Close();
				throw;
			}
		}

		/// <summary>  Save the themese to a file specified by FilePath.</summary>
		public void SaveToFile(string FilePath)
		{
			MFSerializer Serializer = null;
			try
			{
				Serializer = new MFSerializer(FilePath, true, true, true);
				Serialize(Serializer);
			}
			finally
			{
				if (Serializer != null)
					Serializer.Close();
			}
		}

		/// <summary>  Reverts the current themes to the specified data.  If null is passed nothing happens.</summary>
		public void Revert(byte[] SavedBytes)
		{
			if (SavedBytes != null)
			{
				// Loading replaces the whole list rather than merging, so any themes added since
				// the snapshot are discarded.
				Themes LoadedThemes = Themes.LoadThemes(SavedBytes);
				this.themes = LoadedThemes.themes;
				LoadedThemes.themes = null;
			}
		}

		/// <summary>  Saves the given list of themes to a file specified by FilePath.</summary>
		public static void ExportThemes(List<Theme> ExportList, string FilePath)
		{
			// A null list throws here before any file is touched; an empty one is refused so no
			// theme file is written with zero themes.
			if (ExportList.Count == 0)
				throw new Exception("The list of themese to export cannot be empty.");

			Themes tmpThemes = new Themes();
			// The default themes are cleared so the file holds only the exported themes.
			tmpThemes.themes.Clear();

			tmpThemes.themes.AddRange(ExportList);
			try
			{
				tmpThemes.SaveToFile(FilePath);
				// The shared Theme objects are detached from the temporary collection on both
				// success and failure.
				tmpThemes.themes.Clear();
			}
			catch
			{
				tmpThemes.themes.Clear();
				throw;
			}
		}

		/// <summary>  Add a theme to this collection.</summary>
		public void AddTheme(Theme Theme)
		{
			lock (this.themes)
				this.themes.Add(Theme);
		}

		/// <summary>  Remove a theme from this collection.</summary>
		public void RemoveTheme(int Index)
		{
			// At least one theme always remains once loaded; an out-of-range index still throws
			// from RemoveAt.
			lock (this.themes)
				if (this.themes.Count > 1)
					this.themes.RemoveAt(Index);
				else
					throw new Exception("Cannot remove the last theme.  There must be at least one theme.");
		}

		/// <summary>  Returns a Theme at a specific index; throws an exception if the index is out of range.</summary>
		public Theme this[int Index]
		{
			get { return this.themes[Index]; }
		}

		/// <summary>  Returns the number of themes in this themes collection.</summary>
		public int Count
		{
			get { return this.themes.Count; }
		}

		/// <summary>  Move a theme to a new position in the collection.</summary>
		public void MoveTheme(int Index, int NewPosition)
		{
			// NewPosition above the last index is clamped to the end, but a negative NewPosition
			// is not clamped and makes Insert throw.
			if (Index < 0 || Index > this.themes.Count - 1)
				throw new Exception("Cannot move theme.  Invalid index.");
			int NewIndex = NewPosition;
			if (NewIndex > this.themes.Count - 1)
				NewIndex = this.themes.Count - 1;
			Theme MovingTheme;
			lock (this.themes)
			{
				MovingTheme = this.themes[Index];
				// Moving towards the front removes first and inserts at the target, e.g. moving
				// index 3 to 1 in five items.
				if (Index >= NewIndex)
				{
					this.themes.RemoveAt(Index);
					this.themes.Insert(NewIndex, MovingTheme);
				}
				else
				{
					// Moving towards the back inserts one past the target before removing, since
					// removing first would shift the target down by one; moving 1 to 3 inserts at
					// 4, then removing index 1 leaves the theme at 3.
					this.themes.Insert(NewIndex + 1, MovingTheme);
					this.themes.RemoveAt(Index);
				}
			}
		}

		/// <summary>  Create a minimal Plain Theme</summary>
		public static Theme CreatePlainTheme()
		{
			Stream Stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.ScreenDesign.DefaultThemes.Plain.mfthemes");
			byte[] SavedBytes = new byte[Stream.Length];
			// A single Read call is relied upon to fill the whole buffer from the resource stream.
			Stream.Read(SavedBytes, 0, SavedBytes.Length);
			Stream.Close();
			Themes DefaultThemes = Themes.LoadThemes(SavedBytes);
			Theme PlainTheme = null;
			// The plain theme pack is expected to hold exactly one theme; anything else falls back
			// to a new empty theme.
			if (DefaultThemes.Count == 1)
				PlainTheme = DefaultThemes[0];
			else
				PlainTheme = new Theme("New Theme");
			DefaultThemes.themes.Clear();
			return PlainTheme;
		}

		/// <summary>  Create the default themes from the embedded themes pack.</summary>
		public static Themes CreateDefaultThemes()
		{
			Stream Stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.ScreenDesign.DefaultThemes.DefaultThemesPack.mfthemes");
			byte[] SavedBytes = new byte[Stream.Length];
			Stream.Read(SavedBytes, 0, SavedBytes.Length);
			Stream.Close();
			return Themes.LoadThemes(SavedBytes);
		}

		#region Serialization

  		public void Serialize(MFSerializer Serializer)
		{
			// First byte is the serializer version
			Serializer.PushByte(1);

			// This marker is checked on load to reject files that are not theme files.
			Serializer.PushString("MFTHEMES");
			lock (this.themes)
			{
				Serializer.PushInt32(this.themes.Count);
				foreach (Theme Theme in this.themes)
					Theme.Serialize(Serializer);
			}
		}

		/// <summary>  Load the themes from the given serializer data.</summary>
		private Themes(MFSerializer Serializer)
		{
			// Skip serializer version
			Serializer.GetByte();

			// The version byte has been read but not checked; every version is parsed with the
			// same layout.
			string DataType = Serializer.GetString();
			if (DataType != "MFTHEMES")
				throw new Exception("This is not a valid TelleRa Themes file.");

			int ThemesCount = Serializer.GetInt32();
			this.themes = new List<Theme>();
			for (int i = 0; i < ThemesCount; i++)
				this.themes.Add(new Theme(Serializer));
		}
		#endregion

		#region IEnumerable<Theme> Members

		public IEnumerator<Theme> GetEnumerator()
		{
			return this.themes.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.themes.GetEnumerator();
		}
		#endregion
	}

	public class UndoEntry
	{
		private byte[] data;
		private uint layoutIndex;
		private uint pageIndex;
		private string pageViewName;
		private bool landscape;

		/// <summary>
		/// Captures the full layout bytes plus which page view was selected, so restoring can
		/// reselect the same view.
		/// </summary>
		public UndoEntry(MFScreenLayoutCollection Screens, uint CurrentScreenLayoutIndex, MFPageView CurrentPageView)
		{
			this.data = Screens.SaveToBytes();
			this.layoutIndex = CurrentScreenLayoutIndex;
			this.pageIndex = CurrentPageView.Parent.PageIndex;
			this.pageViewName = CurrentPageView.ViewName;
			this.landscape = CurrentPageView.IsLandscape;
		}

		public long Size
		{
			get { return this.data.LongLength; }
		}

		public void RestoreEntry(ref MFScreenLayoutCollection Screens, ref MFPageView SelectedPageView)
		{
			Screens = MFScreenLayoutCollection.LoadFromBytes(data);
			// The layout index is unsigned, so the lower-bound check always holds; only the upper
			// bound matters.
			if (layoutIndex >= 0 && layoutIndex < Screens.Count)
			{
				MFScreenLayout ScreenLayout = Screens[layoutIndex];
				if (pageIndex >= 0 && pageIndex < ScreenLayout.PageCount)
				{
					MFPage Page = ScreenLayout[pageIndex];
					uint PageViewCount = Page.PageViewCount;
					for (uint i = 0; i < PageViewCount; i++)
					{
						MFPageView PageView = Page[i];
						// The view is matched by name and orientation rather than position, as the
						// restored page may order views differently.
						if (PageView.ViewName == pageViewName && PageView.IsLandscape == landscape)
						{
							SelectedPageView = PageView;
							return;
						}
					}
				}
			}
			// When the saved selection no longer exists, the first view of the first page of the
			// first layout is selected; this assumes that layout has a page and a view.
			if (Screens.Count > 0)
				SelectedPageView = Screens[0][0][0];
		}

		public bool IsSame(UndoEntry Entry)
		{
			return (this.layoutIndex == Entry.layoutIndex &&
				this.pageIndex == Entry.pageIndex &&
				this.pageViewName == Entry.pageViewName &&
				this.landscape == Entry.landscape &&
				TelleRa.DotNet.Utility.BytesEqual(this.data, Entry.data));
		}

		public bool IsSameScreenData(byte[] ScreenDesignerBytes)
		{
			return TelleRa.DotNet.Utility.BytesEqual(this.data, ScreenDesignerBytes);
		}
	}
}
