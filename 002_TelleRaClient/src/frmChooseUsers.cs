/*
 * Shows a dialog where the user ticks users from a key-to-display-name map, and it only closes
 * with OK once at least one user is ticked. Each grid row is an object array holding the key at
 * index 0, a checked flag at index 1 and the display name at index 2. The constructor, search,
 * click and selection code all rely on that layout.
 */
using TelleRa.DotNet;
using TelleRa.DotNet.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace TelleRa.Client
{
	public class frmChooseUsers : Form
	{
		private IContainer components;
		private TextBox txtUserSummary;
		private System.Windows.Forms.Label label1;
		private GeneralDesktopList gridUsers;
		private TableLayoutPanel tableLayoutPanel2;
		private SearchBar searchBar;
		private Button btnOK;
		private Button btnCancel;
		private TableLayoutPanel tableLayoutPanel1;
		/// <summary>
		/// Every dictionary entry becomes an unticked row, in the dictionary's enumeration order.
		/// </summary>
		public frmChooseUsers(Dictionary<string, string> UserList)
		{
			this.InitializeComponent();
			List<object[]> list = new List<object[]>();
			foreach (string current in UserList.Keys)
			{
				list.Add(new object[]
				{
					current,
					false,
					UserList[current]
				});
			}
			this.gridUsers.ChangeData(list);
		}
		/// <summary>
		/// Rebuilds the read-only summary from the ticked rows, so ticking Ann and Bob gives
		/// "Ann,Bob," and then "Ann,Bob" once the trailing comma is trimmed; no ticks leave it
		/// empty.
		/// </summary>
		private void UpdateToDisplay()
		{
			List<ListEntry<string>> selectedUsers = this.GetSelectedUsers();
			string text = "";
			foreach (ListEntry<string> current in selectedUsers)
			{
				text = text + current.DisplayName + ",";
			}
			if (text.Length > 0)
			{
				text = text.Substring(0, text.Length - 1);
			}
			this.txtUserSummary.Text = text;
		}
		private void gridUsers_GridCellChecked(InfoGrid Grid, int Row, int Col)
		{
			this.UpdateToDisplay();
		}
		/// <summary>
		/// Scans every row, including rows hidden by a search, so ticks on filtered-out users still
		/// count.
		/// </summary>
		public List<ListEntry<string>> GetSelectedUsers()
		{
			int totalRows = this.gridUsers.TotalRows;
			List<ListEntry<string>> list = new List<ListEntry<string>>();
			for (int i = 0; i < totalRows; i++)
			{
				object[] rowDataAt = this.gridUsers.GetRowDataAt(i);
				if (Convert.ToBoolean(rowDataAt[1]))
				{
					list.Add(new ListEntry<string>(rowDataAt[2].ToString(), rowDataAt[0].ToString()));
				}
			}
			return list;
		}
		private void btnOK_Click(object sender, EventArgs e)
		{
			// With nothing ticked an error is shown and the dialog stays open.
			if (this.GetSelectedUsers().Count == 0)
			{
				Err.ShowError(this, "Please select the users you wish to send a message to.", MessageBoxIcon.Asterisk, "TelleRa", null, null, "&Don't tell me this again");
				return;
			}
			base.DialogResult = DialogResult.OK;
			base.Close();
		}
		private void btnCancel_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			base.Close();
		}
		/// <summary>
		/// Grid row numbers are one above data indices, while selection entries are data indices.
		/// With several rows selected, clicking the flag of grid row 3 inverts data row 2's flag,
		/// applies it to every selected row, and cancels the grid's own toggle.
		/// </summary>
		private void gridUsers_GridCellClicked(InfoGrid Grid, int Row, int Col, ref bool Cancel)
		{
			if (Row > 0 && Col == 1)
			{
				List<int> currentSelection = this.gridUsers.CurrentSelection;
				if (currentSelection.Count > 1)
				{
					bool check = (bool)this.gridUsers.GetRowDataAt(Row - 1)[1];
					check = !check;
					foreach (int current in currentSelection)
					{
						this.gridUsers.ChangeCellValue(current + 1, 1, check);
					}
					this.UpdateToDisplay();
					Cancel = true;
				}
			}
		}
		/// <summary>
		/// An empty or null search shows all rows. Otherwise a row stays visible when the text
		/// appears, ignoring case, in its display name or key.
		/// </summary>
		private void searchBar_PerformSearch(string SearchText)
		{
			int totalRows = this.gridUsers.TotalRows;
			int[] rows = new int[totalRows];
			bool[] visible = new bool[totalRows];
			for (int i = 0; i < totalRows; i++)
			{
				bool show = true;
				if (SearchText != null && SearchText.Length > 0)
				{
					object[] rowDataAt = this.gridUsers.GetRowDataAt(i);
					if (((string)rowDataAt[2]).IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) == -1 && ((string)rowDataAt[0]).IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) == -1)
					{
						show = false;
					}
				}
				rows[i] = i;
				visible[i] = show;
			}
			this.gridUsers.SetRowVisibility(rows, visible);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.txtUserSummary = new TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.gridUsers = new GeneralDesktopList();
			this.tableLayoutPanel2 = new TableLayoutPanel();
			this.searchBar = new SearchBar();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			base.SuspendLayout();
			this.txtUserSummary.Anchor = (AnchorStyles.Bottom | AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.txtUserSummary.BackColor = Color.White;
			this.txtUserSummary.ForeColor = Color.FromArgb(0, 0, 64);
			this.txtUserSummary.Location = new Point(0, 20);
			this.txtUserSummary.Margin = new Padding(0);
			this.txtUserSummary.Multiline = true;
			this.txtUserSummary.Name = "txtUserSummary";
			this.txtUserSummary.ReadOnly = true;
			this.txtUserSummary.Size = new Size(231, 78);
			this.txtUserSummary.TabIndex = 0;
			this.label1.Anchor = AnchorStyles.Left;
			this.label1.AutoSize = true;
			this.label1.Location = new Point(3, 2);
			this.label1.Name = "label1";
			this.label1.Size = new Size(85, 15);
			this.label1.TabIndex = 1;
			this.label1.Text = "Selected Users:";
			this.gridUsers.Anchor = (AnchorStyles.Bottom | AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.gridUsers.BorderColor = Color.DarkGray;
			this.gridUsers.ColumnSetup = new InfoGridColumns("AQMAAAAQAAAABAEFTG9naW5gAAAAAAABABUAAAAEAQpOZXcgQ29sdW1uGAAAAAEAAQEUAAAABAEJVXNlciBOYW1lYAAAAAEAAQA=");
			this.gridUsers.ExtendedColumn = 2;
			this.gridUsers.Font = new Font("Segoe UI", 9f);
			this.gridUsers.Location = new Point(0, 130);
			this.gridUsers.Margin = new Padding(0);
			this.gridUsers.Name = "gridUsers";
			this.gridUsers.ShowFixedRow = false;
			this.gridUsers.ShowVerticalGridLines = false;
			this.gridUsers.Size = new Size(231, 204);
			this.gridUsers.TabIndex = 1;
			this.gridUsers.Text = "generalDesktopList1";
			this.gridUsers.UnusedAreaColor = Color.White;
			this.gridUsers.GridCellClicked += new InfoGrid.GridCellClickedHandler(this.gridUsers_GridCellClicked);
			this.gridUsers.GridCellChecked += new InfoGrid.GridCellCheckedHandler(this.gridUsers_GridCellChecked);
			this.tableLayoutPanel2.BackColor = Color.Transparent;
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.tableLayoutPanel2.Controls.Add(this.txtUserSummary, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.gridUsers, 0, 3);
			this.tableLayoutPanel2.Controls.Add(this.searchBar, 0, 2);
			this.tableLayoutPanel2.Dock = DockStyle.Fill;
			this.tableLayoutPanel2.Location = new Point(7, 7);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 4;
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 27.7561f));
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 72.2439f));
			this.tableLayoutPanel2.Size = new Size(231, 334);
			this.tableLayoutPanel2.TabIndex = 3;
			this.searchBar.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
			this.searchBar.BackColor = Color.Transparent;
			this.searchBar.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.searchBar.Location = new Point(0, 106);
			this.searchBar.Margin = new Padding(0, 8, 0, 2);
			this.searchBar.Name = "searchBar";
			this.searchBar.ShowBorder = false;
			this.searchBar.Size = new Size(231, 22);
			this.searchBar.TabIndex = 0;
			this.searchBar.PerformSearch += new SearchBar.PerformSearchHandler(this.searchBar_PerformSearch);
			this.btnOK.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.btnOK.AutoSize = true;
			this.btnOK.BackColor = SystemColors.Control;
			this.btnOK.Location = new Point(8, 0);
			this.btnOK.Margin = new Padding(3, 0, 0, 3);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 25);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			this.btnCancel.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.btnCancel.AutoSize = true;
			this.btnCancel.BackColor = SystemColors.Control;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(8, 28);
			this.btnCancel.Margin = new Padding(3, 0, 0, 3);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 25);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			this.tableLayoutPanel1.BackColor = Color.Transparent;
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.tableLayoutPanel1.Controls.Add(this.btnOK, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnCancel, 0, 1);
			this.tableLayoutPanel1.Dock = DockStyle.Right;
			this.tableLayoutPanel1.Location = new Point(238, 7);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
			this.tableLayoutPanel1.Size = new Size(83, 334);
			this.tableLayoutPanel1.TabIndex = 0;
			base.AcceptButton = this.btnOK;
			base.AutoScaleDimensions = new SizeF(96f, 96f);
			base.AutoScaleMode = AutoScaleMode.Dpi;
			base.CancelButton = this.btnCancel;
			base.ClientSize = new Size(328, 348);
			base.ControlBox = false;
			base.Controls.Add(this.tableLayoutPanel2);
			base.Controls.Add(this.tableLayoutPanel1);
			base.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			base.MinimumSize = new Size(292, 252);
			base.Name = "frmChooseUsers";
			base.Padding = new Padding(7);
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Send Message To";
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
