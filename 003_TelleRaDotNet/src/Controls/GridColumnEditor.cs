/*
 * Base editor control that a grid positions over a cell to edit it. ShowEditor records the grid,
 * row and column, reparents the control onto the grid and shows it. AcceptValue validates through
 * the grid, writes the value and closes, while CancelEdit just closes. Closing clears the recorded
 * row, column and grid before notifying the grid, so a null CurrentGrid means no edit is in
 * progress. Subclasses override the virtual members to change click behaviour, drawing and how a
 * value is shown.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace TelleRa.DotNet.Controls
{
    [ToolboxItem(false)]
    public class GridColumnEditor : Control
    {
        private IEditableGrid currentGrid;
        private int row;
        private int column;
        public IEditableGrid CurrentGrid { get { return currentGrid; } }
        public int Row { get { return row; } }
        public int Column { get { return column; } }
        /// <summary>
        /// Reads the grid's row data at Row - 1, while validation and ChangeCellValue receive Row
        /// as is. It throws until ShowEditor has been called and again after the editor closes.
        /// </summary>
        public object OriginalValue
        {
            get
            {
                if (row == -1 || column == -1 || currentGrid == null) throw new Exception("There is no grid currently being edited.");
                return ((InfoGrid)currentGrid).GetRowDataAt(row - 1)[column];
            }
        }
        /// <summary>
        /// The delete and push button editors override this to true.
        /// </summary>
        public virtual bool SingleClickEdit { get { return false; } }
        public virtual void ShowError(string ErrorMessage)
        {
            Err.ShowError(this, ErrorMessage, MessageBoxIcon.None);
        }
        public virtual void ShowEditor(IEditableGrid ParentGrid, Rectangle CellBounds, int Row, int Column)
        {
            row = Row;
            column = Column;
            currentGrid = ParentGrid;
            // The grid is cast to InfoGrid here and in OriginalValue, so ParentGrid must be an
            // InfoGrid control.
            Parent = (InfoGrid)ParentGrid;
            Bounds = CellBounds;
            Visible = true;
            Focus();
            // Focus moves on to the first child control when there is one, so composite editors
            // receive keys directly.
            if (Controls.Count > 0) Controls[0].Focus();
        }
        /// <summary>
        /// Returns false without writing anything when no edit is open or when validation throws.
        /// In the latter case the exception message is shown and focus stays on the editor. The
        /// value written is the one returned by ValidateUserValue, not NewValue as passed in.
        /// </summary>
        public virtual bool AcceptValue(object NewValue)
        {
            if (currentGrid == null) return false;
            try
            {
                NewValue = currentGrid.ValidateUserValue(row, column, NewValue);
            }
            catch (Exception ex)
            {
                ShowError("The value entered is not valid: " + ex.Message);
                Focus();
                return false;
            }
            currentGrid.ChangeCellValue(row, column, NewValue);
            CloseEditor(false);
            return true;
        }
        public virtual void CancelEdit()
        {
            CloseEditor(true);
        }
        /// <summary>
        /// The fields are cleared before the grid is focused and notified. Any handler reached from
        /// those calls, such as the step dropdown's Closing handler, then sees CurrentGrid as null
        /// and does not commit or cancel a second time.
        /// </summary>
        private void CloseEditor(bool Canceled)
        {
            int oldRow = row;
            int oldColumn = column;
            row = -1;
            column = -1;
            IEditableGrid oldGrid = currentGrid;
            currentGrid = null;
            if (oldGrid != null)
            {
                ((Control)oldGrid).Focus();
                // A cancelled edit only calls CancelEdit on the grid. A committed one calls
                // FinishEdit and then AfterCellEdit with the row and column that were being
                // edited.
                if (Canceled) oldGrid.CancelEdit();
                else
                {
                    oldGrid.FinishEdit();
                    oldGrid.AfterCellEdit(oldRow, oldColumn);
                }
            }
            currentGrid = null;
            Visible = false;
        }
        /// <summary>
        /// With an open edit the grid formats the value, using Row - 1, and a null result becomes
        /// an empty string. With no edit the value's own ToString is used. The result is never
        /// null; for example, null with no grid gives "".
        /// </summary>
        public string GetEditDisplayValue(object CellValue)
        {
            string result = null;
            if (currentGrid != null)
            {
                object cellValue = currentGrid.GetCellDisplayValue(row - 1, column, CellValue);
                result = cellValue == null ? "" : cellValue.ToString();
            }
            else if(CellValue != null) result = CellValue.ToString();
            if (result != null) return result;
            return "";
        }
        public string GetEditValue(object EditValue)
        {
            string result = null;
            if (currentGrid != null)
            {
                result = currentGrid.GetCellEditValue(row - 1, column, EditValue);
            }
            else if (EditValue != null) result = EditValue.ToString();
            if (result != null) return result;
            return "";
        }
        /// <summary>
        /// Base editors return null; the step dropdown returns the entry's display text.
        /// </summary>
        public virtual string GetDisplayValueOfEntry(object CellValue)
        {
            return null;
        }
        /// <summary>
        /// The base setter discards the value and the getter always returns false.
        /// </summary>
        public virtual bool UseDesktopStyling { get { return false; } set { } }
    }
}
