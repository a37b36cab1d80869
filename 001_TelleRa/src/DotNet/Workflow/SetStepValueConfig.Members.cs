namespace TelleRa.DotNet.Workflow
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using TelleRa.DotNet.AppRuntime;
    using TelleRa.DotNet.Database;
    using TelleRa.DotNet.Serialization;
    using TelleRa.Workflow;

    /// <summary>
    /// The Set Step Value function: the target step and where its value comes from (a typed value,
    /// a predefined value, or a step's value worked on by ParseOption).
    /// </summary>
    public partial class SetStepValueConfig : WorkflowFunctionConfig
    {
        public string TargetStep { get; set; } = "";
        public SetStepValueTypes.ValueOption Option { get; set; }
        public string SourceValue { get; set; } = "";
        public SetStepValueTypes.PredefinedValue PredefinedValue { get; set; }
        public SetStepValueTypes.ParseOption ParseOption { get; set; }
        public string ParseStart { get; set; } = "";
        public string ParseLength { get; set; } = "";
        public string ParseDelimiter { get; set; } = "";
        public string ParseElement { get; set; } = "";
        public string StartDelimiter { get; set; } = "";
        public string EndDelimiter { get; set; } = "";
        public string Replace { get; set; } = "";
        public string ReplaceWith { get; set; } = "";
        public bool AllowIndirection { get; set; }

        SetStepValueConfig()
        {
        }

        SetStepValueConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static SetStepValueConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<SetStepValueConfig>(Parameters);
        }
    }

    /// <summary>
    /// The Grid Operation function. ColumnNames[i] pairs with CopyValues[i] (a step reference or a
    /// value); the two lists are set together.
    /// </summary>
    public partial class GridOperationConfig : WorkflowFunctionConfig
    {
        public GridOperationTypes.GridOperation Operation { get; set; }
        public string GridStep { get; set; } = "";
        public bool Insert { get; set; }
        public bool RemoveAllRows { get; set; }
        public string TargetRow { get; set; } = "";
        public GridOperationTypes.GridValue GridValue { get; set; }
        public string GridValueTargetStep { get; set; } = "";
        public string GridValueTargetColumn { get; set; } = "";
        public string SortColumn { get; set; } = "";
        public string FindValueStep { get; set; } = "";
        List<string> columnNames = new List<string>();
        List<object> copyValues = new List<object>();

        public List<string> ColumnNames
        {
            get { return new List<string>(columnNames); }
        }

        public List<object> CopyValues
        {
            get { return new List<object>(copyValues); }
        }

        public void SetColumnMappings(List<string> ColumnNames, List<object> CopyValues)
        {
            columnNames = new List<string>(ColumnNames);
            copyValues = new List<object>(CopyValues);
        }

        GridOperationConfig()
        {
        }

        GridOperationConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static GridOperationConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<GridOperationConfig>(Parameters);
        }
    }

    /// <summary>
    /// The For Each function: the grid whose rows are walked.
    /// </summary>
    public partial class ForEachConfig : WorkflowFunctionConfig
    {
        public string GridStep { get; set; } = "";

        ForEachConfig()
        {
        }

        ForEachConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static ForEachConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<ForEachConfig>(Parameters);
        }
    }

    /// <summary>
    /// The Date/Time Operation function: create a date from parts, add or subtract an interval,
    /// extract a part or convert between local time and UTC, into TargetStep.
    /// </summary>
    public partial class DateTimeOperationConfig : WorkflowFunctionConfig
    {
        public TelleRa.Workflow.DateTimeOperationTypes.DateTimeOption Option { get; set; }
        public string TargetStep { get; set; } = "";
        public string NewYear { get; set; } = "";
        public string NewMonth { get; set; } = "";
        public string NewDay { get; set; } = "";
        public string NewHour { get; set; } = "";
        public string NewMinute { get; set; } = "";
        public string NewSecond { get; set; } = "";
        public string IntervalSource { get; set; } = "";
        public string IntervalTarget { get; set; } = "";
        public TelleRa.Workflow.DateTimeOperationTypes.DateTimeInterval Interval { get; set; }
        public string ExtractStep { get; set; } = "";
        public TelleRa.Workflow.DateTimeOperationTypes.DateTimeInterval ExtractInterval { get; set; }
        public string ConvertStep { get; set; } = "";
        public bool ToLocal { get; set; }

        DateTimeOperationConfig()
        {
        }

        DateTimeOperationConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static DateTimeOperationConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<DateTimeOperationConfig>(Parameters);
        }
    }

    /// <summary>
    /// The Auto Populate function: the record found by Criteria fills StepNames[i] from
    /// ColumnNames[i]; the two lists are set together.
    /// </summary>
    public partial class AutoPopulateConfig : WorkflowFunctionConfig
    {
        public bool RemoteQuery { get; set; }
        MFCriteria criteria;
        List<string> columnNames = new List<string>();
        List<string> stepNames = new List<string>();

        public List<string> ColumnNames
        {
            get { return new List<string>(columnNames); }
        }

        public List<string> StepNames
        {
            get { return new List<string>(stepNames); }
        }

        public void SetColumnMappings(List<string> ColumnNames, List<string> StepNames)
        {
            columnNames = new List<string>(ColumnNames);
            stepNames = new List<string>(StepNames);
        }

        AutoPopulateConfig()
        {
        }

        AutoPopulateConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static AutoPopulateConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<AutoPopulateConfig>(Parameters);
        }

        /// <summary>
        /// As GetConfig(Parameters), with an empty criteria on the connection when none is set.
        /// </summary>
        public static AutoPopulateConfig GetConfig(byte[] Parameters, DBConnection Connection)
        {
            AutoPopulateConfig config = GetConfig<AutoPopulateConfig>(Parameters);
            if (config.criteria == null)
                config.criteria = new MFCriteria(Connection, "", false);
            return config;
        }
    }

    /// <summary>
    /// The Update/Create Enterprise Data function: the records found by Criteria get
    /// ColumnValues[i] in ColumnNames[i]; the two lists are set together.
    /// </summary>
    public partial class UpdateEDConfig : WorkflowFunctionConfig
    {
        public bool InsertIfNotFound { get; set; }
        public bool ReturnNewID { get; set; }
        public string ReturnNewIDToStep { get; set; } = "";
        public bool AllowMultipleUpdates { get; set; }
        public bool RelateItem { get; set; }
        public bool RemoteQuery { get; set; }
        MFCriteria criteria;
        MFCriteria relateCriteria;
        List<string> columnNames = new List<string>();
        List<string> columnValues = new List<string>();

        public List<string> ColumnNames
        {
            get { return new List<string>(columnNames); }
        }

        public List<string> ColumnValues
        {
            get { return new List<string>(columnValues); }
        }

        public void SetColumnMappings(List<string> ColumnNames, List<string> ColumnValues)
        {
            columnNames = new List<string>(ColumnNames);
            columnValues = new List<string>(ColumnValues);
        }

        UpdateEDConfig()
        {
        }

        UpdateEDConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static UpdateEDConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<UpdateEDConfig>(Parameters);
        }

        /// <summary>
        /// As GetConfig(Parameters), with an empty criteria on the connection when none is set.
        /// </summary>
        public static UpdateEDConfig GetConfig(byte[] Parameters, DBConnection Connection)
        {
            UpdateEDConfig config = GetConfig<UpdateEDConfig>(Parameters);
            if (config.criteria == null)
                config.criteria = new MFCriteria(Connection, "", false);
            return config;
        }
    }

    /// <summary>
    /// The Delete Enterprise Data function: the records found by Criteria are deleted.
    /// </summary>
    public partial class DeleteEDConfig : WorkflowFunctionConfig
    {
        public bool AllowMultipleDeletes { get; set; }
        public bool RemoteQuery { get; set; }
        MFCriteria criteria;

        DeleteEDConfig()
        {
        }

        DeleteEDConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static DeleteEDConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<DeleteEDConfig>(Parameters);
        }

        /// <summary>
        /// As GetConfig(Parameters), with an empty criteria on the connection when none is set.
        /// </summary>
        public static DeleteEDConfig GetConfig(byte[] Parameters, DBConnection Connection)
        {
            DeleteEDConfig config = GetConfig<DeleteEDConfig>(Parameters);
            if (config.criteria == null)
                config.criteria = new MFCriteria(Connection, "", false);
            return config;
        }
    }

    /// <summary>
    /// The Database Query function: the SQL and the steps that get what it returns.
    /// </summary>
    public partial class DBQueryConfig : WorkflowFunctionConfig
    {
        public string SQLStatement { get; set; } = "";
        public ReturnType ReturnType { get; set; }
        public List<string> StepNames { get; set; } = new List<string>();
        public bool RemoteQuery { get; set; }

        DBQueryConfig()
        {
        }

        DBQueryConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static DBQueryConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<DBQueryConfig>(Parameters);
        }
    }

    /// <summary>
    /// The Change Properties function: entries of a property, the step it belongs to and its new
    /// value (null for the default).
    /// </summary>
    public partial class ChangePropertiesConfig : WorkflowFunctionConfig
    {
        List<PropertyType> propertyTypes = new List<PropertyType>();
        List<string> stepNames = new List<string>();
        List<object> newValues = new List<object>();

        /// <summary>
        /// The entry as { PropertyType, step name, new value }.
        /// </summary>
        public object[] GetEntry(uint Index)
        {
            return new object[] { propertyTypes[(int)Index], stepNames[(int)Index], newValues[(int)Index] };
        }

        public void AddEntry(PropertyType PropertyType, string StepName, object NewValue)
        {
            propertyTypes.Add(PropertyType);
            stepNames.Add(StepName);
            newValues.Add(NewValue);
        }

        public void ChangeEntry(uint Index, PropertyType PropertyType, string StepName, object NewValue)
        {
            propertyTypes[(int)Index] = PropertyType;
            stepNames[(int)Index] = StepName;
            newValues[(int)Index] = NewValue;
        }

        ChangePropertiesConfig()
        {
        }

        ChangePropertiesConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static ChangePropertiesConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<ChangePropertiesConfig>(Parameters);
        }

        unsafe private void _Dispose_()
        {
            TelleRa.Workflow.ChangePropertiesConfig* nativePtr = changePropertiesConfig;
            if (nativePtr != null)
            {
                nativePtr->Destruct();
                Marshal.FreeHGlobal((IntPtr)nativePtr);
                changePropertiesConfig = null;
            }
        }
    }

    /// <summary>
    /// The System Operation function.
    /// </summary>
    public partial class SystemOperationConfig : WorkflowFunctionConfig
    {
        public SystemOperationType OperationType { get; set; }

        SystemOperationConfig()
        {
        }

        SystemOperationConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static SystemOperationConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<SystemOperationConfig>(Parameters);
        }
    }

    /// <summary>
    /// The Execute Function function: the function step whose workflow is run.
    /// </summary>
    public partial class ExecuteFunctionConfig : WorkflowFunctionConfig
    {
        public string StepName { get; set; } = "";

        ExecuteFunctionConfig()
        {
        }

        ExecuteFunctionConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static ExecuteFunctionConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<ExecuteFunctionConfig>(Parameters);
        }

        unsafe private void _Dispose_()
        {
            TelleRa.Workflow.ExecuteFunctionConfig* nativePtr = executeFunctionConfig;
            if (nativePtr != null)
            {
                nativePtr->Destruct();
                Marshal.FreeHGlobal((IntPtr)nativePtr);
                executeFunctionConfig = null;
            }
        }
    }

    /// <summary>
    /// The Launch External App function: the application and its parameters per platform.
    /// </summary>
    public partial class LaunchExternalAppConfig : WorkflowFunctionConfig
    {
        public bool WaitUntilFinished { get; set; }
        public string ApplicationExitCodeStep { get; set; } = "";
        public bool AndroidWaitForReply { get; set; }
        List<TelleRa.DotNet.DeviceMonitor.Platform> platforms = new List<TelleRa.DotNet.DeviceMonitor.Platform>();
        List<string> appPaths = new List<string>();
        List<string> appParameters = new List<string>();

        /// <summary>
        /// The application set for the platform, or "" when none is.
        /// </summary>
        public string GetAppPathForPlatform(TelleRa.DotNet.DeviceMonitor.Platform Platform)
        {
            int index = platforms.IndexOf(Platform);
            return index < 0 ? "" : appPaths[index];
        }

        public string GetAppParametersForPlatform(TelleRa.DotNet.DeviceMonitor.Platform Platform)
        {
            int index = platforms.IndexOf(Platform);
            return index < 0 ? "" : appParameters[index];
        }

        /// <summary>
        /// Sets the application and parameters of the platform, adding its entry if it has none.
        /// </summary>
        public void UpdateLaunchAppEntry(TelleRa.DotNet.DeviceMonitor.Platform Platform, string AppPath, string AppParameters)
        {
            int index = platforms.IndexOf(Platform);
            if (index < 0)
            {
                platforms.Add(Platform);
                appPaths.Add(AppPath);
                appParameters.Add(AppParameters);
            }
            else
            {
                appPaths[index] = AppPath;
                appParameters[index] = AppParameters;
            }
        }

        LaunchExternalAppConfig()
        {
        }

        LaunchExternalAppConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static LaunchExternalAppConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<LaunchExternalAppConfig>(Parameters);
        }
    }

    /// <summary>
    /// The File/Document Operation function: import a file into a step, export a step to a file,
    /// or open the document in a step. OldLaunchParameters keeps the settings of the older
    /// launch-application form until it is upgraded.
    /// </summary>
    public partial class FileOperationConfig : WorkflowFunctionConfig
    {
        public FileOperationType OperationType { get; set; }
        public string DocumentStep { get; set; } = "";
        public string ImportExportStep { get; set; } = "";
        public string ImportExportFilePath { get; set; } = "";
        public object[] OldLaunchParameters { get; set; } = new object[0];

        /// <summary>
        /// An import/export path must be given, and be a full path unless a step supplies it.
        /// </summary>
        public static void ValidateImportExportPath(string Path, WorkflowEventType WorkflowType)
        {
            if (string.IsNullOrEmpty(Path))
                throw new Exception("The path of the file to import or export is missing.");
            if (Utility.GetStepReferences(Path).Length == 0 && !System.IO.Path.IsPathRooted(Path))
                throw new Exception("The path \"" + Path + "\" of the file to import or export must be a full path.");
        }

        FileOperationConfig()
        {
        }

        FileOperationConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static FileOperationConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<FileOperationConfig>(Parameters);
        }
    }

    /// <summary>
    /// The Printing function: the printer layout, and either printing it or changing the page
    /// setup (margins in inches).
    /// </summary>
    public partial class PrintingConfig : WorkflowFunctionConfig
    {
        public string PrintLayoutName { get; set; } = "";
        public bool DoPrint { get; set; }
        public bool ShowPrintSettings { get; set; }
        public bool Landscape { get; set; }
        public double MarginLeft { get; set; }
        public double MarginRight { get; set; }
        public double MarginTop { get; set; }
        public double MarginBottom { get; set; }

        PrintingConfig()
        {
        }

        PrintingConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static PrintingConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<PrintingConfig>(Parameters);
        }

        unsafe private void _Dispose_()
        {
            TelleRa.Workflow.PrintingConfig* nativePtr = printingConfig;
            if (nativePtr != null)
            {
                nativePtr->Destruct();
                Marshal.FreeHGlobal((IntPtr)nativePtr);
                printingConfig = null;
            }
        }
    }

    /// <summary>
    /// The URL Operation function: open a browser or make a GET, POST or PUT request.
    /// </summary>
    public partial class URLOperationConfig : WorkflowFunctionConfig
    {
        /// <summary>
        /// The requests run from GetURL on; POST and PUT send content.
        /// </summary>
        public enum Operations : byte
        {
            OpenBrowser = 0,
            GetURL,
            URLPOST,
            URLPUT,
        }

        public Operations Operation { get; set; }
        public string URL { get; set; } = "";
        public bool OpenInNewWindow { get; set; }
        public bool ReturnResponse { get; set; }
        public string ResponseStep { get; set; } = "";
        public string ContentType { get; set; } = "";
        public string SendContentStep { get; set; } = "";
        public Dictionary<string, string> CustomHeaders { get; set; } = new Dictionary<string, string>();

        URLOperationConfig()
        {
        }

        URLOperationConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static URLOperationConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<URLOperationConfig>(Parameters);
        }
    }

    /// <summary>
    /// The Play Sound function: PlayType 0 plays a built-in sound, 1 the attached SoundData, 2 the
    /// sound in SourceStep.
    /// </summary>
    public partial class PlaySoundConfig : WorkflowFunctionConfig
    {
        public byte PlayType { get; set; }
        public byte BuiltInSoundType { get; set; }
        public ResultBlobValue SoundData { get; set; }
        public string SourceStep { get; set; } = "";

        PlaySoundConfig()
        {
        }

        PlaySoundConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static PlaySoundConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<PlaySoundConfig>(Parameters);
        }
    }

    /// <summary>
    /// The Send Remote Action function: the action, its recipients and the message body.
    /// </summary>
    public partial class SendRemoteActionConfig : WorkflowFunctionConfig
    {
        public TelleRa.DotNet.DeviceMonitor.ActionType ActionType { get; set; }
        public string To { get; set; } = "";
        public string Body { get; set; } = "";

        SendRemoteActionConfig()
        {
        }

        SendRemoteActionConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static SendRemoteActionConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<SendRemoteActionConfig>(Parameters);
        }

        unsafe private void _Dispose_()
        {
            TelleRa.Workflow.SendRemoteActionConfig* nativePtr = sendRemoteActionConfig;
            if (nativePtr != null)
            {
                nativePtr->Destruct();
                Marshal.FreeHGlobal((IntPtr)nativePtr);
                sendRemoteActionConfig = null;
            }
        }
    }

    /// <summary>
    /// The Get GPS Info function: the steps that get each reading ("" for none).
    /// </summary>
    public partial class GetGPSInfoConfig : WorkflowFunctionConfig
    {
        public string LatitudeStep { get; set; } = "";
        public string LongitudeStep { get; set; } = "";
        public string HeadingStep { get; set; } = "";
        public string SpeedStep { get; set; } = "";
        public string AltitudeStep { get; set; } = "";
        public string HorizontalPrecisionStep { get; set; } = "";
        public string VerticalPrecisionStep { get; set; } = "";

        GetGPSInfoConfig()
        {
        }

        GetGPSInfoConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static GetGPSInfoConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<GetGPSInfoConfig>(Parameters);
        }
    }

    /// <summary>
    /// The Create PDF function: the printer layout drawn, the step that gets the PDF, and its
    /// protection. ScaledImageQuality 0 keeps images as they are; 1 to 3 scale them down.
    /// </summary>
    public partial class CreatePdfConfig : WorkflowFunctionConfig
    {
        public string PrintLayoutName { get; set; } = "";
        public string StepName { get; set; } = "";
        public string FileName { get; set; } = "";
        public bool KeepOpen { get; set; }
        public bool AutoSize { get; set; }
        public string UserPassword { get; set; } = "";
        public string OwnerPassword { get; set; } = "";
        public bool AllowCopyContent { get; set; }
        public bool AllowPrintContent { get; set; }
        public bool AllowEditContent { get; set; }
        public byte ScaledImageQuality { get; set; }

        CreatePdfConfig()
        {
        }

        CreatePdfConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static CreatePdfConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<CreatePdfConfig>(Parameters);
        }
    }

    /// <summary>
    /// The Address Lookup function: an address to coordinates or back, with the map service keys
    /// of the system settings or its own.
    /// </summary>
    public partial class AddressLookupConfig : WorkflowFunctionConfig
    {
        public enum enLookupType : byte
        {
            AddressToCoordinates = 0,
            CoordinatesToAddress,
        }

        public enLookupType LookupType { get; set; }
        public string AddressStep { get; set; } = "";
        public string LatitudeStep { get; set; } = "";
        public string LongitudeStep { get; set; } = "";
        public bool AutoCorrectAddress { get; set; }
        public bool UseSystemSettings { get; set; } = true;
        public string GoogleAPIKey { get; set; } = "";
        public string GoogleSecretSigningKey { get; set; } = "";
        public string CustomerKey { get; set; } = "";

        AddressLookupConfig()
        {
        }

        AddressLookupConfig(MFSerializer Serializer)
            : base(Serializer)
        {
        }

        public static AddressLookupConfig GetConfig(byte[] Parameters)
        {
            return GetConfig<AddressLookupConfig>(Parameters);
        }
    }
}
