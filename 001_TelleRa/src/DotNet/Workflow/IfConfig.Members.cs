using System.Collections.Generic;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// The If condition: up to two comparisons of Operand1[i] Operator[i] Operand2[i] joined by
    /// Aggregate[0] ("AND", "OR" or ""), or an Advanced expression with its parser tokens.
    /// </summary>
    public partial class IfConfig : WorkflowFunctionConfig
    {
        public List<string> Operand1 { get; set; } = new List<string>();
        public List<string> Operand2 { get; set; } = new List<string>();
        public List<string> Operator { get; set; } = new List<string>();
        public List<string> Aggregate { get; set; } = new List<string>();
        public string Advanced { get; set; } = "";
        public string AdvancedTokens { get; set; } = "";

        IfConfig()
        {
        }

        IfConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static IfConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<IfConfig>(Parameters);
        }
    }
}
