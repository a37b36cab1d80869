using System;
using System.Collections.Generic;
using System.Drawing;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// The Get Device Statuses function: the grid step that gets the statuses.
    /// </summary>
    public partial class GetDeviceStatusesConfig : WorkflowFunctionConfig
    {
        public string GridStep { get; set; } = "";

        GetDeviceStatusesConfig()
        {
        }

        GetDeviceStatusesConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static GetDeviceStatusesConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<GetDeviceStatusesConfig>(Parameters);
        }

        unsafe void ReleaseNative()
        {
            if (getDeviceStatusesConfig != null)
            {
                NativeHeap.Delete(getDeviceStatusesConfig);
                getDeviceStatusesConfig = null;
            }
        }
    }

    /// <summary>
    /// The Change Photo function: resize the photo in PictureStep (Size.Empty keeps its size)
    /// and tag it with TagString ("[NOW]" for the current date/time).
    /// </summary>
    public partial class ChangePhotoConfig : WorkflowFunctionConfig
    {
        public string PictureStep { get; set; } = "";
        public Size PhotoSize { get; set; } = Size.Empty;
        public string TagString { get; set; } = "";

        ChangePhotoConfig()
        {
        }

        ChangePhotoConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static ChangePhotoConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<ChangePhotoConfig>(Parameters);
        }
    }

    /// <summary>
    /// The Create Chart function: a chart of ChartType (10, 20, ...) from a grid into a photo step.
    /// </summary>
    public partial class CreateChartConfig : WorkflowFunctionConfig
    {
        public int ChartType { get; set; }
        public string SourceGridStep { get; set; } = "";
        public string TargetPhotoStep { get; set; } = "";

        CreateChartConfig()
        {
        }

        CreateChartConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static CreateChartConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<CreateChartConfig>(Parameters);
        }
    }

    /// <summary>
    /// The Encryption function: EncryptionOperation holds an EncryptOperation value.
    /// </summary>
    public partial class EncryptionConfig : WorkflowFunctionConfig
    {
        public byte EncryptionOperation { get; set; }
        public string SourceStepName { get; set; } = "";
        public string TargetStepName { get; set; } = "";
        public string EncryptionKey { get; set; } = "";

        EncryptionConfig()
        {
        }

        EncryptionConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static EncryptionConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<EncryptionConfig>(Parameters);
        }
    }

    /// <summary>
    /// The Get Map function: the centre (numbers or step references), zoom, map type and size of
    /// the map put into TargetMapStep, with the map service keys of the system settings or its own.
    /// </summary>
    public partial class GetMapConfig : WorkflowFunctionConfig
    {
        public object CenterLatitude { get; set; }
        public object CenterLongitude { get; set; }
        public string Zoom { get; set; } = "";
        public string MapType { get; set; } = "";
        public int SizeWidth { get; set; }
        public int SizeHeight { get; set; }
        public string TargetMapStep { get; set; } = "";
        public string CustomFeatureParameters { get; set; } = "";
        public bool UseSystemSettings { get; set; } = true;
        public string GoogleAPIKey { get; set; } = "";
        public string GoogleSecretSigningKey { get; set; } = "";
        public string CustomerKey { get; set; } = "";

        GetMapConfig()
        {
        }

        GetMapConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static GetMapConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<GetMapConfig>(Parameters);
        }
    }

    /// <summary>
    /// The runtime workflow engine: the host runs the functions it knows, the debug host (when
    /// given) follows the run.
    /// </summary>
    public partial class WorkflowEngine
    {
        IWorkflowEngineHost host;
        IWorkflowEngineDebugHost debugHost;

        public WorkflowEngine(IWorkflowEngineHost Host, IWorkflowEngineDebugHost DebugHost)
        {
            host = Host;
            debugHost = DebugHost;
        }

        /// <summary>
        /// The host's name for the function, a built-in's own name, or a placeholder naming an id
        /// neither knows.
        /// </summary>
        public string GetDisplayName(string FunctionID)
        {
            if (host != null && host.HasFunctionID(FunctionID))
                return host.GetDisplayName(FunctionID);
            if (FunctionID != null && BuiltInFunctions.names.ContainsKey(FunctionID))
                return BuiltInFunctions.names[FunctionID];
            return "Unknown Function.  (Function ID: " + FunctionID + ")";
        }

        unsafe void ReleaseNative()
        {
            NativeHeap.Delete(hostHandler);
            NativeHeap.Delete(debugHandler);
            NativeHeap.Delete(workflowEngine);
            hostHandler = null;
            debugHandler = null;
            workflowEngine = null;
        }
    }
}
