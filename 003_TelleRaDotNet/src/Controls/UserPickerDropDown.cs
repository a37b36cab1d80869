/*
 * Provides the drop-down panel of a user picker: a search bar docked above an owner-drawn list box
 * that is filled from the parent UserDropdown's combo items. BeforeDropDown clears the filter and
 * rebuilds the list, and AfterDropDown then puts focus in the search bar. Typing reruns the filter
 * while the panel is visible, arrow keys move the selection, and hovering selects the row under
 * the pointer. Return, or a click released on the selected row, writes that user's ID back to the
 * parent and closes the drop-down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet;

namespace TelleRa.DotNet.Controls {
  public class UserPickerDropDown :Control {
    private System.ComponentModel.IContainer components;
    private ListBox lstObjects;
    private SearchBar searchObjectFilter;
    private Point lastMousePosition = new Point(0, 0);
    private UserDropdown parent;

    public UserPickerDropDown(UserDropdown Parent) : base() {
      InitializeComponent();
      parent = Parent;

      // Owner drawing is needed for DrawItem to fire, and the 22-pixel row height set here
      // replaces the designer's 15 so each user row has room.
      lstObjects.DrawMode = DrawMode.OwnerDrawFixed;
      lstObjects.IntegralHeight = false;
      lstObjects.ItemHeight = 22;
      lstObjects.DrawItem += lstObjects_DrawItem;
      lstObjects.BackColor = parent.BackColor;
      this.BackColor = parent.BackColor;
    }

    private void lstObjects_DrawItem(object sender, DrawItemEventArgs e) {
      try {
        if (e.Index >= 0) {
          Rectangle r = e.Bounds;
          // Each row is composed in an off-screen bitmap and then copied in one call, so the
          // background, the user and the highlight appear together.
          using (Bitmap bit = new Bitmap(r.Width, e.Bounds.Height)) {
            using (Graphics g = Graphics.FromImage(bit)) {
              Rectangle area = new Rectangle(0, 0, e.Bounds.Width, e.Bounds.Height);
              g.FillRectangle(GraphicCache.GetBrush(parent.BackColor), area);
              Rectangle bounds = area;
              // The one-pixel inset keeps the user drawing off the edges of neighbouring rows.
              bounds.Inflate(-1, -1);
              UserDropdown.DrawUser(g, bounds, (UserDropdownInfo)lstObjects.Items[e.Index], parent.Font, parent.BackColor, parent.ForeColor, GraphicCache.SecondaryTextColor);
              if ((e.State & DrawItemState.Selected) == DrawItemState.Selected) {
                // The translucent highlight is painted after the user, so it lies over the text.
                g.FillRectangle(TelleRa.DotNet.UserInterface.UI.TransparentHighlight, area);
              }
            }
            e.Graphics.DrawImage(bit, e.Bounds);
          }
        }
      } catch { }
    }

    public void BeforeDropDown() {
      searchObjectFilter.Text = "";
      RefreshUsers();
    }

    public void AfterDropDown() {
      searchObjectFilter.Focus();
    }

    private void lstObjects_MouseUp(object sender, MouseEventArgs e) {
      // Since hovering already selects a row, releasing over a row commits it, while releasing on
      // empty space below the last row does not.
      if (lstObjects.SelectedIndex >= 0 && lstObjects.GetItemRectangle(lstObjects.SelectedIndex).Contains(e.Location)) {
        SelectCurrentItem();
      }
    }

    protected override void OnMouseWheel(MouseEventArgs e) {
      // Delta is 120 per wheel notch, so one notch up (+120) gives -1 and moves one row toward the
      // top. The bounds check keeps TopIndex between 0 and Count-1.
      int dir = -1 * (e.Delta / 120);
      if (lstObjects.TopIndex + dir >= 0 && lstObjects.TopIndex + dir < lstObjects.Items.Count) {
        lstObjects.TopIndex += dir;
      }
    }

    private void lstObjects_MouseMove(object sender, MouseEventArgs e) {
      // Repeated events at an unchanged point are skipped, so a selection made with the keyboard
      // is not overwritten while the pointer rests.
      if (e.Location == lastMousePosition) return;
      int pnt = lstObjects.IndexFromPoint(e.Location);
      if (pnt > -1) {
        lstObjects.SelectedIndex = pnt;
      }
      lastMousePosition = new Point(e.X, e.Y);
    }

    internal void SelectCurrentItem() {
      object item = lstObjects.SelectedItem;
      if (item is UserDropdownInfo) {
        try {
          parent.UserID = ((UserDropdownInfo)item).ID;
          parent.HideDropDown();
          parent.Focus();
        } catch { }
      }
    }

    public UserDropdownInfo SelectedUser {
      get {
        if (lstObjects.SelectedItem is UserDropdownInfo)
          return (UserDropdownInfo)lstObjects.SelectedItem;
        return null;
      }
      // Matching is by ID rather than by reference, and if no item matches, the selection is
      // cleared.
      set {
        foreach (UserDropdownInfo u in lstObjects.Items) {
          if (u.ID == value.ID) {
            lstObjects.SelectedItem = u;
            return;
          }
        }
        lstObjects.SelectedIndex = -1;
        return;
      }
    }

    private void RefreshUsers() {
      lstObjects.BeginUpdate();

      lstObjects.Items.Clear();
      ComboBox.ObjectCollection items = parent.Items;
      string filter = searchObjectFilter.Text;
      List<UserDropdownInfo> users = new List<UserDropdownInfo>();
      List<string> names = new List<string>();
      foreach (object i in items) {
        if (i is UserDropdownInfo) {
          // The filter tests ToString() case-insensitively, but the sort below uses DisplayName.
          // Items that are not UserDropdownInfo are skipped.
          if (filter.Length == 0 || ((UserDropdownInfo)i).ToString().IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0) {
            names.Add(((UserDropdownInfo)i).DisplayName);
            users.Add((UserDropdownInfo)i);
          }
        }
      }

      string[] nameArr = names.ToArray();
      UserDropdownInfo[] usrArr = users.ToArray();
      // The user array is reordered in step with the name keys, so names [Carl, Anna] put Anna's
      // user first. Sorted stays false so the list box keeps this order.
      Array.Sort<string, UserDropdownInfo>(nameArr, usrArr);
      lstObjects.Items.AddRange(usrArr);
      lstObjects.Sorted = false;

      if (lstObjects.Items.Count > 0) {
        // The top match is preselected so that Return picks it straight away.
        lstObjects.SelectedIndex = 0;
      }

      lstObjects.EndUpdate();
    }

    private void searchObjectFilter_PerformSearch(string SearchText) {
      // Search events are ignored while the panel is hidden.
      if (Visible) {
        RefreshUsers();
      }
    }

    private bool searchObjectFilter_ProcessSearchCommandKey(Keys Key) {
      // True is returned only when the selection moved or Return was handled. Down stops at the
      // last row and Up stops at the first.
      if (Key == Keys.Down) {
        if (lstObjects.SelectedIndex < lstObjects.Items.Count - 1) {
          lstObjects.SelectedIndex++;
          return true;
        }
      }
      else if (Key == Keys.Up) {
        if (lstObjects.SelectedIndex > 0 && lstObjects.Items.Count > 0) {
          lstObjects.SelectedIndex--;
          return true;
        }
      }
      else if (Key == Keys.Return) {
        SelectCurrentItem();
        return true;
      }
      return false;
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if(disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region "Windows Form Designer generated code"
    private void InitializeComponent() {
      this.lstObjects = new ListBox();
      this.searchObjectFilter = new SearchBar();
      this.SuspendLayout();
      //
      //lstObjects
      //
      this.lstObjects.BorderStyle = BorderStyle.None;
      this.lstObjects.Dock = DockStyle.Fill;
      this.lstObjects.FormattingEnabled = true;
      this.lstObjects.IntegralHeight = false;
      this.lstObjects.ItemHeight = 15;
      this.lstObjects.Location = new Point(0, 22);
      this.lstObjects.Name = "lstObjects";
      this.lstObjects.Size = new Size(213, 330);
      this.lstObjects.TabIndex = 1;
      this.lstObjects.MouseMove += new MouseEventHandler(this.lstObjects_MouseMove);
      this.lstObjects.MouseUp += new MouseEventHandler(this.lstObjects_MouseUp);
      // 
      // searchObjectFilter
      // 
      this.searchObjectFilter.BackColor = Color.Transparent;
      this.searchObjectFilter.BorderColor = Color.DarkGray;
      this.searchObjectFilter.Dock = DockStyle.Top;
      this.searchObjectFilter.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.searchObjectFilter.Location = new Point(0, 0);
      this.searchObjectFilter.Name = "searchObjectFilter";
      this.searchObjectFilter.ShowBorder = true;
      this.searchObjectFilter.Size = new Size(213, 22);
      this.searchObjectFilter.TabIndex = 2;
      this.searchObjectFilter.PerformSearch += new SearchBar.PerformSearchHandler(this.searchObjectFilter_PerformSearch);
      this.searchObjectFilter.ProcessSearchCommandKey += new SearchBar.ProcessSearchCommandKeyHandler(this.searchObjectFilter_ProcessSearchCommandKey);
      // 
      // UserPickerDropDown
      // 
      this.BackColor = SystemColors.Window;
      this.Controls.Add(this.lstObjects);
      this.Controls.Add(this.searchObjectFilter);
      this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.Name = "UserPickerDropDown";
      this.Size = new Size(213, 352); 
      this.ResumeLayout(false);
    }
    #endregion
  }
}
