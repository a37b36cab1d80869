/*
 * Holds the settings of one App Operation line, loaded from serialized parameters by GetConfig.
 * The two step lists are private and copied both coming in and going out, so SetStepReferences is
 * the only way to change them.
 */
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// The App Operation function. SourceSteps[i] is copied into TargetSteps[i] of the app started or resumed; the two lists are set together.
    /// </summary>
    public partial class AppOperationConfig : WorkflowFunctionConfig
    {
        public AppOperationType OperationType { get; set; }
        public string AppName { get; set; } = "";
        public string SessionIDStep { get; set; } = "";
        public List<string> ResultSteps { get; set; } = new List<string>();
        public bool UseAsDefaults { get; set; }
        List<string> sourceSteps = new List<string>();
        List<string> targetSteps = new List<string>();

        public List<string> SourceSteps
        {
            // A new copy on each read, so editing the returned list leaves the config unchanged.
            get { return new List<string>(sourceSteps); }
        }

        public List<string> TargetSteps
        {
            get { return new List<string>(targetSteps); }
        }

        /// <summary>
        /// Both lists are copied, so later changes to the caller's lists do not reach the config.
        /// </summary>
        public void SetStepReferences(List<string> SourceSteps, List<string> TargetSteps)
        {
            sourceSteps = new List<string>(SourceSteps);
            targetSteps = new List<string>(TargetSteps);
        }

        /// <summary>
        /// Both constructors are private, so outside code gets instances from GetConfig rather than
        /// new.
        /// </summary>
        AppOperationConfig()
        {
        }

        AppOperationConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static AppOperationConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<AppOperationConfig>(Parameters);
        }
    }
}
