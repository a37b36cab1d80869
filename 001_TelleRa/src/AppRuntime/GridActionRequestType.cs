namespace TelleRa.AppRuntime
{
    /// <summary>
    /// Backed by a byte; each value identifies one kind of grid action.
    /// </summary>
    public enum GridActionRequestType : byte
    {
        CurrentRowChange = 0,
        CheckboxClick = 1,
        FunctionButtonClick = 2,
        UserSort = 3,
        GridCellEdit = 4,
        RowPositionChange = 5,
        /// <summary>
        /// A click on the picture of a picture cell.
        /// </summary>
        PictureInImage = 6
    }
}
