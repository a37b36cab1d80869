using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// The Jump To Step function: the kind of jump (0 a step, 5 a page, ...) and its target.
    /// </summary>
    public partial class JumpToStepConfig : WorkflowFunctionConfig
    {
        public int JumpType { get; set; }
        public string Target { get; set; } = "";

        JumpToStepConfig()
        {
        }

        JumpToStepConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static JumpToStepConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<JumpToStepConfig>(Parameters);
        }
    }
}
