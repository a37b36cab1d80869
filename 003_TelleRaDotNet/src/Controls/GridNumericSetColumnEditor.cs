using System;
using System.Windows.Forms;
using System.Drawing;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// Implements a column editor that lets users edit two numeric values at the same time.
	/// Can save to a string delimited value, a System.Drawing.Size or a System.Drawing.Point.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class GridNumericSetColumnEditor : GridColumnEditor
	{
		//
		//  variables
		//
		private TableLayoutPanel pnl;
		private Label lbl1			= new Label();
		private Label lbl2			= new Label();
		private MFTextBox num1		= new MFTextBox();
		private MFTextBox num2		= new MFTextBox();
		private string delimiter	= ",";
		private bool useDesktopUIStyling = true;


		//
		//  constructors
		//
		public GridNumericSetColumnEditor(string FirstLabel = "Width:", string SecondLabel = "Height:", string Delimiter = ",", bool UseDesktopUIStyling = true)
		{
			this.pnl					= new TableLayoutPanel();
			this.pnl.RowCount			= 1;
			this.pnl.ColumnCount		= 4;
			// The two label columns are sized to fit their text and the two box columns share the
			// rest equally, since both use the same percent.
			this.pnl.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize, 10F));
			this.pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
			this.pnl.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize, 10F));
			this.pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
				
			this.lbl1.Text				= FirstLabel;
			this.lbl2.Text				= SecondLabel;
			this.lbl1.AutoSize			= true;
			this.lbl2.AutoSize			= true;

			this.pnl.Controls.Add(this.lbl1);
			this.pnl.Controls.Add(this.num1);
			this.pnl.Controls.Add(this.lbl2);
			this.pnl.Controls.Add(this.num2);

			foreach (Control c in this.pnl.Controls)
			{
				c.Anchor			= AnchorStyles.Left;
				c.Margin			= new Padding(1,1,1,1);
			}

			this.pnl.SetCellPosition(this.lbl1, new TableLayoutPanelCellPosition(0,0));
			this.pnl.SetCellPosition(this.num1, new TableLayoutPanelCellPosition(1,0));
			this.pnl.SetCellPosition(this.lbl2, new TableLayoutPanelCellPosition(2,0));
			this.pnl.SetCellPosition(this.num2, new TableLayoutPanelCellPosition(3,0));

			this.pnl.RowStyles.Add(new RowStyle(SizeType.AutoSize, 10F));
		
			this.Controls.Add(this.pnl);
			this.pnl.Dock				= DockStyle.Fill;
			this.pnl.AutoSizeMode		= AutoSizeMode.GrowAndShrink;
			this.pnl.AutoSize			= true;
			// The panel sizes itself to its contents, so the editor's height follows the label and
			// text box height. ShowEditor sets it again once the font is known.
			this.Height					= this.pnl.Height;

			num1.LostFocus += new EventHandler(pnl_LostFocus);
			num2.LostFocus += new EventHandler(pnl_LostFocus);
			// The same handler is on both boxes and the panel, so leaving either box commits only
			// once focus has left the whole panel.
			pnl.LostFocus += new EventHandler(pnl_LostFocus);
			this.useDesktopUIStyling	= UseDesktopUIStyling;
			this.delimiter				= Delimiter;
		}

		/// <summary>
		/// Changes the options for this set editing column.
		/// </summary>
		/// <param name="FirstLabel">The display label that should come before the first column (displayed on left)</param>
		/// <param name="SecondLabel">The display label that should come before the second column (displayed on right)</param>
		/// <param name="Delimiter">The string that will come in between the two property column values.</param>
		public void ChangeOptions(string FirstLabel, string SecondLabel, string Delimiter)
		{	lbl1.Text = FirstLabel; lbl2.Text = SecondLabel; delimiter = Delimiter; }


		/// <summary>
		/// Gets the current value of the text values in the two text boxes.
		/// </summary>
		private object CurrentValue
		{
			get
			{
				try
				{
					// The output type follows the cell's original type: Size, Point, or text
					// joined by the delimiter. For example, "3" and "4" give "3,4".
					if (this.OriginalValue is Size)
						return new Size(Convert.ToInt32(num1.Text), Convert.ToInt32(num2.Text));
					else if (this.OriginalValue is Point)
						return new Point(Convert.ToInt32(num1.Text), Convert.ToInt32(num2.Text));
					else
						return Convert.ToInt32(num1.Text) + delimiter + Convert.ToInt32(num2.Text);
				}
				catch
				{	return this.OriginalValue; }
			}
		}

		/// <summary>
		/// When the control we're editing loses focus, accept the new value.
		/// </summary>
		private void pnl_LostFocus(object sender, EventArgs e)
		{
			// CurrentGrid is checked because focus can be lost after the edit has already been
			// accepted or cancelled.
			if (!pnl.ContainsFocus && this.CurrentGrid != null)
				AcceptValue(CurrentValue);
		}
		

		/// <summary>
		/// Gets a flag that marks whether or not this editor
		/// should be displayed in response to a single click or a double click,
		/// after the row in question has already been selected.
		/// </summary>
		public override bool SingleClickEdit
		{
			get
			{
				return true;
			}
		}

		
		/// <summary>
		/// Makes the editor visible, displays it with the given bounds and assigns it to the given cell (by row and column index).
		/// </summary>
		public override void ShowEditor(IEditableGrid ParentGrid, Rectangle CellBounds, int Row, int Column)
		{
			this.Font			= ((Control)ParentGrid).Font;
			pnl.Font			= this.Font;

			if (useDesktopUIStyling)
			{
				var ds			= DesktopUI.Current;
				num1.BackColor	= ds.TextEditBackColor;
				num2.BackColor	= ds.TextEditBackColor;
				
				num1.ForeColor	= ds.TextEditForeColor;
				num2.ForeColor	= ds.TextEditForeColor;
				if (ds.TextEditFlatStyle)
				{
					num1.SystemBorder = false;
					num2.SystemBorder = false;
					num1.BorderColor = ds.TextEditBorderColor;
					num2.BorderColor = ds.TextEditBorderColor;
				}
				else
				{
					num1.SystemBorder = true;
					num2.SystemBorder = true;
				}
			}

			try
			{
				object value			= ((InfoGrid)ParentGrid).GetRowDataAt(Row - 1)[Column];
				if (value is Size)
				{
					num1.Text			= ((Size)value).Width.ToString();
					num2.Text			= ((Size)value).Height.ToString();
				}
				else if (value is Point)
				{
					num1.Text			= ((Point)value).X.ToString();
					num2.Text			= ((Point)value).Y.ToString();
				}
				else if (value is string)
				{
					// Each character of the delimiter acts as a separator by itself. With "," the
					// text "10,20" fills the boxes with 10 and 20; any parts after the second are
					// ignored.
					var data			= value != null ? value.ToString().Split(this.delimiter.ToCharArray()) : null;
					if (data != null && data.Length > 0)	num1.Text = data[0];
					else									num1.Text = "";
					if (data != null && data.Length > 1)	num2.Text = data[1];
					else									num2.Text = "";
				}
			}
			catch
			{
				num1.Text		= "";
				num2.Text		= "";
			}
			base.ShowEditor(ParentGrid, CellBounds, Row, Column);
			// The height is set after base.ShowEditor has applied the cell bounds, so the row of
			// labels and boxes is never clipped.
			this.Height = pnl.PreferredSize.Height;
			num1.SelectAll();
			num1.Focus();
		}

		/// <summary>
		/// Processes a command key.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// A Tab from the first box moves to the second; only a Tab from the second box, or
			// Return from either, commits both numbers.
			if (keyData == Keys.Return || (keyData == Keys.Tab && !num1.ContainsFocus))
			{
				AcceptValue(this.CurrentValue);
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
