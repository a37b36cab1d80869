using System;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.DeviceManager;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.Workflow;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// What the built-in functions ask of the running app, handed over by the runtime that runs
    /// the workflow: a prompt to the user, a jump, a step property, an app or system operation, and
    /// the predefined values only the running app knows, its devices and its layouts.
    /// </summary>
    public partial class WorkflowExecuteInfo
    {
        internal Func<string, string, PromptButtonType, PromptIconType, PromptResponseType> promptUser;
        internal Action<int, string> jumpToStep;
        internal Action<string, string, object> setStepProperty;
        internal Func<AppOperationConfig, WorkflowOperation> appOperation;
        internal Action<SystemOperationType> systemOperation;
        internal Func<SetStepValueTypes.PredefinedValue, object> predefinedValue;
        internal MFDeviceManager deviceManager;
        internal MFScreenLayoutCollection screenLayouts;

        internal DBConnection Connection
        {
            get { return dbConnection; }
        }
    }
}
