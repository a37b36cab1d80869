using System;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// One user offered by a UserDropdown.
	/// </summary>
	public class UserDropdownInfo
	{
		private long id;
		private string displayName;
		private string login;

		public UserDropdownInfo(long ID, string DisplayName, string Login)
		{
			id = ID;
			displayName = DisplayName;
			login = Login;
		}

		public long ID { get { return id; } }
		public string DisplayName { get { return displayName; } }
		public string Login { get { return login; } }

		/// <summary>
		/// The name and login, so a search matches either.
		/// </summary>
		public override string ToString()
		{
			return displayName + " (" + login + ")";
		}
	}

	/// <summary>
	/// A drop-down list of users (UserDropdownInfo items) that opens a searchable user picker
	/// instead of the plain list.
	/// </summary>
	public class UserDropdown : MFComboBox
	{
		ToolStripDropDown dropDown = null;
		UserPickerDropDown userPicker = null;
		int lastHide = 0;

		public UserDropdown()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			DropDownStyle = ComboBoxStyle.DropDownList;
			ItemHeight = 22;
		}

		/// <summary>
		/// The ID of the chosen user, or -1 for none. Setting an ID not in the list clears the choice.
		/// </summary>
		public long UserID
		{
			get { return (SelectedItem is UserDropdownInfo) ? ((UserDropdownInfo)SelectedItem).ID : -1; }
			set
			{
				foreach (object o in Items)
				{
					if (o is UserDropdownInfo && ((UserDropdownInfo)o).ID == value)
					{
						SelectedItem = o;
						return;
					}
				}
				SelectedIndex = -1;
			}
		}

		/// <summary>
		/// The name in the fore colour and the login after it in the secondary colour.
		/// </summary>
		public static void DrawUser(Graphics Graphics, Rectangle Bounds, UserDropdownInfo User, Font Font, Color BackColor, Color ForeColor, Color SecondaryColor)
		{
			Graphics.FillRectangle(GraphicCache.GetBrush(BackColor), Bounds);
			if (User == null)
				return;
			Rectangle r = new Rectangle(Bounds.Left + 2, Bounds.Top, Bounds.Width - 4, Bounds.Height);
			Graphics.DrawString(User.DisplayName, Font, GraphicCache.GetBrush(ForeColor), r, GraphicCache.LeftCenterSingleLineFormat);
			int w = Convert.ToInt32(Graphics.MeasureString(User.DisplayName, Font).Width) + 4;
			if (w < r.Width && User.Login != null)
				Graphics.DrawString(User.Login, Font, GraphicCache.GetBrush(SecondaryColor), new Rectangle(r.Left + w, r.Top, r.Width - w, r.Height), GraphicCache.LeftCenterSingleLineFormat);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (e.Index < 0 || !(Items[e.Index] is UserDropdownInfo))
			{
				base.OnDrawItem(e);
				return;
			}
			Color back = ((e.State & DrawItemState.Selected) == DrawItemState.Selected && (e.State & DrawItemState.ComboBoxEdit) != DrawItemState.ComboBoxEdit) ? SystemColors.Highlight : BackColor;
			Color fore = (back == SystemColors.Highlight) ? SystemColors.HighlightText : ForeColor;
			DrawUser(e.Graphics, e.Bounds, (UserDropdownInfo)Items[e.Index], Font, back, fore, GraphicCache.SecondaryTextColor);
		}

		protected override void WndProc(ref Message m)
		{
			// The mouse click (513, 515) and F4 (256 with 115) open the picker instead of the list.
			if (m.Msg == 513 || m.Msg == 515 || (m.Msg == 256 && m.WParam.ToInt32() == 115))
			{
				if (dropDown != null && dropDown.Visible)
					HideDropDown();
				else if (lastHide == 0 || Environment.TickCount - lastHide > 100)
					ShowDropDown();
				lastHide = 0;
			}
			else
				base.WndProc(ref m);
		}

		private void ShowDropDown()
		{
			if (dropDown == null)
			{
				userPicker = new UserPickerDropDown(this);
				userPicker.Width = Width < 280 ? 280 : Width;
				userPicker.Height = 280;
				ToolStripControlHost host = new ToolStripControlHost(userPicker);
				host.Margin = new Padding(0, 0, 2, 2);
				dropDown = new ToolStripDropDown();
				dropDown.Items.Add(host);
				dropDown.VisibleChanged += delegate { if (!dropDown.Visible) lastHide = Environment.TickCount; };
			}
			userPicker.BeforeDropDown();
			dropDown.Show(this, 0, Height);
			userPicker.AfterDropDown();
		}

		public void HideDropDown()
		{
			if (dropDown != null)
				dropDown.Hide();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && dropDown != null)
			{
				dropDown.Dispose();
				dropDown = null;
			}
			base.Dispose(disposing);
		}
	}
}
