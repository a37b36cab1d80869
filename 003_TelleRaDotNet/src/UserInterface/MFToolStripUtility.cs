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
    }
}
