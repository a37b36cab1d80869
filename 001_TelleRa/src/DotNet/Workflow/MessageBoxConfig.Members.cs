using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// The Message Box function: title, message, buttons and the step that gets the answer.
    /// </summary>
    public partial class MessageBoxConfig : WorkflowFunctionConfig
    {
        public string Title { get; set; } = "";
        public string Message { get; set; } = "";
        public TelleRa.DotNet.AppRuntime.PromptButtonType Buttons { get; set; }
        public string TargetStep { get; set; } = "";

        MessageBoxConfig()
        {
        }

        MessageBoxConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static MessageBoxConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<MessageBoxConfig>(Parameters);
        }
    }
}
