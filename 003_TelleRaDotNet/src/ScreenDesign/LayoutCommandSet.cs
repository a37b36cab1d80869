/*
 * Registers layout commands with a menu command service and runs them on the current selection of
 * an IDesignerHost. AddTo builds one instance whose handlers share the host, its selection service
 * and the tab-order state, and it skips any command ID the service already holds. Each handler
 * reads the selection through GetSelection and uses its first control as the reference. The
 * handlers that move or size write each new value through SetProperty, inside a transaction
 * committed in a finally block. Tab order works differently: it toggles a mode that listens to
 * selection changes until it is switched off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// The format commands the screen designer invokes by ID (align, same size, equal spacing,
    /// centre, z-order, tab order) for hosts whose designers do not register them (Mono's only
    /// bring cut, copy, paste, delete and select all). Each change is made through the
    /// property descriptors inside one host transaction, so it is recorded like a mouse edit.
    /// Locked controls (the children of a group) are not moved or sized.
    /// </summary>
    internal class LayoutCommandSet
    {
        /// <summary>
        /// Grid pitch in pixels, used by AlignToGrid.
        /// </summary>
        private const int GridSize = 8;
        private IDesignerHost host;
        private ISelectionService selectionService;
        private MenuCommand tabOrderCommand;
        /// <summary>
        /// Tab index given to the next control picked in tab order mode.
        /// </summary>
        private int nextTabIndex;
        /// <summary>
        /// Last control numbered, so picking it again as primary does not number it twice.
        /// </summary>
        private object lastPicked;

        private LayoutCommandSet(IDesignerHost Host)
        {
            host = Host;
            selectionService = (ISelectionService)Host.GetService(typeof(ISelectionService));
        }

        public static void AddTo(IDesignerHost Host, IMenuCommandService MenuService)
        {
            LayoutCommandSet set = new LayoutCommandSet(Host);
            EventHandler align = new EventHandler(set.OnAlign);
            set.Add(MenuService, StandardCommands.AlignLeft, align);
            set.Add(MenuService, StandardCommands.AlignRight, align);
            set.Add(MenuService, StandardCommands.AlignTop, align);
            set.Add(MenuService, StandardCommands.AlignBottom, align);
            set.Add(MenuService, StandardCommands.AlignToGrid, align);
            set.Add(MenuService, StandardCommands.SizeToControlWidth, new EventHandler(set.OnSameSize));
            set.Add(MenuService, StandardCommands.SizeToControlHeight, new EventHandler(set.OnSameSize));
            set.Add(MenuService, StandardCommands.HorizSpaceMakeEqual, new EventHandler(set.OnSpaceEqual));
            set.Add(MenuService, StandardCommands.VertSpaceMakeEqual, new EventHandler(set.OnSpaceEqual));
            set.Add(MenuService, StandardCommands.CenterHorizontally, new EventHandler(set.OnCenterHorizontally));
            set.Add(MenuService, StandardCommands.BringToFront, new EventHandler(set.OnZOrder));
            set.Add(MenuService, StandardCommands.SendToBack, new EventHandler(set.OnZOrder));
            // Add returns null when the service already has a TabOrder command, so this field
            // stays null and this set never wires OnTabOrder.
            set.tabOrderCommand = set.Add(MenuService, StandardCommands.TabOrder, new EventHandler(set.OnTabOrder));
        }

        private MenuCommand Add(IMenuCommandService MenuService, CommandID ID, EventHandler Handler)
        {
            // An existing registration wins, so commands provided by the host's designers stay in
            // place.
            if (MenuService.FindCommand(ID) != null)
            {
                return null;
            }
            MenuCommand command = new MenuCommand(Handler, ID);
            MenuService.AddCommand(command);
            return command;
        }

        /// <summary>
        /// The selected controls, primary selection first, without the page itself and, when
        /// asked, without locked controls.
        /// </summary>
        private List<Control> GetSelection(bool SkipLocked)
        {
            List<Control> controls = new List<Control>();
            foreach (object o in selectionService.GetSelectedComponents())
            {
                Control c = o as Control;
                // Non-control components and the root component are skipped, so the page itself is
                // never moved, sized or renumbered.
                if (c == null || c == host.RootComponent)
                {
                    continue;
                }
                if (SkipLocked)
                {
                    // Read through the descriptor; a control without a Locked property counts as
                    // unlocked.
                    PropertyDescriptor locked = TypeDescriptor.GetProperties(c)["Locked"];
                    if (locked != null && Convert.ToBoolean(locked.GetValue(c)))
                    {
                        continue;
                    }
                }
                controls.Add(c);
            }
            return controls;
        }

        private void SetProperty(Control Control, string Name, object Value)
        {
            // A control with no property of that name is left unchanged, with no error.
            PropertyDescriptor property = TypeDescriptor.GetProperties(Control)[Name];
            if (property != null)
            {
                property.SetValue(Control, Value);
            }
        }

        private void OnAlign(object sender, EventArgs e)
        {
            CommandID id = ((MenuCommand)sender).CommandID;
            List<Control> controls = GetSelection(true);
            if (controls.Count == 0)
            {
                return;
            }
            // The first unlocked control is the reference; when the primary selection is locked,
            // the next unlocked control takes its place.
            Control primary = controls[0];
            DesignerTransaction transaction = host.CreateTransaction("Align");
            try
            {
                foreach (Control c in controls)
                {
                    Point location = c.Location;
                    if (id == StandardCommands.AlignLeft)
                    {
                        location.X = primary.Left;
                    }
                    else if (id == StandardCommands.AlignRight)
                    {
                        // Example: with the reference's Right at 200, a control 50 wide moves to X
                        // 150, so the right edges meet.
                        location.X = primary.Right - c.Width;
                    }
                    else if (id == StandardCommands.AlignTop)
                    {
                        location.Y = primary.Top;
                    }
                    else if (id == StandardCommands.AlignBottom)
                    {
                        location.Y = primary.Bottom - c.Height;
                    }
                    else
                    {
                        // Rounds each coordinate to the nearest multiple of 8, with halves going
                        // to the even multiple. (13, 20) becomes (16, 16), since 13/8 = 1.625
                        // rounds to 2 and 20/8 = 2.5 rounds to 2.
                        location = new Point((int)Math.Round(location.X / (double)GridSize) * GridSize, (int)Math.Round(location.Y / (double)GridSize) * GridSize);
                    }
                    // Positions that do not change are not written, so controls already in place
                    // record no change.
                    if (location != c.Location)
                    {
                        SetProperty(c, "Location", location);
                    }
                }
            }
            finally
            {
                // Committed in finally, so the transaction is closed even if a property set
                // throws.
                transaction.Commit();
            }
        }

        private void OnSameSize(object sender, EventArgs e)
        {
            bool width = ((MenuCommand)sender).CommandID == StandardCommands.SizeToControlWidth;
            List<Control> controls = GetSelection(true);
            // Needs a reference plus at least one other control to resize.
            if (controls.Count < 2)
            {
                return;
            }
            Control primary = controls[0];
            DesignerTransaction transaction = host.CreateTransaction("Size");
            try
            {
                // Starts at 1 because the reference control keeps its size.
                for (int i = 1; i < controls.Count; i++)
                {
                    Control c = controls[i];
                    SetProperty(c, "Size", width ? new Size(primary.Width, c.Height) : new Size(c.Width, primary.Height));
                }
            }
            finally
            {
                transaction.Commit();
            }
        }

        /// <summary>
        /// Keeps the first and last control (by position) where they are and spaces the others
        /// so the gaps between neighbours are equal.
        /// </summary>
        private void OnSpaceEqual(object sender, EventArgs e)
        {
            bool horizontal = ((MenuCommand)sender).CommandID == StandardCommands.HorizSpaceMakeEqual;
            List<Control> controls = GetSelection(true);
            // With fewer than three controls there is nothing between the two fixed ends.
            if (controls.Count < 3)
            {
                return;
            }
            controls.Sort(delegate(Control a, Control b) { return horizontal ? a.Left.CompareTo(b.Left) : a.Top.CompareTo(b.Top); });
            Control first = controls[0];
            Control last = controls[controls.Count - 1];
            // Example: controls at Left 0 (width 20), 50 (width 10) and 100 (width 20) give span
            // 120, used 50 and gap (120 - 50) / 2 = 35.
            int span = horizontal ? last.Right - first.Left : last.Bottom - first.Top;
            int used = 0;
            foreach (Control c in controls)
            {
                used += horizontal ? c.Width : c.Height;
            }
            double gap = (span - used) / (double)(controls.Count - 1);
            DesignerTransaction transaction = host.CreateTransaction("Spacing");
            try
            {
                // Continuing the example: position starts at 20 and the middle control goes to 55.
                // Position then becomes 65, and 65 + 35 lands on the last control's Left of 100.
                double position = horizontal ? first.Right : first.Bottom;
                for (int i = 1; i < controls.Count - 1; i++)
                {
                    Control c = controls[i];
                    position += gap;
                    // The running position stays a double and only each placement is rounded, so
                    // rounding does not build up across controls.
                    int at = (int)Math.Round(position);
                    SetProperty(c, "Location", horizontal ? new Point(at, c.Top) : new Point(c.Left, at));
                    position += horizontal ? c.Width : c.Height;
                }
            }
            finally
            {
                transaction.Commit();
            }
        }

        /// <summary>
        /// Moves the selection as one block to the middle of its parent's width.
        /// </summary>
        private void OnCenterHorizontally(object sender, EventArgs e)
        {
            List<Control> controls = GetSelection(true);
            // The first control's parent is taken as the parent of the whole block.
            if (controls.Count == 0 || controls[0].Parent == null)
            {
                return;
            }
            Rectangle bounds = controls[0].Bounds;
            foreach (Control c in controls)
            {
                bounds = Rectangle.Union(bounds, c.Bounds);
            }
            // Example: a parent 300 wide and a block at Left 10 that is 100 wide give offset (300
            // - 100) / 2 - 10 = 90, so the block's left edge moves to 100.
            int offset = (controls[0].Parent.ClientSize.Width - bounds.Width) / 2 - bounds.Left;
            DesignerTransaction transaction = host.CreateTransaction("Center");
            try
            {
                foreach (Control c in controls)
                {
                    SetProperty(c, "Location", new Point(c.Left + offset, c.Top));
                }
            }
            finally
            {
                transaction.Commit();
            }
        }

        private void OnZOrder(object sender, EventArgs e)
        {
            bool front = ((MenuCommand)sender).CommandID == StandardCommands.BringToFront;
            // Locked controls are included, since restacking changes neither position nor size.
            List<Control> controls = GetSelection(false);
            if (controls.Count == 0)
            {
                return;
            }
            // Moved in their current stacking order, so they keep it among themselves.
            controls.Sort(delegate(Control a, Control b)
            {
                int ia = a.Parent == null ? 0 : a.Parent.Controls.GetChildIndex(a);
                int ib = b.Parent == null ? 0 : b.Parent.Controls.GetChildIndex(b);
                // Child index 0 is frontmost, and each call moves a control to one end, so the
                // control handled last ends up at that end. Bringing to front handles the hindmost
                // first; sending to back handles the frontmost first.
                return front ? ib.CompareTo(ia) : ia.CompareTo(ib);
            });
            DesignerTransaction transaction = host.CreateTransaction(front ? "Bring to Front" : "Send to Back");
            try
            {
                foreach (Control c in controls)
                {
                    if (front)
                    {
                        // Changes stacking directly, not through a property descriptor.
                        c.BringToFront();
                    }
                    else
                    {
                        c.SendToBack();
                    }
                }
            }
            finally
            {
                transaction.Commit();
            }
        }

        /// <summary>
        /// Switches tab order mode. While it is on, each control picked gets the next tab
        /// index, starting at 0; the mode starts with the page selected, so the first control
        /// picked counts too.
        /// </summary>
        private void OnTabOrder(object sender, EventArgs e)
        {
            // Each invocation flips the command's check mark, which also holds the mode's on or
            // off state.
            tabOrderCommand.Checked = !tabOrderCommand.Checked;
            if (tabOrderCommand.Checked)
            {
                nextTabIndex = 0;
                // The root is selected and recorded before subscribing, so this reselection is not
                // counted and the next pick differs from lastPicked.
                selectionService.SetSelectedComponents(new object[] { host.RootComponent }, SelectionTypes.Replace);
                lastPicked = host.RootComponent;
                selectionService.SelectionChanged += new EventHandler(selectionService_SelectionChanged);
            }
            else
            {
                // Removing a new delegate for the same method and target unsubscribes the handler
                // added when the mode was turned on.
                selectionService.SelectionChanged -= new EventHandler(selectionService_SelectionChanged);
            }
        }

        private void selectionService_SelectionChanged(object sender, EventArgs e)
        {
            Control picked = selectionService.PrimarySelection as Control;
            // Ignores non-control selections, a repeat of the last pick and the page itself.
            if (picked == null || picked == lastPicked || picked == host.RootComponent)
            {
                return;
            }
            lastPicked = picked;
            DesignerTransaction transaction = host.CreateTransaction("Tab Order");
            try
            {
                // Each pick is numbered in its own transaction, so each recorded change covers one
                // control.
                SetProperty(picked, "TabIndex", nextTabIndex++);
            }
            finally
            {
                transaction.Commit();
            }
        }
    }
}
