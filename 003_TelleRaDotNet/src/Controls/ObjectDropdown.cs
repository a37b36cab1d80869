/*
 * A combo box of a DBConnection's ObjectInfo entries whose items are owner-drawn as display name
 * plus table name. A mouse click or F4 opens an ObjectPickerDropDown hosted in a ToolStripDropDown
 * instead of the native list. Bind refills the items and restores the earlier selection by name,
 * and ObjectName finds items case-insensitively. lastHide records when the popup closed, so the
 * click that closes it by landing on the combo does not reopen it at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// A drop-down list of the database's objects (tables) that opens a searchable object picker
	/// instead of the plain list. ObjectName is the chosen object's name, or null for none.
	/// </summary>
	public class ObjectDropdown : MFComboBox
	{
		/// <summary>
		/// Built on the first open, reused for later ones, and disposed with the control.
		/// </summary>
		ToolStripDropDown dropDown = null;
		ObjectPickerDropDown objectPicker = null;
		/// <summary>
		/// Environment.TickCount when the popup was last hidden. 0 means no recent hide.
		/// </summary>
		int lastHide = 0;
		bool usePluralName = false;
		bool usesDesktopStyling = false;

		public ObjectDropdown()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			DropDownStyle = ComboBoxStyle.DropDownList;
			ItemHeight = 22;
		}

		/// <summary>
		/// Fills the list with the connection's objects.
		/// </summary>
		public void Bind(DBConnection Connection, bool UseDesktopStyling, bool UsePluralName)
		{
			// Saved before the items are cleared, so the selection survives the refill when the
			// object still exists.
			string selected = ObjectName;
			usesDesktopStyling = UseDesktopStyling;
			usePluralName = UsePluralName;
			BeginUpdate();
			try
			{
				Items.Clear();
				// Keeps the count and the indexed reads together against other code that locks the
				// same connection.
				lock (Connection)
				{
					int count = Connection.ObjectCount;
					for (int index = 0; index < count; index++)
						Items.Add(Connection.GetObjectByIndex(index, false));
				}
			}
			finally
			{
				EndUpdate();
			}
			ObjectName = selected;
		}

		public bool UsePluralName
		{
			get { return usePluralName; }
			set { usePluralName = value; Invalidate(); }
		}

		public bool UsesDesktopStyling
		{
			get { return usesDesktopStyling; }
		}

		public string ObjectName
		{
			get { return (SelectedItem is ObjectInfo) ? ((ObjectInfo)SelectedItem).ObjectName : null; }
			set
			{
				foreach (object o in Items)
				{
					// The first match wins, ignoring case. A null or unmatched name leaves nothing
					// selected.
					if (o is ObjectInfo && value != null && string.Equals(((ObjectInfo)o).ObjectName, value, StringComparison.OrdinalIgnoreCase))
					{
						SelectedItem = o;
						return;
					}
				}
				SelectedIndex = -1;
			}
		}

		/// <summary>
		/// The object's display name (made plural when asked) and, after it in a dimmer colour, its
		/// table name.
		/// </summary>
		public static void DrawObject(Graphics Graphics, Rectangle Bounds, ObjectInfo Object, Font Font, bool UsePluralName, Color BackColor, Color ForeColor, bool UseDesktopStyling)
		{
			Graphics.FillRectangle(GraphicCache.GetBrush(BackColor), Bounds);
			if (Object == null)
				return;
			// Uses the table name when the display name is null or empty.
			string name = (Object.DisplayName != null && Object.DisplayName.Length > 0) ? Object.DisplayName : Object.ObjectName;
			if (UsePluralName)
				name = MakePlural(name);
			Rectangle r = new Rectangle(Bounds.Left + 2, Bounds.Top, Bounds.Width - 4, Bounds.Height);
			Graphics.DrawString(name, Font, GraphicCache.GetBrush(ForeColor), r, GraphicCache.LeftCenterSingleLineFormat);
			// The table name follows only when it differs from the drawn name, and only if it
			// fits. The measured width plus 4 must be less than the text area.
			if (name != Object.ObjectName)
			{
				int w = Convert.ToInt32(Graphics.MeasureString(name, Font).Width) + 4;
				Color secondary = UseDesktopStyling ? GraphicCache.SecondaryTextColor : SystemColors.GrayText;
				if (w < r.Width)
					Graphics.DrawString(Object.ObjectName, Font, GraphicCache.GetBrush(secondary), new Rectangle(r.Left + w, r.Top, r.Width - w, r.Height), GraphicCache.LeftCenterSingleLineFormat);
			}
		}

		private static string MakePlural(string Name)
		{
			if (Name == null || Name.Length == 0)
				return Name;
			string lower = Name.ToLowerInvariant();
			// A consonant before y becomes "ies", so "Category" gives "Categories" while "Day"
			// gives "Days". Endings s, x, ch and sh add "es", as in "Box" to "Boxes". Anything
			// else adds "s". The original casing is kept.
			if (lower.EndsWith("y") && lower.Length > 1 && "aeiou".IndexOf(lower[lower.Length - 2]) < 0)
				return Name.Substring(0, Name.Length - 1) + "ies";
			if (lower.EndsWith("s") || lower.EndsWith("x") || lower.EndsWith("ch") || lower.EndsWith("sh"))
				return Name + "es";
			return Name + "s";
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// The index -1 and items that are not ObjectInfo get the default drawing.
			if (e.Index < 0 || !(Items[e.Index] is ObjectInfo))
			{
				base.OnDrawItem(e);
				return;
			}
			// The edit portion of the combo keeps normal colours even when its item is selected.
			bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected && (e.State & DrawItemState.ComboBoxEdit) != DrawItemState.ComboBoxEdit;
			DrawObject(e.Graphics, e.Bounds, (ObjectInfo)Items[e.Index], Font, usePluralName,
				selected ? SystemColors.Highlight : BackColor, selected ? SystemColors.HighlightText : ForeColor, usesDesktopStyling);
		}

		protected override void WndProc(ref Message m)
		{
			// The mouse click (513, 515) and F4 (256 with 115) open the picker instead of the list.
			if (m.Msg == 513 || m.Msg == 515 || (m.Msg == 256 && m.WParam.ToInt32() == 115))
			{
				// An open popup is closed by the same click. Otherwise it opens, unless it was
				// hidden within the last 100 ms, which means the click itself closed it. lastHide
				// is reset afterwards, so the next click is not blocked.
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
				objectPicker = new ObjectPickerDropDown(this);
				// The picker is at least 280 pixels wide and never narrower than the combo.
				objectPicker.Width = Width < 280 ? 280 : Width;
				objectPicker.Height = 280;
				ToolStripControlHost host = new ToolStripControlHost(objectPicker);
				host.Margin = new Padding(0, 0, 2, 2);
				dropDown = new ToolStripDropDown();
				dropDown.Items.Add(host);
				dropDown.VisibleChanged += delegate { if (!dropDown.Visible) lastHide = Environment.TickCount; };
			}
			objectPicker.BeforeDropDown();
			// Opens just below the combo, aligned with its left edge.
			dropDown.Show(this, 0, Height);
			objectPicker.AfterDropDown();
		}

		public void HideDropDown()
		{
			if (dropDown != null)
				dropDown.Hide();
		}

		protected override void Dispose(bool disposing)
		{
			// Disposing the popup also frees the hosted picker with it.
			if (disposing && dropDown != null)
			{
				dropDown.Dispose();
				dropDown = null;
			}
			base.Dispose(disposing);
		}
	}
}
