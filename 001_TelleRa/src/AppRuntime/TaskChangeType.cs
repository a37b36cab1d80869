/*
 * Byte-backed kinds of task change, each with a Description display label: two step-value events,
 * before and after a change, and four grid events.
 */
using System.ComponentModel;
namespace TelleRa.AppRuntime
{
    public enum TaskChangeType : byte
    {
        [Description("Before Step Value Change")]
        BeforeStepValueChange = 0,
        [Description("Step Value Changed")]
        StepValueChanged = 1,
        [Description("Grid Current Row Changed")]
        GridCurrentRowChanged = 2,
        [Description("Grid Row Added")]
        GridRowAdded = 3,
        [Description("Grid Row Removed")]
        GridRowRemoved = 4,
        [Description("Grid Data Changed")]
        GridDataChanged = 5
    }
}
