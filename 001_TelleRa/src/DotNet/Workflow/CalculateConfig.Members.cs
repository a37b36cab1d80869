using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// The Calculate function: the formula, its parser tokens and the step that gets the result.
    /// </summary>
    public partial class CalculateConfig : WorkflowFunctionConfig
    {
        public string Formula { get; set; } = "";
        public string FormulaTokens { get; set; } = "";
        public string TargetStep { get; set; } = "";

        CalculateConfig()
        {
        }

        CalculateConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static CalculateConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<CalculateConfig>(Parameters);
        }
    }
}
