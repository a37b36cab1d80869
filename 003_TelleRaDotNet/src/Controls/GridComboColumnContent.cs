using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using TelleRa.DotNet;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// UI component for the combo grid column editor.
	/// </summary>
	internal class GridComboColumnContent<T> : Control
	{
		//
		//  variables
		//
		internal Panel panel;
		internal MFTextBox textBox;
		internal ListBox listBox;
		private bool allowCustomValues;
		/// <summary>
		/// This holds the text box contents from when editing began; CustomValueChanged compares
		/// against it.
		/// </summary>
		private string originalTextValue;
		private GridComboColumnEditor<T> parent;


		//
		//  constructors
		//
		internal GridComboColumnContent(GridComboColumnEditor<T> Parent)
		{
			parent					= Parent;
			this.panel					= new Panel();
			this.panel.Dock				= DockStyle.Top;
			this.panel.AutoSize			= false;
			this.panel.Paint += new PaintEventHandler(panel_Paint);
			this.panel.Click += new EventHandler(panel_Click);

			this.Controls.Add(this.panel);

			this.textBox					= new MFTextBox();
			this.panel.Controls.Add(this.textBox);
			this.textBox.Visible			= true;
			this.textBox.SystemBorder		= false;
			this.textBox.GotFocus += new EventHandler(textBox_GotFocus);
			this.textBox.LostFocus += new EventHandler(textBox_LostFocus);

			this.listBox				= new ListBox();
			this.listBox.Dock			= DockStyle.Fill;
			this.listBox.IntegralHeight = false;
			this.listBox.BorderStyle	= BorderStyle.FixedSingle;
			this.Controls.Add(this.listBox);
			this.listBox.BringToFront();
			this.listBox.MouseMove += new MouseEventHandler(listBox_MouseMove);
			this.listBox.MouseUp += new MouseEventHandler(listBox_MouseUp);
		}

		public void SetupForShow(InfoGrid ParentGrid, Rectangle CellBounds)
		{
			this.Font = ParentGrid.Font;
			this.BackColor = ParentGrid.BackColor;
			this.ForeColor = ParentGrid.ForeColor;

			this.textBox.BackColor	= ParentGrid.BackColor;
			this.textBox.ForeColor	= ParentGrid.ForeColor;
			this.textBox.BorderColor= ParentGrid.GridLineColor;
			this.listBox.BackColor	= ParentGrid.BackColor;
			this.listBox.ForeColor	= ParentGrid.ForeColor;

			int w					= CellBounds.Width;
			int buttonWidth			= w;
			// At least 24 pixels wide, so a very narrow cell still gives a usable list. The text
			// box keeps the original cell width in buttonWidth.
			if (w < 24) w			= 24;
			this.Width				= w;
			this.textBox.Bounds		= new Rectangle(this.panel.Width - buttonWidth, 0, buttonWidth, this.textBox.Height);
			this.panel.Height		= this.textBox.Height;

			// maximum height is 240
			int height				= 240;
			// The list height is the entry count times the font line height. For example, 5
			// entries at 15 px gives 75; the value is capped at 240, so 20 entries still give only
			// 240. With no entries the height is 0.
			height					= Convert.ToInt32(listBox.Items.Count * this.Font.GetHeight());
			if (height > 240)
				height				= 240;

			this.Size				= new Size(w, this.panel.Height + height);
			if (this.allowCustomValues)
				this.textBox.SelectAll();
		}

		/// <summary>
		/// Fires when the text box has lost focus.
		/// </summary>
		private void textBox_LostFocus(object sender, EventArgs e)
		{
			// When focus leaves, a typed raw value that matches an entry is swapped for that
			// entry's display name. Entries whose value is null or whose text is empty are
			// skipped.
			if (this.allowCustomValues)
			{
				foreach (var item in listBox.Items)
				{
					var entry		= (ListEntry<T>)item;
					if (entry.Value != null && entry.Value.ToString().Length > 0)
						if (entry.Value.ToString() == this.textBox.Text)
						{
							this.textBox.Text = entry.DisplayName;
							break;
						}
				}
			}
		}

		/// <summary>
		/// Fires when the text box gets focus.
		/// </summary>
		private void textBox_GotFocus(object sender, EventArgs e)
		{
			// When focus arrives, the process runs the other way: a display name is swapped back
			// for the editable value.
			if (this.allowCustomValues)
			{
				foreach (var item in listBox.Items)
				{
					var entry		= (ListEntry<T>)item;
					if (entry.DisplayName == this.textBox.Text)
					{
						this.textBox.Text = parent.GetEditValue(entry.Value);
						this.textBox.Select(0, this.textBox.Text.Length);
						this.textBox.SelectAll();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Handles the mouse up event of the List Box.
		/// </summary>
		private void listBox_MouseUp(object sender, MouseEventArgs e)
		{
			// IndexFromPoint returns a negative value below the last item, so a click on empty
			// list space does nothing.
			int i = listBox.IndexFromPoint(e.Location);
			if (i >= 0)
				parent.AcceptValue(((ListEntry<T>)listBox.Items[i]).Value);
		}

		/// <summary>
		/// Handles the Click event of the panel in this control. If the user clicks the panel,
		/// we should cancel whatever we're doing.
		/// </summary>
		private void panel_Click(object sender, EventArgs e)
		{	parent.CancelEdit(); }

		/// <summary>
		/// Brings the selection up to whichever item the mouse is over.
		/// </summary>
		private void listBox_MouseMove(object sender, MouseEventArgs e)
		{	this.listBox.SelectedIndex = this.listBox.IndexFromPoint(e.Location); }

		/// <summary>
		/// In the panel we just draw the underlying parent grid. This gets us the effect
		/// of having the text box within a drop-down.
		/// </summary>
		private void panel_Paint(object sender, PaintEventArgs e)
		{
			// The cell area behind the panel is found in the coordinates of the grid, which is the
			// editor's parent, and the grid paints itself into it. This makes the text box look as
			// if it sits in the cell.
			var r				= this.parent.Parent.RectangleToClient(this.panel.RectangleToScreen(this.panel.ClientRectangle));
			e.Graphics.TranslateTransform(-r.X, -r.Y);
			try
			{
				using (var ce	= new PaintEventArgs(e.Graphics, r))
				{
					ce.Graphics.SetClip(r);
					InvokePaintBackground(this.parent.Parent, ce);
					InvokePaint(this.parent.Parent, ce);
				}
			}
			finally
			{	e.Graphics.TranslateTransform(r.X, r.Y);}
		}



		/// <summary>
		/// Processes a dialog box key.
		/// </summary>
		protected override bool ProcessKeyPreview(ref Message m)
		{
			// The message codes are key-down, key-up and system key-down.
			if (m.Msg == 0x100 || m.Msg == 0x101 || m.Msg == 0x104)
            {
                KeyEventArgs e	= new KeyEventArgs(((Keys)m.WParam.ToInt32()) | ModifierKeys);
                
				if (e.KeyCode == Keys.Escape)
				{
					parent.CancelEdit();
					return true;
				}
            }
			return base.ProcessKeyPreview(ref m);
		}

		/// <summary>
		/// Processes a command key.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (this.textBox.Focused)
			{
				if (this.allowCustomValues)
					if (keyData == Keys.Tab || keyData == Keys.Return)
					{
						parent.AcceptValue(this.textBox.Text);
						return true;
					}
			}
			else if (this.listBox.Focused)
			{
				if (keyData == Keys.Return && this.listBox.SelectedItem != null)
				{
					parent.AcceptValue(((ListEntry<T>)this.listBox.SelectedItem).Value);
					return true;
				}
			}
			
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Handles the MouseWheel event of the parent control.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// Each standard wheel notch of 120 moves the list by one row; scrolling up gives a
			// positive delta and moves the top index back. Deltas below 120 round to 0.
			int direction	= -1 * (e.Delta / 120);
			if (this.listBox.TopIndex + direction >= 0 && this.listBox.TopIndex + direction < this.listBox.Items.Count)
				this.listBox.TopIndex += direction;
		}

		/// <summary>
		/// Replaces the current value entries with the one given.
		/// Makes sure it is unselected.
		/// </summary>
		public void ChangeValues(List<ListEntry<T>> Values)
		{
			// Exceptions from AddRange are swallowed, so a failing list leaves the box empty or
			// partly filled. EndUpdate still runs in every case.
			try
			{
				this.listBox.BeginUpdate();
				this.listBox.Items.Clear();

				if (Values != null)
					this.listBox.Items.AddRange(Values.ToArray());
			}
			catch {}
			finally
			{	this.listBox.EndUpdate(); }
		}

		/// <summary>
		/// The number of records in this combo box.
		/// </summary>
		public int Count
		{
			get { return this.listBox.Items.Count; }
		}

		/// <summary>
		/// Gets the entry in this combo box at the designated index.
		/// </summary>
		public ListEntry<T> GetItemAt(int Index)
		{	return (ListEntry<T>)this.listBox.Items[Index]; }
		
		/// <summary>
		/// Gets or sets whether custom values are allow in this column.
		/// </summary>
		public bool AllowCustomValues
		{
			get
			{	return this.allowCustomValues;	}
			set
			{
				this.allowCustomValues		= value;
				this.textBox.ReadOnly		= !this.allowCustomValues;
			}
		}

		/// <summary>
		/// Gets the display value of the entry with the given value.
		/// </summary>
		public string GetDisplayValueOfEntry(object CellValue)
		{
			// A null cell value never matches, so the result is null; the same holds when no entry
			// has an equal value.
			if (CellValue != null)
				foreach (var item in this.listBox.Items)
				{
					var entry = (ListEntry<T>)item;
					if (CellValue.Equals(entry.Value))
						return entry.DisplayName;
				}
			return null;
		}

		/// <summary>
		/// Sets the current value of the control content, which is the equivalent
		/// of knowing which row the user selected to edit.
		/// </summary>
		public void SetCurrentValue(object Value)
		{
			// Clearing the selection first means the row stays unselected when no entry matches.
			this.listBox.SelectedIndex = -1;			
			for (int i = 0; i < this.listBox.Items.Count; i++)
			{
				var listEntry		= (ListEntry<T>)this.listBox.Items[i];
				var comparisonValue	= listEntry.Value;
				// Null matches only an entry whose value is also null; any other value is compared
				// with Equals.
				if ((Value != null && Value.Equals(comparisonValue)) ||
					(Value == null && comparisonValue == null))
				{
					this.listBox.SelectedIndex = i;
					break;
				}
			}

			if (this.allowCustomValues)
			{
				// because we clicked a specific entry, get the value from the entry itself instead of the text box
				if (this.listBox.SelectedIndex == -1)
					this.textBox.Text = parent.GetEditValue(Value);
				else
					this.textBox.Text = parent.GetEditValue(((ListEntry<T>)this.listBox.SelectedItem).Value);
				// The baseline is taken after the text is filled in, so opening the editor by
				// itself never counts as a change.
				this.originalTextValue = this.textBox.Text;
			}
			else
			{
				if (this.listBox.SelectedIndex == -1)
					this.textBox.Text = parent.GetEditDisplayValue(Value);
				else
					this.textBox.Text = ((ListEntry<T>)this.listBox.SelectedItem).DisplayName;
			}
		}

		/// <summary>
		/// Returns whether or not the custom value in the text box has changed from
		/// what was originally there.
		/// </summary>
		public bool CustomValueChanged
		{
			get
			{	return this.allowCustomValues && this.originalTextValue != this.textBox.Text;	}
		}

		/// <summary>
		/// Releases all resources consumed by this component
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The parent reference is dropped first, which breaks the link back to the editor
			// before the child controls go away.
			this.parent = null;

			if (this.panel != null)
			{
				this.panel.Dispose();
				this.textBox.Dispose();
				this.listBox.Dispose();
			}
			this.panel = null;
			this.textBox = null;
			this.listBox = null;
			base.Dispose(disposing);
		}

	}

}
