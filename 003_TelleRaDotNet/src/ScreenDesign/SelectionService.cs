/*
 * Keeps the design surface's selection as a list in pick order plus a separate primary component.
 * SetSelectedComponents resolves the selection type and builds the new list and primary on copies.
 * Only when either differs does it raise SelectionChanging, swap them in and raise
 * SelectionChanged. Removing a component from the host removes it from the selection through the
 * same path, so listeners also hear about deletions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// The design surface's selection. It keeps the components in the order they were picked
    /// (GetOrderedSelection); GetSelectedComponents gives the primary selection first.
    /// </summary>
    public class SelectionService : ISelectionService
    {
        /// <summary>
        /// Pick order, with no duplicates or nulls.
        /// </summary>
        private List<object> selection = new List<object>();
        /// <summary>
        /// Null only when the selection is empty, since every change falls back to the first
        /// component.
        /// </summary>
        private object primarySelection;

        public SelectionService(DesignerHost Host)
        {
            Host.ComponentRemoved += new ComponentEventHandler(host_ComponentRemoved);
        }

        public event EventHandler SelectionChanged;
        public event EventHandler SelectionChanging;

        /// <summary>
        /// The selected components in the order they were picked.
        /// </summary>
        public ICollection GetOrderedSelection()
        {
            // A copy, so callers cannot alter the stored list.
            return selection.ToArray();
        }

        public bool GetComponentSelected(object Component)
        {
            return selection.Contains(Component);
        }

        public ICollection GetSelectedComponents()
        {
            List<object> result = new List<object>(selection);
            if (primarySelection != null)
            {
                // The primary is moved to the front; the rest keep pick order.
                result.Remove(primarySelection);
                result.Insert(0, primarySelection);
            }
            return result.ToArray();
        }

        public object PrimarySelection
        {
            get { return primarySelection; }
        }

        public int SelectionCount
        {
            get { return selection.Count; }
        }

        public void SetSelectedComponents(ICollection Components)
        {
            SetSelectedComponents(Components, SelectionTypes.Auto);
        }

        /// <summary>
        /// Auto picks Toggle while Ctrl or Shift is held, makes an already selected single
        /// component primary, and otherwise replaces the selection.
        /// </summary>
        public void SetSelectedComponents(ICollection Components, SelectionTypes SelectionType)
        {
            // Nulls and repeated components are dropped before any mode is applied.
            List<object> items = new List<object>();
            if (Components != null)
            {
                foreach (object o in Components)
                {
                    if (o != null && !items.Contains(o))
                    {
                        items.Add(o);
                    }
                }
            }

            if ((SelectionType & SelectionTypes.Auto) == SelectionTypes.Auto)
            {
                // Reads the keys held when the call is made.
                if ((Control.ModifierKeys & (Keys.Control | Keys.Shift)) != Keys.None)
                {
                    SelectionType = SelectionTypes.Toggle;
                }
                else if (items.Count == 1 && selection.Contains(items[0]))
                {
                    // Example: clicking one control that is already part of a multiple selection
                    // keeps the selection and only makes that control primary.
                    SelectionType = SelectionTypes.Primary;
                }
                else
                {
                    SelectionType = SelectionTypes.Replace;
                }
            }

            List<object> newSelection = new List<object>(selection);
            object newPrimary = primarySelection;
            // Toggle, Add and Remove are tested in that order, so a combined flag value takes the
            // first that matches.
            if ((SelectionType & SelectionTypes.Toggle) == SelectionTypes.Toggle)
            {
                foreach (object o in items)
                {
                    // Selected components are removed and others appended; the last one appended
                    // becomes primary.
                    if (newSelection.Remove(o))
                    {
                        if (newPrimary == o)
                        {
                            newPrimary = null;
                        }
                    }
                    else
                    {
                        newSelection.Add(o);
                        newPrimary = o;
                    }
                }
            }
            else if ((SelectionType & SelectionTypes.Add) == SelectionTypes.Add)
            {
                foreach (object o in items)
                {
                    if (!newSelection.Contains(o))
                    {
                        newSelection.Add(o);
                    }
                    // Every item, even one already selected, becomes primary in turn, so the last
                    // item ends as primary.
                    newPrimary = o;
                }
            }
            else if ((SelectionType & SelectionTypes.Remove) == SelectionTypes.Remove)
            {
                foreach (object o in items)
                {
                    newSelection.Remove(o);
                    if (newPrimary == o)
                    {
                        newPrimary = null;
                    }
                }
            }
            else if ((SelectionType & SelectionTypes.Primary) == SelectionTypes.Primary && items.Count == 1 && newSelection.Contains(items[0]))
            {
                // Primary applies only to a single component that is already selected; anything
                // else falls through to replacing the selection.
                newPrimary = items[0];
            }
            else
            {
                // Replace also handles an empty or null collection, which clears the selection.
                newSelection = items;
                newPrimary = items.Count > 0 ? items[0] : null;
            }
            // Example: with A and B selected and B primary, toggling B leaves A, and A becomes
            // primary.
            if (newPrimary == null && newSelection.Count > 0)
            {
                newPrimary = newSelection[0];
            }

            // Compared in order, so the same components in a different pick order count as a
            // change.
            bool changed = newPrimary != primarySelection || newSelection.Count != selection.Count;
            for (int i = 0; !changed && i < newSelection.Count; i++)
            {
                changed = newSelection[i] != selection[i];
            }
            if (!changed)
            {
                return;
            }

            // Raised before the swap, so SelectionChanging handlers still see the old selection.
            if (SelectionChanging != null)
            {
                SelectionChanging(this, EventArgs.Empty);
            }
            selection = newSelection;
            primarySelection = newPrimary;
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        private void host_ComponentRemoved(object sender, ComponentEventArgs e)
        {
            if (selection.Contains(e.Component))
            {
                // Goes through Remove, so the primary moves on and both events fire as for any
                // other change.
                SetSelectedComponents(new object[] { e.Component }, SelectionTypes.Remove);
            }
        }
    }
}
