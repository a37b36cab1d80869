/*
 * Drop-down panel for an ObjectDropdown: a search bar on top filters the parent's ObjectInfo items
 * into a name-sorted, owner-drawn list below it. The parent calls BeforeDropDown before showing
 * the panel, to clear the filter, copy colours and rebuild the list, and AfterDropDown afterwards
 * to focus the search bar. Arrow and Return keys from the search bar, plus hovering and clicking
 * in the list, move the selection. SelectCurrentItem then writes the chosen name back to the
 * parent and hides the panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelleRa.DotNet.Controls
{
	public class ObjectPickerDropDown: Control
	{
		private System.ComponentModel.IContainer components;
		private ObjectDropdown parent;
		private ListBox lstObjects;
		private SearchBar searchObjectFilter;
		private Point lastMousePosition = new Point(0, 0);
		
		public ObjectPickerDropDown(ObjectDropdown Parent)
		{
			InitializeComponent();
			
			parent = Parent;
			
			// These settings override the designer's, replacing the item height of 15 with 22, and
			// let DrawItem paint every row itself.
			this.lstObjects.DrawMode = DrawMode.OwnerDrawFixed;
			this.lstObjects.IntegralHeight = false;
			this.lstObjects.ItemHeight = 22;
			this.lstObjects.DrawItem += this.lstObjects_DrawItem;
			
			this.searchObjectFilter.ProcessSearchCommandKey += this.searchObjectFilter_ProcessSearchCommandKey;
		}
		
		/// <summary>
		/// Returns true when the key was handled. With nothing selected (index -1), Down moves to
		/// index 0, while Up does nothing because it needs an index above 0.
		/// </summary>
		private bool searchObjectFilter_ProcessSearchCommandKey(Keys Key)
		{
			if (Key == Keys.Down && this.lstObjects.SelectedIndex < this.lstObjects.Items.Count - 1) {
				this.lstObjects.SelectedIndex++;
				return true;
			} else if (Key == Keys.Up && this.lstObjects.SelectedIndex > 0 && this.lstObjects.Items.Count > 0) {
				this.lstObjects.SelectedIndex--;
				return true;
			} else if (Key == Keys.Return) {
				this.SelectCurrentItem();
				return true;
			}
			return false;
		}
		
		private void lstObjects_DrawItem(object sender, DrawItemEventArgs e)
		{
			try {
				if (e.Index >= 0) {
					Size sz = e.Bounds.Size;
					// Each row is painted into an off-screen bitmap at origin 0,0, then copied
					// onto e.Bounds with a single DrawImage call.
					using (Bitmap DrawingCache = new Bitmap(sz.Width, e.Bounds.Height)) {
						using (Graphics g = Graphics.FromImage(DrawingCache)) {
							Rectangle rect = new Rectangle(0, 0, e.Bounds.Width, e.Bounds.Height);
							g.FillRectangle(GraphicCache.GetBrush(this.parent.BackColor), rect);
							
							Rectangle objrect = rect;
							// Shrinks the rectangle by one pixel on each side, so a 158x22 row
							// draws its object in 156x20 at (1,1).
							objrect.Inflate(-1, -1);
							
							ObjectDropdown.DrawObject(g, objrect, (TelleRa.DotNet.Database.ObjectInfo)this.lstObjects.Items[e.Index], this.parent.Font, this.parent.UsePluralName, this.parent.BackColor, this.parent.ForeColor, parent.UsesDesktopStyling);
							
							// The highlight is filled after the object is drawn, so it overlays
							// the row rather than being painted over.
							if ((e.State & DrawItemState.Selected) == DrawItemState.Selected) {
								g.FillRectangle(TelleRa.DotNet.UserInterface.UI.TransparentHighlight, rect);
							}
						}
						
						e.Graphics.DrawImage(DrawingCache, e.Bounds);
					}
				}
			} catch {
			}
		}
		
		public void BeforeDropDown()
		{
			// Clearing the filter here means RefreshObjects lists every ObjectInfo of the parent
			// and selects the first one.
			this.searchObjectFilter.Text = "";
			this.searchObjectFilter.BackColor = this.parent.BackColor;
			this.searchObjectFilter.ForeColor = this.parent.ForeColor;
			if (this.parent.UsesDesktopStyling) {
				Color HighlightColor = TelleRa.DotNet.UserInterface.DesktopUI.Current.TextEditBackColor;
				// The edit background is derived from the theme's text-edit colour, passed through
				// AdjustColorBrightness with 0.25.
				Color BackgroundColor = TelleRa.DotNet.UserInterface.UI.AdjustColorBrightness(HighlightColor, 0.25);
				this.searchObjectFilter.EditBackColor = BackgroundColor;
				this.searchObjectFilter.ForeColor = TelleRa.DotNet.UserInterface.DesktopUI.Current.TextEditForeColor;
				this.searchObjectFilter.BorderColor = TelleRa.DotNet.UserInterface.DesktopUI.Current.TextEditBorderColor;
			}
			this.BackColor = this.parent.BackColor;
			this.lstObjects.BackColor = this.parent.BackColor;
			this.RefreshObjects();
		}
		
		public void AfterDropDown()
		{
			this.searchObjectFilter.Focus();
		}
		
		private void lstObjects_MouseUp(object sender, MouseEventArgs e)
		{
			// Only selects when the release point lies inside the selected item's rectangle;
			// because hovering already sets the selection, this is normally the item under the
			// cursor.
			if (this.lstObjects.SelectedIndex >= 0 && this.lstObjects.GetItemRectangle(this.lstObjects.SelectedIndex).Contains(e.Location))
				this.SelectCurrentItem();
		}
		
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// One notch up gives Delta 120, so delta is -1 and the list scrolls up one row.
			// Partial deltas below 120 become 0, and a move that would leave the item range is
			// skipped rather than clamped.
			int delta = -1 * (e.Delta / 120);
			if (this.lstObjects.TopIndex + delta >= 0 && this.lstObjects.TopIndex + delta < this.lstObjects.Items.Count) {
				this.lstObjects.TopIndex += delta;
			}
		}
		
		private void lstObjects_MouseMove(object sender, MouseEventArgs e)
		{
			// Repeated events at the same point return early, so they do not reselect the hovered
			// item and a keyboard selection stays in place.
			if (e.Location == this.lastMousePosition) { return; }
			
			int x = this.lstObjects.IndexFromPoint(e.Location);
			if (x > -1) {
				this.lstObjects.SelectedIndex = x;
			}
			this.lastMousePosition = new Point(e.X, e.Y);
		}
		
		internal void SelectCurrentItem()
		{
			object selectedObject = this.lstObjects.SelectedItem;
			// Does nothing unless the selected item is an ObjectInfo; any exception thrown while
			// updating the parent is swallowed.
			if (selectedObject is TelleRa.DotNet.Database.ObjectInfo) {
				try {
					this.parent.ObjectName = ((TelleRa.DotNet.Database.ObjectInfo)selectedObject).ObjectName;
					this.parent.HideDropDown();
					this.parent.Focus();
				} catch {
				}
			}
		}
		
		public string ObjectName
		{
			get {
				if (this.lstObjects.SelectedItem is TelleRa.DotNet.Database.ObjectInfo)
					return ((TelleRa.DotNet.Database.ObjectInfo)this.lstObjects.SelectedItem).ObjectName;
				
				return null;
			}
			set {
				// Selects the first item whose name matches exactly; if no item matches, the
				// selection is cleared.
				foreach (object o in this.lstObjects.Items)
				{
					if (o is TelleRa.DotNet.Database.ObjectInfo && ((TelleRa.DotNet.Database.ObjectInfo)o).ObjectName == value) {
						this.lstObjects.SelectedItem = o;
						return;
					}
				}
				
				this.lstObjects.SelectedIndex = -1;
			}
		}
		
		private void RefreshObjects()
		{
			this.lstObjects.BeginUpdate();
			this.lstObjects.Items.Clear();
			
			ComboBox.ObjectCollection cacheItems = this.parent.Items;
			string dataFilter = this.searchObjectFilter.Text;
			
			List<TelleRa.DotNet.Database.ObjectInfo> objectItems = new List<TelleRa.DotNet.Database.ObjectInfo>();
			List<string> objectNames = new List<string>();
			foreach (object o in cacheItems) {
				if (o is TelleRa.DotNet.Database.ObjectInfo) {
					// Matching is a case-insensitive substring test in the current culture, and an
					// empty filter keeps every item.
					if (dataFilter.Length == 0 || ((TelleRa.DotNet.Database.ObjectInfo)o).ObjectName.IndexOf(dataFilter, StringComparison.CurrentCultureIgnoreCase) >= 0) {
						objectNames.Add((string)((TelleRa.DotNet.Database.ObjectInfo)o).ObjectName);
						objectItems.Add((TelleRa.DotNet.Database.ObjectInfo)o);
					}
				}
			}
			
			string[] sortKeys = objectNames.ToArray();
			TelleRa.DotNet.Database.ObjectInfo[] sortItems = objectItems.ToArray();
			
			// Sorts the items in step with their names using the default string comparer, so names
			// "b","a" put the items in a, b order.
			Array.Sort<string, TelleRa.DotNet.Database.ObjectInfo>(sortKeys, sortItems);
			
			this.lstObjects.Items.AddRange(sortItems);
			// Keeps the ListBox from re-sorting, so the order from Array.Sort stays as it is.
			this.lstObjects.Sorted = false;
			if (this.lstObjects.Items.Count > 0) {
				this.lstObjects.SelectedIndex = 0;
			}
			this.lstObjects.EndUpdate();
		}
		
		private void searchObjectFilter_PerformSearch(string SearchText)
		{
			// Only rebuilds while the panel is shown; BeforeDropDown rebuilds the list on each
			// opening anyway.
			if (this.Visible) {
				this.RefreshObjects();
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			this.lstObjects = new ListBox();
			this.searchObjectFilter = new SearchBar();
			this.SuspendLayout();
			// 
			// lstObjects
			// 
			this.lstObjects.BorderStyle = BorderStyle.None;
			this.lstObjects.Dock = DockStyle.Fill;
			this.lstObjects.FormattingEnabled = true;
			this.lstObjects.IntegralHeight = false;
			this.lstObjects.ItemHeight = 15;
			this.lstObjects.Location = new System.Drawing.Point(0, 22);
			this.lstObjects.Name = "lstObjects";
			this.lstObjects.Size = new System.Drawing.Size(158, 330);
			this.lstObjects.TabIndex = 1;
			this.lstObjects.MouseMove += this.lstObjects_MouseMove;
			this.lstObjects.MouseUp += this.lstObjects_MouseUp;
			// 
			// searchObjectFilter
			// 
			this.searchObjectFilter.BackColor = System.Drawing.Color.Transparent;
			this.searchObjectFilter.Dock = DockStyle.Top;
			this.searchObjectFilter.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.searchObjectFilter.Location = new System.Drawing.Point(0, 0);
			this.searchObjectFilter.Name = "searchObjectFilter";
			this.searchObjectFilter.Size = new System.Drawing.Size(158, 22);
			this.searchObjectFilter.TabIndex = 2;
			this.searchObjectFilter.PerformSearch += this.searchObjectFilter_PerformSearch;
			// 
			// ObjectPickerDropDown
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.lstObjects);
			this.Controls.Add(this.searchObjectFilter);
			this.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.Name = "ObjectPickerDropDown";
			this.Size = new System.Drawing.Size(158, 352);
			this.ResumeLayout(false);
		}
	}
}
