using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.UserInterface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace TelleRa.DotNet.Controls
{
    /// <summary>
    /// Implements an MF Color editor.  Take's the place of the default System.Drawing.Color editor with custom colors, 
    /// previews the color right in the property grid, named colors, and more.
    /// </summary>
    [ToolboxItem(false)]
    public class MFColorEdit : UITypeEditor
    {
        /// <summary>
        /// Edits the color of the item and returns that color (if changed/confirmed).  This is called when the drop down box is opened.
        /// </summary>
        /// <param name="context">Context, which includes information about the target form, the </param>
        /// <param name="provider">Provider which supplies the drop down displayed.</param>
        /// <param name="value">Value, which is the 'System.Drawing.Color' value to edit/adjust.</param>
        /// <returns>Returns the new Color value.</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Control[] targetControls = null;
            bool allowAlpha = false, allowEmpty = false;

            // The context instance and property descriptor come from the grid. Anything unexpected
            // in them falls through to the defaults in the catch below.
            try
            {
                //see if we are showing the properties for the form..
                bool formProperties = context.Instance is TelleRa.DotNet.ScreenDesign.FormPropertiesProxy;

                //determine the alpha and empty settings
                IsAlphaOrEmptyColorAllowed(context.PropertyDescriptor.Name, formProperties, ref allowAlpha, ref allowEmpty);

                // With a multiple selection the grid passes an array of the selected objects. Each
                // one must be a Control, or the catch below takes over.
                if (context.Instance is Array)
                {
                    //multiple controls selected
                    object[] controls = (object[])context.Instance;
                    targetControls = new Control[controls.Length];
                    for (int i = 0; i < controls.Length; i++)
                        targetControls[i] = (Control)controls[i];
                }
                else if (formProperties)
                {
                    //form properties
                    targetControls = new Control[] { ((TelleRa.DotNet.ScreenDesign.FormPropertiesProxy)context.Instance).BaseFormControl };
                }
                else
                    //one control selected
                    targetControls = new Control[] { (Control)context.Instance };
            }
            catch
            {
                // If anything in reading the context fails, the chooser runs without target
                // controls and with alpha disabled. allowEmpty keeps whatever was set before the
                // failure.
                targetControls = null;
                allowAlpha = false;
            }

            IWindowsFormsEditorService winService = (IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
            // A null value is edited as Color.Empty.
            MFColorChooser chooser = new MFColorChooser((value == null) ? System.Drawing.Color.Empty : (System.Drawing.Color)value, winService, targetControls, context.PropertyDescriptor.Name, allowAlpha, allowEmpty, true);

            winService.DropDownControl(chooser);

            // If the drop-down closes without a choice, this is still the color passed in. The
            // property then keeps its original value.
            return chooser.CurrentColor;
        }
        /// <summary>
        /// Gets the edit style for how to show this editor - drop-down works best..
        /// </summary>
        /// <param name="context">The context for the editor.</param>
        /// <returns>Returns the style of edit to show, which here is a drop-down editor.</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
        /// <summary>
        /// Returns true if we support drawing the color in the property grid.
        /// </summary>
        /// <param name="context">Context object to query.</param>
        /// <returns>Returns true to let the editor know we support the color graphic being shown.</returns>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        /// <summary>
        /// Determines if the drop down is resizable (set to false).
        /// </summary>
        public override bool IsDropDownResizable
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Draws the color into the property grid based on the requested bounding box.
        /// </summary>
        /// <param name="e">Arguments for drawing the color.</param>
        public override void PaintValue(PaintValueEventArgs e)
        {
            //paint the color..
            if (e.Value is System.Drawing.Color)
                e.Graphics.FillRectangle(
                    //get the brush here - this prevents the color from being incorrectly drawn into the grid!
                    GraphicCache.GetBrush((System.Drawing.Color)e.Value),
                    e.Bounds);
        }
        /// <summary>
        /// Static utility function (available to other classes as well) to determine if the current property allows alpha transparency and for empty colors
        /// to be selected.
        /// </summary>
        /// <param name="PropertyName">Incoming property name</param>
        /// <param name="IsForm">Incoming bool to show if the property is for a form (or control)</param>
        /// <param name="AllowAlpha">Set on output to show if alpha transparency is allowed.</param>
        /// <param name="AllowEmpty">Set on output to show if an empty (non-existent) color is allowed.</param>
        public static void IsAlphaOrEmptyColorAllowed(string PropertyName, bool IsForm, ref bool AllowAlpha, ref bool AllowEmpty)
        {
            //determine if we allow alpha for this property..
            PropertyName = PropertyName.ToUpper();

            //default off in both cases
            bool allowalpha = false, allowempty = false;

            //determine if this is a control and if the color is alpha enabled...
            if (!IsForm)
                if (PropertyName == "BACKCOLOR" || PropertyName == "BACKCOLORBLEND")
                    allowalpha = true;

            //determine if the property allows an empty
            if (PropertyName == "BACKCOLORBLEND")
                allowempty = true;

            AllowAlpha = allowalpha;
            AllowEmpty = allowempty;
        }
    }


    /// <summary>
    /// Instantiable class which shows a list of named colors to pick from.  Includes a preview of the current color.
    /// </summary>
    [ToolboxItem(false)]
    public class MFColorChooser : Control, IComparer<System.Drawing.Color>
    {
        /// <summary>
        /// Local cache of the windows forms editor (which is really just a reference to this control)
        /// </summary>
        IWindowsFormsEditorService winService;
        /// <summary>
        /// Local cache of the current color which is chosen
        /// </summary>
        System.Drawing.Color curColor;

        /// <summary>
        /// Cache of the preset list of colors
        /// </summary>
        static List<System.Drawing.Color> presets;

        /// <summary>
        /// Recent colors chosen.  This list is maintained between opens of the control.
        /// </summary>
        RecentColors recentColors;
        /// <summary>
        /// Custom colors defined in a list.
        /// </summary>
        CustomColors customColors;

        /// <summary>
        /// Tool tip for custom colors.
        /// </summary>
        System.Windows.Forms.ToolTip customColorTipBox = new System.Windows.Forms.ToolTip();

        /// <summary>
        /// List of controls currently being affected by this event
        /// </summary>
        Control[] targetControls;
        /// <summary>
        /// The name of the current property (ex: "backcolor", "forecolor", etc.) for the custom color database (no need to ask for a color twice.)
        /// </summary>
        string targetProperty;

        /// <summary>
        /// Set to true if alpha color editing is allowed (i.e., if more than just 0% or 100% transparency is allowed in the Alpha field)
        /// </summary>
        bool allowAlpha,
            /// <summary>
            /// Set to true if empty colors are allowable (not the default, but used for making transparency as an option - i.e., the user picks 'empty').
            /// </summary>
            allowEmpty;

        /// <summary>
        /// The list box showing the custom colors.
        /// </summary>
        ListBox customColorListBox;

        #region Constructor
        /// <summary>
        /// Sole constructor for the color chooser - calls additional routines to set up the color chooser and configure it accordingly.
        /// </summary>
        /// <param name="CurrentColor">The current color in the drop-down editor, which is used 
        /// to show what to highlight as the current color.</param>
        /// <param name="WinService">Handle to the winService editor service provider to use for closing this editor.</param>
        /// <param name="TargetControls">Optional target controls we are setting the property on (for the service provider to show controls 
        /// being actively affected by this change.</param>
        /// <param name="TargetProperty">The property we are changing - i.e., "backcolor" or "forecolor"</param>
        /// <param name="AllowAlpha">Defaults to false - set to true to allow the 'alpha' or transparency color element to have more than just 2 options.</param>
        /// <param name="AllowEmpty">Defaults to false - set to true to allow the 'Empty' color to be present in the preset list to pick from.</param>
        /// <param name="UseDesktopUIStyling">Optional flag - defaults to use DesktopUI styling</param>
        public MFColorChooser(System.Drawing.Color CurrentColor, IWindowsFormsEditorService WinService, Control[] TargetControls = null,
            string TargetProperty = null, bool AllowAlpha = false, bool AllowEmpty = false, bool UseDesktopUIStyling = true)
        {
            //setup the palette for  the window before rendering

            curColor = CurrentColor;
            winService = WinService;
            targetControls = TargetControls;
            targetProperty = TargetProperty;
            allowAlpha = AllowAlpha;
            allowEmpty = AllowEmpty;

            //setup the default size and owner draw properties, etc
            DesktopUI desktopUI = null;
            if (UseDesktopUIStyling)
                desktopUI = DesktopUI.Current;

            this.Font = new Font("Segoe UI", 9);
            // The size is 2.33 by 2.50 inches scaled by the screen DPI. At 96 DPI this is 224 by
            // 240 pixels.
            this.Size = new Size(Convert.ToInt32(2.33 * UserInterface.UI.CurrentDPI.Width), Convert.ToInt32(2.50 * UserInterface.UI.CurrentDPI.Height));
            int ItemHeight = 21;
            

            using (Graphics g = CreateGraphics())
            {
                //determine the height of the item
                SizeF itemSize = g.MeasureString("Xj", this.Font);
                Size size = itemSize.ToSize();
                // The row height is the measured text height plus 4, giving 2 pixels above and
                // below. The swatch inset in DrawColorItem matches this.
                ItemHeight = size.Height + 4;
            }

            FlatTabs tabs = new FlatTabs();
            tabs.ItemSize = new Size(tabs.ItemSize.Width, ItemHeight);
            tabs.TabPages.Add("Custom", "Custom");
            tabs.TabPages.Add("Named", "Named");
            tabs.TabPages.Add("System", "System");
            tabs.TabPages.Add("Recent", "Recent");

            tabs.Dock = DockStyle.Fill;
            tabs.SelectedIndexChanged += tabs_SelectedIndexChanged;


            this.Controls.Add(tabs);
            if (desktopUI != null)
            {
                tabs.BorderColor = desktopUI.TabActiveBorderColor;
                tabs.SelectedTabTextColor = desktopUI.TabActiveTextColor;
                tabs.SelectedTabBackColor = desktopUI.TabActiveBackColor;
                tabs.UnselectedTabBackColor = desktopUI.TabInactiveBackColor;
                tabs.UnselectedTabTextColor = desktopUI.TabInactiveTextColor;
            }

            // List indexes 0 to 3 line up with the Custom, Named, System and Recent tabs added
            // above.
            ListBox[] lists = new ListBox[4];
            for (int i = 0; i < 4; i++)
            {
                lists[i] = new ListBox();

                if (i == 0)
                    customColorListBox = lists[i];

                lists[i].BorderStyle = BorderStyle.None;
                lists[i].Dock = DockStyle.Fill;
                lists[i].IntegralHeight = false;
                lists[i].ItemHeight = ItemHeight;
                lists[i].DrawMode = DrawMode.OwnerDrawFixed;

                lists[i].DrawItem += MFColorChooser_DrawItem;
                lists[i].MouseUp += MFColorChooser_MouseUp;
                lists[i].MouseMove += MFColorChooser_MouseMove;
                if (i == 0)
                {
                    lists[i].MouseLeave += MFColorChooser_MouseLeave;
                }

                if (desktopUI != null)
                {
                    lists[i].BackColor = desktopUI.TabActiveBackColor;
                    lists[i].ForeColor = desktopUI.DialogTextColor;
                }

                tabs.TabPages[i].Controls.Add(lists[i]);
            }

            List<System.Drawing.Color> presets = GetOrderedColors();

            // If no saved setting exists, an empty serialized list is used as the default, so both
            // lists always deserialize to an instance.
            recentColors = TelleRa.DotNet.Serialization.MFSerializer.Deserialize<TelleRa.DotNet.Controls.RecentColors>(
                  Utility.AppSettings.GetSetting<byte[]>("RECENT_COLORS", MFSerializer.Serialize(new RecentColors())));
            customColors = TelleRa.DotNet.Serialization.MFSerializer.Deserialize<TelleRa.DotNet.Controls.CustomColors>(
                  Utility.AppSettings.GetSetting<byte[]>("CUSTOM_COLORS", MFSerializer.Serialize(new CustomColors())));

            // Updates are suspended while the lists fill so each list redraws once instead of once
            // per item.
            lists[1].BeginUpdate();
            lists[2].BeginUpdate();
            lists[3].BeginUpdate();

            foreach (System.Drawing.Color color in presets)
            {
                // System colors always go to the System tab. Named colors and Empty go to the
                // Named tab only if they are fully opaque or alpha is allowed. For example,
                // Transparent (alpha 0) is listed only when alpha is allowed. Empty is listed only
                // when the property allows it.
                if (color.IsSystemColor)
                    lists[2].Items.Add(color);
                else if (color.IsNamedColor || color.IsEmpty)
                {
                    if (this.allowAlpha || color.IsEmpty || color.A >= 255)
                    {
                        if (this.allowEmpty || !color.IsEmpty)
                            lists[1].Items.Add(color);
                    }
                }
            }

            // Recent colors follow the same alpha rule, but Empty is never listed here, even when
            // the property allows it.
            foreach (System.Drawing.Color color in recentColors)
            {
                if (this.allowAlpha || color.IsEmpty || color.A >= 255)
                {
                    if (!color.IsEmpty)
                        lists[3].Items.Add(color);
                }
            }
            
            lists[3].EndUpdate();
            lists[2].EndUpdate();
            lists[1].EndUpdate();

            UpdateCustomColors();

            // The opening tab follows the kind of the current color. Colors that are neither
            // system nor named open on Custom.
            int idx = 0;
            if (curColor.IsSystemColor)
                idx = 2;
            else if (curColor.IsNamedColor || curColor.IsEmpty)
                idx = 1;
            else
                idx = 0;

            //final pieces to create..
            TableLayoutPanel panel = new TableLayoutPanel();
            panel.SuspendLayout();
            panel.ColumnCount = 4;
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            panel.AutoSize = true;

            LinkLabel ls = new LinkLabel();
            ls.Text = "&Save...";
            if (desktopUI != null)
                ls.LinkColor = GraphicCache.LinkTextColor;
            ls.AutoSize = true;
            ls.Anchor = AnchorStyles.Right;
            ls.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            ls.Margin = new Padding(0, 0, 0, 0);
            panel.Margin = new Padding(0, 0, 0, 0);
            panel.Padding = new Padding(0, 0, 0, 0);
            panel.BackColor = tabs.TabPages[0].BackColor;
            ls.LinkBehavior = LinkBehavior.NeverUnderline;
            ls.LinkClicked += lsave_LinkClicked;

            LinkLabel ld = new LinkLabel();
            ld.Text = "&Load...";
            if (desktopUI != null)
                ld.LinkColor = GraphicCache.LinkTextColor;
            ld.AutoSize = true;
            ld.Anchor = AnchorStyles.Right;
            ld.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            ld.Margin = new Padding(0, 0, 0, 0);
            panel.Margin = new Padding(0, 0, 0, 0);
            panel.Padding = new Padding(0, 0, 0, 0);
            panel.BackColor = tabs.TabPages[0].BackColor;
            ld.LinkBehavior = LinkBehavior.NeverUnderline;
            ld.LinkClicked += lload_LinkClicked;

            LinkLabel ly = new LinkLabel();
            ly.Text = "&Manage Colors...";
            if (desktopUI != null)
                ly.LinkColor = GraphicCache.LinkTextColor;
            ly.AutoSize = true;
            ly.Anchor = AnchorStyles.Left;
            ly.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            ly.Padding = new Padding(0, 0, 0, 0);
            ly.Margin = new Padding(0, 0, 0, 0);
            panel.Margin = new Padding(0, 0, 0, 0);
            panel.Padding = new Padding(0, 0, 0, 0);
            panel.BackColor = tabs.TabPages[0].BackColor;
            ly.LinkBehavior = LinkBehavior.NeverUnderline;
            ly.Dock = DockStyle.Left;

            panel.Controls.Add(ls, 2, 0);
            panel.Controls.Add(ld, 3, 0);
            panel.Controls.Add(ly, 0, 0);
            panel.Size = new Size(this.Width, ly.Height + 4);
            panel.Dock = DockStyle.Bottom;
            tabs.TabPages[0].Controls.Add(panel);
            // Docking is applied from the back of the z-order. Sending the panel to the back docks
            // it to the bottom first, and the filling list gets the remaining space.
            panel.SendToBack();
            panel.ResumeLayout();
            panel.PerformLayout();

            
            ly.LinkClicked += lmanage_LinkClicked;

            // Changing the tab raises SelectedIndexChanged, which selects the color. When idx is 0
            // no event fires, so the explicit selection below is still needed.
            tabs.SelectedIndex = idx;

            SelectColor(curColor);
        }
        #endregion
        #region Keyboard Processing
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only unmodified letters reach the search. A letter with Shift or Ctrl includes
            // modifier bits, so its value falls outside A..Z and goes to the base handling.
            if (keyData >= Keys.A && keyData <= Keys.Z)
            {
                ProcessSearch(keyData);
                return true;
            }
            else if (keyData == Keys.Return)
            {
                // Enter in the list chooses the highlighted color, as a click on it does. A search
                // only highlights a color, so the drop-down closed any other way keeps the old one.
                ListBox list = (ListBox)((TabControl)Controls[0]).SelectedTab.Controls[0];
                object item = list.SelectedItem;
                if (item is ListEntry<System.Drawing.Color>)
                    item = ((ListEntry<System.Drawing.Color>)item).Value;
                if (list.Focused && item is System.Drawing.Color)
                {
                    ChooseColor((System.Drawing.Color)item);
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        private void ProcessSearch(Keys Key)
        {
            try
            {
                // Letters typed within 750 ms of each other build a prefix of up to 5 characters;
                // otherwise the search restarts with this letter. Typing the same single letter
                // again also restarts, so "R","R" steps to the next color starting with R instead
                // of searching for "RR", while "R","E" quickly searches for "RE".
                if (lastTick > 0 && Environment.TickCount - lastTick < WINDOW_SIZE && Search.Length < 5 && Search != Key.ToString())
                    Search = Search + Key.ToString();
                else
                    Search = Key.ToString();

                lastTick = Environment.TickCount;

                // This assumes the tab control is the first child and the list is the first child
                // of each page. On the Custom tab the button panel is added after the list, so the
                // list stays at index 0.
                TabPage currentTab = ((TabControl)Controls[0]).SelectedTab;
                ListBox list = (ListBox)currentTab.Controls[0];
                int fromIndex = list.SelectedIndex;

                // The search starts just after the current selection so repeated keys move
                // forward. It starts at 0 when nothing is selected or the last item is selected.
                if (fromIndex < 0 || fromIndex >= (list.Items.Count - 1))
                    fromIndex = 0;
                else
                    fromIndex++;

                int index = -1;
                for (int i = fromIndex; i < list.Items.Count; i++)
                {
                    System.Drawing.Color c = (System.Drawing.Color)list.Items[i];
                    string cname = MFColorSwatch.GetColorName(c, null);
                    if (MFColorSwatch.GetColorName(c, null).StartsWith(Search, StringComparison.OrdinalIgnoreCase))
                    { index = i; break; }
                }
                // This second pass wraps around to the items before the start point, so every item
                // is checked exactly once.
                if (index == -1 && fromIndex > 0)
                {
                    for (int i = 0; i < fromIndex; i++)
                    {
                        if (MFColorSwatch.GetColorName((System.Drawing.Color)list.Items[i], null).StartsWith(Search, StringComparison.OrdinalIgnoreCase))
                        { index = i; break; }
                    }
                }

                if (index >= 0 && index < list.Items.Count)
                {
                    list.SelectedIndex = index;
                }

                // When nothing matches, the prefix is cleared so the next key starts a fresh
                // search instead of extending one that already failed.
                if (index < 0)
                    Search = "";
            }
            catch { }
        }
        const long WINDOW_SIZE = 750;
        long lastTick;
        string Search = "";
        #endregion
        #region Manage Colors, etc.
        private void lmanage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (frmCustomColors frm = new frmCustomColors(customColors, curColor, targetControls, targetProperty, allowAlpha))
            {
                if (DialogResult.OK == frm.ShowDialog(this))
                {
                    customColors = frm.CustomColors;
                    Utility.AppSettings.SetSetting("CUSTOM_COLORS", customColors);

                    // An Empty result from the dialog means no color was picked, so only the
                    // custom list is refreshed and the drop-down stays open.
                    if (frm.CurrentColor != System.Drawing.Color.Empty)
                        ChooseColor(frm.CurrentColor);
                    else
                        UpdateCustomColors();
                }
            }
        }
        private void lload_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                using (OpenFileDialog d = new OpenFileDialog())
                {
                    d.Filter = "(TelleRa Colors)|*.mfcolors";
                    if (d.ShowDialog(this) == DialogResult.OK)
                    {
                        customColors = CustomColors.LoadFromFile(d.FileName);
                        Utility.AppSettings.SetSetting("CUSTOM_COLORS", customColors);
                        UpdateCustomColors();
                    }
                }
            }
            catch (Exception ex)
            {
                Err.ShowError(null, "Unexpected error in loading custom colors: " + ex.Message);
            }
        }
        private void lsave_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                using (SaveFileDialog d = new SaveFileDialog())
                {
                    d.Filter = "(TelleRa Colors)|*.mfcolors";
                    if (d.ShowDialog(this) == DialogResult.OK)
                    {
                        customColors.SaveToFile(d.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                Err.ShowError(null, "Unexpected error while saving the custom colors: " + ex.Message);
            }
        }
        #endregion
        #region Get Ordered Colors
        /// <summary>
        /// Gets the preset list of ordered colors from the static cache in the control.
        /// </summary>
        /// <returns>Returns the preset list of colors</returns>
        private List<System.Drawing.Color> GetOrderedColors()
        {
            //fill in the named colors, order it and return an ordered list..
            if (presets == null)
            {
                // System colors are ordered by name through the sorted dictionary. Named colors
                // are ordered by the Compare method of this class.
                SortedDictionary<string, System.Drawing.Color> sortedSColors = new SortedDictionary<string, System.Drawing.Color>();
                List<System.Drawing.Color> sortedNColors = new List<System.Drawing.Color>();

                // Empty is added to the named set so it can appear in the Named tab. Its alpha of
                // 0 sorts it ahead of the opaque colors.
                sortedNColors.Add(System.Drawing.Color.Empty);

                foreach (KnownColor name in System.Enum.GetValues(typeof(KnownColor)))
                {
                    System.Drawing.Color c = System.Drawing.Color.FromKnownColor(name);
                    if (c.IsSystemColor)
                        sortedSColors.Add(c.Name, c);
                    else if (c.IsNamedColor)
                        sortedNColors.Add(c);
                }

                presets = new List<System.Drawing.Color>();

                foreach (string name in sortedSColors.Keys)
                    presets.Add(sortedSColors[name]);

                sortedNColors.Sort(this); //IComparer instance
                foreach (System.Drawing.Color c in sortedNColors)
                    presets.Add(c);
            }

            // A copy is returned so callers cannot change the shared static cache.
            List<System.Drawing.Color> list = new List<System.Drawing.Color>();
            list.AddRange(presets);
            return list;
        }
        #endregion
        #region Event Handlers
        private void MFColorChooser_MouseMove(object sender, MouseEventArgs e)
        {
            ListBox s = (ListBox)sender;
            // Focus follows the mouse so that wheel and type-ahead input go to the list under the
            // pointer.
            if (!s.Focused)
                s.Focus();

            if (s == customColorListBox)
            {
                frmCustomColors.ShowCustomColorTooltip(customColorListBox, e.Location);
            }
        }
        private void MFColorChooser_MouseUp(object sender, MouseEventArgs e)
        {
            // A button release outside the chooser, such as after dragging out of it, does not
            // pick a color.
            if (!this.ClientRectangle.Contains(e.Location))
                return;

            ListBox list = (ListBox)sender;
            // The release must be over an item. A click on the empty area below the last item
            // keeps the earlier selection and does not close the drop-down.
            if (list.SelectedItem is System.Drawing.Color && list.IndexFromPoint(e.Location) > -1)
            {
                ChooseColor((System.Drawing.Color)list.SelectedItem);
            }
            else if (list.SelectedItem is ListEntry<System.Drawing.Color> && list.IndexFromPoint(e.Location) > -1)
            {
                ChooseColor(((ListEntry<System.Drawing.Color>)list.SelectedItem).Value);
            }
        }
        private void MFColorChooser_MouseLeave(object sender, EventArgs e)
        {
            frmCustomColors.HideCustomColorTooltip(customColorListBox);
        }
        private void tabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetFocusOnCurrentTab();
            SelectColor(curColor);
        }
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // The chooser takes focus when shown so that letter keys reach ProcessCmdKey and the
            // list of the current tab.
            if (Visible)
            {
                Focus();
                SetFocusOnCurrentTab();
            }
        }
        private void SetFocusOnCurrentTab()
        {
            if (Visible)
            {
                ((TabControl)Controls[0]).SelectedTab.Controls[0].Focus();
            }
        }
        #endregion
        #region Draw Item
        private void MFColorChooser_DrawItem(object sender, DrawItemEventArgs e)
        {
            //draw the item based on it's type - use the show checked if indicated.....
            DrawColorItem((ListBox)sender, e);
        }
        /// <summary>
        /// Draws the colors - static method
        /// </summary>
        /// <param name="sender">Source control name: A ListBox</param>
        /// <param name="e">Drawing request params from the framework</param>
        public static void DrawColorItem(ListBox sender, DrawItemEventArgs e)
        {
            //paint the background first..
            e.DrawBackground();

            //next create the color rectangle

            if (e.Index >= 0)
            {
                string dispName = null;
                Color color = Color.White;

                if (sender.Items[e.Index] is ListEntry<System.Drawing.Color>)
                {
                    ListEntry<System.Drawing.Color> le = ((ListEntry<System.Drawing.Color>)sender.Items[e.Index]);
                    dispName = string.IsNullOrEmpty(le.DisplayName) ? null : le.DisplayName;
                    color = le.Value;
                }
                else
                {
                    color = ((System.Drawing.Color)sender.Items[e.Index]);
                }

                Rectangle bounds = e.Bounds;
                // The swatch is 30 pixels wide and inset 2 pixels. The text starts at 34 pixels so
                // it clears the swatch.
                Rectangle cbounds = new Rectangle(bounds.Left + 2, e.Bounds.Top + 2, 30, e.Bounds.Height - 4);

                // The swatch is drawn into a bitmap that is first filled with the row's
                // background. Transparent colors then show against the row color, including the
                // highlight of a selected row.
                using (Bitmap bmp = new Bitmap(cbounds.Width, cbounds.Height))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        Rectangle csize = new Rectangle(0, 0, cbounds.Width, cbounds.Height);
                        g.FillRectangle(GraphicCache.GetBrush(e.BackColor), csize);
                        MFColorSwatch.DrawSwatch(g, color, csize, false);
                    }

                    e.Graphics.DrawImage(bmp, cbounds);
                }

                bounds = e.Bounds;
                cbounds = new Rectangle(bounds.Left + 34, e.Bounds.Top, e.Bounds.Width - 34, e.Bounds.Height);
                string aname = MFColorSwatch.GetColorName(color, string.IsNullOrEmpty(dispName) ? null : dispName);

                Font f = sender.Font;
                StringFormat drawFmt = GraphicCache.LeftCenterSingleLineFormat;

                SizeF sz = e.Graphics.MeasureString(aname, sender.Font, cbounds.Width, GraphicCache.LeftCenterFormat);
                // If the text wraps to more than 2 pixels beyond the row height, it is trimmed
                // with an ellipsis instead of being clipped.
                if (sz.Height - cbounds.Height > 2)
                    drawFmt.Trimming = StringTrimming.EllipsisPath;

                e.Graphics.DrawString(aname, f, GraphicCache.GetBrush(e.ForeColor), cbounds, drawFmt); //color is tricky here - we don't want to draw the text in the actual color
            }
        }
        #endregion
        #region Methods and Properties - Choose & Current Color

        /// <summary>
        /// Chooses the incoming color, handling the color if the user picks OK and the windows forms editor is still active.
        /// </summary>
        /// <param name="Color">Color to use in OK'ing and choosing the color.</param>
        void ChooseColor(System.Drawing.Color Color)
        {
            // After this call the drop-down is closed and winService and recentColors are null.
            // The chooser can therefore complete a choice only once per instance.
            curColor = Color;

            //handle ARGB colors which don't allow AlphaSpecification (i.e.: only 0 or 255)
            if (!allowAlpha && curColor.A < 255 && curColor.A > 0)
                curColor = System.Drawing.Color.FromArgb(255, Color.R, Color.G, Color.B);

            // Closing the drop-down lets DropDownControl in EditValue return, and the editor then
            // reads CurrentColor.
            winService.CloseDropDown();
            winService = null;

            //this go in recent....
            if (!Color.IsEmpty)
                recentColors.Add(Color, null);
            // The recent list is saved on every choice, so it carries over to the next time the
            // chooser opens. Empty is never added.
            Utility.AppSettings.SetSetting("RECENT_COLORS", MFSerializer.Serialize(recentColors));
            recentColors = null;

            targetControls = null;
        }
        /// <summary>
        /// Selects the color and scrolls to it in the drop-down view
        /// </summary>
        /// <param name="Color">Color to select</param>
        private void SelectColor(System.Drawing.Color Color)
        {
            TabPage currentTab = ((TabControl)this.Controls[0]).SelectedTab;
            ListBox list = (ListBox)currentTab.Controls[0];

            for (int i = 0; i < list.Items.Count; i++)
            {
                // Custom entries are matched by their color value, so their label does not affect
                // selection.
                if (list.Items[i] is ListEntry<System.Drawing.Color> && ((ListEntry<System.Drawing.Color>)list.Items[i]).Value == curColor)
                {
                    list.SelectedIndex = i;
                    return;
                }
                else if (list.Items[i] is System.Drawing.Color && (System.Drawing.Color)list.Items[i] == curColor)
                {
                    list.SelectedIndex = i;
                    return;
                }
            }
        }
        /// <summary>
        /// Returns the current color which is selected (or the default if the user has not chosen a color.)
        /// </summary>
        public System.Drawing.Color CurrentColor
        {
            get
            {
                return curColor;
            }
        }
        #endregion
        #region Update Custom Colors

        /// <summary>
        /// Updates the custom colors based on the current list.
        /// </summary>
        private void UpdateCustomColors()
        {
            // The custom list is taken from the first tab by position, the same list that is
            // stored in customColorListBox.
            ListBox clist = (ListBox)((TabControl)this.Controls[0]).TabPages[0].Controls[0]; //custom tab and box control..
            
            try
            {
                clist.BeginUpdate();
                clist.Items.Clear();

                // Labels and colors are paired by the same index in the custom color set.
                for (int i = 0, len = customColors.Count; i < len; i++)
                {
                    clist.Items.Add(new ListEntry<System.Drawing.Color>(customColors.GetUserLabel(i), customColors[i]));
                }
            }
            finally { clist.EndUpdate(); }
        }

        #endregion
        #region IComparer<Color> Members

        /// <summary>
        /// Compares two colors for sorting...
        /// </summary>
        /// <param name="x">First color object to compare</param>
        /// <param name="y">Second color object to compare</param>
        /// <returns>Returns -1, 0, or 1 if it's less than, equal to, or greater than.  Used for sorting.</returns>
        public int Compare(System.Drawing.Color x, System.Drawing.Color y)
        {
            // The sort order is alpha first, then hue, then saturation, then brightness. For
            // example, all colors with alpha 0 come before opaque ones, and among opaque colors
            // red (hue 0) comes before blue (hue 240).
            if (x.A == y.A)
            {
                if (FloatsNearlyEqual(x.GetHue(), y.GetHue()))
                {
                    if (FloatsNearlyEqual(x.GetSaturation(), y.GetSaturation()))
                        return GetCompare(x.GetBrightness(), y.GetBrightness());
                    else
                        return GetCompare(x.GetSaturation(), y.GetSaturation());
                }
                else
                    return GetCompare(x.GetHue(), y.GetHue());
            }
            else
                return GetCompare(Convert.ToSingle(x.A), Convert.ToSingle(y.A));
        }

        private int GetCompare(float item1, float item2)
        {
            if (FloatsNearlyEqual(item1, item2))
                return 0;
            else if (item1 > item2)
                return 1;
            else
                return -1;
        }

        /// <summary>
        /// With a tolerance of 1e-12, floats in the ranges used here compare as equal only when
        /// they are effectively identical.
        /// </summary>
        private bool FloatsNearlyEqual(float item1, float item2, float tolerance = 0.000000000001f)
        {
            float dif = (float)Math.Abs(item1 - item2);
            return (dif <= tolerance);
        }
        #endregion
    }
}
