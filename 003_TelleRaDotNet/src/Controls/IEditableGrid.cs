/*
 * Per-cell hooks for an editable grid, addressed by row and column: edit and display conversion,
 * validation of a new value, value change, and end-of-edit notices.
 */
namespace TelleRa.DotNet.Controls
{
    public interface IEditableGrid
    {
        string GetCellEditValue(int Row, int Column, object CellValue);
        object GetCellDisplayValue(int Row, int Column, object CellValue);
        object ValidateUserValue(int Row, int Column, object NewValue);
        void ChangeCellValue(int Row, int Column, object Value);
        void CancelEdit();
        void FinishEdit();
        void AfterCellEdit(int Row, int Column);
    }
}
