using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet;

namespace TelleRa.Client
{
	/// <summary>
	/// A window of the program's screens: a list of items (display name and ID) and a row of
	/// buttons acting on the list. An action's error is shown and the list is filled again after
	/// each action.
	/// </summary>
	public class frmList : Form
	{
		private ListBox lstItems = new ListBox();
		private FlowLayoutPanel pnlButtons = new FlowLayoutPanel();
		private Func<List<ListEntry<long>>> source;

		public frmList(string Title, Func<List<ListEntry<long>>> Source)
		{
			this.Text = Title;
			this.source = Source;
			this.Size = new Size(460, 340);
			this.lstItems.Dock = DockStyle.Fill;
			this.lstItems.IntegralHeight = false;
			this.pnlButtons.Dock = DockStyle.Bottom;
			this.pnlButtons.AutoSize = true;
			this.Controls.Add(this.lstItems);
			this.Controls.Add(this.pnlButtons);
			this.RefreshList();
		}

		/// <summary>
		/// The ID of the chosen item, or -1 when none is chosen.
		/// </summary>
		public long Selected
		{
			get
			{
				ListEntry<long> entry = this.lstItems.SelectedItem as ListEntry<long>;
				return entry == null ? -1 : entry.Value;
			}
		}

		public void RefreshList()
		{
			long selected = this.Selected;
			this.lstItems.Items.Clear();
			foreach (ListEntry<long> entry in this.source())
			{
				this.lstItems.Items.Add(entry);
				if (entry.Value == selected)
					this.lstItems.SelectedItem = entry;
			}
		}

		/// <summary>
		/// A button whose action needs no chosen item.
		/// </summary>
		public Button AddButton(string Text, Action Click)
		{
			Button button = new Button();
			button.Text = Text;
			button.AutoSize = true;
			button.Click += delegate
			{
				try
				{
					Click();
					this.RefreshList();
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			};
			this.pnlButtons.Controls.Add(button);
			return button;
		}

		/// <summary>
		/// A button acting on the chosen item's ID; it does nothing while no item is chosen.
		/// </summary>
		public Button AddItemButton(string Text, Action<long> Click)
		{
			return this.AddButton(Text, delegate
			{
				if (this.Selected >= 0)
					Click(this.Selected);
			});
		}

		/// <summary>
		/// Asks for one of the entries; returns its ID, or -1 when cancelled.
		/// </summary>
		public static long Choose(IWin32Window Owner, string Title, List<ListEntry<long>> Entries)
		{
			using (frmList form = new frmList(Title, delegate { return Entries; }))
			{
				form.AddItemButton("OK", delegate(long ID) { form.DialogResult = DialogResult.OK; });
				form.lstItems.DoubleClick += delegate { if (form.Selected >= 0) form.DialogResult = DialogResult.OK; };
				form.StartPosition = FormStartPosition.CenterParent;
				return form.ShowDialog(Owner) == DialogResult.OK ? form.Selected : -1;
			}
		}
	}
}
