using System;
using System.Drawing;
using System.Windows.Forms;

using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// Supports the display and editing of TEXT data in Grid
	/// controls in a text box box.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class GridTextColumnEditor : GridColumnEditor
	{
		//
		//  variables
		//
		/// <summary>
		/// The actual component that's responsible for editing the column values.
		/// </summary>
		private MFTextBox txt;
		private bool multiLine;


		//
		//  constructors
		//
		/// <summary>
		/// Creates a new instance of a text editor, either single or multi line.
		/// </summary>
		public GridTextColumnEditor(bool MultiLine)
		{
			this.multiLine				= MultiLine;
			txt							= new MFTextBox();
			// Multiline has to be set before the first ShowEditor, because the bounds logic there
			// depends on it.
			txt.Multiline				= multiLine;
			txt.Dock					= DockStyle.Fill;
			txt.SystemBorder			= false;
			this.Controls.Add(this.txt);
			// Leaving the box commits the text, so clicking elsewhere saves the edit instead of
			// dropping it.
			txt.LostFocus += new EventHandler(txt_LostFocus);
		}

		/// <summary>
		/// Fires when the text box has lost focus.
		/// </summary>
		private void txt_LostFocus(object sender, EventArgs e)
		{ AcceptValue(this.txt.Text); }


		/// <summary>
		/// Gets a flag that marks whether or not this editor
		/// should be displayed in response to a single click or a double click,
		/// after the row in question has already been selected.
		/// </summary>
		public override bool SingleClickEdit { get { return true; } }

		/// <summary>
		/// Gets or sets the maximum text length in this grid editor.
		/// </summary>
		public int MaxLength
		{
			// Before the text box exists the length reads as 0, and a value set at that point is
			// ignored.
			get	{	return this.txt != null ? this.txt.MaxLength : 0; }
			set	{	if (this.txt != null) this.txt.MaxLength = value; }
		}

		
		/// <summary>
		/// Makes the editor visible, displays it with the given bounds and assigns it to the given cell (by row and column index).
		/// </summary>
		public override void ShowEditor(IEditableGrid ParentGrid, Rectangle CellBounds, int Row, int Column)
		{
			// The base class is called first, and the lines after it then change this.Bounds.
			// Moving it below them would let the base reset the single-line height.
			base.ShowEditor(ParentGrid, CellBounds, Row, Column);

			this.Font			= ((Control)ParentGrid).Font;
			txt.Font			= this.Font;
			txt.BackColor		= ((Control)ParentGrid).BackColor;
			txt.ForeColor		= ((Control)ParentGrid).ForeColor;
			txt.BorderColor		= ((InfoGrid)ParentGrid).GridLineColor;

			// A single-line editor is made as tall as one line of text rather than the full cell;
			// a multi-line editor fills the cell.
			if (!this.multiLine) this.Bounds = new Rectangle(CellBounds.Left, CellBounds.Top, CellBounds.Width, this.txt.Height);

			this.txt.Text		= GetEditValue(((InfoGrid)ParentGrid).GetRowDataAt(Row - 1)[Column]);
			this.txt.SelectAll();
			this.txt.Focus();
		}

		/// <summary>
		/// Processes a command key.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// if we're a multiline text box, we don't want to leave on return...because
			// we might need to actually -use- return
			if ((keyData == Keys.Return && !this.multiLine) || keyData == Keys.Tab)
			{
				AcceptValue(txt.Text);
				return true;
			}
			else if (keyData == Keys.Escape)
			{
				CancelEdit();
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Processes a dialog box key.
		/// </summary>
		protected override bool ProcessKeyPreview(ref Message m)
		{
			if (m.Msg == 0x100 || m.Msg == 0x101 || m.Msg == 0x104)
            {
                KeyEventArgs e	= new KeyEventArgs(((Keys)m.WParam.ToInt32()) | ModifierKeys);
                
				if (e.KeyCode == Keys.Escape)
				{
					CancelEdit();
					return true;
				}
            }
			return base.ProcessKeyPreview(ref m);
		}

	}

}
