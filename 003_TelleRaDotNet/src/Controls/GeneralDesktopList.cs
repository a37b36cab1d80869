/*
 * Extends the InfoGrid base with row selection, header-click sorting, collapsible group rows, an
 * optional blank "add new row" at the end, per-column cell editors, a copy/save context menu and
 * custom cell painting. Rows are addressed two ways: the base grid's UI rows, where row 0 is the
 * header, and zero-based data indexes, so UI row R maps to data row R-1 throughout. Mouse and
 * keyboard handlers update the shared currentSelection list and the press and hover points
 * cellEditDown and hotCell. The draw overrides read that state to choose highlights and button
 * looks, and a mouse up inside a pressed cell calls BeginEdit, which opens that column's
 * GridColumnEditor. Column 0 of each row's data also marks its role: a UIGroupInfo is a group
 * header, and a UIGroupedItem wraps a group member's value.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.UserInterface;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TelleRa.DotNet;
using VisualStyles = System.Windows.Forms.VisualStyles;

namespace TelleRa.DotNet.Controls {
    /// <summary>This control will be similar to InfoGrid, however extends upon it
    /// by adding drawing functionality and editing support for the grid cells.</summary>
    [ToolboxItem(true)]
    public class GeneralDesktopList : InfoGrid, IEditableGrid {
        /// <summary>
        /// Zero-based data row indexes in the order they were selected. The last entry is what
        /// CurrentRow reports, and drawing, copying, sorting and editing all read this list.
        /// </summary>
        private List<int> currentSelection = new List<int>();

        /// <summary>
        /// Holds the built-in Copy and Save items plus any custom items. The mouse-up handler shows
        /// it only when it has at least one item.
        /// </summary>
        private ContextMenuStrip contextMenu = new ContextMenuStrip();
        /// <summary>
        /// Null while AllowCopyToClipboard is off; the property getters and the Ctrl+C path test
        /// these item fields for null instead of keeping separate flags.
        /// </summary>
        private ToolStripMenuItem copyAllContextMenuItem = null;
        private ToolStripMenuItem copySelectionContextMenuItem = null;
        private ToolStripMenuItem exportContextMenuItem = null;
        private string saveToDiskTitle = "Save To Disk";
        private string saveToDiskFile = "DATA.csv";
        /// <summary>
        /// Column of the last ascending header sort, or -1. A second click on the same column sorts
        /// descending and resets this to -1, so repeated clicks alternate ascending, descending,
        /// ascending.
        /// </summary>
        private int lastSortColumn = -1;
        private bool multiSelect = true;
        /// <summary>
        /// One editor per column index. AddEditor replaces any earlier entry for a column, and
        /// Dispose disposes every registered editor, so the grid disposes editors once they are
        /// added.
        /// </summary>
        private Dictionary<int, GridColumnEditor> editors = new Dictionary<int, GridColumnEditor>();
        /// <summary>
        /// Non-null only while an editor is open; IsEditing and the add-new-row prompt painting
        /// both depend on it.
        /// </summary>
        private GridColumnEditor currentEditor = null;
        /// <summary>
        /// UI cell (X = column, Y = UI row) where a mouse press on an editor cell began, or
        /// Point.Empty when none is pending. The mouse-down handler never records header presses,
        /// so a pending press always has Y of at least 1.
        /// </summary>
        private Point cellEditDown = Point.Empty;
        /// <summary>
        /// Look of the pressed button: Pressed while the pointer stays inside the tracked area, Hot
        /// once it leaves, and Normal again after release.
        /// </summary>
        private VisualStyles.ComboBoxState cellEditButtonState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
        /// <summary>
        /// True when the press landed on the drop-down button part of the cell; release is then
        /// checked against that button rectangle only, not the whole cell.
        /// </summary>
        private bool cellButtonOnly = false;
        private bool allowAddNewRow = false;
        private bool allowDeleteWithKeyboard = false;
        /// <summary>
        /// UI cell of a delete-button column under the pointer, or Point.Empty; DrawCell paints
        /// that cell in the Hot state.
        /// </summary>
        private Point hotCell = Point.Empty;
        private string newRowText = "(Click here to add a new row)";
        /// <summary>
        /// Whether the pointer was over the add-new-row line at the last mouse move; only a change
        /// of this value repaints that line.
        /// </summary>
        private bool mouseOverNewRow = false;
        private bool highlightSelectedRows = true;
        private bool allowSorting = false;
        private bool allowGroupInteraction = false;


        /// <summary>
        /// The white back color set here matches the DefaultValue declared on the BackColor
        /// override, so the designer treats white as unchanged.
        /// </summary>
        public GeneralDesktopList() {
            this.contextMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenu.ItemClicked += new ToolStripItemClickedEventHandler(this.contextMenu_ItemClicked);
            this.contextMenu.Opening += new CancelEventHandler(this.contextMenu_Opening);
            base.BackColor = Color.White;
        }


        /// <summary>
        /// Unhooks and disposes the context menu, then disposes every registered editor before the
        /// base disposal. The same steps run whether disposing is true or false.
        /// </summary>
        protected override void Dispose(bool disposing) {
            this.currentSelection = null;
            if (this.contextMenu != null) {
                this.contextMenu.ItemClicked -= new ToolStripItemClickedEventHandler(this.contextMenu_ItemClicked);
                this.contextMenu.Opening -= new CancelEventHandler(this.contextMenu_Opening);
                this.contextMenu.Dispose();
                this.contextMenu = null;
            }
            if (this.editors.Count > 0) {
                foreach (GridColumnEditor ed in this.editors.Values) {
                    ed.Dispose();
                }
                this.editors.Clear();
            }
            this.currentEditor = null;
            base.Dispose(disposing);
        }


        [Description("Raise when the current selection in the grid has changed.")]
        [Browsable(true)]
        public event EventHandler SelectionChanged;


        public event ToolStripItemClickedEventHandler CustomContextMenuClicked;


        public event CancelEventHandler CustomContextMenuOpening;


        /// <summary>
        /// Receives clicks from the top-level menu and from sub-menus routed in by
        /// AddCustomContextMenuItem. The three built-in items are handled here and return early;
        /// every other item goes to CustomContextMenuClicked, and any exception from that
        /// subscriber is discarded.
        /// </summary>
        private void contextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            MFToolStripUtility.GetCommandName(e.ClickedItem);
            // Each built-in check also tests for null because the item fields are cleared when
            // their Allow property is turned off.
            if (this.copySelectionContextMenuItem != null && e.ClickedItem == this.copySelectionContextMenuItem) {
                CopyToClipboard(this, this.CurrentSelection);
                return;
            }
            else if (this.copyAllContextMenuItem != null && e.ClickedItem == this.copyAllContextMenuItem) {
                CopyToClipboard(this, null);
                return;
            }
            else if (this.exportContextMenuItem != null && e.ClickedItem == this.exportContextMenuItem) {
                SaveToDisk(this, this.saveToDiskTitle, this.saveToDiskFile);
                return;
            }
            // Raise custom context menu events

            try {
                if (this.CustomContextMenuClicked != null)
                    this.CustomContextMenuClicked(this, e);
            }
            catch (Exception ex) {
            }
        }


        /// <summary>
        /// Enables the built-in items each time the menu opens: Copy selected needs a selection,
        /// while Copy all and Save need TotalRows above zero. TotalRows includes the blank row when
        /// AllowAddNewRow is on, so those two stay enabled on a grid with only that row.
        /// </summary>
        private void contextMenu_Opening(object sender, CancelEventArgs e) {
            if (copySelectionContextMenuItem != null)
                copySelectionContextMenuItem.Enabled = this.CurrentSelection.Count > 0;
            if (copyAllContextMenuItem != null)
                copyAllContextMenuItem.Enabled = this.TotalRows > 0;
            if (exportContextMenuItem != null)
                exportContextMenuItem.Enabled = this.TotalRows > 0;
            // Raise custom context opening events

            try {
                // Names the menu on first opening, after the grid's Name is known; a grid named
                // "orders" gets "gridContextMenu_orders", an unnamed grid gets "gridContextMenu".
                if (this.contextMenu.Name.Length == 0)
                    this.contextMenu.Name = "gridContextMenu" + (this.Name.Length > 0 ? "_" + this.Name : "");
                // Subscribers receive the same CancelEventArgs, so setting Cancel there stops the
                // menu from showing after the enabled states above were set.
                if (this.CustomContextMenuOpening != null)
                    this.CustomContextMenuOpening(this, e);
            }
            catch (Exception ex) {
            }
        }


        /// <summary>
        /// A menu item that already has drop-down items gets its DropDownItemClicked routed to the
        /// same click handler, so CustomContextMenuClicked also sees sub-item clicks. Sub-items
        /// added after this call are not routed because the check runs only once.
        /// </summary>
        public void AddCustomContextMenuItem(ToolStripItem Item, bool AddToTop) {
            if (Item is ToolStripMenuItem) {
                ToolStripMenuItem submenu = (ToolStripMenuItem)Item;
                if (submenu.HasDropDownItems)
                    submenu.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.contextMenu_ItemClicked);
            }
            if (AddToTop)
                this.contextMenu.Items.Insert(0, Item);
            else
                this.contextMenu.Items.Add(Item);
        }


        [Description("If true, the user can right-click on the grid to receive Copy options for copying the records or selection to the clipboard.")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool AllowCopyToClipboard {
            // Enabled state is read from whether the Copy selected item exists.
            get {
                return this.copySelectionContextMenuItem != null;
            }
            set {
                // Turning off removes both copy items from the menu and clears their fields so the
                // click and opening handlers skip them.
                if (this.copySelectionContextMenuItem != null && !value) {
                    this.contextMenu.Items.Remove(this.copySelectionContextMenuItem);
                    this.contextMenu.Items.Remove(this.copyAllContextMenuItem);
                    this.copySelectionContextMenuItem = null;
                    this.copyAllContextMenuItem = null;
                }
                // Copy selected goes just above Save to disk, or to the top when there is no Save
                // item; Copy all is then inserted above Copy selected. With both options on, the
                // order is Copy all, Copy selected, Save to disk, followed by custom items added
                // to the bottom.
                if (value) {
                    this.copySelectionContextMenuItem = new ToolStripMenuItem("&Copy selected");
                    // ShortcutKeys only shows the shortcut text on the item; the Ctrl+C key press
                    // itself is handled in OnKeyDown, which clicks this item.
                    this.copySelectionContextMenuItem.ShortcutKeys = Keys.C | Keys.Control;
                    this.contextMenu.Items.Insert(this.exportContextMenuItem != null ? this.contextMenu.Items.IndexOf(this.exportContextMenuItem) : 0, this.copySelectionContextMenuItem);
                    this.copyAllContextMenuItem = new ToolStripMenuItem("&Copy all");
                    this.contextMenu.Items.Insert(this.contextMenu.Items.IndexOf(this.copySelectionContextMenuItem), this.copyAllContextMenuItem);
                }
            }
        }


        [Description("If true, the user can right-click on the grid to receive a Save To Disk option for saving the rows to a file.  Use the SaveToDiskTitle and SaveToDiskFileName to customize the defaults the save dialog box will use.")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool AllowSaveToDisk {
            get {
                // Enabled state is read from whether the Save item exists.
                return this.exportContextMenuItem != null;
            }
            set {
                if (this.exportContextMenuItem != null && !value) {
                    this.contextMenu.Items.Remove(this.exportContextMenuItem);
                    this.exportContextMenuItem = null;
                }
                if (value) {
                    this.exportContextMenuItem = new ToolStripMenuItem("&Save to disk...");
                    // Placed directly below Copy selected when that exists, otherwise at the top
                    // of the menu.
                    this.contextMenu.Items.Insert(this.copySelectionContextMenuItem != null ? this.contextMenu.Items.IndexOf(this.copySelectionContextMenuItem) + 1 : 0, this.exportContextMenuItem);
                }
            }
        }


        [Description("The title on the save dialog if allowing save to disk.")]
        [Browsable(true)]
        [DefaultValue("Save To Disk")]
        public string SaveToDiskTitle {
            get {
                return this.saveToDiskTitle;
            }
            set {
                // Read only when the Save item is clicked, so changes take effect on the next
                // save.
                this.saveToDiskTitle = value;
            }
        }


        [Description("The default filename to use on the save dialog if allowing save to disk.")]
        [Browsable(true)]
        [DefaultValue("DATA.csv")]
        public string SaveToDiskFileName {
            get {
                return this.saveToDiskFile;
            }
            set {
                this.saveToDiskFile = value;
            }
        }


        public delegate void BeforeColumnSortHandler(InfoGrid Grid, int Column, bool Descending, ref bool Cancel);


        public delegate void AfterColumnSortHandler(InfoGrid Grid, bool Descending);


        [Description("Raised before a user sort operation of a particular column in response to a click of a column header.")]
        [Browsable(true)]
        public event BeforeColumnSortHandler BeforeColumnSort;


        [Description("Raised after a sort operation has occurred.")]
        [Browsable(true)]
        public event AfterColumnSortHandler AfterColumnSort;


        /// <summary>
        /// Location is in the grid's client coordinates; an empty menu is never shown.
        /// </summary>
        public void ShowContextMenu(Point Location) {
            if (this.contextMenu != null && this.contextMenu.Items.Count > 0)
                this.contextMenu.Show(this, Location);
        }        


        /// <summary>
        /// Builds one sort key per row, in row order, from the given column, including the blank
        /// add-new-row when present. A cell holding a two-element object[] whose second element is
        /// a string is keyed by that string. MouseLocation is not used here and is only passed
        /// through for overrides.
        /// </summary>
        protected virtual object[] GetSortKeys(int ColumnNumber, Point MouseLocation) {
            List<object> keys = new List<object>();
            lock (this) {
                int total = base.TotalRows;
                object o;
                for (int i = 0; i < total; i++) {
                    o = this.GetRowDataAt(i)[ColumnNumber];
                    try {
                        // Example: a cell {42, "Smith"} sorts as "Smith"; a cell {42, 7} keeps the
                        // whole array as its key.
                        if (o is object[] && ((object[])o).Length == 2 && ((object[])o)[1] is string) {
                            o = ((object[])o)[1];
                        }
                    }
                    catch {
                    }
                    keys.Add(o);
                }
            }
            return keys.ToArray();
        }

        /// <summary>
        /// Entry point for a header click: raises BeforeColumnSort, builds keys and sorts, then
        /// flips lastSortColumn. Exceptions anywhere inside, including the key count check in the
        /// sort, are discarded.
        /// </summary>
        public void SortItems(int ColumnNumber, Point MouseLocation) {
            lock (this) {
                try {
                    bool cancel = false;
                    if (this.BeforeColumnSort != null) {
                        try {
                            // The Descending value passed to subscribers is the same one the sort
                            // below will use.
                            this.BeforeColumnSort(this, ColumnNumber, this.lastSortColumn == ColumnNumber, ref cancel);
                        }
                        catch {
                        }
                    }
                    if (!cancel) {
                        object[] keys = this.GetSortKeys(ColumnNumber, MouseLocation);
                        this.SortItems(keys, this.lastSortColumn == ColumnNumber);
                    }
                    // The toggle happens even when a subscriber cancelled, so a cancelled click
                    // still advances the ascending/descending cycle for that column.
                    this.lastSortColumn = this.lastSortColumn == ColumnNumber ? -1 : ColumnNumber;
                }
                catch {
                }
            }
        }

        /// <summary>
        /// Reorders all rows by the keys. Throws when the key count differs from TotalRows. With
        /// AllowAddNewRow the keys must also cover the blank last row, which stays at the end
        /// after the data rows are sorted.
        /// </summary>
        public void SortItems(object[] SortKeys, bool Descending) {
            // A null key array is ignored and AfterColumnSort is not raised.
            if (SortKeys == null) return;
            // Example: 10 rows with AllowAddNewRow on means TotalRows is 11, so exactly 11 keys
            // are required, the last one belonging to the blank row.
            if (SortKeys.Length != base.TotalRows)
                throw new Exception("Sort keys different than total number of rows.  Cannot sort.");
            lock (this) {
                int selIndex = -1;
                int uiSelIndex = -1;
                // If one row is selected then we will select the same 
                // row after reordering
                if (this.currentSelection.Count == 1) {
                    // Only a single selection is carried through the reorder; with several rows
                    // selected, no row is re-selected after sorting.
                    if (this.CurrentRow >= 0) {
                        selIndex = this.CurrentRow;
                    }
                }
                // Key off the sortkeys
                int[] items = new int[SortKeys.Length];
                // items starts as the identity order 0..n-1 and is rearranged alongside the keys
                // to give the new row order.
                for (int i = 0; i < SortKeys.Length; i++)
                    items[i] = i;
                // Leaves the blank row out of the sort so it stays last. Example: keys
                // {"b","a","c",null} with the new row on gives sortCount 3 and items {1,0,2,3};
                // descending reverses only the first three, giving {2,0,1,3}.
                int sortCount = this.allowAddNewRow && SortKeys.Length > 0 ? SortKeys.Length - 1 : SortKeys.Length;
                // Array.Sort sorts the caller's SortKeys array in place and moves items in step
                // with it; keys must be mutually comparable or the sort throws.
                Array.Sort(SortKeys, items, 0, sortCount);
                if (Descending)
                    Array.Reverse(items, 0, sortCount);
                List<object[]> finalItems = new List<object[]>();
                // Copies the row arrays in their new order and notes where the previously selected
                // data row landed.
                foreach (int j in items) {
                    finalItems.Add(this.GetRowDataAt(j));
                    if (selIndex > -1 && uiSelIndex == -1 && j == selIndex)
                        uiSelIndex = finalItems.Count - 1;
                }
                // Calls the base ChangeData, bypassing this class's override, so no padding, no
                // selection matching and no row-height retention run here; the blank row is
                // already the last entry of finalItems.
                base.ChangeData(finalItems);
                if (uiSelIndex > -1) {
                    // Goes through the CurrentRow setter, which replaces the selection and raises
                    // SelectionChanged.
                    this.CurrentRow = uiSelIndex;
                    this.EnsureVisible(this.CurrentRow - 1);
                }
            }
            // Raised outside the lock, after the rows are reordered; subscriber exceptions are
            // discarded.
            if (this.AfterColumnSort != null) {
                try {
                    this.AfterColumnSort(this, Descending);
                }
                catch {
                }
            }
            this.Invalidate();
        }


        [Description("Set to true to allow the user to sort the rows by clicking on the header.")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool AllowSorting {
            get {
                return this.allowSorting;
            }
            set {
                // Read by CellClicked; when false, header clicks go to the base grid instead of
                // sorting.
                this.allowSorting = value;
            }
        }


        [Description("Allows user to expand and collapse group content.  If false, the group indicators are effectively read-only markers.  If true, the groups indicators will allow the user to expand and collapse items associated to the group.")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool AllowGroupInteraction {
            get {
                return this.allowGroupInteraction;
            }
            set {
                // Repaints the whole grid because the expand arrows on every group row appear or
                // disappear.
                if (this.allowGroupInteraction != value) {
                    this.allowGroupInteraction = value;
                    base.Invalidate();
                }
            }
        }


        /// <summary>Expands or collapses rows related to the specified group.</summary>
        /// <remarks>This is the entry point to hiding groups or showing groups.</remarks>
        /// <param name="GroupName">The name of the group to expand.  Specify null to expand all the groups.</param>
        /// <param name="Expand">True to expand, false to collapse.</param>
        public void ExpandCollapseGroup(string GroupName, bool Expand) {
            // Collects each member row of the matching groups with the requested visibility, sets
            // Expanded on the matching header rows and repaints them. A null GroupName matches
            // every group. The header rows themselves stay visible; only member rows are hidden or
            // shown.
            List<int> rows = new List<int>();
            List<bool> states = new List<bool>();
            int total = base.TotalRows;
            for (int rowIndex = 0; rowIndex < total; rowIndex++) {
                // Column 0 decides a row's role: a UIGroupedItem is matched by GroupName, a
                // UIGroupInfo header by DisplayName, and any other value is an ungrouped row left
                // alone.
                object o = this.GetRowDataAt(rowIndex)[0];
                if (o is UIGroupedItem) {
                    if (GroupName == null || ((UIGroupedItem)o).GroupName == GroupName) {
                        rows.Add(rowIndex);
                        states.Add(Expand);
                    }
                }
                else if (o is UIGroupInfo) {
                    if (GroupName == null || ((UIGroupInfo)o).DisplayName == GroupName) {
                        ((UIGroupInfo)o).Expanded = Expand;
                        base.InvalidateRow(rowIndex, true);
                    }
                }
            }
            // Visibility is applied in one batch after the scan rather than row by row.
            base.SetRowVisibility(rows.ToArray(), states.ToArray());
        }


        /// <summary>
        /// Applies a saved state per group, using DefaultExpand for any group missing from the
        /// dictionary; a null or empty dictionary falls back to ExpandCollapseGroup(null,
        /// DefaultExpand).
        /// </summary>
        public void ExpandCollapseGroups(Dictionary<string, bool> GroupStates, bool DefaultExpand) {
            if (GroupStates == null || GroupStates.Count == 0) {
                this.ExpandCollapseGroup(null, DefaultExpand);
                return;
            }
            List<int> rows = new List<int>();
            List<bool> states = new List<bool>();
            int total = base.TotalRows;
            for (int rowIndex = 0; rowIndex < total; rowIndex++) {
                object o = this.GetRowDataAt(rowIndex)[0];
                bool expand = DefaultExpand;
                if (o is UIGroupedItem) {
                    // Example: with GroupStates {"Open": false} and DefaultExpand true, members
                    // and header of "Open" collapse while every other group expands.
                    if (GroupStates.ContainsKey(((UIGroupedItem)o).GroupName))
                        expand = GroupStates[((UIGroupedItem)o).GroupName];
                    rows.Add(rowIndex);
                    states.Add(expand);
                }
                else if (o is UIGroupInfo) {
                    if (GroupStates.ContainsKey(((UIGroupInfo)o).DisplayName))
                        expand = GroupStates[((UIGroupInfo)o).DisplayName];
                    ((UIGroupInfo)o).Expanded = expand;
                    base.InvalidateRow(rowIndex, true);
                }
            }
            base.SetRowVisibility(rows.ToArray(), states.ToArray());
        }


        /// <summary>
        /// Returns each header's DisplayName with its Expanded flag, in the form
        /// ExpandCollapseGroups accepts. Two headers with the same DisplayName make Dictionary.Add
        /// throw. With no group rows it returns null, which ExpandCollapseGroups treats as "use the
        /// default for all".
        /// </summary>
        public Dictionary<string, bool> GetGroupStates() {
            Dictionary<string, bool> states = new Dictionary<string, bool>();
            int total = base.TotalRows;
            for (int rowIndex = 0; rowIndex < total; rowIndex++) {
                object o = this.GetRowDataAt(rowIndex)[0];
                if (o is UIGroupInfo)
                    states.Add(((UIGroupInfo)o).DisplayName, ((UIGroupInfo)o).Expanded);
            }
            if (states.Count == 0)
                return null;
            else
                return states;
        }


        /// <summary>
        /// Scans from the bottom and returns the first row of the group it meets, either member or
        /// header. With the header above its members this is the last member; a group with no
        /// members returns its header row; -1 when the group is not found.
        /// </summary>
        public int FindLastDataRowOfGroup(string GroupName) {
            int total = base.TotalRows;
            for (int rowIndex = (total - 1); rowIndex >= 0; rowIndex--) {
                object o = this.GetRowDataAt(rowIndex)[0];
                if (o is UIGroupedItem && ((UIGroupedItem)o).GroupName == GroupName)
                    return rowIndex;
                if (o is UIGroupInfo && ((UIGroupInfo)o).DisplayName == GroupName)
                    return rowIndex;
            }
            return -1;
        }


        /// <summary>
        /// Returns the first member row of the group; if there are no members, returns the header
        /// row found during the scan, or -1 when neither exists.
        /// </summary>
        public int FindFirstDataRowOfGroup(string GroupName) {
            int total = base.TotalRows;
            int groupRow = -1;
            for (int rowIndex = 0; rowIndex < total; rowIndex++) {
                object o = this.GetRowDataAt(rowIndex)[0];
                if (o is UIGroupInfo && ((UIGroupInfo)o).DisplayName == GroupName)
                    groupRow = rowIndex;
                if (o is UIGroupedItem && ((UIGroupedItem)o).GroupName == GroupName)
                    return rowIndex;
            }
            return groupRow;
        }


        /// <summary>
        /// Returns the first header row whose DisplayName matches, or -1.
        /// </summary>
        public int FindGroupInfoRow(string GroupName) {
            int total = base.TotalRows;
            for (int rowIndex = 0; rowIndex < total; rowIndex++) {
                object o = this.GetRowDataAt(rowIndex)[0];
                if (o is UIGroupInfo && ((UIGroupInfo)o).DisplayName == GroupName) {
                    return rowIndex;
                }
            }
            return -1;
        }


        public bool IsGroupRow(int Row) {
            // Row here is a zero-based data index, not a UI row.
            return this.GetRowDataAt(Row)[0] is UIGroupInfo;
        }


        public UIGroupInfo GetGroupInfo(string GroupName) {
            // Looks the header row up by name and returns its UIGroupInfo, or null when no header
            // matches.
            int row = this.FindGroupInfoRow(GroupName);
            if (row < 0)
                return null;
            object o = this.GetRowDataAt(row)[0];
            if (o is UIGroupInfo)
                return ((UIGroupInfo)o);
            else
                return null;
        }


        [Description("If true, multiple rows can exist in the selection.  If not, only one row (or no row) can be selected.")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool AllowMultiSelect {
            get {
                return this.multiSelect;
            }
            // Switching to single selection keeps only the most recently selected row. Example:
            // selection {2,5,3} becomes {3}.
            set {
                if (this.multiSelect == value)
                    return;
                this.multiSelect = value;
                if (!this.multiSelect)
                    if (this.currentSelection.Count > 1)
                        this.CurrentSelection = new List<int>(new int[] { this.currentSelection[this.currentSelection.Count - 1] });
            }
        }


        [Description("If true, the selected row(s) are highlighted with a transparent overlay color.  If false, no automatic highlighting of the selection is done.")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool HighlightSelectedRows {
            get {
                return this.highlightSelectedRows;
            }
            set {
                // Repaints only when the value actually changes.
                if (this.highlightSelectedRows != value) {
                    this.highlightSelectedRows = value;
                    Invalidate();
                }
            }
        }


        [Description("If true, a special click area to create a new row will be added to the grid.  Note that in this case the TotalRows returned will include this final empty row.")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool AllowAddNewRow {
            get {
                return this.allowAddNewRow;
            }
            set {
                // Turning on passes a row of ColumnSetup.Count null cells to AddRow; turning off
                // calls this class's RemoveRow on the last index, which also adjusts the selection
                // and raises RowDeleted.
                if (this.allowAddNewRow == value) return;
                this.allowAddNewRow = value;
                if (this.allowAddNewRow)
                    this.AddRow(new object[this.ColumnSetup.Count]);
                else
                    this.RemoveRow(base.TotalRows - 1);
            }
        }


        [Description("If true, the user can delete the current row by pressing delete while the grid has the focus.")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool AllowDeleteWithKeyboard {
            get {
                return this.allowDeleteWithKeyboard;
            }
            set {
                // Read by OnKeyDown; it only takes effect when no column has a delete-button
                // editor, because such a column takes the Delete key first.
                this.allowDeleteWithKeyboard = value;
            }
        }


        [Description("If using the AllowAddNewRow functionality this specifies the prompt the user will see in the click area to create a new row.")]
        [Browsable(true)]
        [DefaultValue("(Click here to add a new row)")]
        public string AddNewRowPrompt {
            get {
                return this.newRowText;
            }
            set {
                if (this.newRowText != value) {
                    this.newRowText = value;
                    if (this.allowAddNewRow) {
                        // UI row TotalRows is the blank row, since UI rows are data indexes plus
                        // one; only that line is repainted with the new prompt.
                        Rectangle rc = this.GetDataRowRectOnScreen(base.TotalRows, true);
                        if (!rc.IsEmpty)
                            base.Invalidate(rc);
                    }
                }
            }
        }


        /// <summary>
        /// True when AllowAddNewRow is on and any cell of the last row is non-null, meaning the
        /// blank row has become a data row and a new blank one is needed.
        /// </summary>
        private bool NewRowHasData() {
            if (this.allowAddNewRow) {
                if (base.TotalRows == 0) return false;
                object[] row = base.GetRowDataAt(base.TotalRows - 1);
                foreach (object col in row) {
                    if (col != null)
                        return true;
                }
            }
            return false;
        }


        [Description("The total number of rows in the grid.")]
        [Browsable(true)]
        [DefaultValue(0)]
        public override int TotalRows {
            get {
                return base.TotalRows;
            }
            set {
                // After the base sets the count, a fresh blank row is added when AllowAddNewRow is
                // on and the grid is empty or its last row holds data, so the grid keeps one blank
                // row at the end.
                base.TotalRows = value;
                if (this.allowAddNewRow)
                    if (base.TotalRows == 0 || this.NewRowHasData())
                        this.AddRow(new object[this.ColumnSetup.Count]);
            }
        }


        public override void RowPositionChangeRequest(int Row, int NewRowPosition) {
            // Refuses to drag a row into the blank row's position, keeping that row last.
            if (this.allowAddNewRow && NewRowPosition == base.TotalRows)
                return;
            base.RowPositionChangeRequest(Row, NewRowPosition);
        }


        public override void ViewPositionChanged() {
            // Any open editor is cancelled before the view moves, since it was placed on the
            // cell's old screen rectangle.
            if (this.IsEditing)
                this.CancelEdit();
            base.ViewPositionChanged();
        }


        [DefaultValue(typeof(Color), "White")]
        [Browsable(true)]
        [Description("The background color of the normal rows in the grid area.")]
        public override Color BackColor {
            // Overridden only to carry the designer attributes; the value itself lives in the base
            // control.
            get {
                return base.BackColor;
            }
            set {
                base.BackColor = value;
            }
        }


        /// <summary>Fill the grid contents with the specified data.</summary>
        /// <remarks>This version tracks the selection state and maintains it.</remarks>
        /// <param name="ListItems">List of items containing one row for each object in the array.</param>

        public void ChangeData(List<object[]> ListItems) {
            // Replaces all rows while keeping the current row's selection and any per-row heights.
            // Rows shorter or longer than the column count are padded with nulls or truncated, and
            // the blank add-new-row is appended before handing the rows to the base grid.
            lock (this) {
                object markValue = null;
                // Remembers column 0 of the current row so the same item can be found in the new
                // data. Clearing the list directly here does not raise SelectionChanged.
                int selIndex = this.CurrentRow;
                if (selIndex > -1 && selIndex < this.TotalRows)
                    markValue = this.GetRowDataAt(selIndex)[0];
                this.currentSelection.Clear();
                int colCount = this.ColumnSetup.Count;
                List<object[]> lists = new List<object[]>();
                if (ListItems != null) {
                    foreach (object[] o in ListItems) {
                        object[] newArray = o;
                        // Example: with 3 columns, a 5-element row keeps its first 3 values and a
                        // 2-element row gets a null third cell; rows of the right length are used
                        // as they are, without copying.
                        if (o.Length != colCount) {
                            newArray = new object[colCount];
                            int copyCount = colCount;
                            if (o.Length < colCount)
                                copyCount = o.Length;
                            for (int i = 0; i < copyCount; i++) {
                                newArray[i] = o[i];
                            }
                        }
                        lists.Add(newArray);
                        // Re-selects the first incoming row whose column 0 is the same reference
                        // or Equals the remembered value; the match is cleared so later equal rows
                        // are not selected too.
                        if (markValue != null && o.Length > 0) {
                            if (markValue == o[0] || markValue.Equals(o[0])) {
                                this.currentSelection.Add(lists.Count - 1);
                                markValue = null;
                            }
                        }
                    }
                }

                // keep track of all non-group rows and their heights
                Dictionary<object, int> heights = new Dictionary<object, int>();
                // Reads the heights from the old data before the base replaces it, keyed by each
                // row's item (group wrappers unwrapped); when two rows share an item, the first
                // row's height is kept.
                for (int i = 0; i < base.TotalRows; i++) {
                    object item = this.GetItemAt(i);
                    try {
                        if (item != null && !heights.ContainsKey(item)) {
                            heights.Add(item, this.GetRowHeight(i));
                        }
                    }
                    catch {
                    }
                }
                // Tell the core grid the data changed
                if (this.allowAddNewRow)
                    lists.Add(new object[colCount]);
                // The base grid receives the padded rows, plus the blank row when AllowAddNewRow
                // is on.
                base.ChangeData(lists);

                // retain heights of items in case user changed them
                List<int> rowHeightIndexes = new List<int>();
                List<int> rowHeightSizes = new List<int>();
                // Every new row whose item was present before gets its old height back, so a row
                // height the user changed follows the item even when its position changes.
                for (int i = 0; i < base.TotalRows; i++) {
                    object item = this.GetItemAt(i);
                    if (item != null && heights.ContainsKey(item)) {
                        rowHeightIndexes.Add(i);
                        rowHeightSizes.Add(heights[item]);
                    }
                }
                // Heights are applied in one batch, and only when at least one item matched.
                if (rowHeightIndexes.Count > 0)
                    this.SetRowHeight(rowHeightIndexes.ToArray(), rowHeightSizes.ToArray());

            }
        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual List<int> CurrentSelection {
            // Returns the live list itself, not a copy; changing it directly skips the range
            // checks, repainting and SelectionChanged that the setter performs.
            get {
                return this.currentSelection;
            }
            // Replaces the selection: repaints the old rows, keeps only in-range, non-duplicate
            // indexes, enforces single selection, repaints the new rows and raises
            // SelectionChanged. The event is raised even when the new selection equals the old
            // one.
            set {
                lock (this) {
                    // InvalidateRow takes UI rows, so each data index is shifted by one.
                    foreach (int row in this.currentSelection)
                        base.InvalidateRow(row + 1, true);
                    this.currentSelection.Clear();
                    int cnt = base.TotalRows;
                    // The blank row can never be selected. Example: TotalRows 6 with the new row
                    // on gives cnt 5, so value {1,1,5,7} becomes {1}.
                    if (this.allowAddNewRow)
                        cnt = cnt - 1;
                    if (value != null) {
                        foreach (int i in value) {
                            if (i >= 0 && i < cnt && !this.currentSelection.Contains(i))
                                this.currentSelection.Add(i);
                        }
                    }
                    // In single-select mode only the last accepted index survives, and the field
                    // is replaced with a new list.
                    if (!this.multiSelect)
                        if (this.currentSelection.Count > 1)
                            this.currentSelection = new List<int>(new int[] { this.currentSelection[this.currentSelection.Count - 1] });
                    foreach (int row in this.currentSelection)
                        base.InvalidateRow(row + 1, true);
                    try {
                        if (this.SelectionChanged != null) {
                            // Update paints the changed rows before subscribers run, so the grid
                            // already looks selected when they react.
                            this.Update();
                            this.SelectionChanged(this, null);
                        }
                    }
                    catch {
                    }
                }
            }
        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<object> CurrentItemsSelection {
            // Returns the items of the selected rows in selection order, skipping group headers
            // and unwrapping group members to their CellValue.
            get {
                List<object> items = new List<object>();
                lock (this) {
                    foreach (int row in this.currentSelection) {
                        object item = this.GetRowDataAt(row)[0];
                        if (item is UIGroupInfo)
                            continue;
                        if (item is UIGroupedItem)
                            item = ((UIGroupedItem)item).CellValue;
                        items.Add(item);
                    }
                }
                return items;
            }
        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CurrentRow {
            get {
                // The last entry of the selection is the current row, so with selection {4,1}
                // CurrentRow is 1; -1 when nothing is selected.
                if (this.currentSelection == null || this.currentSelection.Count == 0)
                    return -1;
                else
                    return this.currentSelection[this.currentSelection.Count - 1];
            }
            set {
                // Setting the row that is already the sole selection does nothing, so no event is
                // raised.
                if (this.currentSelection.Count == 1 && this.currentSelection[0] == value)
                    return;
                // cnt is the last selectable data index. Example: TotalRows 6 with the new row on
                // gives cnt 4; setting 5 or -1 clears the selection instead of selecting.
                int cnt = base.TotalRows - 1;
                if (this.allowAddNewRow)
                    cnt = cnt - 1;
                if (value < 0 || value > cnt)
                    this.CurrentSelection = new List<int>();
                else
                    this.CurrentSelection = new List<int>(new int[] { value });
            }
        }


        /// <summary>
        /// Removes a data row, drops it from the selection and, if nothing is left selected,
        /// selects the row that moved into its place or the new last row. RowDeleted is raised on
        /// every call, and handler exceptions are discarded.
        /// </summary>
        public void RemoveRow(int RowIndex) {
            base.RemoveRow(RowIndex);
            if (this.currentSelection.Contains(RowIndex))
                this.currentSelection.Remove(RowIndex);
            int cnt = base.TotalRows;
            if (this.allowAddNewRow)
                cnt = cnt - 1;
            // Example: 5 data rows, remove index 4: cnt becomes 4, so index 3 is selected. Remove
            // index 1: the row that moved up to index 1 is selected. Removing the only row gives
            // cnt 0 and selects -1, which the setter filters out, leaving an empty selection.
            if (this.currentSelection.Count == 0 && RowIndex <= cnt) {
                if (RowIndex >= cnt)
                    RowIndex = cnt - 1;
                this.CurrentSelection = new List<int>(new int[] { RowIndex });
            }
            try {
                if (this.RowDeleted != null)
                    this.RowDeleted(this, null);
            }
            catch {
            }
        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object TargetItem {
            get {
                // An item is returned only when exactly one row is selected; multi-selection
                // returns null.
                List<int> sel = this.CurrentSelection;
                if (sel != null && sel.Count == 1 && this.CurrentRow > -1) {
                    object o = this.GetItemAt(this.CurrentRow);
                    if (o != null)
                        return o;
                    else
                        return null;
                }
                else
                    return null;
            }
        }


        public object GetItemAt(int Index) {
            // Column 0 of the data row, unwrapped when it is a group member; a group header
            // returns its UIGroupInfo as is.
            object item = this.GetRowDataAt(Index)[0];
            if (item is UIGroupedItem)
                return ((UIGroupedItem)item).CellValue;
            else
                return item;
        }


        /// <summary>
        /// Row is a UI row. Header clicks sort when AllowSorting is on and the column is not the
        /// fixed column 0. Data row clicks either toggle one row, extend a range, or select the
        /// single clicked row, depending on which key-state check passes first.
        /// </summary>
        public override void CellClicked(int Row, int Column, int MouseX, int MouseY, ref bool Cancel) {
            if (Row == 0) {
                if (this.allowSorting && Column > 0)
                    this.SortItems(Column, new Point(MouseX, MouseY));
                else
                    base.CellClicked(Row, Column, MouseX, MouseY, ref Cancel);
            }
            else {
                // Toggle branch: adds or removes just the clicked row without range or visibility
                // checks, and raises SelectionChanged directly instead of going through the
                // CurrentSelection setter.
                if (this.multiSelect && RawWindows.GetKeyState(17) < 0) {
                    lock (this) {
                        if (!this.currentSelection.Contains(Row - 1))
                            this.currentSelection.Add(Row - 1);
                        else
                            this.currentSelection.Remove(Row - 1);
                        base.InvalidateRow(Row, true);
                    }
                    try {
                        if (this.SelectionChanged != null)
                            this.SelectionChanged(this, null);
                    }
                    catch {
                    }
                }
                else if (this.multiSelect && RawWindows.GetKeyState(16) < 0) {
                    // Range branch: selects every visible row between the current row and the
                    // clicked row, keeping the rows already selected.
                    lock (this) {
                        // Example: current row 7 and a click on UI row 4 give endrow 3; after the
                        // swap rows 3 through 7 are added unless already selected or hidden.
                        int startrow = this.CurrentRow;
                        int endrow = Row - 1;
                        if (startrow < 0 && this.currentSelection.Count > 0) startrow = 0;
                        if (startrow == -1)
                            return;
                        if (endrow < startrow) {
                            int a = endrow;
                            endrow = startrow;
                            startrow = a;
                        }
                        // A span of more than 100 rows repaints the whole grid once instead of row
                        // by row.
                        bool invalidateEntireGrid = endrow - startrow > 100;
                        Dictionary<int, int> vals = new Dictionary<int, int>();
                        foreach (int v in this.currentSelection)
                            vals.Add(v, v);
                        // The dictionary built above gives a fast membership test while the loop
                        // appends to the list.
                        for (int S = startrow; S <= endrow; S++) {
                            if (!vals.ContainsKey(S))
                                if (this.GetRowVisibility(S)) {
                                    this.currentSelection.Add(S);
                                    if (!invalidateEntireGrid)
                                        base.InvalidateRow(S + 1, true);
                                }
                        }
                        if (invalidateEntireGrid)
                            Invalidate();
                    }
                    try {
                        if (this.SelectionChanged != null)
                            this.SelectionChanged(this, null);
                    }
                    catch {
                    }
                }
                else {
                    // Plain click: the base handles it first, and only if it did not set Cancel
                    // does the clicked row become the sole selection.
                    lock (this) {
                        base.CellClicked(Row, Column, MouseX, MouseY, ref Cancel);
                        if (!Cancel)
                            this.CurrentSelection = new List<int>(new int[] { Row - 1 });
                    }
                }
            }
        }


        /// <summary>
        /// Paints the fixed cells. Column 0 gets the header (with a drag arrow when AllowRowDrag is
        /// on) or a per-row cell: group header, add-new-row prompt, drag handle, or the row's first
        /// value. Other fixed columns use the base header drawing and, below the header, only the
        /// selection overlay.
        /// </summary>
        public override void DrawFixedCell(Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle) {
            if (DisplayRectangle.Height == 0)
                return;
            if (Col == 0) {
                // Subscribers drawing through OnDrawGridCell replace the default painting, but a
                // selected row still receives the highlight overlay at the end.
                if (!base.OnDrawGridCell(Graphics, Row, Col, DisplayRectangle, true)) {
                    if (Row == 0) {
                        // draw header
                        DrawDefaultBackground(Graphics, DisplayRectangle, true, base.BackColor, this.FixedBackColorStart, this.FixedBackColorEnd);
                        // The arrow is shrunk 2 pixels on each side and one more pixel at the
                        // bottom when a horizontal grid line is drawn there.
                        if (this.AllowRowDrag) {
                            Rectangle rcIcon = DisplayRectangle;
                            rcIcon.Inflate(-2, -2);
                            if (this.ShowHorizontalGridLines) rcIcon.Height -= 1;
                            UI.DrawPictureZoomed(Graphics, GraphicCache.ImageDragArrow, rcIcon, System.Drawing.StringAlignment.Center, System.Drawing.StringAlignment.Center, 1, false);
                        }
                        DrawDefaultBorders(Graphics, DisplayRectangle, true, true, true, GridLineColor, GridLineFixedColor);
                        return;
                    }
                    else {
                        // draw fixed content
                        object o = this.GetRowDataAt(Row - 1)[0];
                        // A group header is painted by DrawGroupRow in its fixed-column mode,
                        // which draws the band and arrow but no text.
                        if (o is UIGroupInfo) {
                            this.DrawGroupRow(Graphics, DisplayRectangle, (UIGroupInfo)o, Row - 1, true);
                        }
                        else {
                            if (o is UIGroupedItem)
                                o = ((UIGroupedItem)o).CellValue;

                            DrawDefaultBackground(Graphics, DisplayRectangle, false, base.BackColor, this.FixedBackColorStart, this.FixedBackColorEnd);
                            // The blank row is UI row TotalRows, since UI rows are data indexes
                            // plus one.
                            bool newRow = this.allowAddNewRow && Row == base.TotalRows;
                            if (newRow)
                                this.DrawAddNewRow(Graphics, DisplayRectangle);
                            else if (this.AllowRowDrag)
                                DrawDragHandle(Graphics, DisplayRectangle, base.BackColor);
                            else
                                DrawDefaultContents(Graphics, DisplayRectangle, o, base.Font, base.ForeColor, true, base.FixedTextColor, null);
                            // The blank row gets no bottom grid line because its prompt band is
                            // drawn across the row.
                            if (this.ShowHorizontalGridLines && !newRow)
                                Graphics.FillRectangle(GraphicCache.GetBrush(this.GridLineColor), new Rectangle(DisplayRectangle.Left, DisplayRectangle.Bottom - 1, DisplayRectangle.Width, 1));
                        }
                    }
                }
            }
            else {
                // Header cells of the other fixed columns return here and never get the selection
                // overlay.
                if (Row == 0) {
                    // draw header
                    base.DrawFixedCell(Graphics, Row, Col, DisplayRectangle);
                    return;
                }
            }

            // The overlay is drawn last so it covers whatever the cell painted.
            if (this.highlightSelectedRows && this.currentSelection.Contains(Row - 1))
                Graphics.FillRectangle(TelleRa.DotNet.UserInterface.UI.TransparentHighlight, DisplayRectangle);
        }

        /// <summary>
        /// Paints a scrolling cell for UI row Row. Group headers and the blank row are painted as
        /// full-width bands; delete-button and push-button columns draw their buttons; other cells
        /// go to subscribers or the default text drawing. Grid lines, the selection overlay and the
        /// editor drop-down button come after.
        /// </summary>
        public override void DrawCell(Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle) {
            if (DisplayRectangle.Height == 0)
                return;
            // Row is a UI row, so the data array is at Row-1.
            object[] rowdata = this.GetRowDataAt(Row - 1);

            object o = rowdata[Col];
            object firstcol = rowdata[0];
            // Every cell of a group header row repaints the same full-width band and returns,
            // skipping grid lines and the selection overlay.
            if (firstcol is UIGroupInfo) {
                this.DrawGroupRow(Graphics, DisplayRectangle, (UIGroupInfo)firstcol, Row - 1, false);
                return;
            }

            // The blank row is also painted as a band and skips grid lines and the overlay.
            if (this.allowAddNewRow && Row == base.TotalRows) {
                this.DrawAddNewRow(Graphics, DisplayRectangle);
                return;
            }
            else {
                // Draw the contents of the cell
                if (this.editors.ContainsKey(Col) && this.editors[Col] is GridColumnDeleteButton) {
                    // delete button
                    VisualStyles.ComboBoxState state = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
                    // The cell being pressed shows the tracked press state; otherwise the hovered
                    // cell shows Hot; all other delete buttons draw Normal.
                    if (this.cellEditDown.X == Col && this.cellEditDown.Y == Row)
                        state = this.cellEditButtonState;
                    else if (!this.hotCell.IsEmpty && this.hotCell.X == Col && this.hotCell.Y == Row)
                        state = System.Windows.Forms.VisualStyles.ComboBoxState.Hot;
                    this.DrawDeleteButton(Graphics, Row, Col, DisplayRectangle, state);
                }
                else if (this.editors.ContainsKey(Col) && this.editors[Col] is GridColumnPushButton) {
                    // Push Button
                    bool pressed = this.cellEditDown.X == Col && this.cellEditDown.Y == Row;
                    // The push button is drawn pressed only while this exact cell holds the
                    // pending press, regardless of whether the pointer is still inside.
                    DrawDefaultBackground(Graphics, DisplayRectangle, false, base.BackColor, this.FixedBackColorStart, this.FixedBackColorEnd);
                    ((GridColumnPushButton)this.editors[Col]).DrawButton(Graphics, DisplayRectangle, pressed);
                }
                else {
                    // Only column 0 can hold a group wrapper, so only that column is unwrapped.
                    if (Col == 0 && o is UIGroupedItem)
                        o = ((UIGroupedItem)o).CellValue;

                    // Give subscribers a chance to override this painting
                    if (!base.OnDrawGridCell(Graphics, Row, Col, DisplayRectangle, false)) {
                        // When no subscriber painted the cell, the value shown comes from
                        // GetCellDisplayValue, so a null result leaves just the background.
                        DrawDefaultBackground(Graphics, DisplayRectangle, false, base.BackColor, this.FixedBackColorStart, this.FixedBackColorEnd);
                        // GetCellDisplayValue takes the zero-based data index, hence Row-1.
                        object v = this.GetCellDisplayValue(Row - 1, Col, o);
                        if (v != null)
                            DrawDefaultContents(Graphics, DisplayRectangle, v, base.Font, base.ForeColor, false, this.FixedTextColor, null);
                    }
                }
            }

            // Draw grid lines
            if (this.ShowHorizontalGridLines || this.ShowVerticalGridLines) {
                // Lines are drawn on the cell's bottom and right pixel edges, inside its
                // rectangle.
                using (SolidBrush b = new SolidBrush(this.GridLineColor)) {
                    if (this.ShowHorizontalGridLines)
                        Graphics.FillRectangle(b, new Rectangle(DisplayRectangle.Left, DisplayRectangle.Bottom - 1, DisplayRectangle.Width, 1));
                    if (this.ShowVerticalGridLines)
                        Graphics.FillRectangle(b, new Rectangle(DisplayRectangle.Right - 1, DisplayRectangle.Top, 1, DisplayRectangle.Height));
                }
            }

            // If the row is selected, add transparent overlay and draw edit button
            if (this.currentSelection.Contains(Row - 1)) {
                // Each selected row gets the translucent overlay when HighlightSelectedRows is on.
                if (this.highlightSelectedRows)
                    Graphics.FillRectangle(UI.TransparentHighlight, DisplayRectangle);
                // The drop-down button appears only with exactly one row selected, an editable
                // cell, and an editor that does not start on a single click; a column without an
                // editor fails IsCellEditable before the editors lookup runs.
                if (this.currentSelection.Count == 1 && this.IsCellEditable(Row, Col) && !this.editors[Col].SingleClickEdit)
                    this.DrawEditorButton(Graphics, Row, Col, DisplayRectangle);
            }
        }


        /// <summary>Draws a UIGroupInfo row.</summary>
        private void DrawGroupRow(Graphics Graphics, Rectangle DisplayRectangle, UIGroupInfo GroupInfo, int Row, bool FixedColumn) {
            // The band is drawn across the whole visible row from the scroll position, not just
            // this cell, so every cell of a group row repaints the same band.
            Rectangle rcClientArea = this.GetDataRowRectOnScreen(0, false);
            Rectangle rc = new Rectangle(ViewPosition.X, DisplayRectangle.Top, rcClientArea.Width - this.ViewPosition.X, DisplayRectangle.Height);
            UIGroupInfo.DrawDefaultGroupRowBackground(Graphics, rc, GroupInfo.BackColor);
            if (this.allowGroupInteraction) {
                // The arrow size follows the reported DPI height; at 96 it is
                // Convert.ToInt32(12.0), that is 12 pixels, placed 3 pixels from the left and
                // centred vertically.
                int s = Convert.ToInt32(UI.CurrentDPI.Height * 0.125);
                Rectangle imgRc = new Rectangle(rc.Left + 3, rc.Top + (rc.Height - s) / 2, s, s);
                imgRc = UI.DrawPictureZoomed(Graphics, GroupInfo.Expanded ? GraphicCache.ImageExpandedArrow : GraphicCache.ImageCollapsedArrow, imgRc, StringAlignment.Near, StringAlignment.Center, 1.0, false);
                // The text area starts 4 pixels right of the drawn arrow, using the rectangle
                // DrawPictureZoomed returns.
                rc = new Rectangle(imgRc.Right + 4, rc.Top, rc.Width - imgRc.Width - 4, rc.Height);
            }
            // Fixed-column cells stop here, so the name is drawn only by the scrolling cells.
            if (!FixedColumn) {
                using (Font f = new Font(this.Font, GroupInfo.Bold ? FontStyle.Bold : FontStyle.Regular)) {
                    string display = GroupInfo.DisplayName;
                    string displayRight = null;
                    // Anything from the first tab onwards is not displayed. Example: "Orders\tX"
                    // shows "Orders".
                    if (display.IndexOf("\t") >= 0)
                        display = display.Substring(0, display.IndexOf("\t"));
                    // Text after the "<~RIGHT~>" marker is drawn right-aligned. Example:
                    // "Orders<~RIGHT~>12 items" gives "Orders" on the left and "12 items" on the
                    // right.
                    if (display.IndexOf("<~RIGHT~>") >= 0) {
                        int p = display.IndexOf("<~RIGHT~>");
                        displayRight = display.Substring(p, display.Length - p);
                        display = display.Substring(0, p);
                        // Skips the 9 characters of the marker itself.
                        displayRight = displayRight.Substring(9, displayRight.Length - 9);
                    }

                    Graphics.DrawString(display, f, GraphicCache.GetBrush(GroupInfo.TextColor), rc, GraphicCache.LeftCenterFormat);
                    if (displayRight != null && displayRight.Length > 0) {
                        // The right-aligned text keeps 3 pixels away from the band's right edge.
                        Rectangle rcright = new Rectangle(rc.Left, rc.Top, rc.Width - 3, rc.Height);
                        UI.DrawFancyText(Graphics, Font, GroupInfo.TextColor, GraphicCache.RightCenterFormat, displayRight, rcright, false);
                    }
                }

                // check for custom info drawing and let subscribers output to the group row
                try {
                    // Subscribers get the text rectangle after the arrow shift and draw on top;
                    // their exceptions are discarded.
                    if (this.DrawAdditionalGroupRowContent != null)
                        this.DrawAdditionalGroupRowContent(GroupInfo, Row, Graphics, rc);
                }
                catch {
                }
            }
        }

        public delegate void DrawAdditionalGroupRowContentHandler(UIGroupInfo GroupRowInfo, int Row, Graphics Graphics, Rectangle GroupRowRectangle);


        /// <summary>Raised during a group row overlay operation to allow additional features to be drawn over the default background.</summary>
        [Description("This event is raised after the grid has finished drawing a group row.  This allows you to add additional custom content to the group row (like counts).")]
        [Browsable(true)]
        public event DrawAdditionalGroupRowContentHandler DrawAdditionalGroupRowContent;


        /// <summary>Draws the add new row area in the grid when the grid's AllowAddNewRow flag is set to true.</summary>
        private void DrawAddNewRow(Graphics Graphics, Rectangle DisplayRectangle) {
            // The prompt band spans the full client width from x = 0, so every cell of the blank
            // row paints the same band.
            Rectangle rcClientArea = this.GetDataRowRectOnScreen(0, false);
            Rectangle rc = new Rectangle(0, DisplayRectangle.Top, rcClientArea.Width, DisplayRectangle.Height);
            // A disabled grid shows only the unused-area color, without the prompt.
            if (this.Enabled) {
                // Draw a subtle highlight
                Graphics.FillRectangle(GraphicCache.GetBrush(this.FixedBackColorStart), rc);
                Graphics.FillRectangle(UI.TransparentHighlight, rc);
                // Draw prompt
                if (this.currentEditor == null)
                    Graphics.DrawString(this.newRowText, base.Font, GraphicCache.GetBrush(Color.FromArgb(180, this.FixedTextColor)), rc, GraphicCache.CenterCenterFormat);
            }
            else {
                Graphics.FillRectangle(GraphicCache.GetBrush(base.UnusedAreaColor), rc);
            }
        }


        public static void DrawDragHandle(Graphics Graphics, Rectangle DisplayRectangle, Color BackColor) {
            // A rounded bar one pixel in from the cell's corner, its width following the DPI width
            // (12 pixels at 96), with 4 pixels less height than the cell.
            using (GraphicsPath gp = UI.GetRoundedRectanglePath(new Rectangle(DisplayRectangle.Left + 1, DisplayRectangle.Top + 1, Convert.ToInt32(UI.CurrentDPI.Width * 0.125), DisplayRectangle.Height - 4), 6, 1)) {
                Color c = UI.CreateColorShade(BackColor, 0.25);
                using (SolidBrush b = new SolidBrush(Color.FromArgb(64, c))) {
                    // Smoothing is set to high quality just for the fill and reset to Default
                    // afterwards, leaving the caller's Graphics in its default mode.
                    Graphics.SmoothingMode = SmoothingMode.HighQuality;
                    Graphics.FillPath(b, gp);
                    Graphics.SmoothingMode = SmoothingMode.Default;
                }
            }
        }


        #region Cell editing and drawing


        /// <summary>
        /// Returns the clickable button rectangle for a cell and, when Graphics is non-null, also
        /// draws it. The mouse handlers call it with null just to get the rectangle, so drawing and
        /// hit-testing share one geometry.
        /// </summary>
        private Rectangle DrawEditorButton(Graphics Graphics, int Row, int Column, Rectangle DisplayRectangle) {
            if (this.editors.ContainsKey(Column) && this.editors[Column] is GridColumnDeleteButton)
                return this.DrawDeleteButton(Graphics, Row, Column, DisplayRectangle, this.cellEditButtonState);
            if (this.editors.ContainsKey(Column) && this.editors[Column] is GridColumnPushButton)
                return ((GridColumnPushButton)this.editors[Column]).DrawButton(Graphics, DisplayRectangle, !this.cellEditDown.IsEmpty && this.cellEditDown.Y == Row && this.cellEditDown.X == Column);
            // Drop-down button width follows the DPI width: at 96 it is Convert.ToInt32(16.8),
            // that is 17 pixels, right-aligned and full cell height.
            int btnSize = Convert.ToInt32(UI.CurrentDPI.Width * 0.175);
            Rectangle rc = new Rectangle(DisplayRectangle.Right - btnSize, DisplayRectangle.Top, btnSize, DisplayRectangle.Height);

            if (Graphics != null) {
                bool desktopStyle = false;
                if (this.editors.ContainsKey(Column) && this.editors[Column] != null)
                    desktopStyle = this.editors[Column].UseDesktopStyling;
                // Only the cell holding the pending press can draw pressed, and only while the
                // state is Pressed, i.e. the pointer is inside the tracked area.
                if (!this.cellEditDown.IsEmpty && this.cellEditDown.Y == Row && this.cellEditDown.X == Column)
                    UI.DrawSystemComboBoxButton(Graphics, rc, this.cellEditButtonState == VisualStyles.ComboBoxState.Pressed, desktopStyle);
                else
                    UI.DrawSystemComboBoxButton(Graphics, rc, false, desktopStyle);
            }
            return rc;
        }


        /// <summary>
        /// Draws the clear image centred in the cell and returns its rectangle. With a null
        /// Graphics nothing is inflated or measured, so the whole cell is returned and the entire
        /// cell acts as the button for hit-testing.
        /// </summary>
        private Rectangle DrawDeleteButton(Graphics Graphics, int Row, int Column, Rectangle DisplayRectangle, VisualStyles.ComboBoxState State) {
            if (Graphics != null)
                DrawDefaultBackground(Graphics, DisplayRectangle, false, base.BackColor, this.FixedBackColorStart, this.FixedBackColorEnd);
            Rectangle sizebuild = DisplayRectangle;
            // The image is inset 3 pixels per side normally and 4 when pressed, so it shrinks
            // slightly on press.
            int p = -3;
            if (Graphics != null) {
                Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                ImageAttributes a = null;
                // Normal and Disabled draw with partial transparency; Hot and Pressed draw at full
                // opacity.
                if (State == VisualStyles.ComboBoxState.Normal)
                    a = GraphicCache.Attributes85Transparent;
                else if (State == System.Windows.Forms.VisualStyles.ComboBoxState.Disabled)
                    a = GraphicCache.Attributes50Transparent;
                else if (State == System.Windows.Forms.VisualStyles.ComboBoxState.Pressed)
                    p = -4;
                sizebuild.Inflate(p, p);
                // Called with a null Graphics only to fit the image into the inset rectangle; the
                // actual drawing follows with the chosen attributes.
                sizebuild = UI.DrawPictureZoomed(null, GraphicCache.ImageClear, sizebuild, System.Drawing.StringAlignment.Center, System.Drawing.StringAlignment.Center, 1, false);
                Graphics.DrawImage(GraphicCache.ImageClear, sizebuild, 0, 0, GraphicCache.ImageClear.Width, GraphicCache.ImageClear.Height, System.Drawing.GraphicsUnit.Pixel, a);
                DrawDefaultBorders(Graphics, DisplayRectangle, false, this.ShowHorizontalGridLines, this.ShowVerticalGridLines, this.GridLineColor, this.GridLineFixedColor);
            }
            return sizebuild;
        }
        #endregion


        protected override bool IsInputKey(Keys keyData) {
            // Up and Down are claimed as input keys so OnKeyDown receives them instead of WinForms
            // using them for focus navigation.
            if (keyData == Keys.Up || keyData == Keys.Down) {
                return true;
            }
            return base.IsInputKey(keyData);
        }


        /// <summary>
        /// Finds the next row in the given direction whose display height is not zero and which is
        /// not a group header; forward moves stop before the blank row. Returns StartingRow when
        /// there is no such row.
        /// </summary>
        private int GetNextVisibleRow(int StartingRow, bool Backwards) {
            int position = StartingRow;
            if (Backwards) {
                position--;
                // Example: with no selection (StartingRow -1) Up starts at -2, the loop does not
                // run, and -1 is returned, so nothing gets selected.
                for (; position >= 0; position--) {
                    if (base.GetRowDisplayHeight(position) != 0 && !this.IsGroupRow(position))
                        return position;
                }
            }
            else {
                int total = base.TotalRows;
                position++;
                // The blank row is excluded, so the arrow keys never select it.
                if (this.allowAddNewRow)
                    total--;
                while (position < total) {
                    if (base.GetRowDisplayHeight(position) != 0 && !this.IsGroupRow(position))
                        return position;
                    position++;
                }
            }
            return StartingRow;
        }


        /// <summary>
        /// Returns the first visible row at or beyond StartingRow in the given direction, counting
        /// group headers, or -1 when none is left before either end or the blank row.
        /// </summary>
        private int GetNextVisiblePosition(int StartingRow, bool Backwards) {
            int position = StartingRow;
            int total = base.TotalRows;
            if (this.allowAddNewRow)
                total--;
            while (position >= 0 && position < total) {
                if (base.GetRowDisplayHeight(position) != 0)
                    return position;
                position += (Backwards ? -1 : 1);
            }
            return -1;
        }


        protected override void OnKeyDown(KeyEventArgs e) {
            // Up and Down move a single selection to the next visible data row and scroll it into
            // view; the event is marked handled so the base does not move as well.
            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up) {
                int row = this.CurrentRow;
                e.Handled = true;
                if (e.KeyCode == Keys.Down)
                    row = this.GetNextVisibleRow(row, false);
                else if (e.KeyCode == Keys.Up)
                    row = this.GetNextVisibleRow(row, true);
                else
                    return;
                Point vp = this.ViewPosition;
                if (row != this.CurrentRow)
                    this.CurrentSelection = new List<int>(new int[] { row });
                // Paints the selection change before EnsureVisible scrolls.
                Update();
                // EnsureVisible takes a UI row, hence the +1.
                if (this.currentSelection.Count > 0)
                    base.EnsureVisible(this.currentSelection[0] + 1);
            }
            // Delete keypress may delete current selection
            else if (e.KeyCode == Keys.Delete) {
                // Holds the first column with a delete-button editor, or -1.
                int notused = -1;
                int i;
                for (i = 0; i < this.ColumnSetup.Count; i++) {
                    if (this.editors.ContainsKey(i) && this.editors[i] is GridColumnDeleteButton) {
                        notused = i;
                        break;
                    }
                }
                int row = this.CurrentRow;
                int total = base.TotalRows;
                if (this.allowAddNewRow)
                    total = total - 1;
                // Only a real data row reacts to Delete; with no selection or on the blank row
                // nothing happens, and the base does not see the key either.
                if (row > -1 && row < total) {
                    if (notused > -1) {
                        // A delete-button column takes priority: BeginEdit on that cell removes
                        // the row through the button path, even when AllowDeleteWithKeyboard is
                        // off.
                        this.BeginEdit(row + 1, notused);
                        e.Handled = true;
                        return;
                    }
                    else if (this.allowDeleteWithKeyboard) {
                        this.RemoveRow(row);
                        e.Handled = true;
                        return;
                    }
                    else {
                        // Without a delete-button column and with keyboard deletion off, the key
                        // goes to the base grid.
                        base.OnKeyDown(e);
                    }
                }
            }
            else if (e.KeyCode == Keys.C && e.Control && this.copySelectionContextMenuItem != null) {
                // Ctrl+C works only while copying is enabled and is routed through the same click
                // handler as the menu item, so it copies the selection.
                MFToolStripUtility.PerformClick(this.copySelectionContextMenuItem, this.contextMenu_ItemClicked);
            }
            else {
                base.OnKeyDown(e);
            }
        }


        /// <summary>
        /// Setting Handled to true in a subscriber skips all of the grid's own handling of that
        /// mouse event.
        /// </summary>
        public delegate void BeforeMouseDownHandler(MouseEventArgs MouseEvents, ref bool Handled);


        public delegate void BeforeMouseUpHandler(MouseEventArgs MouseEvents, ref bool Handled);


        [Description("Raised before a mouse down is processed normally.  This allows you to intercept the mouse down before it's had any normal grid processing.")]
        [Browsable(true)]
        public event BeforeMouseDownHandler BeforeMouseDown;


        [Description("Raised before a mouse up is processed normally.  This allows you to intercept the mouse up before it's had any normal grid processing.")]
        [Browsable(true)]
        public event BeforeMouseUpHandler BeforeMouseUp;


        /// <summary>
        /// Left presses handle group toggling, editor-cell press tracking and row-header selection
        /// before passing to the base; right presses only adjust the selection, and the menu opens
        /// on mouse up.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            if (this.BeforeMouseDown != null) {
                // A subscriber exception is discarded and normal processing continues.
                bool Handled = false;
                try {
                    this.BeforeMouseDown(e, ref Handled);
                    if (Handled)
                        return;
                }
                catch {
                }
            }

            if (e.Button == MouseButtons.Left) {
                // HitTest gives X = column and Y = UI row; Y below 1 is the header or no row,
                // which goes straight to the base.
                Point p = this.HitTest(e.X, e.Y);
                if (p.Y < 1) {
                    base.OnMouseDown(e);
                    return;
                }
                // Clicking a group header toggles it when group interaction is allowed and always
                // returns, so header rows are never selected or passed to the base.
                if (this.IsGroupRow(p.Y - 1)) {
                    if (this.allowGroupInteraction) {
                        object o = this.GetItemAt(p.Y - 1);
                        if (o is UIGroupInfo)
                            this.ExpandCollapseGroup(((UIGroupInfo)o).DisplayName, !((UIGroupInfo)o).Expanded);
                    }
                    return;
                }
                // The blank row is UI row TotalRows.
                bool newRow = this.allowAddNewRow && p.Y == this.TotalRows;
                if (this.editors.ContainsKey(p.X)) {
                    GridColumnEditor ge = this.editors[p.X];

                    // An editor cell records a press only on the blank row or on the sole selected
                    // row, so the first click on another row just selects it.
                    if (newRow || (this.currentSelection.Contains(p.Y - 1) && this.currentSelection.Count == 1)) {
                        Rectangle rcbtn = this.GetCellRectOnScreen(p.Y, p.X);
                        // Called with a null Graphics purely to get the button rectangle for the
                        // hit test.
                        Rectangle rcEditBtn = this.DrawEditorButton(null, p.Y, p.X, rcbtn);

                        if ((newRow)) {
                            // Button-style editors do nothing on the blank row.
                            if (ge is GridColumnDeleteButton || ge is GridColumnPushButton) {
                                return;
                            }
                        }
                        // cellButtonOnly notes whether the press hit the drop-down button; on
                        // release only that rectangle will then count.
                        if (rcbtn.Contains(e.Location) && this.IsCellEditable(p.Y, p.X)) {
                            this.cellButtonOnly = rcEditBtn.Contains(e.Location);
                            this.cellEditDown = p;
                            this.cellEditButtonState = System.Windows.Forms.VisualStyles.ComboBoxState.Pressed;
                            base.Invalidate(rcEditBtn);
                        }
                    }
                    else {
                        // Delete and push buttons react on the first press even when the row is
                        // not selected: the row is selected and the press is tracked over the
                        // whole cell.
                        if (ge is GridColumnDeleteButton || ge is GridColumnPushButton) {
                            this.CurrentRow = p.Y - 1;
                            this.cellEditDown = p;
                            this.cellEditButtonState = System.Windows.Forms.VisualStyles.ComboBoxState.Pressed;
                            this.cellButtonOnly = true;
                            base.Invalidate(GetCellRectOnScreen(p.Y, p.X));
                        }
                    }
                }
                // A press in the row header column selects that row alone; on the blank row the
                // base handler is skipped.
                if (p.Y > 0 && p.X == 0) {
                    this.CurrentSelection = new List<int>(new int[] { (p.Y - 1) });
                    if (this.allowAddNewRow) {
                        if (newRow) return;
                    }
                }
                // All other left presses, including tracked editor presses, still reach the base
                // grid.
                base.OnMouseDown(e);
            }
            else if (e.Button == MouseButtons.Right) {
                // A right click on an already selected row keeps a multi-selection intact for the
                // context menu; on another row it becomes the sole selection; header and group
                // rows are ignored.
                Point p = this.HitTest(e.X, e.Y);
                if (p.Y < 1 || this.IsGroupRow(p.Y - 1))
                    return;
                if (p.Y > 0 && !this.currentSelection.Contains(p.Y - 1))
                    this.CurrentSelection = new List<int>(new int[] { (p.Y - 1) });
            }
        }


        /// <summary>
        /// Updates three pieces of hover state: whether the pointer is over the blank row, the
        /// tracked press state of a pending editor press, and the hot delete-button cell.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            Point pt = this.HitTest(e.X, e.Y);
            bool crossedNewRow = false;
            if (this.allowAddNewRow) {
                // Only a change of this flag triggers the repaint of the blank row.
                crossedNewRow = !pt.IsEmpty && pt.Y == base.TotalRows;
                if (crossedNewRow != this.mouseOverNewRow) {
                    this.mouseOverNewRow = crossedNewRow;
                    Rectangle rcNewRow = this.GetDataRowRectOnScreen(base.TotalRows, true);
                    Invalidate(rcNewRow, false);
                }
            }
            // While a press is pending, moving out of the tracked area shows Hot and moving back
            // shows Pressed, as with a standard push button; the cell is repainted only on a
            // change.
            if (!this.cellEditDown.IsEmpty) {
                Rectangle rcbtn = this.GetCellRectOnScreen(this.cellEditDown.Y, this.cellEditDown.X);
                Rectangle rcEditBtn = this.DrawEditorButton(null, this.cellEditDown.Y, this.cellEditDown.X, rcbtn);
                Rectangle rcToCheck = rcbtn;
                if (this.cellButtonOnly)
                    rcToCheck = rcEditBtn;
                VisualStyles.ComboBoxState desiredState;
                // The tracked area is the drop-down button when the press started on it, otherwise
                // the whole cell.
                if (rcToCheck.Contains(e.X, e.Y))
                    desiredState = System.Windows.Forms.VisualStyles.ComboBoxState.Pressed;
                else
                    desiredState = System.Windows.Forms.VisualStyles.ComboBoxState.Hot;
                if (desiredState != this.cellEditButtonState) {
                    this.cellEditButtonState = desiredState;
                    base.Invalidate(rcbtn);
                }
            }

            // Animate impact button
            if (!this.hotCell.IsEmpty && pt != this.hotCell) {
                // Leaving the hot cell clears it first and repaints the old cell so its Hot look
                // goes away.
                Point oldHot = this.hotCell;
                this.hotCell = Point.Empty;
                base.Invalidate(this.GetCellRectOnScreen(oldHot.Y, oldHot.X));
            }
            if (!crossedNewRow) {
                // A new hot cell is set only for delete-button columns below the header, and never
                // on the blank row.
                if (this.hotCell.IsEmpty && pt.Y > 0 && this.GetEditor(pt.X) is GridColumnDeleteButton) {
                    this.hotCell = pt;
                    base.Invalidate(this.GetCellRectOnScreen(this.hotCell.Y, this.hotCell.X));
                }
            }
            base.OnMouseMove(e);

        }


        /// <summary>
        /// Mouse up clears any hot cell, then either finishes a pending editor press, shows the
        /// context menu on a right click, or falls through to the base.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e) {
            if (this.BeforeMouseUp != null) {
                bool Handled = false;
                try {
                    this.BeforeMouseUp(e, ref Handled);
                    if (Handled)
                        return;
                }
                catch {
                }
            }
            // The hot cell is cleared on every release.
            if (!this.hotCell.IsEmpty) {
                Point oldHot = this.hotCell;
                this.hotCell = Point.Empty;
                base.Invalidate(this.GetCellRectOnScreen(oldHot.Y, oldHot.X));
            }
            // A pending press starts the edit only when the pointer is released inside the same
            // tracked area; dragging away before release cancels it.
            if (!this.cellEditDown.IsEmpty) {
                Rectangle rcbtn = this.GetCellRectOnScreen(this.cellEditDown.Y, this.cellEditDown.X);
                Rectangle rcEditBtn = this.DrawEditorButton(null, this.cellEditDown.Y, this.cellEditDown.X, rcbtn);
                Rectangle rcToCheck = rcbtn;
                if (this.cellButtonOnly)
                    rcToCheck = rcEditBtn;
                int r = this.cellEditDown.Y;
                int c = this.cellEditDown.X;
                // The press state is reset before BeginEdit so the button redraws as released even
                // if editing opens something modal.
                this.cellEditDown = Point.Empty;
                this.cellEditButtonState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
                base.Invalidate(rcEditBtn);
                // BeginEdit receives the UI row and column recorded at press time, not the release
                // position.
                if (rcToCheck.Contains(e.X, e.Y))
                    this.BeginEdit(r, c);
            }

            else if (e.Button == MouseButtons.Right && this.contextMenu.Items.Count > 0) {
                // No menu appears over the header or group rows; those releases go to the base
                // instead.
                Point p = this.HitTest(e.X, e.Y);
                if (p.Y < 1 || this.IsGroupRow(p.Y - 1)) {
                    base.OnMouseUp(e);
                    return;
                }
                // This branch and the pending-press branch do not call the base OnMouseUp.
                this.contextMenu.Show(this, e.Location, ToolStripDropDownDirection.Default);
            }
            else {
                base.OnMouseUp(e);
            }
        }


        protected override void OnMouseLeave(EventArgs e) {
            // Clears the hot delete-button cell when the pointer leaves the grid so it does not
            // stay highlighted.
            if (!this.hotCell.IsEmpty) {
                Point oldHot = this.hotCell;
                this.hotCell = Point.Empty;
                base.Invalidate(this.GetCellRectOnScreen(oldHot.Y, oldHot.X));
            }
            base.OnMouseLeave(e);
        }


        /// <summary>
        /// Uses the cursor's current position, since the double-click arguments carry no location;
        /// header and empty areas are ignored without calling the base.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e) {
            Point cp = this.PointToClient(System.Windows.Forms.Cursor.Position);
            Point gridP = base.HitTest(cp.X, cp.Y);
            if (!gridP.IsEmpty && gridP.Y > 0) {
                // If the base double-click handling runs longer than 250 milliseconds by
                // TickCount, the press recorded by the preceding mouse down is dropped, so the
                // next mouse up does not start an edit.
                long ticks = System.Environment.TickCount;
                base.OnDoubleClick(e);
                if (System.Environment.TickCount - ticks > 250)
                    this.cellEditDown = Point.Empty;
            }
        }


        #region Row and column resizing


        /// <summary>
        /// Measures each listed column except column 0 at its current display width and adds 2
        /// pixels. Returns that height when it reaches DisplayRowHeight, otherwise -1.
        /// </summary>
        private int GetDataRowContentHeight(Graphics Graphics, int RowIndex, int[] BasedOnCols) {
            int holdDisplayHeight = 0;
            foreach (int Col in BasedOnCols) {
                if (Col != 0) {
                    object o = this.GetCellDisplayValue(RowIndex, Col, this.GetRowDataAt(RowIndex)[Col]);
                    Size sizeRequired = InfoGrid.MeasureDefaultContents(Graphics, o, base.Font, base.ColumnDisplayWidths[Col]);
                    if (sizeRequired.Height > holdDisplayHeight)
                        holdDisplayHeight = sizeRequired.Height;
                }
            }
            // Example: tallest cell 30 pixels gives 32; with DisplayRowHeight 20 the result is 32,
            // while a tallest cell of 15 gives 17 and therefore -1.
            holdDisplayHeight = holdDisplayHeight + 2;
            if (holdDisplayHeight >= this.DisplayRowHeight) {
                return holdDisplayHeight;
            }
            else {
                return -1;
            }
        }


        /// <summary>
        /// Sizes one data row from its content. Callers accept any result above -2, so the -1
        /// result is passed to SetRowHeight as well.
        /// </summary>
        public void AutoSizeDataRow(int RowIndex, int[] BasedOnCols) {
            int[] cols = BasedOnCols;
            if (cols == null) {
                // assume all columns
                cols = new int[this.TotalColumns];
                // Example: 4 columns gives {0,1,2,3}; entry 0 stays zero and is skipped by the
                // measuring loop.
                for (int X = 1; X < cols.Length; X++)
                    cols[X] = X;
            }
            using (Graphics G = CreateGraphics()) {
                int h = this.GetDataRowContentHeight(G, RowIndex, cols);
                if (h > -2)
                    this.SetRowHeight(RowIndex, h);
            }
        }


        /// <summary>
        /// Sizes every data row except the blank one and sets only heights that differ from the
        /// current display height, in one batch.
        /// </summary>
        public void AutoSizeDataRows(int[] BasedOnCols) {
            int[] cols = BasedOnCols;
            if (cols == null) {
                // assume all columns
                cols = new int[this.TotalColumns];
                for (int X = 1; X < cols.Length; X++)
                    cols[X] = X;
            }
            List<int> indexes = new List<int>();
            List<int> heights = new List<int>();

            using (Graphics G = CreateGraphics()) {
                int cnt = base.TotalRows;
                if (this.allowAddNewRow)
                    cnt--;
                for (int x = 0; x < cnt; x++) {
                    int h = this.GetDataRowContentHeight(G, x, cols);
                    if (h > -2) {
                        // GetDataRowDisplayHeight takes the UI row, hence x + 1.
                        if (this.GetDataRowDisplayHeight(x + 1) != h) {
                            indexes.Add(x);
                            heights.Add(h);
                        }
                    }
                }
            }
            if (indexes.Count > 0)
                this.SetRowHeight(indexes.ToArray(), heights.ToArray());
        }


        /// <summary>
        /// Same as the overload above but limited to a data-row range; EndRow -1 or past the end
        /// means the last data row.
        /// </summary>
        public void AutoSizeDataRows(int StartRow, int EndRow, int[] BasedOnCols) {
            int max = base.TotalRows - 1;
            if (this.allowAddNewRow)
                max = max - 1;
            int rowStart = StartRow;
            // Example: 10 data rows plus the blank row give TotalRows 11 and max 9, so EndRow 50
            // becomes 9; a StartRow of 12 then fails the range check and nothing is sized.
            int rowEnd = (EndRow == -1 || EndRow > max) ? max : EndRow;
            if (rowEnd < rowStart || rowStart < 0) return;
            int[] cols = BasedOnCols;
            if (cols == null) {
                // assume all columns
                cols = new int[this.TotalColumns];
                for (int X = 1; X < cols.Length; X++)
                    cols[X] = X;
            }
            List<int> indexes = new List<int>();
            List<int> heights = new List<int>();

            using (Graphics G = CreateGraphics()) {
                for (int x = rowStart; x <= rowEnd; x++) {
                    int h = this.GetDataRowContentHeight(G, x, cols);
                    if (h > -2) {
                        if (this.GetDataRowDisplayHeight(x + 1) != h) {
                            indexes.Add(x);
                            heights.Add(h);
                        }
                    }
                }
            }
            if (indexes.Count > 0)
                this.SetRowHeight(indexes.ToArray(), heights.ToArray());
        }


        /// <summary>Calculates a close to required width for the column based on the contents of the column.</summary>
        /// <param name="ColumnIndex">The data column to calculate the width for.</param>
        /// <param name="MaxPercentOfTotalWidth">The maximum percent of the grid's total width that the column is allowed to be.  Make sure this value if greater than 0%, but less than or equal to 100%.  If set outside this range there will not be a maximum percent limit on the grid.</param>
        /// <param name="ExtraPixels">Adds additional pixels to the calculated size for padding.</param>
        /// <param name="SampleAllRows">If true, the routine will sample every cell in the column for sizing.</param>
        public void AutoSizeColumn(int ColumnIndex, double MaxPercentOfTotalWidth, int ExtraPixels, bool SampleAllRows = false) {
            // Column 0, the extended column and out-of-range columns are left unchanged.
            if (ColumnIndex < 1 || ColumnIndex == ExtendedColumn || ColumnIndex > (this.TotalColumns - 1))
                return;

            lock (this) {
                using (Graphics g = CreateGraphics()) {
                    int width = 0, minWidth = 0;
                    // With a header row shown, the column never gets narrower than its caption
                    // plus 4 pixels.
                    if (ShowFixedRow) {
                        Size s = MeasureDefaultContents(g, this.ColumnSetup[ColumnIndex].DisplayName, this.Font, -1);
                        minWidth = s.Width + 4;
                    }
                    int maxWidth = 0;
                    // The limit is a fraction, not a percentage: 0.25 on a 400-pixel-wide grid
                    // caps the width at 100 pixels; 0 or anything above 1 means no cap.
                    if (MaxPercentOfTotalWidth > 0 && MaxPercentOfTotalWidth <= 1.0)
                        maxWidth = Convert.ToInt32(this.Width * MaxPercentOfTotalWidth);
                    int total = base.TotalRows;
                    if (this.allowAddNewRow)
                        total = total - 1;
                    // Grids with more than 10000 data rows sample only the first 500 rows unless
                    // SampleAllRows is set.
                    if (total > 10000 && !SampleAllRows)
                        total = 500;
                    for (int i = 0; i < total; i++) {
                        object o = this.GetCellDisplayValue(i, ColumnIndex, this.GetRowDataAt(i)[ColumnIndex]);
                        if (o is UIGroupInfo)
                            continue;
                        int ml = MeasureDefaultContents(g, o, this.Font, -1).Width + 4;
                        // Width grows only when a cell is wider than both the caption minimum and
                        // the widest cell so far. Example: caption 40+4 = 44, cells 30 and 60 wide
                        // give 34 and 64, so width is 64.
                        if (ml > minWidth && ml > width)
                            width = ml;
                        if (maxWidth > 0 && width > maxWidth) {
                            width = maxWidth;
                            break;
                        }
                    }
                    // ExtraPixels is added after the minimum, so the final width is the larger of
                    // caption width and content width, plus the padding.
                    this.SetColumnWidth(ColumnIndex, (width < minWidth ? minWidth : width) + ExtraPixels);
                }
            }
        }


        #endregion


        #region GridColumnEditor management code


        /// <summary>
        /// Any column from 0 to the last configured column may get an editor; adding a second
        /// editor for a column replaces the first without disposing it.
        /// </summary>
        public void AddEditor(int Column, GridColumnEditor Editor) {
            if (Column < 0 || Column > this.ColumnSetup.Count - 1)
                throw new Exception("Invalid column specified for editor.");
            this.editors[Column] = Editor;
        }


        /// <summary>
        /// Returns null for a column without an editor.
        /// </summary>
        public GridColumnEditor GetEditor(int Column) {
            if (this.editors.ContainsKey(Column))
                return this.editors[Column];
            else
                return null;
        }


        /// <summary>
        /// Any edit in progress is cancelled first, whichever column it is in; the removed editor
        /// is not disposed.
        /// </summary>
        public void RemoveEditor(int Column) {
            if (this.editors.ContainsKey(Column)) {
                if (this.IsEditing)
                    this.CancelEdit();
                this.editors.Remove(Column);
            }
        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsEditing {
            get {
                return this.currentEditor != null;
            }
        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GridColumnEditor CurrentEditor {
            get {
                return this.currentEditor;
            }
        }


        /// <summary>
        /// Moves focus back to the grid and processes pending messages with DoEvents while an
        /// editor is open; no grid state is changed here.
        /// </summary>
        public void CloseAndAcceptEdit() {
            if (this.currentEditor != null) {
                this.Focus();
                System.Windows.Forms.Application.DoEvents();
            }
        }


        /// <summary>
        /// Row is a UI row, so Row == TotalRows is the blank row. Any open edit is cancelled first.
        /// Button-style editors act at once (delete removes the row, push raises AfterEditCell);
        /// other editors are shown over the cell or whole row.
        /// </summary>
        public void BeginEdit(int Row, int Column) {
            this.CancelEdit();
            if (this.editors.ContainsKey(Column) && Row >= 0 && Row <= base.TotalRows) {
                bool editFullRow = false;
                // Subscribers may cancel, redirect the edit to another column, or ask for full-row
                // editing, so the editor is looked up again afterwards.
                if (!this.OnBeforeCellEdit(Row, ref Column, ref editFullRow))
                    return;
                if (!this.editors.ContainsKey(Column)) return;
                this.currentEditor = this.editors[Column];
                // The cell is scrolled into view before its rectangle is read, so the editor is
                // placed on the visible position.
                this.EnsureVisible(Row, Column);
                if (this.currentEditor == null)
                    this.currentEditor = this.editors[Column];
                // Full-row editing uses the whole row rectangle instead of the single cell.
                Rectangle rc = editFullRow ? this.GetDataRowRectOnScreen(Row, true) : this.GetCellRectOnScreen(Row, Column);
                // If on new row, reserve rectangle space
                if (this.allowAddNewRow && Row == base.TotalRows) {
                    // Repainting the blank row hides its prompt now that an editor is set.
                    Rectangle rcNewRow = this.GetDataRowRectOnScreen(Row, true);
                    if (!rcNewRow.IsEmpty)
                        base.Invalidate(rcNewRow);
                }
                // For editors that are button-style editors, we don't actually put up an editor
                // we just handle the click for them as far as initial begin edit is concerned
                else if (this.currentEditor is GridColumnDeleteButton) {
                    // Delete button: the editor is cleared and the data row at Row-1 is removed
                    // through RemoveRow, which also raises RowDeleted.
                    this.CancelEdit();
                    this.RemoveRow(Row - 1);
                    return;
                }
                else if (this.currentEditor is GridColumnPushButton) {
                    // Push button: nothing is shown; the click is reported as a finished edit via
                    // AfterEditCell.
                    this.CancelEdit();
                    this.OnAfterCellEdit(Row, Column);
                    return;
                }
                // The editor receives the grid and the UI row and column it edits.
                if (this.currentEditor != null)
                    this.currentEditor.ShowEditor(this, rc, Row, Column);
            }
        }


        /// <summary>
        /// Raises AfterEditCell with the UI row and column; subscriber exceptions are discarded.
        /// </summary>
        public virtual void OnAfterCellEdit(int Row, int Col) {
            if (this.AfterEditCell != null) {
                try {
                    this.AfterEditCell(this, Row, Col);
                }
                catch {
                }
            }
        }


        /// <summary>
        /// Public entry for editors to report a finished edit through the overridable
        /// OnAfterCellEdit.
        /// </summary>
        public void AfterCellEdit(int Row, int Column) {
            OnAfterCellEdit(Row, Column);
        }


        [Description("Raised after the user has successfully changed a cell value and the editor has closed.")]
        [Browsable(true)]
        public event AfterEditCellHandler AfterEditCell;


        /// <summary>
        /// Ends an edit without calling the editor's CancelEdit, returns focus to the grid and
        /// repaints the blank row so its prompt returns.
        /// </summary>
        public void FinishEdit() {
            this.currentEditor = null;
            this.Focus();
            if (this.allowAddNewRow) {
                Rectangle rcNewRow = this.GetDataRowRectOnScreen(base.TotalRows, true);
                if (!rcNewRow.IsEmpty)
                    base.Invalidate(rcNewRow);
            }
        }


        [Description("This event is raised when the grid is set to allow new rows to be added and the user has added a new row.  The row that was added is the current row (see CurrentRow property).")]
        [Browsable(true)]
        public event EventHandler NewRowAdded;


        [Description("This event is raised when the user has deleted a row.  Row deletion only occurs if the AllowDeleteWithKeyboard flag is true.")]
        [Browsable(true)]
        public event EventHandler RowDeleted;


        /// <summary>
        /// Tells the open editor to cancel, clears it and repaints the blank row; does nothing when
        /// no editor is open, so calling it freely is harmless.
        /// </summary>
        public void CancelEdit() {
            if (this.currentEditor != null) {
                this.currentEditor.CancelEdit();
                this.currentEditor = null;
                this.Focus();
                if (this.allowAddNewRow) {
                    Rectangle rcNewRow = this.GetDataRowRectOnScreen(base.TotalRows, true);
                    if (!rcNewRow.IsEmpty)
                        base.Invalidate(rcNewRow);
                }
            }
        }


        /// <summary>
        /// Unlike the other events, exceptions from the validator are not caught here and reach the
        /// caller, which is how a subscriber rejects a value.
        /// </summary>
        public object ValidateUserValue(int Row, int Column, object NewValue) {
            if (this.ValidateUserEditedValue != null)
                return this.ValidateUserEditedValue(this, Row, Column, NewValue);
            else
                return NewValue;
        }


        /// <summary>
        /// Text an editor starts with: the GetEditValue subscriber's result when there is one,
        /// including null; otherwise the value's ToString or an empty string. A subscriber
        /// exception falls back to the default.
        /// </summary>
        public string GetCellEditValue(int Row, int Column, object CellValue) {
            try {
                if (this.GetEditValue != null)
                    return this.GetEditValue(Row, Column, CellValue);
            }
            catch {
            }
            if (CellValue != null)
                return CellValue.ToString();
            else
                return "";
        }


        /// <summary>
        /// Chooses the value painted for a cell, in order: a non-null string from GetDisplayValue,
        /// then a non-null text from the column's editor, then for a null cell the row's column 0,
        /// otherwise the raw value. Row here is the zero-based data index.
        /// </summary>
        public object GetCellDisplayValue(int Row, int Column, object CellValue) {
            if (this.GetDisplayValue != null) {
                try {
                    string s = this.GetDisplayValue(Row, Column, CellValue);
                    if (s != null)
                        return s;
                }
                catch {
                }
            }
            if (this.editors.ContainsKey(Column)) {
                string s = editors[Column].GetDisplayValueOfEntry(CellValue);
                if (s != null)
                    return s;
            }
            // Null cells show column 0 of their row: a group header returns its UIGroupInfo
            // object, other rows its text. Example: a null cell in a row whose column 0 is "Alpha"
            // displays "Alpha".
            if (CellValue == null) {
                object row0 = this.GetRowDataAt(Row)[0];
                if (row0 is UIGroupInfo)
                    return row0;
                if (row0 != null)
                    return row0.ToString();
                return null;
            }
            return CellValue;
        }


        /// <summary>
        /// Shared by GetDisplayValue and GetEditValue; returning null from a display handler falls
        /// through to the default choice.
        /// </summary>
        public delegate string GetValueInfoHandler(int Row, int Column, object CellValue);


        [Description("This event is raised when the grid is attempting to draw the output of a cell that contains non-null data.")]
        [Browsable(true)]
        public event GetValueInfoHandler GetDisplayValue;


        public event GetValueInfoHandler GetEditValue;


        /// <summary>
        /// Row is a UI row. A group member in column 0 keeps its wrapper and only its CellValue
        /// changes. Editing the blank row so that it holds data adds a new blank row, selects the
        /// edited row and raises NewRowAdded.
        /// </summary>
        public override void ChangeCellValue(int Row, int Column, object Value) {
            object[] data = this.GetRowDataAt(Row - 1);
            object o = data[Column];
            if (Column == 0 && o is UIGroupedItem)
                o = ((UIGroupedItem)o).CellValue;
            // Both sides are object, so this is a reference comparison: an equal boxed value still
            // counts as a change and repaints the cell.
            if (o != Value) {
                if (Column == 0 && data[Column] is UIGroupedItem) {
                    ((UIGroupedItem)data[Column]).CellValue = Value;
                }
                else {
                    data[Column] = Value;
                }
                Rectangle rcChange = this.GetCellRectOnScreen(Row, Column);
                if (!rcChange.IsEmpty)
                    this.Invalidate(rcChange);
                // Example: with 3 data rows plus the blank row (TotalRows 4), typing into UI row 4
                // adds a fifth row and selects data index 3.
                if (this.allowAddNewRow && Row == base.TotalRows && this.NewRowHasData()) {
                    this.AddRow(new object[this.ColumnSetup.Count]);
                    this.CurrentRow = Row - 1;
                    if (this.NewRowAdded != null) {
                        try {
                            this.NewRowAdded(this, null);
                        }
                        catch {
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns false when a BeforeEditCell subscriber cancels; subscribers may also change
        /// Column. EditFullRow is never set here, so only overrides can request full-row editing.
        /// </summary>
        public virtual bool OnBeforeCellEdit(int Row, ref int Column, ref bool EditFullRow) {
            if (this.BeforeEditCell != null) {
                bool cancel = false;
                try {
                    this.BeforeEditCell(Row, ref Column, ref cancel);
                }
                catch {
                }
                if (cancel)
                    return false;
            }
            return true;
        }


        [Description("Raised before a cell edit operation is about to begin.  The editor on the column can have its values adjusted if desired or the operation can be canceled for various reasons.")]
        [Browsable(true)]
        public event BeforeEditCellHandler BeforeEditCell;


        /// <summary>
        /// A column without an editor is not editable; with one, OnCanEditCell decides. If that
        /// check throws, the cell is treated as editable.
        /// </summary>
        private bool IsCellEditable(int Row, int Column) {
            try {
                if (this.editors.ContainsKey(Column))
                    return this.OnCanEditCell(Row, Column);
                return false;
            }
            catch {
            }
            return true;
        }


        /// <summary>
        /// Resizing cancels any open edit, since the editor's rectangle was computed for the
        /// previous layout.
        /// </summary>
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            this.CancelEdit();
        }


        /// <summary>Used to validate a user edit value before the grid accepts it.</summary>
        /// <param name="Grid">The grid requesting validation.</param>
        /// <param name="Row">The row the user was editing.</param>
        /// <param name="Column">The column the user was editing.</param>
        /// <param name="NewValue">The new value the user put into the cell.</param>
        /// <returns>The value to use for the cell contents, return the NewValue parameter if that is acceptable.</returns>
        public delegate object ValidateUserEditedValueHandler(InfoGrid Grid, int Row, int Column, object NewValue);


        /// <summary>This event give subscribers a chance to check and adjust a user edited value before it's accepted into the grid.  Typically you could roll things back
        /// to an old value or present a dialog for the user to change validation parameters if the new value is invalid.  This event is only called if a cell editor is
        /// being used and does not get fired when the code itself changes data in the grid.</summary>
        [Description("This event is raised to let you verify or correct a value entered by a user.  Return the value you actually want in the cell or throw an exception to prevent the value from being accepted.")]
        [Browsable(true)]
        public event ValidateUserEditedValueHandler ValidateUserEditedValue;


        /// <summary>
        /// Column is passed by reference so a subscriber can redirect the edit; setting Cancel
        /// stops it before any editor is shown.
        /// </summary>
        public delegate void BeforeEditCellHandler(int Row, ref int Column, ref bool Cancel);


        public delegate void AfterEditCellHandler(InfoGrid Grid, int Row, int Column);
        #endregion
    }
}
