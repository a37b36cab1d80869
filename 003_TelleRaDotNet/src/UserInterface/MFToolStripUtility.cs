using System.Windows.Forms;

namespace TelleRa.DotNet
{
    public static class MFToolStripUtility
    {
        /// <summary>
        /// The command name of a menu or toolbar item, which is its name ("" for none).
        /// </summary>
        public static string GetCommandName(ToolStripItem Item)
        {
            if (Item == null || Item.Name == null)
                return "";
            return Item.Name;
        }

        /// <summary>
        /// Runs an item's command as a click on it does, for keys and double-clicks: the handler
        /// of its tool strip's ItemClicked gets it if the item is enabled and available. Under
        /// Mono, PerformClick raises only the item's Click.
        /// </summary>
        public static void PerformClick(ToolStripItem Item, ToolStripItemClickedEventHandler ItemClicked)
        {
            if (Item.Enabled && Item.Available)
                ItemClicked(Item.Owner, new ToolStripItemClickedEventArgs(Item));
        }
    }
}
