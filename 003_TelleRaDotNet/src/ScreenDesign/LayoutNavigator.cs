using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.UserInterface;
using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// This component provides a UI for selecting pages and page layouts.
	/// </summary>
	public class LayoutNavigator : UserControl
	{
		// UI Components
		private MFComboBox cmbLayout;
		private GeneralDesktopList gridPages;
		private ContextMenuStrip contextPageMenu;
		private ToolStripMenuItem cmdAddPage;
		private ToolStripMenuItem cmdRemovePage;
		private ToolStripMenuItem cmdEditPage;
		private System.ComponentModel.IContainer components = null;

		// Common Borrowed from Elsewhere
		private MFScreenLayoutCollection layouts;
		private TelleRa.DotNet.Authoring.TaskDesigner task;
		private MFPageView lastSelectedPageView;
		private bool selectedOrientation;
		private bool inSetup;				// Suppresses events when set

		// Static caches
		private static Bitmap imageLandscape;
		private static Bitmap imagePortrait;
		private static Bitmap imageLandscapeSelected;
		private static Bitmap imagePortraitSelected;
		private static int pageNumberSpacing = 8;

		/// <summary>
		/// Contructs a navigator with default settings.
		/// </summary>
		public LayoutNavigator()
		{
			// Initialization
			InitializeComponent();

			// Initialize the static caches
			if (imageLandscape == null)
			{
				// The bitmaps are shared by all instances and loaded on first construction. Until
				// then pageNumberSpacing stays at its default of 8.
				imagePortrait = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Portrait.png"));
				imagePortraitSelected = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.PortraitSelected.png"));
				imageLandscape = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Landscape.png"));
				imageLandscapeSelected = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.LandscapeSelected.png"));
				pageNumberSpacing = Convert.ToInt32(UI.CurrentDPI.Width * 0.0625);
			}
		}

		public delegate void PageSelectionHandler(MFPageView PreviousPageView, MFPageView CurrentPageView);
		/// <summary>
		/// Receives selection change notification.  This event is triggered when a new page view is selected
		/// (even if the page and page view indices do not change).
		/// </summary>
		public event PageSelectionHandler SelectionChanged;

		/// <summary>
		/// Binds a collecion of layouts with a task.
		/// </summary>
		/// <param name="LayoutCollection">Collection of layout information</param>
		/// <param name="Task">Task the layouts belong to (Used for business rule data)</param>
		/// <param name="SelectLayoutIndex">OPTIONAL: Index of layout to initally select</param>
		public void Bind(MFScreenLayoutCollection LayoutCollection, TelleRa.DotNet.Authoring.TaskDesigner Task, int SelectLayoutIndex = -1)
		{
			// Get current items
			MFPageView selectedPageView = CurrentPageView;							// Save this now because we are about to change the selected layout
			// CurrentPageView and CurrentLayoutIndex both read the combo and grid, so they must be
			// captured before the new collection replaces the old one.
			int selectedIndex = CurrentLayoutIndex;

			// Save the data
			this.layouts = LayoutCollection;
			this.task = Task;

			// Refresh the layouts
			try
			{
				// While inSetup is true, NotifySelectionChanged and the combo change handler do
				// nothing, so listeners hear one notification at the end instead of one per
				// intermediate step.
				inSetup = true;								// Disable events
				RefreshLayouts();
				RefreshPages();

				// Select the current layout
				if (selectedPageView != null && selectedIndex >= 0 && selectedIndex < cmbLayout.Items.Count - 1)
				{
					// The old view is found again by page index, view name and orientation rather
					// than by reference, because the new collection may hold different objects.
					MFScreenLayout currentLayout = layouts[(uint)selectedIndex];
					if (selectedPageView.Parent.PageIndex < currentLayout.PageCount)
					{
						MFPage currentPage = currentLayout[selectedPageView.Parent.PageIndex];
						uint viewCount = currentPage.PageViewCount;
						for (uint i = 0; i < viewCount; i++)
						{
							MFPageView currentView = currentPage[i];
							if (currentView.ViewName == selectedPageView.ViewName &&
								currentView.IsLandscape == selectedPageView.IsLandscape)
							{
								CurrentPageView = currentView;
								break;
							}
						}
					}
				}
				else
				{
					// Select the first page
					RefreshPages();
					// Rebuilding the pages above may already have restored a row; this only falls
					// back to the first page when nothing else was restored.
					if (gridPages.TotalRows > 0)
						gridPages.CurrentRow = 0;
				}
			}
			finally
			{
				inSetup = false;							// Restore events
			}

			// Select Layout
			if (SelectLayoutIndex >= 0 && SelectLayoutIndex < cmbLayout.Items.Count - 1)
				cmbLayout.SelectedIndex = SelectLayoutIndex;

			// Notify selection change
			NotifySelectionChanged();
		}

		/// <summary>
		/// Refreshes the layout list.
		/// </summary>
		private void RefreshLayouts()
		{
			// Reload the screen layout list
			try
			{
				// Save current item
				MFScreenLayout savedLayout = CurrentLayout;

				// Refill the list
				cmbLayout.BeginUpdate();
				// The list is rebuilt from scratch, so the current layout was saved beforehand and
				// is matched again by InternalID.
				cmbLayout.Items.Clear();
				if (this.layouts != null)
				{
					uint count = layouts.Count;
					for (uint i = 0; i < count; i++)
					{
						cmbLayout.Items.Add(new ListEntry<long>(layouts[i].Name, layouts[i].InternalID));
					}
				}
				// The combo always ends with this entry, with value -1. Code that scans layouts
				// stops at Items.Count - 1 to skip it.
				cmbLayout.Items.Add(new ListEntry<long>("New Layout...", -1));

				// Select layout
				if (this.layouts != null && layouts.Count > 0)
				{
					if (savedLayout != null)
					{
						// If the saved layout is no longer in the collection, the setter clears
						// the selection, and the first layout is picked instead.
						CurrentLayout = savedLayout;
						if (cmbLayout.SelectedIndex == -1)
							cmbLayout.SelectedIndex = 0;
					}
					else if (savedLayout == null)
						cmbLayout.SelectedIndex = 0;
				}
				else
				{
					// No items
					cmbLayout.SelectedIndex = -1;
					// With no layouts the grid still shows the old pages unless it is rebuilt
					// here.
					RefreshPages();
				}
			}
			catch (Exception ex)
			{
				Err.ShowError(this.ParentForm, "The screen layouts could not be displayed due to an unexpected error: " + ex.Message);
			}
			finally
			{
				cmbLayout.EndUpdate();
			}

			// Notify selection change
			if (inSetup == false)
				NotifySelectionChanged();
		}

		/// <summary>
		/// Rebuilds the page list.
		/// </summary>
		private void RefreshPages()
		{
			MFScreenLayout layout = CurrentLayout;
			MFPage page = CurrentPage;
			int currentRow = gridPages.CurrentRow;

			// Build the data
			List<object[]> gridData = new List<object[]>();
			if (layout != null)
			{
				uint pageCount = layout.PageCount;
				for (uint i = 0; i < pageCount; i++)
				{
					MFPage scrPage = layout[i];
					uint viewCount = scrPage.PageViewCount;
					// View names are upper-cased and deduplicated, so a page gets one row per
					// distinct name. Portrait and landscape views with the same name share a row,
					// and selectedOrientation picks between them. For example, views "" portrait,
					// "" landscape and "tall" portrait give two rows: "" and "TALL".
					MFSortedList<string, string> orientations = new MFSortedList<string, string>();
					for (uint j = 0; j < viewCount; j++)
					{
						MFPageView scrView = scrPage[j];
						string viewName = scrView.ViewName.ToUpper();
						if (orientations.ContainsKey(viewName) == false)
							orientations.Add(viewName, viewName);
					}

					// Add rows
					List<string> orients = orientations.List;
					foreach (string orientation in orients)
						gridData.Add(new object[] { null, scrPage, orientation, orientation });
				}

				// Hide/Show some columns
				gridPages.SetColumnVisibility(3, layout.SupportsMultipleViews);
				gridPages.SetColumnVisibility(2, layout.SupportsMultipleViews);

				// If the selected orientation is no longer available, clear it
				if (selectedOrientation == true && layout.SupportsMultipleViews == false)
					selectedOrientation = false;
			}

			// Bind the data
			gridPages.ChangeData(gridData);

			// Select proper item
			if (currentRow > 0 && currentRow < gridPages.TotalRows)
				gridPages.CurrentRow = currentRow;
			else if (gridPages.TotalRows > 0 && gridPages.CurrentRow < 1)
				gridPages.CurrentRow = 0;

            // Notify selection change
            if (inSetup == false)
				NotifySelectionChanged();
		}

		/// <summary>
		/// Gets the collection of screen layouts currently displayed in 
		/// the navigator.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public MFScreenLayoutCollection CurrentLayoutCollection
		{
			get { return this.layouts; }
		}

		/// <summary>
		/// Gets or sets the selected layout.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public MFScreenLayout CurrentLayout
		{
			get
			{
				long layoutID = -1;
				// The "New Layout..." entry carries -1. With no selection the ID also stays -1, so
				// both return null unless some layout has that ID.
				if (cmbLayout.SelectedItem is ListEntry<long>)
					layoutID = ((ListEntry<long>)cmbLayout.SelectedItem).Value;

				if (this.layouts != null)
				{
					for (int i = 0; i < layouts.Count; i++)
					{
						MFScreenLayout item = layouts[(uint)i];
						if (item.InternalID == layoutID)
							return item;
					}
				}
				return null;
			}
			set
			{
				if (this.layouts != null && value != null)
				{
					for (int i = 0; i < cmbLayout.Items.Count - 1; i++)
					{
						ListEntry<long> entry = (ListEntry<long>)cmbLayout.Items[i];
						if (entry.Value == value.InternalID)
						{
							// No explicit notification is needed here, because the combo change
							// handler notifies when the index changes.
							cmbLayout.SelectedIndex = i;
							return;
						}
					}
				}
				// A value that is null or not listed clears the selection.
				cmbLayout.SelectedIndex = -1;
				NotifySelectionChanged();
			}
		}

		/// <summary>
		/// Gets or sets the selected page.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public MFPage CurrentPage
		{
			get
			{
				if (this.CurrentLayout == null)
					return null;

				// Get the selection
				List<int> rows = gridPages.CurrentSelection;
				// Anything other than exactly one selected row counts as no page.
				if (rows.Count == 1)
					return (MFPage)gridPages.GetRowDataAt(rows[0])[1];

				// Invalid selection
				return null;
			}
			set
			{
				if (value == null)
				{
					gridPages.CurrentSelection = new List<int>();
				}
				else
				{
					int count = gridPages.TotalRows;
					for (int i = 0; i < count; i++)
					{
						// If no row holds the page, the selection is left unchanged but listeners
						// are still notified.
						if (((MFPage)gridPages.GetRowDataAt(i)[1]).InternalID == value.InternalID)
						{
							gridPages.CurrentSelection = new List<int> { i };
							break;
						}
					}
				}

				// Notify selection change
				NotifySelectionChanged();
			}
		}

		/// <summary>
		/// Gets or sets the selected page view.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public MFPageView CurrentPageView
		{
			get
			{
				string viewName = null;
				MFPage page = null;

				if (this.CurrentLayout == null)
					return null;

				// Get selection
				List<int> rows = gridPages.CurrentSelection;
				if (rows.Count == 1)
				{
					viewName = (string)gridPages.GetRowDataAt(rows[0])[2];
					page = (MFPage)gridPages.GetRowDataAt(rows[0])[1];
				}
				else
					return null;

				// Get page view
				if (viewName != null && page != null)
				{
					// Get view
					uint index = page.FindViewIndex(viewName, this.selectedOrientation);

					// Return page view
					MFPageView view = page[index];
					// Row names were upper-cased when the grid was built, so the comparison
					// ignores case.
					if (view.ViewName.ToLower() == viewName.ToLower())
					{
						if (page.Parent.SupportsMultipleViews == true && view.IsLandscape == selectedOrientation)
							return view;
						else
						{
							// This getter has a side effect: it moves selectedOrientation to the
							// orientation of the view actually found. This happens when the layout
							// has one view per page or the requested orientation is absent.
							selectedOrientation = view.IsLandscape;
							return view;
						}
					}
				}

				// Otherwise, throw an error
				throw new Exception("An unexpected error has occurred when attempting to get the current page view."
					+ "  The page view with the name " + (viewName.Length == 0 ? "(default)" : "\"" + viewName + "\"")
					+ " and " + (selectedOrientation == true ? "landscape" : "potrait") + " orientation"
					+ " could not be found in the selected page.");
			}
			set
			{
				// Select layout
				try
				{
					// Changing the combo here must not trigger the change handler's own refresh
					// and notification. The pages are rebuilt explicitly just below instead.
					inSetup = true;
					MFScreenLayout layout = value == null ? null : value.Parent.Parent;
					int count = layout == null ? 0 : cmbLayout.Items.Count - 1;
					for (int i = 0; i < count; i++)
					{
						ListEntry<long> entry = (ListEntry<long>)cmbLayout.Items[i];
						if (entry.Value == layout.InternalID)
						{
							cmbLayout.SelectedIndex = i;
							break;
						}
					}
					RefreshPages();
				}
				finally
				{
					inSetup = false;
				}

				// Select Page and Page View
				MFScreenLayout currentLayout = this.CurrentLayout;
				if (value == null || currentLayout == null)
				{
					gridPages.CurrentSelection = new List<int>();
				}
				else
				{
					MFPage page = value.Parent;
					int count = gridPages.TotalRows;
					for (int i = 0; i < count; i++)
					{
						object[] pageInfo = gridPages.GetRowDataAt(i);
						if (((MFPage)pageInfo[1]).InternalID == page.InternalID && (string)pageInfo[2] == value.ViewName.ToUpper())
						{
							// The orientation is set before the row, so the icons repaint for the
							// new view and CurrentPageView resolves to it.
							selectedOrientation = value.IsLandscape;
							gridPages.CurrentSelection = new List<int> { i };
							break;
						}
					}
				}

				// Notify selection change
				NotifySelectionChanged();
			}
		}

		/// <summary>
		/// Gets the current layout index.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public int CurrentLayoutIndex
		{
			get
			{
				// Both the "New Layout..." entry and no selection give -1.
				if (cmbLayout.SelectedIndex >= cmbLayout.Items.Count - 1)
					return -1;
				else
					return cmbLayout.SelectedIndex;
			}
		}

		/// <summary>
		/// Gets the current page index.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public int CurrentPageIndex
		{
			get
			{
				if (this.CurrentLayout == null || gridPages.CurrentRow < 0 || (gridPages.GetRowDataAt(gridPages.CurrentRow)[1] as MFPage) == null)
					return -1;
				else
					return Convert.ToInt32(((MFPage)gridPages.GetRowDataAt(gridPages.CurrentRow)[1]).PageIndex);
			}
		}

		/// <summary>
		/// Notify listeners that the selection has changed.
		/// </summary>
		private void NotifySelectionChanged()
		{
			// Notify the selection changed listeners
			if (inSetup == true)
				return;

			try
			{
				// Look for a changed in the view
				MFPageView currentView = CurrentPageView;
				long newViewID = currentView == null ? -1 : currentView.InternalID;
				// Listeners are told only when the view's InternalID differs from the last one
				// reported. No view counts as -1. While nothing has been reported yet, every call
				// notifies.
				if (this.lastSelectedPageView == null || newViewID != lastSelectedPageView.InternalID)
				{
					MFPageView lastView = lastSelectedPageView;
					// An exception thrown by a listener is swallowed by the catch below, and
					// lastSelectedPageView then stays unchanged, so the next call reports again.
					if (this.SelectionChanged != null)
						SelectionChanged(lastView, currentView);

					// Done
					lastSelectedPageView = currentView;
					GC.KeepAlive(lastView);
				}
			}
			catch
			{
				// No selected item, or something else went wrong in general.
			}
		}

		/// <summary>
		/// Selects the next page.
		/// </summary>
		public void SelectNextPage()
		{
			if (gridPages.CurrentRow < gridPages.TotalRows - 1)
			{
				gridPages.CurrentRow = gridPages.CurrentRow + 1;
				gridPages.EnsureVisible(gridPages.CurrentRow + 1);
			}
		}

		/// <summary>
		/// Selects the previous page.
		/// </summary>
		public void SelectPreviousPage()
		{
			if (gridPages.CurrentRow > 0 && gridPages.TotalRows > 1)
			{
				gridPages.CurrentRow = gridPages.CurrentRow - 1;
				gridPages.EnsureVisible(gridPages.CurrentRow + 1);
			}
		}

		/// <summary>
		/// Adds a new layout.
		/// </summary>
		public void AddNewLayout()
		{
			if (this.layouts == null)
				return;

			// Create new layout
			try
			{
				// The new layout is appended, so it is the last item. The cancel path depends on
				// that to remove it. It is created with one page, which gets a default name.
				layouts.Add(ScreenLayoutType.Device, null, null, "Any Device", false);
				MFScreenLayout newLayout = layouts[layouts.Count - 1];
				newLayout[0].Name = "Page 1";

				// Edit it
				using (frmLayoutDetails details = new frmLayoutDetails(AuthoringUtility.SelectedTheme, this.task, newLayout, true))
				{
					if (details.ShowDialog(this) == DialogResult.Cancel)
					{
						// User chose not to create the layout, remove it
						layouts.RemoveAt(layouts.Count - 1);
						return;
					}
				}

				// Refresh and select new layout
				RefreshLayouts();
				CurrentLayout = newLayout;
			}
			catch (Exception ex)
			{
				Err.ShowError(this.ParentForm, "Unable to create new layout due to unexpected error: " + ex.Message);
			}
		}

		/// <summary>
		/// Edits the current layout.
		/// </summary>
		public void EditLayout()
		{
			MFScreenLayout layout = this.CurrentLayout;
			if (layout == null)
				return;

			// Get layout
			try
			{
				// Edit layout
				using (frmLayoutDetails details = new frmLayoutDetails(AuthoringUtility.SelectedTheme, this.task, layout, false))
				{
					string oldName = layout.Name;
					if (details.ShowDialog(this) == DialogResult.OK)
						RefreshLayouts();
					// This runs whether or not the dialog returned OK, because only the name
					// comparison matters. Only layouts targeting PocketPC report name changes.
					if (oldName != layout.Name && layout.TargetDevice == ScreenLayoutType.Print)
						task.PrintLayoutNameChanged(oldName, layout.Name);
				}
			}
			catch (Exception ex)
			{
				Err.ShowError(this.ParentForm, "Unable to edit layout details due to unexpected error: " + ex.Message);
			}
		}

		/// <summary>
		/// Duplicates the current layout
		/// </summary>
		public void DuplicateLayout()
		{
			if (this.layouts == null)
				return;

			// Get current layout
			MFScreenLayout layout = CurrentLayout;
			MFScreenLayout newLayout = null;
			// If there is no current layout, the first access throws while newLayout is still
			// null, so the catch has nothing to remove.
			try
			{
				// Create a copy of the layout in the collection
				layouts.Add(layout.TargetDevice, layout.TargetLCIDs, layout.TargetSystemTags, layout.Name + " Copy", layout.ServerSideOnly);
				newLayout = layouts[layouts.Count - 1];

				// Copy the properties
				newLayout.BackColor = layout.BackColor;
				newLayout.BackColorBlend = layout.BackColorBlend;
				newLayout.BackgroundImage = layout.BackgroundImage;
				newLayout.PortraitWidth = layout.PortraitWidth;
				newLayout.PortraitHeight = layout.PortraitHeight;
				newLayout.LandscapeWidth = layout.LandscapeWidth;
				newLayout.LandscapeHeight = layout.LandscapeHeight;
				newLayout.MinimumPortraitWidth = layout.MinimumPortraitWidth;
				newLayout.MinimumPortraitHeight = layout.MinimumPortraitHeight;
				newLayout.MinimumLandscapeWidth = layout.MinimumLandscapeWidth;
				newLayout.MinimumLandscapeHeight = layout.MinimumLandscapeHeight;
				newLayout.SupportsMultipleViews = layout.SupportsMultipleViews;
				newLayout.AllowAutomaticPagination = layout.AllowAutomaticPagination;
				newLayout.Sizable = layout.Sizable;

				// Remaining pages
				uint pageCount = layout.PageCount;
				for (uint i = 0; i < pageCount; i++)
				{
					MFPage sourcePage = layout[i];
					// A new layout already has page 0, so pages are only added from the second
					// source page on.
					if (i > 0)
						newLayout.AddPage();
					MFPage newPage = newLayout[i];
					newPage.Name = sourcePage.Name;

					uint viewCount = sourcePage.PageViewCount;
					for (uint j = 0; j < viewCount; j++)
					{
						MFPageView sourceView = sourcePage[j];
						// Every page already has its first view. Further views are copied only
						// when the source layout supports multiple views.
						if (j <= 0 || sourcePage.Parent.SupportsMultipleViews == true)
						{
							try
							{
								if (j > 0)
									newPage.AddPageView(sourceView.ViewName, sourceView.IsLandscape);
							}
							catch { }						// Protect against duplicate entries
							// The target view is looked up by name and orientation, so this still
							// works when AddPageView failed because the view already existed.
							MFPageView newView = newPage[newPage.FindViewIndex(sourceView.ViewName, sourceView.IsLandscape)];

							// Copy controls
							uint controlCount = sourceView.Controls.Count;
							for (uint k = 0; k < controlCount; k++)
							{
								MFControl newItem = sourceView.Controls.GetControlByIndex(k).Clone();
								// A group box whose name is already on the new view is not added a
								// second time.
								if (newItem.ControlType != ControlType.GroupBox || newView.Controls.HasControl(newItem.Name) == false)
									newView.Controls.Add(newItem);
							}
						}
					}
				}

				// Edit the new layout
				using (frmLayoutDetails details = new frmLayoutDetails(AuthoringUtility.SelectedTheme, this.task, newLayout, false))
				{
					if (details.ShowDialog(this) == DialogResult.Cancel)
					{
						// User chose not to create the layout, remove it
						layouts.RemoveAt(layouts.Count - 1);
						return;
					}
				}

				// Refresh and select new layout
				RefreshLayouts();
				CurrentLayout = newLayout;
			}
			catch (Exception ex)
			{
				// Remove copy
				if (newLayout != null)
				{
					// The copy is removed by InternalID rather than by position, because the
					// failure may have happened before or after other changes to the collection.
					for (uint i = 0; i < layouts.Count; i++)
					{
						if (layouts[i].InternalID == newLayout.InternalID)
						{
							layouts.RemoveAt(i);
							break;
						}
					}
				}
				Err.ShowError(this.ParentForm, "Unable to duplicate layout due to an unexpected error: " + ex.Message);
			}
		}

		/// <summary>
		/// Clears the current layout
		/// </summary>
		public void ClearLayout()
		{
			MFScreenLayout layout = CurrentLayout;
			if (layout == null)
				return;

			// Get current layout
			try
			{
				// Edit layout
				if (Err.AskQuestion(this.ParentForm, "This will clear this layout and reset it back to a single empty page.  Are you sure you want to do this?", System.Windows.Forms.MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					layout.ClearLayout();
					// Forgetting the last view forces the next refresh to notify listeners, even
					// if a rebuilt view reuses an earlier InternalID.
					lastSelectedPageView = null;
					RefreshLayouts();
				}
			}
			catch (Exception ex)
			{
				Err.ShowError(this.ParentForm, "Unable to edit layout details due to unexpected error: " + ex.Message);
			}
		}

		/// <summary>
		/// Creates a default layout based on the current information.
		/// </summary>
		public void CreateDefaultLayout()
		{
			MFScreenLayout layout = CurrentLayout;
			if (layout == null)
				return;

			// Get current layout
			try
			{
				// Edit layout
				if (Err.AskQuestion(this.ParentForm, "This will clear the current layout and regenerate it based on the steps in the app and the current settings.  Are you sure you want to do this?", System.Windows.Forms.MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					AuthoringUtility.CreateDefaultLayout(AuthoringUtility.SelectedTheme, task.Task, layout);
					lastSelectedPageView = null;
					RefreshLayouts();
				}
			}
			catch (Exception ex)
			{
				Err.ShowError(this.ParentForm, "Unable to edit layout details due to unexpected error: " + ex.Message);
			}
		}

		/// <summary>
		/// Deletes the specified layout
		/// </summary>
		public void DeleteLayout(uint Index)
		{
			if (this.layouts == null || Index > layouts.Count - 1)
				return;

			// Get the item to delete
			try
			{
				MFScreenLayout layout = layouts[Index];

				// Confirm
				if (System.Windows.Forms.DialogResult.No == Err.AskQuestion(this.ParentForm, "Are you sure you want to delete the layout \"" + layout.Name + "\"?", System.Windows.Forms.MessageBoxButtons.YesNo))
					return;

				// Remove it
				layouts.RemoveAt(Index);
				// Forgetting the last view makes sure listeners hear about whatever becomes
				// selected after the delete.
				lastSelectedPageView = null;
				RefreshLayouts();
			}
			catch (Exception ex)
			{
				Err.ShowError(this.ParentForm, "Unable to delete layout due to unexpected error: " + ex.Message);
			}
		}

		/// <summary>
		/// Adds a new page
		/// </summary>
		public void AddNewPage(bool Insert)
		{
			// Add page
			try
			{
				// Get current layout
				MFScreenLayout layout = CurrentLayout;
				if (layout == null)
					return;

				// Add a page
				MFPage newPage = null;
				if (Insert == true)
				{
					// Insert a page
					int index = gridPages.CurrentRow;
					if (index < 0 || index > layout.PageCount - 1)
						index = -1;
					// The new page takes the index of the current row, so the pages from that row
					// onward shift down by one.
					layout.InsertPage((uint)index);
					newPage = layout[(uint)index];
				}
				else
				{
					// Add a page
					layout.AddPage();
					newPage = layout[layout.PageCount - 1];
				}

				// Refresh
				RefreshPages();

				// Select it
				CurrentPage = newPage;
			}
			catch (Exception ex)
			{
				Err.ShowError(this.ParentForm, "Unable to create a new page due to unexpected error: " + ex.Message);
			}
		}

		/// <summary>
		/// Edits the selected page name and portrait/landscape views.
		/// </summary>
		public void EditPage()
		{
			try
			{
				// Edit page
				MFPage page = CurrentPage;
				if (page != null)
				{
					using (frmPageDetails details = new frmPageDetails(this.layouts, page))
					{
						string original = page.Name;
						if (details.ShowDialog(this.ParentForm) == DialogResult.OK)
							RefreshPages();
						// The name is compared even after a cancel, so any rename the dialog has
						// already applied is still reported to the task.
						if (original != page.Name)
							task.PageNameChanged(original, page.Name);
					}
				}
			}
			catch (Exception ex)
			{
				Err.ShowError(this.ParentForm, "Unable to view page details due to unexpected error: " + ex.Message);
			}
		}

		/// <summary>
		/// Prompts the user to delete a page.
		/// </summary>
		public void RemovePage(uint Index)
		{
			MFScreenLayout layout = CurrentLayout;
			if (layout == null || Index > layout.PageCount - 1)
				return;
			// A layout must keep at least one page.
			if (layout.PageCount == 1)
			{
				Err.ShowError(this.ParentForm, "This page cannot be removed.  Layouts must have at least one page.");
				return;
			}

			// Get the page to delete
			try
			{
				MFPage page = layout[Index];

				// Confirm
				if (DialogResult.No == Err.AskQuestion(this.ParentForm, "Are you sure you want to delete the page \"" + ((page.Name.Length == 0) ? "Page " + Convert.ToInt32(page.PageIndex + 1) : page.Name) + "\"?", System.Windows.Forms.MessageBoxButtons.YesNo))
					return;

				// Remove it
				if (lastSelectedPageView != null && lastSelectedPageView.Parent.InternalID == page.InternalID)
					lastSelectedPageView = null;
				layout.RemovePage(Index);
				RefreshPages();
			}
			catch (Exception ex)
			{
				Err.ShowError(this.ParentForm, "Unable to delete page due to unexpected error: " + ex.Message);
			}
		}

		/// <summary>
		/// Draws a grid cell
		/// </summary>
		private bool gridPages_DrawGridCell(InfoGrid Grid, Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle, bool Fixed)
		{
			// Draw info
			if (Col > 0)
			{
				// Grid callbacks count rows one higher than the data rows, hence Row - 1. Column 0
				// returns false so the grid draws it itself.
				object[] gridData = Grid.GetRowDataAt(Row - 1);
				MFPage page = gridData[1] as MFPage;
				string viewName = gridData[2] as string ?? "";

				// Draw  background
				Graphics.FillRectangle(GraphicCache.GetBrush(this.gridPages.BackColor), DisplayRectangle);

				// Draw column
				if (Col == 1)
				{
					// Draw page number
					string pageNumber = Convert.ToInt32(page.PageIndex + 1).ToString() + ".";
					Graphics.DrawString(pageNumber, Grid.Font, GraphicCache.GetBrush(GraphicCache.SecondaryTextColor),
						DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);

					// Draw page name
					int pageNumberWidth = Graphics.MeasureString(pageNumber, Grid.Font).ToSize().Width;
					// The name starts after the measured width of the page number plus
					// pageNumberSpacing. At 96 DPI that spacing is 96 * 0.0625 = 6 pixels.
					Rectangle textRect = new Rectangle(DisplayRectangle.Left + pageNumberWidth + pageNumberSpacing, DisplayRectangle.Top, DisplayRectangle.Width - pageNumberWidth - pageNumberSpacing, DisplayRectangle.Height);
					if (page.Name.Length == 0 && viewName.Length == 0)
					{
						Graphics.DrawString("(No Name)", Grid.Font, GraphicCache.GetBrush(GraphicCache.TertiaryTextColor),
							textRect, GraphicCache.LeftCenterSingleLineFormat);
					}
					else if (page.Name.Length == 0 && viewName.Length > 0)
					{
						Graphics.DrawString("(No Name) - " + viewName, Grid.Font, GraphicCache.GetBrush(this.ForeColor),
							textRect, GraphicCache.LeftCenterSingleLineFormat);
					}
					else
					{
						Graphics.DrawString(page.Name + (viewName.Length > 0 ? " - " + viewName : ""), Grid.Font, GraphicCache.GetBrush(this.ForeColor),
							textRect, GraphicCache.LeftCenterSingleLineFormat);
					}
				}
				else
				{
					// Draw portrait/landscape images
					Rectangle rcImage = DisplayRectangle;
					rcImage.Inflate(-2, -2);
					// The highlighted icon appears only on the current row, and only in the column
					// that matches selectedOrientation.
					bool selected = this.gridPages.CurrentRow == Row - 1;
					Bitmap image = null;
					if (Col == 2)
						image = selectedOrientation == false && selected == true ? imagePortraitSelected : imagePortrait;
					else
						image = selectedOrientation == true && selected == true ? imageLandscapeSelected : imageLandscape;
					UI.DrawPictureZoomed(Graphics, image, rcImage,
						StringAlignment.Center, StringAlignment.Center, 1.0, false);
				}

				// Draw line
				Graphics.FillRectangle(GraphicCache.GetBrush(this.gridPages.GridLineColor),
					new Rectangle(DisplayRectangle.Left, DisplayRectangle.Bottom - 1, DisplayRectangle.Width, 1));

				// Done
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Set selection on grid cell click
		/// </summary>
		private void gridPages_GridCellClicked(InfoGrid Grid, int Row, int Col, ref bool Cancel)
		{
			int oldRow = this.gridPages.CurrentRow;
			int newRow = Row - 1;
			// Clicking the name of the row that is already current does nothing. Clicking an icon
			// may still switch the orientation.
			if (newRow != oldRow || Col == 2 || Col == 3)
			{
				// Get new orientation
				bool newIsLandscape = selectedOrientation;
				if (Col == 2 || Col == 3)
					newIsLandscape = Col == 3;

				// Select new item
				if (newRow != oldRow || newIsLandscape != selectedOrientation)
				{
					selectedOrientation = newIsLandscape;
					if (newRow != oldRow)
						this.gridPages.CurrentRow = newRow;
					else
						this.gridPages.InvalidateRow(newRow, true);
					NotifySelectionChanged();
				}
			}
		}

		/// <summary>
		/// Display popup menu on mouse up.
		/// </summary>
		private void gridPages_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				// A hit test with a negative row means the click was below the rows, so the new
				// page is appended. Otherwise it is inserted at the current row.
				if (this.gridPages.HitTest(e.X, e.Y).Y < 0)
					this.cmdAddPage.Tag = "ADD";
				else
					this.cmdAddPage.Tag = "INSERT";
				this.contextPageMenu.Show(this.gridPages, e.X, e.Y);
			}
		}

		/// <summary>
		/// Retrieve details on page
		/// </summary>
		private void gridPages_DoubleClick(object sender, EventArgs e)
		{
			EditPage();
		}

		/// <summary>
		/// The user is dragging rows.
		/// </summary>
		private void gridPages_BeforeRowPositionChange(int Row, int NewPosition, ref bool Cancel)
		{
			// The grid is never allowed to move rows itself. The page is moved in the layout, the
			// grid is rebuilt from it, and the moved row is selected.
			Cancel = true;
			MFScreenLayout layout = CurrentLayout;
			if (layout != null)
			{
				// Move page
				layout.MovePage(Convert.ToUInt32(Row - 1), Convert.ToUInt32(NewPosition - 1));
				RefreshPages();
				gridPages.CurrentRow = NewPosition - 1;
				NotifySelectionChanged();
			}
		}

		/// <summary>
		/// Selection changed on grid
		/// </summary>
		private void gridPages_SelectionChanged(object sender, EventArgs e)
		{
			NotifySelectionChanged();
		}

		/// <summary>
		/// Selected combo layout changed
		/// </summary>
		private void cmbLayout_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The Tag marks a change made by this handler, so the reset below does not re-enter
			// it.
			if (this.cmbLayout.Tag != null || inSetup == true)
				return;

			// Check for request to create a new layout
			if (this.cmbLayout.SelectedIndex >= 0 && ((ListEntry<long>)this.cmbLayout.SelectedItem).Value == -1)
			{
				// Create new layout
				this.cmbLayout.Tag = "INTERNALUPDATE";
				// Picking "New Layout..." puts the combo back to the layout selected before the
				// pick, then starts creating the new layout.
				this.cmbLayout.SelectedIndex = this.lastIndex;
				this.cmbLayout.Tag = null;
				AddNewLayout();
			}
			else	// Reset pages
			{
				// Reset pages
				inSetup = true;
				int page = gridPages.CurrentRow;
				RefreshPages();

				if (gridPages.TotalRows > 0)
				{
					if (page >= 0 && page < gridPages.TotalRows)
						gridPages.CurrentRow = page;
					else
						gridPages.CurrentRow = 0;
				}

				// Notify selection changed
				inSetup = false;
				NotifySelectionChanged();
			}

			// Reset focus
			this.gridPages.Focus();
		}

		private int lastIndex = -1;
		private void cmbLayout_MouseEnter(object sender, EventArgs e)
		{
			// This records the selection before a dropdown pick changes it, so the "New Layout..."
			// entry can be undone.
			lastIndex = this.cmbLayout.SelectedIndex;
		}

		/// <summary>
		/// Adjust popup options
		/// </summary>
		private void contextPageMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			int row = this.gridPages.CurrentRow;
			MFScreenLayout layout = CurrentLayout;
			this.cmdAddPage.Enabled = layout != null;
			this.cmdEditPage.Enabled = (layout != null && row >= 0);
			this.cmdRemovePage.Enabled = (layout != null && row >= 0);
		}

		/// <summary>
		/// Handle popup option select
		/// </summary>
		private void contextPageMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// Handle command
			string commandName = MFToolStripUtility.GetCommandName(e.ClickedItem);
			int page = this.gridPages.CurrentRow;
			if (commandName == "cmdAddPage")
				AddNewPage(this.cmdAddPage.Tag is string && this.cmdAddPage.Tag.ToString() == "INSERT");
			else if (commandName == "cmdRemovePage")
			{
				if (page >= 0)
					RemovePage(Convert.ToUInt32(page));
			}
			else if (commandName == "cmdEditPage")
			{
				if (page >= 0)
					EditPage();
			}
		}

		#region Misc.

		/// <summary>
		/// Occurs when the control is resized.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			this.cmbLayout.Invalidate();
		}

		/// <summary>
		/// Indicates that the control needs to process special keys
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			// Add up/down keys
			if (keyData == Keys.Prior || keyData == Keys.Next)
				return true;

			// Call base
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Recieves key process messages
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Intercept special strings as needed
			if (msg.Msg == 0x100)  // WM_KEYDOWN
			{
				// The key is handled here and true is returned, so it is not passed on to the
				// focused child control.
				if (keyData == Keys.Prior || keyData == Keys.Next)
				{
					if (keyData == Keys.Prior)
						this.SelectPreviousPage();
					else
						this.SelectNextPage();
					return true;
				}
			}

			// Process key normally
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Gets or sets the color of the combobox background.
		/// </summary>
		public Color ComboBackColor
		{
			get { return this.cmbLayout.BackColor; }
			set { this.cmbLayout.BackColor = value; }
		}

		/// <summary>
		/// Gets or sets the color of the combobox foreground.  This is the color for the 
		/// text displayed in the combobox and on the arrow in the dropdown button.
		/// </summary>
		public Color ComboForeColor
		{
			get { return this.cmbLayout.ForeColor; }
			set { this.cmbLayout.ForeColor = value; }
		}

		/// <summary>
		/// Gets or sets the color of the border around the combobox.  Setting this to 
		/// SystemColors.ControlDark will use the normal system appearance (ListBox types of 
		/// comboboxes only).
		/// </summary>
		public Color ComboBorderColor
		{
			get { return this.cmbLayout.BorderColor; }
			set
			{
				// ControlDark switches the combo back to system drawing. Any other color switches
				// to custom drawing with colors from the current desktop theme.
				if (value == SystemColors.ControlDark)
				{
					this.cmbLayout.UseSystemBorder = true;
					this.cmbLayout.UseSystemButton = true;
				}
				else
				{
					this.cmbLayout.UseSystemBorder = false;
					this.cmbLayout.BorderColor = value;
					this.cmbLayout.UseSystemButton = false;
					this.cmbLayout.ButtonColor = DesktopUI.Current.ButtonBackStartColor;
					this.cmbLayout.ArrowColor = DesktopUI.Current.ButtonTextColor;
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the page list background.
		/// </summary>
		public Color PageListBackColor
		{
			get { return this.gridPages.BackColor; }
			set { this.gridPages.BackColor = value; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion Misc.

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayoutNavigator));
			this.cmbLayout = new TelleRa.DotNet.Controls.MFComboBox();
			this.gridPages = new TelleRa.DotNet.Controls.GeneralDesktopList();
			this.contextPageMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmdAddPage = new System.Windows.Forms.ToolStripMenuItem();
			this.cmdEditPage = new System.Windows.Forms.ToolStripMenuItem();
			this.cmdRemovePage = new System.Windows.Forms.ToolStripMenuItem();
			this.contextPageMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmbLayout
			// 
			this.cmbLayout.BackColor = System.Drawing.SystemColors.Control;
			this.cmbLayout.Dock = System.Windows.Forms.DockStyle.Top;
			this.cmbLayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbLayout.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmbLayout.FormattingEnabled = true;
			this.cmbLayout.Location = new System.Drawing.Point(1, 1);
			this.cmbLayout.Name = "cmbLayout";
			this.cmbLayout.Size = new System.Drawing.Size(222, 23);
			this.cmbLayout.TabIndex = 0;
			this.cmbLayout.SelectedIndexChanged += new System.EventHandler(this.cmbLayout_SelectedIndexChanged);
			this.cmbLayout.MouseEnter += new System.EventHandler(this.cmbLayout_MouseEnter);
			// 
			// gridPages
			// 
			this.gridPages.AddNewRowPrompt = "(Click here to add a new page)";
			this.gridPages.AllowMultiSelect = false;
			this.gridPages.AllowRowDrag = true;
			this.gridPages.BorderColor = System.Drawing.SystemColors.ControlLight;
			this.gridPages.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns("AQQAAAATAAAABAEIQ29sdW1uIDAUAAAAAQABABMAAAAEAQhQYWdlTmFtZTAAAAABAAEAEwAAAAQBCFBvcnRyYWl0GAAAAAEAAQAUAAAABAEJTGFuZHNjYXBlGAAAAAEAAQA=");
			this.gridPages.DataRowHeight = 26;
			this.gridPages.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridPages.ExtendedColumn = 1;
			this.gridPages.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.gridPages.Location = new System.Drawing.Point(1, 24);
			this.gridPages.Name = "gridPages";
			this.gridPages.ShowBorder = false;
			this.gridPages.ShowFixedRow = false;
			this.gridPages.ShowVerticalGridLines = false;
			this.gridPages.Size = new System.Drawing.Size(222, 284);
			this.gridPages.TabIndex = 1;
			this.gridPages.Text = "Pages Grid";
			this.gridPages.UnusedAreaColor = System.Drawing.Color.White;
			this.gridPages.SelectionChanged += new System.EventHandler(this.gridPages_SelectionChanged);
			this.gridPages.GridCellClicked += new TelleRa.DotNet.Controls.InfoGrid.GridCellClickedHandler(this.gridPages_GridCellClicked);
			this.gridPages.DrawGridCell += new TelleRa.DotNet.Controls.InfoGrid.DrawGridCellHandler(this.gridPages_DrawGridCell);
			this.gridPages.BeforeRowPositionChange += new TelleRa.DotNet.Controls.InfoGrid.RowPositionChangeHandler(this.gridPages_BeforeRowPositionChange);
			this.gridPages.DoubleClick += new System.EventHandler(this.gridPages_DoubleClick);
			this.gridPages.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridPages_MouseUp);
			// 
			// contextPageMenu
			// 
			this.contextPageMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
			this.contextPageMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdAddPage,
            this.cmdEditPage,
            this.cmdRemovePage});
			this.contextPageMenu.MinimumSize = new System.Drawing.Size(0, 30);
			this.contextPageMenu.Name = "contextPageMenu";
			this.contextPageMenu.Size = new System.Drawing.Size(179, 116);
			this.contextPageMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextPageMenu_Opening);
			this.contextPageMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextPageMenu_ItemClicked);
			// 
			// cmdAddPage
			// 
			this.cmdAddPage.Image = ((System.Drawing.Image)(resources.GetObject("cmdAddPage.Image")));
			this.cmdAddPage.Name = "cmdAddPage";
			this.cmdAddPage.Size = new System.Drawing.Size(178, 30);
			this.cmdAddPage.Text = "&New Page";
			// 
			// cmdEditPage
			// 
			this.cmdEditPage.Name = "cmdEditPage";
			this.cmdEditPage.Size = new System.Drawing.Size(178, 30);
			this.cmdEditPage.Text = "&Edit Page Details...";
			// 
			// cmdRemovePage
			// 
			this.cmdRemovePage.Image = ((System.Drawing.Image)(resources.GetObject("cmdRemovePage.Image")));
			this.cmdRemovePage.Name = "cmdRemovePage";
			this.cmdRemovePage.Size = new System.Drawing.Size(178, 30);
			this.cmdRemovePage.Text = "&Delete Page";
			// 
			// LayoutNavigator
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.gridPages);
			this.Controls.Add(this.cmbLayout);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "LayoutNavigator";
			this.Padding = new System.Windows.Forms.Padding(1);
			this.Size = new System.Drawing.Size(224, 309);
			this.contextPageMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion Designer generated code
	}
}
