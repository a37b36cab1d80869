using System.Drawing;

namespace TelleRa.DotNet.Controls
{
    /// <summary>
    /// Utility class that stores a bitmap and it's rectangle. Used within the menu control.
    /// </summary>
    internal class ClientMenuEntry
    {
        internal string name;
        internal string displayName;
        internal Bitmap image;
        /// <summary>
        /// imageRect is not set by the constructor and stays empty until assigned elsewhere.
        /// </summary>
        internal Rectangle rect, imageRect;
        internal bool Visible;
        /// <summary>
        /// Toggled defaults to false, since the constructor never sets it.
        /// </summary>
        internal bool Toggled;

        /// <summary>
        /// Creates a new ClientMenuEntry. A Bitmap to be used optically, a string name to be treated internally and a rectangle where the entry is included.
        /// </summary>
        /// <param name="Name">Internal name</param>
        /// <param name="DisplayName">Name to be displayed</param>
        /// <param name="Image">Image to be used as background of the entry</param>
        /// <param name="MenuItemRectangle">Rectangle in which the entry is located</param>
        internal ClientMenuEntry(string Name, string DisplayName, Bitmap Image, Rectangle MenuItemRectangle)
        {
            this.name = Name;
            this.displayName = DisplayName;
            this.image = Image;
            this.rect = MenuItemRectangle;
            // New entries start visible; Visible is the only state flag the constructor sets
            // explicitly.
            this.Visible = true;
        }
    }
}
