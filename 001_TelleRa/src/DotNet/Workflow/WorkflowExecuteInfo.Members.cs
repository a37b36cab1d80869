using System;
using System.Collections.Generic;
using System.Globalization;
using TelleRa.Communication;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Licensing;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// What a running workflow line sees: the line itself, the app's step values (one entry per
    /// step, a null value keeping the step's type), the database, and the connections that the
    /// running client hands over for server, device monitor and function step calls.
    /// </summary>
    public partial class WorkflowExecuteInfo
    {
        DBConnection dbConnection;
        Dictionary<string, ResultValue> resultValues;
        internal Func<RequestType, object, int, object> serverRequest;
        internal Func<Enum, byte[], int, object> clientMonitorRequest;
        internal Action<string> executeFunction;

        internal WorkflowExecuteInfo(DBConnection Connection, Dictionary<string, ResultValue> ResultValues)
        {
            dbConnection = Connection;
            resultValues = ResultValues;
        }

        public string FunctionID { get; internal set; }
        public byte[] Parameters { get; internal set; }
        public string StepName { get; internal set; }
        public long LineNumber { get; internal set; }
        public WorkflowEventType EventType { get; internal set; }
        public bool IsBackgroundJob { get; internal set; }
        public TelleRa.Database.ScheduledProjectType ProjectType { get; internal set; }
        public TelleRa.AppRuntime.SessionType SessionType { get; internal set; }
        public string CustomerLicenseKey { get; internal set; }
        public string RunningAppSessionID { get; internal set; }
        public string CurrentRunningAppSessionID { get; internal set; }

        public string MasterDBID
        {
            get { return dbConnection.MasterDBID; }
        }

        public string UserLogin
        {
            get { return dbConnection.UserLogin; }
        }

        public LicenseInfo LicenseInfo
        {
            get { return dbConnection.LicenseInfo; }
        }

        public T GetSystemSetting<T>(string Name, T Default)
        {
            return dbConnection.SystemPreferences.GetSetting<T>(Name, Default);
        }

        public object DatabaseExecuteSingleValue(string SQL, MFDBValues Parameters, bool DBNullAsNull)
        {
            return dbConnection.ExecuteSingleValue(SQL, Parameters, DBNullAsNull);
        }

        /// <summary>
        /// The step's value, or null for a step the app does not have.
        /// </summary>
        public ResultValue GetResultValue(string StepName)
        {
            ResultValue value;
            return resultValues.TryGetValue(StepName, out value) ? value : null;
        }

        public void SetResultValue(string StepName, ResultValue Value)
        {
            resultValues[StepName] = Value;
        }

        public TelleRa.AppRuntime.ResultType GetResultType(string StepName)
        {
            return resultValues[StepName].ResultType;
        }

        /// <summary>
        /// Replaces each "{S:Step Name}" by the step's value: as the user sees it (current culture)
        /// when Formatted, else in its invariant form. A step without a value gives "".
        /// </summary>
        public string ConvertStepReferencesOnText(string Text, bool Formatted)
        {
            foreach (string step in Utility.GetStepReferences(Text))
            {
                ResultValue value = GetResultValue(step);
                object data = value == null ? null : value.GetValueAsObject();
                Text = Text.Replace(Utility.MakeStepName(step), Convert.ToString(data, Formatted ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture));
            }
            return Text;
        }

        /// <summary>
        /// The records that the query finds on the external data source: each of its step
        /// references is a ? parameter holding the step's value, as on the repository, and the
        /// connection's texts take the values of the steps they name.
        /// </summary>
        public MFRecords ExecuteExternalQuery(ExternalDBConnectionInfo Connection, string SQL)
        {
            MFDBValues values = new MFDBValues();
            string sql = BuiltInFunctions.ToParameters(this, SQL, values);
            return Connection.ConvertStepReferences(delegate(string Text) { return ConvertStepReferencesOnText(Text, false); }).ExecuteQuery(sql, values);
        }

        /// <summary>
        /// Runs the workflow of a function step of the running app.
        /// </summary>
        public void ExecuteFunction(string StepName)
        {
            executeFunction(StepName);
        }

        /// <summary>
        /// Sends a request to the server and returns its answer.
        /// </summary>
        public object ServerRequest(RequestType RequestType, object Parameters, int TimeoutSeconds)
        {
            return serverRequest(RequestType, Parameters, TimeoutSeconds);
        }

        /// <summary>
        /// Sends a message to the device monitor and returns its answer.
        /// </summary>
        public object ClientMonitorRequest(Enum Message, byte[] Parameters, int TimeoutSeconds)
        {
            return clientMonitorRequest(Message, Parameters, TimeoutSeconds);
        }
    }
}
