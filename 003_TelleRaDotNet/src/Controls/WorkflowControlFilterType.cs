/*
 * Byte enum for filtering by step, workflow or object; Step is zero.
 */
namespace TelleRa.DotNet.Controls
{
    public enum WorkflowControlFilterType : byte
    {
        Step = 0,
        Workflow,
        Object
    }
}
