#region Using Directives



#endregion

namespace PdfSharp
{
    /// <summary>
    /// Specifies the orientation of a page
    /// </summary>
    internal enum PageOrientation
    {
        /// <summary>
        /// Portrait is 0, so an unset orientation means Portrait.
        /// </summary>
        Portrait = 0,
        Landscape = 1
    }
}
