/*
 * Runs the workflow lines that are built into the engine, chosen by function ID, against the
 * running app's step values. Execute refuses the Advanced Workflow Pack functions when the
 * connection's license lacks them, then calls the handler from the functions table. Most handlers
 * read their config from Info.Parameters, read steps through GetValue and GetStep, and write
 * results through SetValue, which builds the value with the target step's type. Enterprise-data
 * handlers turn step references into ? parameters with ToParameters and GetCondition and run the
 * SQL on Info.Connection. Grid handlers edit a list of row numbers, rebuild the grid from it and
 * store it back. Work that needs a UI, a device or the running app goes through optional callbacks
 * on Info, and the line fails with a WorkflowException when that callback is absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.DeviceManager;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.Serialization;
using TelleRa.Workflow;
using TelleRa.Workflow.DateTimeOperationTypes;
using ResultType = TelleRa.AppRuntime.ResultType;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// The functions that are always registered and run inside the engine. Each reads its
    /// configuration from the line's parameters and works on the running app's step values;
    /// what only the running app can do goes through the callbacks of WorkflowExecuteInfo.
    /// </summary>
    internal static class BuiltInFunctions
    {
        /// <summary>
        /// Maps each function ID to its handler, which is reached only through Has and Execute. The
        /// comment ID maps to a lambda that does nothing and returns null. IDs not in this table,
        /// such as the branching lines listed in names, are never run by this class.
        /// </summary>
        static readonly Dictionary<string, Func<WorkflowExecuteInfo, WorkflowOperation>> functions = new Dictionary<string, Func<WorkflowExecuteInfo, WorkflowOperation>>
        {
            { "*CMT", Info => null },
            { "*SSV", SetStepValue },
            { "*CLC", Calculate },
            { "*DTE", DateTimeOperation },
            { "*MSG", PopupMessage },
            { "MF_LOGMSG", LogMessage },
            { "*TSK", AppOperation },
            { "*ATP", AutoPopulate },
            { "*UPD", UpdateED },
            { "{7D4D1B30-B144-4cf5-A91B-08882D65E78F}", DeleteED },
            { "*DBQ", DBQuery },
            { "*GRD", GridOperation },
            { "{A100BE37-B592-4fc0-BB23-C0F9165CE11B}", PopulateGrid },
            { "*SSA", ChangeProperties },
            { "*EWF", ExecuteFunction },
            { "{3C6CF31D-B630-4b0c-B71D-8E7FBD7B1A36}", SystemOperation },
            { "*JMP", JumpToStep },
            { "{E8FA6C0C-3EDA-4428-B94B-37BB745BFC4E}", Printing },
            { "{9E5B9EBD-C268-475c-A84E-F7DA70650E60}", CreatePdf },
            { "{86348625-6E60-4ace-B9F9-F384E102FA85}", PlaySound },
        };

        /// <summary>
        /// The names the built-in functions and the branching lines go by.
        /// </summary>
        internal static readonly Dictionary<string, string> names = new Dictionary<string, string>
        {
            { "*CMT", "Comment" }, { "*SSV", "Set Step Value" }, { "*CLC", "Calculate" }, { "*DTE", "Date/Time Operation" },
            { "*MSG", "Popup Message" }, { "MF_LOGMSG", "Log Message" }, { "*TSK", "App Operation" }, { "*ATP", "Auto Populate" },
            { "*UPD", "Update/Create Enterprise Data" }, { "{7D4D1B30-B144-4cf5-A91B-08882D65E78F}", "Delete Enterprise Data" },
            { "*DBQ", "Database Query" }, { "*GRD", "Grid Operation" }, { "{A100BE37-B592-4fc0-BB23-C0F9165CE11B}", "Populate Grid" },
            { "*SSA", "Change Properties" }, { "*EWF", "Execute Function" }, { "{3C6CF31D-B630-4b0c-B71D-8E7FBD7B1A36}", "System Operation" },
            { "*JMP", "Jump To Step" }, { "{E8FA6C0C-3EDA-4428-B94B-37BB745BFC4E}", "Printing" },
            { "{9E5B9EBD-C268-475c-A84E-F7DA70650E60}", "Create PDF" }, { "{86348625-6E60-4ace-B9F9-F384E102FA85}", "Play Sound" },
            { "*IF", "If/Then" }, { "*ELF", "Else If" }, { "*ELS", "Else" }, { "*EIF", "End If" }, { "*GIF", "Go To If" },
            { "*FOR", "For Each Grid Row" }, { "*GFR", "Go To For Each Grid Row" }, { "*CFR", "Continue To Next Row" },
            { "{ABB2E5E4-E8EE-4a4d-884C-A0F5E40D1E73}", "Stop Processing For Each" }, { "*END", "Stop" },
        };

        /// <summary>
        /// The functions of the Advanced Workflow Pack: they run only where it is licensed.
        /// </summary>
        static readonly string[] advancedWorkflowPack = { "{E8FA6C0C-3EDA-4428-B94B-37BB745BFC4E}", "{9E5B9EBD-C268-475c-A84E-F7DA70650E60}", "{86348625-6E60-4ace-B9F9-F384E102FA85}" };

        /// <summary>
        /// False for the branching IDs (If, For Each, Stop and so on), because names lists them but
        /// this table does not.
        /// </summary>
        internal static bool Has(string FunctionID)
        {
            return functions.ContainsKey(FunctionID);
        }

        internal static WorkflowOperation Execute(WorkflowExecuteInfo Info)
        {
            // The license check comes before dispatch, so an unlicensed pack function never runs;
            // names supplies the display name for the message.
            if (Array.IndexOf(advancedWorkflowPack, Info.FunctionID) >= 0 && !Info.Connection.LicenseInfo.IsFeatureAvailable(Licensing.SKUS.AdvancedWorkflowPack))
                throw new WorkflowException("The " + names[Info.FunctionID] + " workflow cannot be used because you're not licensed for the Advanced Workflow Pack.", true);
            // An unregistered ID makes the dictionary indexer throw KeyNotFoundException; Has can
            // be checked beforehand.
            return functions[Info.FunctionID](Info);
        }

        #region Step values

        /// <summary>
        /// A lone step reference gives the step's value as it is kept; other text gives itself
        /// with its step references replaced.
        /// </summary>
        internal static object GetValue(WorkflowExecuteInfo Info, string Text)
        {
            // A text that is only a reference, such as "{S:Qty}", returns the step's typed object
            // (a number, a date, a grid) rather than text, and a missing step throws through
            // GetStep.
            if (Utility.IsStep(Text))
                return GetStep(Info, Utility.ConvertStepName(Text)).GetValueAsObject();
            // Any other text, including text with references inside it, goes through
            // ConvertStepReferencesOnText, and null is passed on as empty text.
            return Info.ConvertStepReferencesOnText(Text ?? "", false);
        }

        static string GetText(WorkflowExecuteInfo Info, string Text)
        {
            // Uses the invariant culture, so the double 1.5 gives "1.5" whatever the machine's
            // locale.
            return Convert.ToString(GetValue(Info, Text), CultureInfo.InvariantCulture);
        }

        static int GetNumber(WorkflowExecuteInfo Info, string Text)
        {
            return Convert.ToInt32(WorkflowEngine.ToDouble(GetValue(Info, Text)));
        }

        static ResultValue GetStep(WorkflowExecuteInfo Info, string StepName)
        {
            // GetResultValue returns null for an unknown step, and that becomes a
            // WorkflowException naming the step.
            ResultValue value = Info.GetResultValue(StepName);
            if (value == null)
                throw new WorkflowException("The app has no step \"" + StepName + "\".", true);
            return value;
        }

        /// <summary>
        /// Sets the step (a name or a step reference) to the value, converted to the step's type.
        /// </summary>
        static void SetValue(WorkflowExecuteInfo Info, string StepName, object Value)
        {
            // Accepts the target written either as "Qty" or as "{S:Qty}".
            StepName = Utility.ConvertStepName(StepName);
            // DBNull from database reads becomes null. The new value takes the existing step's
            // ResultType, so the step has to exist before anything is written.
            Info.SetResultValue(StepName, new ResultValue(Value is DBNull ? null : Value, GetStep(Info, StepName).ResultType));
        }

        internal static ResultGrid GetGrid(WorkflowExecuteInfo Info, string StepName)
        {
            // Any step whose value is not a ResultGrid fails here, including a step whose value is
            // null.
            ResultGrid grid = GetStep(Info, StepName).GetValueAsObject() as ResultGrid;
            if (grid == null)
                throw new WorkflowException("The step \"" + StepName + "\" is not a grid.", true);
            return grid;
        }

        #endregion

        #region Set Step Value, Calculate, Date/Time

        static WorkflowOperation SetStepValue(WorkflowExecuteInfo Info)
        {
            SetStepValueConfig config = SetStepValueConfig.GetConfig(Info.Parameters);
            object value;
            switch (config.Option)
            {
                // Predefined values and device variables are both looked up by GetPredefinedValue.
                case SetStepValueTypes.ValueOption.PredefinedValue:
                case SetStepValueTypes.ValueOption.DeviceVariable:
                    value = GetPredefinedValue(Info, config.PredefinedValue);
                    break;
                // Both step options read the source step and apply the parse option to it.
                case SetStepValueTypes.ValueOption.ParsedStep:
                case SetStepValueTypes.ValueOption.Step:
                    value = Parse(Info, config);
                    break;
                default:
                    // By default the source is a lone reference, which gives the step's typed
                    // value, or text with its references expanded.
                    value = GetValue(Info, config.SourceValue);
                    // With indirection, a source value that is itself a reference such as
                    // "{S:Other}" is followed once more to Other's value. Only one extra level is
                    // followed.
                    if (config.AllowIndirection && value is string && Utility.IsStep((string)value))
                        value = GetValue(Info, (string)value);
                    break;
            }
            // The value is computed before the target is checked, so a missing target step only
            // throws at this point.
            SetValue(Info, config.TargetStep, value);
            return null;
        }

        /// <summary>
        /// The source step's value worked on by the parse option; character positions count from 1.
        /// </summary>
        static object Parse(WorkflowExecuteInfo Info, SetStepValueConfig Config)
        {
            // The source has to be a step. ConvertStepName lets it be written with or without
            // braces.
            object source = GetStep(Info, Utility.ConvertStepName(Config.SourceValue)).GetValueAsObject();
            // text is the invariant string form that every text option uses; source keeps the
            // typed value for copying, formatting, size and arithmetic.
            string text = Convert.ToString(source, CultureInfo.InvariantCulture);
            switch (Config.ParseOption)
            {
                case SetStepValueTypes.ParseOption.Normal:
                case SetStepValueTypes.ParseOption.CopyValue:
                    return source;
                case SetStepValueTypes.ParseOption.GetLeft:
                case SetStepValueTypes.ParseOption.Length:
                case SetStepValueTypes.ParseOption.Characters:
                    // The length is clamped between 0 and the text's length: "Hello" with 10 gives
                    // "Hello", and with -2 gives "".
                    return text.Substring(0, Math.Min(text.Length, Math.Max(0, GetNumber(Info, Config.ParseLength))));
                case SetStepValueTypes.ParseOption.GetRight:
                    // Takes the last n characters: "Hello" with 3 gives "llo", and an n past the
                    // length gives the whole text.
                    return text.Substring(Math.Max(0, text.Length - Math.Max(0, GetNumber(Info, Config.ParseLength))));
                case SetStepValueTypes.ParseOption.GetMiddle:
                case SetStepValueTypes.ParseOption.Middle:
                    // The 1-based start is clamped to at least 1 and to at most one past the end.
                    // "Hello" with start 2 and length 3 gives "ell"; with start 9 the start
                    // becomes 5 and the result is "".
                    int start = Math.Min(text.Length, Math.Max(1, GetNumber(Info, Config.ParseStart)) - 1);
                    return text.Substring(start, Math.Min(text.Length - start, Math.Max(0, GetNumber(Info, Config.ParseLength))));
                case SetStepValueTypes.ParseOption.BetweenString:
                case SetStepValueTypes.ParseOption.Found:
                    string startDelimiter = GetText(Info, Config.StartDelimiter), endDelimiter = GetText(Info, Config.EndDelimiter);
                    // An empty start delimiter starts at the beginning, an empty end delimiter
                    // runs to the end, and a delimiter that is not found gives "". For example,
                    // "a[b]c" with "[" and "]" gives "b".
                    int from = startDelimiter.Length == 0 ? 0 : text.IndexOf(startDelimiter);
                    if (from < 0)
                        return "";
                    from += startDelimiter.Length;
                    int to = endDelimiter.Length == 0 ? text.Length : text.IndexOf(endDelimiter, from);
                    return to < 0 ? "" : text.Substring(from, to - from);
                case SetStepValueTypes.ParseOption.ReturnItem:
                case SetStepValueTypes.ParseOption.Delimited:
                    // Empty items are kept, so "a,,b" split on "," gives three items.
                    string[] items = text.Split(new string[] { GetText(Info, Config.ParseDelimiter) }, StringSplitOptions.None);
                    ResultValue target = GetStep(Info, Utility.ConvertStepName(Config.TargetStep));
                    // When the target is a grid, each item becomes one row of a new grid with the
                    // target's definition, with the item in the first column and the other cells
                    // left empty.
                    if (target.ResultType == ResultType.MultiValueGrid)
                    {
                        ResultGrid grid = new ResultGrid(((ResultGrid)target.GetValueAsObject()).GridDefinition);
                        foreach (string item in items)
                            grid.AddRow(new ResultValue[] { new ResultValue(item, grid.GridDefinition[0].DataType) });
                        return grid;
                    }
                    // Otherwise one 1-based item is picked: "a,b,c" with element 2 gives "b", and
                    // an element out of range gives "".
                    int element = GetNumber(Info, Config.ParseElement);
                    return element >= 1 && element <= items.Length ? items[element - 1] : "";
                case SetStepValueTypes.ParseOption.ReplaceText:
                case SetStepValueTypes.ParseOption.Replace:
                    // Every occurrence is replaced; string.Replace throws ArgumentException when
                    // the text to find is empty.
                    return text.Replace(GetText(Info, Config.Replace), GetText(Info, Config.ReplaceWith));
                case SetStepValueTypes.ParseOption.FormatValue:
                    // Unlike the other options, this uses the current culture, so 1.5 can come out
                    // as "1,5".
                    return Convert.ToString(source, CultureInfo.CurrentCulture);
                case SetStepValueTypes.ParseOption.TrimString:
                    return text.Trim();
                case SetStepValueTypes.ParseOption.ToUpperCase:
                    return text.ToUpper();
                case SetStepValueTypes.ParseOption.ToLowerCase:
                    return text.ToLower();
                case SetStepValueTypes.ParseOption.GetLength:
                    // Counts characters of the invariant text, so for a number it counts digits
                    // and the point: 12.5 gives 4.
                    return text.Length;
                case SetStepValueTypes.ParseOption.GetSize:
                    // A blob gives its own length; anything else gives its UTF-8 byte count, so
                    // "é" gives 2.
                    return source is ResultBlobValue ? ((ResultBlobValue)source).Length : Encoding.UTF8.GetByteCount(text);
            }
            // Add, Sum, Subtract, Multiply and Divide work the source into the target's value; the
            // Blanks forms leave the target blank when either is blank, the others count blank as 0.
            string option = Config.ParseOption.ToString();
            // The target step's current value is the left operand.
            object current = GetStep(Info, Utility.ConvertStepName(Config.TargetStep)).GetValueAsObject();
            // Only the Blanks options check for blanks; text.Length also catches a source that is
            // an empty string.
            if (option.EndsWith("Blanks") && (current == null || source == null || text.Length == 0))
                return null;
            // With a target of 10 and a source of 4, Subtract gives 6 and Divide gives 2.5. Add,
            // Sum and any option not matched fall through to addition, and dividing by 0 gives
            // Infinity rather than an error.
            double a = WorkflowEngine.ToDouble(current), b = WorkflowEngine.ToDouble(source);
            if (option.StartsWith("Subtract"))
                return a - b;
            if (option.StartsWith("Multiply"))
                return a * b;
            if (option.StartsWith("Divide"))
                return a / b;
            return a + b;
        }

        static object GetPredefinedValue(WorkflowExecuteInfo Info, SetStepValueTypes.PredefinedValue Value)
        {
            switch (Value)
            {
                case SetStepValueTypes.PredefinedValue.Date:
                    // Date is today at midnight, while Time is the full current local date and
                    // time.
                    return DateTime.Today;
                case SetStepValueTypes.PredefinedValue.Time:
                    return DateTime.Now;
                case SetStepValueTypes.PredefinedValue.DateNumber:
                    // Today as an eight-digit yyyyMMdd number.
                    return long.Parse(DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
                case SetStepValueTypes.PredefinedValue.DayOfTheWeek:
                    // The day's name in the current culture's language.
                    return CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(DateTime.Today.DayOfWeek);
                case SetStepValueTypes.PredefinedValue.UserID:
                    return Info.Connection.UserID;
                case SetStepValueTypes.PredefinedValue.LoginName:
                    return Info.UserLogin;
                case SetStepValueTypes.PredefinedValue.UserName:
                    MFDBValues values = new MFDBValues();
                    values.AddInt64(Info.Connection.UserID, "ID");
                    // Looks up the connection user's NAME in MF_USER by ID.
                    return Info.DatabaseExecuteSingleValue("SELECT NAME FROM MF_USER WHERE ID=?", values, true);
                case SetStepValueTypes.PredefinedValue.DeviceName:
                    return Environment.MachineName;
                case SetStepValueTypes.PredefinedValue.DevicePlatform:
                    return Environment.OSVersion.Platform.ToString();
                case SetStepValueTypes.PredefinedValue.IPAddress:
                    // The host's first IPv4 address, or null when it has none.
                    IPAddress address = Array.Find(Dns.GetHostAddresses(Dns.GetHostName()), a => a.AddressFamily == AddressFamily.InterNetwork);
                    return address == null ? null : address.ToString();
                case SetStepValueTypes.PredefinedValue.LCID:
                    return CultureInfo.CurrentCulture.LCID;
                case SetStepValueTypes.PredefinedValue.NewGUID:
                    // "N" gives 32 hex digits and "B" gives the braced, hyphenated form. Both are
                    // lower case here, unlike Utility.CreateGuid.
                    return Guid.NewGuid().ToString("N");
                case SetStepValueTypes.PredefinedValue.NewGUIDLong:
                    return Guid.NewGuid().ToString("B");
                case SetStepValueTypes.PredefinedValue.AppInstanceID:
                    return Info.RunningAppSessionID;
            }
            // Any other value has to come from the running app's callback; without that callback
            // the line fails.
            if (Info.predefinedValue == null)
                throw new WorkflowException("The value \"" + Value + "\" is only known to a running app.", true);
            return Info.predefinedValue(Value);
        }

        static WorkflowOperation Calculate(WorkflowExecuteInfo Info)
        {
            CalculateConfig config = CalculateConfig.GetConfig(Info.Parameters);
            // Stored tokens are used when present; otherwise the formula text is tokenized on each
            // run.
            string tokens = config.FormulaTokens;
            if (string.IsNullOrEmpty(tokens))
                tokens = new RPNParser.RPNParser().GetTokens(config.Formula, false);
            // WorkflowEngine.Evaluate works out the result from the tokens and the current step
            // values.
            SetValue(Info, config.TargetStep, WorkflowEngine.Evaluate(Info, tokens));
            return null;
        }

        static DateTime GetDate(WorkflowExecuteInfo Info, string Text)
        {
            object value = GetValue(Info, Text);
            // Null or empty text fails rather than defaulting. A DateTime is used as it is;
            // anything else converts with the invariant culture, so an ISO-style date parses
            // whatever the locale.
            if (value == null || value is string && ((string)value).Length == 0)
                throw new WorkflowException("There is no date in \"" + Text + "\".", true);
            return value is DateTime ? (DateTime)value : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        static WorkflowOperation DateTimeOperation(WorkflowExecuteInfo Info)
        {
            // Create, Add, Difference and Extract are handled by name, and every other option
            // converts the time zone.
            DateTimeOperationConfig config = DateTimeOperationConfig.GetConfig(Info.Parameters);
            DateTime date;
            object result;
            switch (config.Option)
            {
                case DateTimeOption.Create:
                    // A part left blank is today's, or 0 for the time.
                    DateTime today = DateTime.Today;
                    // A combination out of range, such as month 13, makes the DateTime constructor
                    // throw ArgumentOutOfRangeException.
                    result = new DateTime(GetText(Info, config.NewYear).Length == 0 ? today.Year : GetNumber(Info, config.NewYear),
                        GetText(Info, config.NewMonth).Length == 0 ? today.Month : GetNumber(Info, config.NewMonth),
                        GetText(Info, config.NewDay).Length == 0 ? today.Day : GetNumber(Info, config.NewDay),
                        GetNumber(Info, config.NewHour), GetNumber(Info, config.NewMinute), GetNumber(Info, config.NewSecond));
                    break;
                case DateTimeOption.Add:
                    // IntervalTarget is rewritten as "{S:name}", so it is always read as a step
                    // and never as literal text.
                    date = GetDate(Info, Utility.MakeStepName(Utility.ConvertStepName(config.IntervalTarget)));
                    // Years and months drop the fraction, so 1.9 months adds 1. Weeks, days and
                    // smaller units keep it, so 1.5 days adds 36 hours.
                    double amount = WorkflowEngine.ToDouble(GetValue(Info, config.IntervalSource));
                    switch (config.Interval)
                    {
                        case DateTimeInterval.Year: result = date.AddYears((int)amount); break;
                        case DateTimeInterval.Month: result = date.AddMonths((int)amount); break;
                        case DateTimeInterval.Week: result = date.AddDays(amount * 7); break;
                        case DateTimeInterval.Day: result = date.AddDays(amount); break;
                        case DateTimeInterval.Hour: result = date.AddHours(amount); break;
                        case DateTimeInterval.Minute: result = date.AddMinutes(amount); break;
                        default: result = date.AddSeconds(amount); break;
                    }
                    break;
                case DateTimeOption.Difference:
                    DateTime from = GetDate(Info, config.IntervalSource);
                    date = GetDate(Info, Utility.MakeStepName(Utility.ConvertStepName(config.IntervalTarget)));
                    // The span is the target minus the source, so a target before the source gives
                    // negative counts.
                    TimeSpan span = date - from;
                    // Months counts calendar-month changes and ignores days, so the 31st of one
                    // month to the 1st of the next is 1. Years divides that by 12 with truncation,
                    // so 23 months gives 1.
                    int months = (date.Year - from.Year) * 12 + date.Month - from.Month;
                    switch (config.Interval)
                    {
                        case DateTimeInterval.Year: result = months / 12; break;
                        case DateTimeInterval.Month: result = months; break;
                        // Weeks and smaller units truncate toward zero: 13.9 days gives 13 days,
                        // and 13 days gives 1 week.
                        case DateTimeInterval.Week: result = (long)span.TotalDays / 7; break;
                        case DateTimeInterval.Day: result = (long)span.TotalDays; break;
                        case DateTimeInterval.Hour: result = (long)span.TotalHours; break;
                        case DateTimeInterval.Minute: result = (long)span.TotalMinutes; break;
                        default: result = (long)span.TotalSeconds; break;
                    }
                    break;
                case DateTimeOption.Extract:
                    // ExtractStep is wrapped as a reference here, so it must be given as a bare
                    // step name.
                    date = GetDate(Info, Utility.MakeStepName(config.ExtractStep));
                    switch (config.ExtractInterval)
                    {
                        case DateTimeInterval.Year: result = date.Year; break;
                        case DateTimeInterval.Month: result = date.Month; break;
                        // The week number follows the current culture's calendar, week rule and
                        // first day of the week, so it can differ between machines.
                        case DateTimeInterval.Week: result = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date, CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule, CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek); break;
                        case DateTimeInterval.Day: result = date.Day; break;
                        case DateTimeInterval.Hour: result = date.Hour; break;
                        case DateTimeInterval.Minute: result = date.Minute; break;
                        default: result = date.Second; break;
                    }
                    break;
                default:
                    // ConvertStep is also wrapped as a reference and must be a bare step name.
                    date = GetDate(Info, Utility.MakeStepName(config.ConvertStep));
                    // For a DateTime of Unspecified kind, ToLocalTime treats the value as UTC and
                    // ToUniversalTime treats it as local.
                    result = config.ToLocal ? date.ToLocalTime() : date.ToUniversalTime();
                    break;
            }
            // Every option ends by writing to TargetStep.
            SetValue(Info, config.TargetStep, result);
            return null;
        }

        #endregion

        #region Messages and the running app

        static WorkflowOperation PopupMessage(WorkflowExecuteInfo Info)
        {
            MessageBoxConfig config = MessageBoxConfig.GetConfig(Info.Parameters);
            // promptUser is null where no UI is attached, and then the line fails instead of being
            // skipped.
            if (Info.promptUser == null)
                throw new WorkflowException("There is no user to show the message to.", true);
            // The message and title have their references expanded before the prompt; the icon is
            // always Information.
            PromptResponseType response = Info.promptUser(Info.ConvertStepReferencesOnText(config.Message, true), Info.ConvertStepReferencesOnText(config.Title, true), config.Buttons, PromptIconType.Information);
            // When a target is set, the response's enum name is stored without its leading
            // "Response", so a member named ResponseOK would store "OK".
            if (!string.IsNullOrEmpty(config.TargetStep))
                SetValue(Info, config.TargetStep, response.ToString().Substring("Response".Length));
            return null;
        }

        static WorkflowOperation LogMessage(WorkflowExecuteInfo Info)
        {
            LogMessageConfig config = LogMessageConfig.GetConfig(Info.Parameters);
            string message = Info.ConvertStepReferencesOnText(config.Message, true);
            // The message is logged before any failure, so a failing line still leaves its entry,
            // with Error severity, the app session ID and the user ID.
            Info.Connection.LogMessage(message, TelleRa.Database.MessageSource.Other, config.Fail ? TelleRa.Database.MessageSeverity.Error : TelleRa.Database.MessageSeverity.Information, Info.RunningAppSessionID, Info.Connection.UserID);
            // Fail turns the logged message into the line's error.
            if (config.Fail)
                throw new WorkflowException(message, true);
            return null;
        }

        static WorkflowOperation AppOperation(WorkflowExecuteInfo Info)
        {
            if (Info.appOperation == null)
                throw new WorkflowException("App operations need a running app.", true);
            // The only handler here whose result comes from the running app's callback rather than
            // being null.
            return Info.appOperation(AppOperationConfig.GetConfig(Info.Parameters));
        }

        static WorkflowOperation ChangeProperties(WorkflowExecuteInfo Info)
        {
            ChangePropertiesConfig config = ChangePropertiesConfig.GetConfig(Info.Parameters);
            if (Info.setStepProperty == null)
                throw new WorkflowException("Step properties can only be changed in a running app.", true);
            // entry[1] names the step (braces are optional), entry[0] is passed on as text, and
            // entry[2] is the value.
            for (uint i = 0; i < config.Count; i++)
            {
                object[] entry = config.GetEntry(i);
                // A value that is a lone step reference is replaced by that step's value; any
                // other value passes through as stored.
                object value = entry[2] is string && Utility.IsStep((string)entry[2]) ? GetValue(Info, (string)entry[2]) : entry[2];
                Info.setStepProperty(Utility.ConvertStepName((string)entry[1]), entry[0].ToString(), value);
            }
            return null;
        }

        static WorkflowOperation ExecuteFunction(WorkflowExecuteInfo Info)
        {
            // The step name, with its braces removed, is handed to Info.ExecuteFunction.
            Info.ExecuteFunction(Utility.ConvertStepName(ExecuteFunctionConfig.GetConfig(Info.Parameters).StepName));
            return null;
        }

        static WorkflowOperation SystemOperation(WorkflowExecuteInfo Info)
        {
            if (Info.systemOperation == null)
                throw new WorkflowException("System operations need a running client.", true);
            // Only the operation type is passed; the client's callback carries it out.
            Info.systemOperation(SystemOperationConfig.GetConfig(Info.Parameters).OperationType);
            return null;
        }

        /// <summary>
        /// JumpType 0 jumps to the step Target, 5 to the page Target; the others (next, previous,
        /// previously visited page) need no target.
        /// </summary>
        static WorkflowOperation JumpToStep(WorkflowExecuteInfo Info)
        {
            JumpToStepConfig config = JumpToStepConfig.GetConfig(Info.Parameters);
            if (Info.jumpToStep == null)
                throw new WorkflowException("Jumps need a running app.", true);
            // Only a step jump (type 0) strips the braces from Target; a page target is passed
            // exactly as written.
            Info.jumpToStep(config.JumpType, config.JumpType == 0 ? Utility.ConvertStepName(config.Target) : config.Target);
            return null;
        }

        #endregion

        #region Devices

        static object SendToDevice(WorkflowExecuteInfo Info, object Parameters, TelleRa.DeviceManager.IODeviceType DeviceType, string UniqueDeviceID)
        {
            // deviceManager is null where the client has no devices, and then device lines fail.
            if (Info.deviceManager == null)
                throw new WorkflowException("This client has no devices.", true);
            // The device manager's reply is returned unchanged; CreatePdf reads it as the PDF's
            // bytes.
            return Info.deviceManager.RequestOutputSend(Parameters, DeviceType, UniqueDeviceID);
        }

        /// <summary>
        /// The app's print layout of that name with the app's values.
        /// </summary>
        static PrintOutputInfo GetPrintOutput(WorkflowExecuteInfo Info, string LayoutName)
        {
            // Matches a print layout by exact name; a null layout list counts as having none.
            for (uint i = 0; Info.screenLayouts != null && i < Info.screenLayouts.Count; i++)
                if (Info.screenLayouts[i].TargetDevice == TelleRa.ScreenDesign.ScreenLayoutType.Print && Info.screenLayouts[i].Name == LayoutName)
                    return new PrintOutputInfo(Info.screenLayouts[i], Info);
            throw new WorkflowException("The app has no print layout \"" + LayoutName + "\".", true);
        }

        /// <summary>
        /// Prints the layout, or hands the printer its page setup (from the line or chosen by the
        /// user), which it keeps for the prints that follow.
        /// </summary>
        static WorkflowOperation Printing(WorkflowExecuteInfo Info)
        {
            PrintingConfig config = PrintingConfig.GetConfig(Info.Parameters);
            // A setup-only line sends an empty PrintOutputInfo with no layout, and the flags below
            // tell the printer which case it is.
            PrintOutputInfo output = config.DoPrint ? GetPrintOutput(Info, config.PrintLayoutName) : new PrintOutputInfo();
            output.DoPrint = config.DoPrint;
            output.ShowPrintSettings = config.ShowPrintSettings;
            output.Landscape = config.Landscape;
            output.MarginLeft = config.MarginLeft;
            output.MarginRight = config.MarginRight;
            output.MarginTop = config.MarginTop;
            output.MarginBottom = config.MarginBottom;
            // Sent to the output printer with no device ID, unlike CreatePdf, which names its
            // device.
            SendToDevice(Info, output, TelleRa.DeviceManager.IODeviceType.OutputPrinter, null);
            return null;
        }

        /// <summary>
        /// Adds the layout's pages to the PDF on the PDF writer (a printer device); unless it is kept
        /// open, the finished file goes into the step. The file name and passwords may hold step
        /// references.
        /// </summary>
        static WorkflowOperation CreatePdf(WorkflowExecuteInfo Info)
        {
            CreatePdfConfig config = CreatePdfConfig.GetConfig(Info.Parameters);
            // The references are expanded on the config itself before it is serialized into
            // Context, so the device sees the final values.
            config.FileName = Info.ConvertStepReferencesOnText(config.FileName, false);
            config.UserPassword = Info.ConvertStepReferencesOnText(config.UserPassword, false);
            config.OwnerPassword = Info.ConvertStepReferencesOnText(config.OwnerPassword, false);
            PrintOutputInfo output = GetPrintOutput(Info, config.PrintLayoutName);
            output.Context = config.SaveToBytes();
            // The unique device ID selects the PDF writer among the printer devices.
            byte[] pdf = SendToDevice(Info, output, TelleRa.DeviceManager.IODeviceType.OutputPrinter, "MF_WINDEVICE_OUTPUT_PDF") as byte[];
            // A reply that is not a byte array leaves the step as it was; the bytes are a
            // serialized ResultBlobValue and are deserialized before storing.
            if (pdf != null)
                SetValue(Info, config.StepName, MFSerializer.Deserialize<ResultBlobValue>(pdf));
            return null;
        }

        /// <summary>
        /// A built-in sound plays as the system's sound of that name; an attached sound or a
        /// step's sound plays on the audio player.
        /// </summary>
        static WorkflowOperation PlaySound(WorkflowExecuteInfo Info)
        {
            PlaySoundConfig config = PlaySoundConfig.GetConfig(Info.Parameters);
            // PlayType 0 plays a system sound directly and needs no device manager.
            if (config.PlayType == 0)
            {
                System.Media.SystemSound[] sounds = { System.Media.SystemSounds.Beep, System.Media.SystemSounds.Hand, System.Media.SystemSounds.Question, System.Media.SystemSounds.Exclamation };
                // An index at or past the four sounds falls back to Beep, which is index 0.
                sounds[config.BuiltInSoundType < sounds.Length ? config.BuiltInSoundType : 0].Play();
                return null;
            }
            // PlayType 2 reads the blob from a step, which gives null if the step holds no blob;
            // any other nonzero type uses the sound stored in the config.
            ResultBlobValue sound = config.PlayType == 2 ? GetStep(Info, Utility.ConvertStepName(config.SourceStep)).GetValueAsObject() as ResultBlobValue : config.SoundData;
            SendToDevice(Info, new object[] { false, sound }, TelleRa.DeviceManager.IODeviceType.OutputAudioPlayer, null);
            return null;
        }

        #endregion

        #region Enterprise data

        /// <summary>
        /// The SQL with each step reference (with the quotes around it, if any) made a ? parameter
        /// holding the step's value.
        /// </summary>
        internal static string ToParameters(WorkflowExecuteInfo Info, string SQL, MFDBValues Values)
        {
            StringBuilder result = new StringBuilder();
            int start = 0, reference;
            // Loops while a "{S:" still has a "}" after it; a reference that is never closed is
            // left as text.
            while ((reference = SQL.IndexOf("{S:", start)) >= 0 && SQL.IndexOf('}', reference) >= 0)
            {
                int end = SQL.IndexOf('}', reference);
                object value = GetValue(Info, SQL.Substring(reference, end - reference + 1));
                // A reference wrapped in single quotes, as in NAME='{S:Name}', loses both quotes
                // so that the ? is not inside a string literal.
                bool quoted = reference > 0 && SQL[reference - 1] == '\'' && end + 1 < SQL.Length && SQL[end + 1] == '\'';
                // For example, "A='{S:X}' AND B={S:Y}" becomes "A=? AND B=?", with the values of X
                // and Y added in that order.
                result.Append(SQL, start, reference - start - (quoted ? 1 : 0)).Append('?');
                // Blobs are passed as their bytes, and every value is tagged MF_String.
                Values.Add(value is ResultBlobValue ? ((ResultBlobValue)value).GetData() : value, ColumnDataType.MF_String, null);
                // When the reference is quoted, the closing quote is skipped as well.
                start = end + (quoted ? 2 : 1);
            }
            // Appends the text after the last reference, or the whole SQL when there are none.
            return result.Append(SQL.Substring(start)).ToString();
        }

        static ObjectInfo GetTable(WorkflowExecuteInfo Info, string ObjectName, IEnumerable<string> Columns)
        {
            ObjectInfo table = Info.Connection.GetObjectInfo(ObjectName, true);
            // Every listed column is checked before any column name goes into SQL text, and the
            // first missing column throws.
            foreach (string column in Columns)
                if (!table.HasColumn(column))
                    throw new WorkflowException("The object \"" + ObjectName + "\" has no column \"" + column + "\".", true);
            return table;
        }

        /// <summary>
        /// " WHERE ..." selecting the items of the criteria ("" for all), its values added to
        /// Values. A custom criteria's query selects the items by their ID.
        /// </summary>
        static string GetCondition(WorkflowExecuteInfo Info, MFCriteria Criteria, MFDBValues Values)
        {
            if (Criteria.IsEmpty)
                return "";
            // A custom query is wrapped as a subquery and matched on ID, so it has to return an ID
            // column. Its step references become parameters too.
            if (Criteria.IsCustom)
                return " WHERE ID IN (SELECT ID FROM (" + ToParameters(Info, Criteria.CustomSQL, Values) + "))";
            // The conditions are read back from the criteria's stored form.
            MFSerializer stored = new MFSerializer(MFSerializer.Serialize(Criteria), false);
            // Skips the leading fields of the stored form to reach the three lists. These reads
            // have to stay in the same order as MFCriteria's serialized layout.
            stored.GetByte();
            stored.GetString();
            stored.GetBoolean();
            stored.GetString();
            List<string> columns = stored.GetListSequentially<string>();
            List<string> operators = stored.GetListSequentially<string>();
            List<string> values = stored.GetListSequentially<string>();
            // Checks that every condition column exists before its name is written into the SQL.
            GetTable(Info, Criteria.ObjectName, columns);
            StringBuilder condition = new StringBuilder();
            // Conditions are joined with AND only. Each adds one ? whose value is that condition's
            // value text, resolved through GetValue.
            for (int i = 0; i < columns.Count; i++)
            {
                condition.Append(i == 0 ? " WHERE " : " AND ").Append(columns[i]);
                switch (operators[i])
                {
                    // CONTAINS, BEGINSWITH and ENDSWITH build LIKE patterns by joining the
                    // parameter with % using ||, so CONTAINS "ab" matches "xaby".
                    case "CONTAINS": condition.Append(" LIKE '%'||?||'%'"); break;
                    case "BEGINSWITH": condition.Append(" LIKE ?||'%'"); break;
                    case "ENDSWITH": condition.Append(" LIKE '%'||?"); break;
                    case "==": condition.Append("=?"); break;
                    case "!=": condition.Append("<>?"); break;
                    // Any other operator has to pass MFOperators.IsOperatorValid and is then
                    // written as given, followed by its ?.
                    default:
                        if (!MFOperators.IsOperatorValid(operators[i]))
                            throw new WorkflowException("The operator \"" + operators[i] + "\" isn't valid.", true);
                        condition.Append(operators[i]).Append('?');
                        break;
                }
                // Values are added in the same order as their ? marks.
                Values.Add(GetValue(Info, values[i]), ColumnDataType.MF_String, null);
            }
            return condition.ToString();
        }

        static MFRecords Select(WorkflowExecuteInfo Info, MFCriteria Criteria, List<string> Columns, string SortColumn)
        {
            // The sort column is checked along with the selected columns, but it is not selected
            // itself.
            List<string> used = new List<string>(Columns);
            if (!string.IsNullOrEmpty(SortColumn))
                used.Add(SortColumn);
            ObjectInfo table = GetTable(Info, Criteria.ObjectName, used);
            MFDBValues values = new MFDBValues();
            // GetCondition fills values while the SQL is being built, so the parameters line up
            // with the ? order.
            string sql = "SELECT " + string.Join(",", Columns.ToArray()) + " FROM " + table.ObjectName + GetCondition(Info, Criteria, values);
            if (!string.IsNullOrEmpty(SortColumn))
                sql += " ORDER BY " + SortColumn;
            return Info.Connection.ExecuteReader(sql, values).GetAsRecords();
        }

        static long Count(WorkflowExecuteInfo Info, string Table, string Condition, MFDBValues Values)
        {
            // Counts the matches with the same condition and values that the following write will
            // use.
            return Convert.ToInt64(Info.Connection.ExecuteSingleValue("SELECT COUNT(*) FROM " + Table + Condition, Values, false));
        }

        /// <summary>
        /// The first item the criteria finds fills the steps from its columns; none found blanks them.
        /// </summary>
        static WorkflowOperation AutoPopulate(WorkflowExecuteInfo Info)
        {
            AutoPopulateConfig config = AutoPopulateConfig.GetConfig(Info.Parameters, Info.Connection);
            List<string> columns = config.ColumnNames, steps = config.StepNames;
            MFRecords records = Select(Info, config.Criteria, columns, null);
            // Columns and steps pair by index, so columns[i] of the first record goes into
            // steps[i].
            for (int i = 0; i < steps.Count; i++)
                SetValue(Info, steps[i], records.RecordCount == 0 ? null : records[0][columns[i]]);
            return null;
        }

        static WorkflowOperation UpdateED(WorkflowExecuteInfo Info)
        {
            UpdateEDConfig config = UpdateEDConfig.GetConfig(Info.Parameters, Info.Connection);
            // RelateItem is refused before anything is read or written.
            if (config.RelateItem)
                throw new WorkflowException("Relating items is not available in this database.", true);
            List<string> columns = config.ColumnNames, sources = config.ColumnValues;
            ObjectInfo table = GetTable(Info, config.Criteria.ObjectName, columns);
            MFDBValues where = new MFDBValues();
            string condition = GetCondition(Info, config.Criteria, where);
            // The count decides between inserting, updating one item and updating several.
            long count = Count(Info, table.ObjectName, condition, where);
            MFDBValues values = new MFDBValues();
            // The SET or VALUES parameters come first, in column order, each resolved through
            // GetValue, with blobs passed as their bytes.
            for (int i = 0; i < columns.Count; i++)
            {
                object value = GetValue(Info, sources[i]);
                values.Add(value is ResultBlobValue ? ((ResultBlobValue)value).GetData() : value, ColumnDataType.MF_String, null);
            }
            if (count == 0)
            {
                // With no match and no insert allowed, nothing is written and no error is raised.
                if (!config.InsertIfNotFound)
                    return null;
                // Inserts one item with a ? for each column.
                Info.Connection.ExecuteNonQuery("INSERT INTO " + table.ObjectName + " (" + string.Join(",", columns.ToArray()) + ") VALUES (" + string.Join(",", columns.ConvertAll(c => "?").ToArray()) + ")", values, false);
                // last_insert_rowid() is SQLite's function and gives the rowid of the row just
                // inserted on this connection.
                if (config.ReturnNewID)
                    SetValue(Info, config.ReturnNewIDToStep, Info.Connection.ExecuteSingleValue("SELECT last_insert_rowid()", null, false));
                return null;
            }
            // Several matches need AllowMultipleUpdates; a single match is always updated.
            if (count > 1 && !config.AllowMultipleUpdates)
                throw new WorkflowException(count + " items of \"" + table.ObjectName + "\" meet the criteria, and only one may be updated.", true);
            // The WHERE values follow the SET values, matching the order of the ? marks in the
            // UPDATE. Two columns and one condition give three parameters.
            for (int i = 0; i < where.values.Count; i++)
                values.Add(where.values[i], where.dataTypes[i], null);
            Info.Connection.ExecuteNonQuery("UPDATE " + table.ObjectName + " SET " + string.Join(",", columns.ConvertAll(c => c + "=?").ToArray()) + condition, values, false);
            return null;
        }

        static WorkflowOperation DeleteED(WorkflowExecuteInfo Info)
        {
            DeleteEDConfig config = DeleteEDConfig.GetConfig(Info.Parameters, Info.Connection);
            // No columns need checking here; the call only resolves the object.
            ObjectInfo table = GetTable(Info, config.Criteria.ObjectName, new string[0]);
            MFDBValues where = new MFDBValues();
            string condition = GetCondition(Info, config.Criteria, where);
            long count = Count(Info, table.ObjectName, condition, where);
            // Several matches need AllowMultipleDeletes. No match still runs the DELETE, which
            // then removes nothing.
            if (count > 1 && !config.AllowMultipleDeletes)
                throw new WorkflowException(count + " items of \"" + table.ObjectName + "\" meet the criteria, and only one may be deleted.", true);
            Info.Connection.ExecuteNonQuery("DELETE FROM " + table.ObjectName + condition, where, false);
            return null;
        }

        /// <summary>
        /// Runs the SQL; the columns of the first record it returns go into the steps in order.
        /// </summary>
        static WorkflowOperation DBQuery(WorkflowExecuteInfo Info)
        {
            DBQueryConfig config = DBQueryConfig.GetConfig(Info.Parameters);
            MFDBValues values = new MFDBValues();
            string sql = ToParameters(Info, config.SQLStatement, values);
            // ReturnType None runs the statement only for its effect and reads no rows.
            if (config.ReturnType == ReturnType.None)
            {
                Info.Connection.ExecuteNonQuery(sql, values, false);
                return null;
            }
            MFRecords records = Info.Connection.ExecuteReader(sql, values).GetAsRecords();
            List<string> steps = config.StepNames;
            // Column i of the first record goes to steps[i] by position. When there is no record,
            // or a step has no matching column, the step is set to null.
            for (int i = 0; i < steps.Count; i++)
                SetValue(Info, steps[i], records.RecordCount == 0 || i >= records[0].ColumnCount ? null : records[0][i]);
            return null;
        }

        #endregion

        #region Grids

        /// <summary>
        /// A grid of the rows in Order (row numbers; 0 adds an empty row).
        /// </summary>
        static ResultGrid Rebuild(ResultGrid Grid, List<int> Order)
        {
            // A new grid with the same definition, so the input grid is left unchanged.
            ResultGrid result = new ResultGrid(Grid.GridDefinition);
            foreach (int row in Order)
            {
                ResultValue[] values = new ResultValue[Grid.GridDefinition.Count];
                // Row 0 leaves every value null and so adds an empty row. Rows and columns are
                // numbered from 1, and the values array from 0.
                for (int column = 0; row > 0 && column < values.Length; column++)
                    values[column] = Grid.GetRowValue(row, column + 1);
                result.AddRow(values);
            }
            return result;
        }

        static List<int> AllRows(ResultGrid Grid)
        {
            // Row numbers from 1 to Count: a grid of 3 rows gives [1, 2, 3].
            return Enumerable.Range(1, Grid.Count).ToList();
        }

        static int GetColumn(ResultGrid Grid, string ColumnName)
        {
            // GetColumnIndex numbers columns from 1, and 0 means there is no such column.
            int column = Grid.GridDefinition.GetColumnIndex(ColumnName);
            if (column == 0)
                throw new WorkflowException("The grid has no column \"" + ColumnName + "\".", true);
            return column;
        }

        static int CheckRow(ResultGrid Grid, int Row)
        {
            if (Row < 1 || Row > Grid.Count)
                throw new WorkflowException("The grid has no row " + Row + ".", true);
            return Row;
        }

        static WorkflowOperation GridOperation(WorkflowExecuteInfo Info)
        {
            GridOperationConfig config = GridOperationConfig.GetConfig(Info.Parameters);
            string gridStep = Utility.ConvertStepName(config.GridStep);
            ResultGrid grid = GetGrid(Info, gridStep);
            List<string> columns = config.ColumnNames;
            List<object> copyValues = config.CopyValues;
            // Row-changing operations edit this list of row numbers, and the grid is rebuilt from
            // it further down.
            List<int> order = AllRows(grid);
            int current = grid.CurrentRow;
            switch (config.Operation)
            {
                case GridOperationTypes.GridOperation.AddRow:
                    // Insert puts the new row at the current row and pushes that row down;
                    // otherwise, or when there is no current row, the new row goes at the end.
                    // With 3 rows and current row 2, Insert gives [1, 0, 2, 3], and the new row
                    // becomes current.
                    current = config.Insert && current > 0 ? current : grid.Count + 1;
                    order.Insert(current - 1, 0);
                    break;
                case GridOperationTypes.GridOperation.RemoveRow:
                    // RemoveAllRows empties the list, so the rebuilt grid has no rows.
                    if (config.RemoveAllRows)
                        order.Clear();
                    else
                    {
                        // An empty TargetRow removes the current row.
                        int row = CheckRow(grid, config.TargetRow.Length == 0 ? current : GetNumber(Info, config.TargetRow));
                        order.RemoveAt(row - 1);
                        // When a row above the current row is removed, current moves up one so
                        // that it still points at the same row.
                        if (current > row)
                            current--;
                    }
                    // Clamps current to the new row count: removing the last row while it is
                    // current moves current to the row before, and removing every row leaves 0.
                    current = Math.Min(current, order.Count);
                    break;
                case GridOperationTypes.GridOperation.ChangeCurrentRow:
                    // Only the current row changes, so the grid is stored back below without a
                    // rebuild.
                    grid.CurrentRow = CheckRow(grid, GetNumber(Info, config.TargetRow));
                    break;
                case GridOperationTypes.GridOperation.ReadValues:
                    SetValue(Info, config.GridValueTargetStep, ReadGridValue(grid, config));
                    return null;
                case GridOperationTypes.GridOperation.CopyRowValuesToSteps:
                    // Both copy operations need a valid current row.
                    CheckRow(grid, current);
                    // Here CopyValues holds step names, and copyValues[i] receives columns[i] of
                    // the current row.
                    for (int i = 0; i < columns.Count; i++)
                        SetValue(Info, Convert.ToString(copyValues[i]), grid.GetRowValue(current, GetColumn(grid, columns[i])).GetValueAsObject());
                    return null;
                case GridOperationTypes.GridOperation.CopyStepValuesToRow:
                    CheckRow(grid, current);
                    for (int i = 0; i < columns.Count; i++)
                    {
                        int column = GetColumn(grid, columns[i]);
                        // Here CopyValues holds sources resolved through GetValue, so they can be
                        // references or text. Each value takes its column's data type;
                        // GridDefinition is indexed from 0 while columns are numbered from 1.
                        grid.SetRowValue(current, column, new ResultValue(GetValue(Info, Convert.ToString(copyValues[i])), grid.GridDefinition[column - 1].DataType));
                    }
                    break;
                case GridOperationTypes.GridOperation.Sort:
                    int sortColumn = GetColumn(grid, config.SortColumn);
                    // Rows are ordered by that column's values with the default comparer. OrderBy
                    // is stable, so rows with equal values keep their order.
                    order = order.OrderBy(r => grid.GetRowValue(r, sortColumn).GetValueAsObject(), Comparer<object>.Default).ToList();
                    break;
                case GridOperationTypes.GridOperation.FindValue:
                    string find = GetText(Info, config.FindValueStep);
                    int findColumn = GetColumn(grid, config.GridValueTargetColumn);
                    // Stores the number of the first row whose text equals the search text,
                    // ignoring case. With no match, List.Find returns 0, and 0 is stored.
                    SetValue(Info, config.GridValueTargetStep, order.Find(r => string.Equals(Convert.ToString(grid.GetRowValue(r, findColumn).GetValueAsObject(), CultureInfo.InvariantCulture), find, StringComparison.OrdinalIgnoreCase)));
                    return null;
            }
            // The grid is rebuilt only when the row count changed or after a sort. Copying values
            // into a row and changing the current row edit the grid in place.
            if (order.Count != grid.Count || config.Operation == GridOperationTypes.GridOperation.Sort)
            {
                grid = Rebuild(grid, order);
                // The computed current row is set on the rebuilt grid.
                grid.CurrentRow = current;
            }
            // A new value, so that the runtime sees the grid changed.
            Info.SetResultValue(gridStep, new ResultValue(grid, ResultType.MultiValueGrid));
            return null;
        }

        static object ReadGridValue(ResultGrid Grid, GridOperationConfig Config)
        {
            // The row number and row count need no column.
            if (Config.GridValue == GridOperationTypes.GridValue.CurrentRowNumber)
                return Grid.CurrentRow;
            if (Config.GridValue == GridOperationTypes.GridValue.CurrentCountOfRows)
                return Grid.Count;
            int column = GetColumn(Grid, Config.GridValueTargetColumn);
            // Null cells are skipped, so Average divides only by the cells that have values: 2,
            // blank, 4 gives 3.
            List<double> numbers = AllRows(Grid).Select(r => Grid.GetRowValue(r, column).GetValueAsObject()).Where(v => v != null).Select(v => WorkflowEngine.ToDouble(v)).ToList();
            // A column with no values gives null rather than 0.
            if (numbers.Count == 0)
                return null;
            switch (Config.GridValue)
            {
                case GridOperationTypes.GridValue.Sum: return numbers.Sum();
                case GridOperationTypes.GridValue.Average: return numbers.Average();
                case GridOperationTypes.GridValue.Minimum: return numbers.Min();
                // Maximum, and any value not listed above, use this branch.
                default: return numbers.Max();
            }
        }

        /// <summary>
        /// Fills the grid (after its rows, or in their place with ClearFirst) from the records the
        /// criteria or query finds, GridColumns[i] from RetrievalColumns[i] (or the column of its
        /// own name), or from the items of a comma-separated list.
        /// </summary>
        static WorkflowOperation PopulateGrid(WorkflowExecuteInfo Info)
        {
            PopulateGridConfig config = PopulateGridConfig.GetConfig(Info.Parameters);
            string gridStep = Utility.ConvertStepName(config.GridStep);
            ResultGrid grid = GetGrid(Info, gridStep);
            // Works on a copy. ClearFirst starts from an empty grid; otherwise every current row
            // is kept and the new rows follow them.
            grid = Rebuild(grid, config.ClearFirst ? new List<int>() : AllRows(grid));
            GridDefinition definition = grid.GridDefinition;
            List<string> gridColumns = config.GridColumns, sourceColumns = config.RetrievalColumns;
            if (config.QueryMode == PopGrid_QueryMode.CommaSeparatedList)
            {
                // A list fills only the first named grid column, or column 1 when none is named;
                // the other cells stay null.
                int column = gridColumns.Count > 0 ? GetColumn(grid, gridColumns[0]) : 1;
                // The list text may hold step references. Items are trimmed and blanks dropped, so
                // "a, ,b" gives two rows.
                foreach (string item in Utility.SplitString(GetText(Info, config.SQL.Trim()), ",", true))
                {
                    ResultValue[] row = new ResultValue[definition.Count];
                    row[column - 1] = new ResultValue(item, definition[column - 1].DataType);
                    grid.AddRow(row);
                }
            }
            else
            {
                MFRecords records;
                // Database mode reads through Select with the criteria and the sort column.
                // Otherwise the SQL runs on the external connection exactly as written, or on this
                // connection with its references turned into parameters.
                if (config.QueryMode == PopGrid_QueryMode.Database)
                    records = Select(Info, config.SearchCriteria, sourceColumns, config.SortColumn);
                else if (config.ExternalConnection != null)
                    records = Info.ExecuteExternalQuery(config.ExternalConnection, config.SQL);
                else
                {
                    MFDBValues values = new MFDBValues();
                    records = Info.Connection.ExecuteReader(ToParameters(Info, config.SQL, values), values).GetAsRecords();
                }
                // When no grid columns are named, all of them are filled, in definition order.
                if (gridColumns.Count == 0)
                    for (int i = 0; i < definition.Count; i++)
                        gridColumns.Add(definition[i].ColumnName);
                for (int r = 0; r < records.RecordCount; r++)
                {
                    ResultValue[] row = new ResultValue[definition.Count];
                    for (int i = 0; i < gridColumns.Count; i++)
                    {
                        // When RetrievalColumns is shorter, source column i falls back to the grid
                        // column's own name.
                        string source = i < sourceColumns.Count ? sourceColumns[i] : gridColumns[i];
                        int column = GetColumn(grid, gridColumns[i]);
                        // A record without the source column leaves that cell null instead of
                        // failing.
                        if (records[r].HasColumn(source))
                            row[column - 1] = new ResultValue(records[r][source], definition[column - 1].DataType);
                    }
                    grid.AddRow(row);
                }
            }
            // Stored as a new value so that the step holds the rebuilt grid.
            Info.SetResultValue(gridStep, new ResultValue(grid, ResultType.MultiValueGrid));
            return null;
        }

        #endregion
    }
}
