using System;
using System.Drawing;
using System.Windows.Forms;

using TelleRa.DotNet;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// Supports the display and editing of NUMERIC data in Grid
	/// controls in a number up down box.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class GridNumericColumnEditor : GridColumnEditor
	{
		//
		//  variables
		//
		/// <summary>
		/// The actual component that's responsible for editing the column values.
		/// </summary>
		private NumericUpDown ud;
		/// <summary>
		/// When true, stored cell values are in 96ths of an inch and the spinner shows inches.
		/// </summary>
		private bool inInches;
		/// <summary>
		/// When true, the stored cell value could not be shown in the spinner and is kept unless the user changes the value.
		/// </summary>
		private bool keepStoredValue;


		//
		//  constructors
		//
		/// <summary>
		/// Creates a new instance of a numeric editor with the given range and increment settings.
		/// </summary>
		public GridNumericColumnEditor(double Minimum = 0, double Maximum = 100, double Increment = .25, int DecimalPlaces = 2)
		{
			this.ud						= new NumericUpDown();
			// These Convert.ToDecimal calls throw for NaN or infinite bounds. NumericUpDown also
			// pushes Maximum up when Minimum is set above it.
			this.ud.Minimum				= Convert.ToDecimal(Minimum);
			this.ud.Maximum				= Convert.ToDecimal(Maximum);
			this.ud.Increment			= Convert.ToDecimal(Increment);
			this.ud.DecimalPlaces		= DecimalPlaces;
			this.Controls.Add(this.ud);
			this.ud.Dock				= DockStyle.Fill;
			this.ud.LostFocus += new EventHandler(ud_LostFocus);
			this.ud.ValueChanged += new EventHandler(ud_ValueChanged);
		}

		/// <summary>
		/// Marks that the user has changed the spinner value.
		/// </summary>
		private void ud_ValueChanged(object sender, EventArgs e)
		{
			keepStoredValue = false;
		}

		/// <summary>
		/// Changes the properties and editing settings for the
		/// underlying NumericUpDown access.
		/// </summary>
		public void ChangeProperties(double Minimum, double Maximum, double Increment, int DecimalPlaces, bool ShowInInches)
		{
			if (ud != null)
			{
				this.ud.Minimum			= Convert.ToDecimal(Minimum);
				this.ud.Maximum			= Convert.ToDecimal(Maximum);
				this.ud.Increment		= Convert.ToDecimal(Increment);
				this.ud.DecimalPlaces	= DecimalPlaces;
				inInches				= ShowInInches;
			}
		}

		/// <summary>
		/// When the control we're editing loses focus, accept the new value.
		/// </summary>
		private void ud_LostFocus(object sender, EventArgs e)
		{
			// The check on ContainsFocus keeps the value from being committed while focus only
			// moves between the spinner's own inner parts.
			if (!this.ud.ContainsFocus)
				AcceptNewValue(this.ud.Value);
		}

		/// <summary>
		/// Attempts to convert and accept the new value. While the stored value could not be
		/// shown and the user has not changed the spinner, the edit is cancelled instead, so the
		/// stored value stays.
		/// </summary>
		private void AcceptNewValue(decimal Value)
		{
			if (keepStoredValue)
			{
				CancelEdit();
				return;
			}
			double newValue				= Convert.ToDouble(Value);
			// Converts inches back to stored units; for example, 1.5 shown becomes 144.
			if (inInches)	newValue	*= 96;
			try
			{
				var original			= OriginalValue;
				// The result keeps the cell's original integer type, with rounding for Int32 and
				// Int64. A value out of range, such as 300 for a Byte, throws, and the catch drops
				// the edit without any message.
				if (original is Int32)
					AcceptValue(Convert.ToInt32(newValue));
				else if (original is Int64)
					AcceptValue(Convert.ToInt64(newValue));
				else if (original is Byte)
					AcceptValue(Convert.ToByte(newValue));
				else
					AcceptValue(newValue);
			}
			catch { }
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
			ud.Font				= this.Font;
			keepStoredValue		= false;

			try
			{
				object value	= ((InfoGrid)ParentGrid).GetRowDataAt(Row - 1)[Column];
				double nValue	= Convert.ToDouble(value);
				// For example, a stored value of 192 shows as 2. A value outside Minimum to
				// Maximum throws when assigned, and the spinner then falls back to Minimum.
				if (inInches)	nValue = nValue / 96;
				keepStoredValue	= true;
				ud.Value		= Convert.ToDecimal(nValue);
				keepStoredValue	= false;
			}
			catch
			{
				bool keep		= keepStoredValue;
				ud.Value		= ud.Minimum;
				keepStoredValue	= keep;
			}

			base.ShowEditor(ParentGrid, CellBounds, Row, Column);
			// This selects all the spinner text, so that typing replaces the value.
			ud.Select(0, ud.Text.Length);
		}

		/// <summary>
		/// Processes a command key.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Return || keyData == Keys.Tab)
			{
				AcceptNewValue(ud.Value);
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
