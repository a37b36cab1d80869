/*
 * Paints a flat tab strip over the standard tab control. OnPaint draws every tab, the selected
 * page area and an optional one-pixel border from colors kept in fields, and most property setters
 * invalidate so a change shows on the next paint. Tabs can be disabled, which blocks selecting
 * them and dims their text and image. Tabs can also be hidden, which removes the page from
 * TabPages while a snapshot list keeps the original order for showing it again. Per-tab images are
 * index-keyed entries edited in the designer through a collection editor, and SelectedTab reads
 * and writes are marshalled to the UI thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Controls
{
  public class FlatTabs : TabControl
  {
    #region Private Vars
    /// <summary>
    /// Win32 message that hands a font handle to the native tab window; OnFontChanged sends it so
    /// the native control sizes its tabs with this control's Font.
    /// </summary>
    private const int WM_SETFONT = 0x0030;
    /// <summary>
    /// Sent after WM_SETFONT so the native window re-reads font metrics.
    /// </summary>
    private const int WM_FONTCHANGE = 0x001D;
    [DllImport("user32.dll", EntryPoint = "SendMessage")]
    static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam,
      IntPtr lParam);
    /// <summary>
    /// Fully opaque values are filled directly in OnPaint; any alpha below 255 makes OnPaint paint
    /// the parent through instead.
    /// </summary>
    private Color unusedAreaColor = Color.Transparent;
    private Color unselectedTabBackColor = Color.LightGray;
    private Color unselectedTabTextColor = Color.Black;
    private Color borderColor = SystemColors.WindowFrame;
    private bool showBorder = true;
    private Color selectedTabBackColor = SystemColors.Window;
    private Color selectedTabTextColor = SystemColors.WindowText;
    /// <summary>
    /// -1 means not yet computed; DrawTab sets it from the screen DPI on its first call and keeps
    /// it after that.
    /// </summary>
    private int spacingPixels = -1;
    /// <summary>
    /// Default is left 2, top 2, right 0, bottom 2. ScaleControl rescales it with the form.
    /// </summary>
    private Padding contentPad = new Padding(2, 2, 0, 2);
    /// <summary>
    /// Entries match tabs by index, not by page reference; GetTabImage resolves that index against
    /// the original tab order once tabs have been hidden.
    /// </summary>
    private TabImageEntryList tabImages = new TabImageEntryList();
    #endregion
    #region ctor & Code Safe Delegates
    public FlatTabs() : base()
    {
      // UserPaint hands all drawing to OnPaint; transparency support allows UnusedAreaColor to be
      // translucent, and double buffering with AllPaintingInWmPaint avoids flicker from a separate
      // background erase.
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      // A width of 0 keeps tab widths sized to their content, while the height fixes the tab strip
      // at 24 pixels before any DPI scaling.
      this.ItemSize = new Size(0, 24);
    }

    /// <summary>
    /// Gets or sets the selected tab page.
    /// This is a threadsafe property
    /// </summary>
    public new TabPage SelectedTab
    {
      get { return GetSelectedTabThreadSafe(); }
      set { SetSelectedTabThreadSafe(value); }
    }
    private delegate TabPage SelectedTabPageHandler();
    private TabPage GetSelectedTabThreadSafe()
    {
      // When called off the UI thread, the method re-enters itself through Invoke; on the UI
      // thread InvokeRequired is false, so the second call reads the base property.
      if (this.InvokeRequired)
      {
        return (TabPage)this.Invoke(
          new SelectedTabPageHandler(GetSelectedTabThreadSafe));
      }

      return base.SelectedTab;
    }

    private delegate void SetSelectedTabPageHandler(TabPage Page);
    private void SetSelectedTabThreadSafe(TabPage Page)
    {
      // Same marshalling as the getter; the return after Invoke stops the off-thread call from
      // also writing the base property.
      if (this.InvokeRequired)
      {

        this.Invoke(new SetSelectedTabPageHandler(SetSelectedTabThreadSafe),
          Page);
        return;
      }

      base.SelectedTab = Page;
    }
    #endregion
    #region Public Properties

    /// <summary>
    /// Overridden to supply the default page color equal to the selected tab back color.
    /// <seealso cref="BackColor" />
    /// </summary>
    [DefaultValue(typeof(Color), "Window")]
    [Description("Overridden to supply the default page color equal to the selected tab back color.")]
    [Browsable(false)]
    public override Color BackColor
    {
      // BackColor is mapped onto the selected tab color, so pages and the selected tab share one
      // value; unlike SelectedTabBackColor, this setter leaves the pages' own colors alone.
      set
      {
        if (!selectedTabBackColor.Equals(value))
        {
          selectedTabBackColor = value;
          Invalidate();
        }
      }
      get
      {
        return selectedTabBackColor;
      }
    }

    /// <summary>
    /// Gets or sets the color of the unused area of the tab control.
    /// </summary>
    [DefaultValue(typeof(Color), "Transparent")]
    [Description("Gets or sets the color of the unused area of the tab control.")]
    [Browsable(true)]
    public Color UnusedAreaColor
    {
      get
      {
        return unusedAreaColor;
      }
      set
      {
        if (!unusedAreaColor.Equals(value))
        {
          unusedAreaColor = value;
          Invalidate();
        }
      }
    }

    [Description("The color of the background on the unselected tabs")]
    [Browsable(true)]
    [DefaultValue(typeof(Color), "LightGray")]
    public Color UnselectedTabBackColor
    {
      get
      {
        return unselectedTabBackColor;
      }
      set
      {
        if (!unselectedTabBackColor.Equals(value))
        {
          unselectedTabBackColor = value;
          Invalidate();
        }
      }
    }

    [DefaultValue(typeof(Color), "Black")]
    [Browsable(true)]
    [Description("The color of the text on the unselected tabs")]
    public Color UnselectedTabTextColor
    {
      get
      {
        return unselectedTabTextColor;
      }
      set
      {
        if (!unselectedTabTextColor.Equals(value))
        {
          unselectedTabTextColor = value;
          Invalidate();
        }
      }
    }

    [Browsable(true)]
    [DefaultValue(typeof(Color), "Window")]
    [Description("The color of the background on the selected tab.  If the tab page doesn't have it's own color defined, this color is used.")]
    public Color SelectedTabBackColor
    {
      get
      {
        return selectedTabBackColor;
      }
      set
      {
        if (!selectedTabBackColor.Equals(value))
        {
          Color OldColor = selectedTabBackColor;
          selectedTabBackColor = value;

          // Only pages still using the old default color follow the change, so pages given their
          // own color keep it.
          for (int loop = 0; loop < TabCount; loop++)
          {
            TabPage Page = TabPages[loop];
            if (Page.BackColor == OldColor)
            {
              Page.BackColor = selectedTabBackColor;
            }
          }
          // Passing true also repaints the child tab pages whose BackColor was just changed.
          Invalidate(true);
        }
      }
    }

    [DefaultValue(typeof(Color), "WindowText")]
    [Description("The color of the text on the selected tab")]
    [Browsable(true)]
    public Color SelectedTabTextColor
    {
      get
      {
        return selectedTabTextColor;
      }
      set
      {
        if (!selectedTabTextColor.Equals(value))
        {
          selectedTabTextColor = value;
          Invalidate();
        }
      }
    }

    [Description("The color of the border on the selected tab and page if ShowBorder is true")]
    [DefaultValue(typeof(Color), "WindowFrame")]
    [Browsable(true)]
    public Color BorderColor
    {
      get
      {
        return borderColor;
      }
      set
      {
        if (!borderColor.Equals(value))
        {
          borderColor = value;
          Invalidate();
        }
      }
    }

    [Description("If true the border around the selected tab and page is drawn")]
    [DefaultValue(true)]
    [Browsable(true)]
    public bool ShowBorder
    {
      get
      {
        return showBorder;
      }
      set
      {
        if (showBorder != value)
        {
          showBorder = value;
          Invalidate();
        }
      }
    }

    [Editor(typeof(TabImageEditor), typeof(UITypeEditor))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The tab images to include")]
    [Browsable(true)]
    public TabImageEntryList TabImages
    {
      get
      {
        return tabImages;
      }
      set
      {
        // No Invalidate here; replacing the list shows on the next repaint.
        tabImages = value;
      }
    }

    /// <summary>
    /// The padding between the edges of the tab and the content inside it.
    /// </summary>
    [Description("The padding between the edges of the tab and the content inside it.")]
    [DefaultValue(typeof(Padding), "2,2,0,2")]
    [Browsable(true)]
    public Padding ContentPadding
    {
      set
      {
        if (!contentPad.Equals(value))
        {
          contentPad = value;
          Invalidate();
        }
      }
      get
      {
        return contentPad;
      }
    }

    public override string Text
    {
      get
      {
        // The getter always returns "Tabs", whatever was stored through the setter.
        return "Tabs";
      }
      set
      {
        base.Text = value;
      }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Sets the image of the tab corresponding to the given tab index.
    /// </summary>
    /// <param name="TabIndex">Tab index corresponding to the image to set</param>
    /// <param name="Image">Image to set or null to remove the image</param>
    public void SetTabImage(int TabIndex, Bitmap Image)
    {
      // An existing entry for the index is updated, or removed when Image is null. The method
      // returns straight after, so the list is never enumerated again after a Remove.
      foreach (TabImageEntry entry in tabImages)
      {
        if (entry.TabPageIndex == TabIndex)
        {
          if (Image == null)
          {
            tabImages.Remove(entry);
          }
          else
          {
            entry.Image = Image;
          }
          Invalidate();
          return;
        }
      }

      // A new entry is added only for a non-null image and an index inside the current TabCount; a
      // null image with no entry does nothing.
      if (Image != null && TabIndex < this.TabCount && TabIndex >= 0)
      {
        TabImageEntry entry = new TabImageEntry();
        entry.TabPageIndex = TabIndex;
        entry.Image = Image;
        tabImages.Add(entry);
        Invalidate();
      }
    }

    /// <summary>
    /// Gets the image of the tab for the given tab page.
    /// This function accounts for transparent tabs and tabs that are visible or
    /// not visible.
    /// </summary>
    /// <param name="Page">Tab page to get image for</param>
    /// <returns>Tab image or null if a tab image isn't defined for the page</returns>
    public Bitmap GetTabImage(TabPage Page)
    {
      int Index = -1;

      // Once any tab has been hidden, indexes refer to the original order, so an image stays with
      // its page while earlier tabs are hidden.
      if (originalTabs != null)
      {
        Index = originalTabs.IndexOf(Page);
      }
      else
      {
        Index = TabPages.IndexOf(Page);
      }

      Bitmap bmp = GetTabImageWithIndex(Index);
      if (bmp != null)
      {
        // The bitmap found is passed through the desktop UI helper together with its page, and
        // that result is what DrawTab draws.
        bmp = TelleRa.DotNet.UserInterface.DesktopUI.Current.GetDisplayImage(Page, bmp);
      }
      return bmp;
    }
    #endregion

    #region Tab Enabling and Visbility

    /// <summary>
    /// Sets the tab at a given index to be enabled or disabled
    /// </summary>
    /// <param name="TabIndex">Tab index.  If invalid, the method returns.</param>
    /// <param name="Enabled">True to make the tab enabled and false to make it disabled</param>
    public void SetTabEnabled(int TabIndex, bool Enabled)
    {
      // Out-of-range indexes are ignored, so callers need not check TabCount first.
      if (TabIndex < 0 || TabIndex >= TabPages.Count)
      {
        return;
      }

      TabPage Page = TabPages[TabIndex];

      if (Page.Enabled != Enabled)
      {
        Page.Enabled = Enabled;
        Invalidate();
      }
    }

    /// <summary>
    /// Gets the enabled state for the given tab index
    /// </summary>
    /// <param name="TabIndex"></param>
    /// <returns>
    /// True if the tab is enabled.
    /// False if the tab is disabled or the tab index is invalid.
    /// </returns>
    public bool IsTabEnabled(int TabIndex)
    {
      return TabIndex >= 0 && TabIndex < TabPages.Count ? TabPages[TabIndex].Enabled : false;
    }

    protected override void OnSelecting(TabControlCancelEventArgs e)
    {
      if (e.TabPageIndex >= 0 && e.TabPageIndex < TabCount)
      {
        // Cancelling here keeps the current tab selected when a disabled page is clicked or
        // reached by keyboard; indexes outside the tab range pass through to the base unchanged.
        if (!Controls[e.TabPageIndex].Enabled)
        {
          e.Cancel = true;
        }
      }
      base.OnSelecting(e);
    }

    /// <summary>
    /// Stays null until the first SetTabVisible call and then holds every page in its original
    /// order, including hidden ones.
    /// </summary>
    List<TabPage> originalTabs = null;
    /// <summary>
    /// Set only while TabPages.Clear runs, so OnSelectedIndexChanged can skip the selection changes
    /// the clear causes.
    /// </summary>
    bool inVisibleStateChange = false;

    /// <summary>
    /// Sets whether the given tab page is visible
    /// </summary>
    /// <param name="Page">Tab page to make visible or invisible</param>
    /// <param name="Visible">True for visible, false for invisible</param>
    public void SetTabVisible(TabPage Page, bool Visible)
    {
      // The snapshot is taken once, on the first call, so it records the order from before
      // anything was hidden.
      if (originalTabs == null)
      {
        originalTabs = new List<TabPage>();
        foreach (TabPage tbPage in TabPages)
        {
          originalTabs.Add(tbPage);
        }
      }

      if (Visible)
      {
        if (TabPages.Contains(Page))
        {
          return;
        }

        // Rebuilds the visible list in original order: pages still parented here plus the one
        // being shown. For example, with A, B, C and B hidden, showing B yields A, B, C rather
        // than A, C, B.
        List<TabPage> newTabs = new List<TabPage>();
        foreach (TabPage newPage in originalTabs)
        {
          if (newPage.Parent == this || newPage == Page)
          {
            newTabs.Add(newPage);
          }
        }

        // The layout is suspended across the clear and re-add so the tabs are laid out once, after
        // the full list is back.
        this.SuspendLayout();
        inVisibleStateChange = true;
        TabPages.Clear();
        inVisibleStateChange = false;
        TabPages.AddRange(newTabs.ToArray());
        this.ResumeLayout();
      }
      else if (TabPages.Contains(Page))
      {
        // Removing the page clears its Parent, which is what IsTabVisible checks.
        TabPages.Remove(Page);
      }
    }

    /// <summary>
    /// Gets whether or not a given tab page is visible.
    /// </summary>
    /// <param name="Page">Tab page to get visibility state of</param>
    /// <returns>True if the tab is visible</returns>
    public bool IsTabVisible(TabPage Page)
    {
      // Visibility is read from parenting, so it stays correct whether or not SetTabVisible was
      // ever used.
      return Page.Parent == this;
    }
    #endregion

    #region Control Support
    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      // Pushes the current font now that the handle exists; until then OnFontChanged returns
      // early.
      OnFontChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Scales the control.
    /// </summary>
    /// <param name="factor">The factor.</param>
    /// <param name="specified">The specified.</param>
    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
      // Tab height and padding grow with the form. At 150% (factor 1.5) the default height 24
      // becomes 36 and padding 2 becomes 3.
      ItemSize = new SizeF(ItemSize.Width * factor.Width, ItemSize.Height * factor.Height).ToSize();
      // The padding is written to the field directly, so this rescale does not invalidate; the
      // base ScaleControl that follows handles layout.
      contentPad = new Padding(Convert.ToInt32(contentPad.Left * factor.Width), Convert.ToInt32(contentPad.Top * factor.Height), Convert.ToInt32(contentPad.Right * factor.Width), Convert.ToInt32(contentPad.Bottom * factor.Height));
      base.ScaleControl(factor, specified);
    }

    /// <summary>
    /// Called when this control's font is changed.
    /// </summary>
    /// <param name="e">Event args</param>
    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);
      // Before the handle exists there is nothing to hand the font to (OnCreateControl does it);
      // reading Handle here would make the window before it has its parent window (under Mono
      // it is then never shown in the form).
      if (!IsHandleCreated)
        return;
      // ToHfont creates a GDI font handle from the managed Font for the native window.
      IntPtr Hfont = Font.ToHfont();

      // A non-zero lParam asks the native control to redraw with the new font.
      SendMessage(Handle, WM_SETFONT, Hfont, (IntPtr)(-1));
      SendMessage(Handle, WM_FONTCHANGE, IntPtr.Zero, IntPtr.Zero);
      // Re-applies the window styles so the native control recomputes its tab layout.
      UpdateStyles();
    }

    /// <summary>
    /// Handles paint events.
    /// This function overrides a protected function on the base class.
    /// </summary>
    /// <param name="e">Event args (provides classes for drawing)</param>
    protected override void OnPaint(PaintEventArgs e)
    {
      Graphics g = e.Graphics;
      // An opaque color is filled over the whole client area; anything translucent paints the
      // parent's pixels under the tabs first.
      if (unusedAreaColor.A == 255)
      {
        using (SolidBrush solid = new SolidBrush(unusedAreaColor))
        {
          g.FillRectangle(solid, ClientRectangle);
        }
      }

      else
      {
        PaintTransparentBackground(g, e.ClipRectangle);
      }

      // Unselected tabs are drawn first so the selected tab and its page, drawn afterwards, lie on
      // top of them.
      for (int i = 0; i < TabCount; ++i)
      {
        if (i != SelectedIndex)
        {
          DrawTab(g, i);
        }
      }

      // SelectedIndex is -1 when there are no tabs; then only the background and the unselected
      // tabs are drawn.
      if (SelectedIndex >= 0)
      {
        Rectangle TabArea = GetTabPageRect();
        Color TabColor = GetTabSelectedBackColor(SelectedIndex);

        using (SolidBrush solid = new SolidBrush(TabColor))
        {
          g.FillRectangle(solid, TabArea);

        }
        DrawTab(g, SelectedIndex);
        if (showBorder)
        {
          Rectangle selTab = GetTabDrawRect(SelectedIndex);
          using (SolidBrush borderSolid = new SolidBrush(borderColor))
          {
            // The top edge is drawn in two segments with a gap under the selected tab, so the tab
            // and the page read as one shape. With TabArea from 0 to 300 and the tab from 50 to
            // 120, the segments cover x 0–50 and x 119–299.
            if (Alignment == TabAlignment.Top)
            {
              g.FillRectangle(borderSolid, new Rectangle(TabArea.Left, TabArea.Top, (selTab.Left + 1) - TabArea.Left, 1));
              g.FillRectangle(borderSolid, new Rectangle(selTab.Right - 1, TabArea.Top, (TabArea.Right - (selTab.Right - 1)), 1));
              g.FillRectangle(borderSolid, new Rectangle(TabArea.Left, TabArea.Top, 1, TabArea.Height));
              g.FillRectangle(borderSolid, new Rectangle(TabArea.Right - 1, TabArea.Top, 1, TabArea.Height));
              g.FillRectangle(borderSolid, new Rectangle(TabArea.Left, TabArea.Bottom - 1, TabArea.Width, 1));
            }
            else if (Alignment == TabAlignment.Bottom)
            {
              g.FillRectangle(borderSolid, new Rectangle(TabArea.Left, TabArea.Top, TabArea.Width, 1));
              g.FillRectangle(borderSolid, new Rectangle(TabArea.Left, TabArea.Top, 1, TabArea.Height));
              g.FillRectangle(borderSolid, new Rectangle(TabArea.Right - 1, TabArea.Top, 1, TabArea.Height));
              g.FillRectangle(borderSolid, new Rectangle(TabArea.Left, TabArea.Bottom - 1, (selTab.Left + 1) - TabArea.Left, 1));
              g.FillRectangle(borderSolid, new Rectangle(selTab.Right - 1, TabArea.Bottom - 1, (TabArea.Right - (selTab.Right - 1)), 1));
            }
          }
        }
      }
    }

    /// <summary>
    /// Called when the selected index changes.
    /// </summary>
    /// <param name="e">Event args</param>
    protected override void OnSelectedIndexChanged(EventArgs e)
    {
      // During SetTabVisible's clear, the base handler and the repaint are both skipped, so no
      // SelectedIndexChanged event goes out for the transient empty state.
      if (inVisibleStateChange)
      {
        return;
      }
      base.OnSelectedIndexChanged(e);
      Invalidate();
    }



    /// <summary>
    /// Called when a control is added.
    /// This function is overridden to set the default back color of the tab.
    /// </summary>
    /// <param name="e">Control event args</param>
    protected override void OnControlAdded(ControlEventArgs e)
    {
      base.OnControlAdded(e);
      // Only applies while hosted in the designer.
      if (DesignMode && e.Control is TabPage)
      {
        TabPage page = (TabPage)e.Control;
        if (page.BackColor == this.selectedTabBackColor)
        {
          page.BackColor = this.selectedTabBackColor;
        }
      }
    }

    #endregion

    #region Drawing Helpers
    private void PaintTransparentBackground(Graphics graphics,
      Rectangle clipRect)
    {
      // Clears to transparent, then asks the parent to paint its background and content into this
      // graphics so the parent shows through.
      graphics.Clear(Color.Transparent);
      if (Parent != null)
      {
        // The clip rectangle is moved into the parent's coordinates, and the transform shifts
        // drawing back by Location, so the parent's pixels land where this control sits.
        clipRect.Offset(Location);
        PaintEventArgs e2 = new PaintEventArgs(graphics, clipRect);
        GraphicsState state = graphics.Save();
        graphics.SmoothingMode = SmoothingMode.HighSpeed;
        try
        {
          graphics.TranslateTransform(-Location.X, -Location.Y);
          this.InvokePaintBackground(this.Parent, e2);
          this.InvokePaint(this.Parent, e2);
        }
        finally
        {
          // Restoring the saved state undoes the translation and smoothing mode before the tabs
          // are drawn.
          graphics.Restore(state);
          clipRect.Offset(-Location.X, -Location.Y);
        }
      }
    }

    private Rectangle GetTabPageRect()
    {
      // With no tabs, the empty rectangle makes the Top case cover the whole client area.
      Rectangle tabArea = TabCount == 0 ? Rectangle.Empty : GetTabRect(0);
      Rectangle BackPane = DisplayRectangle;
      // For top tabs the page area starts at the bottom of the first tab's rectangle; for bottom
      // tabs it ends one pixel above the tab strip. Other alignments use DisplayRectangle.
      if (Alignment == TabAlignment.Top)
      {
        BackPane = new Rectangle(0, tabArea.Bottom,
          ClientRectangle.Width,
          ClientRectangle.Height - tabArea.Bottom);
      }
      else if (Alignment == TabAlignment.Bottom)
      {
        BackPane = new Rectangle(0, 0,
          ClientRectangle.Width,
          ClientRectangle.Height - tabArea.Height - 1);
      }
      return BackPane;
    }

    private Rectangle GetTabDrawRect(int Index)
    {
      // Starts from the native tab rectangle and stretches it so the drawn tab reaches the
      // control's edge on the strip side.
      Rectangle actLocation = GetTabRect(Index);

      // Workaround for bug in Tab control
      // http://bugs.winehq.org/show_bug.cgi?id=5841
      if (Index == 0 || GetTabRect(Index - 1).Left < 0)
      {
        // Index == 0 is tested first, so GetTabRect(-1) is never called. A tab whose left
        // neighbour starts at a negative x is also treated as the first visible one and widened to
        // start at x 0.
        actLocation = new Rectangle(0, actLocation.Top,
          actLocation.Width + actLocation.Left, actLocation.Height);
      }
      // End Tab control workaround

      if (Alignment == TabAlignment.Bottom)
      {
        // Bottom tabs are extended down to the control's bottom edge.
        actLocation.Height = actLocation.Height +
          (ClientRectangle.Height - actLocation.Bottom);
      }
      else
      {
        // Top tabs are extended up to y 0, so for a tab at Top 2 with Height 20 the drawn
        // rectangle runs from 0 to 22.
        actLocation = new Rectangle(actLocation.Left, 0,
          actLocation.Width, actLocation.Height + actLocation.Top);
      }

      return actLocation;
    }

    private Color GetTabSelectedBackColor(int Index)
    {
      if (Index < TabCount)
      {
        Color Selected = TabPages[Index].BackColor;
        // The page's own BackColor is used only when it is set and fully opaque; otherwise the
        // control-wide selected color applies.
        if (Selected.IsEmpty || Selected.A < 255)
        {
          Selected = selectedTabBackColor;
        }
        return Selected;
      }

      return selectedTabBackColor;
    }

    private Color GetTabSelectedTextColor(int Index)
    {
      if (Index < TabCount)
      {
        Color Selected = TabPages[Index].ForeColor;
        // A page ForeColor equal to ControlText is treated as unset, so the control's selected
        // text color wins over the usual default.
        if (Selected.IsEmpty || Selected.A < 255 ||
          Selected == SystemColors.ControlText)
        {
          Selected = selectedTabTextColor;
        }
        return Selected;
      }
      return selectedTabTextColor;
    }

    private Bitmap GetTabImageWithIndex(int TabIndex)
    {
      // The first entry with a matching index wins; an index of -1, such as a page not found,
      // matches only entries left at their default -1.
      foreach (TabImageEntry Entry in tabImages)
      {
        if (Entry.TabPageIndex == TabIndex)
        {
          return Entry.Image;
        }
      }

      return null;
    }

    private void DrawTab(Graphics g, int TabIndex)
    {
      if (spacingPixels == -1)
      {
        // At 96 DPI this gives round(3.12) = 3 pixels between image and text; the value is cached
        // after the first paint.
        spacingPixels = Convert.ToInt32(.0325 * g.DpiX);
      }

      bool Selected = SelectedIndex == TabIndex;
      bool Enabled = IsTabEnabled(TabIndex);
      Rectangle actLocation = GetTabDrawRect(TabIndex);
      TabPage Page = TabPages[TabIndex];
      string Text = Page.Text;
      Color Back = Selected ?
        GetTabSelectedBackColor(TabIndex) : unselectedTabBackColor;
      Color Fore = Selected ?
        GetTabSelectedTextColor(TabIndex) : unselectedTabTextColor;
      if (!Enabled)
      {
        // Disabled tabs draw their text at half alpha over the tab background.
        Fore = Color.FromArgb(128, Fore);
      }

      // Draw the tab border with normal GDI+
      Rectangle drawTab = actLocation;
      // Unselected tabs lose one pixel on the page side when a border is shown: the top edge for
      // top tabs, the bottom edge for bottom tabs.
      if (ShowBorder && !Selected)
      {
        if (Alignment == TabAlignment.Top)
        {
          drawTab = new Rectangle(drawTab.Left, drawTab.Top + 1, drawTab.Width, drawTab.Height - 1);
        }
        else if (Alignment == TabAlignment.Bottom)
        {
          drawTab = new Rectangle(drawTab.Left, drawTab.Top, drawTab.Width, drawTab.Height - 1);
        }
      }

      using (SolidBrush tabBack = new SolidBrush(Back))
      {
        g.FillRectangle(tabBack, drawTab);
      }

      Rectangle textRect = actLocation;
      // The default padding 2,2,0,2 turns an 80x26 tab into a 78x22 text area offset by 2,2. With
      // the border shown, Inflate then makes it 76x20 at 3,3.
      textRect = new Rectangle(textRect.Left + contentPad.Left,
        textRect.Top + contentPad.Top,
        textRect.Width - contentPad.Horizontal,
        textRect.Height - contentPad.Vertical);

      if (showBorder)
      {
        textRect.Inflate(-1, -1);
      }

      // Draw the tab image if applicable
      Bitmap tabImage = GetTabImage(Page);
      if (tabImage != null)
      {
        // Draw the image on the left side, but keep it vertical centered
        Rectangle imageRect = UserInterface.UI.CalculateZoomedRect(textRect,
          tabImage.Width,
          tabImage.Height,
          StringAlignment.Near,
          StringAlignment.Center,
          1d);

        PixelOffsetMode savePixelOffsetMode = g.PixelOffsetMode;
        g.PixelOffsetMode = PixelOffsetMode.HighQuality;
        g.InterpolationMode = InterpolationMode.HighQualityBicubic;

        System.Drawing.Imaging.ImageAttributes imagAttrs = null;
        if (!Enabled)
        {
          // Grayscale matrix: each output channel takes 0.3 red + 0.59 green + 0.11 blue, the
          // common luminance weights, and alpha is cut to a third so disabled images look faded.
          System.Drawing.Imaging.ColorMatrix grayscaleMatrix =
            new System.Drawing.Imaging.ColorMatrix(new float[][] {
                   new float[] {0.3f,  0.3f,  0.3f,  0, 0},
                   new float[] {0.59f, 0.59f, 0.59f, 0, 0},
                   new float[] {0.11f, 0.11f, 0.11f, 0, 0},
                   new float[] {0,     0,     0,     0.33f, 0},
                   new float[] {0,     0,     0,     0, 1}
                });
          imagAttrs = new System.Drawing.Imaging.ImageAttributes();
          imagAttrs.SetColorMatrix(grayscaleMatrix,
            System.Drawing.Imaging.ColorMatrixFlag.Default,
            System.Drawing.Imaging.ColorAdjustType.Bitmap);
        }

        // The source rectangle covers the whole bitmap, so the image is scaled into imageRect;
        // imagAttrs is null for enabled tabs, which draws it unchanged.
        g.DrawImage(tabImage, imageRect, 0, 0, tabImage.Width,
          tabImage.Height, GraphicsUnit.Pixel, imagAttrs);
        // The text area shifts right past the image plus the DPI-based gap, and shrinks by the
        // same amount.
        textRect.X += imageRect.Width + spacingPixels;
        textRect.Width -= imageRect.Width + spacingPixels;
        g.PixelOffsetMode = savePixelOffsetMode;

        if (imagAttrs != null)
        {
          imagAttrs.Dispose();
        }
      }


      using (SolidBrush foreBrush = new SolidBrush(Fore))
      {
        using (StringFormat format = new StringFormat())
        {
          format.LineAlignment = StringAlignment.Center;
          format.Alignment = StringAlignment.Near;
          // Single-line text, centered vertically and cut with an ellipsis when it is wider than
          // the tab.
          format.Trimming = StringTrimming.EllipsisCharacter;
          format.FormatFlags = StringFormatFlags.NoWrap;
          g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
          g.DrawString(Text, this.Font, foreBrush, textRect, format);
        }
      }

      // The selected tab gets three border sides; the side facing the page is left open to join
      // the gap OnPaint leaves in the page border.
      if (Selected && showBorder)
      {
        using (SolidBrush foreBrush2 = new SolidBrush(borderColor))
        {
          if (Alignment == TabAlignment.Top)
          {
            g.FillRectangle(foreBrush2, new Rectangle(actLocation.Left, actLocation.Top, actLocation.Width, 1));
            g.FillRectangle(foreBrush2, new Rectangle(actLocation.Left, actLocation.Top, 1, actLocation.Height));
            g.FillRectangle(foreBrush2, new Rectangle(actLocation.Right - 1, actLocation.Top, 1, actLocation.Height));
          }
          else if (Alignment == TabAlignment.Bottom)
          {
            g.FillRectangle(foreBrush2, new Rectangle(actLocation.Left, actLocation.Bottom - 1, actLocation.Width, 1));
            g.FillRectangle(foreBrush2, new Rectangle(actLocation.Left, actLocation.Top, 1, actLocation.Height));
            g.FillRectangle(foreBrush2, new Rectangle(actLocation.Right - 1, actLocation.Top, 1, actLocation.Height));
          }
        }
      }
    }
    #endregion
  }

  /// <summary>
  /// Hidden from the designer tray; entries are only reached through the TabImages collection
  /// editor.
  /// </summary>
  [DesignTimeVisible(false)]
  public class TabImageEntry : Component
  {
    [DefaultValue(typeof(Bitmap), null)]
    public Bitmap Image
    {
      get
      {
        return bitmap;
      }
      set
      {
        bitmap = value;
      }
    }
    private Bitmap bitmap = null;

    /// <summary>
    /// Index into the tab order; the default -1 matches no tab until it is set.
    /// </summary>
    public int TabPageIndex
    {
      get
      {
        return tabIndex;
      }
      set
      {
        tabIndex = value;
      }
    }
    private int tabIndex = -1;
  }

  public class TabImageEditor : CollectionEditor
  {
    public TabImageEditor(Type type) : base(type)
    {

    }


    /// <summary>
    /// After the base collection editor returns, the owning control is invalidated so the designer
    /// surface redraws the changed images right away.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      FlatTabs tabControl = null;
      // The cast is done only when the edited instance is a FlatTabs; otherwise editing proceeds
      // without the repaint.
      if (context.Instance is FlatTabs)
      {
        tabControl = (FlatTabs)context.Instance;
      }

      object result = base.EditValue(context, provider, value);

      if (tabControl != null)
      {
        tabControl.Invalidate();
      }
      return result;
    }
  }
}
