using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using TelleRa.DotNet;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// Supports the display and editing of child data of type T in Grid
	/// controls.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class GridComboColumnEditor<T> : GridColumnEditor
	{
		//
		//  variables
		//
		/// <summary>
		/// The actual component that's responsible for editing combo values.
		/// </summary>
		private GridComboColumnContent<T> content;

		/// <summary>
		/// Host for the combo box content
		/// </summary>
		private ToolStripControlHost host;

		/// <summary>
		/// Container for the tool strip content.
		/// </summary>
		private ToolStripDropDown dropDown = new ToolStripDropDown();

		/// <summary>
		/// The size of the drop down button that is shown in the upper-right corner.
		/// </summary>
		private int editButtonWidth;

		/// <summary>
		/// Stores whether or not this text box should display itself in the Apple style or in
		/// the appropriate style of the host desktop.
		/// </summary>
		private bool useDesktopStyling;

		//
		//  constructors
		//
		/// <summary>
		/// Creates a new instance of the column editor that allows for custom values to be entered.
		/// </summary>
		public GridComboColumnEditor(bool AllowCustomValues, List<ListEntry<T>> Values, bool UseDesktopStyling)
		{
			// The drop-down button width scales with the current DPI, so at 96 DPI it is
			// Convert.ToInt32(16.8), which rounds to 17 pixels.
			this.editButtonWidth = Convert.ToInt32(UI.CurrentDPI.Width * .175);
			this.useDesktopStyling = UseDesktopStyling;

			// The content, host and drop-down are built once and reused for every cell; ShowEditor
			// only resizes and refills them.
			content						= new GridComboColumnContent<T>(this);
			this.host					= new ToolStripControlHost(content);
			this.host.Margin			= System.Windows.Forms.Padding.Empty;
			this.host.Padding			= System.Windows.Forms.Padding.Empty;
			this.dropDown.Margin		= Padding.Empty;
			this.dropDown.Padding		= Padding.Empty;
			this.dropDown.Items.Add(this.host);
			// Closing is the single point where a typed custom value gets committed, so any way of
			// dismissing the drop-down either accepts the text or cancels.
			this.dropDown.Closing += new ToolStripDropDownClosingEventHandler(dropDown_Closing);
			this.content.AllowCustomValues = AllowCustomValues;
			content.ChangeValues(Values);
		}
		
		/// <summary>
		/// Changes the display values of this column editor.
		/// </summary>
		public void ChangeValues(List<ListEntry<T>> Values)
		{
			// Any edit in progress is cancelled before the entries are replaced, so the open list
			// never shows entries that differ from the value being edited.
			CancelEdit();
			content.ChangeValues(Values);
		}

		/// <summary>
		/// Gets the number of entries in this combo box.
		/// </summary>
		public int Count
		{
			get { return content.Count; }
		}

		/// <summary>
		/// Gets or sets whether the editor should create itself in a way that
		/// fits the host desktop or if it should look like generic Apple components.
		/// Note that this property takes effect immediately and does not wait
		/// for the editor to be displayed again.
		/// </summary>
		public override bool UseDesktopStyling
		{
			get	{	return this.useDesktopStyling;	}
			set	{	this.useDesktopStyling = value; }
		}

		/// <summary>
		/// Gets the actual list entry at the given index.
		/// </summary>
		public ListEntry<T> GetItemAt(int Index)
		{	return content.GetItemAt(Index); }

		/// <summary>
		/// Called when the drop down closes. If the user clicked to open this editor,
		/// this event gets fired off immediately. If the editor is opened by selecting
		/// the row and hitting Return, this event is fired only when they make a selection.
		/// </summary>
		private void dropDown_Closing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			// CurrentGrid is checked because AcceptValue and CancelEdit close the drop-down again,
			// which raises Closing a second time after the edit has already ended; that Closing
			// does nothing, as under Mono each Close inside Closing raises Closing once more.
			if (this.CurrentGrid != null && this.content.CustomValueChanged)
				AcceptValue(this.content.textBox.Text);
			else if (this.CurrentGrid != null)
				CancelEdit();
		}

		/// <summary>
		/// Makes the editor visible, displays it with the given bounds and assigns it to the given cell (by row and column index).
		/// </summary>
		public override void ShowEditor(IEditableGrid ParentGrid, Rectangle CellBounds, int Row, int Column)
		{
			this.Font = ((Control)ParentGrid).Font;
			this.Bounds		= CellBounds;
			// The content is sized to the cell width minus the button, so the drop-down lines up
			// with the text area of the cell.
			Rectangle r		= new Rectangle(CellBounds.Left, CellBounds.Top, CellBounds.Width - (this.editButtonWidth), CellBounds.Height);
			this.content.SetupForShow((InfoGrid)ParentGrid, r);

			base.ShowEditor(ParentGrid, CellBounds, Row, Column);
			
			// Row is treated as one-based here, while GetRowDataAt takes a zero-based index.
			content.SetCurrentValue(((InfoGrid)ParentGrid).GetRowDataAt(Row - 1)[Column]);
			// The drop-down is placed so that its right edge meets the left edge of the button,
			// starting from the editor's top edge.
			this.dropDown.Show(this, new Point(this.Width - this.editButtonWidth - content.Width, 0));
			// Focus goes to the text box only when typing is allowed; otherwise the list gets
			// focus so that arrow keys and Return pick an entry.
			if (content.AllowCustomValues)
			{
				content.textBox.Focus();
				content.textBox.SelectAll();
			}
			else
				content.listBox.Focus();
		}

		/// <summary>
		/// Raises the System.Windows.Forms.Control.Paint event.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle r		= this.ClientRectangle;
			// This rectangle must stay the same as the hit test in OnMouseUp, or the painted
			// button and the clickable area will drift apart.
			Rectangle draw	= new Rectangle(r.Width - this.editButtonWidth, 0, this.editButtonWidth, this.ClientRectangle.Height);

			UI.DrawSystemComboBoxButton(e.Graphics, draw, true, this.useDesktopStyling);
		}

		/// <summary>
		/// Updates the source InfoGrid if necessary and terminates the visible editor.
		/// </summary>
		public override bool AcceptValue(object NewValue)
		{
			bool accepted = base.AcceptValue(NewValue);
			// The drop-down is closed only when the base class accepted the value, so a rejected
			// value leaves the list open for another try.
			if (accepted) this.dropDown.Close();
			return accepted;
		}

		/// <summary>
		/// Cancels the editing operation.
		/// </summary>
		public override void CancelEdit()
		{
			base.CancelEdit();
			this.dropDown.Close();
		}

		/// <summary>
		/// Returns the display value for the entry with the given value.
		/// </summary>
		public override string GetDisplayValueOfEntry(object CellValue)
		{	return content.GetDisplayValueOfEntry(CellValue);	}

		/// <summary>
		/// Handles the OnMouseUp event in case the user clicks on the drop-down button.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			Rectangle r		= this.ClientRectangle;
			Rectangle draw	= new Rectangle(r.Width - this.editButtonWidth, 0, this.editButtonWidth, this.ClientRectangle.Height);

			// A click on the drop-down button while the editor is open closes it without saving,
			// the same as Escape.
			if (draw.Contains(e.Location))
				this.CancelEdit();
		}


		/// <summary>
		/// Releases all resources used by this control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The content reference is the guard against a second Dispose, since all three fields
			// are set to null together.
			if (this.content != null)
			{
				this.content.Dispose();
				this.dropDown.Dispose();
				this.host.Dispose();
			}
			this.content = null;
			this.dropDown = null;
			this.host = null;

			base.Dispose(disposing);
		}
	}
}
