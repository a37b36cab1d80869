/*
 * A drop-down panel, with a search bar docked above an owner-drawn list, lets the user filter and
 * pick a step or a plain value for one of three host controls. The constructor overload stores the
 * host in a shared field, and later code branches on the host's runtime type: RefreshSteps pulls
 * items from it and SelectCurrentItem hands the choice back. Callers run BeforeDropDown to reset
 * the filter and rebuild the list, then AfterDropDown to focus the search box. A search from the
 * bar reruns the filter while the panel is visible, Up, Down and Return in the search box move or
 * accept the selection, and hovering selects the row under the pointer.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls {
    /// <summary>
    /// A control that displays a list of values for the CommonStepCombo control,
    /// and allows searching for matches.
    /// </summary>
    public class StepPickerDropDown : Control {
        /// <summary>
        /// The host is held as object so one field can carry any of the three host types, and each
        /// use tests its type with is before casting.
        /// </summary>
        private object parent;
        /// <summary>
        /// When set, a source of 25 items or fewer keeps the host's own step order and hides the
        /// search bar.
        /// </summary>
        private bool autoSimpleView;

        #region Designer
        
        private System.ComponentModel.IContainer components = null; // Required designer variable.
        
        /// <summary>
        /// Any exception from disposing the components or the base control is caught and dropped.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                if (disposing) components?.Dispose();
                base.Dispose(disposing);
            }
            catch {
            }
        }

        /// <summary>
        /// The list fills the space left below the search bar, which is docked to the top; the
        /// fixed item height of 21 set here is replaced by a measured height in the combo
        /// constructor.
        /// </summary>
        private void InitializeComponent() {
            lstSteps = new StepPickerListBox();
            searchStepFilter = new SearchBar();
            SuspendLayout();
            // 
            // lstSteps
            // 
            lstSteps.BorderStyle = BorderStyle.None;
            lstSteps.Dock = DockStyle.Fill;
            lstSteps.DrawMode = DrawMode.OwnerDrawFixed;
            lstSteps.FormattingEnabled = true;
            lstSteps.IntegralHeight = false;
            lstSteps.ItemHeight = 21;
            lstSteps.Location = new Point(0, 22);
            lstSteps.Name = "lstSteps";
            lstSteps.Size = new Size(158, 330);
            lstSteps.TabIndex = 1;
            lstSteps.MouseMove += lstSteps_MouseMove;
            lstSteps.MouseUp += lstSteps_MouseUp;
            // 
            // searchStepFilter
            // 
            searchStepFilter.BackColor = Color.Transparent;
            searchStepFilter.Dock = DockStyle.Top;
            searchStepFilter.EditBackColor = SystemColors.Window;
            searchStepFilter.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            searchStepFilter.ForeColor = SystemColors.ControlText;
            searchStepFilter.Location = new Point(0, 0);
            searchStepFilter.Name = "searchStepFilter";
            searchStepFilter.Size = new Size(158, 22);
            searchStepFilter.TabIndex = 2;
            searchStepFilter.PerformSearch += searchStepFilter_PerformSearch;
            // 
            // StepPickerDropDown
            // 
            BackColor = SystemColors.Window;
            Controls.Add(lstSteps);
            Controls.Add(searchStepFilter);
            Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Name = "StepPickerDropDown";
            Size = new Size(158, 352);
            ResumeLayout(false);
        }

        private StepPickerListBox lstSteps;
        private SearchBar searchStepFilter;

        #endregion

        /// <summary>
        /// Lets the mouse-move handler skip events whose position has not changed.
        /// </summary>
        private Point lastMousePosition = new Point(0, 0);

        /// <summary>
        /// Identifies the StepPickerDropDown as being part of a CommonStepCombo control.
        /// </summary>
        public StepPickerDropDown(CommonStepCombo Parent) {
            InitializeComponent();

            parent = Parent;
            BackColor = Parent.BackColor;
            lstSteps.BackColor = Parent.BackColor;
            lstSteps.ForeColor = Parent.ForeColor;

            searchStepFilter.ProcessSearchCommandKey += searchStepFilter_ProcessSearchCommandKey;

            // Row height is the rounded-up height of a sample with a tall capital and a descender,
            // drawn in this control's font.
            using (Graphics g = CreateGraphics()) {
                lstSteps.ItemHeight = Convert.ToInt32(Math.Ceiling((g.MeasureString("X_j", Font).Height)));
            }
        }

        /// <summary>
        /// Identifies the StepPickerDropDown as being part of a StepContextMenu control.
        /// </summary>
        public StepPickerDropDown(StepContextMenu Parent) {
            InitializeComponent();

            parent = Parent;
            BackColor = Parent.BackColor;
            lstSteps.BackColor = Parent.BackColor;
            lstSteps.ForeColor = Parent.ForeColor;

            // Inside a context menu the search bar always draws a light border.
            searchStepFilter.ShowBorder = true;
            searchStepFilter.BorderColor = SystemColors.ControlLight;
            searchStepFilter.ProcessSearchCommandKey += searchStepFilter_ProcessSearchCommandKey;
        }

        /// <summary>
        /// Identifies the StepPickerDropDown as being part of a GridStepDropdownContent control.
        /// </summary>
        internal StepPickerDropDown(GridStepDropdownContent Parent) {
            InitializeComponent();

            parent = Parent;
            // Only the search bar colour is set here; the grid host's colours are read again in
            // BeforeDropDown each time the list opens.
            searchStepFilter.BackColor = Color.WhiteSmoke;
            searchStepFilter.ProcessSearchCommandKey += searchStepFilter_ProcessSearchCommandKey;
        }

        /// <summary>
        /// Prepares the list before the drop-down opens
        /// </summary>
        public void BeforeDropDown() {
            // Re-reading the grid host's colours on every opening picks up any colour change made
            // after construction.
            if (parent != null && parent is GridStepDropdownContent) {
                BackColor = ((GridStepDropdownContent)parent).BackColor;
                lstSteps.BackColor = ((GridStepDropdownContent)parent).BackColor;
                lstSteps.ForeColor = ((GridStepDropdownContent)parent).ForeColor;
                searchStepFilter.BackColor = ((GridStepDropdownContent)parent).BackColor;

                Color backColor = searchStepFilter.EditBackColor;
                // When the edit area matches the bar background, a border shaded 0.1 from that
                // background keeps the edit box visible; otherwise no border is drawn.
                if (backColor.ToArgb() == searchStepFilter.BackColor.ToArgb()) {
                    searchStepFilter.ShowBorder = true;
                    searchStepFilter.BorderColor = UI.CreateColorShade(searchStepFilter.BackColor, .1);
                }
                else {
                    searchStepFilter.ShowBorder = false;
                }
            }
            
            // Clearing the filter before RefreshSteps makes every opening start with the full
            // list.
            searchStepFilter.Text = "";
            RefreshSteps();
        }

        public void AfterDropDown() {
            searchStepFilter.Focus();
        }

        /// <summary>
        /// A release picks an item only when it lands inside the selected row's rectangle, so a
        /// release on empty space below the last row does nothing.
        /// </summary>
        private void lstSteps_MouseUp(object sender, MouseEventArgs e) {
            if (lstSteps.SelectedIndex >= 0) {
                Rectangle rectangle = lstSteps.GetItemRectangle(lstSteps.SelectedIndex);
                if (rectangle.Contains(e.Location)) {
                    SelectCurrentItem();
                }
            }
        }

        /// <summary>
        /// For a combo, a library step is passed by name, any other item is passed through
        /// GetItemValue only when custom values are allowed, and the drop-down closes either way. A
        /// context menu receives library steps only, and a grid reads the selection itself.
        /// </summary>
        internal void SelectCurrentItem() {
            if (parent is CommonStepCombo) {
                object obj = lstSteps.SelectedItem;
                
                if (obj is TelleRa.DotNet.Authoring.LibraryStep) {
                    ((CommonStepCombo)parent).StepName = ((TelleRa.DotNet.Authoring.LibraryStep)obj).StepName;
                }
                else if (((CommonStepCombo)parent).AllowCustomValues) {
                    ((CommonStepCombo)parent).Value = CommonStepCombo.GetItemValue(obj);
                }

                ((CommonStepCombo)parent).HideDropDown();
            }
            else if (lstSteps.SelectedItem is TelleRa.DotNet.Authoring.LibraryStep && parent is StepContextMenu) {
                ((StepContextMenu)parent).StepSelected((TelleRa.DotNet.Authoring.LibraryStep)lstSteps.SelectedItem);
            }
            else if (parent is GridStepDropdownContent) {
                ((GridStepDropdownContent)parent).AcceptCurrentSelection();
            }
        }

        /// <summary>
        /// The selected value
        /// </summary>
        public string SelectedValue {
            get {
                // Steps go through MakeStepName, list entries return their Value as text or null
                // when Value is null, and anything else, including no selection, yields null.
                if (lstSteps.SelectedItem is TelleRa.DotNet.Authoring.LibraryStep) {
                    return Utility.MakeStepName(((TelleRa.DotNet.Authoring.LibraryStep)lstSteps.SelectedItem).StepName);
                }
                else if (lstSteps.SelectedItem is ListEntry<object>) {
                    ListEntry<object> entry = (ListEntry<object>)lstSteps.SelectedItem;
                    if (entry.Value == null) {
                        return null;
                    }
                    else {
                        return entry.Value.ToString();
                    }
                }
                
                return null;
            }
            set {
                // Step values are compared by converted name against library steps only, and other
                // values by text against list entries only, where null matches an entry whose
                // Value is null. The first match wins; with no match the selection is cleared to
                // -1.
                bool isStep = Utility.IsStep(value);
                string stepName = isStep ? Utility.ConvertStepName(value) : null;
                foreach (object item in lstSteps.Items) {
                    if (isStep && item is TelleRa.DotNet.Authoring.LibraryStep) {
                        if (((TelleRa.DotNet.Authoring.LibraryStep)item).StepName == stepName) {
                            lstSteps.SelectedItem = item;
                            return;
                        }

                    }
                    else if (!isStep && item is ListEntry<object>) {
                        ListEntry<object> entry = (ListEntry<object>)item;
                        if (entry.Value == null && value == null) {
                            lstSteps.SelectedItem = item;
                            return;
                        }

                        if (entry.Value != null && value != null && entry.Value.ToString() == value) {
                            lstSteps.SelectedItem = item;
                            return;
                        }
                    }
                }

                lstSteps.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Identifies which list item is selected.
        /// </summary>
        public int SelectedIndex {
            get {
                return lstSteps.SelectedIndex;
            }
        }

        /// <summary>
        /// Rebuilds the list from the host: filters by the search text, places plain entries first
        /// and library steps after them, then chooses the order, search-bar visibility and initial
        /// selection.
        /// </summary>
        private void RefreshSteps() {
            lstSteps.BeginUpdate();
            lstSteps.Items.Clear();

            List<ListEntry<object>> simpleSteps = new List<ListEntry<object>>();
            List<TelleRa.DotNet.Authoring.LibraryStep> complexSteps = new List<TelleRa.DotNet.Authoring.LibraryStep>();
            string searchText = searchStepFilter.Text;
            // Counts the host's items before filtering, so the 25-item threshold does not flip as
            // the user types.
            int totalItems = 0;

            #region Fill flat list from the parent control

            if (parent is CommonStepCombo) {
                ComboBox.ObjectCollection objs = ((CommonStepCombo)parent).Items;
                totalItems = objs.Count;
                foreach (object obj in objs) {
                    if (obj is TelleRa.DotNet.Authoring.LibraryStep) {
                        // Matching is a case-insensitive substring test under the current culture;
                        // an empty filter keeps every item.
                        if (searchText.Length == 0 || ((TelleRa.DotNet.Authoring.LibraryStep)obj).StepName.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0) {
                            complexSteps.Add((TelleRa.DotNet.Authoring.LibraryStep)obj);
                        }
                    }
                    else {
                        ListEntry<object> entry = null;
                        if (obj is ListEntry<object>) {
                            entry = (ListEntry<object>)obj;
                        }
                        else {
                            // Plain objects are wrapped with their ToString text as display name,
                            // or "(null)" for null, so they filter and draw like other entries.
                            entry = new ListEntry<object>(obj == null ? "(null)" : obj.ToString(), obj);
                        }

                        if (searchText.Length == 0 || (entry.DisplayName != null && entry.DisplayName.ToString().IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0)) {
                            simpleSteps.Add(entry);
                        }
                    }
                }
            }
            else if (parent is StepContextMenu) {
                List<TelleRa.DotNet.Authoring.LibraryStep> steps = ((StepContextMenu)parent).Steps;
                totalItems = steps.Count;
                foreach (TelleRa.DotNet.Authoring.LibraryStep step in steps) {
                    if (searchText.Length == 0 || step.StepName.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0) {
                        complexSteps.Add(step);
                    }
                }
            }
            else if (parent is GridStepDropdownContent) {
                List<ListEntry<object>> extraItems = new List<ListEntry<object>>();
                // The grid host returns its steps and fills extraItems through the ref parameter;
                // both count toward the total.
                List<TelleRa.DotNet.Authoring.LibraryStep> steps = ((GridStepDropdownContent)parent).GetAvailableSteps(ref extraItems);
                totalItems = steps.Count + extraItems.Count;
                
                foreach (ListEntry<object> entry in extraItems) {
                    if (searchText.Length == 0 || (entry.DisplayName != null && entry.DisplayName.ToString().IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0)) {
                        simpleSteps.Add(entry);
                    }
                }

                foreach (TelleRa.DotNet.Authoring.LibraryStep step in steps) {
                    if (searchText.Length == 0 || step.StepName.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0) {
                        complexSteps.Add(step);
                    }
                }
            }
            #endregion

            if (simpleSteps.Count > 0) {
                lstSteps.Items.AddRange(simpleSteps.ToArray());
            }

            TelleRa.DotNet.Authoring.LibraryStep[] values = complexSteps.ToArray();
            string[] keys;
            // Array.Sort(keys, values) reorders the steps alongside their names. With
            // AutoSimpleView on, 30 source items are sorted and the search bar shown, while 10
            // items keep host order and hide the bar; with it off, steps are always sorted.
            if (!autoSimpleView || totalItems > 25) {
                keys = new string[complexSteps.Count];
                for (int i = 0; i < complexSteps.Count; i++) {
                    keys[i] = complexSteps[i].StepName;
                }
                Array.Sort(keys, values);
            }
            lstSteps.Items.AddRange(values);

            if (autoSimpleView && totalItems <= 25) {
                searchStepFilter.Visible = false;
            }
            else {
                searchStepFilter.Visible = true;
            }

            // Keeps the list box from reordering the items just built.
            lstSteps.Sorted = false;
            // Selecting the first row lets Return accept a result straight after opening or
            // filtering.
            if (lstSteps.Items.Count > 0) {
                lstSteps.SelectedIndex = 0;
            }

            lstSteps.EndUpdate();
        }

        protected override void OnMouseWheel(MouseEventArgs e) {
            // One wheel notch (Delta 120) scrolls one row, opposite to the delta's sign: Delta
            // -240 gives index 2 and moves TopIndex down two rows if that stays within the list.
            // Integer division turns deltas under 120 into no scroll.
            int index = (-1) * (e.Delta / 120);
            if (lstSteps.TopIndex + index >= 0 && lstSteps.TopIndex + index < lstSteps.Items.Count) {
                lstSteps.TopIndex += index;
            }
        }

        private void lstSteps_MouseMove(object sender, MouseEventArgs e) {
            // A move event with no real movement would otherwise overwrite a selection just made
            // with the keyboard.
            if (e.Location == lastMousePosition) return;
            int index = lstSteps.IndexFromPoint(e.Location);
            
            if (index > -1) {
                lstSteps.SelectedIndex = index;
            }
            lastMousePosition = new Point(e.X, e.Y);
        }

        private void searchStepFilter_PerformSearch(string SearchText) {
            // Filtering only runs while the panel is shown.
            if (Visible) {
                RefreshSteps();
            }
        }

        /// <summary>
        /// Returns true for the keys handled here and false for all others. Down stops at the last
        /// row and Up at the first, while Return accepts even with no selection.
        /// </summary>
        private bool searchStepFilter_ProcessSearchCommandKey(Keys Key) {
            if (Key == Keys.Down && lstSteps.SelectedIndex < lstSteps.Items.Count - 1) {
                lstSteps.SelectedIndex++;
                return true;
            }
            else if (Key == Keys.Up && lstSteps.SelectedIndex > 0 && lstSteps.Items.Count > 0) {
                lstSteps.SelectedIndex--;
                return true;
            }
            else if (Key == Keys.Return) {
                SelectCurrentItem();
                return true;
            }

            return false;
        }

        /// <summary>
        /// A change takes effect at the next RefreshSteps, which runs when the list opens or a
        /// search runs.
        /// </summary>
        public bool AutoSimpleView {
            get {
                return autoSimpleView;
            }
            set {
                autoSimpleView = value;
            }
        }
    }
}
