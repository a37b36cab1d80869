using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel.Design;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// Provides toolbox services backed by a list box.
	/// </summary>
	public class ToolboxService : IToolboxService, IDisposable {
		/// <summary>
		/// Create a toolbox
		/// </summary>
		/// <param name="ParentDesignPanel">The main window</param>
		/// <param name="StartingToolbox">The active toolbox window</param>
		public ToolboxService(Control ParentDesignPanel, ListBox StartingToolbox) {
			parent = ParentDesignPanel;
			current = StartingToolbox;
		}

		private Control parent;
		/// <summary>
		/// Get or set the active toolbox window
		/// </summary>
		public ListBox CurrentToolbox {
			get { return current; }
			set { current = value; }
		}
		private ListBox current;

		#region IToolboxService Members

		/// <summary>
		/// Not supported
		/// </summary>
		/// <param name="toolboxItem"></param>
		/// <param name="category"></param>
		public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host) {
		}

		void IToolboxService.AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host) {
		}

		/// <summary>
		/// Not supported
		/// </summary>
		public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host) {
			return null;
		}

		ToolboxItem IToolboxService.DeserializeToolboxItem(object serializedObject) {
			return null;
		}

		/// <summary>
		/// Not supported
		/// </summary>
		public object SerializeToolboxItem(ToolboxItem toolboxItem) {
			return null;
		}

		/// <summary>
		/// Remove the given control from the current toolbox list
		/// </summary>
		/// <param name="toolboxItem"></param>
		/// <param name="category"></param>
		public void RemoveToolboxItem(ToolboxItem toolboxItem, string category) {
			// Items are added to and removed from whichever list box is current at the time, so
			// switching CurrentToolbox changes where later calls act.
			current.Items.Remove(toolboxItem);
		}

		void IToolboxService.RemoveToolboxItem(ToolboxItem toolboxItem) {
			current.Items.Remove(toolboxItem);
		}

		/// <summary>
		/// Sets the cursor of the parent to reflect the current toolbox selection.
		/// </summary>
		public bool SetCursor() {
			// Any failure, such as a disposed or cleared list box, falls back to the default
			// cursor; the method always reports that it handled the cursor.
			try {
				if (current.SelectedItem == null)
					parent.Cursor = Cursors.Default;
				else
					parent.Cursor = Cursors.Cross;
			}
			catch {
				parent.Cursor = Cursors.Default;
			}
			return true;
		}

		/// <summary>
		/// Add an item to the current toolbox list
		/// </summary>
		/// <param name="toolboxItem"></param>
		public void AddToolboxItem(ToolboxItem toolboxItem, string category) {
			current.Items.Add(toolboxItem);
		}

		void IToolboxService.AddToolboxItem(ToolboxItem toolboxItem) {
			current.Items.Add(toolboxItem);
		}

		/// <summary>
		/// Not supported
		/// </summary>
		public void AddCreator(System.Drawing.Design.ToolboxItemCreatorCallback creator, string format, System.ComponentModel.Design.IDesignerHost host) {
		}

		void IToolboxService.AddCreator(System.Drawing.Design.ToolboxItemCreatorCallback creator, string format) {
		}

		/// <summary>
		/// Not supported
		/// </summary>
		public void RemoveCreator(string format, System.ComponentModel.Design.IDesignerHost host) {
		}

		void IToolboxService.RemoveCreator(string format) {
		}

		/// <summary>
		/// Returns all toolbox items in the current toolbox list
		/// </summary>
		/// <param name="category"></param>
		public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host) {
			// Categories and hosts are ignored; every overload returns the whole current list.
			return (this as IToolboxService).GetToolboxItems();
		}

		/// <summary>
		/// Returns all toolbox items in the current toolbox list
		/// </summary>
		/// <param name="category"></param>
		ToolboxItemCollection IToolboxService.GetToolboxItems(string category) {
			return (this as IToolboxService).GetToolboxItems();
		}

		ToolboxItemCollection IToolboxService.GetToolboxItems(System.ComponentModel.Design.IDesignerHost host) {
			return (this as IToolboxService).GetToolboxItems();
		}

		ToolboxItemCollection IToolboxService.GetToolboxItems() {
			// The result is a snapshot; later changes to the list box do not alter the returned
			// collection, and an empty list yields an empty collection.
			ToolboxItem[] tbis = new ToolboxItem[current.Items.Count];
			current.Items.CopyTo(tbis, 0);
			return new ToolboxItemCollection(tbis);
		}

		/// <summary>
		/// Not supported
		/// </summary>
		public CategoryNameCollection CategoryNames {
			get { return null; }
		}

		/// <summary>
		/// Gets the ToolboxItem that is currently selected, or null if no ToolboxItem is currently selected in the current selected tooolbox tab.
		/// </summary>
		/// <returns>Gets the ToolboxItem that is currently selected, or null if no ToolboxItem is currently selected in the current selected tooolbox tab.</returns>
		public ToolboxItem GetSelectedToolboxItem(IDesignerHost host) {
			return (this as IToolboxService).GetSelectedToolboxItem();
		}

		ToolboxItem IToolboxService.GetSelectedToolboxItem() {
			try {
				if (current.SelectedItems.Count == 0)
					return null;
				// Entries that are not ToolboxItem objects come back as null, as if nothing were
				// selected.
				return current.SelectedItems[0] as ToolboxItem;
			}
			catch {
			}

			return null;
		}

		/// <summary>
		/// Sets the selected toolbox item.
		/// </summary>
		/// <param name="toolboxItem">The toolbox item.</param>
		public void SetSelectedToolboxItem(ToolboxItem toolboxItem) {
			current.SelectedItem = toolboxItem;
		}

		/// <summary>
		/// Refreshes this instance.
		/// </summary>
		public void Refresh() {
		}

		/// <summary>
		/// Not supported
		/// </summary>
		public bool IsSupported(object serializedObject, System.Collections.ICollection filterAttributes) {
			return false;
		}

		bool IToolboxService.IsSupported(object serializedObject, IDesignerHost host) {
			return false;
		}

		/// <summary>
		/// Selected toolbox item used.
		/// </summary>
		public void SelectedToolboxItemUsed() {
			try {
				// Clearing the index ends the current placement, so the next click on the design
				// surface falls back to a pointer instead of creating another control.
				current.SelectedIndex = -1;
				// The second check only acts when a multi-selection list still reports a selected
				// index after the reset.
				if (current.SelectedIndex != -1)
					current.SetSelected(current.SelectedIndex, false);
			}
			catch {
			}
		}

		/// <summary>
		/// Not supported
		/// </summary>
		public bool IsToolboxItem(object serializedObject, IDesignerHost host) {
			return false;
		}

		bool IToolboxService.IsToolboxItem(object serializedObject) {
			return false;
		}

		/// <summary>
		/// Not supported
		/// </summary>
		public string SelectedCategory {
			get {
				return null;
			}
			set {
			}
		}

		#endregion

		/// <summary>
		/// Dispose this object
		/// </summary>
		public void Dispose() {
			// After disposal every member that touches the list box or parent will throw, so the
			// designer must stop using this service first.
			parent = null;
			current = null;
		}
	}
}
