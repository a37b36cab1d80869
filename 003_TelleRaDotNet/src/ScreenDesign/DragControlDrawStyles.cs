/*
 * Draw states for a control in the screen designer; DrawNormal is zero and the other three follow
 * as 1 to 3.
 */
#define MFWINAPI
using System.Drawing.Imaging;
using System.Windows.Forms;

using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Workflow;

namespace TelleRa.DotNet.ScreenDesign
{
    public enum DragControlDrawStyles
    {
        DrawNormal = 0,
        DrawHighlighted,
        DrawDragNotAccessible,
        DrawDragNormal
    }
}
