/*
 * Grid cell editor whose only change from its base is single-click editing.
 */
using System.ComponentModel;

namespace TelleRa.DotNet.Controls
{
    [ToolboxItem(false)]
    public class GridColumnDeleteButton : GridColumnEditor
    {
        public override bool SingleClickEdit { get { return true; } }
    }
}
