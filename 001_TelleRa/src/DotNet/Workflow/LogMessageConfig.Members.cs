using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// The Log Message function: the message, and whether it fails the workflow.
    /// </summary>
    public partial class LogMessageConfig : WorkflowFunctionConfig
    {
        public string Message { get; set; } = "";
        public bool Fail { get; set; }

        LogMessageConfig()
        {
        }

        LogMessageConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static LogMessageConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<LogMessageConfig>(Parameters);
        }
    }
}
